/*
 * Manages one shell notification-area icon through Shell_NotifyIcon, with a hidden zero-size WPF
 * window receiving the icon's callback messages. Setting Icon, Tooltip, Visible or ContextMenu
 * sends the full icon data again: the first send adds the icon and later sends modify it. Balloon
 * notifications modify the same icon. WndProc turns callback messages into events or the context
 * menu, and re-adds the icon when the taskbar is recreated. UI Automation checks whether the icon
 * is promoted by matching icon names against the tooltip.
 */
using Shared;
using static Shared.Native.Common;
using Shared.Native.Shell32;
using Shared.Native.User32;
using System;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Interop;

namespace GalvaRia
{
    internal sealed class WPFNotifyIcon : IDisposable
    {
        /// <summary>
        /// Shared by all instances. Each new icon takes the next value, starting at 0, as its uID,
        /// which together with the window handle identifies it to the shell.
        /// </summary>
        private static uint nextid = 0;
        /// <summary>
        /// A registered message has one value per string across the session. This one is the
        /// callback message through which the shell reports mouse and balloon activity to WndProc.
        /// </summary>
        private readonly uint notifyIconMessage = Shared.Native.User32.NativeMethods.RegisterWindowMessage("WM_NOTIFYICON");
        /// <summary>
        /// TaskbarCreated is broadcast when the taskbar is created again, such as after Explorer
        /// restarts. Icons added earlier must then be added anew.
        /// </summary>
        private readonly uint taskbarCreatedMessage = Shared.Native.User32.NativeMethods.RegisterWindowMessage("TaskbarCreated");
        private readonly uint id = nextid++;

        //** create a Window because we can't directly create an HwndSource
        private Window window = new Window
        {
            Left = 0,
            Top = 0,
            Width = 0,
            Height = 0,
            WindowStartupLocation = WindowStartupLocation.Manual,
            Visibility = Visibility.Collapsed,
            WindowStyle = WindowStyle.None,
            ShowInTaskbar = false,
            Title = string.Empty,
        };

        //** inform those who might be interested that these events occured
        internal event RoutedEventHandler IconClicked;
        /// <summary>
        /// These, like IconClicked, are raised from WndProc with this instance as sender and null
        /// event args. NotificationClosed covers both a hidden balloon and a timed-out one.
        /// </summary>
        internal event RoutedEventHandler NotificationDisplayed;
        internal event RoutedEventHandler NotificationClicked;
        internal event RoutedEventHandler NotificationClosed;

        //** store properties as member variables
        private bool visible = true;
        private string tooltip = string.Empty;
        private HwndSource hwnd;
        /// <summary>
        /// False until the first UpdateIcon sends NIM_ADD. DestroyIcon clears it so that the next
        /// update adds the icon again.
        /// </summary>
        private bool created;
        private Icon icon;
        private ContextMenu contextMenu;
        /// <summary>
        /// Static, so it serializes tooltip access across every instance, not only this one.
        /// </summary>
        private static readonly object _lockTooltip = new object();        

        //** constructor
        internal WPFNotifyIcon()
        {
            //show and hide window to force creation of things
            window.Show();
            window.Hide();
            // This window's handle becomes hWnd in every Shell_NotifyIcon call, so hooking its
            // HwndSource routes the icon's callback messages into WndProc.
            var interop = new WindowInteropHelper(window);
            hwnd = HwndSource.FromHwnd(interop.Handle);
            hwnd.AddHook(WndProc);

            //ensure the icon isn't visible
            this.window.Closing += (s, e) => { this.Visible = false; };
        }
        #region properties

        internal Window Window
        {
            get
            {
                return window;
            }
        }

        /// <summary>
        /// Write-only. False sets NIS_HIDDEN on the icon rather than removing it from the shell.
        /// </summary>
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
                // The tip field of NOTIFYICONDATA holds 128 characters including the terminating
                // null. A 127-character text is accepted, while 128 or more is logged and ignored,
                // keeping the previous tooltip.
                if (value.Length >= 128)
                {
                    Logger.Warning($"Tray icon tooltip is too long - text: '{value}', length: {value.Length}");
                    return;
                }

                // Synchronize update of tooltip since the tooltip is used to detect the tray icon
                // by another thread.
                lock (_lockTooltip)
                {
                    tooltip = value;
                }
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

        /// <summary>
        /// Gives the screen area to point at. When the icon is not promoted, this is the overflow
        /// chevron's bounds; otherwise it is the icon's own rectangle from the shell. Any exception
        /// yields Rect.Empty.
        /// </summary>
        internal Rect Rect
        {
            get
            {
                try
                {
                    // IsOutsideCaret is also true when taskbar elements can't be found, which
                    // sends that case to the shell query below.
                    if (!this.IsOutsideCaret)
                    {
                        var chevron = FindNotificationChevron();
                        if (chevron != null)
                        {
                            return chevron.Current.BoundingRectangle;
                        }
                    }
                    var rect = new RECT();
                    // The result code is discarded, so the returned Rect is built from whatever
                    // rect holds after the call.
                    _ = Shared.Native.Shell32.NativeMethods.Shell_NotifyIconGetRect(new NOTIFYICONIDENTIFIER
                    {
                        hWnd = hwnd.Handle,
                        uID = id,
                    }, rect);
                    return new Rect(rect.left, rect.top, rect.Width, rect.Height);
                }
                catch
                {
                    return Rect.Empty;
                }
            }
        }

        /// <summary>
        /// Each read runs a fresh UI Automation search of the promoted icons.
        /// </summary>
        internal bool IsOutsideCaret
        {
            get
            {
                return IsOutsideCaretAccessibilityCheck();
            }
        }
        #endregion

        #region methods
        public void Dispose()
        {
            //** free any managed resources
            if (this.hwnd != null)
            {
                this.hwnd.Dispose();
                this.hwnd = null;
            }
            this.icon?.Dispose();
        }

        internal AutomationElement FindNotificationChevron()
        {
            // Looks up the taskbar window through the FindName helper. If it is found, all its
            // descendants are searched for the element whose automation id is SystemTrayIcon;
            // otherwise the result is null.
            var taskbarWnd = AutomationElement.RootElement.FindName("Shell_TrayWnd", false, false);
            if (taskbarWnd == null) return null;
            return taskbarWnd.FindFirst(TreeScope.Descendants, new PropertyCondition(AutomationElement.AutomationIdProperty, "SystemTrayIcon"));
        }

        internal bool IsOutsideCaretAccessibilityCheck()
        {
            try
            {
                Logger.Info($"Searching for tray icon - tooltip: {this.tooltip}");

                // Synchronize check for promoted tray icon since the tooltip is populated by another
                // thread and check for the tray icon may happen during population of the tray icon tooltip.
                lock (_lockTooltip)
                {
                    // The lock keeps tooltip fixed while every promoted icon is compared. An empty
                    // tooltip matches any icon with a name, because Contains of an empty string is
                    // true.
                    var result = AutomationUtils.EnumPromotedNotificationAreaIcons(s => Logger.Info(s))
                        .Any((icon) =>
                        {
                            if (icon == null)
                            {
                                return false;
                            }
                            return icon.Current.Name.Contains(this.tooltip);
                        });
                    if (result)
                    {
                        return true;
                    }
                }
            }
            catch (AutomationUtils.TaskbarElementNotFoundException)
            {
                Logger.Warning("Failed to find Taskbar elements. Skip showing Discoverability window in this run.");
                // Reported as promoted, so callers act as if the icon were visible when the
                // taskbar can't be inspected.
                return true;
            }
            catch (Exception e)
            {
                // Other failures are logged and fall through to the false result below.
                Logger.LogException(Logger.LogLevel.Error, e);
            }

            Logger.Info("Tray icon not in Promoted Notification Area");
            return false;
        }

        /// <summary>
        /// Shows a balloon with one of the standard NIIF icons by modifying the existing icon, so
        /// the icon must already have been added by UpdateIcon. Only the message and info fields
        /// are flagged, which leaves the icon and tip unchanged.
        /// </summary>
        internal void ShowNotification(string title, string text, NIIFFlags icon)
        {
            Logger.Info($"title: '{title}', text: '{text}', icon: {icon}, hwnd: {hwnd.Handle}, id: {id}, msg: {notifyIconMessage}");

            var iconData = new NOTIFYICONDATA
            {
                hWnd = hwnd.Handle,
                uID = this.id,
                uFlags = NIFFlags.NIF_MESSAGE | NIFFlags.NIF_INFO,
                uCallbackMessage = notifyIconMessage,
                szInfo = text,
                szInfoTitle = title,
                dwInfoFlags = icon,
            };
            if (!Shared.Native.Shell32.NativeMethods.Shell_NotifyIcon(NotifyIconMessage.NIM_MODIFY, iconData))
            {
                // Read at once after the failed call, before any later call can replace the
                // thread's last error.
                var error = Marshal.GetLastWin32Error();
                Logger.Error($"Shell_NotifyIcon failed - title: '{title}', text: '{text}', icon: {icon}, error: {error}");
            }
        }

        /// <summary>
        /// Like the overload above, but with a custom balloon picture: a 256×256 copy of icon is
        /// sent as hBalloonIcon with NIIF_USER and NIIF_LARGE_ICON.
        /// </summary>
        internal void ShowNotification(string title, string text, Icon icon)
        {
            Logger.Info($"title: '{title}', text: '{text}', icon: {icon}, hwnd: {hwnd.Handle}, id: {id}, msg: {notifyIconMessage}");

            // The copy is disposed when the using block ends, after Shell_NotifyIcon has returned.
            using (var i = new Icon(icon, 256, 256))
            {
                var data = new NOTIFYICONDATA
                {
                    hWnd = hwnd.Handle,
                    uID = this.id,
                    uFlags = NIFFlags.NIF_MESSAGE | NIFFlags.NIF_INFO,
                    uCallbackMessage = notifyIconMessage,
                    szInfo = text,
                    szInfoTitle = title,
                    dwInfoFlags = NIIFFlags.NIIF_USER | NIIFFlags.NIIF_LARGE_ICON,
                    hBalloonIcon = i.Handle,
                };
                if (!Shared.Native.Shell32.NativeMethods.Shell_NotifyIcon(NotifyIconMessage.NIM_MODIFY, data))
                {
                    var error = Marshal.GetLastWin32Error();
                    Logger.Error($"Shell_NotifyIcon failed - title: '{title}', text: '{text}', icon: {icon}, error: {error}");
                }
            }
        }

        /// <summary>
        /// Does nothing without a menu. Otherwise it opens the menu and makes the menu's popup
        /// window the foreground window.
        /// </summary>
        internal void ShowContextMenu()
        {
            Logger.Enter();
            if (contextMenu != null)
            {
                contextMenu.IsOpen = true;
                var source = PresentationSource.FromVisual(contextMenu) as HwndSource;
                // The checks skip the foreground call when the open menu has no window handle.
                if (source != null && source.Handle != IntPtr.Zero) Shared.Native.User32.NativeMethods.SetForegroundWindow(source.Handle);
            }
        }
        #endregion

        #region private
        /// <summary>
        /// Hooked into the hidden window. handled is never set and zero is returned, so every
        /// message still goes on to normal processing.
        /// </summary>
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == this.notifyIconMessage)
            {
                // For the callback message, lParam carries the mouse or balloon event. Each
                // instance has its own window, so the icon id in wParam isn't needed to tell icons
                // apart.
                switch ((uint)lParam.ToInt32())
                {
                    case (uint)WindowMessage.WM_LBUTTONUP:
                        this.IconClicked?.Invoke(this, null);
                        break;
                    case (uint)WindowMessage.WM_RBUTTONUP:
                        // A right-button release opens the WPF context menu instead of raising an
                        // event.
                        this.ShowContextMenu();
                        break;
                    case (uint)WindowMessage.NIN_BALLOONSHOW:
                        this.NotificationDisplayed?.Invoke(this, null);
                        break;
                    case (uint)WindowMessage.NIN_BALLOONUSERCLICK:
                        this.NotificationClicked?.Invoke(this, null);
                        break;
                    case (uint)WindowMessage.NIN_BALLOONHIDE:
                    case (uint)WindowMessage.NIN_BALLOONTIMEOUT:
                        this.NotificationClosed?.Invoke(this, null);
                        break;
                    default:
                        break;
                }
            }
            else if (msg == this.taskbarCreatedMessage)
            {
                //explorer crashed and trashed our icon.  delete the old one and make a new one.
                this.DestroyIcon();
                // DestroyIcon cleared created, so this call re-adds the icon with NIM_ADD using
                // the stored icon, tooltip and visibility.
                this.UpdateIcon();
            }
            return IntPtr.Zero;
        }

        /// <summary>
        /// Sends the whole current state each time. The first call adds the icon and later calls
        /// modify it; created becomes true even if the add fails.
        /// </summary>
        private void UpdateIcon()
        {
            Logger.Info($"created: {created}, hwnd: {hwnd.Handle}, id: {id}, msg: {notifyIconMessage}");
            // dwState is 1 to hide and 0 to show, and with dwStateMask limited to NIS_HIDDEN only
            // that bit changes. A null icon sends a zero handle.
            var data = new NOTIFYICONDATA
            {
                hWnd = this.hwnd.Handle,
                uID = this.id,
                uFlags = NIFFlags.NIF_MESSAGE | NIFFlags.NIF_ICON | NIFFlags.NIF_TIP | NIFFlags.NIF_STATE,
                uCallbackMessage = this.notifyIconMessage,
                hIcon = this.icon == null ? IntPtr.Zero : this.icon.Handle,
                szTip = this.tooltip,
                dwState = (NISFlags)(this.visible ? 0 : 1),
                dwStateMask = NISFlags.NIS_HIDDEN
            };
            if (this.created)
            {
                _ = Shared.Native.Shell32.NativeMethods.Shell_NotifyIcon(NotifyIconMessage.NIM_MODIFY, data);
            }
            else
            {
                _ = Shared.Native.Shell32.NativeMethods.Shell_NotifyIcon(NotifyIconMessage.NIM_ADD, data);
                this.created = true;
            }
        }

        private void DestroyIcon()
        {
            Logger.Info($"created: {created}, hwnd: {hwnd.Handle}, id: {id}, msg: {notifyIconMessage}");
            var data = new NOTIFYICONDATA
            {
                hWnd = this.hwnd.Handle,
                uID = this.id
            };
            // Only hWnd and uID are needed to identify the icon to remove.
            _ = Shared.Native.Shell32.NativeMethods.Shell_NotifyIcon(NotifyIconMessage.NIM_DELETE, data);
            this.created = false;
        }
        #endregion
    }
}
