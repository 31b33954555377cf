/*
 * Binds the winhttp.dll calls needed to find which proxy serves a URL: reading the current user's
 * proxy settings, opening a session, and asking that session to resolve a URL under given
 * auto-proxy options. Sessions are returned as SafeInternetHandle, so the native handle closes
 * when the wrapper is disposed or finalized. Every call sets the last Win32 error, and the result
 * structs hold unmanaged string pointers rather than strings.
 */
using Microsoft.Win32.SafeHandles;
using System;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;

namespace Shared.Native
{
    internal static class WinHTTP
    {
        internal const string DLL = @"winhttp.dll";

        /// <summary>
        /// Zero or -1 counts as invalid, so a failed WinHttpOpen yields a wrapper that is never
        /// closed. Passing true marks the handle as owned, and the public parameterless constructor
        /// lets the marshaler create the wrapper.
        /// </summary>
        internal sealed class SafeInternetHandle : SafeHandleZeroOrMinusOneIsInvalid
        {
            public SafeInternetHandle()
                : base(true)
            {
            }

            [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
            protected override bool ReleaseHandle()
            {
                return NativeMethods.WinHttpCloseHandle(handle);
            }
        }

        /// <summary>
        /// Passed to WinHttpOpen and reported back in WINHTTP_PROXY_INFO; value 2 is not defined
        /// here.
        /// </summary>
        internal enum AccessType
        {
            WINHTTP_ACCESS_TYPE_DEFAULT_PROXY = 0,
            WINHTTP_ACCESS_TYPE_NO_PROXY = 1,
            WINHTTP_ACCESS_TYPE_NAMED_PROXY = 3,
            WINHTTP_ACCESS_TYPE_AUTOMATIC_PROXY = 4
        }

        [Flags]
        internal enum AutoDetectType
        {
            WINHTTP_AUTO_DETECT_TYPE_NONE = 0,
            WINHTTP_AUTO_DETECT_TYPE_DHCP = 1,
            WINHTTP_AUTO_DETECT_TYPE_DNS_A = 2
        }

        [Flags]
        internal enum AutoProxyFlags
        {
            WINHTTP_AUTOPROXY_AUTO_DETECT = 1,
            WINHTTP_AUTOPROXY_CONFIG_URL = 2,
            WINHTTP_AUTOPROXY_RUN_INPROCESS = 65536,
            WINHTTP_AUTOPROXY_RUN_OUTPROCESS_ONLY = 131072
        }

        internal static class NativeMethods
        {
            /// <summary>
            /// SetLastError lets Marshal.GetLastWin32Error read the cause of failure after a false
            /// return.
            /// </summary>
            [DllImport(WinHTTP.DLL, EntryPoint = "WinHttpGetIEProxyConfigForCurrentUser", SetLastError = true)]
            internal static extern bool WinHttpGetIEProxyConfigForCurrentUser(
                ref WinHTTP.WINHTTP_CURRENT_USER_IE_PROXY_CONFIG proxyConfig);

            [DllImport(WinHTTP.DLL, EntryPoint = "WinHttpOpen", CharSet = CharSet.Unicode, SetLastError = true)]
            internal static extern WinHTTP.SafeInternetHandle WinHttpOpen(
                string userAgent,
                WinHTTP.AccessType accessType,
                string proxyName,
                string proxyBypass,
                int dwFlags);

            [DllImport(WinHTTP.DLL, EntryPoint = "WinHttpGetProxyForUrl", CharSet = CharSet.Unicode, SetLastError = true)]
            internal static extern bool WinHttpGetProxyForUrl(
                WinHTTP.SafeInternetHandle session,
                string url,
                [In] ref WinHTTP.WINHTTP_AUTOPROXY_OPTIONS autoProxyOptions,
                out WinHTTP.WINHTTP_PROXY_INFO proxyInfo);

            [DllImport(WinHTTP.DLL, EntryPoint = "WinHttpCloseHandle", CharSet = CharSet.Unicode, SetLastError = true)]
            [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
            internal static extern bool WinHttpCloseHandle(IntPtr httpSession);
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        internal struct WINHTTP_AUTOPROXY_OPTIONS
        {
            public WinHTTP.AutoProxyFlags Flags;
            public WinHTTP.AutoDetectType AutoDetectFlags;
            /// <summary>
            /// Marshaled as a pointer to a temporary UTF-16 copy that lasts only for the duration
            /// of the call.
            /// </summary>
            [MarshalAs(UnmanagedType.LPWStr)]
            public string AutoConfigUrl;
            public IntPtr lpvReserved;
            public int dwReserved;
            /// <summary>
            /// Marshaled as a four-byte Win32 BOOL, matching the native field.
            /// </summary>
            public bool AutoLogonIfChallenged;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        internal struct WINHTTP_CURRENT_USER_IE_PROXY_CONFIG
        {
            public bool AutoDetect;
            /// <summary>
            /// String fields stay IntPtr because the native side allocates them; read them with
            /// Marshal.PtrToStringUni, and treat a zero pointer as an absent setting.
            /// </summary>
            public IntPtr AutoConfigUrl;
            public IntPtr Proxy;
            public IntPtr ProxyBypass;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        internal struct WINHTTP_PROXY_INFO
        {
            public WinHTTP.AccessType AccessType;
            public IntPtr Proxy;
            public IntPtr ProxyBypass;
        }
    }
}
