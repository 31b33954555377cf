namespace GalvaRia.UI
{
    using System;
    using System.Collections.Specialized;
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.InteropServices;
    using System.Security.Permissions;
    using System.Web;
    using System.Windows.Controls;
    using System.Windows.Interop;
    using GalvaRia.Properties;
    using Shared;
    using Shared.Native.URLMon;
    using Shared.UI;
    using Utilities;
    using Application = System.Windows.Application;
    using CookieContainer = System.Net.CookieContainer;
    using _Logging = Utilities.Logging;

    /// <summary>
    /// Interaction logic for the Login Dialog.
    /// </summary>
    public partial class LoginDlg : PopupDialog
    {
        #region private member variables
        private const string loginBaseUrl = "https://account.milaren.com/api/oauth2/authorize";
        private const string redirectUrl = "https://account.milaren.com/static/sync_redirect.html";
        private const string clientCode = "YOUR_CLIENT_ID";

        // Had to use direct selectors for user and password fields. Using Id of 'login' and 'password' weren't working
        private const string usernameSelector = "input[name=login]";
        private const string passwordSelector = "input[name=password]";
        private const string loginSelector = "[type=submit]";

        // Helps keep track of whether we tried logging in with the username and password (which could be empty)
        private bool triedPassword;
        #endregion private member variables

        #region internal properties
        internal string Code { get; private set; } = string.Empty;
        /// <summary>
        /// A fresh random value per dialog, which Initialized replaces with the state found in the
        /// URL that is used.
        /// </summary>
        private string state = Guid.NewGuid().ToString();
        /// <summary>
        /// These static values are set before the dialog is created and are read once, in
        /// Initialized.
        /// </summary>
        internal static string Url { private get; set; } = string.Empty;
        internal static string Username { private get; set; } = string.Empty;
        internal static string Password { private get; set; } = string.Empty;
        internal static string UserAgent { private get; set; } = string.Empty;
        #endregion internal properties

        #region constructors

        public LoginDlg() : base(escapeHides: false, hideSystemMenu: false)
        {
            Title = string.Format(Properties.Resources.LoginDlgTitleFormat, Properties.Resources.ProductName);

            SizeChanged += delegate (object sender, System.Windows.SizeChangedEventArgs e)
            {
                _Logging.Info("SizeChanged");
                Center();
            };
            Initialized += delegate (object sender, System.EventArgs e)
            {
                var passwordDesc = string.IsNullOrEmpty(Password) ? "empty" : "entered";
                _Logging.Info($"Initialized - url: {Url}, username: {Username}, password: {passwordDesc}");

                // If no URL is passed in, then build it
                if (string.IsNullOrEmpty(Url))
                {
                    // The built URL takes this instance's random state, which the redirect must
                    // echo back before the code is accepted.
                    Url = $"{loginBaseUrl}?scope=&state={state}&redirect_uri={redirectUrl}&response_type=code&client_id={clientCode}";
                }

                if (!string.IsNullOrEmpty(UserAgent))
                {
                    // UrlMon needs to have this called after it's been initialized
                    uint hr = NativeMethods.UrlMkSetSessionOption((uint)UrlMkssflag.URLMON_OPTION_USERAGENT_REFRESH, null, 0, 0);
                    if (hr == 0)
                    {
                        // Set the user agent on the browser control
                        hr = NativeMethods.UrlMkSetSessionOption((uint)UrlMkssflag.URLMON_OPTION_USERAGENT, UserAgent, (uint)UserAgent.Length, 0);
                        if (hr != 0)
                        {
                            int error = Marshal.GetLastWin32Error();
                            _Logging.Warning($"UrlMkSetSessionOption(URLMON_OPTION_USERAGENT) failed - user agent: {UserAgent}, hresult: {hr}, error: {error}");
                        }
                    }
                    else
                    {
                        int error = Marshal.GetLastWin32Error();
                        _Logging.Warning($"UrlMkSetSessionOption(URLMON_OPTION_USERAGENT_REFRESH) failed - hresult: {hr}, error: {error}");
                    }
                }

                // Get the state that was passed in
                var uri = new System.Uri(Url);
                NameValueCollection queryParams = HttpUtility.ParseQueryString(uri.Query);
                // The state comes from the URL actually loaded, so a caller-supplied URL sets the
                // state the redirect must match. It is null if that URL has no state.
                state = queryParams.Get("state");

                // Need to show the Login Page
                BrowserPane.Source = uri;
            };

            // The handlers above are attached before InitializeComponent, so Initialized sees the
            // values set beforehand.
            InitializeComponent();

            // Setup the JS object to allow scripting to work
            BrowserPane.ObjectForScripting = new JSObject(this);

            // Use the handler to disable scrolling - it's always the full context so no need to scroll
            WebBrowserHostUIHandler = new WebBrowserHostUIHandler(BrowserPane);

            Loaded += delegate (object sender, System.Windows.RoutedEventArgs e)
            {
                _Logging.Info("Loaded");
            };
            Closed += delegate (object sender, System.EventArgs e)
            {
                _Logging.Info("Closed");
            };
        }
        #endregion constructors

        #region event-handling methods
        private void Navigated(object sender, System.Windows.Navigation.NavigationEventArgs e)
        {
            try
            {
                var redirectUri = new Uri(redirectUrl);
                // The code is taken only from the redirect page and only when its state matches,
                // so a redirect carrying another state is ignored.
                if (redirectUri.IsBaseOf(e.Uri))
                {
                    // Get the params
                    NameValueCollection queryParams = HttpUtility.ParseQueryString(e.Uri.Query);
                    if (queryParams.Get("state") == state)
                    {
                        var code = queryParams.Get("code");
                        // A redirect without a code keeps the dialog open. Code stays empty unless
                        // a code arrives.
                        if (!string.IsNullOrEmpty(code))
                        {
                            Code = code;
                            Close();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _Logging.LogException(_Logging.LogLevel.Warn, ex);
            }
        }

        /// <summary>
        /// This handler is wired up to take care of population of the Email and Password fields after
        /// the page has completely loaded.  The data entry is a bit slow with the Load.Completed, but
        /// it works.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LoadCompleted(object sender, System.Windows.Navigation.NavigationEventArgs e)
        {
            try
            {
                var baseurl = new Uri(loginBaseUrl);
                if (baseurl.IsBaseOf(e.Uri))
                {
                    // The values are JavaScript-encoded because they are placed inside
                    // single-quoted script strings.
                    string scriptFunc = $"document.querySelector('{usernameSelector}').value = '{HttpUtility.JavaScriptStringEncode(Username)}';";
                    // The password is filled and submitted only on the first load, so a failed
                    // sign-in that reloads the page does not resubmit in a loop. Later loads only
                    // refill the username.
                    if (!triedPassword)
                    {
                        scriptFunc += $"document.querySelector('{passwordSelector}').value = '{HttpUtility.JavaScriptStringEncode(Password)}';";
                        scriptFunc += $"document.querySelector('{loginSelector}').click();";

                        // Mark as already tried logging in
                        triedPassword = true;
                    }

                    // Need to include the delay otherwise the fields are not populated properly
                    scriptFunc = $"setTimeout(function() {{ {scriptFunc} }}, 1000);";

                    BrowserPane.InvokeScript("execScript", new object[] { scriptFunc, "JavaScript" });
                }
            }
            catch (Exception ex)
            {
                _Logging.LogException(_Logging.LogLevel.Warn, ex);
            }
        }
        #endregion event-handling methods

        #region private properties
        private WebBrowserHostUIHandler WebBrowserHostUIHandler { get; }
        #endregion private properties

        [ComVisible(true)]
        public class JSObject
        {
            private readonly LoginDlg dialog;

            public JSObject(LoginDlg dlg)
            {
                this.dialog = dlg;
            }

            public string CheckDeviceTrust(string requirements)
            {
                // Always returns an empty string to the page script.
                return string.Empty;
            }

            /// <summary>
            /// Returns the 3 octet version number of RalleLin - &lt;MAJOR&gt;.&lt;MINOR&gt;.&lt;MAINTENANCE&gt;
            /// </summary>
            /// <returns></returns>
            public string BfDVersion()
            {
                var version = new Version(global::Utilities.VersionInfo.Version);
                return string.Format("{0}.{1}.{2}", version.Major, version.Minor, version.Build);
            }
        }
    }
}
