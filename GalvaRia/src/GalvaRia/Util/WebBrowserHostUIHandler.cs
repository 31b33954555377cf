/*
 * Customizes a WPF WebBrowser's MSHTML document by registering itself as the document's UI
 * handler. The constructor registers on any document already present. Each navigation registers
 * again on the new document and, when the display is scaled equally on both axes, sets the optical
 * zoom to match. After a page loads, the browser control is resized to the body's scroll size. Of
 * the handler callbacks, only context menus, host info, key translation and the external object
 * get real answers; the rest report not implemented.
 */
namespace GalvaRia.Util
{
    using System;
    using System.Runtime.InteropServices;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Interop;
    using System.Windows.Media;
    using System.Windows.Navigation;
    using Shared.Native;

    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.StyleCop.CSharp.NamingRules", "SA1305:FieldNamesMustNotUseHungarianNotation", Justification = "Using Win32 naming for consistency.")]
    public class WebBrowserHostUIHandler : IDocHostUIHandler, ICustomDoc
    {
        /// <summary>
        /// The DPI flag is added to the host flags in GetHostInfo; the zoom command and the
        /// no-prompt option are used by SetZoom.
        /// </summary>
        private const uint DOCHOSTUIFLAG_DPI_AWARE = 0x40000000;
        private const uint OLECMDID_OPTICAL_ZOOM = 63;
        private const uint OLECMDEXECOPT_DONTPROMPTUSER = 2;

        public WebBrowserHostUIHandler(WebBrowser browser)
        {
            this.Browser = browser;
            this.Browser.Navigated += this.OnNavigated;
            this.Browser.LoadCompleted += this.OnLoadCompleted;
            ICustomDoc customDoc = this.Browser.Document as ICustomDoc;
            if (customDoc != null)
            {
                customDoc.SetUIHandler(this);
            }
        }

        private WebBrowser Browser { get; }

        /// <summary>
        /// Returning S_OK tells MSHTML the host handled the menu, so the default context menu
        /// doesn't appear.
        /// </summary>
        uint IDocHostUIHandler.ShowContextMenu(uint dwID, Common.POINT ppt, object pcmdtReserved, object pdispReserved)
        {
            return 0;
        }

        uint IDocHostUIHandler.GetHostInfo(DOCHOSTUIINFO info)
        {
            // The flag is OR-ed in, so flags already set on the structure are kept.
            info.dwFlags |= DOCHOSTUIFLAG_DPI_AWARE;
            info.dwDoubleClick = 0;
            return 0;
        }

        uint IDocHostUIHandler.ShowUI(uint dwID, object pActiveObject, object pCommandTarget, object pFrame, object pDoc)
        {
            // E_NOTIMPL leaves this and the similar callbacks below to MSHTML's own defaults.
            return unchecked((uint)Common.E_NOTIMPL);
        }

        uint IDocHostUIHandler.HideUI()
        {
            return unchecked((uint)Common.E_NOTIMPL);
        }

        uint IDocHostUIHandler.UpdateUI()
        {
            return unchecked((uint)Common.E_NOTIMPL);
        }

        uint IDocHostUIHandler.EnableModeless(bool fEnable)
        {
            return unchecked((uint)Common.E_NOTIMPL);
        }

        uint IDocHostUIHandler.OnDocWindowActivate(bool fActivate)
        {
            return unchecked((uint)Common.E_NOTIMPL);
        }

        uint IDocHostUIHandler.OnFrameWindowActivate(bool fActivate)
        {
            return unchecked((uint)Common.E_NOTIMPL);
        }

        uint IDocHostUIHandler.ResizeBorder(Common.RECT prcBorder, object pUIWindow, bool fFrameWindow)
        {
            return unchecked((uint)Common.E_NOTIMPL);
        }

        uint IDocHostUIHandler.TranslateAccelerator(MSG lpMsg, ref Guid pguidCmdGroup, uint nCmdID)
        {
            // S_FALSE means the key was not handled, so the browser processes it normally.
            return (uint)Common.S_FALSE;
        }

        uint IDocHostUIHandler.GetOptionKeyPath(out string pchKey, uint dw)
        {
            pchKey = string.Empty;
            return unchecked((uint)Common.E_NOTIMPL);
        }

        uint IDocHostUIHandler.GetDropTarget(object pDropTarget, out object ppDropTarget)
        {
            ppDropTarget = null;
            return unchecked((uint)Common.E_NOTIMPL);
        }

        uint IDocHostUIHandler.GetExternal(out object ppDispatch)
        {
            // Script calls to window.external reach the browser's ObjectForScripting.
            ppDispatch = this.Browser.ObjectForScripting;
            return 0;
        }

        uint IDocHostUIHandler.TranslateUrl(uint dwTranslate, string pchURLIn, out string ppchURLOut)
        {
            ppchURLOut = null;
            return unchecked((uint)Common.E_NOTIMPL);
        }

        uint IDocHostUIHandler.FilterDataObject(IDataObject pDO, out IDataObject ppDORet)
        {
            ppDORet = null;
            return unchecked((uint)Common.E_NOTIMPL);
        }

        uint ICustomDoc.SetUIHandler(IDocHostUIHandler pUIHandler)
        {
            // The argument is ignored; the handler set on the current document is always this one.
            return (this.Browser.Document as ICustomDoc).SetUIHandler(this);
        }

        private static void SetZoom(IOleCommandTarget commandDispatcher, int zoomPercentage)
        {
            using (var htmlZoom = OLEVariant.Create(zoomPercentage))
            {
                // The percentage goes in as a VARIANT input, and no output is requested.
                commandDispatcher.Exec(null, OLECMDID_OPTICAL_ZOOM, OLECMDEXECOPT_DONTPROMPTUSER, (IntPtr)htmlZoom, IntPtr.Zero);
            }
        }

        private void OnNavigated(object sender, NavigationEventArgs e)
        {
            (this.Browser.Document as ICustomDoc)?.SetUIHandler(this);
            if (this.Browser.Document is IOleCommandTarget commandDispatcher)
            {
                // find dpi (zoom level)
                var presentationSource = PresentationSource.FromVisual(this.Browser);
                if (presentationSource != null && presentationSource.CompositionTarget != null)
                {
                    var zoomTransform = presentationSource.CompositionTarget.TransformToDevice;
                    // Zoom is applied only for a uniform scale other than 1. The cast truncates,
                    // so a scale of 1.333 gives 133.
                    if (zoomTransform.M11 == zoomTransform.M22 && zoomTransform.M11 != 1)
                    {
                        // The scale is used directly, so 1.25 gives 125% and 1.5 gives 150%.
                        var zoomPercentage = (int)(zoomTransform.M11 * 100);
                        SetZoom(commandDispatcher, zoomPercentage);
                    }
                }
            }
        }

        private void OnLoadCompleted(object sender, NavigationEventArgs e)
        {
            // Late binding reaches the MSHTML body without interop types. If the body is missing
            // or either call fails, the size stays as it was.
            dynamic document = this.Browser.Document;
            try
            {
                this.Browser.Width = document.body.scrollWidth;
                this.Browser.Height = document.body.scrollHeight;
            }
            catch
            {
                // pass
            }
        }
    }
}
