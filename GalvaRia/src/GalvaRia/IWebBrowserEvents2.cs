namespace GalvaRia
{
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.InteropServices;

    /*
    Note - this interface was ported to C#.  Documentation on it exists @http://msdn.microsoft.com/en-us/library/aa768286.aspx
    And the latest documentation on this is at https://learn.microsoft.com/en-us/previous-versions/aa768286(v=vs.85)
    */

    // Interface for DWebBrowserEvents2
    [SuppressMessage("StyleCop.CSharp.NamingRules", "SA1305:FieldNamesMustNotUseHungarianNotation", Justification = "PInvoke - consistent naming")]
    [SuppressMessage("StyleCop.CSharp.NamingRules", "SA1306:FieldNamesMustBeginWithLowerCaseLetter", Justification = "PInvoke - consistent naming")]
    [TypeLibType(TypeLibTypeFlags.FHidden | TypeLibTypeFlags.FDispatchable), InterfaceType(ComInterfaceType.InterfaceIsIDispatch), Guid("34A715A0-6587-11D0-924A-0020AFC7AC4D")]
    [ComVisible(true)]
    public interface IWebBrowserEvents2
    {
        // Fired before navigation occurs in the given object (on either a window or frameset element)
        [DispId(250)]
        void BeforeNavigate2([MarshalAs(UnmanagedType.IDispatch)] object pDisp, [In] ref object URL, [In] ref object Flags, [In] ref object TargetFrameName, [In] ref object PostData, [In] ref object Headers, [In, Out] ref bool Cancel);

        // Navigation to a link or posted form has completed
        [DispId(252)]
        void NavigateComplete2([MarshalAs(UnmanagedType.IDispatch)] object pDisp, [In] ref object URL);

        // Follow link or Form being posted failed
        [DispId(271)]
        void NavigateError(object pDisp, ref object URL, ref object Frame, ref object StatusCode, out bool Cancel);
    }
}
