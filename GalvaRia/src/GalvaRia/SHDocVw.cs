namespace SHDocVw
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// The IE browser object, declared here in place of the SHDocVw COM reference that the build can't
    /// generate off Windows. Only used as the source of the browser's connection points (DWebBrowserEvents2).
    /// </summary>
    [ComImport, Guid("D30C1661-CDAF-11D0-8A3E-00C04FC9E26E"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    internal interface IWebBrowser2
    {
    }
}
