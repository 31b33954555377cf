/*
 * Wraps two WinHTTP calls: reading the current user's IE proxy settings, and resolving the proxy
 * list for a URL through auto-detection or a PAC URL. Each copies the native strings into managed
 * strings and frees the native buffers in a finally block, yielding null when the call fails.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Runtime.CompilerServices;
using System.Security.Permissions;
using static Shared.Native.WinHTTP;

namespace Milaren.Desktop.UpdateService.Utilities.Net
{
    internal static class WinHttpUtils
    {
        [SuppressMessage("Microsoft.Reliability", "CA2000", Justification = "All objects are disposed on finish or err.")]
        internal static IEProxyConfig GetCurrentUserIEProxyConfig()
        {
            var winProxyConfig = new WINHTTP_CURRENT_USER_IE_PROXY_CONFIG();
            // Marks the try/finally as a constrained region so the frees below are prepared to run
            // even under asynchronous failures.
            RuntimeHelpers.PrepareConstrainedRegions();
            try
            {
                if (NativeMethods.WinHttpGetIEProxyConfigForCurrentUser(ref winProxyConfig))
                {
                    var winHttpIEProxyConfig = new IEProxyConfig
                    {
                        Proxy = Marshal.PtrToStringUni(winProxyConfig.Proxy),
                        ProxyBypass = Marshal.PtrToStringUni(winProxyConfig.ProxyBypass),
                        AutoConfigUrl = Marshal.PtrToStringUni(winProxyConfig.AutoConfigUrl),
                        AutoDetect = winProxyConfig.AutoDetect
                    };
                    return winHttpIEProxyConfig;
                }
            }
            finally
            {
                // Runs on success and failure alike; fields the call left unset stay IntPtr.Zero,
                // which FreeHGlobal ignores.
                Marshal.FreeHGlobal(winProxyConfig.Proxy);
                Marshal.FreeHGlobal(winProxyConfig.ProxyBypass);
                Marshal.FreeHGlobal(winProxyConfig.AutoConfigUrl);
            }

            return null;
        }

        internal static void GetProxies(SafeInternetHandle session, string destination, bool autoDetect, string autoConfigUrl, out string proxyListString)
        {
            proxyListString = null;

            // AutoLogonIfChallenged lets WinHTTP send the current, possibly impersonated, user's
            // credentials if fetching the PAC file is challenged.
            var autoProxyOptions = new WINHTTP_AUTOPROXY_OPTIONS
            {
                AutoLogonIfChallenged = true
            };

            if (autoDetect)
            {
                autoProxyOptions.Flags |= AutoProxyFlags.WINHTTP_AUTOPROXY_AUTO_DETECT;
                // Discovery tries both DHCP and DNS; a non-empty URL below adds an explicit PAC
                // source, and both may be set together.
                autoProxyOptions.AutoDetectFlags = AutoDetectType.WINHTTP_AUTO_DETECT_TYPE_DHCP |
                                                   AutoDetectType.WINHTTP_AUTO_DETECT_TYPE_DNS_A;
            }

            if (!string.IsNullOrEmpty(autoConfigUrl))
            {
                autoProxyOptions.AutoConfigUrl = autoConfigUrl;
                autoProxyOptions.Flags |= AutoProxyFlags.WINHTTP_AUTOPROXY_CONFIG_URL;
            }

            // The return value is not used; callers rely on proxyListString staying null when
            // resolution fails.
            WinHttpGetProxyForUrl(session, destination, ref autoProxyOptions, out proxyListString);
        }

        private static bool WinHttpGetProxyForUrl(SafeInternetHandle session, string destination, ref WINHTTP_AUTOPROXY_OPTIONS autoProxyOptions,
            out string proxyListString)
        {
            proxyListString = null;
            var result = false;
            var winHttpProxyInfo = new WINHTTP_PROXY_INFO();
            RuntimeHelpers.PrepareConstrainedRegions();
            try
            {
                result = NativeMethods.WinHttpGetProxyForUrl(session, destination, ref autoProxyOptions, out winHttpProxyInfo);
                if (result)
                {
                    // Only the proxy list is copied; the bypass list is discarded but still freed.
                    proxyListString = Marshal.PtrToStringUni(winHttpProxyInfo.Proxy);
                }
            }
            finally
            {
                Marshal.FreeHGlobal(winHttpProxyInfo.Proxy);
                Marshal.FreeHGlobal(winHttpProxyInfo.ProxyBypass);
            }

            return result;
        }
    }
}
