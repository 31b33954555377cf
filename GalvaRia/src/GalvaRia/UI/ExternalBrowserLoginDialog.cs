/*
 * Builds the address used to open a login page in the system browser, and provides a view model
 * whose login command sends a count metric and then opens that address. The dialog's Url supplies
 * the base. Its query gains a redirect and, when CodeChallenge is set, the challenge pair.
 */
using Shared;
using Shared.UI;
using System;
using System.Collections.Generic;
using System.Web;

namespace GalvaRia.UI
{
    public abstract class ExternalBrowserLoginDialog : LoginDialog
    {
        protected const string ExternalBrowserLoginRedirect = "sylario://oauth2_redirect";
        protected const string CodeChallengeMethod = "S256";

        /// <summary>
        /// While this stays empty, no challenge parameters are added, so it must be set before
        /// ExternalBrowserLoginUrl is read.
        /// </summary>
        internal string CodeChallenge = "";
        internal ExternalBrowserLoginDlgViewModel ViewModel { get; } = new ExternalBrowserLoginDlgViewModel();

        public Uri ExternalBrowserLoginUrl
        {
            get
            {
                // Compose the login URI
                var ub = new UriBuilder(this.Url);
                // Existing query parameters are kept. Assigning through the indexer replaces any
                // redirect_uri already present instead of adding a second one.
                var query = HttpUtility.ParseQueryString(ub.Query);

                query["redirect_uri"] = ExternalBrowserLoginRedirect;

                if (!string.IsNullOrEmpty(CodeChallenge))
                {
                    query["code_challenge"] = CodeChallenge;
                    query["code_challenge_method"] = CodeChallengeMethod;
                }
                // ToString on the parsed collection url-encodes the values, so the redirect's
                // colon and slashes appear escaped in the final query.
                ub.Query = query.ToString();

                return ub.Uri;
            }
        }
    }

    /// <summary>
    /// This class holds data for <see cref="ExternalBrowserLoginDialog"/> to bind
    /// XAML controls' values to it
    /// </summary>
    internal class ExternalBrowserLoginDlgViewModel : NotifyPropertyChangedBase
    {
        private const string Status = "status";
        private const string ExternalBrowserLoginDialogMetricName = "EXTERNAL_BROWSER_LOGIN_DIALOG";

        internal ExternalBrowserLoginDlgViewModel()
        {
            LoginCommand = new BasicCommand(OnExternalBrowserLoginCommand);
        }
        public BasicCommand LoginCommand { get; }

        private void OnExternalBrowserLoginCommand(object parameter)
        {
            // The metric is sent before the browser is asked to open, so it is counted even if
            // opening fails.
            Model.IPC.SendCountMetric(ExternalBrowserLoginDialogMetricName, 1, new Dictionary<string, string> { { Status, "Login" } });
            var dlg = parameter as LoginDialogExternalBrowser;
            new OpenInSystemBrowser().OpenUrl(dlg.ExternalBrowserLoginUrl.ToString(), BelleLin.OpenUrlActionType.LoginProxy);
        }
    }
}
