/*
 * Declares the COM and struct bindings for a Windows image list, a native store of same-sized
 * icons and bitmaps addressed by zero-based index. Callers hold an IImageList obtained elsewhere
 * and call its methods directly. Each call returns a raw HRESULT that the caller must test,
 * because no exception is raised. IMAGELISTDRAWPARAMS and IMAGEINFO are the blocks those calls
 * read or fill, and Common.RECT and Common.POINT come from the Common bindings.
 */
using System;
using System.Runtime.InteropServices;
using Shared.Native;

namespace Shared.Native
{
    /// <summary>
    /// Serves only as a container for the nested bindings and holds no state.
    /// </summary>
    internal static class ImageList
    {
        /// <summary>
        /// Declared as a class rather than a struct so that passing it to Draw marshals a pointer
        /// to one copy of the fields. LayoutKind.Sequential keeps the declared order, which must
        /// match the native layout field for field.
        /// </summary>
        [StructLayout(LayoutKind.Sequential), ComVisible(true)]
        internal class IMAGELISTDRAWPARAMS
        {
            /// <summary>
            /// Set from the marshaled size of this very type so the native side can tell which
            /// layout it received. Adding, removing or retyping a field changes this value and the
            /// layout together.
            /// </summary>
            [MarshalAs(UnmanagedType.U4)]
            internal uint cbSize = (uint)Marshal.SizeOf(typeof(IMAGELISTDRAWPARAMS));

            /// <summary>
            /// Handle of the image list to draw from; i is the index of the image within it and
            /// hdcDst the device context to draw on.
            /// </summary>
            internal IntPtr himl = IntPtr.Zero;

            [MarshalAs(UnmanagedType.I4)]
            internal int i = 0;

            internal IntPtr hdcDst = IntPtr.Zero;

            /// <summary>
            /// Destination position, with cx and cy giving the size of the area to draw, in pixels
            /// of hdcDst.
            /// </summary>
            [MarshalAs(UnmanagedType.I4)]
            internal int x = 0;

            [MarshalAs(UnmanagedType.I4)]
            internal int y = 0;

            [MarshalAs(UnmanagedType.I4)]
            internal int cx = 0;

            [MarshalAs(UnmanagedType.I4)]
            internal int cy = 0;

            [MarshalAs(UnmanagedType.I4)]
            internal int xBitmap = 0;        // x offest from the upperleft of bitmap

            [MarshalAs(UnmanagedType.I4)]
            internal int yBitmap = 0;        // y offset from the upperleft of bitmap

            /// <summary>
            /// Background and foreground colors as packed COLORREF values.
            /// </summary>
            [MarshalAs(UnmanagedType.U4)]
            internal uint rgbBk = 0;

            [MarshalAs(UnmanagedType.U4)]
            internal uint rgbFg = 0;

            /// <summary>
            /// Drawing style bits such as ILD_TRANSPARENT from ImageListDrawFlags, held as a plain
            /// uint, so the enum value must be cast when stored.
            /// </summary>
            [MarshalAs(UnmanagedType.U4)]
            internal uint fStyle = 0;

            [MarshalAs(UnmanagedType.U4)]
            internal uint dwRop = 0;

            /// <summary>
            /// State flags, with Frame and crEffect as their parameters; all start at zero, so no
            /// effect applies unless set.
            /// </summary>
            [MarshalAs(UnmanagedType.U4)]
            internal uint fState = 0;

            [MarshalAs(UnmanagedType.U4)]
            internal uint Frame = 0;

            [MarshalAs(UnmanagedType.U4)]
            internal uint crEffect = 0;
        }

        /// <summary>
        /// Filled by GetImageInfo: hbmImage and hbmMask are bitmap handles, and rcImage is the
        /// image's rectangle within them.
        /// </summary>
        [StructLayout(LayoutKind.Sequential), ComVisible(true)]
        internal struct IMAGEINFO
        {
            internal IntPtr hbmImage;
            internal IntPtr hbmMask;

            /// <summary>
            /// Placeholders that keep rcImage at its native offset; removing them shifts the
            /// rectangle and misplaces what GetImageInfo writes.
            /// </summary>
            [MarshalAs(UnmanagedType.I4)]
            internal int Unused1;

            [MarshalAs(UnmanagedType.I4)]
            internal int Unused2;

            /// <summary>
            /// Embedded inline, not as a pointer, so its size counts toward the layout of this
            /// struct.
            /// </summary>
            internal Common.RECT rcImage;
        }

        /// <summary>
        /// The Guid is the interface ID used when querying a COM object for this interface.
        /// InterfaceIsIUnknown maps the methods to vtable slots in declaration order after the
        /// three IUnknown slots, so members must not be reordered, inserted or removed, or calls
        /// land on the wrong native method. PreserveSig returns each HRESULT as uint: zero is
        /// success, and failures have the top bit set, so they appear as large values rather than
        /// negatives.
        /// </summary>
        [ComImport()]
        [Guid("46EB5926-582E-4017-9FDF-E8998DAA0950")]
        [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        internal interface IImageList
        {
            /// <summary>
            /// Appends an image with its mask and returns the new index through pi.
            /// </summary>
            [PreserveSig]
            [return: MarshalAs(UnmanagedType.U4)]
            uint Add(
                [In] IntPtr hbmImage,
                [In] IntPtr hbmMask,
                [MarshalAs(UnmanagedType.I4)] out int pi);

            /// <summary>
            /// Puts an icon at index i and reports the index used in pi; passing -1 as i appends
            /// instead of replacing.
            /// </summary>
            [PreserveSig]
            [return: MarshalAs(UnmanagedType.U4)]
            uint ReplaceIcon(
                [In, MarshalAs(UnmanagedType.I4)] int i,
                [In] IntPtr hicon,
                [MarshalAs(UnmanagedType.I4)] out int pi);

            [PreserveSig]
            [return: MarshalAs(UnmanagedType.U4)]
            uint SetOverlayImage(
                [In, MarshalAs(UnmanagedType.I4)] int iImage,
                [In, MarshalAs(UnmanagedType.I4)] int iOverlay);

            [PreserveSig]
            [return: MarshalAs(UnmanagedType.U4)]
            uint Replace(
                [In, MarshalAs(UnmanagedType.I4)] int i,
                [In] IntPtr hbmImage,
                [In] IntPtr hbmMask);

            /// <summary>
            /// Builds the mask from the image itself, treating pixels of color crMask as
            /// transparent.
            /// </summary>
            [PreserveSig]
            [return: MarshalAs(UnmanagedType.U4)]
            uint AddMasked(
                [In] IntPtr hbmImage,
                [In, MarshalAs(UnmanagedType.U4)] uint crMask,
                [MarshalAs(UnmanagedType.I4)] out int pi);

            /// <summary>
            /// [In] copies the class's fields to native memory for the call and copies nothing
            /// back.
            /// </summary>
            [PreserveSig]
            [return: MarshalAs(UnmanagedType.U4)]
            uint Draw([In] IMAGELISTDRAWPARAMS pimldp);

            [PreserveSig]
            [return: MarshalAs(UnmanagedType.U4)]
            uint Remove([In, MarshalAs(UnmanagedType.I4)] int i);

            /// <summary>
            /// Creates a new icon from image i; the caller owns the handle in picon and must
            /// destroy it.
            /// </summary>
            [PreserveSig]
            [return: MarshalAs(UnmanagedType.U4)]
            uint GetIcon(
                [In, MarshalAs(UnmanagedType.I4)] int i,
                [In] ImageListDrawFlags flags,
                out IntPtr picon);

            [PreserveSig]
            [return: MarshalAs(UnmanagedType.U4)]
            uint GetImageInfo(
                [In, MarshalAs(UnmanagedType.I4)] int i,
                out IMAGEINFO pImageInfo);

            /// <summary>
            /// Copies or swaps image iSrc of punkSrc with iDst in this list, as selected by uFlags.
            /// </summary>
            [PreserveSig]
            [return: MarshalAs(UnmanagedType.U4)]
            uint Copy(
                [In, MarshalAs(UnmanagedType.I4)] int iDst,
                [In] IImageList punkSrc,
                [In, MarshalAs(UnmanagedType.I4)] int iSrc,
                [In, MarshalAs(UnmanagedType.U4)] uint uFlags);

            /// <summary>
            /// Builds a new image list that combines image i1 here with image i2 of punk2, offset
            /// by dx and dy. The result comes back as a raw interface pointer for riid, which the
            /// caller must wrap or release.
            /// </summary>
            [PreserveSig]
            [return: MarshalAs(UnmanagedType.U4)]
            uint Merge(
                [In, MarshalAs(UnmanagedType.I4)] int i1,
                [In] IImageList punk2,
                [In, MarshalAs(UnmanagedType.I4)] int i2,
                [In, MarshalAs(UnmanagedType.I4)] int dx,
                [In, MarshalAs(UnmanagedType.I4)] int dy,
                [In] ref Guid riid,
                out IntPtr ppv);

            /// <summary>
            /// Follows the same ownership rule as Merge: ppv is an unwrapped, reference-counted COM
            /// pointer.
            /// </summary>
            [PreserveSig]
            [return: MarshalAs(UnmanagedType.U4)]
            uint Clone(
                [In] ref Guid riid,
                out IntPtr ppv);

            [PreserveSig]
            [return: MarshalAs(UnmanagedType.U4)]
            uint GetImageRect(
                [In, MarshalAs(UnmanagedType.I4)] int i,
                out Common.RECT prc);

            /// <summary>
            /// Reports the single size that every image in the list shares.
            /// </summary>
            [PreserveSig]
            [return: MarshalAs(UnmanagedType.U4)]
            uint GetIconSize(
                [MarshalAs(UnmanagedType.I4)] out int cx,
                [MarshalAs(UnmanagedType.I4)] out int cy);

            [PreserveSig]
            [return: MarshalAs(UnmanagedType.U4)]
            uint SetIconSize(
                [In, MarshalAs(UnmanagedType.I4)] int cx,
                [In, MarshalAs(UnmanagedType.I4)] int cy);

            /// <summary>
            /// Number of images; valid indexes run from zero to one less than this count.
            /// </summary>
            [PreserveSig]
            [return: MarshalAs(UnmanagedType.U4)]
            uint GetImageCount(
                [MarshalAs(UnmanagedType.I4)] out int pi);

            [PreserveSig]
            [return: MarshalAs(UnmanagedType.U4)]
            uint SetImageCount(
                [In, MarshalAs(UnmanagedType.U4)] uint uNewCount);

            [PreserveSig]
            [return: MarshalAs(UnmanagedType.U4)]
            uint SetBkColor(
                [In, MarshalAs(UnmanagedType.U4)] uint clrBk,
                [MarshalAs(UnmanagedType.U4)] out uint pclr);

            [PreserveSig]
            [return: MarshalAs(UnmanagedType.U4)]
            uint GetBkColor(
                [MarshalAs(UnmanagedType.U4)] out uint pclr);

            /// <summary>
            /// Starts a drag with image iTrack, using the hotspot offsets to place it relative to
            /// the cursor. Pair it with EndDrag, and use DragEnter, DragMove and DragLeave in
            /// between.
            /// </summary>
            [PreserveSig]
            [return: MarshalAs(UnmanagedType.U4)]
            uint BeginDrag(
                [In, MarshalAs(UnmanagedType.I4)] int iTrack,
                [In, MarshalAs(UnmanagedType.I4)] int dxHotspot,
                [In, MarshalAs(UnmanagedType.I4)] int dyHotspot);

            [PreserveSig]
            [return: MarshalAs(UnmanagedType.U4)]
            uint EndDrag();

            [PreserveSig]
            [return: MarshalAs(UnmanagedType.U4)]
            uint DragEnter(
                IntPtr hwndLock,
                [In, MarshalAs(UnmanagedType.I4)] int x,
                [In, MarshalAs(UnmanagedType.I4)] int y);

            [PreserveSig]
            [return: MarshalAs(UnmanagedType.U4)]
            uint DragLeave(
                [In] IntPtr hwndLock);

            [PreserveSig]
            [return: MarshalAs(UnmanagedType.U4)]
            uint DragMove(
                [In, MarshalAs(UnmanagedType.I4)] int x,
                [In, MarshalAs(UnmanagedType.I4)] int y);

            [PreserveSig]
            [return: MarshalAs(UnmanagedType.U4)]
            uint SetDragCursorImage(
                [In] IImageList punk,
                [In, MarshalAs(UnmanagedType.I4)] int iDrag,
                [In, MarshalAs(UnmanagedType.I4)] int dxHotspot,
                [In, MarshalAs(UnmanagedType.I4)] int dyHotspot);

            /// <summary>
            /// The bool is marshaled as a four-byte Win32 BOOL.
            /// </summary>
            [PreserveSig]
            [return: MarshalAs(UnmanagedType.U4)]
            uint DragShowNolock(
                [In, MarshalAs(UnmanagedType.Bool)] bool fShow);

            /// <summary>
            /// Returns the current drag position and hotspot, plus the drag image list as a raw
            /// pointer for riid under the same ownership rule as Merge.
            /// </summary>
            [PreserveSig]
            [return: MarshalAs(UnmanagedType.U4)]
            uint GetDragImage(
                out Common.POINT ppt,
                out Common.POINT pptHotspot,
                [In] ref Guid riid,
                out IntPtr ppv);

            [PreserveSig]
            [return: MarshalAs(UnmanagedType.U4)]
            uint GetItemFlags(
                [In, MarshalAs(UnmanagedType.I4)] int i,
                [MarshalAs(UnmanagedType.U4)] out uint dwFlags);

            /// <summary>
            /// Maps an overlay number set with SetOverlayImage back to the image index it uses.
            /// </summary>
            [PreserveSig]
            [return: MarshalAs(UnmanagedType.U4)]
            uint GetOverlayImage(
                [In, MarshalAs(UnmanagedType.I4)] int iOverlay,
                [MarshalAs(UnmanagedType.I4)] out int piIndex);
        }

        /// <summary>
        /// Only the transparent flag is defined; as a Flags enum over uint, further bits can be
        /// combined and cast wherever a plain uint is expected, as with fStyle.
        /// </summary>
        [Flags]
        internal enum ImageListDrawFlags : uint
        {
            ILD_TRANSPARENT = 1,
        }
    }
}
