namespace GalvaRia
{
    using System.Security.Cryptography;
    using System.Windows;
    using System.Windows.Interop;
    using Shared;
    using Shared.UI;

    /// <summary> Defines extension methods for the application. </summary>
    public static class Extensions
    {
        /// <summary> Converts a size in bytes to ceiling gigabytes (1024 ^ 3), megabytes (1024 ^ 2), kilobytes (1024) or bytes. </summary>
        /// <param name="size"> The size in bytes to convert to units. </param>
        /// <returns> Returns a string with the longest size unit followed by the associated size to text. </returns>
        public static string ToSizeString(this long size)
        {
            decimal decimalSize = size;

            // Each threshold is 1000 of the next-lower unit, so a size switches up before it would
            // show four digits. 1,048,576,000 bytes reaches GB and shows 1.0 (0.977 rounded).
            if (decimalSize >= 1000 * 1024 * 1024)
            {
                // decimal.Round uses banker's rounding by default: 1.25 becomes 1.2.
                decimalSize = decimal.Round(decimalSize / (1024 * 1024 * 1024), 1);
                return StringUtils.SafeFormat(Properties.Resources.FileSizeGBFormat, decimalSize);
            }
            else if (decimalSize >= 1000 * 1024)
            {
                decimalSize = decimal.Round(decimalSize / (1024 * 1024), 1);
                return StringUtils.SafeFormat(Properties.Resources.FileSizeMBFormat, decimalSize);
            }
            else if (decimalSize > 0)
            {
                decimalSize = decimal.Round(decimalSize / 1024, 1);
                // Every positive size that rounds below 1 KB is shown as 1 KB, e.g. 500 bytes
                // (0.5).
                if (decimalSize < 1)
                {
                    decimalSize = 1;
                }

                return StringUtils.SafeFormat(Properties.Resources.FileSizeKBFormat, decimalSize);
            }

            // Zero and negative sizes show 0 KB.
            return StringUtils.SafeFormat(Properties.Resources.FileSizeKBFormat, 0);
        }
    }
}
