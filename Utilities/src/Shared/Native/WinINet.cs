using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

namespace Shared.Native
{
    /// <summary>
    /// The WinINet options and cookies of the embedded browser's session; HttpOnly cookies are
    /// read and written too.
    /// </summary>
    internal static class WinINet
    {
        internal const string DLL = "wininet.dll";

        internal const int INTERNET_OPTION_END_BROWSER_SESSION = 42;
        internal const int INTERNET_OPTION_SUPPRESS_BEHAVIOR = 81;
        internal const int INTERNET_SUPPRESS_COOKIE_PERSIST = 3;

        private const uint INTERNET_COOKIE_HTTPONLY = 0x00002000;

        /// <summary>
        /// A null value sets the option with no buffer; any other value is passed as a DWORD.
        /// </summary>
        internal static bool InternetSetOption(int option, int? value)
        {
            if (value == null)
            {
                return NativeMethods.InternetSetOption(IntPtr.Zero, option, IntPtr.Zero, 0);
            }

            IntPtr buffer = Marshal.AllocHGlobal(sizeof(int));
            try
            {
                Marshal.WriteInt32(buffer, value.Value);
                return NativeMethods.InternetSetOption(IntPtr.Zero, option, buffer, sizeof(int));
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
            }
        }

        /// <summary>
        /// The cookies sent to the URL by name; null when there are none or the call fails. Of a
        /// name given twice, the last value is kept.
        /// </summary>
        internal static Dictionary<string, string> InternetGetCookieEx(Uri url)
        {
            // The first call gives the size of the "name=value; name=value" string.
            uint size = 0;
            if (!NativeMethods.InternetGetCookieEx(url.OriginalString, null, null, ref size, INTERNET_COOKIE_HTTPONLY, IntPtr.Zero))
            {
                return null;
            }

            var data = new StringBuilder((int)size);
            if (!NativeMethods.InternetGetCookieEx(url.OriginalString, null, data, ref size, INTERNET_COOKIE_HTTPONLY, IntPtr.Zero))
            {
                return null;
            }

            var cookies = new Dictionary<string, string>();
            foreach (string cookie in data.ToString().Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] pair = cookie.Split(new[] { '=' }, 2);
                cookies[pair[0].Trim()] = pair.Length > 1 ? pair[1].Trim() : string.Empty;
            }
            return cookies;
        }

        internal static bool InternetSetCookieEx(Uri url, string name, string value, bool httpOnly)
        {
            return NativeMethods.InternetSetCookieEx(url.OriginalString, name, value, httpOnly ? INTERNET_COOKIE_HTTPONLY : 0, IntPtr.Zero) != 0;
        }

        private static class NativeMethods
        {
            [DllImport(DLL, SetLastError = true)]
            internal static extern bool InternetSetOption(IntPtr hInternet, int dwOption, IntPtr lpBuffer, int dwBufferLength);

            /// <summary>
            /// lpdwSize counts characters, the terminator included.
            /// </summary>
            [DllImport(DLL, CharSet = CharSet.Unicode, SetLastError = true)]
            internal static extern bool InternetGetCookieEx(string lpszUrl, string lpszCookieName, StringBuilder lpszCookieData,
                ref uint lpdwSize, uint dwFlags, IntPtr lpReserved);

            /// <summary>
            /// Returns the cookie state; 0 means the cookie was not set.
            /// </summary>
            [DllImport(DLL, CharSet = CharSet.Unicode, SetLastError = true)]
            internal static extern uint InternetSetCookieEx(string lpszUrl, string lpszCookieName, string lpszCookieData, uint dwFlags, IntPtr dwReserved);
        }
    }
}
