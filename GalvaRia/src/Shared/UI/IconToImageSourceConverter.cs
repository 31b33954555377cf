using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Shared.UI
{
    [MarkupExtensionReturnType(typeof(IValueConverter))]
    [ValueConversion(typeof(System.Drawing.Icon), typeof(System.Windows.Media.ImageSource))]
    public sealed class IconToImageSourceConverter : MarkupExtension, IValueConverter, IMultiValueConverter
    {
        private const double DefaultSize = 32;
        private static IconToImageSourceConverter converter;

        /// <summary>
        /// Icon.Save writes only the frames the Icon holds, so the choice is among those. Width is
        /// in DIPs and is converted to pixels using the primary display DPI.
        /// </summary>
        public static ImageSource Convert(System.Drawing.Icon icon, double width)
        {
            MemoryStream memoryStream = new MemoryStream();
            icon.Save(memoryStream);
            memoryStream.Position = 0;

            IconBitmapDecoder iconBitmapDecoder = new IconBitmapDecoder(memoryStream, BitmapCreateOptions.None, BitmapCacheOption.Default);

            if (iconBitmapDecoder.Frames.Count == 0)
            {
                return null;
            }

            using (Graphics graphics = Graphics.FromHwnd(IntPtr.Zero))
            {
                // Rounds up, so 32 DIP at 144 DPI becomes 48 px and 20 DIP at 120 DPI becomes 25
                // px.
                width = Math.Ceiling(width * graphics.DpiX / 96);
            }

            // Find the most appropriate frame from the Icon.
            BitmapFrame current = null;
            // Picks the largest frame no wider than the target; if every frame is larger, it takes
            // the smallest of those. Equal widths keep the earlier frame.
            foreach (BitmapFrame frame in iconBitmapDecoder.Frames)
            {
                if (current == null)
                {
                    // If there was no frame found chose the first frame.
                    current = frame;
                }
                else if (frame.Width > width)
                {
                    // If the new frame is bigger than requested size.
                    if (current.Width > frame.Width)
                    {
                        // If the new frame is smaller than the current one use
                        // the new frame instead since it's bigger than requested
                        // and smaller than the current.
                        current = frame;
                    }
                }
                else if (current.Width > width)
                {
                    // If the new frame is smaller than the requested size and
                    // the current is bigger then use the new one.
                    current = frame;
                }
                else if (current.Width < frame.Width)
                {
                    // The new frame is bigger and the current one is smaller
                    // than requested so use the new one.
                    current = frame;
                }
            }

            return current;
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // Shares a single instance across all XAML uses, since the converter holds no state;
            // the lazy init is not synchronized.
            if (converter == null)
            {
                converter = new IconToImageSourceConverter();
            }

            return converter;
        }

        object IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (targetType != typeof(ImageSource))
            {
                return value;
            }

            Icon icon = value as Icon;
            if (icon == null)
            {
                return value;
            }

            FrameworkElement targetElement = parameter as FrameworkElement;
            // An element with an unset Width gives NaN, which makes every comparison false, so the
            // first frame is returned.
            return Convert(icon, targetElement == null ? DefaultSize : targetElement.Width);
        }

        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        object IMultiValueConverter.Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // values[0] is the Icon and the optional values[1] is the element whose Width sets the
            // size.
            object value = values.Length == 0 ? null : values[0];

            if (targetType != typeof(ImageSource))
            {
                return value;
            }

            Icon icon = value as Icon;
            if (icon == null)
            {
                return value;
            }

            object target = values.Length > 1 ? values[1] : null;
            FrameworkElement targetElement = target as FrameworkElement;
            return Convert(icon, targetElement == null ? DefaultSize : targetElement.Width);
        }

        object[] IMultiValueConverter.ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
