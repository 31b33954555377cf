using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows.Interop;

namespace Shared.Native
{
    /// <summary>
    /// The Internet Explorer document host interfaces that a WebBrowser's host UI handler
    /// implements. The methods keep the native vtable order.
    /// </summary>
    [ComImport]
    [Guid("BD3F23C0-D43E-11CF-893B-00AA00BDCE1A")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IDocHostUIHandler
    {
        [MethodImpl(MethodImplOptions.PreserveSig)]
        uint ShowContextMenu(uint dwID, Common.POINT ppt, [MarshalAs(UnmanagedType.IUnknown)] object pcmdtReserved,
            [MarshalAs(UnmanagedType.IDispatch)] object pdispReserved);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        uint GetHostInfo([In, Out] DOCHOSTUIINFO info);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        uint ShowUI(uint dwID, [MarshalAs(UnmanagedType.IUnknown)] object pActiveObject, [MarshalAs(UnmanagedType.IUnknown)] object pCommandTarget,
            [MarshalAs(UnmanagedType.IUnknown)] object pFrame, [MarshalAs(UnmanagedType.IUnknown)] object pDoc);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        uint HideUI();

        [MethodImpl(MethodImplOptions.PreserveSig)]
        uint UpdateUI();

        [MethodImpl(MethodImplOptions.PreserveSig)]
        uint EnableModeless([MarshalAs(UnmanagedType.Bool)] bool fEnable);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        uint OnDocWindowActivate([MarshalAs(UnmanagedType.Bool)] bool fActivate);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        uint OnFrameWindowActivate([MarshalAs(UnmanagedType.Bool)] bool fActivate);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        uint ResizeBorder(Common.RECT prcBorder, [MarshalAs(UnmanagedType.IUnknown)] object pUIWindow, [MarshalAs(UnmanagedType.Bool)] bool fFrameWindow);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        uint TranslateAccelerator([In] ref MSG lpMsg, [In] ref Guid pguidCmdGroup, uint nCmdID);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        uint GetOptionKeyPath([MarshalAs(UnmanagedType.LPWStr)] out string pchKey, uint dw);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        uint GetDropTarget([MarshalAs(UnmanagedType.IUnknown)] object pDropTarget, [MarshalAs(UnmanagedType.IUnknown)] out object ppDropTarget);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        uint GetExternal([MarshalAs(UnmanagedType.IDispatch)] out object ppDispatch);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        uint TranslateUrl(uint dwTranslate, [MarshalAs(UnmanagedType.LPWStr)] string pchURLIn, [MarshalAs(UnmanagedType.LPWStr)] out string ppchURLOut);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        uint FilterDataObject([MarshalAs(UnmanagedType.Interface)] System.Windows.IDataObject pDO,
            [MarshalAs(UnmanagedType.Interface)] out System.Windows.IDataObject ppDORet);
    }

    /// <summary>
    /// Implemented by the document of a WebBrowser, which takes the host UI handler through it.
    /// </summary>
    [ComImport]
    [Guid("3050F3F0-98B5-11CF-BB82-00AA00BDCE0B")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface ICustomDoc
    {
        [MethodImpl(MethodImplOptions.PreserveSig)]
        uint SetUIHandler(IDocHostUIHandler pUIHandler);
    }

    [StructLayout(LayoutKind.Sequential)]
    internal class DOCHOSTUIINFO
    {
        public uint cbSize = (uint)Marshal.SizeOf(typeof(DOCHOSTUIINFO));
        public uint dwFlags;
        public uint dwDoubleClick;
        public IntPtr pchHostCss;
        public IntPtr pchHostNS;
    }

    internal enum OLECMDID : uint
    {
        OLECMDID_OPTICAL_ZOOM = 63,
    }
}
