using Microsoft.Win32;
using static Shared.Native.Common;
using Shared.Native.User32;
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;

namespace Shared.UI
{
    /// <summary>
    /// Window base for dialogs queued by PopupDialogManager and for notification windows. The
    /// options are fixed at construction.
    /// </summary>
    public class PopupDialog : Window
    {
        public PopupDialog(bool escapeHides = false, bool hideSystemMenu = false, bool hideTaskbarIcon = false)
        {
            // The style bits need the native handle, which exists only once the window is created,
            // hence Loaded.
            Loaded += (s, e) =>
            {
                if (hideSystemMenu)
                {
                    IntPtr handle = new WindowInteropHelper(this).Handle;
                    int style = NativeMethods.GetWindowLong(handle, Win32.GWL_STYLE);
                    NativeMethods.SetWindowLong(handle, Win32.GWL_STYLE, style & ~Win32.WS_SYSMENU);
                }
                if (hideTaskbarIcon)
                {
                    // Cleared together with hiding the taskbar button, so the window cannot be
                    // minimized with no taskbar button to restore it from.
                    const int WS_MINIMIZEBOX = 0x00020000;

                    IntPtr handle = new WindowInteropHelper(this).Handle;
                    int style = NativeMethods.GetWindowLong(handle, Win32.GWL_STYLE);
                    NativeMethods.SetWindowLong(handle, Win32.GWL_STYLE, style & ~WS_MINIMIZEBOX);
                }
            };

            if (hideTaskbarIcon) { ShowInTaskbar = false; }

            // Preview sees Escape before focused child controls. Hide raises no Closed event, so a
            // hidden dialog does not advance PopupDialogManager's queue.
            PreviewKeyDown += (s, e) =>
            {
                if (e.Key == Key.Escape)
                {
                    if (escapeHides)
                    {
                        Hide();
                    }
                    else
                    {
                        Close();
                    }
                }
            };

            IsVisibleChanged += (s, e) =>
            {
                // Runs only on the hidden-to-visible transition. show: false avoids calling Show
                // again from inside a visibility change.
                if ((bool)e.OldValue == false && (bool)e.NewValue == true)
                {
                    ForceForeground(show: false);
                }
            };

            // The handle exists at SourceInitialized, so the hook is in place before the first
            // WM_DPICHANGED arrives.
            SourceInitialized += (s, e) =>
            {
                (PresentationSource.FromVisual(this) as HwndSource)?.AddHook(SanitizeDpiChangedSuggestedRect);
            };
        }

        public void ForceForeground(bool show)
        {
            if (show) { Show(); }

            // Trick to focus us
            bool topmost = Topmost;
            // Toggling Topmost raises the window above others. The caller's Topmost value is then
            // restored before Activate.
            Topmost = true;
            Topmost = topmost;

            Activate();
        }

        /// <summary>
        /// ActualWidth and ActualHeight are zero before layout, so call this after the window has
        /// been measured. A 1920x1040 work area and a 400x300 window give Left 760, Top 370.
        /// </summary>
        public void Center()
        {
            this.Left = (SystemParameters.WorkArea.Width - this.ActualWidth) / 2;
            this.Top = (SystemParameters.WorkArea.Height - this.ActualHeight) / 2;
        }

        /// <summary>
        /// Each call adds another set of handlers, so call it once per window, before it loads.
        /// </summary>
        public void SetupNotification()
        {
            // Always re-hide the window.  Simply setting Visibility = Hidden seems to work,
            // but gets reset when the window is re-shown.

            Loaded += (s, e) => { Hide(); };

            // Position on main window's taskbar/screen when it is displayed
            // and reposition any time it appears or DPI settings change.

            Loaded += (s, e) => { Dispatcher.BeginInvoke(new Action(() => { PositionAsNotification(); })); };
            // Positioning is queued through the dispatcher so it runs after the current layout
            // pass has settled the size.
            SizeChanged += (s, e) => { Dispatcher.BeginInvoke(new Action(() => { PositionAsNotification(); })); };
            SystemEvents.DisplaySettingsChanged += (s, e) => { Dispatcher.BeginInvoke(new Action(() => { PositionAsNotification(); })); };
        }

        private void PositionAsNotification()
        {
            // If the window is closed, PresentationSource.FromVisual returns null and
            // the call to PositionAsNotification will throw an exception.

            if (PresentationSource.FromVisual(this) == null) { return; }

            var previousStyle = WindowStyle;
            WindowStyle = WindowStyle.None;
            DisplayHelper.DockWindow(this);
            WindowStyle = previousStyle;
            // Undoes the Hide done at Loaded, so the window appears only once it has been
            // positioned.
            Show();
        }

        /// <summary>
        /// lParam points to four Int32 values: left, top, right and bottom, at offsets 0, 4, 8 and
        /// 12. The method always returns zero and leaves handled false, so WPF still processes the
        /// message with the adjusted rect.
        /// </summary>
        internal static IntPtr SanitizeDpiChangedSuggestedRect(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // WM_DPICHANGED can come with a suggested rect where a negative width/height is interpreted as "move only".
            // Some combinations of display layouts/configs (e.g., virtual display with stretched size) report negative
            // width/height that breaks WPF relayout and DPI transitions. We sanitize that case here.

            const int WM_DPICHANGED = 0x02E0;

            if (msg != WM_DPICHANGED || lParam == IntPtr.Zero)
            {
                return IntPtr.Zero;
            }

            int left = Marshal.ReadInt32(lParam, 0);
            int top = Marshal.ReadInt32(lParam, 4);
            int right = Marshal.ReadInt32(lParam, 8);
            int bottom = Marshal.ReadInt32(lParam, 12);

            int width = right - left;
            int height = bottom - top;

            if (width >= 0 && height >= 0)
            {
                return IntPtr.Zero; // suggested rect is sane
            }

            // Prefer current window size when available, otherwise fall back to safe defaults.
            int safeWidth = 1;
            int safeHeight = 1;
            RECT currentRect = new RECT();

            // Falls back to 1x1 when the window rect cannot be read or is empty.
            if (NativeMethods.GetWindowRect(hwnd, currentRect) && currentRect.Width > 0 && currentRect.Height > 0)
            {
                safeWidth = currentRect.Width;
                safeHeight = currentRect.Height;
            }

            if (width < 0)
            {
                // For example, left 100 and right 50 give a width of -50. With a current width of
                // 800, right is rewritten to 900.
                Marshal.WriteInt32(lParam, 8, left + safeWidth);
            }

            if (height < 0)
            {
                Marshal.WriteInt32(lParam, 12, top + safeHeight);
            }

            return IntPtr.Zero;
        }
    }
}
