/*
 * Shows a sharing web page for one item in a WebView2 dialog and connects that page to the desktop
 * side. Launch closes any open instance and then, on the UI dispatcher, DisplayDialog fills the
 * view model and shows the singleton dialog. ShareDlg_Loaded creates a WebView2 environment and
 * navigates to Url with a bearer header; the initialization handler applies settings and cookies.
 * After each successful load, bridge scripts are injected whose postMessage calls arrive in
 * WebView_WebMessageReceived, are checked against the page origin and are routed by type. A
 * token-expiry timer, window-close requests and failures all end in Close, and OnClosed then
 * cleans up cookies, events and the control.
 */
using BelleLin;
using GalvaRia.Model;
using GalvaRia.Source;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.Wpf;
using Shared;
using Shared.UI;
using System;
using System.Collections.Generic;
using System.IO;
using System.Diagnostics;
using System.Net.NetworkInformation;
using System.Runtime.Serialization.Json;
using System.Runtime.Serialization;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Utilities;
using ItemId = GalvaRia.Model.ItemIdentifier;

namespace GalvaRia.UI
{
    public partial class ShareDlg : PopupDialog
    {
        /// <summary>
        /// Set to true only when the constructor's event subscriptions succeed; ShareDlg_Loaded and
        /// AddWebViewCookie refuse to work while it is false.
        /// </summary>
        bool webView2Initialised = false;
        /// <summary>
        /// Lets ReportFailureAndCloseDialog report only once per dialog, because initialization,
        /// load, navigation and process failures can each trigger a report.
        /// </summary>
        bool failureReported = false;

        /// <summary>
        /// Cached host name, filled on first read of WebAppDomain.
        /// </summary>
        private string _webAppDomain;
        private string _webAppSylaRioContentSharingPath;

        /// <summary>
        /// Null means no countdown is running; StartTokenExpiryTimer uses this to avoid starting a
        /// second timer.
        /// </summary>
        private DispatcherTimer tokenExpiryAutoCloseTimer = null;
        /// <summary>
        /// Assigned by DisplayDialog; WebView_NewWindowRequested opens nothing while it is null.
        /// </summary>
        OpenInSystemBrowser openInSystemBrowser;
        /// <summary>
        /// Limits the SHARE_ERROR metric to the first onUSMError message of this dialog; later
        /// errors are still logged.
        /// </summary>
        private bool usmErrorMetricsSent = false;

        /// <summary>
        /// Exact, case-sensitive match, so only "copy" gets the clipboard script injected.
        /// </summary>
        private bool IsCopyAction => ViewModel.Action == "copy";

        private Uri Url
        {
            get
            {
                var uriBuilder = new UriBuilder($"https://{WebAppDomain}{WebAppSylaRioContentSharingPath}?item_id={ViewModel.UniqueItemId}&item_type={ViewModel.ItemType}&action={ViewModel.Action}");
                return uriBuilder.Uri;
            }
        }

        private string WebAppDomain
        {
            get
            {
                if (string.IsNullOrEmpty(_webAppDomain))
                {
                    Uri webAppUrl = new Uri(WebAppConfig.MilarenWebappUrl);
                    _webAppDomain = webAppUrl.Host;
                }

                return _webAppDomain;
            }
        }

        private string WebAppSylaRioContentSharingPath
        {
            get
            {
                // Assigned on first read, so every later read returns the same path.
                if (string.IsNullOrEmpty(_webAppSylaRioContentSharingPath))
                {
                    _webAppSylaRioContentSharingPath = "/app-api/end-user-web/sylario-content-sharing";
                }

                return _webAppSylaRioContentSharingPath;
            }
        }

        /// <summary>
        /// Serves as the DataContext and must be filled by DisplayDialog before Show, because the
        /// load and render handlers read it.
        /// </summary>
        internal ShareDlgViewModel ViewModel { get; } = new ShareDlgViewModel();
        /// <summary>
        /// Stays -1 until DisplayDialog assigns the caller's request id.
        /// </summary>
        public int RequestId { get; private set; } = -1;
        /// <summary>
        /// Holds cookies added with removeOnClose; ClearCookies deletes them and then empties the
        /// list.
        /// </summary>
        private List<CoreWebView2Cookie> cookiesToRemoveOnClose = new List<CoreWebView2Cookie>();

        /// <summary>
        /// JSON that is URI-escaped and then stored as the app_versions cookie value.
        /// </summary>
        const string AppVersions = @"{""sylario_content_sharing"":""1.0.0""}";

        /// <summary>
        /// Replaces navigator.clipboard.writeText so that page copies are sent to the host as
        /// copyToClipboard messages. It returns a resolved promise, so the page sees success even
        /// if the host later rejects the value. The script does nothing outside WebView2 or when
        /// the clipboard API is missing.
        /// </summary>
        private const string ClipboardWriteScript = @"
            (function() {
            if (typeof window.chrome === 'undefined' || !window.chrome.webview) return;
            var clip = navigator.clipboard;
            if (!clip || !clip.writeText) return;
            var origWriteText = clip.writeText.bind(clip);
            clip.writeText = function(text) {
                window.chrome.webview.postMessage(JSON.stringify({ type: 'copyToClipboard', value: String(text) }));
                return Promise.resolve();
            };
            })();
            ";

        /// <summary>
        /// Each bridge script creates window.Milaren only when it is missing, so scripts run one after
        /// another add functions to the same object instead of replacing each other.
        /// </summary>
        private const string ErrorHandlingScript = @"
            (function() {
            if (typeof window.chrome === 'undefined' || !window.chrome.webview) return;
            window.Milaren = window.Milaren || {};
            window.Milaren.handleUSMError = function(error) {
                window.chrome.webview.postMessage(JSON.stringify({ type: 'onUSMError', value: String(error) }));
            };
            })();
            ";

        /// <summary>
        /// Adds window.Milaren.sendUSMMetric; its argument is turned into a string and posted as a
        /// sendUSMMetric message.
        /// </summary>
        private const string SendUSMMetricScript = @"
            (function() {
            if (typeof window.chrome === 'undefined' || !window.chrome.webview) return;
            window.Milaren = window.Milaren || {};
            window.Milaren.sendUSMMetric = function(metric) {
                window.chrome.webview.postMessage(JSON.stringify({ type: 'sendUSMMetric', value: String(metric) }));
            };
            })();
            ";

        /// <summary>
        /// Adds window.Milaren.emailSharedLink, which posts its string-converted argument as an
        /// emailSharedLink message.
        /// </summary>
        private const string EmailSharedLinkScript = @"
            (function() {
            if (typeof window.chrome === 'undefined' || !window.chrome.webview) return;
            window.Milaren = window.Milaren || {};
            window.Milaren.emailSharedLink = function(emailData) {
                window.chrome.webview.postMessage(JSON.stringify({ type: 'emailSharedLink', value: String(emailData) }));
            };
            })();
            ";

        /// <summary>
        /// Escape does not hide this dialog. DataContext is set before InitializeComponent so
        /// bindings resolve against the view model. If subscribing to the control's events throws,
        /// webView2Initialised stays false and ShareDlg_Loaded then reports WebView2NotAvailable.
        /// </summary>
        public ShareDlg() : base(escapeHides: false, hideSystemMenu: false)
        {
            DataContext = ViewModel;
            InitializeComponent();
            try
            {
                this.webView.CoreWebView2InitializationCompleted += WebView_CoreWebView2InitializationCompleted;
                this.webView.NavigationCompleted += WebView_NavigationCompleted;
                this.webView.NavigationStarting += WebView_NavigationStarting;
                this.webView2Initialised = true;
            }
            catch (Exception ex)
            {
                Logger.LogException(Logger.LogLevel.Error, ex);
                this.webView2Initialised = false;
            }

            Loaded += (s, e) => Logger.Info("Loaded");
            // The expiry countdown starts at the first render, not at construction.
            this.ContentRendered += OnContentRendered;
            this.Closed += OnClosed;
            this.Closed += (s, e) => Logger.Info("Closed");
        }

        /// <summary>
        /// The timer is stopped first so a pending Tick cannot call Close again. Cookies are
        /// deleted while CoreWebView2 still exists, and events are removed before the control is
        /// disposed.
        /// </summary>
        private void OnClosed(object sender, EventArgs e)
        {
            StopTokenExpiryTimer();
            ClearCookies();
            UnsubscribeWebView2Events();
            DisposeWebView2();
        }

        private void ClearCookies()
        {
            try
            {
                // If the core was never created there is nothing to delete, and the list is left
                // unchanged.
                if (webView?.CoreWebView2 != null)
                {
                    var coreWebView2 = webView.CoreWebView2;
                    foreach (var cookie in cookiesToRemoveOnClose)
                    {
                        Logger.Info("Removing cookie: " + cookie.Name);
                        // Each deletion has its own try block so that one failure does not stop
                        // the remaining cookies from being removed.
                        try
                        {
                            coreWebView2.CookieManager.DeleteCookie(cookie);
                        }
                        catch (Exception ex)
                        {
                            Logger.Warning($"Share prompt: error removing cookie: {ex.Message}");
                        }
                    }

                    cookiesToRemoveOnClose.Clear();
                }
            }
            catch (Exception ex)
            {
                Logger.Error($"Share prompt: error during WebView2 cookie cleanup: {ex.Message}");
            }
        }

        private void UnsubscribeWebView2Events()
        {
            try
            {
                webView.CoreWebView2InitializationCompleted -= WebView_CoreWebView2InitializationCompleted;
                webView.NavigationCompleted -= WebView_NavigationCompleted;
                webView.NavigationStarting -= WebView_NavigationStarting;

                // Handlers on CoreWebView2 can only be removed if the core was created;
                // ProcessFailed was attached in ShareDlg_Loaded.
                if (webView?.CoreWebView2 != null)
                {
                    webView.CoreWebView2.WindowCloseRequested -= WebView_WindowCloseRequested;
                    webView.CoreWebView2.NewWindowRequested -= WebView_NewWindowRequested;
                    webView.CoreWebView2.WebMessageReceived -= WebView_WebMessageReceived;
                    webView.CoreWebView2.ProcessFailed -= WebView_ProcessFailed;
                }
            }
            catch (Exception ex)
            {
                Logger.Error($"Share prompt: error unsubscribing from WebView2 control events: {ex.Message}");
            }
        }

        private void DisposeWebView2()
        {
            try
            {
                webView?.Dispose();
                // Clearing the field makes the null checks in late handlers, such as
                // InjectSharePageBridgeScriptsAsync, see the control as gone.
                webView = null;
            }
            catch (Exception ex)
            {
                Logger.Error($"Share prompt: error disposing WebView2: {ex.Message}");
            }
        }

        /// <summary>
        /// Does nothing if a timer already exists. The timer fires once because its Tick stops it.
        /// With 300 seconds the dialog closes five minutes after first render; zero or a negative
        /// value closes it at once.
        /// </summary>
        private void StartTokenExpiryTimer()
        {
            if (tokenExpiryAutoCloseTimer != null)
            {
                return;
            }

            int tokenExpiryInSeconds = ViewModel.TokenExpiryInSeconds;
            if (tokenExpiryInSeconds <= 0)
            {
                Logger.Info("Share prompt token already expired on show; closing dialog.");
                Close();
                return;
            }

            tokenExpiryAutoCloseTimer = new DispatcherTimer
            {
                Interval = TimeSpan.FromSeconds(tokenExpiryInSeconds)
            };
            tokenExpiryAutoCloseTimer.Tick += TokenExpiryAutoCloseTimer_Tick;
            tokenExpiryAutoCloseTimer.Start();
        }

        private void StopTokenExpiryTimer()
        {
            if (tokenExpiryAutoCloseTimer != null)
            {
                tokenExpiryAutoCloseTimer.Stop();
                tokenExpiryAutoCloseTimer.Tick -= TokenExpiryAutoCloseTimer_Tick;
                tokenExpiryAutoCloseTimer = null;
            }
        }

        private void OnContentRendered(object sender, EventArgs e)
        {
            StartTokenExpiryTimer();
        }

        private void TokenExpiryAutoCloseTimer_Tick(object sender, EventArgs e)
        {
            StopTokenExpiryTimer();
            Logger.Info("Share prompt token expired; closing dialog.");
            Close();
        }

        /// <summary>
        /// A second failure is only logged as a warning, so the caller is notified once and Close
        /// runs once per dialog from this path.
        /// </summary>
        private void ReportFailureAndCloseDialog(ShareFailureReason failureReason)
        {
            if (failureReported)
            {
                Logger.Warning($"Share prompt navigation error {failureReason} suppressed - a failure was already reported.");
                return;
            }

            failureReported = true;
            // The failure is sent with the item identity and action before the dialog closes.
            IPC.ReportShareDialogFailure(GetItemIdentifier(), failureReason, ViewModel.Action);
            Close();
        }

        private ItemId GetItemIdentifier()
        {
            // The match on "folder" ignores case; any other value, including unexpected ones, is
            // treated as a file. ItemType must not be null here, because ToLowerInvariant would
            // throw.
            ItemId.ItemType itemType = (ViewModel.ItemType.ToLowerInvariant() == "folder")
                ? ItemId.ItemType.Folder
                : ItemId.ItemType.File;
            return new ItemId(ViewModel.UniqueItemId, itemType, ItemId.FileSystem.Milaren);
        }

        /// <summary>
        /// Errors are logged and not rethrown, so message handling continues after a failed email
        /// request.
        /// </summary>
        private void EmailSharedLink(string emailData)
        {
            try
            {
                IPC.EmailSharedLink(GetItemIdentifier(), emailData);
            }
            catch (Exception ex)
            {
                Logger.LogException(Logger.LogLevel.Error, ex);
            }
        }

        /// <summary>
        /// Each cookie is scoped to the WebAppDomain host and path "/". It is HttpOnly, so page
        /// script cannot read it; Secure, so it is sent only over HTTPS; and SameSite Strict. If
        /// the core is not ready, the method logs an error and adds nothing, with no retry. Unless
        /// showValueInLogs is set, only the value length is logged.
        /// </summary>
        public void AddWebViewCookie(string name, string value, bool showValueInLogs = false, bool removeOnClose = false)
        {
            try
            {
                if (webView2Initialised && webView?.CoreWebView2 != null)
                {
                    var webCookieManager = webView.CoreWebView2.CookieManager;
                    var webCookie = webCookieManager.CreateCookie(name, value, WebAppDomain, "/");

                    webCookie.IsHttpOnly = true;
                    webCookie.IsSecure = true;
                    webCookie.SameSite = CoreWebView2CookieSameSiteKind.Strict;

                    webView.CoreWebView2.CookieManager.AddOrUpdateCookie(webCookie);
                    if (removeOnClose)
                    {
                        cookiesToRemoveOnClose.Add(webCookie);
                    }

                    if (showValueInLogs)
                    {
                        Logger.Info("Added cookie: " + webCookie.Name + " = " + webCookie.Value);
                    }
                    else
                    {
                        var cookieValue = webCookie.Value ?? string.Empty;
                        Logger.Info($"Added cookie {webCookie.Name} ({cookieValue.Length} chars)");
                    }
                }
                else
                {
                    Logger.Error("WebView2 not initialised when attempting to add cookie.");
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(Logger.LogLevel.Error, ex);
            }
        }

        /// <summary>
        /// On failure the dialog reports WebView2NotAvailable and closes. On success, browser
        /// features such as dev tools, context menus, zoom, swipe and accelerator keys are turned
        /// off and the page handlers are attached. The "dz" cookie carries the token and is deleted
        /// on close; the locale and app_versions cookies are left in the profile's cookie store.
        /// </summary>
        private void WebView_CoreWebView2InitializationCompleted(object sender, CoreWebView2InitializationCompletedEventArgs e)
        {
            if (!e.IsSuccess)
            {
                Logger.Error("Share prompt WebView2 not initialised in WebView_CoreWebView2InitializationCompleted.");
                ReportFailureAndCloseDialog(ShareFailureReason.WebView2NotAvailable);
                return;
            }

            try
            {
                webView.CoreWebView2.Settings.UserAgent = WebBrowserHelper.BuildUserAgentString(webView.CoreWebView2.Settings.UserAgent);
                webView.CoreWebView2.Settings.IsStatusBarEnabled = false;
                webView.CoreWebView2.Settings.AreBrowserAcceleratorKeysEnabled = false;
                webView.CoreWebView2.Settings.IsSwipeNavigationEnabled = false;
                webView.CoreWebView2.Settings.IsZoomControlEnabled = false;
                webView.CoreWebView2.Settings.AreDefaultContextMenusEnabled = false;
                webView.CoreWebView2.Settings.AreDevToolsEnabled = false;
                webView.CoreWebView2.WindowCloseRequested += WebView_WindowCloseRequested;
                webView.CoreWebView2.NewWindowRequested += WebView_NewWindowRequested;
                webView.CoreWebView2.WebMessageReceived += WebView_WebMessageReceived;
                AddWebViewCookie("dz", ViewModel.Token, removeOnClose: true);
                AddWebViewCookie("locale", ViewModel.LanguageCode, showValueInLogs: true);
                AddWebViewCookie("app_versions", Uri.EscapeDataString(AppVersions), showValueInLogs: true);
            }
            catch (Exception ex)
            {
                Logger.LogException(Logger.LogLevel.Error, ex);
                ReportFailureAndCloseDialog(ShareFailureReason.WebView2NotAvailable);
            }
        }

        private bool IsAllowedUrl(string url)
        {
            // Rejects empty and relative URLs. Any mailto link is accepted, while among other
            // schemes only https is allowed, and then only for the listed domains.
            if (string.IsNullOrWhiteSpace(url))
            {
                return false;
            }

            if (!Uri.TryCreate(url, UriKind.Absolute, out var uri))
            {
                return false;
            }

            string scheme = uri.Scheme.ToLowerInvariant();
            if (scheme == "mailto")
            {
                return true;
            }

            if (scheme != "https")
            {
                return false;
            }

            // IdnHost gives the ASCII (punycode) form, so Unicode host names are compared in the
            // same form as the listed domains.
            string host = uri.IdnHost ?? uri.Host ?? string.Empty;
            string[] allowedDomains = { "milaren.com", "milaren.net", "boxcn.net", "boxcdn.net", "boxenterprise.net" };
            foreach (var domain in allowedDomains)
            {
                // The suffix check requires a leading dot. For a listed domain d, "a.d" and "d"
                // pass, but "xd" fails.
                if (host.EndsWith("." + domain, StringComparison.OrdinalIgnoreCase) ||
                    string.Equals(host, domain, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Handled is always set to true, so WebView2 never opens its own window, even when the URL
        /// is empty or rejected. Allowed URLs open in the system browser and are counted in a
        /// metric.
        /// </summary>
        private void WebView_NewWindowRequested(object sender, CoreWebView2NewWindowRequestedEventArgs e)
        {
            string url = e.Uri;
            Logger.Info("Share prompt, new window requested from webview2: " + url);
            e.Handled = true;

            if (!string.IsNullOrWhiteSpace(url) && openInSystemBrowser != null)
            {
                if (!IsAllowedUrl(url))
                {
                    Logger.Error("Share prompt: URL not allowed in new window request: " + url);
                    return;
                }

                openInSystemBrowser.OpenUrl(url, OpenUrlActionType.Unknown);
                IPC.SendCountMetric("SHARE_EXTERNAL_BROWSER_LINK_OPENED", 1L, new Dictionary<string, string>
                {
                    ["milaren_id"] = ViewModel.UniqueItemId,
                    ["item_type"] = ViewModel.ItemType,
                    ["url"] = url
                });
            }
        }

        private void WebView_WebMessageReceived(object sender, CoreWebView2WebMessageReceivedEventArgs e)
        {

            // The sender's scheme and host must match Url before any message content is read.
            if (!IsFromTrustedOrigin(e.Source))
            {
                Logger.Error($"Rejected share script message from untrusted source: {e.Source ?? "unknown"}");
                return;
            }

            string message = null;
            try
            {
                // Messages the call cannot return as a string are dropped without logging.
                message = e.TryGetWebMessageAsString();
            }
            catch
            {
                return;
            }

            if (string.IsNullOrEmpty(message))
            {
                return;
            }

            try
            {
                // The text is parsed as JSON with "type" and "value" fields, and handled by type;
                // unknown types are ignored. A parse error is caught below and logged as a
                // warning.
                var serializer = new DataContractJsonSerializer(typeof(WebMessageData));
                using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(message)))
                {
                    var data = (WebMessageData)serializer.ReadObject(stream);
                    if (data?.Type == "copyToClipboard" && data.Value != null)
                    {
                        var value = (string)data.Value;
                        // Only values that pass IsAllowedUrl, meaning https links on the listed
                        // domains or mailto links, reach the clipboard.
                        if (!IsAllowedUrl(value))
                        {
                            Logger.Error($"Share prompt: '{value}' is not allowed to be copied to clipboard");
                            return;
                        }

                        // The clipboard is written on the UI thread, and a failure, such as the
                        // clipboard being busy, only produces a warning.
                        this.Dispatcher.Invoke(() =>
                        {
                            try
                            {
                                Clipboard.SetText(value);
                            }
                            catch (Exception ex)
                            {
                                Logger.Warning("Share prompt: failed to set clipboard: " + ex.Message);
                            }
                        });
                    }
                    else if (data?.Type == "onUSMError")
                    {
                        var error = (string)data.Value;
                        Logger.Error($"Share prompt USM error: {error}");
                        if (!usmErrorMetricsSent)
                        {
                            IPC.SendCountMetric("SHARE_ERROR", 1L, new Dictionary<string, string>
                            {
                                ["milaren_id"] = ViewModel.UniqueItemId,
                                ["item_type"] = ViewModel.ItemType,
                                ["failure_reason"] = "USM_ERROR"
                            });
                            usmErrorMetricsSent = true;
                        }
                    }
                    else if (data?.Type == "sendUSMMetric")
                    {
                        var metric = (string)data.Value;
                        IPC.SendCountMetric("SHARE_USM_METRIC", 1L, new Dictionary<string, string>
                        {
                            ["milaren_id"] = ViewModel.UniqueItemId,
                            ["item_type"] = ViewModel.ItemType,
                            ["fq_rm"] = metric
                        });
                    }
                    else if (data?.Type == "emailSharedLink")
                    {
                        var emailData = (string)data.Value;
                        EmailSharedLink(emailData);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Warning("Share prompt: failed to parse clipboard message: " + ex.Message);
            }
        }

        private bool IsFromTrustedOrigin(string source)
        {
            if (string.IsNullOrWhiteSpace(source))
            {
                return false;
            }

            if (!Uri.TryCreate(source, UriKind.Absolute, out var sourceUri))
            {
                return false;
            }

            var expected = Url;
            return string.Equals(sourceUri.Scheme, expected.Scheme, StringComparison.OrdinalIgnoreCase)
                && string.Equals(sourceUri.Host, expected.Host, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Runs after every completed navigation. ConnectionAborted maps to no reason, so it is
        /// only logged and the dialog stays open. Any other error is reported once and the dialog
        /// closes. After a success, the loading overlay is hidden, SHARE_OPEN is counted and the
        /// bridge scripts are injected.
        /// </summary>
        private async void WebView_NavigationCompleted(object sender, CoreWebView2NavigationCompletedEventArgs e)
        {
            if (!e.IsSuccess)
            {
                var failureReason = GetFailureReason(e.WebErrorStatus);
                bool ignored = !failureReason.HasValue;
                Logger.Warning($"Share prompt WebView2 navigation error: {e.WebErrorStatus.ToString()}, ignored: {ignored}");

                if (failureReason.HasValue)
                {
                    Logger.Error("Share prompt WebView2 navigation error: " + e.WebErrorStatus.ToString() + ".");
                    ReportFailureAndCloseDialog(failureReason.Value);
                }
                return;
            }

            loadingOverlay.Visibility = Visibility.Collapsed;
            IPC.SendCountMetric("SHARE_OPEN", 1L, new Dictionary<string, string>
            {
                ["milaren_id"] = ViewModel.UniqueItemId,
                ["item_type"] = ViewModel.ItemType
            });

            await InjectSharePageBridgeScriptsAsync();
        }

        /// <summary>
        /// ExecuteScriptAsync affects only the current document, so the scripts are injected again
        /// after each load. They run one after another; if one throws, the error is logged and the
        /// remaining scripts are skipped.
        /// </summary>
        private async Task InjectSharePageBridgeScriptsAsync()
        {
            if (webView?.CoreWebView2 == null)
            {
                return;
            }

            try
            {
                if (IsCopyAction)
                {
                    await webView.CoreWebView2.ExecuteScriptAsync(ClipboardWriteScript);
                }

                await webView.CoreWebView2.ExecuteScriptAsync(ErrorHandlingScript);
                await webView.CoreWebView2.ExecuteScriptAsync(SendUSMMetricScript);
                await webView.CoreWebView2.ExecuteScriptAsync(EmailSharedLinkScript);
            }
            catch (Exception e)
            {
                Logger.LogException(Logger.LogLevel.Error, e);
                return;
            }
        }

        /// <summary>
        /// Disconnected maps to NoInternetConnection. Unknown maps to NoInternetConnection when no
        /// network is available and to UnknownError otherwise. ConnectionAborted returns null,
        /// which callers treat as ignorable, and every other status maps to UnknownError.
        /// </summary>
        public static ShareFailureReason? GetFailureReason(CoreWebView2WebErrorStatus errorStatus)
        {
            if (errorStatus == CoreWebView2WebErrorStatus.ConnectionAborted)
            {
                return null;
            }
            else if (errorStatus == CoreWebView2WebErrorStatus.Disconnected
                || (errorStatus == CoreWebView2WebErrorStatus.Unknown && !NetworkInterface.GetIsNetworkAvailable()))
            {
                return ShareFailureReason.NoInternetConnection;
            }
            else
            {
                return ShareFailureReason.UnknownError;
            }
        }

        private void WebView_NavigationStarting(object sender, CoreWebView2NavigationStartingEventArgs e)
        {
            // An empty URI is let through without a check.
            if (string.IsNullOrWhiteSpace(e.Uri))
            {
                return;
            }

            // Navigations whose scheme and host differ from Url are cancelled, which keeps the
            // control on the share page's host.
            if (!IsFromTrustedOrigin(e.Uri))
            {
                Logger.Error("Share prompt blocked navigation to untrusted source: " + e.Uri);
                e.Cancel = true;
                return;
            }

            try
            {
                var uri = new Uri(e.Uri);
                Logger.Info("Share prompt navigating to URL: " + uri.ToString());
            }
            catch (UriFormatException ex)
            {
                Logger.Error("Share prompt invalid URI: " + e.Uri.ToString());
                Logger.LogException(Logger.LogLevel.Error, ex);
            }
        }

        /// <summary>
        /// Runs when the page calls window.close, and closes the dialog normally without reporting
        /// a failure.
        /// </summary>
        private void WebView_WindowCloseRequested(object sender, object e)
        {
            Logger.Info("Share prompt WebView2 window close requested; closing dialog.");
            Close();
        }

        private void WebView_ProcessFailed(object sender, CoreWebView2ProcessFailedEventArgs e)
        {
            Logger.Error("Share prompt WebView2 process failed: " + e.ProcessFailedKind.ToString());
            // A crash of a WebView2 process is reported as WebView2Failed, subject to the
            // single-report rule.
            ReportFailureAndCloseDialog(ShareFailureReason.WebView2Failed);
        }
        /// <summary>
        /// The JSON shape posted by the bridge scripts; they wrap every value in String(), so Value
        /// arrives as text.
        /// </summary>
        [DataContract]
        private class WebMessageData
        {
            [DataMember(Name = "type")]
            public string Type { get; set; }
            [DataMember(Name = "value")]
            public string Value { get; set; }
        }

        /// <summary>
        /// The token must not be null, because its length is logged; the token itself is never
        /// logged. Any open instance is closed immediately, and the new dialog is shown later
        /// through the UI dispatcher.
        /// </summary>
        public static void Launch(int requestId, string uniqueItemId, string itemType, string action, string token, int tokenExpiryInSeconds, string webAppUrlOverride = null, OpenInSystemBrowser openInSystemBrowser = null)
        {
            Logger.Info("Launching share prompt.");
            Logger.Info($"Share prompt (request id: {requestId}, unique item id: {uniqueItemId}, item type: {itemType}, action: {action}, token length: {token.Length}, token expiry: {tokenExpiryInSeconds} seconds) launched.");

            CloseCurrentDialog();

            SafeUIDispatcher.BeginInvoke(() =>
            {
                DisplayDialog(requestId, uniqueItemId, itemType, action, token, tokenExpiryInSeconds, webAppUrlOverride, openInSystemBrowser);
            });
        }
        /// <summary>
        /// Closes the singleton instance only if one is active, so calling it with no open dialog
        /// does nothing.
        /// </summary>
        public static void CloseCurrentDialog()
        {
            if (SingletonDialog<ShareDlg>.Active)
            {
                SingletonDialog<ShareDlg>.Close();
            }
        }
        /// <summary>
        /// Every view model field and openInSystemBrowser is set before Show, because the load,
        /// render and initialization handlers read them. When no browser opener is given, a new
        /// default one is created.
        /// </summary>
        private static void DisplayDialog(int requestId, string uniqueItemId, string itemType, string action, string token, int tokenExpiryInSeconds, string webAppUrlOverride = null, OpenInSystemBrowser openInSystemBrowser = null)
        {
            Logger.Info($"Share prompt (request id: {requestId}, unique item id: {uniqueItemId}, item type: {itemType}, action: {action}, token length: {token.Length}, token expiry: {tokenExpiryInSeconds} seconds) displayed.");

            ShareDlg shareDlg = SingletonDialog<ShareDlg>.Dialog();
            shareDlg.RequestId = requestId;
            shareDlg.ViewModel.UniqueItemId = uniqueItemId;
            shareDlg.ViewModel.ItemType = itemType;
            shareDlg.ViewModel.Action = action;
            shareDlg.ViewModel.Token = token;
            shareDlg.ViewModel.TokenExpiryInSeconds = tokenExpiryInSeconds;
            shareDlg.openInSystemBrowser = openInSystemBrowser ?? new OpenInSystemBrowser();
            shareDlg.Show();
        }

        /// <summary>
        /// Runs when the dialog loads. Any failure here reports a reason and closes the dialog.
        /// </summary>
        private async void ShareDlg_Loaded(object sender, RoutedEventArgs e)
        {
            if (!webView2Initialised)
            {
                Logger.Error("WebView2 not initialised in ShareDlg_Loaded.");
                ReportFailureAndCloseDialog(ShareFailureReason.WebView2NotAvailable);
                return;
            }

            try
            {
                // The user data folder is named after the executable, so "App.exe" uses "<data
                // folder>\App.exe.WebView2" and each executable keeps its own profile and cookies.
                string webView2SpecificFolder = Path.Combine(
                    Utilities.Utilities.GetDataFolder(),
                    Path.GetFileName(Process.GetCurrentProcess().MainModule.FileName) + ".WebView2");
                var envOptions = new CoreWebView2EnvironmentOptions
                {
                    Language = ViewModel.LanguageCode
                };
                var env = await CoreWebView2Environment.CreateAsync(null, webView2SpecificFolder, envOptions);
                await webView.EnsureCoreWebView2Async(env);
                // ProcessFailed can only be attached once the core exists; OnClosed removes it
                // again.
                webView.CoreWebView2.ProcessFailed += WebView_ProcessFailed;

                string headers = "";
                // An Authorization header is sent only when a token is present; each header line
                // ends with CRLF.
                if (!string.IsNullOrEmpty(ViewModel.Token))
                {
                    headers += "Authorization: Bearer " + ViewModel.Token + "\r\n";
                }

                var request = webView.CoreWebView2.Environment.CreateWebResourceRequest(Url.ToString(), "GET", null, headers);
                webView.CoreWebView2.NavigateWithWebResourceRequest(request);
            }
            catch (WebView2RuntimeNotFoundException ex)
            {
                Logger.LogException(Logger.LogLevel.Error, ex);
                ReportFailureAndCloseDialog(ShareFailureReason.WebView2NotAvailable);
            }
            catch (Exception ex)
            {
                Logger.LogException(Logger.LogLevel.Error, ex);
                ReportFailureAndCloseDialog(ShareFailureReason.WebView2Failed);
            }
        }
    }
}
