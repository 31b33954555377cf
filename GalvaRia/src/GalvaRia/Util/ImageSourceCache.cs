/*
 * Keeps a process-wide cache of WPF ImageSources by name. Missing entries are loaded from the
 * application's resource bitmaps and converted through an in-memory encoded copy. Callers can also
 * store their own images under a name.
 */
using GalvaRia.Properties;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace GalvaRia.Util
{
    public class ImageSourceCache
    {
        private Dictionary<string, ImageSource> cache = new Dictionary<string, ImageSource>();
        private static ImageSourceCache instance = new ImageSourceCache();

        private ImageSourceCache() { }

        private static ImageSourceCache Instance
        {
            get { return instance; }
        }

        public static ImageSource Convert(Bitmap bmp)
        {
            using (MemoryStream unmanagedMemoryStream = new MemoryStream())
            {
                try
                {
                    // The bitmap's own format is tried first; if saving in it throws, PNG is used
                    // instead.
                    bmp.Save(unmanagedMemoryStream, bmp.RawFormat);
                }
                catch
                {
                    bmp.Save(unmanagedMemoryStream, ImageFormat.Png);
                }
                // Rewinds so the decoder reads from the start of what was just written.
                unmanagedMemoryStream.Position = 0;
                BitmapImage bitmapImage = new BitmapImage();
                bitmapImage.BeginInit();
                bitmapImage.StreamSource = unmanagedMemoryStream;
                // OnLoad decodes all pixels during EndInit, so the image stays usable after the
                // using block disposes the stream.
                bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                bitmapImage.EndInit();
                return bitmapImage;
            }
        }

        public static ImageSource GetImageSource(string name)
        {
            if (String.IsNullOrEmpty(name))
            {
                return null;
            }

            ImageSource bitmap;
            if (Instance.cache.TryGetValue(name, out bitmap))
            {
                // A cached null counts as a miss and is reloaded.
                if (null != bitmap)
                {
                    return bitmap;
                }
            }

            Bitmap bt = Resources.ResourceManager.GetObject(name) as Bitmap;
            if (null == bt)
            {
                return null;
            }

            return AddBitmap(name, bt);
        }

        public static ImageSource AddBitmap(string name, Bitmap bmp)
        {
            return AddImageSource(name, Convert(bmp));
        }

        public static ImageSource AddImageSource(string name, ImageSource img)
        {
            // Overwrites any existing entry and returns the stored image.
            return ImageSourceCache.Instance.cache[name] = img;
        }
    }
}
