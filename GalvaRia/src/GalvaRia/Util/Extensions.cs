/*
 * Adds three helpers: one turns a dictionary into a readable string, one turns a byte count into a
 * localized size label, and one turns a path into its lowercased extension without letting an
 * exception escape.
 */
namespace GalvaRia.Util
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Security.Cryptography;
    using System.Security.Principal;
    using GalvaRia.Properties;
    using Microsoft.Win32;
    using Utilities = Utilities;
    using static Shared.Native.Kernel32;

    public static class Extensions
    {
        public static string ToDebugString<TKey, TValue>(this IDictionary<TKey, TValue> dictionary)
        {
            return "{" + string.Join(", ", dictionary.Select(kv => kv.Key + "=" + kv.Value).ToArray()) + "}";
        }

        public static string ToSizeString(this long size)
        {
            decimal d = size;
            // Sizes from 1000 MiB up are shown in GB, and sizes from 1000 KiB up in MB. For
            // example, 1,500,000 bytes is at least 1,024,000, so it becomes 1,500,000 / 1,048,576
            // ≈ 1.43, rounded to 1.4 MB.
            if (d >= 1024 * 1024 * 1000)
            {
                d = decimal.Round(d / (1024 * 1024 * 1024), 1);
                return string.Format(Resources.FileSizeGBFormat, d);
            }
            else if (d >= 1024 * 1000)
            {
                d = decimal.Round(d / (1024 * 1024), 1);
                return string.Format(Resources.FileSizeMBFormat, d);
            }
            else if (d > 0)
            {
                d = decimal.Round(d / 1024, 1);
                if (d < 1)
                {
                    d = 1;
                }

                return string.Format(Resources.FileSizeKBFormat, d);
            }

            // Zero and negative sizes are shown as 0 KB.
            return string.Format(Resources.FileSizeKBFormat, 0);
        }

        public static string SafeGetExtension(this string path)
        {
            try
            {
                // Invalid file-name characters include the path separators and the colon, so a
                // full path collapses into one lowercased name: C:\Dir\File.TXT becomes
                // cdirfile.txt, whose extension is .txt.
                var fixedPath = string.Join(string.Empty, path.Trim().ToLower().Split(Path.GetInvalidFileNameChars(), StringSplitOptions.RemoveEmptyEntries));
                if (!string.IsNullOrWhiteSpace(fixedPath))
                {
                    try
                    {
                        var extension = Path.GetExtension(fixedPath);
                        // A name without a dot yields an empty extension, which falls through to
                        // the empty-string result.
                        if (!string.IsNullOrWhiteSpace(extension))
                        {
                            return extension;
                        }
                    }
                    catch
                    {
                        // Manual extension grab attempt.
                        var index = fixedPath.LastIndexOf('.');
                        if (index != -1)
                        {
                            var ext = fixedPath.Substring(index);
                            if (!string.IsNullOrWhiteSpace(ext))
                            {
                                return ext;
                            }
                        }
                    }
                }
            }
            catch
            {
                // A null path throws on Trim and lands here, so the caller still gets an empty
                // string.
                Utilities.Logging.Warning("ShellIcon.SafeGetExtension", "failed - path: {0}", path);
            }

            return string.Empty;
        }
    }
}
