/*
 * Wraps one lazily created WPFNotifyIcon behind static members. Every setter, notification call
 * and menu helper goes through Instance. On first use, Instance builds the icon with the product
 * name as tooltip, the offline icon and Visible set, and forwards its four events to the static
 * events here. Every access to Instance also hooks the current main window's Closed event, so that
 * closing that window closes the notify icon's window. The menu helpers find a MenuItem by name in
 * the context menu and do nothing if the menu or item is absent.
 */
using System.Drawing;
using System.Windows;
using System.Windows.Controls;

using Shared;
using Shared.Native.Shell32;

namespace GalvaRia
{
    internal static class TrayIcon
    {
        /// <summary>
        /// Assigned only inside Instance and null until the first access to any member that uses
        /// it.
        /// </summary>
        private static WPFNotifyIcon notifyIcon;

        public static event RoutedEventHandler IconClicked;
        public static event RoutedEventHandler NotificationDisplayed;
        public static event RoutedEventHandler NotificationClicked;
        public static event RoutedEventHandler NotificationClosed;

        internal static Window Window => Instance.Window;

        internal static bool IsOutsideCaret => Instance.IsOutsideCaret;

        internal static System.Windows.Rect Rect => Instance.Rect;

        internal static bool Visible
        {
            set
            {
                Logger.Info($"value: {value}");
                Instance.Visible = value;
            }
        }

        internal static Icon Icon
        {
            set
            {
                Logger.Info($"value: {value}");
                Instance.Icon = value;
            }
        }

        internal static string Tooltip
        {
            set
            {
                Logger.Info($"value: {value}");
                Instance.Tooltip = value;
            }
        }

        internal static ContextMenu ContextMenu
        {
            set
            {
                Logger.Info($"value: {value}");
                Instance.ContextMenu = value;
            }
        }

        private static WPFNotifyIcon Instance
        {
            get
            {
                if (notifyIcon == null)
                {
                    notifyIcon = new WPFNotifyIcon
                    {
                        Tooltip = Properties.Resources.ProductName,
                        Icon = Properties.Resources.offlineicon,
                        Visible = true,
                    };
                    // The forwarders pass the notify icon's sender and args through unchanged. A
                    // static event with no subscribers is skipped by the null-conditional invoke.
                    notifyIcon.IconClicked += (s, e) => IconClicked?.Invoke(s, e);
                    notifyIcon.NotificationDisplayed += (s, e) => NotificationDisplayed?.Invoke(s, e);
                    notifyIcon.NotificationClicked += (s, e) => NotificationClicked?.Invoke(s, e);
                    notifyIcon.NotificationClosed += (s, e) => NotificationClosed?.Invoke(s, e);

                    // IsOutsideCaret reads Instance again, but notifyIcon is already assigned at
                    // this point, so no second icon is created.
                    Logger.Info($"Tray icon is visible: {IsOutsideCaret}");
                }

                // The main window can get instantiated over and over so we need to make sure get
                // notifications on close
                Window window = Application.Current?.MainWindow;
                if (window != null)
                {
                    // Instance runs on every access, so the handler is removed before it is added.
                    // This keeps one Close handler per window, while a newly created main window
                    // still gets its own.
                    window.Closed -= Close;
                    window.Closed += Close;
                }

                return notifyIcon;
            }
        }

        internal static void ShowNotification(string title, string text, NIIFFlags icon)
        {
            Logger.Info($"title: '{title}', text: '{text}', icon: {icon}");
            Instance.ShowNotification(title, text, icon);
        }

        internal static void ShowNotification(string title, string text, Icon icon)
        {
            Logger.Info($"title: '{title}', text: '{text}'");
            Instance.ShowNotification(title, text, icon);
        }

        internal static void ShowMenuItem(string id, bool show = true)
        {
            Logger.Info($"id: {id}, show: {show}");
            if (Instance.ContextMenu != null)
            {
                // FindLogicalNode matches by element Name, so id must be the name of the menu
                // item. A match that is not a MenuItem is ignored.
                if (LogicalTreeHelper.FindLogicalNode(Instance.ContextMenu, id) is MenuItem item)
                {
                    item.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// HideMenuItem(id) calls ShowMenuItem(id, false), which collapses the item.
        /// HideMenuItem(id, false) makes it visible again.
        /// </summary>
        internal static void HideMenuItem(string id, bool hide = true)
        {
            ShowMenuItem(id, !hide);
        }

        internal static void EnableMenuItem(string id, bool enabled = true)
        {
            Logger.Info($"id: {id}, enabled: {enabled}");
            if (Instance.ContextMenu != null)
            {
                if (LogicalTreeHelper.FindLogicalNode(Instance.ContextMenu, id) is MenuItem item)
                {
                    item.IsEnabled = enabled;
                }
            }
        }

        /// <summary>
        /// Mirrors HideMenuItem: DisableMenuItem(id) calls EnableMenuItem(id, false).
        /// </summary>
        internal static void DisableMenuItem(string id, bool disabled = true)
        {
            EnableMenuItem(id, !disabled);
        }

        internal static void SetMenuItemHeader(string id, string header)
        {
            Logger.Info($"id: {id}, header: '{header}'");
            if (Instance.ContextMenu != null)
            {
                if (LogicalTreeHelper.FindLogicalNode(Instance.ContextMenu, id) is MenuItem item)
                {
                    item.Header = header;
                }
            }
        }

        internal static void ShowContextMenu()
        {
            Logger.Enter();
            Instance.ShowContextMenu();
        }

        private static void Close(object sender, System.EventArgs e)
        {
            Logger.Enter();
            // This runs through Instance, so a notify icon that was never created is created here
            // before its window is closed.
            Instance.Window.Close();
        }
    }
}
