/*
 * Runs the external-browser variant of the sign-in dialog as one shared instance. Launch first
 * closes any open instance without letting it send a response. On the UI dispatcher, DisplayDialog
 * then takes the singleton and copies in the request id, credentials, optional base URL override,
 * state and code challenge. It reports an error metric when an error was passed, records the flow
 * name and shows the dialog. Relaunch captures those same values and feeds them back through
 * Launch, leaving out the error.
 */
using System;
using System.Collections.Generic;
using System.Web;
using GalvaRia.Model;
using GalvaRia.Properties;
using Shared;
using Shared.UI;

namespace GalvaRia.UI
{
    public partial class LoginDialogExternalBrowser : ExternalBrowserLoginDialog
    {
        public const string LoginFlowName = "ExternalBrowser";

        public LoginDialogExternalBrowser()
        {
            DataContext = ViewModel;
            this.InitializeComponent();
            // OnClosed is attached as a named handler so CloseCurrentDialogWithoutCallback can
            // detach it; the logging lambda cannot be removed and still runs.
            this.Closed += OnClosed;
            this.Closed += (s, e) =>
            {
                Logger.Info("Closed");
            };

            Title = StringUtils.SafeFormat(Properties.Resources.LoginDlgTitleFormat, Properties.Resources.ProductName);
        }

        protected override string CurrentLoginFlowName => LoginFlowName;

        internal static void Launch(int requestId, string url, string username, string password, string codeChallenge, string state, string error = null)
        {
            Logger.Info("Launching login dialog, External browser mode.");
            Logger.Info($"request id: {requestId}, url: {url}, username: {username}, password: ****, codeChallenge: {codeChallenge}, state: {state}, error: {error}");

            // Done before showing the new dialog so the old instance's OnClosed cannot quit the
            // app or send a stale response.
            CloseCurrentDialogWithoutCallback();
            SafeUIDispatcher.BeginInvoke(() =>
            {
                DisplayDialog(requestId, url, username, password, codeChallenge, state, error);
            });
        }

        private static void DisplayDialog(int requestId, string url, string username, string password, string codeChallenge, string state, string error)
        {
            Logger.Info($"request id: {requestId}, url: {url}, username: {username}, password: ****, codeChallenge: {codeChallenge}, state: {state}, error: {error}");

            var dialog = SingletonDialog<LoginDialogExternalBrowser>.Dialog();
            dialog.RequestId = requestId;
            dialog.username = username;
            dialog.password = password;
            // An empty url clears any override left by an earlier launch, falling back to the
            // public base.
            dialog.overrideUrl = string.IsNullOrEmpty(url) ? null : new Uri(url);
            // Replaces the generated GUID, so the redirect must carry the caller's state.
            dialog.state = state;
            dialog.CodeChallenge = codeChallenge;
            if (!string.IsNullOrEmpty(error))
            {
                IPC.SendCountMetric(LoginErrorMetricName, 1L, new Dictionary<string, string>
                {
                    {LoginErrorCodeMetricName, error}
                });
            }
            dialog.SetLastFlow();
            dialog.Show();
            dialog.ShowPreservedContentInExplorer();
        }

        /// <summary>
        /// Closes current dialog without invoking the closed callback that sends the prompt response.
        /// </summary>
        internal static void CloseCurrentDialogWithoutCallback()
        {
            // The handler is removed only when a dialog is active, but Close is called either way.
            if (SingletonDialog<LoginDialogExternalBrowser>.Active)
            {
                var dialog = SingletonDialog<LoginDialogExternalBrowser>.Dialog();
                dialog.Closed -= dialog.OnClosed;
            }
            SingletonDialog<LoginDialogExternalBrowser>.Close();
        }

        internal override void Relaunch()
        {
            Logger.Enter();
            // Values are copied into locals before the deferred call because Launch closes this
            // dialog; no error is passed, so a relaunch reports no metric.
            var requestId = RequestId;
            var url = overrideUrl?.OriginalString;
            var username = this.username;
            var password = this.password;
            var codeChallenge = CodeChallenge;
            var state = this.state;
            SafeUIDispatcher.BeginInvoke((Action)(() => { Launch(requestId, url, username, password, codeChallenge, state); }));
        }
    }
}
