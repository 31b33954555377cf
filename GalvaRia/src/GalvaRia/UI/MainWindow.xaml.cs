/*
 * A borderless, non-resizable popup that docks itself to a corner of the primary display's work
 * area next to the taskbar. It is shown from the tray icon, the hot key and other triggers, and it
 * is hidden on deactivation (by default) or on any close not made through Close(). The constructor
 * wires up the hot key, the tray icon, the upgrade notification and the layout and DPI handlers,
 * and it creates the view model last. ShowUI queues the display work, docks the window for the
 * stored DPI scale, brings it forward, picks a tab and records a metric. Size and activation
 * changes schedule a single re-dock through dockPending, while isDpiChanging holds docking back
 * during a rescale.
 */
using GalvaRia.Model;

using Shared;
using Shared.Native.Shell32;
using Shared.Native.User32;
using NativeMethods = Shared.Native.User32.NativeMethods;
using Shared.UI;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Net;
using System.Windows;
using System.Windows.Automation.Provider;
using System.Windows.Controls;
using System.Windows.Input;
using System.Text.RegularExpressions;

namespace GalvaRia.UI
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Shared.UI.PopupDialog
    {
        /// <summary>
        /// Input source passed to ProblemItemsCommand when the problem items dialog is opened from
        /// the transfers tab.
        /// </summary>
        private const string MetricInputSourceTransfers = "transfers";
        /// <summary>
        /// Size in device-independent units; DockWindowForDpi multiplies it by the DPI scale to get
        /// pixels, so at a scale of 1.5 the window becomes 1080 by 810.
        /// </summary>
        public const double DesignWidth = 720.0;
        public const double DesignHeight = 540.0;

        /// <summary>
        /// Forwards the visible range of the search results, raised with min and max unchanged by
        /// OnSearchVisibleRangeChanged.
        /// </summary>
        internal delegate void SearchVisibleRangeChangedEvent(int min, int max);
        internal event SearchVisibleRangeChangedEvent? SearchVisibleRangeChanged;

        /// <summary>
        /// Set only by Close(); OnClosing cancels every close while this is false and turns it into
        /// a hide.
        /// </summary>
        bool closed = false;
        /// <summary>
        /// True from an actual scale change in OnDpiChanged until its posted re-dock runs;
        /// meanwhile SizeChanged and Activated schedule no dock, and Deactivated reactivates
        /// instead of hiding.
        /// </summary>
        bool isDpiChanging = false;
        /// <summary>
        /// Coalesces dock requests so that a burst of SizeChanged and Activated events queues only
        /// one DockWindow call.
        /// </summary>
        bool dockPending = false;

        /// <summary>
        /// Last known DPI scale, where 1.0 is 96 DPI; it starts from the window's DPI in the
        /// constructor and is replaced in OnDpiChanged only when the scale really changes.
        /// </summary>
        double currentScaleX = 1.0;
        double currentScaleY = 1.0;

        /// <summary>
        /// HotKey, CfStatusUISearch and FromSearchFolderShellMenu select the search tab in ShowUI,
        /// and CfStatusUITransfers selects transfers; the rest keep the current tab. Each value
        /// also has a metric name in ShowReasonToString.
        /// </summary>
        internal enum ShowReason { Icon, HotKey, Notification, ContextMenu, CfStatusUISearch, CfStatusUITransfers, FromSearchFolderShellMenu, Reserved };

        public MainWindow() :
            base(true, true, true)
        {
            // A machine-wide registry flag that defaults to false; when set, construction fails
            // before anything is wired up.
            if (RegistryUtils.GetLocalMachineBool("CrashUI", false))
            {
                throw new Exception("UI deliberately crashed");
            }

            // This setting is process-wide, so it applies to every ServicePointManager-based
            // connection the process makes, not just this window's.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
            Shared.Logger.Info("Initializing main window");

            // Registered before InitializeComponent, so binding warnings raised while the XAML
            // loads are already logged.
            BindingErrorListener.Listen((s) => Shared.Logger.Warning(s));
            this.InitializeComponent();

            // Heed this recommendation from https://docs.microsoft.com/en-us/dotnet/api/system.windows.window.dpichanged
            //   "This DPI-aware window should handle the event to adjust its width and height at the time DPI is changed,
            //    possibly by setting the LayoutTransform to a new ScaleTransform and calling UpdateLayout."
            System.Windows.DpiScale initialScale = System.Windows.Media.VisualTreeHelper.GetDpi(this);
            // Storing the starting scale lets the first dock use the right pixel size and lets
            // OnDpiChanged tell a real change from a move between monitors with equal DPI.
            this.currentScaleX = initialScale.DpiScaleX;
            this.currentScaleY = initialScale.DpiScaleY;

            // With no chrome, manual placement and a far-negative position, the window stays
            // outside the visible desktop until DockWindowForDpi places it.
            this.WindowStyle = WindowStyle.None;
            this.WindowStartupLocation = WindowStartupLocation.Manual;
            this.ResizeMode = ResizeMode.NoResize;
            this.Left = this.Top = -10000;

            // Pasted text goes through OnSearchTextBoxPaste, which collapses whitespace before it
            // reaches the box.
            DataObject.AddPastingHandler(searchTextBox, OnSearchTextBoxPaste);

            Shared.Logger.Info("Initializing global hot keys");
            GlobalHotKey.SetUpGlobalHotKey();

            Shared.Logger.Info("Initializing tray icon");
            // The tray icon and the gear button share one menu instance, so the DataContext
            // assigned to it at the end of the constructor serves both.
            TrayIcon.ContextMenu = settingsButton.ContextMenu;
            TrayIcon.IconClicked += OnTrayIconClicked;
            TrayIcon.NotificationClicked += OnNotificationClicked;

            // Runs after the tray icon is set up, because the toast is shown through TrayIcon.
            DisplayUpgradeToast();

            // https://stackoverflow.com/questions/43037278/c-sharp-dpichangedevent-is-handled-inconsistently
            // https://docs.microsoft.com/en-us/dotnet/api/system.windows.window.dpichanged?view=windowsdesktop-6.0#remarks
            DpiChanged += OnDpiChanged;

            // A size change re-docks the window so it stays anchored to its corner; during a
            // rescale the action posted by OnDpiChanged docks instead.
            SizeChanged += (s, e) =>
            {
                Shared.Logger.Info("SizeChanged");
                if (!isDpiChanging)
                    ScheduleDockWindow();
            };

            Activated += (s, e) =>
            {
                Shared.Logger.Info("Activated");
                if (!isDpiChanging)
                    ScheduleDockWindow();
            };

            // During a rescale the window is not hidden on deactivation; a posted action
            // reactivates it if it is still visible. Otherwise the DeactivateHides registry value,
            // which defaults to true, decides whether it hides.
            Deactivated += (s, e) =>
            {
                Shared.Logger.Info("Deactivated");
                if (isDpiChanging)
                {
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        if (IsVisible && !this.IsActive)
                            this.Activate();
                    }));
                }
                else if (RegistryUtils.GetLocalMachineBool("DeactivateHides", true))
                {
                    HideUI();
                }
            };

            // The Discoverability class tracks if the user ever saw the hotkey selected
            // window (even if they just happen to have it focused) - if they did, it means they know
            // about the hotkey and it suppresses error messages about ALT+SPACE not working
            Activated += (o, e) =>
            {
                Discoverability.Seen = true;
            };
            Loaded += (s, e) =>
            {
                Shared.Logger.Info("Loaded");
            };
            Closed += (s, e) => Shared.Logger.Info("Closed");

            // The view model reads this window through Application.Current.MainWindow and
            // subscribes to its events, so it is created last.
            DataContext = new MainWindowViewModel();
            // The gear and the tray icon open this menu by IsOpen, with no placement target to
            // inherit the view model from, so it is handed over here.
            settingsButton.ContextMenu.DataContext = DataContext;
        }

        /// <summary>
        /// Everything runs later through SafeUIDispatcher.BeginInvoke, so ShowUI returns before the
        /// window appears. When the window is disabled, the tray menu opens instead, except for
        /// notification clicks.
        /// </summary>
        internal void ShowUI(ShowReason reason)
        {
            Shared.Logger.Info($"reason: {reason}");

            SafeUIDispatcher.BeginInvoke(new Action(() =>
            {
                if (IsEnabled)
                {
                    Shared.Logger.Info("Showing search");

                    var handle = new System.Windows.Interop.WindowInteropHelper(this).Handle;
                    if (handle != IntPtr.Zero)
                    {
                        // Moves the window to the screen origin while keeping its size, z-order
                        // and activation state; this is skipped while no native handle exists yet.
                        NativeMethods.SetWindowPos(handle, IntPtr.Zero, 0, 0, 0, 0, NativeMethods.SWP.NOZORDER | NativeMethods.SWP.NOSIZE | NativeMethods.SWP.NOACTIVATE);
                    }

                    // Sets the final pixel size and corner position from the stored scale.
                    DockWindowForDpi(this.currentScaleX, this.currentScaleY);

                    ForceForeground(true);

                    // Checking a tab button raises its Checked handler, which updates CurrentTab
                    // in the view model.
                    if (reason == ShowReason.HotKey || reason == ShowReason.CfStatusUISearch || reason == ShowReason.FromSearchFolderShellMenu)
                    {
                        searchButton.IsChecked = true;
                    }
                    else if (reason == ShowReason.CfStatusUITransfers)
                    {
                        Shared.Logger.Info("Showing transfers");
                        transfersButton.IsChecked = true;
                    }
                    
                    searchTextBox.Focus();

                    // The metric's source is the lowercase name from ShowReasonToString, for
                    // example "hotkey".
                    GalvaRia.Model.IPC.SendCountMetric("native_ui_displayed", 1,
                        GalvaRia.Model.IPC.CreateMetricInputSource(ShowReasonToString(reason)));
                }
                else if (reason != ShowReason.Notification)
                {   // Let the menu handle clicks, don't open it immediately again
                    // (it flashes a menu before the cloak engine is initialized)
                    Shared.Logger.Info("Showing tray menu");
                    TrayIcon.ShowContextMenu();
                }

                // Runs in both branches, after either the window or the tray menu is shown.
                Discoverability.Close();
            }));
        }

        /// <summary>
        /// Marks the close as intended so that OnClosing lets it through; every other close request
        /// only hides the window.
        /// </summary>
        internal void Close()
        {
            Shared.Logger.Enter();
            this.closed = true;
            base.Close();
        }

        internal void HideUI()
        {
            Shared.Logger.Enter();
            // Queued rather than called directly, in the same way as the work in ShowUI.
            SafeUIDispatcher.BeginInvoke(new Action(this.Hide));
        }

        /// <summary>
        /// Gives each enum value a fixed metric name; a value outside the enum, such as a cast
        /// integer, is logged and throws InvalidEnumArgumentException.
        /// </summary>
        private static string ShowReasonToString(ShowReason reason)
        {
            switch (reason)
            {
                case ShowReason.Icon:
                    return "icon";
                case ShowReason.HotKey:
                    return "hotkey";
                case ShowReason.Notification:
                    return "notification";
                case ShowReason.ContextMenu:
                    return "contextmenu";
                case ShowReason.CfStatusUISearch:
                    return "cfstatusuisearch";
                case ShowReason.CfStatusUITransfers:
                    return "cfstatusuitransfers";
                case ShowReason.FromSearchFolderShellMenu:
                    return "fromsearchfoldershellmenu";
                case ShowReason.Reserved:
                    return "reserved";
                default:
                    Shared.Logger.Error($"Bad show ui reason - reason: {reason}");
                    throw new InvalidEnumArgumentException();
            }
        }

        private void OnTrayIconClicked(object sender, RoutedEventArgs e)
        {
            Shared.Logger.Enter();

            ShowUI(ShowReason.Icon);
        }

        private void OnNotificationClicked(object sender, RoutedEventArgs e)
        {
            Shared.Logger.Enter();

            ShowUI(ShowReason.Notification);
        }

        /// <summary>
        /// e.Handled is never set, so arrow keys still reach the text box. With three items, Down
        /// goes from index 2 nowhere, and from -1 (no selection) to 0; Up from 0 or -1 does
        /// nothing.
        /// </summary>
        private void SearchTextBox_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (sender is TextBox tbSender && tbSender == searchTextBox)
            {
                if (e.Key == System.Windows.Input.Key.Down)
                {
                    // Arrow keys move the result selection while focus stays in the search box.
                    // The index is kept within 0 to Count - 1. Other keys pass through to the text
                    // milaren.
                    if (searchResultListView.InternalListView.SelectedIndex < searchResultListView.InternalListView.Items.Count - 1)
                    {
                        searchResultListView.InternalListView.SelectedIndex++;
                        searchResultListView.InternalListView.ScrollIntoView(searchResultListView.SelectedItem);
                    }
                }
                else if (e.Key == System.Windows.Input.Key.Up)
                {
                    if (searchResultListView.InternalListView.SelectedIndex > 0)
                    {
                        searchResultListView.InternalListView.SelectedIndex--;
                        searchResultListView.InternalListView.ScrollIntoView(searchResultListView.SelectedItem);
                    }
                }
            }
        }

        /// <summary>
        /// The menu opens through IsOpen; the gear metric is counted only while the window is
        /// visible.
        /// </summary>
        private void OnSettingsCommand(object sender, RoutedEventArgs e)
        {
            Shared.Logger.Enter();
            this.settingsButton.ContextMenu.IsOpen = true;
            if (IsVisible)
                GalvaRia.Model.IPC.SendCountMetric("native_ui_gear_clicked");
        }

        /// <summary>
        /// Compares Major.Minor.Build against the version stored for the current user and shows a
        /// toast only when one was stored and the current version is greater. For example, stored
        /// 2.3.10 and current 2.4.0 shows it; the first run stores a version without a toast. The
        /// current version is then always written, so the same version never toasts twice, and a
        /// downgrade lowers the stored value. Failures are logged, not thrown, so construction
        /// continues.
        /// </summary>
        private void DisplayUpgradeToast()
        {
            Shared.Logger.Enter();
            const string LastVersionNotified = "LastVersionNotified";

            try
            {
                // The revision is dropped, so builds that differ only in revision count as the
                // same version.
                var currentVersion = new Version(
                    Shared.VersionInfo.Version.Major,
                    Shared.VersionInfo.Version.Minor,
                    Shared.VersionInfo.Version.Build);

                Shared.Logger.Info($"Current version found - version: {currentVersion}");
                Shared.Logger.Info($"Fetching last version displayed - name: {LastVersionNotified}");
                var lastNotifiedVersion = RegistryUtils.GetCurrentUserVersion(LastVersionNotified, null);
                Shared.Logger.Info($"Last version displayed found - version: {lastNotifiedVersion}");

                if (lastNotifiedVersion != null && currentVersion > lastNotifiedVersion)
                {
                    Shared.Logger.Info("Displaying upgrade toast");
                    TrayIcon.ShowNotification(
                        StringUtils.SafeFormat(GalvaRia.Properties.Resources.NewVersionNotificationTitle,
                            GalvaRia.Properties.Resources.ProductName),
                        StringUtils.SafeFormat(GalvaRia.Properties.Resources.NewVersionNotificationMessage,
                            GalvaRia.Properties.Resources.ProductName, currentVersion),
                        NIIFFlags.NIIF_INFO);
                }

                Shared.Logger.Info($"Updating last version displayed - version: {currentVersion}");
                RegistryUtils.SetCurrentUserVersion(LastVersionNotified, currentVersion);
            }
            catch (Exception e)
            {
                Shared.Logger.LogException(Shared.Logger.LogLevel.Error, e, "Failed to display upgrade toast");
            }
        }

        /// <summary>
        /// Only Unicode text (auto-converted formats included) is rewritten; any other paste passes
        /// through unchanged. Each run of whitespace, line breaks and tabs included, becomes one
        /// space and the ends are trimmed: "  foo\r\n\tbar " becomes "foo bar".
        /// </summary>
        private void OnSearchTextBoxPaste(object sender, DataObjectPastingEventArgs e)
        {
            Shared.Logger.Enter();

            if (e.DataObject.GetDataPresent(System.Windows.DataFormats.UnicodeText, true))
            {
                string text = e.DataObject.GetData(System.Windows.DataFormats.UnicodeText) as string;

                Shared.Logger.Info("old: " + text);
                text = Regex.Replace(text, @"\s+", " ");
                text = text.Trim();
                Shared.Logger.Info("new: " + text);

                DataObject dataObject = new DataObject();
                dataObject.SetData(System.Windows.DataFormats.Text, text);
                // Replacing the data object makes the text box paste the single-line text instead
                // of the clipboard contents.
                e.DataObject = dataObject;
            }
        }
        
        /// <summary>
        /// A double click runs the same default action as the view model's command, tagged with
        /// DoubleClick as its input source.
        /// </summary>
        private void OnMouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            Shared.Logger.Enter();

            ((ICommand)(DataContext as MainWindowViewModel).DefaultItemActionCommand).Execute(InputSource.DoubleClick);
        }

        /// <summary>
        /// The tab metric is counted only while the window is visible, so tab changes made while it
        /// is hidden are not counted.
        /// </summary>
        private void OnSearchButtonChecked(object sender, RoutedEventArgs e)
        {
            if (DataContext is MainWindowViewModel viewModel)
                viewModel.CurrentTab = MainWindowTab.Search;
            if (IsVisible)
                GalvaRia.Model.IPC.SendCountMetric("native_ui_search_tab_selected");
        }

        private void OnTransfersButtonChecked(object sender, RoutedEventArgs e)
        {
            if (DataContext is MainWindowViewModel viewModel)
                viewModel.CurrentTab = MainWindowTab.Transfers;
            if (IsVisible)
                GalvaRia.Model.IPC.SendCountMetric("native_ui_transfers_tab_selected");
        }

        /// <summary>
        /// Referenced only from MainWindow.xaml; it relays the range to SearchVisibleRangeChanged
        /// subscribers.
        /// </summary>
        [SuppressMessage("CodeQuality", "IDE0051:Remove unused private members",
            Justification = "Used in the MainWindow.xaml")]
        private void OnSearchVisibleRangeChanged(int min, int max)
        {
            SearchVisibleRangeChanged?.Invoke(min, max);
        }

        /// <summary>
        /// HideUI runs whether or not the close goes ahead; only a close started by Close() is
        /// allowed through.
        /// </summary>
        private void OnClosing(object sender, CancelEventArgs e)
        {
            Shared.Logger.Info($"closed: {closed}");
            e.Cancel = !closed;
            HideUI();
        }

        /// <summary>
        /// Events bubbled from child elements are ignored. The design size is restored before the
        /// comparison, and docking is posted, not done inline, so it runs after the rescale; for
        /// example, going from 1.0 to 1.5 docks the window at 1080 by 810 pixels.
        /// </summary>
        private void OnDpiChanged(object sender, DpiChangedEventArgs e)
        {
            if (e.OriginalSource != this) return;

            this.MinWidth = DesignWidth;
            this.MinHeight = DesignHeight;
            this.Width = DesignWidth;
            this.Height = DesignHeight;

            double newScaleX = e.NewDpi.DpiScaleX;
            double newScaleY = e.NewDpi.DpiScaleY;

            // Skip DPI handling if scale didn't actually change (e.g., moving between monitors with same DPI)
            if (newScaleX == this.currentScaleX && newScaleY == this.currentScaleY)
            {
                return;
            }

            isDpiChanging = true;
            this.currentScaleX = newScaleX;
            this.currentScaleY = newScaleY;

            // Imperative size/position to match DPI work area
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (IsVisible)
                {
                    DockWindowForDpi(this.currentScaleX, this.currentScaleY);
                }

                isDpiChanging = false;
            }));

            return;
        }

        /// <summary>
        /// Anchors the window to the corner next to the taskbar: bottom-left for a left taskbar,
        /// top-right for a top one, and bottom-right otherwise. An auto-hidden taskbar adds its
        /// thickness as an offset. With a bottom taskbar, a work area ending at 1920 by 1040 and a
        /// scale of 1.0, x = 1920 - 720 = 1200 and y = 1040 - 540 = 500.
        /// </summary>
        private void DockWindowForDpi(double scaleX, double scaleY)
        {
            int width = (int)Math.Round(DesignWidth * scaleX);
            int height = (int)Math.Round(DesignHeight * scaleY);

            var displayWorkArea = (DisplayHelper.GetPrimaryDisplayWorkArea());

            var taskbarPosition = Shared.UI.TaskbarHelper.GetTaskbarPosition(out var thickness);
            bool isAutoHide = Shared.UI.TaskbarHelper.IsTaskbarSetToAutoHide();

            int x, y;

            switch (taskbarPosition)
            {
                case AppBarEdge.ABE_LEFT:
                    x = (int)displayWorkArea.Left + (isAutoHide ? (int)thickness.Width : 0);
                    y = (int)displayWorkArea.Bottom - height;
                    break;

                case AppBarEdge.ABE_TOP:
                    x = (int)displayWorkArea.Right - width;
                    y = (int)displayWorkArea.Top + (isAutoHide ? (int)thickness.Height : 0);
                    break;

                case AppBarEdge.ABE_RIGHT:
                    x = (int)displayWorkArea.Right - width - (isAutoHide ? (int)thickness.Width : 0);
                    y = (int)displayWorkArea.Bottom - height;
                    break;

                case AppBarEdge.ABE_BOTTOM:
                default:
                    x = (int)displayWorkArea.Right - width;
                    y = (int)displayWorkArea.Bottom - height - (isAutoHide ? (int)thickness.Height : 0);
                    break;
            }

            IntPtr mainWindowHandle = new System.Windows.Interop.WindowInteropHelper(this).Handle;

            // Without NOSIZE this call sets both the position and the pixel size; before a handle
            // exists the call is skipped and nothing moves.
            if (mainWindowHandle != IntPtr.Zero)
                NativeMethods.SetWindowPos(mainWindowHandle, IntPtr.Zero, x, y, width, height, NativeMethods.SWP.NOZORDER | NativeMethods.SWP.NOACTIVATE);
        }

        /// <summary>
        /// The flag is cleared before docking so later events can schedule again, and isDpiChanging
        /// is checked once more at run time because a rescale may have started after the request
        /// was queued.
        /// </summary>
        private void ScheduleDockWindow()
        {
            if (dockPending)
                return;

            dockPending = true;

            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                dockPending = false;
                if (!isDpiChanging)
                    DockWindow();
            }));
        }

        private void DockWindow()
        {
            Shared.Logger.Enter();

            DockWindowForDpi(currentScaleX, currentScaleY);

            Shared.Logger.Debug($"Done docking - Left: {this.Left}, Top: {this.Top}\n");
        }

        /// <summary>
        /// Opens the problem items dialog through the view model, tagged with the transfers input
        /// source.
        /// </summary>
        private void OpenProblemItemsDialogFromTransfers(object sender, EventArgs e)
        {
            Shared.Logger.Enter();

            ((ICommand)(this.DataContext as MainWindowViewModel).ProblemItemsCommand).Execute(MetricInputSourceTransfers);
        }

        /// <summary>
        /// Routes WPF data binding trace output at Warning level and above to the given action;
        /// Write fragments are dropped and only whole WriteLine messages are forwarded. Each Listen
        /// call adds another listener.
        /// </summary>
        private class BindingErrorListener : TraceListener
        {
            private Action<string> logAction;

            public override void Write(string message)
            {
            }

            public override void WriteLine(string message)
            {
                logAction(message);
            }

            internal static void Listen(Action<string> logAction)
            {
                PresentationTraceSources.DataBindingSource.Listeners.Add(new BindingErrorListener { logAction = logAction });
                PresentationTraceSources.DataBindingSource.Switch.Level = SourceLevels.Warning;
            }
        }
    }
}
