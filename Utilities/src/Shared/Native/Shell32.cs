/*
 * Declares the shell32.dll calls and layouts for several jobs. SHAppBarMessage reads the taskbar's
 * edge, rectangle and auto-hide state. Shell_NotifyIcon adds, changes and removes
 * notification-area icons and their balloons. SHGetFileInfo and SHGetImageList give file icons.
 * SHGetKnownFolderPath gives known folder paths. Item ID lists are parsed from names, turned back
 * into paths, bound to folders, or opened with items selected. Each flag enum holds only the bits
 * these calls pass. Each layout is a class that sets its own cbSize, so the call receives a
 * pointer to it. The ID lists these calls return are released with ILFree, and folder path strings
 * with Marshal.FreeCoTaskMem.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using static Shared.Native.Common;

namespace Shared.Native.Shell32
{
    /// <summary>
    /// The ABM_ message numbers that SHAppBarMessage takes. NativeMethods repeats them as uint
    /// constants for that call's first parameter.
    /// </summary>
    internal enum AppBarMessage : uint
    {
        GetState = 4,
        GetTaskBarPosition = 5,
    }

    /// <summary>
    /// The edges SHAppBarMessage reports in APPBARDATA.uEdge for ABM_GETTASKBARPOS.
    /// </summary>
    internal enum AppBarEdge : uint
    {
        ABE_LEFT = 0,
        ABE_TOP = 1,
        ABE_RIGHT = 2,
        ABE_BOTTOM = 3,
    }

    internal enum NotifyIconMessage : uint
    {
        NIM_ADD = 0,
        NIM_MODIFY = 1,
        NIM_DELETE = 2,
    }

    /// <summary>
    /// These bits tell Shell_NotifyIcon which NOTIFYICONDATA fields to read. NIF_INFO makes it show
    /// szInfo and szInfoTitle as a balloon, using dwInfoFlags.
    /// </summary>
    [Flags]
    internal enum NIFFlags : uint
    {
        NIF_MESSAGE = 0x01,
        NIF_ICON = 0x02,
        NIF_TIP = 0x04,
        NIF_STATE = 0x08,
        NIF_INFO = 0x10,
    }

    [Flags]
    internal enum NISFlags : uint
    {
        NIS_HIDDEN = 0x01,
    }

    /// <summary>
    /// NIIF_USER shows the caller's own icon in the balloon rather than a standard one.
    /// NIIF_LARGE_ICON asks for the large size of that icon.
    /// </summary>
    [Flags]
    internal enum NIIFFlags : uint
    {
        NIIF_INFO = 0x01,
        NIIF_WARNING = 0x02,
        NIIF_USER = 0x04,
        NIIF_LARGE_ICON = 0x20,
    }

    /// <summary>
    /// With SHGFI_USEFILEATTRIBUTES, SHGetFileInfo does not touch the path on disk. It chooses the
    /// icon from the FileAttributeFlags given, so the path need not exist.
    /// </summary>
    [Flags]
    internal enum SHGFIFlags : uint
    {
        SHGFI_SYSICONINDEX = 0x4000,
        SHGFI_ICON = 0x100,
        SHGFI_OVERLAYINDEX = 0x40,
        SHGFI_USEFILEATTRIBUTES = 0x10,
    }

    [Flags]
    internal enum FileAttributeFlags : uint
    {
        FILE_ATTRIBUTE_DIRECTORY = 0x10,
        FILE_ATTRIBUTE_NORMAL = 0x80,
    }

    /// <summary>
    /// The image list sizes that SHGetImageList can return. An index from SHGFI_SYSICONINDEX points
    /// to the same icon in each list.
    /// </summary>
    internal enum SHILFlags
    {
        SHIL_LARGE = 0,
        SHIL_SMALL = 1,
        SHIL_EXTRALARGE = 2,
        SHIL_SYSSMALL = 3,
        SHIL_JUMBO = 4,
    }

    /// <summary>
    /// KF_FLAG_DONT_VERIFY returns the path without checking that the folder exists.
    /// KF_FLAG_NO_PACKAGE_REDIRECTION asks for the real path rather than a packaged app's
    /// redirected one.
    /// </summary>
    [Flags]
    internal enum KNOWN_FOLDER_FLAG : uint
    {
        KF_FLAG_DEFAULT = 0,
        KF_FLAG_DONT_VERIFY = 0x00004000,
        KF_FLAG_NO_PACKAGE_REDIRECTION = 0x00010000,
    }

    /// <summary>
    /// Classes, so SHAppBarMessage, Shell_NotifyIcon and SHGetFileInfo take them as pointers. They
    /// are not blittable, so a call that fills one declares it [In, Out] to copy the result back.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal class APPBARDATA
    {
        /// <summary>
        /// Taken from the marshalled layout, so it stays right if fields change. It must stay the
        /// first field.
        /// </summary>
        public uint cbSize = (uint)Marshal.SizeOf(typeof(APPBARDATA));
        public IntPtr hWnd;
        public uint uCallbackMessage;
        public uint uEdge;
        public RECT rc = new RECT();
        public IntPtr lParam;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    internal class NOTIFYICONDATA
    {
        /// <summary>
        /// Counts every field down to hBalloonIcon, so the shell reads the layout that includes
        /// guidItem and the balloon icon.
        /// </summary>
        public uint cbSize = (uint)Marshal.SizeOf(typeof(NOTIFYICONDATA));
        public IntPtr hWnd;
        public uint uID;
        public NIFFlags uFlags;
        public uint uCallbackMessage;
        public IntPtr hIcon;
        /// <summary>
        /// Marshalled inline as 128 UTF-16 characters. A longer tip is cut to fit, with room kept
        /// for the terminating null.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string szTip;
        public NISFlags dwState;
        public NISFlags dwStateMask;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string szInfo;
        /// <summary>
        /// In native code this is a union: the balloon timeout or the notify icon version,
        /// depending on the message.
        /// </summary>
        public uint uTimeoutOrVersion;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string szInfoTitle;
        public NIIFFlags dwInfoFlags;
        public Guid guidItem;
        public IntPtr hBalloonIcon;
    }

    /// <summary>
    /// Identifies an icon in the same way as its NOTIFYICONDATA: by hWnd and uID, or by guidItem.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal class NOTIFYICONIDENTIFIER
    {
        public uint cbSize = (uint)Marshal.SizeOf(typeof(NOTIFYICONIDENTIFIER));
        public IntPtr hWnd;
        public uint uID;
        public Guid guidItem;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    internal class SHFILEINFO
    {
        /// <summary>
        /// Filled when SHGFI_ICON is asked for. The handle then belongs to the caller and goes back
        /// through User32's DestroyIcon.
        /// </summary>
        public IntPtr hIcon;
        /// <summary>
        /// With SHGFI_SYSICONINDEX this is an index into the system image lists. With
        /// SHGFI_OVERLAYINDEX, the overlay index rides in its upper eight bits.
        /// </summary>
        public int iIcon;
        public uint dwAttributes;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string szDisplayName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
        public string szTypeName;
    }

    /// <summary>
    /// Only the first method of the interface is declared; the others are never called.
    /// </summary>
    [ComImport]
    [Guid("000214E6-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IShellFolder
    {
        /// <summary>
        /// Returns the HRESULT instead of throwing, so the caller must check it for failure.
        /// </summary>
        [PreserveSig]
        int ParseDisplayName(IntPtr hwnd, IntPtr pbc, [MarshalAs(UnmanagedType.LPWStr)] string pszDisplayName,
            out uint pchEaten, out IntPtr ppidl, ref uint pdwAttributes);
    }

    internal static class NativeMethods
    {
        internal const string DLL = "shell32.dll";

        internal const uint ABM_GETSTATE = (uint)AppBarMessage.GetState;
        internal const uint ABM_GETTASKBARPOS = (uint)AppBarMessage.GetTaskBarPosition;
        /// <summary>
        /// A bit in the value that ABM_GETSTATE returns; it is set when the taskbar hides itself.
        /// </summary>
        internal const uint ABS_AUTOHIDE = 0x1;

        /// <summary>
        /// Folder ids for SHGetKnownFolderPath.
        /// </summary>
        internal static readonly Guid FOLDERID_Desktop = new Guid("B4BFCC3A-DB2C-424C-B029-7FE99A87C641");
        internal static readonly Guid FOLDERID_Documents = new Guid("FDD39AD0-238F-46AF-ADB4-6C85480369C7");
        internal static readonly Guid FOLDERID_Downloads = new Guid("374DE290-123F-4565-9164-39C4925E467B");
        internal static readonly Guid FOLDERID_Links = new Guid("BFB9D5E0-C6A9-404C-B2B2-AE6DB6AF4968");
        internal static readonly Guid FOLDERID_Music = new Guid("4BD8D571-6D19-48D3-BE97-422220080E43");
        internal static readonly Guid FOLDERID_Pictures = new Guid("33E28130-4E1E-4676-835A-98395C3BC3BB");
        internal static readonly Guid FOLDERID_Videos = new Guid("18989B1D-99B5-455B-841C-AB7C74E4DDFC");

        [DllImport(DLL)]
        internal static extern UIntPtr SHAppBarMessage(uint dwMessage, [In, Out] APPBARDATA pData);

        /// <summary>
        /// Binds the wide entry point to match NOTIFYICONDATA's Unicode strings. False means
        /// failure, and SetLastError keeps the error code.
        /// </summary>
        [DllImport(DLL, EntryPoint = "Shell_NotifyIconW", SetLastError = true)]
        internal static extern bool Shell_NotifyIcon(NotifyIconMessage dwMessage, NOTIFYICONDATA lpData);

        [DllImport(DLL)]
        internal static extern int Shell_NotifyIconGetRect(NOTIFYICONIDENTIFIER identifier, RECT iconLocation);

        /// <summary>
        /// cbFileInfo is the marshalled size of SHFILEINFO. With SHGFI_SYSICONINDEX the result is
        /// the system image list's handle instead of a success flag.
        /// </summary>
        [DllImport(DLL, CharSet = CharSet.Unicode)]
        internal static extern UIntPtr SHGetFileInfo(string pszPath, FileAttributeFlags dwFileAttributes, [In, Out] SHFILEINFO psfi, uint cbFileInfo, SHGFIFlags uFlags);

        /// <summary>
        /// riid is the IID of IImageList. The HRESULT is returned, not thrown.
        /// </summary>
        [DllImport(DLL)]
        internal static extern int SHGetImageList(SHILFlags iImageList, ref Guid riid, out ImageList.IImageList ppv);

        /// <summary>
        /// The path comes back in memory that the caller frees with Marshal.FreeCoTaskMem.
        /// </summary>
        [DllImport(DLL)]
        internal static extern int SHGetKnownFolderPath([MarshalAs(UnmanagedType.LPStruct)] Guid rfid, KNOWN_FOLDER_FLAG dwFlags, IntPtr hToken, out IntPtr ppszPath);

        /// <summary>
        /// The ID list returned in ppidl is the caller's to release with ILFree.
        /// </summary>
        [DllImport(DLL, CharSet = CharSet.Unicode)]
        internal static extern int SHParseDisplayName(string pszName, IntPtr pbc, out IntPtr ppidl, uint sfgaoIn, out uint psfgaoOut);

        [DllImport(DLL)]
        internal static extern void ILFree(IntPtr pidl);

        /// <summary>
        /// cchPath is the StringBuilder's capacity in characters. The result is false for an item
        /// that has no file-system path.
        /// </summary>
        [DllImport(DLL, CharSet = CharSet.Unicode)]
        internal static extern bool SHGetPathFromIDListEx(IntPtr pidl, StringBuilder pszPath, int cchPath, int uOpts);

        /// <summary>
        /// IntPtr.Zero as psf binds relative to the desktop. ppv holds the interface riid asks for,
        /// such as IShellFolder, and the caller must release it.
        /// </summary>
        [DllImport(DLL)]
        internal static extern int SHBindToObject(IntPtr psf, IntPtr pidl, IntPtr pbc, [MarshalAs(UnmanagedType.LPStruct)] Guid riid, out IntPtr ppv);

        /// <summary>
        /// When cidl is 0, pidlFolder must be the full ID list of the one item to select.
        /// </summary>
        [DllImport(DLL)]
        internal static extern int SHOpenFolderAndSelectItems(IntPtr pidlFolder, uint cidl, [MarshalAs(UnmanagedType.LPArray)] IntPtr[] apidl, uint dwFlags);
    }
}
