namespace GalvaRia
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Interop;
    using System.Windows.Media;
    using System.Windows.Navigation;
    using Shared.Native;
    using static Shared.Native.OleCommandTarget;
    using Common = Shared.Native.Common;

    /// <summary>
    /// Document host UI handler for a WPF WebBrowser control. It marks the host
    /// as DPI aware, suppresses the context menu, exposes the browser's scripting
    /// object, scales the zoom to the display DPI and optionally resizes the
    /// browser to its content once loading completes.
    /// </summary>
    [SuppressMessage("Microsoft.StyleCop.CSharp.NamingRules", "SA1305:FieldNamesMustNotUseHungarianNotation", Justification = "Using Win32 naming for consistency.")]
    public class WebBrowserHostUIHandler : IDocHostUIHandler, ICustomDoc
    {
        /// <summary>
        /// Whether the browser is resized to its content when loading completes.
        /// </summary>
        public bool ResizeToContent { get; set; } = true;

        /// <summary>
        /// Constructor for WebBrowserHostUI
        /// </summary>
        /// <param name="browser">WebBrowser to add a host config to.</param>
        public WebBrowserHostUIHandler(WebBrowser browser)
        {
            this.Browser = browser;
            Browser.Navigated += new NavigatedEventHandler(OnNavigated);
            Browser.LoadCompleted += new LoadCompletedEventHandler(OnLoadCompleted);
            //methods aren't available before the document is loaded,
            //so not setting the host flags here

            if (Browser.Document is ICustomDoc iDoc)
            {
                // The handler is attached here if a document already exists; OnNavigated attaches it otherwise.
                iDoc.SetUIHandler(this);
            }
        }
        
        /// <summary>
        /// Returned from ICustomDoc.SetUIHandler and indicates if setting the new
        /// Handler succeeded.
        /// </summary>
        private const uint S_OK = 0;

        /// <summary>
        /// The host is DPI aware.
        /// Set in GetHostInfo.
        /// </summary>
        private const uint DOCHOSTUIFLAG_DPI_AWARE = 0x40000000;

        /// <summary>
        /// Execute the command without prompting the user.
        /// </summary>
        private const uint OLECMDEXECOPT_DONTPROMPTUSER = 2;

        #region private properties
        private WebBrowser Browser { get; }
        #endregion private properties

        #region implementation of: IDocHostUIHandler
        uint IDocHostUIHandler.ShowContextMenu(uint dwID, Common.POINT ppt, object pcmdtReserved, object pdispReserved)
        {
            //Not needed, the host doesn't provide a context menu
            return S_OK;
        }

        uint IDocHostUIHandler.GetHostInfo(DOCHOSTUIINFO info)
        {
            // Marking the host DPI aware lets OnNavigated apply its own zoom.
            info.dwFlags |= DOCHOSTUIFLAG_DPI_AWARE;
            info.dwDoubleClick = 0;
            return S_OK;
        }

        //Hide toolbars here, WPF handles it on it's own
        uint IDocHostUIHandler.ShowUI(uint dwID, object pActiveObject, object pCommandTarget, object pFrame, object pDoc)
        {
            // E_NOTIMPL asks the browser to use its default behaviour for this callback.
            return Common.E_NOTIMPL;
        }
        uint IDocHostUIHandler.HideUI()
        {
            return Common.E_NOTIMPL;
        }
        uint IDocHostUIHandler.UpdateUI()
        {
            return Common.E_NOTIMPL;
        }

        //WPF doesn't support modeless dialog boxes
        uint IDocHostUIHandler.EnableModeless(bool fEnable)
        {
            return Common.E_NOTIMPL;
        }

        uint IDocHostUIHandler.OnDocWindowActivate(bool fActivate)
        {
            return Common.E_NOTIMPL;
        }
        uint IDocHostUIHandler.OnFrameWindowActivate(bool fActivate)
        {
            return Common.E_NOTIMPL;
        }
        uint IDocHostUIHandler.ResizeBorder(Common.RECT prcBorder, object pUIWindow, bool fFrameWindow)
        {
            return Common.E_NOTIMPL;
        }

        uint IDocHostUIHandler.TranslateAccelerator(ref MSG lpMsg, ref Guid pguidCmdGroup, uint nCmdID)
        {
            //let WPF try to process the accelerator
            return Common.S_FALSE;
        }

        uint IDocHostUIHandler.GetOptionKeyPath(out string pchKey, uint dw)
        {
            pchKey = String.Empty;
            return Common.E_NOTIMPL;
        }

        uint IDocHostUIHandler.GetDropTarget(object pDropTarget, out object ppDropTarget)
        {
            //WPF should preserve any OLE drag & drop behaviors the original control had
            ppDropTarget = null;
            return Common.E_NOTIMPL;
        }

        uint IDocHostUIHandler.GetExternal(out object ppDispatch)
        {
            // Page script reaches the host through window.external, which is the control's
            // ObjectForScripting; for the login dialog that is its JSObject.
            ppDispatch = Browser.ObjectForScripting;
            return S_OK;
        }

        //I don't see any reason not to let the default version of this happen
        uint IDocHostUIHandler.TranslateUrl(uint dwTranslate, string pchURLIn, out string ppchURLOut)
        {
            ppchURLOut = null;
            return Common.E_NOTIMPL;
        }


        //If you do implement drag & drop, this can be used to filter the object
        uint IDocHostUIHandler.FilterDataObject(System.Windows.IDataObject pDO, out System.Windows.IDataObject ppDORet)
        {
            ppDORet = null;
            return Common.E_NOTIMPL;
        }
        #endregion implementation of: IDocHostUIHandler

        #region implementation of: ICustomDoc
        uint ICustomDoc.SetUIHandler(IDocHostUIHandler pUIHandler)
        {
            // This hands the handler to the browser's current document and returns that call's
            // result; the handler passed in is not used.
            return (Browser.Document as ICustomDoc).SetUIHandler(this);
        }
        #endregion implementation of: ICustomDoc

        /// <summary>
        /// Optical zoom is given as a percentage, where 100 means no scaling.
        /// </summary>
        private static void SetZoom(IOleCommandTarget commandDispatcher, int zoomPercentage)
        {
            using (OLEVariant vZoom = OLEVariant.Create(zoomPercentage))
            {
                commandDispatcher.Exec(null, (uint)OLECMDID.OLECMDID_OPTICAL_ZOOM, OLECMDEXECOPT_DONTPROMPTUSER, vZoom, IntPtr.Zero);
            }
        }

        private void OnNavigated(object sender, NavigationEventArgs e)
        {
            if (Browser.Document is ICustomDoc iDoc)
            {
                iDoc.SetUIHandler(this);
            }

            /* Convert Whole PresentationSource DPI. */
            var iCommandTarget = Browser.Document as IOleCommandTarget;
            // There is no document to zoom until one has loaded.
            if (iCommandTarget == null) {
                return;
            }

            var wpfTransformToDevice = PresentationSource.FromVisual(Browser)?.CompositionTarget?.TransformToDevice;
            if (wpfTransformToDevice != null)
            {
                var macTransformToDevice = (Matrix)wpfTransformToDevice;
                // Zoom is applied only when horizontal and vertical scale match and differ from 1.
                if (macTransformToDevice.M11 == macTransformToDevice.M22 && macTransformToDevice.M11 != 1.0)
                {
                    // The scale is used directly, so 1.25 gives 125 and 1.5 gives 150.
                    int zoomPercent = (int)(macTransformToDevice.M11 * 100.0);
                    SetZoom(iCommandTarget, zoomPercent);
                }
            }
        }

        //resizes the browser to the size of the loaded document's body
        private void OnLoadCompleted(object sender, NavigationEventArgs e)
        {
            if (ResizeToContent)
            {
                // ReSharper disable PossibleNullReferenceException - The only time this will be null is if JavaScript is disallowed.
                try
                {
                    // A late-bound call, because the body and its sizes come from the HTML
                    // document through COM.
                    dynamic doc = Browser.Document;
                    // The control is sized to the body in WPF units, which makes the page fit
                    // without scrolling.
                    Browser.Width = doc.body.offsetWidth;
                    Browser.Height = doc.body.offsetHeight;
                }
                catch
                {
                    // Eat any exceptions caused by trying to resize properly.
                }
                // ReSharper restore PossibleNullReferenceException
            }
        }
    }
}
