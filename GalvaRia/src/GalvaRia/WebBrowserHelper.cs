using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

using Shared;
using Shared.Native;
using Shared.Native.URLMon;
using Shared.UI;

namespace GalvaRia
{
    /// <summary>
    /// Adds event hooking capabilities to a WPF web browser.
    /// </summary>
    internal partial class WebBrowserHelper
    {
        private static readonly Uri AboutBlankUri = new Uri("about:blank");

        /// <summary>
        /// Store if this helper has set the callbacks on the WebBrowser
        /// </summary>
        private bool callbacksSet;

        /// <summary>
        /// A delegate for the NavigateError event.
        /// </summary>
        /// <param name="url">The URL being navigated to.</param>
        /// <param name="statusCode">The HTTP status code.</param>
        internal delegate void NavigateErrorEvent(string url, int statusCode);

        /// <summary>
        /// Raised when there is a navigation error.
        /// </summary>
        internal event NavigateErrorEvent NavigateError;

        /// <summary>
        /// A delegate for the BeforeNavigate event.
        /// </summary>
        /// <param name="url">The URL being navigated to.</param>
        internal delegate void BeforeNavigateEvent(string url);

        /// <summary>
        /// Raised before every navigation begins.
        /// </summary>
        internal event BeforeNavigateEvent BeforeNavigate;

        /// <summary>
        /// This suffix marks the user agent as the client's own; the constructor checks for it so
        /// it is not appended twice.
        /// </summary>
        internal static string UserAgentDriveInfo => "SylaRio/" + VersionInfo.Version.ToString(3);

        internal static String BuildUserAgentString(string browserUA)
        {
            return browserUA + " " + UserAgentDriveInfo;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="WebBrowserHelper"/> class.
        /// </summary>
        /// <param name="window">The parent window for this browser.</param>
        /// <param name="browser">The web browser control to manage.</param>
        internal WebBrowserHelper(Window window, WebBrowser browser)
        {
            // Set INTERNET_SUPPRESS_COOKIE_PERSIST to make cookies dissapear when moving between users
            // MSDN article describes resetting the cookies but that did not work.  This persist setting
            // does work, however, so cookies will persist from web session to web session, but not
            // from user to user.
            //
            // http://msdn.microsoft.com/en-us/library/windows/desktop/aa385328(v=vs.85).aspx
            bool retVal = WinINet.InternetSetOption(WinINet.INTERNET_OPTION_SUPPRESS_BEHAVIOR, WinINet.INTERNET_SUPPRESS_COOKIE_PERSIST);
            Logger.Info($"InternetSetOption(INTERNET_OPTION_SUPPRESS_BEHAVIOR, INTERNET_SUPPRESS_COOKIE_PERSIST) - returned: {retVal}");

            //Call INTERNET_OPTION_END_BROWSER_SESSION to make cookies dissapear when moving between users
            retVal = WinINet.InternetSetOption(WinINet.INTERNET_OPTION_END_BROWSER_SESSION, null);
            Logger.Info($"InternetSetOption(INTERNET_OPTION_END_BROWSER_SESSION) - returned: {retVal}");

            // Update User-Agent
            string userAgent = GetUserAgent(true);
            // An empty user agent is only logged, and the system value is left unchanged.
            if (string.IsNullOrEmpty(userAgent))
            {
                Logger.Warning("Unable to get the current User-Agent string");
            }
            else if (!userAgent.Contains(UserAgentDriveInfo))
            {
                SetUserAgent(BuildUserAgentString(userAgent));
            }
            Logger.Info("Current User-Agent set to: " + GetUserAgent(false));

            // We need to block navigation once before loading the actual URL so that the session
            // is created for cookies to be persisted. Having pause screen helps it load faster.
            browser.Navigated += OnNavigated;

            // We need to dispose of the WebBrowser to prevent access to dead interface pointers on
            // the underlying ActiveX control.
            window.Closed += (s, e) =>
            {
                browser.Dispose();
            };

            // The first navigation goes to about:blank so the cookie session exists before the
            // real URL loads.
            browser.Source = AboutBlankUri;
        }

       /// <summary>
       /// With loadFromSystem true, the user agent is refreshed from the registry before it is
       /// read, so changes made outside this process show up.
       /// </summary>
       internal static string GetUserAgent(bool loadFromSystem)
        {
            if (loadFromSystem)
            {
                // Reload browser settings from the registry, as per http://support.microsoft.com/kb/183539
                uint retVal = NativeMethods.UrlMkSetSessionOption(NativeMethods.URLMON_OPTION_USERAGENT_REFRESH, null, 0, 0);
                if (retVal != HResult.S_OK)
                {
                    int error = Marshal.GetLastWin32Error();
                    Logger.Warning($"UrlMkSetSessionOption(URLMON_OPTION_USERAGENT_REFRESH) failed - hresult: {retVal}, error: {error}");
                }
            }

            // Use the MSDN-specified technique to retrieve the current value by using an empty
            // buffer first.
            uint bufferLength = 0;
            // The first call passes a null buffer only to learn the required length. A non-OK
            // result here is expected and only logged at Info level.
            uint result = NativeMethods.UrlMkGetSessionOption(NativeMethods.URLMON_OPTION_USERAGENT, null, 0, ref bufferLength, 0);

            // ERROR_INSUFFICIENT_BUFFER is not an error in getting the bufferLength, we just want
            // to handle this separately from the general actual error case.
            if (result != HResult.S_OK)
            {
                int error = Marshal.GetLastWin32Error();
                Logger.Info($"UrlMkGetSessionOption(URLMON_OPTION_USERAGENT) seemingly failed - hresult: {result}, error: {error}, buffer length: {bufferLength}");
            }

            if (bufferLength > 0)
            {
                // The buffer gets four spare characters, and one less than its capacity is passed,
                // so there is room beyond the reported length.
                StringBuilder buffer = new StringBuilder((int)bufferLength + 4);

                // Retrieve the User-Agent string for InternetOpen()
                result = NativeMethods.UrlMkGetSessionOption(NativeMethods.URLMON_OPTION_USERAGENT, buffer, (uint)(buffer.Capacity - 1), ref bufferLength, 0);
                if (result != HResult.S_OK)
                {
                    int error = Marshal.GetLastWin32Error();
                    Logger.Info($"UrlMkGetSessionOption(URLMON_OPTION_USERAGENT) seemingly failed - hresult: {result}, error: {error}, buffer length: {bufferLength}");
                }

                return buffer.ToString();
            }

            return string.Empty;
        }

        internal static void SetUserAgent(string userAgent)
        {
            Logger.Info("user agent: " + userAgent);

            // A null or empty value is logged and ignored.
            if (!string.IsNullOrEmpty(userAgent))
            {
                // Reload browser settings from the registry, as per http://support.microsoft.com/kb/183539
                uint retVal = NativeMethods.UrlMkSetSessionOption(NativeMethods.URLMON_OPTION_USERAGENT_REFRESH, null, 0, 0);
                if (retVal != HResult.S_OK)
                {
                    int error = Marshal.GetLastWin32Error();
                    Logger.Warning($"UrlMkSetSessionOption(URLMON_OPTION_USERAGENT_REFRESH) failed - hresult: {retVal}, error: {error}");
                    // If the refresh fails, the new user agent is not applied.
                    return;
                }

                // Set the User-agent to the given value. This will ensure that webservices
                // and web applications display the correct UI elements.
                retVal = NativeMethods.UrlMkSetSessionOption(
                    NativeMethods.URLMON_OPTION_USERAGENT,
                    userAgent,
                    (uint)userAgent.Length,
                    0);

                if (retVal != HResult.S_OK)
                {
                    int error = Marshal.GetLastWin32Error();
                    Logger.Warning($"UrlMkSetSessionOption(URLMON_OPTION_USERAGENT) failed - user agent: {userAgent}, hresult: {retVal}, error: {error}");
                }
            }
        }

        /// <summary>
        /// Tells us if the user tried to cancel the WebBrowser by navigating to "about:blank".
        /// </summary>
        /// <param name="e">The navigation event generated by WebBrowser.</param>
        /// <returns>True if "about:blank", false otherwise.</returns>
        internal static bool IsAboutBlank(NavigationEventArgs e)
        {
            // IsBaseOf also matches URIs that start with about:blank, not only the exact value.
            return (e.Uri != null) && AboutBlankUri.IsBaseOf(e.Uri);
        }

        /// <summary>
        /// Raises <see cref="BeforeNavigate"/> with the URL being navigated to.
        /// </summary>
        /// <param name="pDisp">Object that receives the event notifications. This parameter is optional if sourceObject is specified.</param>
        /// <param name="URL">URL to navigate to. This parameter is optional if pDisp is specified.</param>
        /// <param name="Flags">Not supported. This parameter is reserved and must be set to NULL for navigate methods.</param>
        /// <param name="TargetFrameName">Name of the frame in which the resource is to be displayed.</param>
        /// <param name="PostData">Data to send to the server if the HTTP <b>POST</b> transaction is used.</param>
        /// <param name="Headers">Additional HTTP headers to send to the server (HTTP resources only).</param>
        /// <param name="Cancel">Value that determines whether to cancel the event.</param>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("StyleCop.CSharp.NamingRules", "SA1305:FieldNamesMustNotUseHungarianNotation", Justification = "PInvoke - consistent naming")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("StyleCop.CSharp.NamingRules", "SA1306:FieldNamesMustBeginWithLowerCaseLetter", Justification = "PInvoke - consistent naming")]
        private void OnBeforeNavigate(object pDisp, ref object URL, ref object Flags, ref object TargetFrameName, ref object PostData, ref object Headers, ref bool Cancel)
        {
            this.BeforeNavigate?.Invoke(URL as string);
        }

        /// <summary>
        /// Raises <see cref="NavigateError"/> with the URL and the status code of the failed navigation.
        /// </summary>
        /// <param name="pDisp">An object that evaluates to the top-level or frame WebBrowser object corresponding to the event.</param>
        /// <param name="URL">The requested URL.</param>
        /// <param name="Frame">The requested target frame.</param>
        /// <param name="StatusCode">The error code. Error codes are described in Error Codes.</param>
        /// <param name="Cancel">Indicates whether the navigation should be canceled. Set to True to cancel.</param>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("StyleCop.CSharp.NamingRules", "SA1305:FieldNamesMustNotUseHungarianNotation", Justification = "PInvoke - consistent naming")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("StyleCop.CSharp.NamingRules", "SA1306:FieldNamesMustBeginWithLowerCaseLetter", Justification = "PInvoke - consistent naming")]
        private void OnNavigateError(object pDisp, ref object URL, ref object Frame, ref object StatusCode, ref bool Cancel)
        {
            // This unboxing cast throws unless StatusCode is a boxed int.
            this.NavigateError?.Invoke(URL as string, (int)StatusCode);
        }
    }
}
