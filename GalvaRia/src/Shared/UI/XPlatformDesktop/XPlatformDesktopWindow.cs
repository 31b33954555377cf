using System;
using System.Windows;
using Microsoft.Extensions.FileProviders;
using XPlatformDesktopFramework;

namespace Shared.UI.XPlatformDesktop
{
    /// <summary>
    /// A window whose content is one XPlatformDesktop page in the controller's WebView2. The page
    /// comes from the embedded files, or from the local debug server when the program was started
    /// with --enable-xplatform-debug-mode.
    /// </summary>
    internal class XPlatformDesktopWindow : Window
    {
        /// <summary>
        /// The runtime that the WebView2 SDK the controller is built on (1.0.2903.40) targets;
        /// older runtimes may lack what it calls, such as custom scheme registration.
        /// </summary>
        internal static readonly Version MinimumWebView2Version = new Version(131, 0, 2903, 40);

        private readonly XPlatformDesktopController controller;

        protected XPlatformDesktopWindow(string startupTarget, string startupQuery, IXPlatformDesktopCallHandler callHandler, string logTag, IFileProvider embeddedFileProvider)
        {
            // Only the first call counts, so the first window opened sets up the framework's log.
            XPlatformDesktopLogger.Init(new XPlatformDesktopLoggerBridge());

            controller = new XPlatformDesktopController(global::Utilities.Utilities.GetXPlatformDebugModeAddress() ?? startupTarget,
                                                        startupQuery, callHandler, logTag, embeddedFileProvider);
            Content = controller.GetWebView();
            Loaded += async delegate { await controller.LoadTarget(); };
            Closed += delegate { controller.Dispose(); };
        }
    }
}
