/*
 * Declares a COM command interface used to ask an object which commands it supports and to run
 * them, plus the OLECMD and GUID classes those two calls pass. Both methods return the raw HRESULT
 * as uint, as PreserveSig keeps it.
 */
namespace Shared.Native
{
    using System.Diagnostics.CodeAnalysis;
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [SuppressMessage("StyleCop.CSharp.NamingRules", "SA1305:FieldNamesMustNotUseHungarianNotation", Justification = "PInvoke - consistent naming")]
    [SuppressMessage("StyleCop.CSharp.NamingRules", "SA1307:AccessibleFieldsMustBeginWithUpperCaseLetter", Justification = "PInvoke - consistent naming")]
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "PInvoke - struct declaration")]
    internal static class OleCommandTarget
    {
        [StructLayout(LayoutKind.Sequential)]
        [ComVisible(true)]
        internal class OLECMD
        {
            [MarshalAs(UnmanagedType.U4)]
            internal uint cmdID;
            [MarshalAs(UnmanagedType.U4)]
            internal uint cmdf;
        }

        /// <summary>
        /// Wrapping Guid in a class makes the parameter marshal as a pointer to the GUID, and
        /// passing null sends a null pointer instead.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        [ComVisible(true)]
        internal class GUID
        {
            internal Guid guid;
        }

        [ComVisible(true)]
        [ComImport]
        [Guid("B722BCCB-4E68-101B-A2BC-00AA00404770")]
        [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        internal interface IOleCommandTarget
        {
            /// <summary>
            /// SizeParamIndex = 1 tells the marshaler to take the array length from cCmds, so cCmds
            /// must not exceed prgCmds.Length. pCmdText travels as a raw pointer in both
            /// directions.
            /// </summary>
            [MethodImpl(MethodImplOptions.PreserveSig)]
            [return: MarshalAs(UnmanagedType.U4)]                                                                       // HRESULT
            uint QueryStatus(
                [In] GUID pguidCmdGroup,
                [In, MarshalAs(UnmanagedType.U4)] uint cCmds,
                [In, Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] OLECMD[] prgCmds,
                [In, Out] ref IntPtr pCmdText);

            /// <summary>
            /// pvaIn and pvaOut are raw pointers, so passing IntPtr.Zero sends a null pointer for
            /// either one.
            /// </summary>
            [MethodImpl(MethodImplOptions.PreserveSig)]
            [return: MarshalAs(UnmanagedType.U4)]                                                                       // HRESULT
            uint Exec(
                [In] GUID pguidCmdGroup,
                [In, MarshalAs(UnmanagedType.U4)] uint nCmdID,
                [In, MarshalAs(UnmanagedType.U4)] uint nCmdexecopt,
                [In] IntPtr pvaIn,
                [In] IntPtr pvaOut);
        }
    }
}
