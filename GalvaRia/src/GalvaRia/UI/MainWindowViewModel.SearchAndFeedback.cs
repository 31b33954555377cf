/*
 * Handles the search result list, the tray icon, tab visibility timing and user feedback for the
 * main window view model, and adds a static helper that probes the WebView2 runtime. Acting on a
 * selected search result is routed by the item's state: hidden items go to the web app over IPC,
 * shared-link-only items open their link in the browser, and the rest are opened locally and
 * counted in a metric. A pending mock request id, when set, replaces exactly one local action with
 * a prompt response and is then cleared. The tray icon and tab timers are recomputed from current
 * view model state on each call. WebView2Checker builds Available and IsMinimumVersionMet on its
 * Version query.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GalvaRia.Model;
using GalvaRia.Properties;
using Shared;
using Shared.UI;

namespace GalvaRia.UI
{
    internal sealed partial class MainWindowViewModel : NotifyPropertyChangedBase, IDisposable
    {
        /// <summary>
        /// Static, so one value is shared across instances, and only this class can set it.
        /// </summary>
        public static bool AreAllWindowsClosing { get; private set; } = false;

        /// <summary>
        /// Removes all busy items from the search results. If a removed item or its container had
        /// focus or keyboard focus, that focus is moved to the item now at the same position, or
        /// to the last item if there is none.
        /// </summary>
        private void RemoveBusyItems()
        {
            // -1 means no removed item held that kind of focus. The recorded index is the item's
            // position at removal, after earlier busy items were already taken out.
            int focusedIndex = -1;
            int keyboardFocusedIndex = -1;
            ListView lv = MainWindow.searchResultListView.InternalListView;
            for (int index = 0; index < searchResultList.Count; index++)
            {
                SearchResultItem item = searchResultList[index];
                if (item.Busy)
                {
                    // Items without a generated container give null here and count as unfocused.
                    ListViewItem container = lv.ItemContainerGenerator.ContainerFromIndex(index) as ListViewItem;
                    if (container?.IsFocused ?? false)
                    {
                        focusedIndex = index;
                    }
                    if (container?.IsKeyboardFocused ?? false)
                    {
                        keyboardFocusedIndex = index;
                    }
                    // Stepping index back re-checks the slot the next item just shifted into;
                    // without it, two busy items in a row would leave the second one behind.
                    // Example: [A, B busy, C busy and focused, D] removes B at 1, then C at 1 with
                    // focusedIndex = 1, and D ends up at 1.
                    searchResultList.Remove(item);
                    index--;
                }
            }

            ItemContainerGenerator generator = lv.ItemContainerGenerator;

            // If several removed items had focus, the last one recorded wins. In the example
            // above, D at index 1 receives focus.
            if (focusedIndex >= 0)
            {
                int count = lv.Items.Count;
                // When the focused item was at the end, focus falls back to the last remaining
                // item; an empty list leaves focus where WPF puts it.
                if (focusedIndex < count)
                {
                    // Forces a layout pass so a container exists for the index after the removals;
                    // otherwise the lookup can return null and the Focus call is silently skipped.
                    lv.UpdateLayout();
                    (generator.ContainerFromIndex(focusedIndex) as ListViewItem)?.Focus();
                }
                else if (count > 0)
                {
                    lv.UpdateLayout();
                    (generator.ContainerFromIndex(count - 1) as ListViewItem)?.Focus();
                }
            }

            // Keyboard focus is restored separately from logical focus, using the same fallback to
            // the last item.
            if (keyboardFocusedIndex >= 0)
            {
                int count = lv.Items.Count;
                if (keyboardFocusedIndex < count)
                {
                    lv.UpdateLayout();
                    ListViewItem container = generator.ContainerFromIndex(keyboardFocusedIndex) as ListViewItem;
                    if(container != null)
                        Keyboard.Focus(container);
                }
                else if (count > 0)
                {
                    lv.UpdateLayout();
                    ListViewItem container = generator.ContainerFromIndex(count - 1) as ListViewItem;
                    if (container != null)
                        Keyboard.Focus(container);
                }
            }

            // Raises change notifications so bindings re-read the list, the empty state and the
            // searching flag.
            UpdateSearchState();
        }

        /// <summary>
        /// Does nothing but log when nothing is selected.
        /// </summary>
        private void PerformSearchItemDefaultAction(InputSource inputSourceMode)
        {
            if(SelectedSearchResultItem == null)
            {
                Logger.Warning("Cannot take action on a null search result selection, ignoring this call");
                return;
            }
            // Hidden is checked first, so a hidden item is never opened locally even if it is also
            // shared-link-only.
            if (SelectedSearchResultItem.IsHidden)
            {
                IPC.ShowInWebApp(SelectedSearchResultItem.ID, SelectedSearchResultItem.Name);
            }
            else if (SelectedSearchResultItem.IsAccessibleViaSharedLinkOnly)
            {
                ViewAccessibleViaSharedLinkOnlyItemOnWeb(inputSourceMode);
            }
            else
            {
                OpenItemAndSendOpenMetric(inputSourceMode);
            }
        }

        private void OpenItemAndSendOpenMetric(InputSource mode)
        {
            // Repeats the routing guard so a hidden or null selection is never handed to the local
            // open call.
            if (SelectedSearchResultItem == null || SelectedSearchResultItem.IsHidden)
            {
                Logger.Warning("Cannot locally open a " + ((SelectedSearchResultItem == null) ? "null" : "hidden") + " search result selection" +
                    ", ignoring this call");
                return;
            }

            // A pending mock consumes this action, so neither the open nor its metric happens.
            if (MockOutItemLocalActionIfRequested("OpenItem"))
            {
                return;
            }

            // The metric is sent only when the open succeeded and the input source maps to a name;
            // a null name skips it.
            if (IPC.OpenItem(SelectedSearchResultItem))
            {
                string name = GetStringFromInputSource(mode);
                if (!string.IsNullOrEmpty(name))
                {
                    IPC.SendCountMetric(NativeUIItemOpenedMetric, 1, IPC.CreateMetricInputSource(name, SelectionMetricType(), SelectedSearchResultIndex));
                }
            }
        }

        private void ViewAccessibleViaSharedLinkOnlyItemOnWeb(InputSource mode)
        {
            string inputSource = GetStringFromInputSource(mode);
            // Unlike the local open, this metric is sent before the mock check and whether or not
            // the link opens.
            IPC.SendCountMetric(NativeUIAccessibleViaSharedLinkOnlyItemViewedOnMilarenMetric, 1, IPC.CreateMetricInputSource(inputSource, null, -1));

            if (MockOutItemLocalActionIfRequested("ViewOnMilaren"))
            {
                return;
            }

            try
            {
                // Process.Start on a URL string hands it to the shell's default handler; any
                // failure is logged rather than thrown.
                Process.Start(SelectedSearchResultItem.SharedLinkForItemsAccessibleViaSharedLinkOnly);
            }
            catch (Exception e)
            {
                Logger.LogException(Logger.LogLevel.Error, e, "Failed to open item accessible via shared link only - url: " + SelectedSearchResultItem.SharedLinkForItemsAccessibleViaSharedLinkOnly +
                    ", inputSource: " + (inputSource ?? "unknown input"));
            }
        }

        /// <summary>
        /// Maps the input source to its metric name. Values not listed give null, which callers
        /// either skip or log as unknown input.
        /// </summary>
        private string GetStringFromInputSource(InputSource source)
        {
            switch (source)
            {
                case InputSource.ContextMenu:
                    return MetricInputSourceContextMenu;
                case InputSource.DoubleClick:
                    return MetricInputSourceDoubleClick;
                case InputSource.Keyboard:
                    return MetricInputSourceKeyboard;
                case InputSource.Sidebar:
                    return MetricInputSourceSidebar;
                default:
                    return null;
            }
        }
        
        /// <summary>
        /// Returns true when the action was answered as a mock and must not run.
        /// </summary>
        private bool MockOutItemLocalActionIfRequested(string actionTag)
        {
            if (!mockOutNextSearchItemLocalActionRequestId.HasValue)
            {
                return false;
            }

            int requestId = mockOutNextSearchItemLocalActionRequestId.Value;
            // Cleared before responding, so only the next action is mocked and later ones run
            // normally.
            mockOutNextSearchItemLocalActionRequestId = null;

            Logger.Info($"No-op-ing local search item action {actionTag} on previous request {requestId}");
            BelleLin.ItemIdentifier id = GalvaRia.Model.ItemIdentifier.Convert(SelectedSearchResultItem.ID);
            // The reply is the tag, the file system and item type as integers, and the id, joined
            // by commas; for example "OpenItem,1,2,42" if those were the values.
            IPC.ShowPromptResponse(requestId, $"{actionTag},{(int)id.FileSystem},{(int)id.ItemType},{id.Id}");
            return true;
        }

        private void UpdateTrayIcon()
        {
            // Only warns; the icon is still updated with whatever state is present.
            if (!initializationComplete || !postInitDelayedActionsCalled)
            {
                Logger.Warning($"UpdateTrayIcon called too early! {initializationComplete}/{postInitDelayedActionsCalled}");
            }
            Logger.Info(string.Format("engine features: {0}, login status: {1}, online status: {2}, application status: {3}, update available: {4}, problem item count: {5}",
                GalvaRia.Model.EngineFeatures.Features, LoginStatus, OnlineStatus, ApplicationStatus, UpdateStatus, ProblemItemCount));

            // These defaults stay in place when none of the conditions below match.
            System.Drawing.Icon icon = Resources.onlineicon;
            string tooltip = Resources.ProductName;
            // Conditions are checked in priority order and the first match wins. Logged in,
            // online, features ready, a critical update and busy all at once show the critical
            // icon, not the syncing one.
            if (LoginStatus != LoginStatus.LoggedIn)
            {
                icon = Resources.offlineicon;
                tooltip = StringUtils.SafeFormat(Resources.ToolTipLoggedOutFormat, Resources.ProductName);
            }
            else if (onlineStatus != OnlineStatus.Online)
            {
                icon = Resources.offlineicon;
                tooltip = StringUtils.SafeFormat(Resources.ToolTipOfflineFormat, Resources.ProductName);
            }
            else if (GalvaRia.Model.EngineFeatures.Features == null)
            {
                icon = Resources.offlineicon;
                tooltip = StringUtils.SafeFormat(Resources.ToolTipNotReadyFormat, Resources.ServiceName);
            }
            else if (UpdateStatus == Update.Critical)
            {
                icon = Resources.criticalicon;
                tooltip = StringUtils.SafeFormat(Resources.ToolTipCriticalUpdateAvailableFormat, Resources.ProductName);
            }
            else if (UpdateStatus == Update.Available)
            {
                icon = Resources.updateicon;
                tooltip = StringUtils.SafeFormat(Resources.ToolTipUpdateAvailableFormat, Resources.ProductName);
            }
            else if (ProblemItemCount.Menu > 0)
            {
                icon = Resources.onlineicon;
                tooltip = Resources.ProductName;
            }
            else if (ApplicationStatus == ApplicationStatus.Busy)
            {
                icon = Resources.syncingicon;
                tooltip = StringUtils.SafeFormat(Resources.ToolTipSyncingFormat, Resources.ProductName);
            }

            TrayIcon.Icon = icon;
            // If the tray icon rejects the formatted tooltip with ArgumentOutOfRangeException, the
            // bare product name is used so the update still completes.
            try
            {
                TrayIcon.Tooltip = tooltip;
            }
            catch (ArgumentOutOfRangeException)
            {
                TrayIcon.Tooltip = Resources.ProductName;
            }
        }

        private void UpdateSearchState()
        {
            Logger.Enter();
            OnPropertyChanged(nameof(EmptyStateImageSourceName));
            OnPropertyChanged(nameof(EmptyStateText));
            OnPropertyChanged(nameof(SearchResultList));
            OnPropertyChanged(nameof(SearchFolder));
            OnPropertyChanged(nameof(SearchFolderText));
            OnPropertyChanged(nameof(EmptyStateText));
            OnPropertyChanged(nameof(Searching));
        }

        private void UpdateTabTimers()
        {
            // Rebuilt on each call; maps each tab's stopwatch to the metric name reported for it.
            var stopwatchMetrics = new Dictionary<Stopwatch, string>
            {
                [searchStopwatch] = "native_ui_search_tab_visible_duration",
                [transfersStopwatch] = "native_ui_transfers_tab_visible_duration"
            };

            Stopwatch activeStopwatch = null;
            // While the window is hidden no stopwatch is active, so the loop below stops all of
            // them.
            if (Visibility != Visibility.Hidden)
            {
                switch (CurrentTab)
                {
                    case MainWindowTab.Search:
                        activeStopwatch = searchStopwatch;
                        break;
                    case MainWindowTab.Transfers:
                        activeStopwatch = transfersStopwatch;
                        break;
                }
            }

            if (activeStopwatch != null)
            {
                // Taking the active stopwatch out of the map keeps the loop from stopping the one
                // just started.
                stopwatchMetrics.Remove(activeStopwatch);
                activeStopwatch.Start();
            }

            foreach (KeyValuePair<Stopwatch, string> entry in stopwatchMetrics)
            {
                Stopwatch stopwatch = entry.Key;
                bool wasRunning = stopwatch.IsRunning;
                stopwatch.Stop();
                // Time is reported only when the window is hidden and the stopwatch was running; a
                // tab switch while visible just pauses it, keeping its elapsed time. Example:
                // search 3 s, transfers 2 s, search 4 s, then hide reports 7000 ms for search;
                // transfers was already paused, so its 2000 ms is neither reported nor reset.
                if (wasRunning && Visibility == Visibility.Hidden)
                {
                    IPC.SendMillisecondTimerMetric(entry.Value, stopwatch.ElapsedMilliseconds);
                    stopwatch.Reset();
                }
            }
        }

        private static readonly TimeSpan UpdateAvailableNotificationDelay = TimeSpan.FromSeconds(10);
        private static readonly TimeSpan ActiveTransfersPeriodTimeSpan = TimeSpan.FromSeconds(2);
        private static readonly TimeSpan StartupDialogSyncCleanupDelay = TimeSpan.FromSeconds(5);

        /// <summary>
        /// Readonly and static, so every instance shares it; once cancelled, every token from it
        /// stays cancelled.
        /// </summary>
        private static readonly CancellationTokenSource engineDiedCancellationTokenSource =
            new CancellationTokenSource();

        private static string showPreservedContentInExplorerPath = string.Empty;

        /// <summary>
        /// Tracks one unhide operation that waits on several folder-children requests. The sent
        /// count is fixed at construction and the completed count only grows, so the two can be
        /// compared to tell when all replies are in.
        /// </summary>
        private class UnhideOperationTracker
        {
            public Guid OperationId { get; } = Guid.NewGuid();
            public int FolderChildrenRequestsSent { get; private set; }
            public int FolderChildrenRequestsCompleted { get; private set; }
            public List<FolderTreeViewItem> FolderChildrenResults { get; } = new List<FolderTreeViewItem>();
            public SearchResultItem ItemToUnhide { get; }
            public Stopwatch Timer { get; }

            public UnhideOperationTracker(SearchResultItem itemToUnhide, int numOfRequests, Stopwatch timer)
            {
                ItemToUnhide = itemToUnhide;
                FolderChildrenRequestsSent = numOfRequests;
                Timer = timer;
            }

            public void IncrementRequestsCompleted()
            {
                FolderChildrenRequestsCompleted++;
            }
        }

        /// <summary>
        /// Prompt info that also carries the item id and prompt type it concerns.
        /// </summary>
        private class ReadonlyPromptInfo : PromptDlg.PromptInfo
        {
            internal string UniqueItemId { get; set; }
            internal PromptType PromptType { get; set; }
        }
        /// <summary>
        /// Critical outranks Available in the tray icon's priority order.
        /// </summary>
        public enum Update { None, Available, Critical }

        private GalvaRia.Model.Feedback GetFeedback(GalvaRia.Model.Feedback.Reason reason)
        {
            Logger.Info(string.Format("reason: {0}", reason));
            try
            {
                // The UI and feedback stay disabled while the modal feedback dialog is open.
                UIEnabled = false;
                FeedbackEnabled = false;
                // The send-logs option is offered only when logs may be sent and the reason is not
                // ExitWithBlockedProtocolError.
                var promptResult = FeedbackDlg.Show(reason, SendLogsEnabled && (reason != GalvaRia.Model.Feedback.Reason.ExitWithBlockedProtocolError));
                return new GalvaRia.Model.Feedback(FeedbackDlg.ShouldSendLogs(promptResult), FeedbackDlg.ShouldPreserveUnsyncedItems(promptResult), promptResult.Reset, FeedbackDlg.ShouldLogout(promptResult));
            }
            finally
            {
                // Runs even if the dialog throws; the UI stays disabled when the reason means the
                // app will quit afterwards.
                UIEnabled = !GalvaRia.Model.Feedback.Enums.WillQuitAfter(reason);
                FeedbackEnabled = true;
            }
        }
        /// <summary>
        /// Sends feedback for the given reason, asking the user for it when none is given.
        /// </summary>
        private void SendFeedback(GalvaRia.Model.Feedback.Reason reason, GalvaRia.Model.Feedback feedback = null)
        {
            Logger.Info(string.Format("reason: {0}", reason));
            // While a feedback progress dialog is already open, this request just brings it
            // forward and is dropped, along with any feedback that was passed in.
            if (SingletonDialog<FeedbackProgressDlg>.Active)
            {
                SingletonDialog<FeedbackProgressDlg>.Show();
                return;
            }
            if (feedback == null)
            {
                feedback = GetFeedback(reason);
            }
            IPC.SendFeedback(feedback);
        }
    }

    /// <summary>
    /// WebView2Checker to use for WebView2 availability and version.
    /// </summary>
    public static class WebView2Checker
    {
        /// <summary>
        /// Opened by ShowVersionTooLowPrompt when the user asks to learn more.
        /// </summary>
        private const string UpdateHelpUrl = "https://help.desktop-vendor.example/articles/webview2-update";

        /// <summary>
        /// True if WebView2 is available, else false.
        /// </summary>
        public static bool Available
        {
            // A missing WebView2 assembly fails when Version itself is loaded, before its own
            // catch blocks can run, so that failure is caught here. Any other exception still
            // propagates.
            get
            {
                // DLLs are loaded during runtime so they might be missing
                // causing exception.
                try
                {
                    // Version is empty if WebView2 is not available.
                    return !string.IsNullOrEmpty(Version);
                }
                catch (FileNotFoundException)
                {
                    // DLLs are not found.
                    Logger.Warning("WebView2 DLLs are not loaded properly, probably 32 bit OS is used.");
                }
                return false;
            }
        }

        /// <summary>
        /// WebView2 version if available else an empty string.
        /// </summary>
        public static string Version
        {
            get
            {
                try
                {
                    // Queried on every call and not cached, so each caller triggers its own lookup
                    // and log line.
                    string version = Microsoft.Web.WebView2.Core.CoreWebView2Environment.GetAvailableBrowserVersionString();
                    Logger.Info("WebView2 found, version: " + version);
                    return version;
                }
                catch (Microsoft.Web.WebView2.Core.WebView2RuntimeNotFoundException)
                {
                    Logger.Info("WebView2 not installed.");
                }
                catch (Exception e)
                {
                    Logger.Warning("Exception while checking WebView2 version: " + e);
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Check the minimum required version of WebView2
        /// </summary>
        /// <returns>True if minimum version is met, else false</returns>
        public static bool IsMinimumVersionMet(System.Version minimumWebView2Version)
        {
            try
            {
                string webView2Version = Version;
                if (string.IsNullOrEmpty(webView2Version))
                {
                    return false;
                }
                // Any string Version.Parse rejects throws and is caught below, giving false.
                // Example: installed 120.0.2210.91 against a minimum of 110.0 compares greater, so
                // the result is true.
                System.Version currentWebView2Version = System.Version.Parse(webView2Version);
                if (currentWebView2Version.CompareTo(minimumWebView2Version) < 0)
                {
                    return false;
                }
            }
            catch (Exception e)
            {
                Logger.Warning("Error checking WebView2 minimum version: " + e);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Shows a prompt that the installed WebView2 version is too low, with a button
        /// that opens a help page to learn more.
        /// </summary>
        public static void ShowVersionTooLowPrompt()
        {
            // The call waits for the prompt to close before the result is checked.
            PromptDlg.PromptResult result = PromptDlg.Show(Resources.WebView2UpdateDialogMessage, Resources.WebView2UpdateDialogTitle,
                null, null, false, null, false, Resources.LearnMoreButton, null, Resources.OKButton, false, false, null, false);
            // Only Button1 opens the help page; any other result just closes the prompt.
            if(result.ButtonClicked == PromptDlg.PromptResult.Button.Button1)
            {
                new OpenInSystemBrowser().OpenUrl(UpdateHelpUrl, BelleLin.OpenUrlActionType.OpenDefaultBrowser);
            }
        }
    }
}
