/*
 * Builds web app URLs. The base URL is fetched once over IPC and cached, and the account upgrade
 * URL is that base joined with a relative path.
 */
using System;

namespace GalvaRia.Source
{
    internal static class WebAppConfig
    {
        private static string _milarenWebappUrl;
        private const string AccountUpgradeEndpoint = "upgrade";

        public static string MilarenWebappUrl
        {
            get
            {
                // A null or empty cached value triggers another IPC fetch, so an empty reply is
                // requested again on every read.
                if (string.IsNullOrEmpty(_milarenWebappUrl))
                {
                    _milarenWebappUrl = Model.IPC.GetWebappUrl();
                }
                return _milarenWebappUrl;
            }
        }

        public static string MilarenAccountUpgradeUrl => CombineUrl(MilarenWebappUrl, AccountUpgradeEndpoint);

        private static string CombineUrl(string baseUrl, string relativePath)
        {
            // The trailing slash matters because Uri resolution replaces the last path segment: a
            // base ending in /app plus "upgrade" would resolve to /upgrade instead of
            // /app/upgrade.
            string normalizedBaseUrl = baseUrl.EndsWith("/") ? baseUrl : baseUrl + "/";
            string normalizedRelativePath = relativePath.TrimStart('/');
            return new Uri(new Uri(normalizedBaseUrl), normalizedRelativePath).ToString();
        }
    }
}
