/*
 * Declares managed forms of image-list interop: a draw-parameter class, an image-info struct, a
 * draw flag and a COM interface. Callers fill IMAGELISTDRAWPARAMS and pass it to IImageList.Draw.
 * The index that Add, AddMasked or ReplaceIcon return through pi is the one that Draw, Remove,
 * GetIcon and the other per-image methods take. Every interface method is PreserveSig, so failures
 * come back as return values instead of being thrown. Field layouts and method order must match
 * the native side exactly.
 */
namespace Shared.Native
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [SuppressMessage("StyleCop.CSharp.NamingRules", "SA1305:FieldNamesMustNotUseHungarianNotation", Justification = "PInvoke - consistent naming")]
    [SuppressMessage("StyleCop.CSharp.NamingRules", "SA1307:AccessibleFieldsMustBeginWithUpperCaseLetter", Justification = "PInvoke - consistent naming")]
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "PInvoke - struct declaration")]
    internal static class ImageList
    {
        /// <summary>
        /// A class rather than a struct, so Draw hands the native side a pointer to one block whose
        /// fields sit in declared order; reordering or removing fields breaks that layout.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        [ComVisible(true)]
        internal class IMAGELISTDRAWPARAMS
        {
            /// <summary>
            /// Computed for each instance by Marshal.SizeOf, so it follows the unmanaged size in
            /// the running process. With 4-byte IntPtr fields the class is 68 bytes. With 8-byte
            /// IntPtr fields, padding after cbSize and after i plus rounding give 88 bytes, so a
            /// hard-coded size would be wrong in one of the two.
            /// </summary>
            [MarshalAs(UnmanagedType.U4)]
            internal uint cbSize = (uint)Marshal.SizeOf(typeof(IMAGELISTDRAWPARAMS));

            /// <summary>
            /// Starts as IntPtr.Zero, so a caller that forgets to set it passes a null handle.
            /// </summary>
            internal IntPtr himl = IntPtr.Zero;

            [MarshalAs(UnmanagedType.I4)]
            internal int i;

            internal IntPtr hdcDst = IntPtr.Zero;

            [MarshalAs(UnmanagedType.I4)]
            internal int x;

            [MarshalAs(UnmanagedType.I4)]
            internal int y;

            [MarshalAs(UnmanagedType.I4)]
            internal int cx;

            [MarshalAs(UnmanagedType.I4)]
            internal int cy;

            [MarshalAs(UnmanagedType.I4)]
            internal int xBitmap;

            [MarshalAs(UnmanagedType.I4)]
            internal int yBitmap;

            /// <summary>
            /// MarshalAs U4 and I4 fix each numeric field at four bytes, so only the two IntPtr
            /// fields change size between 32-bit and 64-bit processes.
            /// </summary>
            [MarshalAs(UnmanagedType.U4)]
            internal uint rgbBk;

            [MarshalAs(UnmanagedType.U4)]
            internal uint rgbFg;

            [MarshalAs(UnmanagedType.U4)]
            internal uint fStyle;

            [MarshalAs(UnmanagedType.U4)]
            internal uint dwRop;

            [MarshalAs(UnmanagedType.U4)]
            internal uint fState;

            [MarshalAs(UnmanagedType.U4)]
            internal uint Frame;

            [MarshalAs(UnmanagedType.U4)]
            internal uint crEffect;
        }

        /// <summary>
        /// A struct that GetImageInfo fills through its out parameter. Unused1 and Unused2 must
        /// stay so that rcImage keeps its offset after the two handles.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        [ComVisible(true)]
        internal struct IMAGEINFO
        {
            internal IntPtr hbmImage;

            internal IntPtr hbmMask;

            [MarshalAs(UnmanagedType.I4)]
            internal int Unused1;

            [MarshalAs(UnmanagedType.I4)]
            internal int Unused2;

            internal Common.RECT rcImage;
        }

        /// <summary>
        /// Marked Flags so values combine with bitwise OR; ILD_TRANSPARENT is the only named bit,
        /// so any other bit passed to GetIcon has to be cast from uint.
        /// </summary>
        [Flags]
        internal enum ImageListDrawFlags : uint
        {
            ILD_TRANSPARENT = 0x00000001,
        }

        /// <summary>
        /// The Guid attribute is the identifier the runtime uses when it queries a native object
        /// for this interface. InterfaceIsIUnknown makes calls go through the native method table,
        /// so each method's declared position, not its name, selects the slot it calls.
        /// </summary>
        [ComImport]
        [Guid("46EB5926-582E-4017-9FDF-E8998DAA0950")]
        [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        internal interface IImageList
        {
            /// <summary>
            /// The HRESULT comes back as uint, so a failure such as 0x80004005 reads as 2147500037;
            /// test for a value of 0x80000000 or more rather than for a negative sign.
            /// </summary>
            [MethodImpl(MethodImplOptions.PreserveSig)]
            [return: MarshalAs(UnmanagedType.U4)]                                                                       // HRESULT
            uint Add([In] IntPtr hbmImage, [In] IntPtr hbmMask, [MarshalAs(UnmanagedType.I4)] out int pi);

            [MethodImpl(MethodImplOptions.PreserveSig)]
            [return: MarshalAs(UnmanagedType.U4)]                                                                       // HRESULT
            uint ReplaceIcon([In, MarshalAs(UnmanagedType.I4)] int i, [In] IntPtr hicon, [MarshalAs(UnmanagedType.I4)] out int pi);

            [MethodImpl(MethodImplOptions.PreserveSig)]
            [return: MarshalAs(UnmanagedType.U4)]                                                                       // HRESULT
            uint SetOverlayImage([In, MarshalAs(UnmanagedType.I4)] int iImage, [In, MarshalAs(UnmanagedType.I4)] int iOverlay);

            [MethodImpl(MethodImplOptions.PreserveSig)]
            [return: MarshalAs(UnmanagedType.U4)]                                                                       // HRESULT
            uint Replace([In, MarshalAs(UnmanagedType.I4)] int i, [In] IntPtr hbmImage, [In] IntPtr hbmMask);

            [MethodImpl(MethodImplOptions.PreserveSig)]
            [return: MarshalAs(UnmanagedType.U4)]                                                                       // HRESULT
            uint AddMasked([In] IntPtr hbmImage, [In, MarshalAs(UnmanagedType.U4)] uint crMask, [MarshalAs(UnmanagedType.I4)] out int pi);

            /// <summary>
            /// The class is passed as a pointer, so cbSize and the other fields must be set before
            /// the call.
            /// </summary>
            [MethodImpl(MethodImplOptions.PreserveSig)]
            [return: MarshalAs(UnmanagedType.U4)]                                                                       // HRESULT
            uint Draw([In] IMAGELISTDRAWPARAMS pimldp);

            [MethodImpl(MethodImplOptions.PreserveSig)]
            [return: MarshalAs(UnmanagedType.U4)]                                                                       // HRESULT
            uint Remove([In, MarshalAs(UnmanagedType.I4)] int i);

            /// <summary>
            /// picon receives a raw icon handle that the runtime does not track or free, so the
            /// caller is left holding it.
            /// </summary>
            [MethodImpl(MethodImplOptions.PreserveSig)]
            [return: MarshalAs(UnmanagedType.U4)]                                                                       // HRESULT
            uint GetIcon([In, MarshalAs(UnmanagedType.I4)] int i, [In] ImageListDrawFlags flags, out IntPtr picon);

            /// <summary>
            /// The handle fields in the returned IMAGEINFO are plain IntPtr values that the runtime
            /// does not manage.
            /// </summary>
            [MethodImpl(MethodImplOptions.PreserveSig)]
            [return: MarshalAs(UnmanagedType.U4)]                                                                       // HRESULT
            uint GetImageInfo([In, MarshalAs(UnmanagedType.I4)] int i, out IMAGEINFO pImageInfo);

            /// <summary>
            /// punkSrc is typed as IImageList, so the runtime passes the native interface pointer
            /// behind that object.
            /// </summary>
            [MethodImpl(MethodImplOptions.PreserveSig)]
            [return: MarshalAs(UnmanagedType.U4)]                                                                       // HRESULT
            uint Copy(
                [In, MarshalAs(UnmanagedType.I4)] int iDst,
                [In] IImageList punkSrc,
                [In, MarshalAs(UnmanagedType.I4)] int iSrc,
                [In, MarshalAs(UnmanagedType.U4)] uint uFlags);

            /// <summary>
            /// The caller supplies riid by ref here, as with Clone;
            /// the slot position is what binds it, so the method stays where it stands.
            /// </summary>
            [MethodImpl(MethodImplOptions.PreserveSig)]
            [return: MarshalAs(UnmanagedType.U4)]                                                                       // HRESULT
            uint Merge(
                [In, MarshalAs(UnmanagedType.I4)] int i1,
                [In] IImageList punk2,
                [In, MarshalAs(UnmanagedType.I4)] int i2,
                [In, MarshalAs(UnmanagedType.I4)] int dx,
                [In, MarshalAs(UnmanagedType.I4)] int dy,
                [In] ref Guid riid, out IntPtr ppv);

            /// <summary>
            /// ppv is a raw interface pointer that the runtime neither wraps nor releases.
            /// Marshal.GetObjectForIUnknown can wrap it, and Marshal.Release gives up the
            /// reference.
            /// </summary>
            [MethodImpl(MethodImplOptions.PreserveSig)]
            [return: MarshalAs(UnmanagedType.U4)]                                                                       // HRESULT
            uint Clone([In] ref Guid riid, out IntPtr ppv);

            [MethodImpl(MethodImplOptions.PreserveSig)]
            [return: MarshalAs(UnmanagedType.U4)]                                                                       // HRESULT
            uint GetImageRect(
                [In, MarshalAs(UnmanagedType.I4)] int i,
                out Common.RECT prc);

            /// <summary>
            /// Width and height come back separately in cx and cy, and the HRESULT is the only sign
            /// that the call failed.
            /// </summary>
            [MethodImpl(MethodImplOptions.PreserveSig)]
            [return: MarshalAs(UnmanagedType.U4)]                                                                       // HRESULT
            uint GetIconSize(
                    [MarshalAs(UnmanagedType.I4)] out int cx,
                    [MarshalAs(UnmanagedType.I4)] out int cy);

            [MethodImpl(MethodImplOptions.PreserveSig)]
            [return: MarshalAs(UnmanagedType.U4)]                                                                       // HRESULT
            uint SetIconSize(
                [In, MarshalAs(UnmanagedType.I4)] int cx,
                [In, MarshalAs(UnmanagedType.I4)] int cy);

            [MethodImpl(MethodImplOptions.PreserveSig)]
            [return: MarshalAs(UnmanagedType.U4)]                                                                       // HRESULT
            uint GetImageCount([MarshalAs(UnmanagedType.I4)] out int pi);

            /// <summary>
            /// uNewCount is unsigned, so a negative int cast to it becomes a huge count; for
            /// example, -1 becomes 4294967295.
            /// </summary>
            [MethodImpl(MethodImplOptions.PreserveSig)]
            [return: MarshalAs(UnmanagedType.U4)]                                                                       // HRESULT
            uint SetImageCount([In, MarshalAs(UnmanagedType.U4)] uint uNewCount);

            [MethodImpl(MethodImplOptions.PreserveSig)]
            [return: MarshalAs(UnmanagedType.U4)]                                                                       // HRESULT
            uint SetBkColor(
                [In, MarshalAs(UnmanagedType.U4)] uint clrBk,
                [MarshalAs(UnmanagedType.U4)] out uint pclr);

            [MethodImpl(MethodImplOptions.PreserveSig)]
            [return: MarshalAs(UnmanagedType.U4)]                                                                       // HRESULT
            uint GetBkColor([MarshalAs(UnmanagedType.U4)] out uint pclr);

            [MethodImpl(MethodImplOptions.PreserveSig)]
            [return: MarshalAs(UnmanagedType.U4)]                                                                       // HRESULT
            uint BeginDrag(
                [In, MarshalAs(UnmanagedType.I4)] int iTrack,
                [In, MarshalAs(UnmanagedType.I4)] int dxHotspot,
                [In, MarshalAs(UnmanagedType.I4)] int dyHotspot);

            [MethodImpl(MethodImplOptions.PreserveSig)]
            [return: MarshalAs(UnmanagedType.U4)]                                                                       // HRESULT
            uint EndDrag();

            [MethodImpl(MethodImplOptions.PreserveSig)]
            [return: MarshalAs(UnmanagedType.U4)]                                                                       // HRESULT
            uint DragEnter(IntPtr hwndLock, [In, MarshalAs(UnmanagedType.I4)] int x, [In, MarshalAs(UnmanagedType.I4)] int y);

            [MethodImpl(MethodImplOptions.PreserveSig)]
            [return: MarshalAs(UnmanagedType.U4)]                                                                       // HRESULT
            uint DragLeave([In] IntPtr hwndLock);

            [MethodImpl(MethodImplOptions.PreserveSig)]
            [return: MarshalAs(UnmanagedType.U4)]                                                                       // HRESULT
            uint DragMove([In, MarshalAs(UnmanagedType.I4)] int x, [In, MarshalAs(UnmanagedType.I4)] int y);

            [MethodImpl(MethodImplOptions.PreserveSig)]
            [return: MarshalAs(UnmanagedType.U4)]                                                                       // HRESULT
            uint SetDragCursorImage(
              [In] IImageList punk,
              [In, MarshalAs(UnmanagedType.I4)] int iDrag,
              [In, MarshalAs(UnmanagedType.I4)] int dxHotspot,
              [In, MarshalAs(UnmanagedType.I4)] int dyHotspot);

            /// <summary>
            /// MarshalAs Bool sends fShow as a four-byte Win32 BOOL rather than a one-byte value.
            /// </summary>
            [MethodImpl(MethodImplOptions.PreserveSig)]
            [return: MarshalAs(UnmanagedType.U4)]                                                                       // HRESULT
            uint DragShowNolock([In, MarshalAs(UnmanagedType.Bool)] bool fShow);

            /// <summary>
            /// The two positions come back as POINT values; riid selects the interface returned raw
            /// in ppv, which needs the same release as the pointer from Clone.
            /// </summary>
            [MethodImpl(MethodImplOptions.PreserveSig)]
            [return: MarshalAs(UnmanagedType.U4)]                                                                       // HRESULT
            uint GetDragImage(
              out Common.POINT ppt,
              out Common.POINT pptHotspot,
              [In] ref Guid riid, out IntPtr ppv);

            [MethodImpl(MethodImplOptions.PreserveSig)]
            [return: MarshalAs(UnmanagedType.U4)]                                                                       // HRESULT
            uint GetItemFlags(
                [In, MarshalAs(UnmanagedType.I4)] int i,
                [MarshalAs(UnmanagedType.U4)] out uint dwFlags);

            /// <summary>
            /// The last slot; any method added to this interface goes after it so that every slot
            /// above keeps its position.
            /// </summary>
            [MethodImpl(MethodImplOptions.PreserveSig)]
            [return: MarshalAs(UnmanagedType.U4)]                                                                       // HRESULT
            uint GetOverlayImage(
                [In, MarshalAs(UnmanagedType.I4)] int iOverlay,
                [MarshalAs(UnmanagedType.I4)] out int piIndex);
        }
    }
}
