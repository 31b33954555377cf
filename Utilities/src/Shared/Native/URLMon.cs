/*
 * Declares urlmon.dll's session options, used to read and replace the user agent string of the
 * process's URL Moniker sessions. The option numbers exist as an enum and as the uint constants
 * the calls take.
 */
using System.Runtime.InteropServices;
using System.Text;

namespace Shared.Native.URLMon
{
    internal enum UrlMkssflag : uint
    {
        URLMON_OPTION_USERAGENT = 0x10000001,
        URLMON_OPTION_USERAGENT_REFRESH = 0x10000002,
    }

    /// <summary>
    /// The user agent buffers are ANSI strings, and their lengths count characters.
    /// </summary>
    internal static class NativeMethods
    {
        internal const string DLL = "urlmon.dll";

        internal const uint URLMON_OPTION_USERAGENT = (uint)UrlMkssflag.URLMON_OPTION_USERAGENT;
        internal const uint URLMON_OPTION_USERAGENT_REFRESH = (uint)UrlMkssflag.URLMON_OPTION_USERAGENT_REFRESH;

        [DllImport(DLL, CharSet = CharSet.Ansi, SetLastError = true)]
        internal static extern uint UrlMkSetSessionOption(uint dwOption, string pBuffer, uint dwBufferLength, uint dwReserved);

        /// <summary>
        /// pdwBufferLength returns the length the option needs, so a buffer that is too small tells
        /// how large to make it.
        /// </summary>
        [DllImport(DLL, CharSet = CharSet.Ansi, SetLastError = true)]
        internal static extern uint UrlMkGetSessionOption(uint dwOption, StringBuilder pBuffer, uint dwBufferLength, ref uint pdwBufferLength, uint dwReserved);
    }
}
