/*
 * Looks up named resource images, preferring a variant suffixed for the screen's DPI scale and
 * falling back to the plain name. ImageSource lookups go through ImageSourceCache, while Bitmap
 * lookups read the resources directly each time. As a markup extension it supplies one shared
 * converter, which takes the name from the bound value or, failing that, from the converter
 * parameter.
 */
using System;
using System.Drawing;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;
using GalvaRia.Properties;
using System.Windows.Interop;
using System.Globalization;

namespace GalvaRia.Util
{
    [MarkupExtensionReturnType(typeof(IValueConverter))]
    public class NameToBitmapConverter : MarkupExtension, IValueConverter
    {
        private static NameToBitmapConverter converter;

        public static ImageSource ConvertNameToImageSource(string name)
        {
            string dpiName = GetDPIName(name);
            var iSource = ImageSourceCache.GetImageSource(dpiName);
            if (iSource == null)
            {
                iSource = ImageSourceCache.GetImageSource(name);
            }

            return iSource;
        }

        public static Bitmap ConvertNameToBitmap(string name)
        {
            var dpiName = GetDPIName(name);
            Bitmap bmp = Resources.ResourceManager.GetObject(dpiName) as Bitmap;
            if (bmp == null)
            {
                bmp = Resources.ResourceManager.GetObject(name) as Bitmap;
            }

            return bmp;
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            if (converter == null)
                converter = new NameToBitmapConverter();

            return converter;
        }

        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A string value wins over the parameter. If neither is a string, the value is
            // returned unchanged, as it is for target types other than ImageSource and Bitmap.
            string name = value as string;
            if (name == null)
            {
                name = parameter as string;
                if (name == null)
                    return value;
            }

            if (targetType == typeof(ImageSource))
            {
                return ConvertNameToImageSource(name);
            }
            if (targetType == typeof(Bitmap))
            {
                return ConvertNameToBitmap(name);
            }

            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        private static string GetDPIName(string name)
        {
            float xdpi = 1.0f;
            // A Graphics for the zero window handle reports the screen's horizontal DPI, where 96
            // DPI is scale 1.0; it is measured again on every call.
            using (Graphics g = Graphics.FromHwnd(IntPtr.Zero))
            {
                xdpi = g.DpiX / 96f;
            }

            int dpi = 100;
            // The thresholds are strict. 144 DPI gives 1.5, which is not above 1.5, so it maps to
            // 150 and yields name_150. 192 DPI (2.0) yields name_200, and 96 DPI or lower returns
            // the name as is.
            if (xdpi > 3)
            {
                dpi = 400;
            }
            else if (xdpi > 2)
            {
                dpi = 300;
            }
            else if (xdpi > 1.5)
            {
                dpi = 200;
            }
            else if (xdpi > 1)
            {
                dpi = 150;
            }

            if (dpi <= 100)
                return name;

            return $"{name}_{dpi}";
        }

        #endregion
    }
}
