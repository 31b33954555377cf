/*
 * A WebClient that sends the user-agent from UserAgent.GetUserAgent and routes through
 * ImpersonatingProxy, so constructing one starts impersonation on the current thread until
 * disposal.
 */
using System.Net;
using Milaren.Updater.Common;

namespace Milaren.Desktop.UpdateService.Utilities.Net
{
    public class ProxyAwareWebClient : WebClient
    {
        public ProxyAwareWebClient()
        {
            Proxy = new ImpersonatingProxy();
            Headers.Add("user-agent", UserAgent.GetUserAgent());
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            // Disposing the proxy ends that impersonation.
            if (Proxy != null && Proxy is ImpersonatingProxy)
            {
                ((ImpersonatingProxy)Proxy).Dispose();
            }
        }
    }
}
