/*
 * Hosts a login page in a WebView2 control, captures an authorization code from the redirect, and
 * can inject a stored password into the login page. Launch closes any current dialog without its
 * close callback and queues DisplayDialog, which fills the singleton dialog's fields and shows it.
 * The Loaded handler PopupDialog_Loaded then builds the WebView2 environment, waits for the core
 * to initialise and navigates to Url. NavigationStarting records the id of a login-page navigation
 * when a password is present, and NavigationCompleted runs the injection script when that id
 * finishes. If initialisation fails or throws, the same request id, url, credentials and user
 * agent go to the IE dialog, while a crashed browser process relaunches this dialog instead.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;

using GalvaRia.Model;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.Wpf;
using Shared;
using Utilities;


namespace GalvaRia.UI
{
    /// <summary>
    /// Interaction logic for LoginDlgEdge.xaml
    /// </summary>
    public partial class LoginDlgEdge : LoginDialog
    {
        /// <remarks>
        /// See <see cref="CoreWebView2.NavigationStarting"/> and <see cref="CoreWebView2.NavigationCompleted"/> for events
        /// relevant to auto-login.
        /// </remarks>
        private ulong? navigationIdToInjectPassword;

        /// <summary>
        /// Reason values sent as the fq_rm dimension of the login_switch_flow metric in
        /// RelaunchToLoginDlgIE.
        /// </summary>
        public const string switchReasonException = "exception";
        public const string switchReasonLink = "link";
        public const string switchReasonInitFailed = "init_failed";

        /// <summary>
        /// Returned through CurrentLoginFlowName to identify this flow.
        /// </summary>
        public const string LoginFlowName = "WebView2";

        protected override string CurrentLoginFlowName => LoginFlowName;

        /// <summary>
        /// Flag to indicate that WebView2 initialisation worked, and this dialog can be used.
        /// If not, we should fall back to the IE dialog.
        /// </summary>
        private bool webView2Initialised;

        /// <summary>
        /// DataContext is set before InitializeComponent so bindings in the markup see the view
        /// model from the start. If subscribing the control events throws, webView2Initialised
        /// stays false, and PopupDialog_Loaded then switches to the IE dialog instead of creating
        /// an environment.
        /// </summary>
        public LoginDlgEdge()
        {
            DataContext = ViewModel;
            InitializeComponent();

            try
            {
                webView.CoreWebView2InitializationCompleted += WebView_CoreWebView2InitializationCompleted;
                webView.NavigationCompleted += WebView_NavigationCompleted;
                webView.NavigationStarting += WebView_NavigationStarting;
                webView2Initialised = true;
            }
            catch (Exception ex)
            {
                // InvalidOperationException shall included in Exception
                Logger.LogException(Logger.LogLevel.Error, ex);
                webView2Initialised = false;
            }

            Loaded += (s, e) =>
            {
                Logger.Info("Loaded");
            };

            // OnClosed is attached as a named handler so CloseCurrentDialogWithoutCallback can
            // detach it when the dialog is replaced; the logging lambda below cannot be detached
            // and always runs.
            Closed += OnClosed;
            Closed += (s, e) => Logger.Info("Closed");
        }

        /// <summary>
        /// Runs once EnsureCoreWebView2Async has created the core. On failure it switches to the IE
        /// dialog and returns before touching CoreWebView2; otherwise it sets the user agent, hides
        /// the status bar and exposes the deviceTrust host object to page scripts.
        /// </summary>
        private void WebView_CoreWebView2InitializationCompleted(object sender, CoreWebView2InitializationCompletedEventArgs e)
        {
            if (!e.IsSuccess)
            {
                RelaunchToLoginDlgIE(switchReasonInitFailed);
                return;
            }

            try
            {
                // Example result:
                // LandaDor/20.240.2.0-beta LoginAutomation/1.9.0 LoginUseSDWebView2/1 LoginUseDWA/1 LoginUseEdgeSDWebView2Dialog/1 (x64 OS 19045.1.amd64fre.vb_release.191206-1406; x64 PC) PC/1 (en-us, UI:1033; x64 OS 19045.1.amd64fre.vb_release.191206-1406; x64 PC)
                // User agent string from IE:
                // Mozilla/4.0 (compatible; MSIE 9.0; Windows NT 6.1; WOW64; Trident/7.0; .NET4.0C; .NET4.0E; .NET CLR 2.0.50727; .NET CLR 3.0.30729; .NET CLR 3.5.30729; Tablet PC 2.0; LandaDor/20.60.2.4-beta LoginAutomation/1.9.0 LoginUseSDWebView2/1 LoginUseDWA/1 LoginUseEdgeSDWebView2Dialog/1 (x64 OS 10.0.19042; x64 PC; en-US) PC/1 (en-US, UI:1033; x64 OS 10.0.19042; x64 PC; en-US; 1:1; VkOn:0; Gflags:0x00; Proc:WOW64) X11/1 ({7661E5BF-7FFC-4DAF-AA4E-C9E67F36692A}; Build 108; LandaDor)
                if (useragent != null)
                {
                    // useragent is non-null only when Launch found the LoginCustomUserAgent
                    // registry value true; otherwise the control's default agent string is passed
                    // to WebBrowserHelper.BuildUserAgentString and its result is used.
                    webView.CoreWebView2.Settings.UserAgent = useragent;
                }
                else
                {
                    webView.CoreWebView2.Settings.UserAgent = WebBrowserHelper.BuildUserAgentString(webView.CoreWebView2.Settings.UserAgent);
                }
                webView.CoreWebView2.Settings.IsStatusBarEnabled = false;

                // see https://learn.microsoft.com/en-us/microsoft-edge/webview2/how-to/hostobject-sync
                // After calling this, the property window.external will be added on the webpage,
                // and analytics scripts can use it, e.g.
                // result = Guid.Parse(external.registerDevice(version))
                webView.CoreWebView2.AddHostObjectToScript("deviceTrust", new ObjectForScripting());

                // add shortcut for window.external, the script will be executed upon document creation
                webView.CoreWebView2.AddScriptToExecuteOnDocumentCreatedAsync("window.external = window.chrome.webview.hostObjects.sync.deviceTrust");
            }
            catch (Exception ex)
            {
                Logger.LogException(Logger.LogLevel.Error, ex);
                RelaunchToLoginDlgIE(switchReasonException);
            }

            // Reached both on success and after the catch block, because the catch does not
            // return.
            ShowPreservedContentInExplorer();
        }

        /// <summary>
        /// A failed navigation other than ConnectionAborted deletes the z cookie and shows the
        /// error view; ConnectionAborted is only logged. A successful completion whose id matches
        /// the one stored by NavigationStarting runs the password-injection script.
        /// </summary>
        private void WebView_NavigationCompleted(object sender, CoreWebView2NavigationCompletedEventArgs e)
        {
            if (!e.IsSuccess)
            {
                bool ignored = e.WebErrorStatus == CoreWebView2WebErrorStatus.ConnectionAborted;
                Logger.Warning($"WebView2 navigation error: {e.WebErrorStatus.ToString()}, ignored: {ignored}");

                if (!ignored)
                {
                    // there is a chance the z cookie is not valid, remove it
                    RemoveZCookieAsync();

                    ViewModel.ShowError = true;
                }

                return;
            }

            // A null navigationIdToInjectPassword never equals a navigation id, so no script runs
            // until NavigationStarting has stored one.
            if (e.NavigationId == navigationIdToInjectPassword)
            {
                try
                {
                    // HasNavigatedRefrence is not set when executing through JS WindowObject.
                    webView.ExecuteScriptAsync(JSInjectPasswordCode);
                }
                catch (Exception ex)
                {
                    Logger.LogException(Logger.LogLevel.Error, ex);
                }

                // Counts injection attempts, including ones where ExecuteScriptAsync threw.
                autoLoginCount++;
            }
        }

        /// <summary>
        /// Ignores empty or whitespace URIs. An auth-code URL is cancelled so it never loads; a
        /// parsed code is stored and the dialog closes later on the dispatcher, while a parse
        /// failure is logged and shown. A login-page URL with a password set only marks its
        /// navigation id.
        /// </summary>
        private void WebView_NavigationStarting(object sender, CoreWebView2NavigationStartingEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(e.Uri))
            {
                return;
            }

            try
            {
                Uri uri = new Uri(e.Uri);

                LogNavigation(uri);

                // Not awaited; LogCookiesAsync catches and logs its own exceptions.
                LogCookiesAsync();

                if (IsAuthCodeUrl(uri))
                {
                    // auth code received, cancel navigation
                    e.Cancel = true;

                    ParsedAuthCodeResult parsed = ParseAuthCodeUrl(uri);
                    if (parsed.Success)
                    {
                        code = parsed.Code;
                        // Dispose and Close are queued rather than run here, so this WebView2
                        // event handler returns before the control is torn down.
                        SafeUIDispatcher.BeginInvoke(() =>
                        {
                            // see comment in OnNavigating
                            webView.Dispose();
                            Close();
                        });
                    }
                    else
                    {
                        LogAuthCodeErrorAndShowError(parsed);
                    }
                }
                else if (!string.IsNullOrEmpty(password) && LoginUrl.IsBaseOf(uri))
                {
                    // Only the id is stored; injection waits until this navigation completes, in
                    // WebView_NavigationCompleted.
                    navigationIdToInjectPassword = e.NavigationId;
                }
            }
            catch (UriFormatException ex)
            {
                Logger.Error($"Invalid Uri: {e.Uri.ToString()}");
                Logger.LogException(Logger.LogLevel.Error, ex);
            }
            catch (StateMismatchException)
            {
                // If ParseAuthCodeUrl throws this, e.Cancel was already set above, so the redirect
                // stays blocked and only a warning is logged.
                Logger.Warning("State mismatch in redirect.");
            }
        }

        /// <summary>
        /// Subscribed in PopupDialog_Loaded after the core exists. A process failure relaunches
        /// this WebView2 dialog with its stored fields rather than switching to IE.
        /// </summary>
        private void WebView_ProcessFailed(object sender, CoreWebView2ProcessFailedEventArgs e)
        {
            Logger.Error("WebView2 Process Failed: " + e.ProcessFailedKind.ToString());
            Relaunch();
        }

        /// <summary>
        /// Closes any active dialog without its close callback, reads LoginCustomUserAgent and
        /// queues DisplayDialog. The caller's useragent is forwarded only when that flag is true;
        /// otherwise null is passed, so the core-initialised handler builds the agent string
        /// itself.
        /// </summary>
        internal static void Launch(int requestId, string url, string username, string password, string useragent, string error = null)
        {
            Logger.Info("Launching login dialog, WebView2 mode.");
            Logger.Info($"request id: {requestId}, url: {url}, username: {username}, user agent: {useragent}, error: {error}");

            CloseCurrentDialogWithoutCallback();

            bool loginCustomUserAgent = RegistryUtils.GetLocalMachineBool("LoginCustomUserAgent");
            if (loginCustomUserAgent)
            {
                IPC.SendCountMetric("login_custom_user_agent", 1);
            }

            SafeUIDispatcher.BeginInvoke(
                () => DisplayDialog(requestId, url, username, password, loginCustomUserAgent ? useragent : null, error));
        }

        /// <summary>
        /// Detaches OnClosed from an active dialog before closing it, so replacing the dialog does
        /// not run the close callback; with no active dialog only SingletonDialog.Close is called.
        /// </summary>
        private static void CloseCurrentDialogWithoutCallback()
        {
            if (SingletonDialog<LoginDlgEdge>.Active)
            {
                LoginDlgEdge currentDlg = SingletonDialog<LoginDlgEdge>.Dialog();
                currentDlg.Closed -= currentDlg.OnClosed;
            }

            SingletonDialog<LoginDlgEdge>.Close();
        }

        internal override void Relaunch()
        {
            Logger.Enter();

            // Fields are copied into locals so the queued lambda carries their current values;
            // Launch then closes this dialog and shows the singleton again with no error.
            int requestId = RequestId;
            string url = overrideUrl?.OriginalString;
            string username = this.username;
            string password = this.password;
            string useragent = this.useragent;

            SafeUIDispatcher.BeginInvoke(() => Launch(requestId, url, username, password, useragent, null));
        }

        internal void RelaunchToLoginDlgIE(string reason)
        {
            Logger.Enter();

            // COUNTER: login_switch_flow
            // Keep track of the login flow switches from logindlgedge to logindlgIE
            IPC.SendCountMetric(
                "login_switch_flow",
                1,
                new Dictionary<string, string>() { ["fq_rm"] = reason }
            );

            // Copied before CloseCurrentDialogWithoutCallback closes this dialog, so the IE dialog
            // receives the same request data.
            int requestId = RequestId;
            string url = overrideUrl?.OriginalString;
            string username = this.username;
            string password = this.password;
            string useragent = this.useragent;

            CloseCurrentDialogWithoutCallback();
            SafeUIDispatcher.BeginInvoke(() => LoginDlgIE.Launch(requestId, url, username, password, useragent, error: null));
        }

        /// <summary>
        /// Runs on the UI dispatcher. Fills the singleton dialog's fields and decides whether it
        /// opens on the error view instead of loading the page.
        /// </summary>
        private static void DisplayDialog(int requestId, string url, string username, string password, string useragent, string error)
        {
            Logger.Info($"request id: {requestId}, url: {url}, username: {username}, user agent: {useragent}, error: {error}");

            LoginDlgEdge dlg = SingletonDialog<LoginDlgEdge>.Dialog();
            dlg.RequestId = requestId;
            dlg.username = username;
            dlg.password = password;
            dlg.useragent = useragent;
            dlg.ViewModel.Error = error;

            // With no url, isLocalHost stays true; an unparsable url sets it false, which shows
            // the error view.
            bool isLocalHost = true;
            try
            {
                dlg.overrideUrl = String.IsNullOrEmpty(url) ? null : new Uri(url);
                if (dlg.overrideUrl != null)
                {
                    UriBuilder builder = new UriBuilder
                    {
                        Scheme = dlg.overrideUrl.Scheme,
                        Host = dlg.overrideUrl.Host
                    };
                    isLocalHost = LocalHost == builder.Uri;
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(
                    Logger.LogLevel.Warning,
                    ex,
                    $"invalid url: {url}");
                isLocalHost = false;
            }

            bool show = !string.IsNullOrEmpty(error);
            if (show)
            {
                IPC.SendCountMetric(
                    LoginErrorMetricName,
                    1,
                    new Dictionary<string, string>() { [LoginErrorCodeMetricName] = error });
            }

            // The error view shows when the override URL is not LocalHost or an error was passed;
            // non-short-circuit | gives the same result for bools. With ShowError true,
            // PopupDialog_Loaded returns early and the web view is never initialised.
            dlg.ViewModel.ShowError = !isLocalHost | show;
            dlg.Show();
        }

        /// <summary>
        /// Maps each cookie name to "***" if it has a value and to an empty string otherwise, so
        /// logs show which cookies exist without their values. Duplicate names make ToDictionary
        /// throw, which both callers' catch blocks log.
        /// </summary>
        private static Dictionary<string, string> BuildCookiesDictionary(IList<CoreWebView2Cookie> cookies)
        {
            return cookies.ToDictionary(c => c.Name, c => string.IsNullOrEmpty(c.Value) ? string.Empty : "***");
        }

        private async void LogCookiesAsync()
        {
            try
            {
                List<CoreWebView2Cookie> cookies = await webView.CoreWebView2.CookieManager.GetCookiesAsync(BaseLoginUrl.ToString());
                Logger.Info("Login cookies: " + BuildCookiesDictionary(cookies).ToDebugString());
            }
            catch (Exception ex)
            {
                Logger.LogException(Logger.LogLevel.Error, ex);
            }
        }

        /// <summary>
        /// Deletes only the first cookie named z among those for BaseLoginUrl, logging the masked
        /// cookie list first; a missing z cookie leaves everything unchanged.
        /// </summary>
        private async void RemoveZCookieAsync()
        {
            try
            {
                var cookies = await webView.CoreWebView2.CookieManager.GetCookiesAsync(BaseLoginUrl.ToString());
                foreach (var cookie in cookies)
                {
                    if (cookie.Name == "z")
                    {
                        Logger.Info("Found 'z' - cookies: " + BuildCookiesDictionary(cookies).ToDebugString());
                        webView.CoreWebView2.CookieManager.DeleteCookie(cookie);
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(Logger.LogLevel.Error, ex);
            }
        }

        /// <summary>
        /// Returns early when the error view is shown and switches to IE when the constructor
        /// failed. Otherwise it reads the single-sign-on setting from the registry, defaulting to
        /// true, and uses a user data folder named after the executable, e.g. app.exe gives
        /// app.exe.WebView2 under the data folder.
        /// </summary>
        private async void PopupDialog_Loaded(object sender, RoutedEventArgs e)
        {
            if (ViewModel.ShowError)
            {
                return;
            }

            if (!webView2Initialised)
            {
                RelaunchToLoginDlgIE(switchReasonInitFailed);
                return;
            }

            try
            {
                bool msSingleSignOn = RegistryUtils.GetLocalMachineBool("WebView2AllowSingleSignOnUsingOSPrimaryAccount", true);
                Logger.Info($"WebView2AllowSingleSignOnUsingOSPrimaryAccount: {msSingleSignOn}");

                // The constructor's false single-sign-on argument is replaced by the registry
                // value in the initializer.
                var options = new CoreWebView2EnvironmentOptions(null, null, null, false)
                {
                    AllowSingleSignOnUsingOSPrimaryAccount = msSingleSignOn
                };

                var userDataFolder = Path.Combine(Utilities.Utilities.GetDataFolder(), $"{Path.GetFileName(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName)}.WebView2");
                var environment = await CoreWebView2Environment.CreateAsync(null, userDataFolder, options);

                // WebView2 initialization recreates CoreWebView2InitializationCompleted event handler, ensure EnsureCoreWebView2Async is finished before setting Navigated event handler
                await webView.EnsureCoreWebView2Async(environment);

                Uri launchedUrl = Url;
                LogNavigation(launchedUrl);

                // Attached only now because CoreWebView2 is null until EnsureCoreWebView2Async
                // completes.
                webView.CoreWebView2.ProcessFailed += WebView_ProcessFailed;
                webView.CoreWebView2.Navigate(launchedUrl.ToString());
            }
            catch (Exception ex)
            {
                // Failures here are logged and switch to the IE dialog, unless the initialisation
                // handler has already started that switch.
                Logger.LogException(Logger.LogLevel.Error, ex);
                if (SingletonDialog<LoginDlgEdge>.Active)
                {
                    RelaunchToLoginDlgIE(switchReasonException);
                }
            }
        }
    }
}
