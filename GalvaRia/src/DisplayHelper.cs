/*
 * Places a window in the corner of the primary display's working area next to the taskbar, moving
 * it clear of an auto-hidden taskbar. DockWindow gets the work area from GetPrimaryDisplayWorkArea
 * and the taskbar edge and rectangle from TaskbarHelper. When a presentation source exists, it
 * converts both from device pixels to device-independent units and picks a corner for that edge.
 * It then converts the result back and moves the native window, or sets Left and Top when there is
 * no handle.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using Shared.Native.Common;
using Shared.Native.Shell32;
using Shared.UI;
using NativeMethods = Shared.Native.User32.NativeMethods;

/// <summary> Helpers for computing the taskbar rect for display and positioning windows relative to it. </summary>
internal static class DisplayHelper
{
    /// <summary> Invokes <see cref="NativeMethods.SystemParametersInfo"/> to calculate the working area on the primary display. </summary>
    /// <returns> The working area in device pixels. </returns>
    internal static Rect GetPrimaryDisplayWorkArea()
    {
        var primaryDisplayWorkArea = new RECT();
        // On failure, the parameterless Win32Exception picks up the last Win32 error code.
        if (!NativeMethods.SystemParametersInfo(NativeMethods.SPI_GETWORKAREA, 0, primaryDisplayWorkArea, 0))
        {
            throw new System.ComponentModel.Win32Exception();
        }

        return new Rect(primaryDisplayWorkArea.left, primaryDisplayWorkArea.top, primaryDisplayWorkArea.Width, primaryDisplayWorkArea.Height);
    }

    internal static void DockWindow(Window window)
    {
        // The handle stays zero until the native window has been created, so both paths below must
        // work.
        IntPtr hwnd = new WindowInteropHelper(window).Handle;
        PresentationSource source = PresentationSource.FromVisual(window);
        if (hwnd != IntPtr.Zero)
        {
            // Need at least one layout for PresentationSource to be available before needing rect
            NativeMethods.SetWindowPos(hwnd, IntPtr.Zero, 0, 0, 0, 0, (uint)(NativeMethods.SWP_NOSIZE | NativeMethods.SWP_NOZORDER | NativeMethods.SWP_NOACTIVATE));
            source = PresentationSource.FromVisual(window);
        }
        else
        {
            window.Left = 0;
            window.Top = 0;
        }

        // Both matrices are null when the window has no presentation source; sizes then stay in
        // device pixels and positioning falls back to Left and Top.
        Matrix? physicalToDip = source?.CompositionTarget?.TransformFromDevice;
        Matrix? dipToPhysical = source?.CompositionTarget?.TransformToDevice;

        Rect taskbarRect;
        AppBarEdge edge = TaskbarHelper.GetTaskbarPosition(out taskbarRect);
        Size taskbarSize = taskbarRect.Size;
        Rect workingArea = DisplayHelper.GetPrimaryDisplayWorkArea();
        if (physicalToDip != null)
        {
            taskbarSize = Rect.Transform(taskbarRect, physicalToDip.Value).Size;
            // Rect is a struct, so this instance Transform changes the local copy in place.
            workingArea.Transform(physicalToDip.Value);
        }

        // Width is NaN when the window sizes to its content, so the rendered ActualWidth is used
        // instead.
        double windowWidth = double.IsNaN(window.Width) ? window.ActualWidth : window.Width;
        double windowHeight = double.IsNaN(window.Height) ? window.ActualHeight : window.Height;
        double left;
        double top;

        bool hideTaskbar = TaskbarHelper.IsTaskbarSetToAutoHide();

        switch (edge)
        {
            case AppBarEdge.ABE_LEFT:
                // Example: a 48-unit auto-hidden left taskbar with the work area at x = 0 gives
                // left = 48.
                left = workingArea.Left + (hideTaskbar ? taskbarSize.Width : 0);
                top = workingArea.Bottom - windowHeight;
                break;

            case AppBarEdge.ABE_TOP:
                left = workingArea.Right - windowWidth;
                top = workingArea.Top + (hideTaskbar ? taskbarSize.Height : 0);
                break;

            case AppBarEdge.ABE_RIGHT:
                left = workingArea.Right - windowWidth - (hideTaskbar ? taskbarSize.Width : 0);
                top = workingArea.Bottom - windowHeight;
                break;

            case AppBarEdge.ABE_BOTTOM:
            // Any unrecognised edge is treated as a bottom taskbar.
            default:
                left = workingArea.Right - windowWidth;
                top = workingArea.Bottom - windowHeight - (hideTaskbar ? taskbarSize.Height : 0);
                break;
        }

        if (hwnd != IntPtr.Zero && dipToPhysical != null)
        {
            var physicalRect = Rect.Transform(new Rect(left, top, windowWidth, windowHeight), dipToPhysical.Value);

            // X and Y are truncated but width and height are rounded; the flags leave the z-order
            // and activation unchanged.
            NativeMethods.SetWindowPos(hwnd, IntPtr.Zero, (int)physicalRect.X, (int)physicalRect.Y, (int)Math.Round(physicalRect.Width), (int)Math.Round(physicalRect.Height), (uint)(NativeMethods.SWP_NOZORDER | NativeMethods.SWP_NOACTIVATE));
        }
        else
        {
            window.Left = left;
            window.Top = top;
        }
    }
}
