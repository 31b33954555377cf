namespace GalvaRia
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.IO;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using GalvaRia.Model;
    using Shared;

    /// <summary>
    /// Shared across threads. cacheLock guards both the LRU cache of 50 entries and the set of
    /// outstanding keys, because IPC callbacks run alongside UI calls.
    /// </summary>
    internal static class ThumbnailCache
    {
        internal enum ThumbnailSize
        {
            ItemListView = 48, // max wide/high size used in list views
            Preview = 240      // max wide/high size used in Preview
        }

        internal sealed class ThumbnailRequest
        {
            internal ItemIdentifier ID { get; set; } = null!;
            internal string Extension { get; set; } = string.Empty;
            internal DateTime DateTime { get; set; } = DateTime.Now;
            internal ThumbnailSize Size { get; set; } = ThumbnailSize.ItemListView;

            internal string Key
            {
                // The key includes the size, so the list and preview thumbnails of one item are
                // cached as separate entries.
                get => $"{ID.DictionaryKey}|{(int)Size}";
            }

            internal int GetRequestSize()
            {
                using (Graphics g = Graphics.FromHwnd(IntPtr.Zero))
                {
                    // Scales the logical size to screen DPI; for example, Preview 240 at 144 DPI
                    // requests 240 * 144 / 96 = 360 pixels.
                    return (int)((int)Size * g.DpiX / 96.0f);
                }
            }
        }

        private sealed class Thumbnail
        {
            private ImageSource image;
            private DateTime dt;
            internal Thumbnail(DateTime dt, byte[] thumbnail)
            {
                using (var ms = new System.IO.MemoryStream(thumbnail))
                {
                    // OnLoad decodes everything at once, so the image does not depend on the
                    // memory stream after it is disposed.
                    BitmapDecoder bmpDec = BitmapDecoder.Create(ms, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
                    image = bmpDec.Frames[0];
                }
                this.dt = dt;
            }

            internal ImageSource ImageSource
            {
                get => image;
            }

            internal DateTime DateTime
            {
                get => dt;
            }
        }

        private static readonly HashSet<string> ImageExtensions = new HashSet<string>
        {
            //Adobe Illustrator
            "ai",

            //Bitmap
            "bmp",

            //Microsoft word
            "doc", "docx",

            //Google Docs
            "gdoc", "gsheet", "sglide", "gslides",

            //GIF
            "gif",

            //JPEG
            "eps", "jpeg", "jpg",

            //Apple Keynote
            "key", "numbers",

            //OpenDocument
            "odp", "ods", "odt",

            //Apple Pages
            "pages",

            //Adobe PDF
            "pdf",

            //Microsoft Powerpoint
            "ppt", "pptx",

            //Rich text
            "rtf",

            //PNG, Postscript, PSD
            "png", "ps", "psd",

            //SVG
            "svg",

            //TIFF
            "tif", "tiff",

            //DICOM
            "dcm", "dicm",

            // Aperio Tiff
            "svs",

            //Targa
            "tga",

            //Wordperfect
            "wpd",

            //Microsoft Excel
            "xls", "xlsm", "xlsx",
        };

        private static readonly HashSet<string> VideoExtensions = new HashSet<string>
        {
            //3gpp, 3gpp2
            "3g2", "3gp",

            //AVI
            "avi",

            //MPEG-2 Video
            "m2v",

            //MPEG-2 Transport Stream
            "m2ts",

            //H.264/AVC, MPEG-4, MPEG-4/AAC
            "m4v", "mkv", "mov", "mp4",

            //MPEG
            "mpeg", "mpg", "ogg", "mts",

            //Quicktime
            "qt",

            //Windows Media Video
            "wmv"
        };

        private static LRUCache<string, Thumbnail> thumbnailCache = new LRUCache<string, Thumbnail>(50);
        private static HashSet<string> outstandingRequests = new HashSet<string>();
        private static object cacheLock = new object();

        internal static void GetImageSource(ThumbnailRequest request, Action<ImageSource?> callback)
        {
            // There is a general thumbnail API, but at this point we only support file entries on Windows.
            if (request.ID.IType != ItemIdentifier.ItemType.File)
            {
                return;
            }

            // We can limit the requests we make before we hit the server only to extensions that are supported.
            string ext = request.Extension.ToLower().TrimStart('.');
            // The extension is lowercased and stripped of leading dots before lookup, so ".JPG"
            // matches "jpg".
            if (!ImageExtensions.Contains(ext) && !VideoExtensions.Contains(ext))
            {
                return;
            }

            var key = request.Key;

            // Ignore duplicate requests and requests if there is a cache hit
            lock (cacheLock)
            {
                // If a duplicate request, just leave so that we use the same thumbnail when the outstanding request returns
                if (outstandingRequests.Contains(key))
                {
                    // A second caller for a pending key gets no callback; it only sees the image
                    // through the cache on a later request.
                    return;
                }

                // See if we have the requested objects in the thumbnail cache
                var thumbnail = thumbnailCache.Get(key);
                if (thumbnail != null)
                {
                    // We only return the cached request if the modified date matches, otherwise we re-request the new version
                    // All cached thumbnails have a guaranteed dt value. 
                    if (thumbnail.DateTime == request.DateTime)
                    {
                        SafeUIDispatcher.BeginInvoke(callback, thumbnail.ImageSource);
                        return;
                    }
                    else
                    {
                        // A cached entry whose date differs from the request is dropped and
                        // fetched again, so the newest file version is shown.
                        thumbnailCache.Remove(key);
                    }
                }

                // This is not a cache hit or duplicate request, launch the request
                outstandingRequests.Add(key);
            }

            Logger.Info($"Requesting thumbnail - key: {key}");
            IPC.Thumbnail(request.ID, request.GetRequestSize(), (int requestId, byte[]? thumbnail, ThumbnailReturnCode code) =>
            {
                lock (cacheLock)
                {
                    // The key is removed before the result is checked, so a failed or empty
                    // response allows a later retry.
                    outstandingRequests.Remove(key);
                    Logger.Info($"Thumbnail response - request id: {requestId}, code: {code}");

                    if (code == ThumbnailReturnCode.Success && thumbnail != null && thumbnail.Length > 0)
                    {
                        try
                        {
                            Thumbnail t = new Thumbnail(request.DateTime, thumbnail);
                            thumbnailCache.Set(key, t);
                            SafeUIDispatcher.BeginInvoke(callback, t.ImageSource);
                        }
                        catch (Exception ex)
                        {
                            Logger.LogException(Logger.LogLevel.Error, ex, "Thumbnail creation failed");
                            thumbnailCache.Remove(key);
                        }
                    }
                }
            });
        }
    }
}
