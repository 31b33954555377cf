/*
 * Chooses a proxy per request from the Internet Explorer settings of a logged-on user, read while
 * impersonating that user. The constructor tries the active console session first, then each id
 * from SessionUtil.GetActiveSessionsIds. For the first session whose user token it gets, it
 * impersonates that user on the current thread until Dispose and stores the user's default network
 * credentials and proxy configuration. For each destination, GetWebProxy runs WinHTTP auto-proxy
 * resolution when a PAC URL is set and takes the first proxy returned; otherwise it uses the
 * system proxy or EmptyWebProxy, which sends traffic direct.
 */
using System;
using System.Net;
using System.Security.Principal;
using Shared;
using static Shared.Native.WinHTTP;

namespace Milaren.Desktop.UpdateService.Utilities.Net
{
    internal sealed class ImpersonatingProxy : IWebProxy, IDisposable
    {
        [NonSerialized]
        private ICredentials credentials;

        public ImpersonatingProxy()
        {
            // When this reports false, the credentials and settings are read under whatever
            // identity the thread has at that moment, which may already be an impersonated user.
            if (!SetProxyConfig())
            {
                Credentials = CredentialCache.DefaultNetworkCredentials;
                ProxyConfig = WinHttpUtils.GetCurrentUserIEProxyConfig();
            }
        }

        public ICredentials Credentials
        {
            get
            {
                return credentials;
            }
            set
            {
                credentials = value;
            }
        }

        private WindowsImpersonationContext ImpersonationContext
        {
            get; set;
        }

        private IEProxyConfig ProxyConfig
        {
            get; set;
        }

        /// <summary>
        /// Both IWebProxy members resolve the proxy again on every call, so a PAC script is
        /// evaluated per destination.
        /// </summary>
        public Uri GetProxy(Uri destination)
        {
            return GetWebProxy(destination).GetProxy(destination);
        }

        public bool IsBypassed(Uri host)
        {
            return GetWebProxy(host).IsBypassed(host);
        }

        public void Dispose()
        {
            // Disposing the context returns the thread to its previous identity; clearing it makes
            // a second Dispose do nothing.
            if (ImpersonationContext != null)
            {
                ImpersonationContext.Dispose();
                ImpersonationContext = null;
            }
        }

        /// <summary>
        /// Keeps the first entry of a WinHTTP list separated by semicolons or spaces; for example
        /// "p1:8080;p2:80" gives "p1:8080".
        /// </summary>
        private static string GetFirstProxy(string proxyListString)
        {
            var proxy = proxyListString;

            var proxies = proxyListString.Split(new char[] { ';', ' ' });
            if (proxies.Length > 0)
            {
                proxy = proxies[0];
            }

            return proxy;
        }

        private IWebProxy GetWebProxy(Uri destination)
        {
            // Client specified a pac url
            if (ProxyConfig != null && !string.IsNullOrEmpty(ProxyConfig.AutoConfigUrl))
            {
                var autoProxy = GetWebProxyAuto(destination);
                if (autoProxy != null)
                {
                    return autoProxy;
                }
            }

            // Reached when no PAC URL is set or auto-proxy produced no list; AutoDetect on its own
            // does not start WinHTTP discovery here.
            return WebRequest.GetSystemWebProxy() ?? new EmptyWebProxy();
        }

        private IWebProxy GetWebProxyAuto(Uri destination)
        {
            WebProxy webProxy = null;
            string proxyListString = null;
            SafeInternetHandle session = null;
            try
            {
                // The session exists only for this lookup and is closed in finally even if
                // GetProxies throws; a failed open leaves the list null, so null is returned.
                session = NativeMethods.WinHttpOpen(null, AccessType.WINHTTP_ACCESS_TYPE_DEFAULT_PROXY, null, null, 0);
                if (session != null && !session.IsInvalid)
                {
                    WinHttpUtils.GetProxies(session, destination.ToString(), ProxyConfig.AutoDetect, ProxyConfig.AutoConfigUrl, out proxyListString);
                }
            }
            finally
            {
                if (session != null && !session.IsInvalid)
                {
                    session.Close();
                }
            }

            if (!string.IsNullOrEmpty(proxyListString))
            {
                webProxy = new WebProxy(GetFirstProxy(proxyListString));
            }

            return webProxy;
        }

        private bool SetProxyConfig()
        {
            var activeSessionId = Shared.Native.Kernel32.NativeMethods.WTSGetActiveConsoleSessionId();
            if (!SetProxyConfigFromSession(activeSessionId))
            {
                var sessionIds = SessionUtil.GetActiveSessionsIds();
                foreach (var id in sessionIds)
                {
                    if (SetProxyConfigFromSession(id))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        private bool SetProxyConfigFromSession(uint sessionId)
        {
            // WTSGetActiveConsoleSessionId returns uint.MaxValue when no session is attached to
            // the console, so that value is skipped.
            if (sessionId != uint.MaxValue)
            {
                var hToken = IntPtr.Zero;
                if (Shared.Native.WTSAPI32.NativeMethods.WTSQueryUserToken(sessionId, out hToken) && hToken != IntPtr.Zero)
                {
                    // Impersonation applies to the calling thread and lasts until Dispose, so the
                    // credentials and IE settings read next belong to the session's user.
                    ImpersonationContext = WindowsIdentity.Impersonate(hToken);
                    Credentials = CredentialCache.DefaultNetworkCredentials;
                    ProxyConfig = WinHttpUtils.GetCurrentUserIEProxyConfig();
                    return true;
                }
            }

            return false;
        }
    }

    internal sealed class EmptyWebProxy : IWebProxy
    {
        [NonSerialized]
        private ICredentials credentials;

        public ICredentials Credentials
        {
            get
            {
                return credentials;
            }
            set
            {
                credentials = value;
            }
        }

        /// <summary>
        /// Returning the destination itself and reporting every host as bypassed makes requests go
        /// direct.
        /// </summary>
        public Uri GetProxy(Uri destination)
        {
            return destination;
        }

        public bool IsBypassed(Uri host)
        {
            return true;
        }
    }
}
