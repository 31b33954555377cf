/*
 * Gets the IWebBrowser2 COM object behind a WPF WebBrowser by casting its Document to the COM
 * IServiceProvider and asking for the SID_SWebBrowserApp service. A null browser, a document
 * without that interface, or a failed query all give null.
 */
namespace GalvaRia
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.InteropServices;
    using System.Windows.Controls;
    using SHDocVw;

    [SuppressMessage("StyleCop.CSharp.NamingRules", "SA1310:FieldNamesMustNotContainUnderscore", Justification = "PInvoke - consistent naming")]
    public static class WebBrowserExtension
    {
        [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("6d5140c1-7436-11ce-8034-00aa006009fa")]
        internal interface IServiceProvider
        {
            /// <summary>
            /// With PreserveSig the HRESULT comes back as an int instead of an exception; the
            /// caller ignores it and reads only ppvObject.
            /// </summary>
            [PreserveSig]
            int QueryService(ref Guid guidService, ref Guid riid, [MarshalAs(UnmanagedType.Interface)] out IWebBrowser2 ppvObject);
        }

        private static readonly Guid SID_SWebBrowserApp = new Guid("0002DF05-0000-0000-C000-000000000046");

        internal static IWebBrowser2? WebBrowser2(this WebBrowser browser)
        {
            var serviceGuid = SID_SWebBrowserApp;
            var iid = typeof(IWebBrowser2).GUID;
            IWebBrowser2? ppvObject = null;
            (browser?.Document as IServiceProvider)?.QueryService(ref serviceGuid, ref iid, out ppvObject);
            return ppvObject;
        }
    }
}
