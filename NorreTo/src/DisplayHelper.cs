/*
 * Docks a WPF window in the corner of the primary display's work area next to the taskbar:
 * bottom-left for a left taskbar, top-right for a top one, and bottom-right otherwise. It reads
 * the work area in device pixels, converts it to WPF units through the window's presentation
 * source, and picks the corner from the taskbar edge. If the window has a handle and a transform,
 * the result goes back to device pixels through SetWindowPos; otherwise Left and Top are set
 * directly.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using Shared.Native.User32;
using Shared.UI;

internal static class DisplayHelper
{
    /// <summary>
    /// Throws Win32Exception, carrying the last native error, when the query fails; the rectangle
    /// is in device pixels.
    /// </summary>
    internal static Rect GetPrimaryDisplayWorkArea() {
        Shared.Native.Common.RECT area = new Shared.Native.Common.RECT();
        if (!Shared.Native.User32.NativeMethods.SystemParametersInfo(48u, 0u, area, 0u)) {
            throw new Win32Exception();
        }
        return new Rect(area.left, area.top, area.Width, area.Height);
    }
    internal static void DockWindow(Window window) {
        IntPtr handle = new WindowInteropHelper(window).Handle;
        PresentationSource presentationSource = PresentationSource.FromVisual(window);
        if (handle != IntPtr.Zero) {
            Shared.Native.User32.NativeMethods.SetWindowPos(handle, IntPtr.Zero, 0, 0, 0, 0, 21u);
            // The presentation source is read again after the native move, so the transforms below
            // reflect that point.
            presentationSource = PresentationSource.FromVisual(window);
        }
        else {
            // With no handle yet, the window is placed at the origin through WPF properties
            // instead.
            window.Left = 0.0;
            window.Top = 0.0;
        }
        // Both transforms are null while the window has no presentation source; the rectangles
        // then stay in device pixels.
        Matrix? transformFromDevice = presentationSource?.CompositionTarget?.TransformFromDevice;
        Matrix? transformToDevice = presentationSource?.CompositionTarget?.TransformToDevice;
        Rect taskbarRect;
        Shared.Native.Shell32.AppBarEdge taskbarPosition = TaskbarHelper.GetTaskbarPosition(out taskbarRect);
        Size taskbarSize = taskbarRect.Size;
        Rect primaryDisplayWorkArea = GetPrimaryDisplayWorkArea();
        // At 150% scaling, a 48-pixel taskbar becomes 32 units here.
        if (transformFromDevice.HasValue) {
            taskbarSize = Rect.Transform(taskbarRect, transformFromDevice.Value).Size;
            primaryDisplayWorkArea.Transform(transformFromDevice.Value);
        }
        // Width is NaN for content-sized windows, so the rendered size is used.
        double width = (double.IsNaN(window.Width) ? window.ActualWidth : window.Width);
        double height = (double.IsNaN(window.Height) ? window.ActualHeight : window.Height);
        bool isTaskbarSetToAutoHide = TaskbarHelper.IsTaskbarSetToAutoHide();
        double left;
        double top;
        switch (taskbarPosition) {
            case Shared.Native.Shell32.AppBarEdge.ABE_LEFT:
                // When the taskbar auto-hides, its thickness is added as an offset so the window
                // doesn't sit under it.
                left = primaryDisplayWorkArea.Left + (isTaskbarSetToAutoHide ? taskbarSize.Width : 0.0);
                top = primaryDisplayWorkArea.Bottom - height;
                break;
            case Shared.Native.Shell32.AppBarEdge.ABE_TOP:
                left = primaryDisplayWorkArea.Right - width;
                top = primaryDisplayWorkArea.Top + (isTaskbarSetToAutoHide ? taskbarSize.Height : 0.0);
                break;
            case Shared.Native.Shell32.AppBarEdge.ABE_RIGHT:
                left = primaryDisplayWorkArea.Right - width - (isTaskbarSetToAutoHide ? taskbarSize.Width : 0.0);
                top = primaryDisplayWorkArea.Bottom - height;
                break;
            default:
                left = primaryDisplayWorkArea.Right - width;
                top = primaryDisplayWorkArea.Bottom - height - (isTaskbarSetToAutoHide ? taskbarSize.Height : 0.0);
                break;
        }
        // Position is truncated to whole pixels, size rounded.
        if (handle != IntPtr.Zero && transformToDevice.HasValue) {
            Rect deviceRect = Rect.Transform(new Rect(left, top, width, height), transformToDevice.Value);
            Shared.Native.User32.NativeMethods.SetWindowPos(handle, IntPtr.Zero, (int)deviceRect.X, (int)deviceRect.Y, (int)Math.Round(deviceRect.Width), (int)Math.Round(deviceRect.Height), 20u);
        }
        else {
            window.Left = left;
            window.Top = top;
        }
    }
}
