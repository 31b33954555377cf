/*
 * Shows a notification-area icon through Shell_NotifyIcon, using a hidden zero-size window whose
 * message hook receives the icon's callback messages. Each setter stores its value and calls
 * UpdateIcon. UpdateIcon adds the icon on its first call and modifies it afterwards, so the icon
 * appears as soon as any property is set. WndProc turns mouse and balloon callbacks into the
 * class's events and, when the taskbar is recreated, deletes and re-adds the icon. IsVisible
 * reports whether the icon's rectangle overlaps the taskbar's notification toolbar.
 */
namespace GalvaRia.Util
{
    using Shared.Native.Common;
    using Shared.Native.Shell32;
    using Shared.Native.User32;
    using System;
    using System.Drawing;
    using System.Text;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Interop;
    using System.Windows.Media;
    using Icon = System.Drawing.Icon;
    using NativeMethods = Shared.Native.User32.NativeMethods;
    using Shell32 = Shared.Native.Shell32;

    internal sealed class WPFNotifyIcon : IDisposable
    {
        /// <summary>
        /// Shared by all instances: each new instance takes the current value as its icon ID and
        /// advances it, so instances get IDs 0, 1, 2 and so on.
        /// </summary>
        private static uint nextid;

        /// <summary>
        /// Registered messages map the same string to the same ID system-wide; Shell_NotifyIcon
        /// posts this one to the window for every event on the icon.
        /// </summary>
        private readonly uint notifyIconMessage = NativeMethods.RegisterWindowMessage("WM_NOTIFYICON");
        /// <summary>
        /// The shell broadcasts this registered message when the taskbar is created, and WndProc
        /// uses it to re-add the icon.
        /// </summary>
        private readonly uint taskbarCreatedMessage = NativeMethods.RegisterWindowMessage("TaskbarCreated");

        private readonly uint id = nextid++;
        private HwndSource hwnd;
        /// <summary>
        /// A hidden, zero-size, borderless window kept off the taskbar; its only job is to own an
        /// HWND that receives callback messages.
        /// </summary>
        private System.Windows.Window window = new System.Windows.Window
        {
            Left = 0,
            Top = 0,
            Width = 0,
            Height = 0,
            WindowStartupLocation = System.Windows.WindowStartupLocation.Manual,
            Visibility = System.Windows.Visibility.Hidden,
            WindowStyle = System.Windows.WindowStyle.None,
            ShowInTaskbar = false,
            Title = string.Empty,
        };

        /// <summary>
        /// Set by UpdateIcon after sending NIM_ADD and cleared by DestroyIcon; it decides whether
        /// the next update adds or modifies the icon.
        /// </summary>
        private bool created;
        /// <summary>
        /// Starts true, so the first UpdateIcon call shows the icon.
        /// </summary>
        private bool visible = true;
        private Icon icon;
        private string tooltip = string.Empty;
        private ContextMenu contextMenu;

        #region Public events

        internal event RoutedEventHandler IconClicked;

        internal event RoutedEventHandler NotificationDisplayed;

        internal event RoutedEventHandler NotificationClicked;

        internal event RoutedEventHandler NotificationClosed;

        #endregion

        #region Public properties

        internal System.Windows.Window Window => window;

        internal bool Visible
        {
            set
            {
                visible = value;
                UpdateIcon();
            }
        }

        internal Icon Icon
        {
            set
            {
                icon = value;
                UpdateIcon();
            }
        }

        internal string Tooltip
        {
            set
            {
                // limited to 127 characters
                if (value.Length >= 128)
                {
                    // The shell's tooltip buffer holds 128 characters including the terminator; a
                    // null value throws before this check.
                    throw new ArgumentOutOfRangeException("Text limited to 127 characters");
                }

                tooltip = value;
                UpdateIcon();
            }
        }

        internal ContextMenu ContextMenu
        {
            get
            {
                return contextMenu;
            }

            set
            {
                contextMenu = value;
                UpdateIcon();
            }
        }

        internal bool IsVisible
        {
            get
            {
                // Check if the NotifyIcon has been created. Window Message will fail otherwise.
                if (hwnd == null || !created)
                {
                    return false;
                }

                // Find the window with class Shell_TrayWnd (Windows Taskbar)
                var taskbarHwnd = NativeMethods.FindWindow("Shell_TrayWnd", string.Empty);
                if (taskbarHwnd == IntPtr.Zero)
                {
                    return false;
                }

                // Find the window with class TrayNotifyWnd (System Tray)
                var trayHwnd = FindChildWindowWithClassName(taskbarHwnd, "TrayNotifyWnd");
                if (trayHwnd == IntPtr.Zero)
                {
                    return false;
                }

                // Find the window with class ToolbarWindow32 (Notification Area)
                var toolbarHwnd = FindChildWindowWithClassName(trayHwnd, "ToolbarWindow32");
                if (toolbarHwnd == IntPtr.Zero)
                {
                    return false;
                }

                // Get the absolute position of the toolbar
                var toolbarRect = new RECT();
                if (!NativeMethods.GetWindowRect(toolbarHwnd, toolbarRect))
                {
                    return false;
                }

                // Get the absolute position of the NotifyIcon
                var notifyIconRect = new RECT();
                // The icon is identified by the same window handle and ID used when it was added.
                Shell32.NativeMethods.Shell_NotifyIconGetRect(new NOTIFYICONIDENTIFIER { hWnd = hwnd.Handle, uID = id }, notifyIconRect);

                // Check if the two Rectangle intersect
                return notifyIconRect.Intersects(toolbarRect);
            }
        }

        #endregion

        #region Constructor: WPFNotifyIcon()

        internal WPFNotifyIcon()
        {
            // Force WPF to create the window handle by calling .Show()
            window.Show();
            window.Hide();

            // Get the window handle
            var interopWindow = new WindowInteropHelper(window);

            // Get the actual Win32 window
            hwnd = HwndSource.FromHwnd(interopWindow.Handle);

            // Add our function to the Windows Message Loop
            hwnd.AddHook(WndProc);

            // When the user closes the window, destroy the NotifyIcon as well. Otherwise the process won't terminate.
            window.Closing += (s, e) => { Visible = false; };
        }

        #endregion

        #region IDisposable

        /// <summary>
        /// Frees the NotifyIcon
        /// </summary>
        public void Dispose()
        {
            if (hwnd != null)
            {
                hwnd.Dispose();
                hwnd = null;
            }
        }

        #endregion

        internal void ShowNotification(string title, string text, NIIFFlags icon)
        {
            // Sends only the balloon fields plus the callback message with NIM_MODIFY, so the icon
            // must already have been added by UpdateIcon.
            var data = new NOTIFYICONDATA
            {
                hWnd = hwnd.Handle,
                uID = id,
                uFlags = NIFFlags.NIF_MESSAGE | NIFFlags.NIF_INFO,

                // custom message, id
                uCallbackMessage = notifyIconMessage,

                // text
                szInfo = text, szInfoTitle = title, dwInfoFlags = icon,
            };
            Shell32.NativeMethods.Shell_NotifyIcon(NotifyIconMessage.NIM_MODIFY, data);
        }

        internal void ShowContextMenu()
        {
            if (contextMenu != null)
            {
                // Opening the menu first makes WPF create its popup window, whose HWND is then
                // brought to the foreground so the menu has focus.
                contextMenu.IsOpen = true;
                var hwndSource = PresentationSource.FromVisual(contextMenu) as HwndSource;
                if (hwndSource != null && hwndSource.Handle != IntPtr.Zero)
                {
                    NativeMethods.SetForegroundWindow(hwndSource.Handle);
                }
            }
        }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == notifyIconMessage)
            {
                // Without a version set, lParam carries the mouse or balloon message itself.
                // Clicks fire on button release (0x0202, 0x0205), not on press.
                switch ((int)lParam)
                {
                    // Left click
                    case 0x0202:
                        IconClicked?.Invoke(this, null);
                        break;

                    // Right click
                    case 0x0205:
                        ShowContextMenu();
                        break;
                    
                    // Notification Displayed
                    case 1026:
                        NotificationDisplayed?.Invoke(this, null);
                        break;

                    // Notification Click
                    case 1029:
                        NotificationClicked?.Invoke(this, null);
                        break;

                    // 1027 = Close Button in notification clicked
                    // 1028 = Notification Timeout
                    case 1027:
                    case 1028:
                        NotificationClosed?.Invoke(this, null);
                        break;
                }
            }
            else
            {
                // Explorer has restarted, need to recreate the notification icon
                if (msg == taskbarCreatedMessage)
                {
                    // DestroyIcon clears created, so UpdateIcon sends NIM_ADD again with the
                    // stored icon, tooltip and visibility.
                    DestroyIcon();
                    UpdateIcon();
                }
            }

            // handled is never set, so every message, including these, still reaches WPF's normal
            // processing.
            return IntPtr.Zero;
        }

        private static IntPtr FindChildWindowWithClassName(IntPtr parent, string className)
        {
            var found = IntPtr.Zero;
            // EnumChildWindows visits descendants at any depth. The first window with a matching
            // class and a non-empty rectangle wins, and returning false from the callback stops
            // the walk.
            NativeMethods.EnumChildWindows(
                parent,
                (hwnd, lParam) =>
                {
                    // A class name longer than the 256-character buffer is truncated and cannot
                    // match.
                    var activeClassName = new StringBuilder(256);
                    if (NativeMethods.GetClassName(hwnd, activeClassName, activeClassName.Capacity) > 0)
                    {
                        if (activeClassName.ToString() == className)
                        {
                            var activeClassRect = new RECT();
                            if (NativeMethods.GetWindowRect(hwnd, activeClassRect) && !activeClassRect.Empty)
                            {
                                found = hwnd;
                                return false;
                            }
                        }
                    }

                    return true;
                },
                IntPtr.Zero);
            return found;
        }

        /// <summary>
        /// Uses hwnd.Handle, so after Dispose has set hwnd to null every setter throws here.
        /// </summary>
        private void UpdateIcon()
        {
            // refresh icon
            var data = new NOTIFYICONDATA
            {
                hWnd = hwnd.Handle,
                uID = id,
                uFlags = NIFFlags.NIF_MESSAGE | NIFFlags.NIF_ICON | NIFFlags.NIF_TIP | NIFFlags.NIF_STATE,

                // custom message, id
                uCallbackMessage = notifyIconMessage,

                // icon
                hIcon = icon == null ? IntPtr.Zero : icon.Handle,

                // tooltip
                szTip = tooltip,

                // show
                dwState = (NISFlags)(uint)(visible ? 0 : 1),
                dwStateMask = NISFlags.NIS_HIDDEN,
            };

            // Only the NIS_HIDDEN bit is changed by the state mask: dwState 1 hides the icon when
            // visible is false, and 0 shows it. A null icon sends a zero handle.
            if (created)
            {
                Shell32.NativeMethods.Shell_NotifyIcon(NotifyIconMessage.NIM_MODIFY, data);
            }
            else
            {
                Shell32.NativeMethods.Shell_NotifyIcon(NotifyIconMessage.NIM_ADD, data);
                created = true;
            }
        }

        private void DestroyIcon()
        {
            // The window handle and ID alone identify the icon to delete.
            var data = new NOTIFYICONDATA { hWnd = hwnd.Handle, uID = id };
            Shell32.NativeMethods.Shell_NotifyIcon(NotifyIconMessage.NIM_DELETE, data);
            created = false;
        }
    }
}
