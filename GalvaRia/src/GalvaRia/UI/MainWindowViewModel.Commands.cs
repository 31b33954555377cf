/*
 * Handles the main window's commands. Each menu, banner, sidebar or context-menu action records a
 * usage metric through IPC, then opens a dialog or web page, or asks IPC to act on the selected
 * search result. Quit, update and logout all go through DisplayQuitDialog, which either quits at
 * once or fetches open files and shows the single quit dialog, deciding on close whether to quit,
 * ask again or tell the installer. Search resets the result list, HandleSearchResults receives
 * each page, and AddSearchResults appends it with a trailing busy placeholder that
 * OnSearchVisibleRangeChanged uses to request more. Unhiding records trackers in unhideOperations
 * and milarenIdToOperationId so later folder-children responses can be matched to them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Documents;
using Microsoft.Win32;
using System.Windows.Interop;
using System.Windows.Controls;
using GalvaRia.Model;
using GalvaRia.UI.AxCenter;
using Shared;
using Shared.UI;
using Timer = System.Timers.Timer;

namespace GalvaRia.UI {
    internal sealed partial class MainWindowViewModel : NotifyPropertyChangedBase, IDisposable
    {
        #region Commands

        private void OnHideUnhidePreferencesCommand()
        {
            Logger.Enter();
            SendMenuItemSelectedMetric("hide_unhide");
            // fq_rm records where preferences were opened from: the gear constant while the main
            // window is visible, the icon constant otherwise.
            Dictionary<string, string> customFieldDataStrings =
                new Dictionary<string, string> {
                    { "fq_rm", MainWindow.IsVisible ? MetricInputSourceGear : MetricInputSourceIcon },
                    { "user_response", "Opened from UI" }
                };
            IPC.SendCountMetric("HIDE_UNHIDE_PREFERENCES_OPENED", 1, customFieldDataStrings);
            hideUnhide.Show();
        }

        private void OnOpenRootFolderCommand(object parameter)
        {
            InputSource inputSource = InputSourceHelper.Convert(parameter);
            Logger.Info($"parameter: {inputSource}");
            // Sidebar clicks are counted under the sidebar button metric; every other input source
            // is reported as a menu selection.
            if (inputSource == InputSource.Sidebar)
            {
                IPC.SendCountMetric(NativeUISidebarButtonClickedMetric, 1, CreateSidebarMetricInputSource("open_root"));
            }
            else
            {
                SendMenuItemSelectedMetric("open_root");
            }
            PathUtils.OpenSylaRioRoot();
        }

        private void OnOpenWebPageCommand()
        {
            Logger.Enter();
            SendMenuItemSelectedMetric("open_web");
            IPC.OpenWebApp();
        }

        private void OnHelpCenterCommand()
        {
            Logger.Enter();
            // Any exception from launching the browser is caught and logged, so a failure to open
            // the page never escapes into the UI command handler.
            try
            {
                SendMenuItemSelectedMetric("help_center");
                Process.Start("https://support.example/hc/articles/360043697494");
            }
            catch (Exception exception)
            {
                Logger.LogException(Logger.LogLevel.Error, exception, "Failed to open help page - url: https://support.example/hc/articles/360043697494");
            }
        }

        private void OnSendFeedbackCommand()
        {
            Logger.Enter();
            SendMenuItemSelectedMetric("send_logs");
            SendFeedback(Feedback.Reason.UserFeedback);
        }

        private void OnAboutCommand()
        {
            Logger.Enter();
            SendMenuItemSelectedMetric("about");
            SingletonDialog<AboutDlg>.Show();
        }

        private void OnQuitCommand()
        {
            Logger.Enter();
            SendMenuItemSelectedMetric("quit");
            DisplayQuitDialog(QuitReason.Quit);
        }

        private void OnUpdateCommand(object parameter)
        {
            InputSource inputSource = InputSourceHelper.Convert(parameter);
            Logger.Info($"parameter: {inputSource}");
            // Only ContextMenu and Banner send update metrics, and ContextMenu sends two; any
            // other source sends none but still reaches the quit dialog with the Update reason.
            switch (inputSource)
            {
                case InputSource.ContextMenu:
                    SendMenuItemSelectedMetric("update");
                    IPC.SendCountMetric(NativeUIUpdateMetric, 1, CreateMenuMetricInputSource());
                    break;
                case InputSource.Banner:
                    IPC.SendCountMetric(NativeUIUpdateMetric, 1, IPC.CreateMetricInputSource(MetricInputSourceButton));
                    break;
            }
            DisplayQuitDialog(QuitReason.Update);
        }

        private void OnDismissUpdateCommand()
        {
            Logger.Enter();
            IPC.SendCountMetric(NativeUIUpdateMetric, 1,
                IPC.CreateMetricInputSource(MetricInputSourceButton, "dismiss_update"));
            // Dismissing only sets the flag; no dialog or quit follows.
            UpdateDismissed = true;
        }

        private void OnLogoutCommand()
        {
            Logger.Enter();
            SendMenuItemSelectedMetric("logout");
            // With transfers in progress or problem items, the dialog starts in PreserveAndLogout
            // so the user is asked whether to keep unsynced content.
            if (TransfersInProgressOrProblemItems())
            {
                DisplayQuitDialog(QuitReason.PreserveAndLogout);
                return;
            }
            DisplayQuitDialog(QuitReason.Logout);
        }

        private void OnSearchVisibleRangeChanged(int min, int max)
        {
            // min and max are inclusive indexes that must lie inside searchResultList, or the
            // indexer throws. Busy placeholders, folders and shared-link-only items get no
            // thumbnail request.
            for (int i = min; i <= max; ++i)
            {
                SearchResultItem result = searchResultList[i];
                if (result.Busy == false && result.ID.IType == ItemIdentifier.ItemType.File && !result.IsAccessibleViaSharedLinkOnly)
                {
                    ThumbnailCache.GetImageSource(
                        new ThumbnailCache.ThumbnailRequest
                        {
                            ID = result.ID,
                            Extension = result.Name.SafeGetExtension(),
                            DateTime = result.ModifiedDate,
                            Size = ThumbnailCache.ThumbnailSize.ItemListView
                        },
                        img => result.AlternateImage = img
                    );
                }
            }
            // The busy placeholder is the last item. For example, with 20 results plus the
            // placeholder at index 20, a visible range of 15..20 reaches it and triggers the next
            // page. With an empty list lastIndex is -1, so no non-negative min passes.
            int lastIndex = searchResultList.Count - 1;
            if (min <= lastIndex && lastIndex <= max)
            {
                SearchResultItem lastItem = searchResultList[lastIndex];
                if (lastItem.Busy && !lastItem.BusyProcessed)
                {
                    // BusyProcessed is set before calling More so that repeated scroll events ask
                    // for the next page only once per placeholder.
                    lastItem.BusyProcessed = true;
                    // A false from More means no further page will come, so the placeholder is
                    // removed at once instead of spinning.
                    if (!search.More())
                    {
                        RemoveBusyItems();
                    }
                }
            }
        }
        #endregion Commands

        /// <summary>
        /// The checks run in a fixed order: silent mode, then not logged in or no engine features,
        /// then Cloud Files install or uninstall. Each of these quits without a dialog. Only when
        /// none applies is the asynchronous quit dialog shown.
        /// </summary>
        private void DisplayQuitDialog(QuitReason reason)
        {
            Logger.Info($"reason: {reason}");

            // Simply quit if silent mode is enabled.
            if (AutoUpdate.Silent)
            {
                Logger.Info("Silent mode enabled");
                QuitDrive(reason);
                return;
            }

            if (LoginStatus != LoginStatus.LoggedIn || EngineFeatures.Features == null)
            {
                // Simply quit if we're not logged in.
                Logger.Info("Not logged in");
                QuitDrive(reason);
                return;
            }
            // If CF is enabled don't confirm quit w/ updater or installer
            if (EngineFeatures.Features?.CFEnabled == true &&
                (reason == QuitReason.Install || reason == QuitReason.Uninstall))
            {
                Logger.Info("No quit dialog for install/uninstall on Cloud Files");
                QuitDrive(reason);
                return;
            }

            // The dialog is built inside the open-files callback, so it appears only once IPC has
            // answered or timed out.
            IPC.OpenFiles(
                (requestId, openFiles) =>
                {
                    Logger.Info($"request id: {requestId}");
                    // For a plain quit under Cloud Files the open-file list is discarded, so the
                    // dialog lists no open files.
                    if (EngineFeatures.Features?.CFEnabled == true && reason == QuitReason.Quit)
                    {
                        openFiles = new List<OpenFile>();
                    }
                    else if (openFiles == null)
                    {
                        // A null list is taken to mean a timed-out request, and the dialog
                        // proceeds with no open files rather than failing.
                        Logger.Warning($"Request for open files timed out");
                        openFiles = new List<OpenFile>();
                    }
                    QuitDlgViewModel.QuitActionType action = ConvertQuitReasonToQuitDlgAction(reason);
                    // An Update action with no known update is downgraded to Quit, so the dialog
                    // does not offer an update it cannot perform.
                    if (action == QuitDlgViewModel.QuitActionType.Update && UpdateStatus == Update.None)
                    {
                        // Without a known update, the dialog offers a plain quit.
                        Logger.Warning("Quit action type downgraded to quit");
                        action = QuitDlgViewModel.QuitActionType.Quit;
                    }
                    // Any quit dialog already open is closed before the new one is built, so the
                    // fresh dialog carries this reason and file list.
                    SingletonDialog<QuitDlg>.Close();

                    QuitDlg quitDlg = SingletonDialog<QuitDlg>.Dialog();
                    quitDlg.MonitorProblemItems(problemItems);
                    QuitDlgViewModel vm = quitDlg.ViewModel;
                    vm.QuitAction = action;
                    vm.OpenFiles = openFiles.ToList();
                    // The main UI stays disabled while the dialog is open. The Closed handler
                    // below turns it back on in both the accepted and the canceled case.
                    UIEnabled = false;
                    // The handler is attached before Show, so the close is always observed.
                    quitDlg.Closed += (s, e) =>
                    {
                        if (vm.Accepted)
                        {
                            Logger.Info($"QuitReason: {reason}, preserve unsynced content: {vm.PreserveContent}");
                            switch (reason)
                            {
                                case QuitReason.Logout:
                                    // There are TIPs still, and the user chose to proceed anyway. Re-issue the dialog to get
                                    // the preserve/delete choice, whether or not the user checked the checkbox that gets shown
                                    if (TransfersInProgressOrProblemItems())
                                    {
                                        // Calling DisplayQuitDialog again with PreserveAndLogout
                                        // makes the dialog show its preserve/delete choice.
                                        DisplayQuitDialog(QuitReason.PreserveAndLogout);
                                    }
                                    else
                                    {
                                        QuitDrive(QuitReason.Logout);
                                    }
                                    break;
                                case QuitReason.PreserveAndLogout:
                                    // The preserve choice from the dialog decides whether unsynced
                                    // content is kept or the logout is a plain one.
                                    if (vm.PreserveContent)
                                    {
                                        QuitDrive(QuitReason.PreserveAndLogout);
                                    }
                                    else
                                    {
                                        QuitDrive(QuitReason.Logout);
                                    }
                                    break;
                                default:
                                    Logger.Info("Closed - user elected to quit");
                                    QuitDrive(reason);
                                    break;
                            }
                        }
                        else
                        {
                            Logger.Info($"Closed - user canceled the quit dialog - reason: {reason}");
                            // Cancel has an effect beyond re-enabling the UI only for Install and
                            // Uninstall, where the installer is told that the quit was refused.
                            switch (reason)
                            {
                                case QuitReason.Install:
                                case QuitReason.Uninstall:
                                    NotifyInstallerQuitCanceled();
                                    break;
                            }
                        }
                        UIEnabled = true;
                    };
                    SingletonDialog<QuitDlg>.Show();
                });
        }

        private void OnDefaultItemAction(object parameter)
        {
            InputSource inputSource = InputSourceHelper.Convert(parameter);
            Logger.Info($"parameter: {inputSource}");
            PerformSearchItemDefaultAction(inputSource);
        }

        private void OnOpenItem(object parameter)
        {
            InputSource inputSource = InputSourceHelper.Convert(parameter);
            Logger.Info($"parameter: {inputSource}");
            OpenItemAndSendOpenMetric(inputSource);
        }

        private void OnShowItem()
        {
            Logger.Enter();
            // Hidden items cannot be shown, so only a visible selection is passed on.
            if (SelectedSearchResultItem == null || SelectedSearchResultItem.IsHidden == true)
            {
                Logger.Warning($"Cannot show a {(SelectedSearchResultItem == null ? "null" : "hidden")} search result selection" +
                                        $", ignoring this call");
                return;
            }
            // When the action is mocked, the && short-circuits: ShowItem is not called and no
            // metric is sent. The metric is also skipped when ShowItem returns false.
            if (!MockOutItemLocalActionIfRequested("ShowItem") && IPC.ShowItem(SelectedSearchResultItem))
            {
                IPC.SendCountMetric(NativeUIItemShownMetric, 1,
                    IPC.CreateMetricInputSource(MetricInputSourceContextMenu, SelectionMetricType(), SelectedSearchResultIndex));
            }
        }

        private void OnUnhideItem()
        {
            Logger.Enter();
            if (SelectedSearchResultItem == null || SelectedSearchResultItem.IsHidden == false)
            {
                Logger.Warning($"Cannot unhide {(SelectedSearchResultItem == null ? "a null" : "an unhidden")} search result selection" +
                                        $", ignoring this call");
                return;
            }
            // Unhide logic: Unhides the selected search result item and, if it has hidden ancestors, those ancestors. In that
            // case, wait for the folder children callbacks. Otherwise, just write the hidden states directly.
            Logger.Info($"User unhiding item: id={SelectedSearchResultItem.ID.Id}, itemType={SelectedSearchResultItem.ID.IType}");
            Stopwatch stopwatch = Stopwatch.StartNew();
            // Check status of ancestors to only update as many folders in the item list as necessary
            int? firstHiddenAncestorIndexToUnhide = null;
            // PathIds lists the item's ancestor folders, and their hidden states are fetched in a
            // single IPC call keyed by id.
            if (SelectedSearchResultItem.PathIds.Count > 0)
            {
                Dictionary<string, int> ancestorHidden = IPC.GetHiddenStates(
                    SelectedSearchResultItem.PathIds.Select(ItemIdentifier.Convert).ToList()
                );
                // The loop stops at the first ancestor in PathIds order whose state is Hidden. For
                // example, with PathIds [A, B, C] and only B hidden, the index is 1.
                for (int i = 0; i < ancestorHidden.Count; i++)
                {
                    string id = SelectedSearchResultItem.PathIds[i].Id;
                    if ((int)ancestorHidden[id] == (int)BelleLin.HiddenState.Hidden)
                    {
                        firstHiddenAncestorIndexToUnhide = i;
                        break;
                    }
                }
            }
            if (firstHiddenAncestorIndexToUnhide == null)
            {
                // With no hidden ancestor, only the item itself is unhidden, passed in the third
                // list, and this is written synchronously. The row and the metrics are updated
                // immediately with zero other items affected.
                IPC.WriteHiddenStatesSyncNoMetrics(
                    new List<BelleLin.ItemIdentifier>(),
                    new List<BelleLin.ItemIdentifier>(),
                    new List<BelleLin.ItemIdentifier> { ItemIdentifier.Convert(SelectedSearchResultItem.ID) });
                SelectedSearchResultItem.IsHidden = false;
                stopwatch.Stop();
                SendUnhideItemFromSearchMetrics(SelectedSearchResultItem, stopwatch.Elapsed, 0);
            }
            else
            {
                // Track unhide API callbacks
                int pathLength = SelectedSearchResultItem.PathIds.Count - firstHiddenAncestorIndexToUnhide.Value;
                UnhideOperationTracker tracker = new UnhideOperationTracker(SelectedSearchResultItem, pathLength, stopwatch);
                // The tracker is stored under its OperationId, and each requested folder id is
                // mapped to that operation so its response can be matched. A later unhide touching
                // the same folder overwrites the mapping.
                unhideOperations[tracker.OperationId] = tracker;
                for (int i = firstHiddenAncestorIndexToUnhide.Value; i < SelectedSearchResultItem.PathIds.Count; ++i)
                {
                    ItemIdentifier item = SelectedSearchResultItem.PathIds[i];
                    SendGetFolderChildrenRequest(item);
                    milarenIdToOperationId[item.Id] = tracker.OperationId;
                }
            }
        }

        private void SendUnhideItemFromSearchMetrics(SearchResultItem item, TimeSpan timeTaken, int otherItemsAffectedCount)
        {
            bool isFolder = item.ID.IType == ItemIdentifier.ItemType.Folder;
            Dictionary<string, string> customMetricFieldDataStrings = IPC.CreateMetricInputSource(
                MetricInputSourceContextMenu,
                isFolder ? "folder" : "file");
            customMetricFieldDataStrings["metric_tags_reason"] = "search";
            customMetricFieldDataStrings["user_response"] = "unhide_from_search";
            // Total number of items affected by this one user gesture
            customMetricFieldDataStrings["numeric_value"] = (1 + item.PathIds.Count).ToString();
            if (!isFolder)
            {
                // The extension is recorded without its leading dot and is left out when empty.
                string extension = item.Name.SafeGetExtension().TrimStart('.');
                if (extension != "")
                {
                    customMetricFieldDataStrings["item_extension"] = extension;
                }
            }
            IPC.SendCountMetric("HIDE_UNHIDE_ACTION", 1, customMetricFieldDataStrings);
            // otherItemsAffectedCount will be zero if the item had no hidden ancestors
            IPC.SendSecondTimerMetric("HIDE_UNHIDE_COMPOSITE_ACTION", (long)timeTaken.TotalSeconds,
                new Dictionary<string, string>
                {
                        { "user_response", otherItemsAffectedCount > 0 ? "hide/unhide" : "unhide only" },
                        { "fq_rm", "search_results" },
                        { "numeric_value", (1 + otherItemsAffectedCount).ToString() }
                });
        }

        private void OnAskMilarenAI()
        {
            Logger.Enter();
            // Without a selection there is nothing to pass, so the call returns quietly.
            if (selectedSearchResultItem == null)
            {
                return;
            }

            DesktopAxCenterManager.Open(selectedSearchResultItem);
        }

        private void OnSummarizeWithMilarenAI()
        {
            Logger.Enter();
            // A null selection is ignored in the same way as in OnAskMilarenAI.
            if (selectedSearchResultItem == null)
            {
                return;
            }

            DesktopAxCenterManager.Summarize(selectedSearchResultItem);
        }

        private void OnViewItemOnWeb()
        {
            Logger.Enter();
            if (SelectedSearchResultItem != null)
            {
                // Shared-link-only items have no regular ID-based web location, so they go through
                // their own path, tagged as coming from the context menu.
                if (SelectedSearchResultItem.IsAccessibleViaSharedLinkOnly)
                {
                    ViewAccessibleViaSharedLinkOnlyItemOnWeb(InputSource.ContextMenu);
                }
                else
                {
                    IPC.ShowInWebApp(SelectedSearchResultItem.ID, SelectedSearchResultItem.Name);
                }
            }
        }

        private void OnCopySharedLink()
        {
            Logger.Enter();
            if (SelectedSearchResultItem != null)
            {
                // Shared-link-only items copy their stored link and send a metric. Other items
                // copy by ID, and this method sends no metric for them.
                if (SelectedSearchResultItem.IsAccessibleViaSharedLinkOnly)
                {
                    IPC.SendCountMetric(NativeUIAccessibleViaSharedLinkOnlyItemSharedLinkCopiedMetric, 1, IPC.CreateMetricInputSource(MetricInputSourceContextMenu));
                    IPC.CopySharedLinkForItemsAccessibleViaSharedLinkOnly(SelectedSearchResultItem.SharedLinkForItemsAccessibleViaSharedLinkOnly, SelectedSearchResultItem.Name);
                }
                else
                {
                    IPC.CopySharedLink(SelectedSearchResultItem.ID, SelectedSearchResultItem.Name);
                }
            }
        }

        private void OnShare()
        {
            Logger.Enter();
            // Does nothing when no search result is selected.
            if (selectedSearchResultItem != null)
            {
                IPC.LaunchShareDialog(SelectedSearchResultItem.ID);
            }
        }

        private void Search(string term, bool force = false)
        {
            Logger.Info($"search term: '{term}'");
            GalvaRia.Search.PerformError performError = search.Perform(term, force);
            // The result list is replaced only on Success or Whitespace, which clears old results.
            // Other perform errors keep the current list. UpdateSearchState runs in every case.
            if (performError == GalvaRia.Search.PerformError.Success || performError == GalvaRia.Search.PerformError.Whitespace)
            {
                searchResultList = new ObservableCollectionEx<SearchResultItem>();
            }
            UpdateSearchState();
        }

        private void HandleSearchResults(MilarenItemRequestReturnCode code, List<SearchResultItem> results)
        {
            Logger.Info($"code: {code}, results: {results?.Count}");
            // The code is stored even when nothing else reacts to it, so UpdateSearchState can
            // read the last outcome.
            lastSearchCode = code;
            switch (lastSearchCode)
            {
                case MilarenItemRequestReturnCode.Success:
                    // A successful empty first page is turned into NoResult, so the empty-result
                    // state is shown rather than an empty list.
                    if (searchResultList.Count == 0 && results.Count == 0)
                    {
                        lastSearchCode = MilarenItemRequestReturnCode.NoResult;
                        UpdateSearchState();
                    }
                    else
                    {
                        AddSearchResults(results);
                    }
                    break;
                case MilarenItemRequestReturnCode.ErrTimeout:
                case MilarenItemRequestReturnCode.ErrOffline:
                case MilarenItemRequestReturnCode.ErrOther:
                    // On timeout, offline or other errors the busy placeholder is removed, so the
                    // list stops showing a loading row.
                    RemoveBusyItems();
                    break;
            }
        }

        private void AddSearchResults(List<SearchResultItem> results)
        {
            Logger.Enter();
            // The index is saved before the list changes so the selection can be restored, or
            // clamped, afterwards.
            int selectedSearchResultIndexBeforeAdd = SelectedSearchResultIndex;
            searchResultList.AddRange(results);
            RemoveBusyItems();
            // A new placeholder is appended only when this page had results, marking that more may
            // follow. An empty page leaves the list without one.
            if (results.Count() > 0)
            {
                searchResultList.Add(new SearchResultItem(true));
            }
            // Keeps the selection inside the new list. For example, a saved index of 5 with only 3
            // items becomes 2, a saved -1 becomes 0, and any index within range is kept.
            if (selectedSearchResultIndexBeforeAdd >= searchResultList.Count)
            {
                SelectedSearchResultIndex = searchResultList.Count - 1;
            }
            else if (selectedSearchResultIndexBeforeAdd < 0)
            {
                SelectedSearchResultIndex = 0;
            }
            else
            {
                SelectedSearchResultIndex = selectedSearchResultIndexBeforeAdd;
            }
            UpdateSearchState();
        }
    }
}
