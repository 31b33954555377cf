/*
 * Owns a WPF WebView2 control and runs it in one of two modes chosen from the startup target. A
 * loopback http(s) URL selects debug mode, which loads that server directly with dev tools
 * enabled. Any other target is an embedded resource path served through the custom scheme handler.
 * After construction, LoadTarget creates the environment, attaches handlers and navigates. Page
 * messages are parsed into DesktopIpcCall records and passed to the call handler, and a JSON reply
 * is posted back only for calls carrying an id.
 */
using Microsoft.Extensions.FileProviders;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.Wpf;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text.Json;
using System.Threading.Tasks;

namespace XPlatformDesktopFramework
{
    public sealed class XPlatformDesktopController : IDisposable
    {
        /// <summary>
        /// Created in the constructor and set to null by Dispose.
        /// </summary>
        private WebView2 webView;
        private bool disposed;
        private SylaRioXPlatSchemeHandler schemeHandler;

        private readonly IXPlatformDesktopCallHandler callHandler;
        private readonly string logTag;
        private readonly string resourcePath;
        private readonly IFileProvider embeddedFileProvider;
        /// <summary>
        /// Either the debug URL with the query appended, or the scheme handler's startup URI.
        /// </summary>
        private Uri initialUri;
        private readonly bool isLocalDebugMode;

        public XPlatformDesktopController(string startupTarget, string startupQuery, IXPlatformDesktopCallHandler callHandler, string logTag)
            : this (startupTarget, startupQuery, callHandler, logTag, null)
        {
        }

        /// <summary>
        /// embeddedFileProvider may be null only when startupTarget is a loopback http(s) URL.
        /// </summary>
        public XPlatformDesktopController(string startupTarget, string startupQuery, IXPlatformDesktopCallHandler callHandler, string logTag, IFileProvider embeddedFileProvider)
        {
            if (string.IsNullOrWhiteSpace(startupTarget))
            {
                throw new ArgumentNullException(nameof(startupTarget));
            }

            if (callHandler == null)
            {
                throw new ArgumentNullException(nameof(callHandler));
            }

            if (string.IsNullOrWhiteSpace(logTag))
            {
                throw new ArgumentException("Log tag must not be empty.", nameof(logTag));
            }

            this.callHandler = callHandler;
            this.logTag = logTag;
            this.webView = new WebView2();
            this.embeddedFileProvider = embeddedFileProvider;
            string normalizedQuery = NormalizeQuery(startupQuery);
            if (TryParseLocalhostHttpUri(startupTarget, out Uri debugUri))
            {
                isLocalDebugMode = true;
                initialUri = AppendQuery(debugUri, normalizedQuery);
                resourcePath = null;
                schemeHandler = null;
                return;
            }

            if (this.embeddedFileProvider == null)
            {
                throw new ArgumentNullException(nameof(embeddedFileProvider), "Embedded file provider is required for non-debug mode.");
            }

            isLocalDebugMode = false;
            resourcePath = startupTarget;
            schemeHandler = new SylaRioXPlatSchemeHandler(resourcePath, this.embeddedFileProvider, normalizedQuery);

            initialUri = schemeHandler.StartupUri;
        }

        public bool IsLocalDebugMode => isLocalDebugMode;

        public WebView2 GetWebView() => webView;

        public async Task LoadTarget()
        {
            try
            {
                // The order matters. The environment must exist with the scheme registered before
                // EnsureCoreWebView2Async, and the handlers must be attached before Navigate, so
                // that the first navigation is already filtered. Exceptions are logged and
                // swallowed, so an awaiting caller sees no failure.
                CoreWebView2Environment coreWebView2Environment = await CreateEnvironmentAsync();
                await this.webView.EnsureCoreWebView2Async(coreWebView2Environment);
                InitializeCoreWebView2();
                this.webView.CoreWebView2.Navigate(initialUri.ToString());
            }
            catch (Exception ex)
            {
                XPlatformDesktopLogger.Error($"Failed to initialize WebView2: {ex}", logTag);
            }
        }

        public Task<CoreWebView2Environment> CreateEnvironmentAsync()
        {
            CoreWebView2CustomSchemeRegistration schemeRegistration = SylaRioXPlatSchemeHandler.CreateSchemeRegistration();

            var option = new CoreWebView2EnvironmentOptions(
                            additionalBrowserArguments: null,
                            language: null,
                            targetCompatibleBrowserVersion: null,
                            allowSingleSignOnUsingOSPrimaryAccount: false,
                            customSchemeRegistrations: new List<CoreWebView2CustomSchemeRegistration> { schemeRegistration }
                        );

            // Executable "App.exe" with tag "Main" gives "App.exe_Main.WebView2" under the data
            // folder, so each tag gets its own browser profile.
            string userDataFolder = Path.Combine(Utilities.Utilities.GetDataFolder(),
                                                Path.GetFileName(Process.GetCurrentProcess().MainModule.FileName) + "_" + logTag + ".WebView2");                      

            // A null browser folder makes WebView2 use the installed runtime.
            return CoreWebView2Environment.CreateAsync(null, userDataFolder, option);
        }

        private void InitializeCoreWebView2()
        {
            // In debug mode schemeHandler is null and no custom scheme requests are served.
            if (!isLocalDebugMode)
            {
                schemeHandler.ApplyCustomSchemeHandler(this.webView.CoreWebView2);
            }

            this.webView.CoreWebView2.Settings.AreDevToolsEnabled = isLocalDebugMode;

            this.webView.CoreWebView2.NavigationStarting += OnNavigationStarting;
            this.webView.CoreWebView2.NavigationCompleted += OnNavigationCompleted;
            this.webView.CoreWebView2.WebMessageReceived += OnWebMessageReceived;
        }

        private void OnNavigationStarting(object sender, CoreWebView2NavigationStartingEventArgs e)
        {
            // A URI that cannot be parsed is cancelled rather than allowed through.
            if (!Uri.TryCreate(e.Uri, UriKind.Absolute, out Uri uri))
            {
                e.Cancel = true;
                return;
            }

            if (isLocalDebugMode)
            {
                // Debug mode allows any loopback http or https address on any port, and nothing
                // else.
                bool isLocalhostHttp = (string.Equals(uri.Scheme, Uri.UriSchemeHttp, StringComparison.OrdinalIgnoreCase) ||
                                        string.Equals(uri.Scheme, Uri.UriSchemeHttps, StringComparison.OrdinalIgnoreCase)) &&
                                        uri.IsLoopback;

                if (!isLocalhostHttp)
                {
                    e.Cancel = true;
                }

                return;
            }

            // Outside debug mode only the custom scheme origin may load.
            if (schemeHandler == null || !schemeHandler.IsAllowedNavigation(uri))
            {
                e.Cancel = true;
            }
        }

        private void OnNavigationCompleted(object sender, CoreWebView2NavigationCompletedEventArgs e)
        {
            if (!e.IsSuccess)
            {
                XPlatformDesktopLogger.Error($"Navigation failed: {e.WebErrorStatus}", logTag);
                return;
            }
        }

        private void OnWebMessageReceived(object sender, CoreWebView2WebMessageReceivedEventArgs e)
        {
            DesktopIpcCall message;
            try
            {
                // Parse already catches JSON errors and returns null. This catch covers anything
                // else it might throw.
                message = DesktopIpcCall.Parse(e.WebMessageAsJson, logTag);
            }
            catch (Exception ex)
            {
                XPlatformDesktopLogger.Error($"Received json is invalid: {ex}", logTag);
                return;
            }

            if (message == null || string.IsNullOrWhiteSpace(message.FunctionName))
            {
                XPlatformDesktopLogger.Error("Invalid payload or missing function name", logTag);
                return;
            }
            // The presence of an id picks the path. With an id, the handler's return value is
            // posted back. Without one, the call is one-way and any result is discarded.
            bool expectsResponse = !string.IsNullOrWhiteSpace(message.MessageId);
            try
            {
                if (!expectsResponse)
                {
                    callHandler.HandleFunctionCall(message.FunctionName, message.Args);
                    return;
                }
                string responsePayload = callHandler.HandleFunctionCallWithResponse(message.FunctionName, message.Args);
                this.SendResponse(message.MessageId, responsePayload, null);
            }
            catch (Exception ex)
            {
                // When the handler throws, a call with an id still gets a reply with Success false
                // and the exception message, so the page learns of the failure.
                if (expectsResponse)
                {
                    this.SendResponse(message.MessageId, null, ex.Message);
                }

                XPlatformDesktopLogger.Error($"Error while handling IPC call: {ex}", logTag);
            }
        }

        private void SendResponse(string messageId, string response, string error)
        {
            if (this.webView?.CoreWebView2 is null)
            {
                throw new InvalidOperationException("WebView2 is not initialized");
            }

            // Success is derived from the error text. A successful call serializes as
            // {"id":"7","success":true,"data":"..."} with error omitted.
            XPlatformCallResponse payload = new XPlatformCallResponse
            {
                Id = messageId,
                Success = string.IsNullOrWhiteSpace(error),
                Data = response,
                Error = error
            };

            string responseJson = JsonSerializer.Serialize(payload, JsonSerializerSettings.Options);
            // The reply is posted as JSON, so the page receives an object rather than a string.
            this.webView.CoreWebView2.PostWebMessageAsJson(responseJson);
        }

        /// <summary>
        /// Repeated calls do nothing after the first call.
        /// </summary>
        public void Dispose()
        {
            if (!disposed)
            {
                webView?.Dispose();
                webView = null;
                disposed = true;
            }
        }

        private static bool TryParseLocalhostHttpUri(string input, out Uri result)
        {
            if (Uri.TryCreate(input, UriKind.Absolute, out Uri candidate) &&
                (string.Equals(candidate.Scheme, Uri.UriSchemeHttp, StringComparison.OrdinalIgnoreCase) ||
                 string.Equals(candidate.Scheme, Uri.UriSchemeHttps, StringComparison.OrdinalIgnoreCase)) &&
                candidate.IsLoopback)
            {
                result = candidate;
                return true;
            }

            result = null;
            return false;
        }

        private static Uri AppendQuery(Uri uri, string query)
        {
            string normalizedQuery = NormalizeQuery(query);
            if (string.IsNullOrEmpty(normalizedQuery))
            {
                return uri;
            }

            UriBuilder builder = new UriBuilder(uri);
            string currentQuery = builder.Query?.TrimStart('?');
            if (string.IsNullOrWhiteSpace(currentQuery))
            {
                builder.Query = normalizedQuery;
            }
            else
            {
                builder.Query = currentQuery + "&" + normalizedQuery;
            }

            return builder.Uri;
        }

        /// <summary>
        /// Surrounding whitespace and a leading '?' are removed, so " ?a=1 " becomes "a=1". Null or
        /// blank input gives an empty string.
        /// </summary>
        private static string NormalizeQuery(string query)
        {
            if (string.IsNullOrWhiteSpace(query))
            {
                return string.Empty;
            }

            return query.Trim().TrimStart('?');
        }
    }
}
