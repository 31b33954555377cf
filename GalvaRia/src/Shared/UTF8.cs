/*
 * Converts between managed strings and null-terminated UTF-8 buffers in memory from AllocHGlobal.
 * The caller owns each pointer returned by ConvertToUTF8 and must release it with FreeUTF8.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Text;
using Shared;

namespace Shared
{
    internal static class UTF8
    {
        internal static IntPtr ConvertToUTF8(string str)
        {
            // One extra byte is reserved and left zero from array initialization to act as the
            // terminator; "é" needs 2 bytes, so count is 3.
            var count = Encoding.UTF8.GetByteCount(str) + 1;
            var bytes = new byte[count];
            Encoding.UTF8.GetBytes(str, 0, str.Length, bytes, 0);
            var ptr = Marshal.AllocHGlobal(bytes.Length);
            Marshal.Copy(bytes, 0, ptr, bytes.Length);
            return ptr;
        }

        /// <summary>
        /// Reads up to the first zero byte, so the length excludes the terminator and any data
        /// after an embedded zero is ignored.
        /// </summary>
        internal static string ConvertFromUTF8(IntPtr str)
        {
            var offset = 0;
            while (Marshal.ReadByte(str, offset) != 0)
            {
                ++offset;
            }

            var bytes = new byte[offset];
            Marshal.Copy(str, bytes, 0, bytes.Length);
            return Encoding.UTF8.GetString(bytes);
        }

        /// <summary>
        /// The pointer is cleared through ref, so calling this twice on the same variable frees
        /// only once.
        /// </summary>
        internal static void FreeUTF8(ref IntPtr str)
        {
            if (str != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(str);
                str = IntPtr.Zero;
            }
        }
    }
}
