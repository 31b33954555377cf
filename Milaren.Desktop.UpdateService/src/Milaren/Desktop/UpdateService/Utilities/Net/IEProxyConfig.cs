/*
 * Carries one user's Internet Explorer proxy settings as plain managed values, copied from the
 * native WinHTTP structure.
 */
namespace Milaren.Desktop.UpdateService.Utilities.Net
{
    internal sealed class IEProxyConfig
    {
        public bool AutoDetect { get; set; }

        public string AutoConfigUrl { get; set; }

        public string Proxy { get; set; }

        public string ProxyBypass { get; set; }
    }
}
