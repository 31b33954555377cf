/*
 * Keeps one process-wide map from names to WPF ImageSources, filled lazily. On a miss, a
 * System.Drawing bitmap is fetched from the assignable ResourceManager and converted. Images can
 * also be inserted directly, replacing whatever the name held.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO;
using System.Resources;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Shared.UI
{
    public class ImageSourceCache
    {
        private static ImageSourceCache instance = new ImageSourceCache();
        private Dictionary<string, ImageSource> cache = new Dictionary<string, ImageSource>();

        private ImageSourceCache()
        {
        }

        /// <summary>
        /// Can be set from outside but read only inside the class. When it is unset, lookups for
        /// uncached names return null.
        /// </summary>
        public static ResourceManager ResourceManager
        {
            private get;
            set;
        }

        private static ImageSourceCache Instance
        {
            get
            {
                return ImageSourceCache.instance;
            }
        }

        /// <summary>
        /// If saving in the bitmap's own format throws, the bitmap is saved as PNG instead.
        /// CacheOption.OnLoad makes EndInit decode the whole stream, so the image stays usable
        /// after the using block disposes the stream.
        /// </summary>
        public static ImageSource Convert(System.Drawing.Bitmap bmp)
        {
            using (var memory = new MemoryStream())
            {
                try
                {
                    bmp.Save(memory, bmp.RawFormat);
                }
                catch
                {
                    bmp.Save(memory, ImageFormat.Png);
                }

                memory.Position = 0;
                BitmapImage bitmapimage = new BitmapImage();
                bitmapimage.BeginInit();
                bitmapimage.StreamSource = memory;
                bitmapimage.CacheOption = BitmapCacheOption.OnLoad;
                bitmapimage.EndInit();

                return bitmapimage;
            }
        }

        /// <summary>
        /// Null or empty names return null. A cached entry holding null counts as a miss and is
        /// reloaded. A resource that is missing or not a Bitmap returns null and is not cached.
        /// </summary>
        public static ImageSource GetImageSource(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }

            if (ImageSourceCache.Instance.cache.TryGetValue(name, out var value) && value != null)
            {
                return value;
            }

            var img = ImageSourceCache.ResourceManager?.GetObject(name) as System.Drawing.Bitmap;
            if (img == null)
            {
                return null;
            }

            return ImageSourceCache.AddBitmap(name, img);
        }

        public static ImageSource AddBitmap(string name, System.Drawing.Bitmap bmp)
        {
            return AddImageSource(name, Convert(bmp));
        }

        /// <summary>
        /// The indexer assignment overwrites any entry with the same name and returns img
        /// unchanged.
        /// </summary>
        public static ImageSource AddImageSource(string name, ImageSource img)
        {
            return ImageSourceCache.Instance.cache[name] = img;
        }
    }
}
