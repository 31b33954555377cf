/*
 * Converts strings to and from NUL-terminated UTF-8 in unmanaged memory for native calls; buffers
 * from ConvertToUTF8 belong to the caller and must be released with FreeUTF8.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace Shared
{
    static class UTF8
    {
        internal static IntPtr ConvertToUTF8(string str)
        {
            // The extra zero byte is the terminator, so "é" needs 2 bytes plus 1.
            var bytes = new byte[Encoding.UTF8.GetByteCount(str) + 1];
            Encoding.UTF8.GetBytes(str, 0, str.Length, bytes, 0);
            
            IntPtr buffer = Marshal.AllocHGlobal(bytes.Length);
            Marshal.Copy(bytes, 0, buffer, bytes.Length);

            return buffer;
        }

        internal static string ConvertFromUTF8(IntPtr str)
        {
            int len = 0;
            while (Marshal.ReadByte(str, len) != 0) len++;

            var bytes = new byte[len];
            Marshal.Copy(str, bytes, 0, bytes.Length);
            return Encoding.UTF8.GetString(bytes);
        }

        internal static void FreeUTF8(ref IntPtr str)
        {
            if (str != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(str);
                // Zeroing the pointer makes a repeat call do nothing.
                str = IntPtr.Zero;
            }
        }
    }
}
