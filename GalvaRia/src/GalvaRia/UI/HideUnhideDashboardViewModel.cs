/*
 * Holds the state behind the hide/unhide dashboard: a root folder item, the folder-children
 * responses that fill it, and the lists of items whose hidden state the user changed. Each
 * response arrives through the callback set up in BeginGetFolderChildrenIpc; it is merged into the
 * matching folder, and then the whole tree is walked again to rebuild the hide, unhide and mixed
 * lists and the counts shown in prompts. The Select All checkbox and OnItemChangeHiddenState
 * trigger the same walk. Applying sends the lists through IPC.WriteHiddenStates after a
 * confirmation prompt and also saves a skip-share-dialog preference, and several count metrics
 * report the starting and final states of top-level items.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using GalvaRia.Model;
using GalvaRia.Properties;
using Shared;
using Shared.UI;


namespace GalvaRia.UI {

  internal sealed class HideUnhideDashboardViewModel : NotifyPropertyChangedBase, IDisposable {

    /// <summary>
    /// Top of the tree; its Children are the rows bound to RootItemsList, and its ID is compared
    /// against to tell top-level responses from deeper ones.
    /// </summary>
    FolderTreeViewItem root = new FolderTreeViewItem(ItemIdentifier.MilarenRoot, "", false, 0);

    /// <summary>
    /// Counts fetch requests made since the last SendGetFolderChildrenCallCountMetric, which resets
    /// it to zero.
    /// </summary>
    int getFolderChildrenCallCount;

    /// <summary>
    /// Tallies of top-level items by starting hidden state, added to as root responses arrive and
    /// reset to zero by SendRootFolderSummaryMetric.
    /// </summary>
    int initialFilesHidden;
    int initialFilesUnhidden;
    int initialFoldersHidden;
    int initialFoldersUnhidden;

    /// <summary>
    /// Rebuilt only by TraverseTreeAndUpdateState; a nonzero value in either count means there are
    /// unsaved hide/unhide changes.
    /// </summary>
    int hiddenItemsCountForDisplay;
    int unhiddenItemsCountForDisplay;
    int mfoItemsBeingHiddenCount;
    bool skipShareDialogOnCopySharedLink;
    /// <summary>
    /// Value last read from or written through IPC; any difference from
    /// skipShareDialogOnCopySharedLink counts as an unsaved change.
    /// </summary>
    bool initialSkipShareDialogOnCopySharedLink;
    /// <summary>
    /// These lists are replaced as a whole on each tree walk rather than edited in place.
    /// </summary>
    List<FolderTreeViewItem> itemsToHide = new List<FolderTreeViewItem>();
    List<FolderTreeViewItem> itemsToUnhide = new List<FolderTreeViewItem>();
    List<FolderTreeViewItem> itemsToMarkMixed = new List<FolderTreeViewItem>();
    bool isSelectAllChecked = true;
    /// <summary>
    /// Started in InitializeRootItems and read once the root response has been handled, for the
    /// expansion-time metric.
    /// </summary>
    Stopwatch rootLoadTimeStopwatch = new Stopwatch();

    internal HideUnhideDashboardViewModel() {
      root.Dashboard = this;
      LoadSkipShareDialogPreference();
    }

    public IObservableCollection<TreeItem> RootItemsList { get { return root.Children; } }

    public bool IsSelectAllChecked {
      get { return isSelectAllChecked; }
      set {
        if (value != isSelectAllChecked) {
          isSelectAllChecked = value;
          // Each top-level child receives the inverse of the new value, which flows down to its
          // descendants. The walk that follows then recomputes isSelectAllChecked from the tree,
          // so the final value may differ from the one just set.
          UpdateSelectAllCheckbox(root, !value);
          OnPropertyChanged("IsSelectAllChecked");
        }
      }
    }

    /// <summary>
    /// Becomes true once the root's response has been merged, because merging clears
    /// AreChildrenPending.
    /// </summary>
    public bool RootReady { get { return !root.AreChildrenPending; } }
    public bool RootBusy { get { return !RootReady; } }

    public bool RootReadyAndEmpty { get { return RootReady && RootItemsList.Count == 0; } }
    public bool RootReadyAndNonEmpty { get { return RootReady && 0 < RootItemsList.Count; } }

    public bool HasUnsavedChanges { get { return HasHideUnhideUnsavedChanges || HasSkipShareDialogPreferenceChanged; } }
    bool HasHideUnhideUnsavedChanges { get { return hiddenItemsCountForDisplay > 0 || unhiddenItemsCountForDisplay > 0; } }
    bool HasSkipShareDialogPreferenceChanged {
      // The preference counts as changed only while the feature flag makes it visible.
      get { return ShowSkipShareDialogOnCopySharedLinkPreference && skipShareDialogOnCopySharedLink != initialSkipShareDialogOnCopySharedLink; }
    }

    public static string DescriptionText { get { return StringUtils.SafeFormat(Resources.HideUnhideDashboardDescription, Resources.WebsiteName); } }
    /// <summary>
    /// False while EngineFeatures.Features has not been set.
    /// </summary>
    public bool ShowSkipShareDialogOnCopySharedLinkPreference { get { return EngineFeatures.Features != null && EngineFeatures.Features.UsmEnabled; } }
    public bool SkipShareDialogOnCopySharedLink {
      get { return skipShareDialogOnCopySharedLink; }
      set {
        if (value != skipShareDialogOnCopySharedLink) {
          skipShareDialogOnCopySharedLink = value;
          OnPropertyChanged("SkipShareDialogOnCopySharedLink");
          OnPropertyChanged("HasUnsavedChanges");
        }
      }
    }

    void LoadSkipShareDialogPreference() {
      // With the preference hidden, both values are fixed at false, so it never counts as changed
      // and no IPC read happens.
      if (!ShowSkipShareDialogOnCopySharedLinkPreference) {
        skipShareDialogOnCopySharedLink = false;
        initialSkipShareDialogOnCopySharedLink = false;
        return;
      }

      skipShareDialogOnCopySharedLink = IPC.GetSkipShareDialogOnCopySharedLink();
      initialSkipShareDialogOnCopySharedLink = skipShareDialogOnCopySharedLink;
    }

    void PersistSkipShareDialogPreferenceIfChanged() {
      if (!HasSkipShareDialogPreferenceChanged) {
        return;
      }

      IPC.SetSkipShareDialogOnCopySharedLink(skipShareDialogOnCopySharedLink);
      // Resets the baseline, so a second call writes nothing.
      initialSkipShareDialogOnCopySharedLink = skipShareDialogOnCopySharedLink;
    }

    internal void InitializeRootItems() {
      root.IsExpanded = true;
      rootLoadTimeStopwatch.Start();
    }

    internal void BeginGetFolderChildrenIpc(ItemIdentifier folderId) {
      // The callback ignores the return code. The count goes up when the request is issued, not
      // when its response arrives.
      IPC.GetFolderChildren(folderId, (requestId, ignoredReturnCode, receivedResults, milarenFolderFetchWasRequired) => {
        EndGetFolderChildrenIpc(requestId, folderId, receivedResults, milarenFolderFetchWasRequired);
      });
      getFolderChildrenCallCount++;
    }
    
    void EndGetFolderChildrenIpc(int requestId, ItemIdentifier folderId, IEnumerable<FolderTreeViewItem> receivedResults, bool milarenFolderFetchWasRequired) {
      Logger.Info(string.Format("Handling GetFolderChildren response, request id: {0}, for folder id: {1}. Milaren.com folder fetch required? {2}", requestId, folderId, milarenFolderFetchWasRequired));

      foreach (var child in receivedResults) {
        // Tag the items with the dashboard they belong to
        child.Dashboard = this;

        // Only need to update count for the top folder level, child folder states are naturally accumulated by traversing the top-level folders
        if (root.ID == folderId) {
          // Any item type other than Folder counts as a file. Because the test is "== true", a
          // null StartingHiddenState counts as unhidden.
          if (child.ID.IType == ItemIdentifier.ItemType.Folder) {
            if (child.StartingHiddenState == true) {
              initialFoldersHidden += 1;
            } else {
              initialFoldersUnhidden += 1;
            }
          } else {
            if (child.StartingHiddenState == true) {
              initialFilesHidden += 1;
            } else {
              initialFilesUnhidden += 1;
            }
          }
        }
      }

      // Merging has to come before the walk so that the new children are included in the
      // recomputed lists.
      FindAndUpdateChildrenOfItem(folderId, receivedResults, milarenFolderFetchWasRequired);
      TraverseTreeAndUpdateState();

      // Only the root response changes readiness and emptiness, so only it raises these
      // notifications.
      if (root.ID == folderId) {
        OnPropertyChanged("RootItemsList");
        OnPropertyChanged("RootReady");
        OnPropertyChanged("RootBusy");
        OnPropertyChanged("RootReadyAndEmpty");
        OnPropertyChanged("RootReadyAndNonEmpty");

        // Queued at Loaded priority so the elapsed time is read after higher-priority dispatcher
        // work, such as rendering the new rows, has run. The root is reported as depth 0.
        SafeUIDispatcher.BeginInvoke(DispatcherPriority.Loaded, new Action(() => {
          TimeSpan elapsedTime = rootLoadTimeStopwatch.Elapsed;
          SendFolderExpansionTimeElapsedMetric(elapsedTime, childrenCount: receivedResults.Count(), milarenFolderFetchWasRequired: milarenFolderFetchWasRequired, depth: 0);
          Logger.Info("UI displayed root folder after " + FormatElapsedTimeString(elapsedTime) + " seconds.");
        }));
      }
    }

    void FindAndUpdateChildrenOfItem(ItemIdentifier idToUpdate, IEnumerable<FolderTreeViewItem> newChildren, bool milarenFolderFetchWasRequired) {
      // Find the item with the given ID, then merge the new children items into it
      var stack = new Stack<FolderTreeViewItem>();
      // Depth-first search from the root that descends only into folders and stops at the first
      // match. If no item has the ID, the response is dropped without any change.
      stack.Push(root);

      while (stack.Count != 0) {
        var currentItem = stack.Pop();

        if (currentItem.ID == idToUpdate) {
          currentItem.MergeChildrenItems(newChildren);
          currentItem.AreChildrenPending = false;
          currentItem.MilarenFolderFetchWasRequired = milarenFolderFetchWasRequired;

          // Special case: when a root-level item is hidden, the children of all child folders have to be re-evaluated
          if (currentItem.IsCheckboxUnchecked || (currentItem.HiddenStateChanged && currentItem.IsHidden.HasValue)) {
            foreach (var child in currentItem.Children) {
              child.SetIsChecked(currentItem.IsHidden, updateAncestors: false, updateDescendants: false);

              // When a folder is already hidden, its children are hidden too, so change their starting hidden states to match
              if (currentItem.IsCheckboxUnchecked && !currentItem.HiddenStateChanged) {
                child.StartingHiddenState = true;
              }
            }
          } else {
            // Otherwise, need to update the starting checkbox state for items, which should be identical to the final state since the folder didn't have its own state changed
            var newCheckState = currentItem.ComputeNewCheckboxStateFromChildrenStates();
            // updateAncestors lets the new check state flow up to ancestors whose mixed state
            // depends on this folder.
            currentItem.SetIsChecked(newCheckState, updateAncestors: true, updateDescendants: false);
          }
          return;
        }

        foreach (var item in currentItem.Children.Where(child => child.IsFolder)) {
          stack.Push(item);
        }
      }

    }

    /// <summary>
    /// Builds every list and count in locals and assigns them to the fields only at the end, so the
    /// fields never hold a half-built result.
    /// </summary>
    void TraverseTreeAndUpdateState() {
      // Parse through entire tree and recompute summary metrics
      //   -> Select All, Items to Hide/Unhide, Unsaved changes
      var tempItemsToHide = new List<FolderTreeViewItem>();
      var tempItemsToUnhide = new List<FolderTreeViewItem>();
      var tempItemsToMarkMixed = new List<FolderTreeViewItem>();
      var tempIsSelectAllChecked = false;
      var tempHiddenItemsCount = 0;
      var tempUnhiddenItemsCount = 0;
      var tempMfoItemsBeingHiddenCount = 0;

      // Unlike FindAndUpdateChildrenOfItem, this walk pushes every child, files included, so each
      // item in the tree is visited once.
      var stack = new Stack<FolderTreeViewItem>();
      stack.Push(root);
      while (stack.Count != 0) {
        var currentItem = stack.Pop();

        if (currentItem.ID != root.ID) {
          // Capture info from stored parent object
          var parentItem = currentItem.Parent;
          // Items whose parent is the root are the top-level rows that Select All acts on.
          var isSelectAllCandidate = parentItem.ID == root.ID;
          var isParentExpanded = parentItem.IsExpanded;

          // A user change is detected by comparing the two values as nullable bools, so a null
          // (mixed) IsHidden against a false start also counts as changed.
          if (currentItem.StartingHiddenState != currentItem.IsHidden) {
            // check if current node is unchecked (hide) or if it is checked (unhide)
            if (currentItem.IsCheckboxUnchecked) {
              // Update the item to hide
              if (isSelectAllCandidate || (!isSelectAllCandidate && parentItem.IsCheckboxChecked)) {
                // A nested item is listed for hiding only if its parent is checked; under an
                // unchecked parent it still adds to the hidden count below but is not listed.
                tempItemsToHide.Add(currentItem);
              }

              { // Update the MFO hide/unhide status
                // An MFO item is counted when its parent is not MFO or is checked. For example, an
                // MFO item under an unchecked MFO parent is not counted.
                if (!parentItem.IsMFO || parentItem.IsCheckboxChecked) {
                  if (currentItem.IsMFO) {
                    tempMfoItemsBeingHiddenCount++;
                  }
                }
              }

              { // Update the current items in the UI prompt
                // Every changed, unchecked item adds to the hidden total, whether or not it was
                // listed above.
                tempHiddenItemsCount++;
              } 
            } else {
              // In both branches a null IsHidden goes to the mixed list and anything else goes to
              // the unhide list; only items that started hidden add to the unhidden count.
              if (currentItem.StartingHiddenState == true) {
                tempUnhiddenItemsCount++;
                if (currentItem.IsHidden == null) {
                  tempItemsToMarkMixed.Add(currentItem);
                } else {
                  tempItemsToUnhide.Add(currentItem);
                }
              } else {
                if (currentItem.IsHidden == null) {
                  tempItemsToMarkMixed.Add(currentItem);
                } else {
                  tempItemsToUnhide.Add(currentItem);
                }
              }
            }
          } else {
            // An unchanged nested item is listed for hiding when its parent started hidden and is
            // now checked while this item stays unchecked.
            if (!isSelectAllCandidate) {
              if (parentItem.StartingHiddenState == true) {
                if (parentItem.IsCheckboxChecked && currentItem.IsCheckboxUnchecked) {
                  tempItemsToHide.Add(currentItem);
                }
              }
            }
          }

          // Select All ends up true if any item under an expanded parent is checked; for example,
          // one checked row out of ten is enough.
          tempIsSelectAllChecked = tempIsSelectAllChecked || (isParentExpanded && currentItem.IsCheckboxChecked);
        }

        foreach (var child in currentItem.Children) {
          stack.Push(child);
        }
      }

      itemsToHide = tempItemsToHide;
      itemsToUnhide = tempItemsToUnhide;
      itemsToMarkMixed = tempItemsToMarkMixed;
      hiddenItemsCountForDisplay = tempHiddenItemsCount;
      unhiddenItemsCountForDisplay = tempUnhiddenItemsCount;
      mfoItemsBeingHiddenCount = tempMfoItemsBeingHiddenCount;

      // A loaded but empty root always shows Select All as checked. Both branches raise the
      // notification even when the value did not change.
      if (RootReadyAndEmpty) {
        isSelectAllChecked = true;
        OnPropertyChanged("IsSelectAllChecked");
      } else {
        isSelectAllChecked = tempIsSelectAllChecked;
        OnPropertyChanged("IsSelectAllChecked");
      }

      OnPropertyChanged("HasUnsavedChanges");
    }

    /// <summary>
    /// Applies the value to every direct child of the given item, with changes flowing down to
    /// descendants but not up, then walks the tree again.
    /// </summary>
    void UpdateSelectAllCheckbox(FolderTreeViewItem currentItem, bool value) {
      foreach (var child in currentItem.Children) {
        child.SetIsChecked(value, updateAncestors: false, updateDescendants: true);
      }

      TraverseTreeAndUpdateState();
    }

    /// <summary>
    /// Maps tree items to BelleLin.ItemIdentifier values for IPC while keeping the list order.
    /// </summary>
    static List<BelleLin.ItemIdentifier> ConvertElementsToSend(List<FolderTreeViewItem> data) {
      return data.Select(item => ItemIdentifier.Convert(item.ID)).ToList();
    }

    /// <summary>
    /// Sends one metric per item, with the item's depth as numeric_value. Files also get their
    /// extension with leading dots trimmed, and no extension key is added when it is empty.
    /// </summary>
    void SendHideUnhideActionMetrics(List<FolderTreeViewItem> items, string userResponse) {
      foreach (var item in items) {
        var arguments = new Dictionary<string, string> {
          { "user_response", userResponse },
          { "numeric_value", item.Depth.ToString() },
          { "item_type", item.IsFolder ? "folder" : "file" }
        };

        // Only add extension for files
        if (!item.IsFolder) {
          var extension = item.Name.SafeGetExtension().TrimStart('.');
          if (extension != "") {
            arguments["item_extension"] = extension;
          }
        }

        IPC.SendCountMetric("HIDE_UNHIDE_ACTION", 1, arguments);
      }
    }

    public bool ShowAndCheckIfApplyActionWasConfirmed() {
      Logger.Enter();

      // With no hide/unhide changes, no prompt is shown; only the preference is saved, and
      // returning true lets the dialog close.
      if (!HasHideUnhideUnsavedChanges) {
        Logger.Info("Applying skip-share preference change without hide/unhide updates...");
        PersistSkipShareDialogPreferenceIfChanged();
        return true;
      }

      Logger.Info("Updating Hidden Items...");
      var convertedItemsToHide = ConvertElementsToSend(itemsToHide);
      var convertedItemsToMarkMixed = ConvertElementsToSend(itemsToMarkMixed);
      var convertedItemsToUnhide = ConvertElementsToSend(itemsToUnhide);

      var result = HideUnhideConfirmationPrompt.ShowApplyConfirmationPrompt(hiddenItemsCountForDisplay, unhiddenItemsCountForDisplay, mfoItemsBeingHiddenCount);
      if (result) {
        SendHideUnhideActionMetrics(itemsToHide, "hide_from_preferences");
        // Unhide metrics cover only items that started hidden, taken from both the unhide and
        // mixed lists.
        var copyItemsToUnhide = itemsToUnhide.Where(item => item.StartingHiddenState == true).ToList();
        copyItemsToUnhide.AddRange(itemsToMarkMixed.Where(item => item.StartingHiddenState == true).ToList());
        SendHideUnhideActionMetrics(copyItemsToUnhide, "unhide_from_preferences");

        // Hidden states are written first, then the preference, then the summary metric; nothing
        // is written if the prompt is declined.
        IPC.WriteHiddenStates(convertedItemsToHide, convertedItemsToMarkMixed, convertedItemsToUnhide);
        PersistSkipShareDialogPreferenceIfChanged();
        SendRootFolderSummaryMetric("hide_unhide_changes_applied");
      }

      // A false result keeps the dialog open and lets the user continue editing.
      return result;
    }

    public bool ShowAndCheckIfCancelActionWasConfirmed() {
      Logger.Enter();

      Logger.Info("Cancelling hidden state changes...");
      // Unlike apply, this check includes the preference, so a changed preference alone brings up
      // the discard prompt.
      if (!HasUnsavedChanges) {
        Logger.Info("No changes were made...");
        SendRootFolderSummaryMetric("hide_unhide_preferences_closed_with_no_changes");
        return true;
      }

      var result = HideUnhideConfirmationPrompt.ShowCancelConfirmationPrompt();
      if (result) {
        SendRootFolderSummaryMetric("hide_unhide_changes_discarded");
      }

      return result;
    }

    public void OnItemChangeHiddenState() {
      TraverseTreeAndUpdateState();
    }

    public void SendGetFolderChildrenCallCountMetric() {
      var arguments = new Dictionary<string, string> {
          { "user_response", "fetches_requested_from_preferences_session" },
          { "numeric_value", getFolderChildrenCallCount.ToString() }
        };

      IPC.SendCountMetric("HIDE_UNHIDE_PREFERENCES_FOLDER_FETCH_COUNT", 1, arguments);

      // Reset so that a later session from the same view model counts from zero.
      getFolderChildrenCallCount = 0;
    }

    /// <summary>
    /// Counts top-level items by current IsHidden, with null (mixed) counted as unhidden.
    /// </summary>
    public void SendRootFolderSummaryMetric(string userAction) {
      var finalFilesHidden = 0;
      var finalFilesUnhidden = 0;
      var finalFoldersHidden = 0;
      var finalFoldersUnhidden = 0;
      foreach (var child in root.Children) {
        if (child.ID.IType == ItemIdentifier.ItemType.Folder) {
          if (child.IsHidden == true) {
            finalFoldersHidden += 1;
          } else {
            finalFoldersUnhidden += 1;
          }
        } else {
          if (child.IsHidden == true) {
            finalFilesHidden += 1;
          } else {
            finalFilesUnhidden += 1;
          }
        }
      }

      // Each count goes under a fixed key whose name does not describe it; for example,
      // initialFilesHidden is sent as "status" and finalFoldersHidden as "numeric_value".
      var arguments = new Dictionary<string, string> {
          { "user_response", userAction },
          { "status", initialFilesHidden.ToString() },
          { "initial_scanned_items_count", initialFilesUnhidden.ToString() },
          { "metric_tags_status", initialFoldersHidden.ToString() },
          { "msynced_folders_count", initialFoldersUnhidden.ToString() },
          { "deleted_scanned_items_count", finalFilesHidden.ToString() },
          { "detected_changes_count", finalFilesUnhidden.ToString() },
          { "numeric_value", finalFoldersHidden.ToString() },
          { "sync_item_count", finalFoldersUnhidden.ToString() },
        };
      IPC.SendCountMetric("HIDE_UNHIDE_ROOT_FOLDER_SUMMARY", 1, arguments);

      // After this reset, a later call in the same session reports zero for every initial count.
      initialFilesHidden = 0;
      initialFilesUnhidden = 0;
      initialFoldersHidden = 0;
      initialFoldersUnhidden = 0;
    }

    public void SendFolderExpansionTimeElapsedMetric(TimeSpan elapsedTime, int childrenCount, bool milarenFolderFetchWasRequired, int depth) {
      var arguments = new Dictionary<string, string> {
        { "download_time", FormatElapsedTimeString(elapsedTime) },
        { "sync_item_count", childrenCount.ToString() },
        { "msynced_folders_count", milarenFolderFetchWasRequired ? "0" : "1" },
        { "numeric_value", depth.ToString() }
      };

      IPC.SendCountMetric("HIDE_UNHIDE_PREFERENCES_FOLDER_EXPANSION_TIME_ELAPSED", 1, arguments);
    }

    /// <summary>
    /// Formats seconds to one decimal place using the current culture; for example, 2.34 seconds
    /// becomes "2.3".
    /// </summary>
    internal static string FormatElapsedTimeString(TimeSpan elapsedTime) { return elapsedTime.TotalSeconds.ToString("0.0"); }

    public void Dispose() { }

  }

}
