using System;
using System.Collections.Generic;
using System.Drawing;
using System.Resources;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;

namespace Shared.UI
{
    /// <summary>
    /// Usable inline in XAML. ProvideValue hands out one shared instance. The image name comes from
    /// the bound value, or from ConverterParameter when the value is not a string.
    /// </summary>
    [MarkupExtensionReturnType(typeof(IValueConverter))]
    public class NameToBitmapConverter : MarkupExtension, IValueConverter
    {
        /// <summary>
        /// Scale thresholds that decide whether the "_150" and "_200" resource variants are tried.
        /// </summary>
        internal const double Scale150 = 1.5;
        internal const double Scale200 = 2.0;

        internal const string Suffix150 = "_150";
        internal const string Suffix200 = "_200";

        private static NameToBitmapConverter converter;
        /// <summary>
        /// Shared by all callers. While it is null, ConvertNameToBitmap always returns null.
        /// </summary>
        public static ResourceManager ResourceManager { private get; set; }

        public NameToBitmapConverter()
        {
        }

        /// <summary>
        /// Converts an image name to an <see cref="ImageSource"/>. The converter automatically resolves the image name based on asset resolution.
        /// </summary>
        /// <param name="name">The logical <see cref="ImageSource"/> name to convert</param>
        /// <param name="requestedDpiScale">Optional <see cref="DpiScale"/> to optimize for. If <paramref name="requestedDpiScale"/> is not specified the converter will try to detect the screen DPI automatically.</param>
        /// <param name="selectedAssetScale">The selected DPI scale factor of the selected image asset.</param>
        /// <returns>An optimized <see cref="ImageSource"/> that matches the current <see cref="DpiScale"/>. If no image was found <value>null</value> is returned.</returns>
        public static ImageSource ConvertNameToImageSource(string name, DpiScale? requestedDpiScale, out double selectedAssetScale)
        {
            // Stays 1.0 when no candidate is found and null is returned.
            selectedAssetScale = 1.0;
            foreach (var options in GetDPIName(name, requestedDpiScale))
            {
                string imageName = options.resourceName;
                var resource = ImageSourceCache.GetImageSource(imageName);
                if (resource != null)
                {
                    selectedAssetScale = options.assetScale;
                    return resource;
                }
            }

            return null;
        }

        /// <summary>
        /// Converts an image name to a <see cref="Bitmap"/>. The converter automatically resolves the image name based on asset resolution.
        /// </summary>
        /// <param name="name">The logical <see cref="Bitmap"/> name to convert</param>
        /// <param name="requestedDpiScale">Optional <see cref="DpiScale"/> to optimize for. If <paramref name="requestedDpiScale"/> is not specified the converter will try to detect the screen DPI automatically.</param>
        /// <param name="selectedAssetScale">The selected DPI scale factor of the selected image asset.</param>
        /// <returns>An optimized <see cref="Bitmap"/> that matches the current <see cref="DpiScale"/>. If no image was found <value>null</value> is returned.</returns>
        public static Bitmap ConvertNameToBitmap(string name, DpiScale? requestedDpiScale, out double selectedAssetScale)
        {
            selectedAssetScale = 1.0;
            foreach (var options in GetDPIName(name, requestedDpiScale))
            {
                string imageName = options.resourceName;
                var resource = ResourceManager?.GetObject(imageName) as Bitmap;

                if (resource != null)
                {
                    selectedAssetScale = options.assetScale;
                    return resource;
                }
            }

            return null;
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // Lazily created without locking.
            if (converter == null)
            {
                converter = new NameToBitmapConverter();
            }
            return converter;
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A string value wins over the parameter. If neither is a string, the value is
            // returned unchanged, as it is for any target type other than ImageSource or Bitmap.
            if (!(value is string name))
            {
                name = parameter as string;
                if (name == null)
                {
                    return value;
                }
            }

            if (targetType == typeof(ImageSource))
            {
                return ConvertNameToImageSource(name, requestedDpiScale: null, selectedAssetScale: out _);
            }
            else if (targetType == typeof(Bitmap))
            {
                return ConvertNameToBitmap(name, requestedDpiScale: null, selectedAssetScale: out _);
            }
            else
            {
                return value;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Candidates are yielded largest first, and the DPI is measured on first enumeration, not
        /// when this method is called. Only the X axis is used. At 96 DPI (1.0) only the name is
        /// tried. At 120 (1.25) the "_150" variant and then the name are tried. At 192 (2.0)
        /// "_200", "_150" and then the name are tried.
        /// </summary>
        internal static IEnumerable<(string resourceName, double assetScale)> GetDPIName(string name, DpiScale? requestedDpiScale)
        {
            double dpiScale = 1;

            if (requestedDpiScale != null)
            {
                dpiScale = requestedDpiScale.Value.DpiScaleX;
            }
            else
            {
                // Detect DPI on the current screen

                using (Graphics graphics = Graphics.FromHwnd(IntPtr.Zero))
                {
                    // 96 DPI is 100% scaling, so 144 DPI gives 1.5.
                    dpiScale = graphics.DpiX / 96.0;
                }
            }

            if (dpiScale > Scale150)
            {
                yield return (resourceName: $"{name}{Suffix200}", assetScale: Scale200);
            }

            if (dpiScale > 1.0)
            {
                yield return (resourceName: $"{name}{Suffix150}", assetScale: 1.5);
            }

            yield return (resourceName: name, assetScale: 1.0);
        }
    }
}
