/*
 * Exposes one shared notification-area icon through static members, creating it on first use and
 * logging each change. Every member goes through the Instance getter. That getter builds the
 * WPFNotifyIcon with the product name as tooltip, the offline icon and visibility on. It relays
 * the icon's four events to the static events and ties the main window's Closing to closing the
 * icon's window. The menu helpers find context-menu items by name and change their visibility,
 * enabled state or header.
 */
namespace GalvaRia.Util
{
    using System.Windows;
    using System.Windows.Controls;
    using Shared.Native;
    using Utilities = Utilities;

    internal static class TrayIcon
    {
        /// <summary>
        /// Handlers attach here, not to the icon, so they need no instance; the sender passed on is
        /// the icon's own.
        /// </summary>
        public static event RoutedEventHandler IconClicked;
        public static event RoutedEventHandler NotificationDisplayed;
        public static event RoutedEventHandler NotificationClicked;
        public static event RoutedEventHandler NotificationClosed;

        /// <summary>
        /// Reading this creates the icon if it doesn't exist yet, which also makes it visible.
        /// </summary>
        internal static Window Window
        {
            get { return Instance.Window; }
        }

        internal static bool Visible
        {
            set
            {
                Utilities.Logging.Info("TrayIcon.Visible set", "value: {0}", value);
                Instance.Visible = value;
            }
        }

        internal static System.Drawing.Icon Icon
        {
            set
            {
                Utilities.Logging.Info("TrayIcon.Icon set", "value: {0}", value);
                Instance.Icon = value;
            }
        }

        internal static string Tooltip
        {
            set
            {
                Utilities.Logging.Info("TrayIcon.Tooltip set", "value: {0}", value);
                Instance.Tooltip = value;
            }
        }

        internal static ContextMenu ContextMenu
        {
            set
            {
                Utilities.Logging.Info("TrayIcon.ContextMenu set", "value: {0}", value);
                Instance.ContextMenu = value;
            }
        }

        private static WPFNotifyIcon notifyIcon;

        private static WPFNotifyIcon Instance
        {
            get
            {
                // The icon is created once; later reads return the same object.
                if (notifyIcon == null)
                {
                    notifyIcon = new WPFNotifyIcon()
                    {
                        Tooltip = GalvaRia.Properties.Resources.ProductName,
                        Icon = GalvaRia.Properties.Resources.offlineicon,
                        Visible = true
                    };

                    // Each relay checks for subscribers when the event is raised, so handlers
                    // added after creation still receive it.
                    notifyIcon.IconClicked += (s, e) => IconClicked?.Invoke(s, e);
                    notifyIcon.NotificationDisplayed += (s, e) => NotificationDisplayed?.Invoke(s, e);
                    notifyIcon.NotificationClicked += (s, e) => NotificationClicked?.Invoke(s, e);
                    notifyIcon.NotificationClosed += (s, e) => NotificationClosed?.Invoke(s, e);
                }

                // This runs on every access because the main window may still be null on an
                // earlier one. Removing before adding keeps exactly one Closing handler however
                // often Instance is read.
                var mainWindow = Application.Current?.MainWindow;
                if (mainWindow != null)
                {
                    mainWindow.Closing -= Close;
                    mainWindow.Closing += Close;
                }

                return notifyIcon;
            }
        }

        internal static void ShowNotification(string tipTitle, string tipText, Shell32.NIIFFlags tipIcon)
        {
            Utilities.Logging.Info("TrayIcon.ShowNotification", "title: \"{0}\", text: \"{1}\", icon: {2}", tipTitle, tipText, tipIcon);
            Instance.ShowNotification(tipTitle, tipText, tipIcon);
        }

        internal static void ShowMenuItem(string id, bool show = true)
        {
            Utilities.Logging.Info("TrayIcon.ShowMenuItem", "id: {0}, show: {1}", id, show);
            if (Instance.ContextMenu != null)
            {
                // The id is matched against element names in the menu's logical tree. A missing
                // menu, a missing name or a match that isn't a MenuItem changes nothing.
                if (LogicalTreeHelper.FindLogicalNode(Instance.ContextMenu, id) is MenuItem menuItem)
                {
                    // Collapsed rather than Hidden, so a hidden item takes no space in the menu.
                    menuItem.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Inverts its flag and defers to ShowMenuItem, so HideMenuItem(id, false) shows the item.
        /// </summary>
        internal static void HideMenuItem(string id, bool hide = true)
        {
            ShowMenuItem(id, !hide);
        }

        internal static void EnableMenuItem(string id, bool enabled = true)
        {
            Utilities.Logging.Info("TrayIcon.EnableMenuItem", "id: {0}, enabled: {1}", id, enabled);
            if (Instance.ContextMenu != null)
            {
                if (LogicalTreeHelper.FindLogicalNode(Instance.ContextMenu, id) is MenuItem menuItem)
                {
                    menuItem.IsEnabled = enabled;
                }
            }
        }

        /// <summary>
        /// Likewise, DisableMenuItem(id, false) enables the item through EnableMenuItem.
        /// </summary>
        internal static void DisableMenuItem(string id, bool disabled = true)
        {
            EnableMenuItem(id, !disabled);
        }

        internal static void SetMenuItemHeader(string id, string header)
        {
            Utilities.Logging.Info("TrayIcon.SetMenuItemHeader", "id: {0}, header: \"{1}\"", id, header);
            if (Instance.ContextMenu != null)
            {
                if (LogicalTreeHelper.FindLogicalNode(Instance.ContextMenu, id) is MenuItem menuItem)
                {
                    menuItem.Header = header;
                }
            }
        }

        internal static void ShowContextMenu()
        {
            Utilities.Logging.Info("TrayIcon.ShowContextMenu", string.Empty);
            Instance.ShowContextMenu();
        }

        /// <summary>
        /// Runs as the main window starts closing and closes the icon's own window along with it.
        /// </summary>
        private static void Close(object sender, System.ComponentModel.CancelEventArgs e)
        {
            Utilities.Logging.Info("TrayIcon.Close", string.Empty);
            Instance.Window.Close();
        }
    }
}
