/*
 * Builds the OAuth authorization request for a sign-in dialog and handles what comes back from it.
 * The Url property puts together the authorize address from a base URL, the redirect path, the
 * client id and the per-dialog state. The base URL is an override when one is set and the built-in
 * public one otherwise. IsAuthCodeUrl recognizes navigations to the redirect page, and
 * ParseAuthCodeUrl checks the returned state against the stored one before reading the code or
 * error. On close, OnClosed quits through IPC if no code is stored, and otherwise sends the code
 * back with the request id. Subclasses supply the flow name and Relaunch, and fill the credential,
 * state and override fields before showing.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Web;
using System.Windows;
using System.Windows.Threading;
using GalvaRia.Model;
using GalvaRia.Properties;
using Shared;
using Shared.UI;

namespace GalvaRia.UI
{
    public abstract class LoginDialog : PopupDialog
    {
        #region constataints
        private const string PublicBaseLoginUrl = "https://account.milaren.com";
        private const string LoginPath = "/api/oauth2/authorize";
        private const string RedirectPath = "/static/sync_redirect.html";

        protected const string ClientCode = "YOUR_CLIENT_ID";

        protected const string StateQueryName = "state";
        protected const string CodeQueryName = "code";
        protected const string ErrorQueryName = "error";
        protected const string ErrorDescQueryName = "error_description";

        /// <summary>
        /// Metric name and the key under which the OAuth error string is reported, used here and by
        /// subclasses when a login error arrives.
        /// </summary>
        protected const string LoginErrorMetricName = "login_error";
        protected const string LoginErrorCodeMetricName = "item_type";
        #endregion

        protected LoginDialog() : base(false, false, false)
        {
        }

        /// <summary>
        /// Stays -1 until a launcher assigns it; OnClosed sends it back with the code so the
        /// response can be matched to the prompt request that opened the dialog.
        /// </summary>
        public int RequestId { get; protected set; } = -1;

        protected string username = string.Empty;
        protected string password = string.Empty;
        protected string useragent = string.Empty;
        /// <summary>
        /// A fresh GUID per instance by default, but a launcher may replace it; ParseAuthCodeUrl
        /// rejects any redirect whose state differs from the value held here.
        /// </summary>
        protected string state = Guid.NewGuid().ToString();
        /// <summary>
        /// OnClosed treats an empty value as a sign-in that never completed.
        /// </summary>
        protected string code = string.Empty;

        protected abstract string CurrentLoginFlowName { get; }

        internal LoginDlgViewModel ViewModel { get; } = new LoginDlgViewModel();

        /// <summary>
        /// Null means PublicBaseLoginUrl is used; when set, the login and redirect URLs are both
        /// resolved against it, so a redirect on the public host no longer satisfies IsAuthCodeUrl.
        /// </summary>
        protected Uri overrideUrl;

        protected int autoLoginCount;

        protected Uri BaseLoginUrl => overrideUrl ?? new Uri(PublicBaseLoginUrl);

        protected Uri LoginUrl => new Uri(BaseLoginUrl, LoginPath);

        protected Uri RedirectUrl => new Uri(BaseLoginUrl, RedirectPath);

        protected static readonly Uri LocalHost = new Uri("https://127.0.0.1");

        /// <summary>
        /// Static, so it is shared by every dialog instance and names whichever flow last called
        /// SetLastFlow.
        /// </summary>
        public static string LastFlowUsed { get; protected set; }
        public void SetLastFlow()
        {
            LastFlowUsed = CurrentLoginFlowName;
        }

        /// <summary>
        /// Built anew on each read, so it reflects the current state, username and override. An
        /// empty username leaves out milaren_login rather than sending it blank.
        /// </summary>
        protected Uri Url
        {
            get
            {
                var builder = new UriBuilder(LoginUrl);
                var query = HttpUtility.ParseQueryString(builder.Query);
                query["scope"] = string.Empty;
                query["redirect_uri"] = RedirectUrl.OriginalString;
                query["client_id"] = ClientCode;
                query["response_type"] = CodeQueryName;
                query[StateQueryName] = state;
                if (!string.IsNullOrEmpty(username))
                {
                    query["milaren_login"] = username;
                }

                // Assigning the collection's string form URL-encodes each value, so the redirect
                // URI and state end up percent-encoded in the final link.
                builder.Query = query.ToString();
                return builder.Uri;
            }
        }

        /// <summary>
        /// The caller-info attributes make the log line carry the caller's file, line and member
        /// rather than this helper's, and the state and code query names are handed to the logger's
        /// URI helper.
        /// </summary>
        protected static void LogNavigation(
            Uri uri,
            [CallerFilePath] string filePath = null,
            [CallerLineNumber] int lineNumber = default(int),
            [CallerMemberName] string callerName = null) =>
            Logger.Info($"Login navigation: {Logger.ObfuscateUri(uri, new[] { StateQueryName, CodeQueryName })}", Logger.ArgStop.Stop, filePath, lineNumber, callerName);

        protected void OnClosed(object sender, EventArgs e)
        {
            Logger.Enter();

            // Closing without a captured code makes the whole app quit instead of sending an empty
            // response.
            if (string.IsNullOrEmpty(code))
            {
                Logger.Info($"Login dialog was closed before signing in");
                IPC.Quit(QuitReason.Quit);
                return;
            }

            // Only the last four characters of the code are logged; Math.Max keeps Substring valid
            // for short codes, e.g. length 3 gives start 0 and the whole code.
            Logger.Info($"Login dialog completed - request id: {RequestId}, code: ****{code.Substring(Math.Max(0, code.Length - 4))}, loginFlow: {CurrentLoginFlowName}");
            // LastFlowUsed is updated before the response goes out, so it already names this flow.
            SetLastFlow();
            IPC.ShowPromptResponse(RequestId, code, null, true);
        }

        /// <summary>
        /// Credentials are JavaScript-string-encoded so quotes or backslashes cannot end the
        /// literals early. After a one-second delay the script fills the username, then tries to
        /// fill the password and submit. If no password field exists yet, it submits the username
        /// form and retries every 500 ms up to 20 times, about ten seconds. setValue calls the
        /// native value setter and fires input and change events so script-bound inputs register
        /// the new value.
        /// </summary>
        internal string JSInjectPasswordCode =>
            @"
setTimeout(function() {
    var username = """ + HttpUtility.JavaScriptStringEncode(username) + @""";
    var password = """ + HttpUtility.JavaScriptStringEncode(password) + @""";
    var usernameSelectors = ['#oauth-first-party-email', '#oauth-login-email', 'input[name=login]'];
    var passwordSelectors = ['#oauth-first-party-password', '#oauth-login-password', 'input[name=password]'];
    var submitSelectors = ['#login-submit-password', '#login-submit', 'button[type=""submit""]', 'input[type=""submit""]', '.oauth-login-page__form-frame button[type=""submit""]', 'form button[type=""submit""]', '[type=submit]'];
    function query(selectors, root) {
        var scope = root || document;
        for (var i = 0; i < selectors.length; i++) {
            var element = scope.querySelector(selectors[i]);
            if (element) {
                return element;
            }
        }
        return null;
    }
    function setValue(element, value) {
        var descriptor = Object.getOwnPropertyDescriptor(window.HTMLInputElement.prototype, 'value');
        if (descriptor && descriptor.set) {
            descriptor.set.call(element, value);
        } else {
            element.value = value;
        }
        element.dispatchEvent(new Event('input', { bubbles: true }));
        element.dispatchEvent(new Event('change', { bubbles: true }));
    }
    function clickSubmit(contextElement) {
        var form = contextElement && contextElement.form;
        var submit = (form && query(submitSelectors, form)) || query(submitSelectors);
        if (submit) {
            submit.click();
            return true;
        }
        return false;
    }
    function fillPasswordAndSubmit() {
        var passwordField = query(passwordSelectors);
        if (!passwordField) {
            return false;
        }
        setValue(passwordField, password);
        clickSubmit(passwordField);
        return true;
    }
    var usernameField = query(usernameSelectors);
    if (usernameField) {
        setValue(usernameField, username);
    }
    if (!fillPasswordAndSubmit()) {
        clickSubmit(usernameField);
        var attempts = 0;
        var interval = setInterval(function() {
            attempts += 1;
            if (fillPasswordAndSubmit() || attempts >= 20) {
                clearInterval(interval);
            }
        }, 500);
    }
}, 1000);";

        /// <summary>
        /// COM-visible so an instance can be exposed to page script; each instance gets a
        /// sequential id that appears only in its log lines.
        /// </summary>
        [ComVisible(true)]
        public class ObjectForScripting
        {
            private static int nextid;
            private int id;

            public ObjectForScripting()
            {
                // nextid is static, so ids run 1, 2, 3 across all instances in the process.
                this.id = ++nextid;
            }

            public string CheckDeviceTrust(string requirements)
            {
                Logger.Info($"Checking device trust for id: {this.id}");
                return DeviceTrust.Check(requirements);
            }

            public string GetIdentityParameters(string identityParameters)
            {
                Logger.Info($"Getting identity parameters for id: {this.id}");
                return DeviceTrust.GetIdentityParameters(identityParameters);
            }
        };

        protected void ShowPreservedContentInExplorer()
        {
            Logger.Enter();
            MainWindowViewModel.ShowPreservedContentInExplorer();
        }

        /// <summary>
        /// IsBaseOf matches the redirect URL itself and anything under it, so the redirect page
        /// reached with ?code=...&amp;state=... counts as an auth-code URL.
        /// </summary>
        protected bool IsAuthCodeUrl(Uri uri) => uri != null && RedirectUrl.IsBaseOf(uri);

        internal ParsedAuthCodeResult ParseAuthCodeUrl(Uri uri)
        {
            var parseResult = new ParsedAuthCodeResult();
            var query = HttpUtility.ParseQueryString(uri.Query);

            // State is checked first; a missing or different state throws rather than returning a
            // failed result, so callers have to catch StateMismatchException.
            if (query.Get(StateQueryName) != state)
            {
                throw new StateMismatchException();
            }

            // This local shadows the code field; the method only returns the value and does not
            // store it.
            var code = query.Get(CodeQueryName);
            if (string.IsNullOrEmpty(code))
            {
                // Without a code, the result carries the server's error and description, either of
                // which may be null.
                parseResult.Success = false;
                parseResult.Error = query.Get(ErrorQueryName);
                parseResult.ErrorDescription = query.Get(ErrorDescQueryName);
            }
            else
            {
                parseResult.Success = true;
                parseResult.Code = code;
            }

            return parseResult;
        }

[System.Serializable()]
        internal class StateMismatchException : Exception
        {
            public StateMismatchException()
            {
            }
        }

        internal class ParsedAuthCodeResult
        {
            public bool Success { get; set; }
            public string Error { get; set; }
            public string ErrorDescription { get; set; }
            public string Code { get; set; }
        }

        internal void LogAuthCodeErrorAndShowError(ParsedAuthCodeResult parseResult)
        {
            // A result with no error text is neither logged nor reported, and the view's error
            // flag is left unchanged.
            if (!string.IsNullOrEmpty(parseResult.Error))
            {
                Logger.Info($"redirect did not return auth code - error: {parseResult.Error}, error desc: {parseResult.ErrorDescription}");
                IPC.SendCountMetric(LoginErrorMetricName, 1L, new Dictionary<string, string>
                {
                    {LoginErrorCodeMetricName, parseResult.Error}
                });
                ViewModel.ShowError = true;
            }
        }

        /// <summary>
        /// Each subclass reopens itself with the same request data.
        /// </summary>
        internal abstract void Relaunch();
    }
}
