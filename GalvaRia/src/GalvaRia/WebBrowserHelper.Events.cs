using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Windows.Controls;
using System.Windows.Navigation;

using Shared;

namespace GalvaRia
{
    /// <summary>
    /// The other part of WebBrowserHelper: it hooks the browser's DWebBrowserEvents2, which the WPF
    /// control does not surface, and hands them to OnBeforeNavigate and OnNavigateError.
    /// </summary>
    internal partial class WebBrowserHelper
    {
        /// <summary>
        /// The ActiveX browser exists only once a first navigation (about:blank, set in the
        /// constructor) has completed, so the events are hooked there, once.
        /// </summary>
        private void OnNavigated(object sender, NavigationEventArgs e)
        {
            if (callbacksSet)
            {
                return;
            }

            if ((sender as WebBrowser).WebBrowser2() is IConnectionPointContainer container)
            {
                var eventsId = typeof(IWebBrowserEvents2).GUID;
                container.FindConnectionPoint(ref eventsId, out IConnectionPoint connectionPoint);
                connectionPoint.Advise(new EventSink(this), out int _);
                callbacksSet = true;
            }
            else
            {
                Logger.Warning("No DWebBrowserEvents2 connection point on the browser");
            }
        }

        /// <summary>
        /// The DWebBrowserEvents2 sink the browser calls through IDispatch.
        /// </summary>
        [ComVisible(true)]
        [ClassInterface(ClassInterfaceType.None)]
        internal sealed class EventSink : IWebBrowserEvents2
        {
            private readonly WebBrowserHelper helper;

            internal EventSink(WebBrowserHelper helper)
            {
                this.helper = helper;
            }

            public void BeforeNavigate2(object pDisp, ref object URL, ref object Flags, ref object TargetFrameName, ref object PostData, ref object Headers, ref bool Cancel)
            {
                helper.OnBeforeNavigate(pDisp, ref URL, ref Flags, ref TargetFrameName, ref PostData, ref Headers, ref Cancel);
            }

            public void NavigateComplete2(object pDisp, ref object URL)
            {
            }

            public void NavigateError(object pDisp, ref object URL, ref object Frame, ref object StatusCode, out bool Cancel)
            {
                Cancel = false;
                helper.OnNavigateError(pDisp, ref URL, ref Frame, ref StatusCode, ref Cancel);
            }
        }
    }
}
