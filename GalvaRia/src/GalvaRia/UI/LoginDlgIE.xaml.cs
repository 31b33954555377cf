/*
 * Runs a login flow inside an embedded web browser pane and reports the outcome through the base
 * dialog's fields and metrics. Launch closes any active instance and queues DisplayDialog on the
 * UI dispatcher. DisplayDialog fills the singleton instance with the request data and either
 * navigates or shows the error view. Browser events then drive the flow: an auth-code redirect
 * stores the code and closes the dialog, a blank page clears one cookie, a completed load of the
 * login page injects the password script, and a navigation error switches to the error view.
 * Relaunch feeds the current fields back into Launch.
 */
using GalvaRia.Model;
using GalvaRia.Properties;

using Shared;
using Shared.Native;
using Shared.UI;

using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace GalvaRia.UI
{
    /// <summary>
    /// Interaction logic for LoginDlgIE.xaml
    /// </summary>
    public partial class LoginDlgIE : LoginDialog
    {
        public const string LoginFlowName = "IE11";
        protected override string CurrentLoginFlowName => LoginFlowName;

        private WebBrowserHelper WebBrowserHelper { get; }

        public LoginDlgIE() : base()
        {
            DataContext = ViewModel;
            InitializeComponent();

            BrowserPane.ObjectForScripting = new ObjectForScripting();
            // The helper supplies the BeforeNavigate and NavigateError events that are subscribed
            // below.
            WebBrowserHelper = new WebBrowserHelper(this, BrowserPane);

            BrowserPane.Navigated += OnNavigated;
            BrowserPane.LoadCompleted += OnLoadCompleted;
            WebBrowserHelper.BeforeNavigate += OnBeforeNavigate;
            WebBrowserHelper.NavigateError += OnNavigateError;

            Loaded += (s, e) => { Logger.Info("Loaded"); };
            // OnClosed is attached as a named method so that Launch can detach it from an instance
            // it is about to replace.
            Closed += OnClosed;
            Closed += (s, e) => { Logger.Info("Closed"); };
        }

        internal static void Launch(int requestId, string url, string username, string password, string useragent, string error = null)
        {
            Logger.Info("Launching login dialog, IE mode.");
            Logger.Info($"request id: {requestId}, url: {url}, username: {username}, password: {(string.IsNullOrEmpty(password) ? string.Empty : "***")}, user agent: {useragent}, error: {error}");

            if (SingletonDialog<LoginDlgIE>.Active)
            {
                var dlg = SingletonDialog<LoginDlgIE>.Dialog();
                // Detaching first means closing the old instance for a relaunch does not run its
                // OnClosed handling.
                dlg.Closed -= dlg.OnClosed;
            }

            SingletonDialog<LoginDlgIE>.Close();

            // The caller's user agent is passed on only when this machine-wide registry flag is
            // set; otherwise DisplayDialog receives null.
            var loginCustomUserAgent = RegistryUtils.GetLocalMachineBool("LoginCustomUserAgent", false);
            if (loginCustomUserAgent)
            {
                IPC.SendCountMetric("login_custom_user_agent", 1);
            }

            SafeUIDispatcher.BeginInvoke(() =>
            {
                DisplayDialog(requestId, url, username, password, loginCustomUserAgent ? useragent : null, error);
            });
        }

        internal override void Relaunch()
        {
            Logger.Enter();
            // The fields are copied into locals now, so the queued Launch does not read them from
            // this instance, which Launch itself closes.
            var requestId = RequestId;
            var url = overrideUrl?.OriginalString;
            var username = this.username;
            var password = this.password;
            var useragent = this.useragent;

            SafeUIDispatcher.BeginInvoke(() =>
            {
                // No error is passed, so the relaunched dialog starts without the previous error
                // text.
                Launch(requestId, url, username, password, useragent);
            });
        }

        private static void DisplayDialog(int requestId, string url, string username, string password, string useragent, string error)
        {
            Logger.Info($"request id: {requestId}, url: {url}, username: {username}, password: {(string.IsNullOrEmpty(password) ? string.Empty : "***")}, user agent: {useragent}, error: {error}");
            var prompt = SingletonDialog<LoginDlgIE>.Dialog();
            prompt.RequestId = requestId;
            prompt.username = username;
            prompt.password = password;
            prompt.useragent = useragent;
            prompt.ViewModel.Error = error;

            var urlIsLocal = true;
            try
            {
                prompt.overrideUrl = string.IsNullOrEmpty(url) ? null : new Uri(url);
                if (prompt.overrideUrl != null)
                {
                    var builder = new UriBuilder { Scheme = prompt.overrideUrl.Scheme, Host = prompt.overrideUrl.Host };
                    urlIsLocal = LocalHost == builder.Uri;
                }
            }
            catch (Exception e)
            {
                Logger.LogException(Logger.LogLevel.Error, e, "invalid url: " + url);
                // A url that cannot be parsed counts as non-local, which forces the error view.
                urlIsLocal = false;
            }

            var hasError = !string.IsNullOrEmpty(error);
            if (hasError)
            {
                IPC.SendCountMetric(LoginErrorMetricName, 1, new Dictionary<string, string>
                {
                    [LoginErrorCodeMetricName] = $"{error}",
                });
            }

            // Navigation happens only when the url is local and no error was supplied; in every
            // case the dialog is shown below.
            prompt.ViewModel.ShowError = !urlIsLocal || hasError;
            if (!prompt.ViewModel.ShowError)
            {
                // The user agent is applied before navigating, and it is null unless the registry
                // flag enabled a custom one.
                GalvaRia.WebBrowserHelper.SetUserAgent(prompt.useragent);

                var targetUrl = prompt.Url;
                LogNavigation(targetUrl);
                prompt.BrowserPane.Navigate(targetUrl);
            }
            
            prompt.Show();
        }
        private void LogCookies()
        {
            var results = WinINet.InternetGetCookieEx(BaseLoginUrl);
            Logger.Info($"Login cookies: {results?.ToDebugString()}");
        }

        private void OnNavigated(object sender, NavigationEventArgs e)
        {
            LogNavigation(e.Uri);

            try
            {
                if (IsAuthCodeUrl(e.Uri))
                {
                    try
                    {
                        var result = ParseAuthCodeUrl(e.Uri);
                        if (result.Success)
                        {
                            code = result.Code;
                            // Close is queued on the dispatcher rather than called inside the
                            // Navigated handler.
                            SafeUIDispatcher.BeginInvoke(Close);
                        }
                        else
                        {
                            LogAuthCodeErrorAndShowError(result);
                        }
                    }
                    catch (StateMismatchException)
                    {
                        // A state mismatch is only logged, so the dialog stays open and the error
                        // view is not shown.
                        Logger.Warning("State mismatch in redirect.");
                    }
                }
                else if (GalvaRia.WebBrowserHelper.IsAboutBlank(e))
                {
                    var results = WinINet.InternetGetCookieEx(BaseLoginUrl);
                    if (results?.ContainsKey("z") == true)
                    {
                        Logger.Info($"Found 'z' - cookies: {results.ToDebugString()}");
                        // The cookie is overwritten with an empty value, and the cookies are
                        // logged again only if the write succeeds.
                        if (WinINet.InternetSetCookieEx(BaseLoginUrl, "z", string.Empty, true))
                        {
                            LogCookies();
                        }
                        else
                        {
                            Logger.Warning("Failed to clear z cookie - url: " + BaseLoginUrl.OriginalString);
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                // Failures are logged and not rethrown, so they do not escape the browser event.
                Logger.LogException(Logger.LogLevel.Error, exc);
            }
        }

        void OnBeforeNavigate(string url)
        {
            LogNavigation(new Uri(url));

            LogCookies();
        }

        void OnNavigateError(string url, int statusCode)
        {
            LogNavigation(new Uri(url));
            Logger.Info($"status code: {statusCode}");
            IPC.SendCountMetric(LoginErrorMetricName, 1, new Dictionary<string, string>
            {
                [LoginErrorCodeMetricName] = $"{statusCode}"
            });
            // Any navigation error switches to the error view, whatever the status code.
            ViewModel.ShowError = true;
        }

        private void OnLoadCompleted(object sender, NavigationEventArgs e)
        {
            LogNavigation(e.Uri);

            try
            {
                // The cap of two counts only injections that ran, because the counter grows only
                // when a password is set. For example, a third load of the login page gets no
                // script, and the user must type the password.
                if (e.Uri != null && LoginUrl.IsBaseOf(e.Uri) && autoLoginCount<2)
                {
                    Logger.Info($"Injecting login JS - autologin count: {autoLoginCount}");
                    if (!string.IsNullOrEmpty(password))
                    {
                        // execScript runs JSInjectPasswordCode inside the loaded page as
                        // JavaScript.
                        BrowserPane.InvokeScript("execScript", JSInjectPasswordCode, "JavaScript");
                        autoLoginCount++;
                    }
                }
            }
            catch (Exception exc)
            {
                Logger.LogException(Logger.LogLevel.Error, exc);
            }

            // This runs after every load, even when the injection above threw.
            ShowPreservedContentInExplorer();
        }
    }
}
