/*
 * Converts a System.Drawing.Icon into a WPF BitmapSource for one-way bindings and returns other
 * values or target types unchanged.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Markup;
using System.Windows.Interop;

using GalvaRia.Model;
using System.Windows.Media.Imaging;
using System.Drawing;
using System.Globalization;

namespace GalvaRia.Util
{
    [ValueConversion(typeof(Icon), typeof(ImageSource))]
    [MarkupExtensionReturnType(typeof(IValueConverter))]
    public class IconToImageSourceConverter : MarkupExtension, IValueConverter
    {
        private static IconToImageSourceConverter converter;
        /// <summary>
        /// Used as a markup extension, it hands out one lazily created shared instance.
        /// </summary>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            if (converter == null)
                converter = new IconToImageSourceConverter();
            return converter;
        }

        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only an ImageSource target is converted; a non-Icon value, including null, passes
            // through.
            if (targetType != typeof(ImageSource))
                return value;

            Icon srcImg = value as Icon;
            if (null == srcImg)
                return value;

            // Builds the image from the icon's native handle; Int32Rect.Empty means the whole icon
            // is used, uncropped.
            return Imaging.CreateBitmapSourceFromHIcon(
                srcImg.Handle,
                Int32Rect.Empty,
                System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Conversion back to an Icon is not supported.
            throw new NotSupportedException();
        }

        #endregion
    }
}
