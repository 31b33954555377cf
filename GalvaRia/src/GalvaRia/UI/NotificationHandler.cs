/*
 * Turns notification messages that arrive through IPC into tray balloons and popup dialogs. The
 * constructor installs ShowNotificationCallback as the IPC callback. That method first drops
 * repeats whose "debounce_key" is still in cooldown, then switches on the NotificationType to one
 * handler per type. Most handlers read named keys from the string dictionary, pick resource
 * strings and call TrayIcon.ShowNotification at once; if a key is missing, they log it and return.
 * Handlers for problem items, oversized uploads, exceeded quota and hide or unhide failures
 * instead add to a per-kind count and list and start a DebounceTimer, whose callback shows one
 * summary and resets that shared state; Dispose releases every timer still set.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using GalvaRia.Model;
using GalvaRia.Properties;

using Shared;
using Shared.Native.Shell32;
using Shared.UI;

namespace GalvaRia.UI
{
    /// <summary>
    /// Implements IDisposable because it owns seven DebounceTimer fields and a Cooldown; Dispose is
    /// where the timers are released, so the owner should call it when this handler is no longer
    /// needed.
    /// </summary>
    internal sealed class NotificationHandler : IDisposable
    {
        /// <summary>
        /// Wires this instance to IPC and starts the summary timer; after construction,
        /// notifications can arrive at any time and feed the shared debounce state.
        /// </summary>
        internal NotificationHandler()
        {
            // The callback is assigned, not added, so this instance replaces whatever callback
            // IPC.ShowNotificationCallback held before, and a later assignment elsewhere would
            // replace this one.
            IPC.ShowNotificationCallback =
                new Action<NotificationType,
                Dictionary<string, string>>(ShowNotificationCallback);
            // Starts the summary timer, built with its 120-second span. Its callback turns the
            // summary switch off and disposes the timer itself, so this is the only place it is
            // started.
            summaryUploadFailureNotificationTimer.DispatchStart(OnSummaryUploadFailureNotificationDebounce);
        }

        /// <summary>
        /// Never raised in this class; its current delegate is handed to each
        /// PersistentNotification built in OnNewUploadProblemItemsDebounce, so only subscribers
        /// attached before that popup is built are included, because delegates are immutable once
        /// captured.
        /// </summary>
        internal event EventHandler ProblemItemsDialogRequested;

        /// <summary>
        /// Raised only by RefreshOnProblemItemsCountChanged; nothing else in this class invokes it.
        /// </summary>
        internal event EventHandler ProblemItemsCountChanged;

        /// <summary>
        /// Never raised here; its current delegate is given to each HideUnhideReminderNotification
        /// created by HandleHideUnhideFeatureReminderNotification.
        /// </summary>
        internal event EventHandler HideUnhidePreferencesRequested;

        /// <summary>
        /// Explicitly requests a refresh of problem items
        /// This is used to handle immediate refresh requirements, prior to hearing from MilarenHelper
        /// </summary>
        public void RefreshOnProblemItemsCountChanged() 
        {
            // The null-conditional call makes this a no-op when nothing has subscribed; subscribed
            // handlers run synchronously on the caller's thread before this method returns.
            ProblemItemsCountChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Each timer is disposed and its field set to null, so a second call to Dispose does
        /// nothing. The null checks also matter for summaryUploadFailureNotificationTimer, which
        /// OnSummaryUploadFailureNotificationDebounce may already have disposed and cleared.
        /// </summary>
        public void Dispose()
        {
            if (newProblemItemNotificationTimer != null)
            {
                newProblemItemNotificationTimer.Dispose();
                newProblemItemNotificationTimer = null;
            }
            if(newUploadProblemItemsNotificationTimer != null)
            {
                newUploadProblemItemsNotificationTimer.Dispose();
                newUploadProblemItemsNotificationTimer = null;
            }
            if (tooLargeNotificationTimer != null)
            {
                tooLargeNotificationTimer.Dispose();
                tooLargeNotificationTimer = null;
            }
            if (quotaExceededNotificationTimer != null)
            {
                quotaExceededNotificationTimer.Dispose();
                quotaExceededNotificationTimer = null;
            }
            // This field is already null once the summary callback has run, in which case the
            // block is skipped.
            if (summaryUploadFailureNotificationTimer != null)
            {
                summaryUploadFailureNotificationTimer.Dispose();
                summaryUploadFailureNotificationTimer = null;
            }

            if (hideItemFailedNotificationTimer != null)
            {
                hideItemFailedNotificationTimer.Dispose();
                hideItemFailedNotificationTimer = null;
            }

            if (unhideItemFailedNotificationTimer != null)
            {
                unhideItemFailedNotificationTimer.Dispose();
                unhideItemFailedNotificationTimer = null;
            }
        }

        /// <summary>
        /// Receives every IPC notification. It logs the type and data, applies the cooldown filter,
        /// then dispatches to exactly one handler. Some handlers get extra context from here, such
        /// as the file type label for the two create-file failures.
        /// </summary>
        private void ShowNotificationCallback(NotificationType notificationType,
            Dictionary<string, string> data)
        {
            Logger.Info($"type: {notificationType}, data: {data.ToDebugString()}");

            // Handle notifications that have been "debounced", indicated by a "debounce_key" kv in the notifications
            string debouncedKey = string.Empty;

            // Only notifications carrying a debounce_key pass through the cooldown; all others are
            // always dispatched. The key combines the type name and the sender's key: type
            // LockUnlock with debounce_key "doc42" gives "LockUnlock:doc42". The same debounce_key
            // under two different types is therefore tracked separately.
            if (data.TryGetValue("debounce_key", out debouncedKey))
            {
                // When Cooldown.Check returns false the notification is dropped here, after the
                // log line above, and no handler runs.
                if (!notificationCooldown.Check(string.Format("{0}:{1}", notificationType, debouncedKey)))
                    return;
            }

            switch (notificationType)
            {
                // Problem items are accumulated and debounced rather than shown once per message.
                case NotificationType.NewProblemItems:
                    HandleNewProblemItemsNotification(data);
                    break;

                // Immediate balloon naming the item; the service name is filled into both title
                // and message.
                case NotificationType.CannotConstructSharingURL:
                    HandleCannotConstructSharingURLNotification(data);
                    break;

                case NotificationType.CannotConstructWebAppURL:
                    HandleCannotConstructWebAppURLNotification(data);
                    break;

                // Informational balloon that needs the old name, new name and action keys.
                case NotificationType.ConflictResolved:
                    HandleConflictResolvedNotification(data);
                    break;

                // One handler covers both lock and unlock; the "lock" key tells them apart.
                case NotificationType.LockUnlock:
                    HandleLockUnlockNotification(data);
                    break;

                // Fixed warning text; the data is only logged.
                case NotificationType.SessionStorageFailed:
                    HandleSessionStorageFailedNotification(data);
                    break;

                // Result of creating a share link; the error code picks the wording.
                case NotificationType.ShareLinkCompleted:
                    HandleShareLinkCompletedNotification(data);
                    break;

                // Read-only failures; the "type" key selects move, rename, delete or create text.
                case NotificationType.ReadonlyFailure:
                    HandleReadonlyFailureNotification(data);
                    break;

                // Single-folder open failure; the aggregate case below carries a count instead of
                // a name.
                case NotificationType.FSOpenFolderFailed:
                    HandleFSOpenFolderFailedNotification(data);
                    break;

                case NotificationType.FSOpenFoldersFailedAggregate:
                    HandleFSOpenFoldersFailedAggregateNotification(data);
                    break;

                // Both create-failure types share one handler; the literal passed here is inserted
                // into the title and message templates.
                case NotificationType.CreateGartarixFailed:
                    HandleCreateMilarenFileFailedNotification(data, "Milaren Note");
                    break;

                case NotificationType.CreateGarvolorFailed:
                    HandleCreateMilarenFileFailedNotification(data, "Milaren Canvas");
                    break;

                case NotificationType.CannotOpenOffline:
                    HandleCannotOpenOfflineNotification(data);
                    break;

                // Text depends on both the policy type and the attempted action.
                case NotificationType.ForbiddenByAccessPolicy:
                    HandleForbiddenByAccessPolicyNotification(data);
                    break;

                case NotificationType.CannotOpenFolderOffline:
                    HandleCannotOpenFolderOfflineNotification(data);
                    break;

                // The generic variant shows fixed text; the specific variant below names the item.
                case NotificationType.GenericDownloadFailedReachedHDCap:
                    HandleGenericDownloadFailedReachedHDCapNotification(data);
                    break;

                case NotificationType.SpecificDownloadFailedReachedHDCap:
                    HandleSpecificDownloadFailedReachedHDCapNotification(data);
                    break;

                // This handler and a few others take no data, since their text is fixed.
                case NotificationType.CannotRetryProblemItemsOffline:
                    HandleCannotRetryProblemItemsOfflineNotification();
                    break;

                case NotificationType.CannotAccessInsufficientPermission:
                    HandleCannotAccessInsufficientPermissionNotification(data);
                    break;

                case NotificationType.SearchInFolderFailed:
                    HandleSearchInFolderFailedNotification(data);
                    break;

                // Oversized uploads are accumulated and shown after a 2-second debounce.
                case NotificationType.UploadFailedTooLarge:
                    HandleTooLargeNotification(data);
                    break;

                // Quota failures are accumulated too, but the eventual balloon shows fixed text.
                case NotificationType.UploadFailedQuotaExceeded:
                    HandleQuotaExceededNotification(data);
                    break;

                // The refresh result code picks both the text and the icon.
                case NotificationType.RefreshCompleted:
                    HandleRefreshCompletedNotification(data);
                    break;

                // Unmapped actions for this type are logged and show nothing.
                case NotificationType.InformationBarrierPolicy:
                    HandleInformationBarrierPolicyNotification(data);
                    break;

                case NotificationType.MarkForOfflineNotEnabled:
                    HandleMarkForOfflineNotEnabledNotification(data);
                    break;

                case NotificationType.MarkForOfflineNotEnabledMultiItem:
                    HandleMarkForOfflineNotEnabledForMultipleItemsNotification(data);
                    break;

                // No data is read; the balloon uses fixed informational text.
                case NotificationType.LogsSent:
                    HandleLogsSentNotification();
                    break;

                case NotificationType.SendToEvroRixInitiated:
                    HandleSendToMilarenSignInitiatedNotification(data);
                    break;

                // Collected for a PersistentNotification popup rather than a tray balloon.
                case NotificationType.NewUploadProblemItems:
                    HandleNewUploadProblemItemsNotification(data);
                    break;

                // The in-progress and completed hide notices are informational and not debounced.
                case NotificationType.HideItemInProgress:
                    HandleHideItemInProgressNotification(data);
                    break;

                case NotificationType.HideItemCompleted:
                    HandleHideItemCompletedNotification(data);
                    break;

                // Hide failures are accumulated with names and reported after a 10-second
                // debounce.
                case NotificationType.HideItemFailed:
                    HandleHideItemFailedNotification(data);
                    break;

                // Unhide failures are only counted; no names are kept.
                case NotificationType.UnhideItemFailed:
                    HandleUnhideItemFailedNotification();
                    break;

                // Context-menu hide failures bypass the debounce and show at once.
                case NotificationType.HideItemFailedContextMenu:
                    HandleHideItemFailedContextMenuNotification(data);
                    break;

                case NotificationType.ConflictWithHiddenItemResolved:
                    HandleConflictWithHiddenItemResolvedNotification(data);
                    break;

                // Problem-item hide failures have separate single and multiple variants, each
                // shown immediately.
                case NotificationType.HideItemFailedProblemItem:
                    HandleHideItemFailedProblemItemNotification(data);
                    break;

                case NotificationType.HideItemMultipleFailedProblemItems:
                    HandleHideItemMultipleFailedProblemItemsNotification(data);
                    break;

                case NotificationType.CollaboratedSubfolderOwnershipChange:
                    HandleCollaboratedSubfolderOwnershipChangeNotification(data);
                    break;

                // The message lists every value in the data, whatever its key.
                case NotificationType.AskZalroTiaProblemItems:
                    HandleAskMilarenAiProblemItemsNotification(data);
                    break;

                // Shown or queued as a dialog through PopupDialogManager instead of a tray
                // balloon.
                case NotificationType.HideUnhideFeatureReminder:
                    HandleHideUnhideFeatureReminderNotification();
                    break;
                case NotificationType.LoginComplete:
                    HandleLoginCompleteNotification();
                    break;
                // A type with no case here throws InvalidEnumArgumentException out of the
                // callback, after the notification was logged and passed the cooldown.
                default:
                    throw new InvalidEnumArgumentException();
            }
        }

        #region handlers that simply show a simple notification

        /// <summary>
        /// A missing "name" key makes the indexer throw KeyNotFoundException; it is logged and the
        /// method returns without showing anything.
        /// </summary>
        private void HandleMarkForOfflineNotEnabledNotification(Dictionary<string, string> data)
        {
            Logger.Info("data: " + data.ToDebugString());
            string name = string.Empty;

            try
            {
                name = data["name"];
            }
            catch (Exception exception)
            {
                Logger.LogException(Logger.LogLevel.Error, exception);
                return;
            }

            string title = Resources.MarkForOfflineNotEnabledNotificationTitle;
            string message = StringUtils.SafeFormat(
                Resources.MarkForOfflineNotEnabledNotificationMessage, name);

            TrayIcon.ShowNotification(title, message, NIIFFlags.NIIF_WARNING);
        }

        /// <summary>
        /// Shows fixed text; the data is only logged, so no individual item name appears in this
        /// message.
        /// </summary>
        private void HandleMarkForOfflineNotEnabledForMultipleItemsNotification(Dictionary<string, string> data)
        {
            Logger.Info("data: " + data.ToDebugString());

            string title = Resources.MarkForOfflineNotEnabledForMultipleItemsNotificationTitle;
            string message = Resources.MarkForOfflineNotEnabledForMultipleItemsNotificationMessage;

            TrayIcon.ShowNotification(title, message, NIIFFlags.NIIF_WARNING);
        }

        /// <summary>
        /// Adds this message's count and item names to the shared totals and calls DispatchStart on
        /// the 2-second timer, whose callback OnNewProblemItemsDebounce shows one balloon for
        /// everything gathered so far.
        /// </summary>
        private void HandleNewProblemItemsNotification(Dictionary<string, string> data)
        {
            Logger.Info("data: " + data.ToDebugString());

            try
            {
                // The sent count is added as-is and is tracked apart from the names; the total,
                // not the list length, later picks the singular or plural balloon. A non-numeric
                // value makes Convert.ToInt32 throw, which the catch below logs, leaving the
                // totals unchanged for this message.
                int count = Convert.ToInt32(data["count"]);
                newProblemItemDebounceCount += count;

                // Reads names under keys "0", "1" and so on up to Count-2, treating every entry
                // but one (the "count" entry) as an indexed name. For data
                // {"count":"3","0":"a","1":"b","2":"c"}, Count is 4 and i runs 0 to 2, adding a, b
                // and c. A missing index throws KeyNotFoundException, and names added before it
                // stay in the list.
                for (int i = 0; i < data.Count - 1; i++)
                {
                    newProblemItemDebounceCollection.Add(data[Convert.ToString(i)]);
                }
            }
            catch (Exception exception)
            {
                Logger.LogException(Logger.LogLevel.Error, exception);
            }

            // The check uses the accumulated totals, so a message that failed to parse can still
            // start the timer when earlier messages left items pending, while an empty first
            // message schedules nothing.
            if (newProblemItemDebounceCollection.Count > 0 &&
                newProblemItemDebounceCount > 0)
            {
                Logger.Info(string.Format("Kicking notification timer - collection count: {0}, count: {1}",
                    newProblemItemDebounceCollection.Count, newProblemItemDebounceCount));

                newProblemItemNotificationTimer.DispatchStart(OnNewProblemItemsDebounce);
            }
        }

        /// <summary>
        /// Each message adds one to the count and one name. The increment comes first, so a message
        /// without "name" still raises the count while adding no name. The 10-second timer then
        /// reports them together.
        /// </summary>
        private void HandleHideItemFailedNotification(Dictionary<string, string> data)
        {
            Logger.Info("data: " + data.ToDebugString());

            try
            {
                hideItemFailedDebounceCount++;
                hideItemFailedDebounceCollection.Add(data["name"]);
            }
            catch (Exception e)
            {
                Logger.LogException(Logger.LogLevel.Error, e);
            }

            if (hideItemFailedDebounceCollection.Count > 0 &&
                hideItemFailedDebounceCount > 0)
            {
                Logger.Info(string.Format("Kicking notification timer - collection count: {0}, count: {1}",
                    hideItemFailedDebounceCollection.Count, hideItemFailedDebounceCount));
                hideItemFailedNotificationTimer.DispatchStart(OnHideItemFailedDebounce);
            }
        }

        /// <summary>
        /// Counts failures only; each call adds one and calls DispatchStart on the 10-second unhide
        /// timer, whose callback reports the total.
        /// </summary>
        private void HandleUnhideItemFailedNotification()
        {
            try
            {
                unhideItemFailedDebounceCount++;
            }
            catch (Exception exception)
            {
                Logger.LogException(Logger.LogLevel.Error, exception);
            }

            if (unhideItemFailedDebounceCount > 0)
            {
                Logger.Info(string.Format("Kicking notification timer - count: {0}", unhideItemFailedDebounceCount));
                unhideItemFailedNotificationTimer.DispatchStart(OnUnhideItemFailedDebounce);
            }
        }

        /// <summary>
        /// Not debounced: a failed hide started from the context menu produces its own balloon at
        /// once. data["name"] is read outside any try, so a missing key throws KeyNotFoundException
        /// out of this handler to the callback's caller.
        /// </summary>
        private void HandleHideItemFailedContextMenuNotification(Dictionary<string, string> data)
        {
            Logger.Info("data: " + data.ToDebugString());

            string title = StringUtils.SafeFormat(Resources.HideItemFailedNotificationTitle_1,
                                                  data["name"]);
            string message = Resources.HideItemFailedFromContextMenuNotificationMessage;
            NIIFFlags notificationFlags = NIIFFlags.NIIF_WARNING;

            TrayIcon.ShowNotification(title, message, notificationFlags);
        }

        /// <summary>
        /// Same accumulation as for new problem items, feeding OnTooLargeDebounce through the
        /// 2-second tooLarge timer.
        /// </summary>
        private void HandleTooLargeNotification(Dictionary<string, string> data)
        {
            Logger.Info("data: " + data.ToDebugString());

            try
            {
                // Same parsing rules as the problem-item count: a non-numeric value is logged and
                // adds nothing.
                int count = Convert.ToInt32(data["count"]);
                tooLargeDebounceCount += count;

                for (int i = 0; i < data.Count - 1; i++)
                {
                    tooLargeDebounceCollection.Add(data[Convert.ToString(i)]);
                }
            }
            catch (Exception exception)
            {
                Logger.LogException(Logger.LogLevel.Error, exception);
            }

            if (tooLargeDebounceCollection.Count > 0 &&
                tooLargeDebounceCount > 0)
            {
                Logger.Info(string.Format("Kicking notification timer - collection count: {0}, count: {1}",
                    tooLargeDebounceCollection.Count, tooLargeDebounceCount));
                tooLargeNotificationTimer.DispatchStart(OnTooLargeDebounce);
            }
        }

        /// <summary>
        /// Accumulates like the other counted handlers, but OnQuotaExceededDebounce shows fixed
        /// text, so the names and count collected here only decide whether a balloon appears and
        /// when the state resets.
        /// </summary>
        private void HandleQuotaExceededNotification(Dictionary<string, string> data)
        {
            Logger.Info("data: " + data.ToDebugString());

            try
            {
                int count = Convert.ToInt32(data["count"]);
                quotaExceededDebounceCount += count;

                for (int i = 0; i < data.Count - 1; i++)
                {
                    quotaExceededDebounceCollection.Add(data[Convert.ToString(i)]);
                }
            }
            catch (Exception exception)
            {
                Logger.LogException(Logger.LogLevel.Error, exception);
            }

            if (quotaExceededDebounceCollection.Count > 0 &&
                quotaExceededDebounceCount > 0)
            {
                Logger.Info(string.Format("Kicking notification timer - collection count: {0}, count: {1}",
                    quotaExceededDebounceCollection.Count, quotaExceededDebounceCount));
                quotaExceededNotificationTimer.DispatchStart(OnQuotaExceededDebounce);
            }
        }

        /// <summary>
        /// Same accumulation pattern, except the incoming data is not logged here; the result feeds
        /// OnNewUploadProblemItemsDebounce through a 2-second timer.
        /// </summary>
        private void HandleNewUploadProblemItemsNotification(Dictionary<string, string> data)
        {
            try
            {
                int count = Convert.ToInt32(data["count"]);
                newUploadProblemItemsDebounceCount += count;

                for (int i = 0; i < data.Count - 1; i++)
                {
                    newUploadProblemItemsDebounceCollection.Add(data[Convert.ToString(i)]);
                }
            }
            catch (Exception exception)
            {
                Logger.LogException(Logger.LogLevel.Error, exception);
            }

            if (newUploadProblemItemsDebounceCollection.Count > 0 &&
                newUploadProblemItemsDebounceCount > 0)
            {
                Logger.Info(string.Format("Kicking notification timer - collection count: {0}, count: {1}",
                    newUploadProblemItemsDebounceCollection.Count, newUploadProblemItemsDebounceCount));

                newUploadProblemItemsNotificationTimer.DispatchStart(OnNewUploadProblemItemsDebounce);
            }
        }

        #endregion

        #region notification debounce handlers

        /// <summary>
        /// Debounce callback for new problem items. A total of exactly one uses the singular
        /// resources with the first name; a larger total uses the plural resources with the number.
        /// The state is cleared in every case, so the next burst starts from zero.
        /// </summary>
        private void OnNewProblemItemsDebounce()
        {
            Logger.Enter();

            if (newProblemItemDebounceCollection.Count > 0)
            {
                // Copied into locals because the lambda runs later on the UI dispatcher, after
                // Clear and the reset below; reading the fields inside it would see an empty list
                // and zero.
                string itemName = newProblemItemDebounceCollection[0];
                int itemCount = newProblemItemDebounceCount;

                // The total drives the wording: two messages with count 1 each give itemCount 2
                // and the plural text, although only the first name is kept for display. A total
                // of zero or less shows nothing.
                if (itemCount == 1)
                {
                    SafeUIDispatcher.BeginInvoke(() =>
                        TrayIcon.ShowNotification(
                                    Resources.NewProblemItemsNotificationTitle_1,
                                    StringUtils.SafeFormat(
                                        Resources.NewProblemItemsNotificationMessage_1,
                                        itemName),
                                    NIIFFlags.NIIF_WARNING));
                }
                else if (itemCount > 1)
                {
                    SafeUIDispatcher.BeginInvoke(() =>
                        TrayIcon.ShowNotification(
                                    Resources.NewProblemItemsNotificationTitle_N,
                                    StringUtils.SafeFormat(
                                        Resources.NewProblemItemsNotificationMessage_N,
                                        itemCount),
                                    NIIFFlags.NIIF_WARNING));
                }
            }

            // Runs even when the list was empty, discarding a count that arrived without any
            // names.
            newProblemItemDebounceCollection.Clear();
            newProblemItemDebounceCount = 0;
        }

        /// <summary>
        /// Same pattern as OnNewProblemItemsDebounce for hide failures: the first name goes into
        /// the singular title, the total into the plural title, and both share one message.
        /// </summary>
        private void OnHideItemFailedDebounce()
        {
            Logger.Enter();

            if (hideItemFailedDebounceCollection.Count > 0)
            {
                // Locals again keep the values stable for the deferred lambda after the reset
                // below.
                string itemName = hideItemFailedDebounceCollection[0];
                int itemCount = hideItemFailedDebounceCount;

                if (itemCount == 1)
                {
                    SafeUIDispatcher.BeginInvoke(() =>
                        TrayIcon.ShowNotification(
                                    StringUtils.SafeFormat(Resources.HideItemFailedNotificationTitle_1,
                                       itemName),
                                   Resources.HideOrUnhideItemFailedNotificationMessage,
                                   NIIFFlags.NIIF_WARNING));
                }
                else if (itemCount > 1)
                {
                    SafeUIDispatcher.BeginInvoke(() =>
                        TrayIcon.ShowNotification(
                                    StringUtils.SafeFormat(Resources.HideItemFailedNotificationTitle_N,
                                       itemCount),
                                   Resources.HideOrUnhideItemFailedNotificationMessage,
                                   NIIFFlags.NIIF_WARNING));
                }
            }

            hideItemFailedDebounceCollection.Clear();
            hideItemFailedDebounceCount = 0;
        }

        /// <summary>
        /// With no names kept, the singular title is fixed text and the plural title receives the
        /// count. The reset sits outside both branches, so a zero total is simply cleared.
        /// </summary>
        private void OnUnhideItemFailedDebounce()
        {
            Logger.Enter();

            int itemCount = unhideItemFailedDebounceCount;

            if (itemCount == 1)
            {
                SafeUIDispatcher.BeginInvoke(() =>
                    TrayIcon.ShowNotification(
                        Resources.UnhideItemFailedNotificationTitle_1,
                        Resources.HideOrUnhideItemFailedNotificationMessage,
                        NIIFFlags.NIIF_WARNING));
            }
            else if (itemCount > 1)
            {
                SafeUIDispatcher.BeginInvoke(() =>
                    TrayIcon.ShowNotification(
                        StringUtils.SafeFormat(Resources.UnhideItemFailedNotificationTitle_N, itemCount),
                        Resources.HideOrUnhideItemFailedNotificationMessage,
                        NIIFFlags.NIIF_WARNING));
            }
            unhideItemFailedDebounceCount = 0;
        }

        /// <summary>
        /// Builds a PersistentNotification from the gathered names and total, passing the current
        /// ProblemItemsDialogRequested delegate, which is null when nothing has subscribed.
        /// </summary>
        private void OnNewUploadProblemItemsDebounce()
        {
            Logger.Enter();

            if (newUploadProblemItemsDebounceCollection.Count > 0)
            {
                PersistentNotification newPopup = new PersistentNotification(
                    newUploadProblemItemsDebounceCollection,
                    newUploadProblemItemsDebounceCount,
                    ProblemItemsDialogRequested
                    );

                // The popup receives this handler before PopupDialogManager shows it or queues it
                // behind another dialog.
                newPopup.MonitorProblemItemsCount(this);
                PopupDialogManager.ShowOrQueueDialog(newPopup);
            }

            newUploadProblemItemsDebounceCollection.Clear();
            newUploadProblemItemsDebounceCount = 0;
        }

        /// <summary>
        /// Unlike the problem-item and hide callbacks, the reset happens only inside the non-empty
        /// branch, so a count that arrived without any names stays and is added to the next burst.
        /// </summary>
        private void OnTooLargeDebounce()
        {
            Logger.Enter();

            if (tooLargeDebounceCollection.Count > 0)
            {
                // Snapshot for the deferred lambda, as in the other debounce callbacks.
                string itemName = tooLargeDebounceCollection[0];
                int itemCount = tooLargeDebounceCount;

                if (itemCount == 1)
                {
                    SafeUIDispatcher.BeginInvoke(() =>
                        TrayIcon.ShowNotification(
                                    Resources.TooLargeNotificationTitle_1,
                                    StringUtils.SafeFormat(
                                        Resources.TooLargeNotificationMessage_1,
                                        itemName),
                                    NIIFFlags.NIIF_WARNING));
                }
                else if (itemCount > 1)
                {
                    SafeUIDispatcher.BeginInvoke(() =>
                        TrayIcon.ShowNotification(
                                    Resources.TooLargeNotificationTitle_N,
                                    StringUtils.SafeFormat(
                                        Resources.TooLargeNotificationMessage_N,
                                        itemCount),
                                    NIIFFlags.NIIF_WARNING));
                }

                tooLargeDebounceCollection.Clear();
                tooLargeDebounceCount = 0;
            }
        }

        /// <summary>
        /// Shows fixed text regardless of how many items were gathered; like OnTooLargeDebounce, it
        /// resets state only when names were collected.
        /// </summary>
        private void OnQuotaExceededDebounce()
        {
            Logger.Enter();

            if (quotaExceededDebounceCollection.Count > 0)
            {
                SafeUIDispatcher.BeginInvoke(() =>
                    TrayIcon.ShowNotification(
                                Resources.QuotaExceededNotificationTitle,
                                Resources.QuotaExceededNotificationMessage,
                                NIIFFlags.NIIF_WARNING));

                quotaExceededDebounceCollection.Clear();
                quotaExceededDebounceCount = 0;
            }
        }

        /// <summary>
        /// Runs when the 120-second summary timer fires. Afterwards the switch stays off, because
        /// the timer is stopped, disposed and cleared here and only the constructor starts it.
        /// </summary>
        private void OnSummaryUploadFailureNotificationDebounce()
        {
            PersistentNotificationDlgViewModel.SwitchSummaryNotificationOff();

            //Persistent notification with summary notification switch is displayed
            //only once per session
            summaryUploadFailureNotificationTimer.Stop();
            summaryUploadFailureNotificationTimer.Dispose();
            // Clearing the field lets Dispose skip this timer instead of disposing it a second
            // time.
            summaryUploadFailureNotificationTimer = null;
        }

        #endregion

        #region notification handlers that cannot use debounce

        /// <summary>
        /// The immediate handlers from here on share one shape: read the needed keys inside a try,
        /// log and return if any is missing, then build text from resources and show a balloon
        /// directly, without the UI dispatcher.
        /// </summary>
        private void HandleCannotConstructSharingURLNotification(Dictionary<string, string> data)
        {
            Logger.Info("data: " + data.ToDebugString());

            string name = string.Empty;

            try
            {
                name = data["name"];
            }
            catch (Exception exception)
            {
                Logger.LogException(Logger.LogLevel.Error, exception);
                return;
            }

            // The service name fills the title; the message receives the item name, then the
            // service name.
            TrayIcon.ShowNotification(
                        StringUtils.SafeFormat(Resources.CannotConstructSharingURLNotificationTitle,
                            Resources.ServiceName),
                        StringUtils.SafeFormat(Resources.CannotConstructSharingURLNotificationMessage,
                            name, Resources.ServiceName),
                        NIIFFlags.NIIF_WARNING);
        }

        /// <summary>
        /// Same shape as the sharing URL handler, with web app resources.
        /// </summary>
        private void HandleCannotConstructWebAppURLNotification(Dictionary<string, string> data)
        {
            Logger.Info("data: " + data.ToDebugString());

            string name = string.Empty;

            try
            {
                name = data["name"];
            }
            catch (Exception exception)
            {
                Logger.LogException(Logger.LogLevel.Error, exception);
                return;
            }

            TrayIcon.ShowNotification(
                        StringUtils.SafeFormat(Resources.CannotConstructWebAppURLNotificationTitle,
                            Resources.ServiceName),
                        StringUtils.SafeFormat(Resources.CannotConstructWebAppURLNotificationMessage,
                            name, Resources.ServiceName),
                        NIIFFlags.NIIF_WARNING);
        }

        /// <summary>
        /// All three keys must be present or nothing is shown. The message receives the old name,
        /// new name and service name, and the balloon uses the information icon.
        /// </summary>
        private void HandleConflictResolvedNotification(Dictionary<string, string> data)
        {
            Logger.Info("data: " + data.ToDebugString());

            string oldName = string.Empty;
            string newName = string.Empty;
            string action = string.Empty;

            try
            {
                oldName = data["name"];
                newName = data["newname"];
                action = data["action"];
            }
            catch (Exception exception)
            {
                Logger.LogException(Logger.LogLevel.Error, exception);
                return;
            }

            TrayIcon.ShowNotification(
                        Resources.ConflictResolvedNotificationTitle,
                        StringUtils.SafeFormat(Resources.ConflictResolvedNotificationMessage,
                            oldName, newName, Resources.ServiceName),
                        NIIFFlags.NIIF_INFO);
        }

        /// <summary>
        /// Builds a lookup key from the operation and the error code. It starts from the generic
        /// unknown-error text for that operation, so unrecognised codes still produce a balloon.
        /// </summary>
        private void HandleLockUnlockNotification(Dictionary<string, string> data)
        {
            Logger.Info("data: " + data.ToDebugString());

            bool lockOperation = false;
            string name = string.Empty;
            string errorCode = string.Empty;

            try
            {
                // "lock" is parsed as an integer, and any non-zero value means lock: "1" gives
                // true, "0" gives false. A non-numeric value throws FormatException, which is
                // logged and ends the handler.
                lockOperation = Convert.ToBoolean(Convert.ToInt32(data["lock"]));
                name = data["name"];
                errorCode = data["errorcode"];
            }
            catch (Exception exception)
            {
                Logger.LogException(Logger.LogLevel.Error, exception);
                return;
            }

            string title = string.Empty;
            string message = string.Empty;

            // Setup initial distinct Lock/Unlock Unknown Error messages
            if (lockOperation)
            {
                title = Resources.LockUnknownErrorNotificationTitle;
                message = StringUtils.SafeFormat(Resources.LockUnknownErrorNotificationMessage,
                    name, Resources.ServiceName);
            }
            else
            {
                title = Resources.UnlockUnknownErrorNotificationTitle;
                message = StringUtils.SafeFormat(Resources.UnlockUnknownErrorNotificationMessage,
                    name, Resources.ServiceName);
            }

            // For example, lock "1" with errorcode "NETWORK_COMMUNICATION_ERROR" gives
            // "LOCKED_NETWORK_COMMUNICATION_ERROR". A key with no case below keeps the
            // unknown-error title and message set above.
            string key = (lockOperation ? "LOCKED_" : "UNLOCKED_") + errorCode;

            switch (key)
            {
                case "LOCKED_SUCCESS":
                    title = Resources.LockSuccessNotificationTitle;
                    message = StringUtils.SafeFormat(Resources.LockSuccessNotificationMessage,
                        name, Resources.ServiceName);
                    break;

                case "UNLOCKED_SUCCESS":
                    title = Resources.UnlockSuccessNotificationTitle;
                    message = StringUtils.SafeFormat(Resources.UnlockSuccessNotificationMessage,
                        name, Resources.ServiceName);
                    break;

                // The automatic variants put the name in the title and use fixed message text.
                case "LOCKED_AUTO_SUCCESS":
                    title = StringUtils.SafeFormat(Resources.AutoLockSuccessNotificationTitle, name);
                    message = Resources.AutoLockSuccessNotificationMessage;
                    break;

                case "UNLOCKED_AUTO_SUCCESS":
                    title = StringUtils.SafeFormat(Resources.AutoUnlockSuccessNotificationTitle, name);
                    message = Resources.AutoUnlockSuccessNotificationMessage;
                    break;

                case "LOCKED_NETWORK_COMMUNICATION_ERROR":
                    title = StringUtils.SafeFormat(Resources.LockNetworkCommunicationErrorNotificationTitle,
                        name);
                    message = Resources.LockNetworkCommunicationErrorNotificationMessage;
                    break;

                case "UNLOCKED_NETWORK_COMMUNICATION_ERROR":
                    title =
                        StringUtils.SafeFormat(Resources.UnlockNetworkCommunicationErrorNotificationTitle,
                            name);
                    // The unlock network-error message is formatted with the product name, while
                    // its lock counterpart uses fixed text.
                    message = StringUtils.SafeFormat(
                        Resources.UnlockNetworkCommunicationErrorNotificationMessage,
                        Resources.ProductName);
                    break;

                case "LOCKED_PERMISSION_ERROR":
                    title = Resources.LockPermissionErrorNotificationTitle;
                    message = StringUtils.SafeFormat(Resources.LockPermissionErrorNotificationMessage,
                        name, Resources.ServiceName);
                    break;

                case "UNLOCKED_PERMISSION_ERROR":
                    title = Resources.UnlockPermissionErrorNotificationTitle;
                    message = StringUtils.SafeFormat(Resources.UnlockPermissionErrorNotificationMessage,
                        name, Resources.ServiceName);
                    break;

                // Only the message changes for the not-yet-synced cases; the title stays the
                // unknown-error title chosen above.
                case "LOCKED_APPARENTLY_NOT_YET_SYNCED":
                    message = StringUtils.SafeFormat(Resources.LockApparentlyNotSynced, name);
                    break;

                case "UNLOCKED_APPARENTLY_NOT_YET_SYNCED":
                    message = StringUtils.SafeFormat(Resources.UnlockApparentlyNotSynced, name);
                    break;

                // The coauthoring case exists only for unlock; a lock with that code falls back to
                // the unknown-error text.
                case "UNLOCKED_COAUTH_SESSION_ACTIVE_ERROR":
                    title = StringUtils.SafeFormat(Resources.UnlockCoauthSessionActiveErrorNotificationTitle,
                        name);
                    message = Resources.UnlockCoauthSessionActiveErrorNotificationMessage;
                    break;
            }

            // The icon depends on the raw error code, not the key. Lock and unlock successes,
            // plain or automatic, are informational, and every other code is a warning.
            NIIFFlags notificationFlags =
                new string[] { "SUCCESS", "AUTO_SUCCESS" }.Contains(errorCode) ?
                NIIFFlags.NIIF_INFO : NIIFFlags.NIIF_WARNING;

            TrayIcon.ShowNotification(title, message, notificationFlags);
        }

        /// <summary>
        /// Fixed warning with the product name inserted; no key is read from the data.
        /// </summary>
        private void HandleSessionStorageFailedNotification(Dictionary<string, string> data)
        {
            Logger.Info("data: " + data.ToDebugString());

            TrayIcon.ShowNotification(
                    Resources.SessionStorageFailedNotificationTitle,
                    StringUtils.SafeFormat(
                        Resources.SessionStorageFailedNotificationMessage,
                        Resources.ProductName),
                    NIIFFlags.NIIF_WARNING);
        }

        /// <summary>
        /// Starts from the unknown-error text and overrides it for five known codes; only "SUCCESS"
        /// gets the information icon.
        /// </summary>
        private void HandleShareLinkCompletedNotification(Dictionary<string, string> data)
        {
            Logger.Info("data: " + data.ToDebugString());

            string name = string.Empty;
            string errorCode = string.Empty;

            try
            {
                name = data["name"];
                errorCode = data["errorcode"];
            }
            catch (Exception exception)
            {
                Logger.LogException(Logger.LogLevel.Error, exception);
                return;
            }

            string title = Resources.ShareLinkCompletedUnknownErrorNotificationTitle;
            string message = StringUtils.SafeFormat(
                Resources.ShareLinkCompletedUnknownErrorNotificationMessage, name);

            switch (errorCode)
            {
                case "SUCCESS":
                    title = Resources.ShareLinkCompletedSuccessNotificationTitle;
                    message = StringUtils.SafeFormat(
                        Resources.ShareLinkCompletedSuccessNotificationMessage, name);
                    break;

                case "INVALID_API_RESPONSE":
                    title = Resources.ShareLinkCompletedInvalidAPIResponseNotificationTitle;
                    message = StringUtils.SafeFormat(
                        Resources.ShareLinkCompletedInvalidAPIResponseNotificationMessage, name);
                    break;

                case "NETWORK_COMMUNICATION_ERROR":
                    title =
                        Resources.ShareLinkCompletedNetworkCommunicationErrorNotificationTitle;
                    message = StringUtils.SafeFormat(
                        Resources.ShareLinkCompletedNetworkCommunicationErrorNotificationMessage,
                        name);
                    break;

                case "APPARENTLY_NOT_YET_SYNCED":
                    title =
                        Resources.ShareLinkCompletedApparentlyNotSyncedYetNotificationTitle;
                    message = StringUtils.SafeFormat(
                        Resources.ShareLinkCompletedApparentlyNotSyncedYetNotificationMessage,
                        name);
                    break;

                case "PROBLEM_OR_HIDDEN_ITEM":
                    title =
                        Resources.ShareLinkCompletedProblemOrHiddenItemNotificationTitle;
                    message = StringUtils.SafeFormat(
                        Resources.ShareLinkCompletedProblemOrHiddenItemNotificationMessage, name);
                    break;
            }

            NIIFFlags notificationFlags = (errorCode == "SUCCESS") ?
                NIIFFlags.NIIF_INFO : NIIFFlags.NIIF_WARNING;

            TrayIcon.ShowNotification(title, message, notificationFlags);
        }

        /// <summary>
        /// The "type" value picks which operation text is used. Any value other than the four
        /// listed leaves title and message empty, and the balloon is still shown with that empty
        /// text.
        /// </summary>
        private void HandleReadonlyFailureNotification(Dictionary<string, string> data)
        {
            Logger.Info("data: " + data.ToDebugString());

            string name = string.Empty;
            string flags = string.Empty;

            try
            {
                name = data["name"];
                flags = data["type"];
            }
            catch (Exception exception)
            {
                Logger.LogException(Logger.LogLevel.Error, exception);
                return;
            }

            string title = string.Empty;
            string message = string.Empty;

            switch (flags)
            {
                case "MOVE":
                    title = Resources.ReadonlyMoveNotificationTitle;
                    message = StringUtils.SafeFormat(
                        Resources.ReadonlyMoveNotificationMessage, name);
                    break;
                case "RENAME":
                    title = Resources.ReadonlyRenameNotificationTitle;
                    message = StringUtils.SafeFormat(
                        Resources.ReadonlyRenameNotificationMessage, name);
                    break;
                case "DELETE":
                    title = Resources.ReadonlyDeleteNotificationTitle;
                    message = StringUtils.SafeFormat(
                        Resources.ReadonlyDeleteNotificationMessage, name);
                    break;
                case "CREATE":
                    title = Resources.ReadonlyCreateNotificationTitle;
                    message = StringUtils.SafeFormat(
                        Resources.ReadonlyCreateNotificationMessage, name);
                    break;
            }
            TrayIcon.ShowNotification(title, message, NIIFFlags.NIIF_WARNING);
        }

        /// <summary>
        /// Single failed folder open, named in the message.
        /// </summary>
        private void HandleFSOpenFolderFailedNotification(Dictionary<string, string> data)
        {
            Logger.Info("data: " + data.ToDebugString());

            string name = string.Empty;

            try
            {
                name = data["name"];
            }
            catch (Exception exception)
            {
                Logger.LogException(Logger.LogLevel.Error, exception);
                return;
            }

            string title = Resources.FSOpenFolderFailedNotificationTitle;
            string message = StringUtils.SafeFormat(
                Resources.FSOpenFolderFailedNotificationMessage, name);
            TrayIcon.ShowNotification(title, message, NIIFFlags.NIIF_WARNING);
        }

        /// <summary>
        /// The count is passed on as the raw string without parsing, so whatever text the sender
        /// puts in "count" appears in the message.
        /// </summary>
        private void HandleFSOpenFoldersFailedAggregateNotification(Dictionary<string, string> data)
        {
            Logger.Info("data: " + data.ToDebugString());

            string count = string.Empty;

            try
            {
                count = data["count"];
            }
            catch (Exception exception)
            {
                Logger.LogException(Logger.LogLevel.Error, exception);
                return;
            }

            string title = Resources.FSOpenFolderFailedNotificationTitle;
            string message = StringUtils.SafeFormat(
                Resources.FSOpenFolderFailedAggregateNotificationMessage, count);
            TrayIcon.ShowNotification(title, message, NIIFFlags.NIIF_WARNING);
        }

        /// <summary>
        /// Resources hold templates. The error code picks a message template, and both templates
        /// are formatted only at the end: the title with the file type, the message with the file
        /// type then the item name. Codes other than the three listed keep the unknown-error
        /// message.
        /// </summary>
        private void HandleCreateMilarenFileFailedNotification(Dictionary<string, string> data,
            string fileType)
        {
            Logger.Info("data: " + data.ToDebugString());

            string name = string.Empty;
            string errorCode = string.Empty;

            try
            {
                name = data["name"];
                errorCode = data["errorcode"];
            }
            catch (Exception exception)
            {
                Logger.LogException(Logger.LogLevel.Error, exception);
                return;
            }

            string title = Resources.CreateMilarenFileFailedNotificationTitle;
            string message = Resources.CreateMilarenFileFailedUnknownErrorMessage;

            switch (errorCode)
            {
                case "NETWORK_COMMUNICATION_ERROR":
                    message = Resources.CreateMilarenFileFailedNetworkErrorMessage;
                    break;
                case "APPARENTLY_NOT_YET_SYNCED":
                    message = Resources.CreateMilarenFileFailedApparentlyNotSyncedYetErrorMessage;
                    break;
                case "PROBLEM_OR_HIDDEN_ITEM":
                    message = Resources.CreateMilarenFileFailedProblemOrHiddenErrorMessage;
                    break;
            }

            // Formatting is deferred to here so every branch shares the same argument order.
            title = StringUtils.SafeFormat(title, fileType);
            message = StringUtils.SafeFormat(message, fileType, name);
            TrayIcon.ShowNotification(title, message, NIIFFlags.NIIF_WARNING);
        }

        /// <summary>
        /// Warning naming a file that cannot be opened offline.
        /// </summary>
        private void HandleCannotOpenOfflineNotification(Dictionary<string, string> data)
        {
            Logger.Info("data: " + data.ToDebugString());

            string name = string.Empty;

            try
            {
                name = data["name"];
            }
            catch (Exception exception)
            {
                Logger.LogException(Logger.LogLevel.Error, exception);
                return;
            }

            Logger.Info("Displaying notification");

            string title = Resources.CannotOpenOfflineNotificationTitle;
            string message = StringUtils.SafeFormat(
                Resources.CannotOpenOfflineNotificationMessage, name);
            TrayIcon.ShowNotification(title, message, NIIFFlags.NIIF_WARNING);
        }

        /// <summary>
        /// Text is chosen by policy type, then by action. Only OPEN, MOVE and COPY under the three
        /// listed policy types set text; any other combination leaves both strings empty, and the
        /// balloon is still shown.
        /// </summary>
        private void HandleForbiddenByAccessPolicyNotification(Dictionary<string, string> data)
        {
            Logger.Info("data: " + data.ToDebugString());

            string name = string.Empty;
            string action = string.Empty;
            string policyType = string.Empty;

            try
            {
                name = data["name"];
                action = data["action"];
                policyType = data["policytype"];
            }
            catch (Exception exception)
            {
                Logger.LogException(Logger.LogLevel.Error, exception);
                return;
            }

            string title = string.Empty;
            string message = string.Empty;

            switch (policyType)
            {
                case "SHIELD_CLASSIFICATION":
                    switch (action)
                    {
                        case "OPEN":
                            title = Resources.CannotOpenForbiddenByShieldClassificationPolicyNotificationTitle;
                            message = StringUtils.SafeFormat(
                                Resources.CannotOpenForbiddenByShieldClassificationPolicyNotificationMessage,
                                name);
                            break;
                        case "MOVE":
                            title = Resources.CannotMoveForbiddenByShieldClassificationPolicyNotificationTitle;
                            message = StringUtils.SafeFormat(
                                Resources.CannotMoveForbiddenByShieldClassificationPolicyNotificationMessage,
                                name);
                            break;
                        case "COPY":
                            title = Resources.CannotCopyForbiddenByShieldClassificationPolicyNotificationTitle;
                            message = StringUtils.SafeFormat(
                                Resources.CannotCopyForbiddenByShieldClassificationPolicyNotificationMessage,
                                name);
                            break;
                    }
                    break;
                case "SHIELD_MALICIOUS_CONTENT":
                    switch (action)
                    {
                        case "OPEN":
                            title = Resources.CannotOpenForbiddenByShieldMaliciousContentPolicyNotificationTitle;
                            // Only this combination also passes the website name as a second
                            // argument.
                            message = StringUtils.SafeFormat(
                                Resources.CannotOpenForbiddenByShieldMaliciousContentPolicyNotificationMessage,
                                name, Resources.WebsiteName);
                            break;
                        case "MOVE":
                            title = Resources.CannotMoveForbiddenByShieldMaliciousContentPolicyNotificationTitle;
                            message = StringUtils.SafeFormat(
                                Resources.CannotMoveForbiddenByShieldMaliciousContentPolicyNotificationMessage,
                                name);
                            break;
                        case "COPY":
                            title = Resources.CannotCopyForbiddenByShieldMaliciousContentPolicyNotificationTitle;
                            message = StringUtils.SafeFormat(
                                Resources.CannotCopyForbiddenByShieldMaliciousContentPolicyNotificationMessage,
                                name);
                            break;
                    }
                    break;
                case "UNKNOWN":
                    switch (action)
                    {
                        case "OPEN":
                            title = Resources.CannotOpenForbiddenByUnknownPolicyNotificationTitle;
                            message = StringUtils.SafeFormat(
                                Resources.CannotOpenForbiddenByUnknownPolicyNotificationMessage,
                                name);
                            break;
                        case "MOVE":
                            title = Resources.CannotMoveForbiddenByUnknownPolicyNotificationTitle;
                            message = StringUtils.SafeFormat(
                                Resources.CannotMoveForbiddenByUnknownPolicyNotificationMessage,
                                name);
                            break;
                        case "COPY":
                            title = Resources.CannotCopyForbiddenByUnknownPolicyNotificationTitle;
                            message = StringUtils.SafeFormat(
                                Resources.CannotCopyForbiddenByUnknownPolicyNotificationMessage,
                                name);
                            break;
                    }
                    break;
            }

            TrayIcon.ShowNotification(title, message, NIIFFlags.NIIF_WARNING);
        }

        /// <summary>
        /// Folder counterpart of the offline-open warning.
        /// </summary>
        private void HandleCannotOpenFolderOfflineNotification(Dictionary<string, string> data)
        {
            Logger.Info("data: " + data.ToDebugString());

            string name = string.Empty;

            try
            {
                name = data["name"];
            }
            catch (Exception exception)
            {
                Logger.LogException(Logger.LogLevel.Error, exception);
                return;
            }

            Logger.Info("Displaying notification");

            string title = Resources.CannotOpenFolderOfflineNotificationTitle;
            string message = StringUtils.SafeFormat(
                Resources.CannotOpenFolderOfflineNotificationMessage, name);
            TrayIcon.ShowNotification(title, message, NIIFFlags.NIIF_WARNING);
        }

        /// <summary>
        /// Generic variant: fixed text, with the data only logged.
        /// </summary>
        private void HandleGenericDownloadFailedReachedHDCapNotification(
            Dictionary<string, string> data)
        {
            Logger.Info("data: " + data.ToDebugString());

            TrayIcon.ShowNotification(
                Resources.GenericDownloadFailedReachedHDCapNotificationTitle,
                Resources.GenericDownloadFailedReachedHDCapNotificationMessage,
                NIIFFlags.NIIF_WARNING);
        }

        /// <summary>
        /// Specific variant that names the item that could not be downloaded.
        /// </summary>
        private void HandleSpecificDownloadFailedReachedHDCapNotification(
            Dictionary<string, string> data)
        {
            Logger.Info("data: " + data.ToDebugString());

            string name = string.Empty;

            try
            {
                name = data["name"];
            }
            catch (Exception exception)
            {
                Logger.LogException(Logger.LogLevel.Error, exception);
                return;
            }

            Logger.Info("Displaying notification");

            string title = Resources.SpecificDownloadFailedReachedHDCapNotificationTitle;
            string message = StringUtils.SafeFormat(
                Resources.SpecificDownloadFailedReachedHDCapNotificationMessage, name);
            TrayIcon.ShowNotification(title, message, NIIFFlags.NIIF_WARNING);
        }

        /// <summary>
        /// Takes no data; the text is fixed.
        /// </summary>
        private void HandleCannotRetryProblemItemsOfflineNotification()
        {
            Logger.Enter();

            string title = Resources.CannotRetryProblemItemsOfflineNotificationTitle;
            string message = Resources.CannotRetryProblemItemsOfflineNotificationMessage;
            TrayIcon.ShowNotification(title, message, NIIFFlags.NIIF_WARNING);
        }

        /// <summary>
        /// Warning naming the item that could not be accessed.
        /// </summary>
        private void HandleCannotAccessInsufficientPermissionNotification(Dictionary<string, string> data)
        {
            Logger.Info("data: " + data.ToDebugString());

            string name = string.Empty;

            try
            {
                name = data["name"];
            }
            catch (Exception exception)
            {
                Logger.LogException(Logger.LogLevel.Error, exception);
                return;
            }

            Logger.Info("Displaying notification");

            string title = Resources.CannotAccessInsufficientPermissionNotificationTitle;
            string message = StringUtils.SafeFormat(
                Resources.CannotAccessInsufficientPermissionNotificationMessage, name);
            TrayIcon.ShowNotification(title, message, NIIFFlags.NIIF_WARNING);
        }

        /// <summary>
        /// Warning naming the folder whose search failed.
        /// </summary>
        private void HandleSearchInFolderFailedNotification(Dictionary<string, string> data)
        {
            Logger.Info("data: " + data.ToDebugString());

            string name = String.Empty;

            try
            {
                name = data["name"];
            }
            catch (Exception exception)
            {
                Logger.LogException(Logger.LogLevel.Error, exception);
                return;
            }

            string title = Resources.SearchInFolderFailedNotificationTitle;
            string message = StringUtils.SafeFormat(Resources.SearchInFolderFailedNotificationMessage, name);
            TrayIcon.ShowNotification(title, message, NIIFFlags.NIIF_WARNING);
        }

        /// <summary>
        /// Each branch sets title, message and icon, which is why they have no initial values here.
        /// Success, deleted items and pending operations are informational; network errors and
        /// unrecognised codes are warnings, and an unrecognised code is also logged as a warning.
        /// </summary>
        private void HandleRefreshCompletedNotification(Dictionary<string, string> data)
        {
            Logger.Info("data: " + data.ToDebugString());

            string name = string.Empty;
            string errorCode = string.Empty;

            try
            {
                name = data["name"];
                errorCode = data["errorcode"];
            }
            catch (Exception exception)
            {
                Logger.LogException(Logger.LogLevel.Error, exception);
                return;
            }

            string title;
            string message;
            NIIFFlags notificationFlags;

            switch (errorCode)
            {
                case "SUCCESS":
                    {
                        title = StringUtils.SafeFormat(Resources.RefreshCompletedSuccessTitle, name);
                        message = StringUtils.SafeFormat(Resources.RefreshCompletedSuccessMessage, name);
                        notificationFlags = NIIFFlags.NIIF_INFO;
                    }
                    break;

                case "ITEM_DELETED":
                    {
                        title = StringUtils.SafeFormat(Resources.RefreshCompletedItemDeletedTitle, name);
                        message = StringUtils.SafeFormat(Resources.RefreshCompletedItemDeletedMessage, name);
                        notificationFlags = NIIFFlags.NIIF_INFO;
                    }
                    break;

                case "NETWORK_COMMUNICATION_ERROR":
                    {
                        title = Resources.RefreshCompletedNetworkCommunicationErrorTitle;
                        message = StringUtils.SafeFormat(
                            Resources.RefreshCompletedNetworkCommunicationErrorMessage, name);
                        notificationFlags = NIIFFlags.NIIF_WARNING;
                    }
                    break;

                case "PENDING_OPERATION":
                    {
                        title = Resources.RefreshCompletedPendingOperationTitle;
                        message = StringUtils.SafeFormat(
                            Resources.RefreshCompletedPendingOperationMessage, name);
                        notificationFlags = NIIFFlags.NIIF_INFO;
                    }
                    break;

                default:
                    Logger.Warning("Refresh failed with an unhandled errorCode: " + errorCode);
                    title = Resources.RefreshCompletedUnknownTitle;
                    message = StringUtils.SafeFormat(Resources.RefreshCompletedUnknownMessage, name);
                    notificationFlags = NIIFFlags.NIIF_WARNING;
                    break;
            }

            TrayIcon.ShowNotification(title, message, notificationFlags);
        }

        /// <summary>
        /// Both "name" and "action" are required before any text is chosen.
        /// </summary>
        private void HandleInformationBarrierPolicyNotification(Dictionary<string, string> data)
        {
            Logger.Info("data: " + data.ToDebugString());

            string name = string.Empty;
            string action = string.Empty;

            try
            {
                name = data["name"];
                action = data["action"];
            }
            catch (Exception exception)
            {
                Logger.LogException(Logger.LogLevel.Error, exception);
                return;
            }

            Logger.Info("Displaying notification");

            string title = string.Empty;
            string message = string.Empty;

            // CREATE and EDIT share the upload text; MOVE and COPY have their own. Any other
            // action is logged and no balloon is shown, unlike the access policy handler, which
            // shows empty text.
            if (action == "CREATE" || action == "EDIT")
            {
                title = Resources.InformationBarrierPolicyCannotUploadItemNotificationTitle;
                message = StringUtils.SafeFormat(
                    Resources.InformationBarrierPolicyCannotUploadItemNotificationMessage, name);
            }
            else if (action == "MOVE")
            {
                title = Resources.InformationBarrierPolicyCannotMoveItemNotificationTitle;
                message = StringUtils.SafeFormat(
                    Resources.InformationBarrierPolicyCannotMoveItemNotificationMessage, name);
            }
            else if (action == "COPY")
            {
                title = Resources.InformationBarrierPolicyCannotCopyItemNotificationTitle;
                message = StringUtils.SafeFormat(
                    Resources.InformationBarrierPolicyCannotCopyItemNotificationMessage, name);
            }
            else
            {
                Logger.Warning("Action " + action + " not mapped to information barrier notification.");
                return;
            }

            TrayIcon.ShowNotification(title, message, NIIFFlags.NIIF_WARNING);
        }

        private void HandleLogsSentNotification()
        {
            // Empty Title as user doesn't want it to display.
            string title = string.Empty;
            // Fixed informational text; nothing from the sender is used.
            string message = Resources.LogsSentNotificationMessage;
            NIIFFlags notificationFlag = NIIFFlags.NIIF_INFO;

            TrayIcon.ShowNotification(title, message, notificationFlag);
        }

        /// <summary>
        /// Informational balloon naming the item that was sent.
        /// </summary>
        private void HandleSendToMilarenSignInitiatedNotification(Dictionary<string, string> data)
        {
            Logger.Info("data: " + data.ToDebugString());

            //Name to be shown in the notification
            string name = string.Empty;
            try
            {
                name = data["name"];
            }
            catch (Exception exception)
            {
                Logger.LogException(Logger.LogLevel.Error, exception);
                return;
            }

            string title = Resources.SendToMilarenSignInitiatedNotificationTitle;
            string message = StringUtils.SafeFormat(Resources.SendToMilarenSignInitiatedNotificationMessage, name);
            NIIFFlags notificationFlag = NIIFFlags.NIIF_INFO;
            TrayIcon.ShowNotification(title, message, notificationFlag);
        }

        /// <summary>
        /// Informational notice naming the item being hidden.
        /// </summary>
        private void HandleHideItemInProgressNotification(Dictionary<string, string> data)
        {
            Logger.Info("data: " + data.ToDebugString());

            //Name to be shown in the notification
            string name = string.Empty;
            try
            {
                name = data["name"];
            }
            catch (Exception exception)
            {
                Logger.LogException(Logger.LogLevel.Error, exception);
                return;
            }

            string title = Resources.HideItemInProgressNotificationTitle;
            string message = StringUtils.SafeFormat(Resources.HideItemInProgressNotificationMessage, name);
            NIIFFlags notificationFlag = NIIFFlags.NIIF_INFO;
            TrayIcon.ShowNotification(title, message, notificationFlag);
        }

        /// <summary>
        /// Informational notice naming the item that was hidden.
        /// </summary>
        private void HandleHideItemCompletedNotification(Dictionary<string, string> data)
        {
            Logger.Info("data: " + data.ToDebugString());

            //Name to be shown in the notification
            string name = string.Empty;
            try
            {
                name = data["name"];
            }
            catch (Exception exception)
            {
                Logger.LogException(Logger.LogLevel.Error, exception);
                return;
            }

            string title = Resources.HideItemCompletedNotificationTitle;
            string message = StringUtils.SafeFormat(Resources.HideItemCompletedNotificationMessage, name);
            NIIFFlags notificationFlag = NIIFFlags.NIIF_INFO;
            TrayIcon.ShowNotification(title, message, notificationFlag);
        }

        /// <summary>
        /// The reminder is a dialog that PopupDialogManager shows or queues. It carries the current
        /// HideUnhidePreferencesRequested delegate, which is null if nobody has subscribed.
        /// </summary>
        private void HandleHideUnhideFeatureReminderNotification()
        {
            Logger.Info("Showing user the hide/unhide feature reminder");

            PopupDialogManager.ShowOrQueueDialog(new HideUnhideReminderNotification(HideUnhidePreferencesRequested));
        }

        /// <summary>
        /// Fixed informational text; no data is passed in.
        /// </summary>
        private void HandleLoginCompleteNotification()
        {
            Logger.Enter();

            string title = Resources.LoginCompleteNotificationTitle;
            string message = Resources.LoginCompleteNotificationMessage;
            TrayIcon.ShowNotification(title, message, NIIFFlags.NIIF_INFO);
        }

        /// <summary>
        /// Both keys are required. Only the exact lower-case value "folder" selects the folder
        /// text; any other item_type, including "Folder", uses the file text.
        /// </summary>
        private void HandleConflictWithHiddenItemResolvedNotification(Dictionary<string, string> data)
        {
            Logger.Info("data: " + data.ToDebugString());

            string newName = string.Empty;
            string itemType = string.Empty;

            try
            {
                newName = data["newname"];
                itemType = data["item_type"];
            }
            catch (Exception ex)
            {
                Logger.LogException(Logger.LogLevel.Error, ex);
                return;
            }

            if (itemType == "folder")
            {
                TrayIcon.ShowNotification(
                            Resources.ConflictWithHiddenItemResolvedNotificationTitleFolder,
                            StringUtils.SafeFormat(Resources.ConflictWithHiddenItemResolvedNotificationMessageFolder, newName),
                            NIIFFlags.NIIF_INFO);
            }
            else
            {
                TrayIcon.ShowNotification(
                            Resources.ConflictWithHiddenItemResolvedNotificationTitleFile,
                            StringUtils.SafeFormat(Resources.ConflictWithHiddenItemResolvedNotificationMessageFile, newName),
                            NIIFFlags.NIIF_INFO);
            }
        }

        /// <summary>
        /// Reuses the singular hide-failure title with the item name but a message specific to
        /// problem items. It is shown at once, not debounced like HandleHideItemFailedNotification.
        /// </summary>
        private void HandleHideItemFailedProblemItemNotification(Dictionary<string, string> data)
        {
            Logger.Info("data: " + data.ToDebugString());

            //Name to be shown in the notification
            string name = string.Empty;
            try
            {
                name = data["name"];
            }
            catch (Exception exception)
            {
                Logger.LogException(Logger.LogLevel.Error, exception);
                return;
            }

            string title = StringUtils.SafeFormat(Resources.HideItemFailedNotificationTitle_1, name);
            string message = Resources.HideItemFailedProblemItemNotificationMessage;
            NIIFFlags notificationFlag = NIIFFlags.NIIF_WARNING;
            TrayIcon.ShowNotification(title, message, notificationFlag);

        }

        /// <summary>
        /// The count goes into the plural title as the raw string, without parsing.
        /// </summary>
        private void HandleHideItemMultipleFailedProblemItemsNotification(Dictionary<string, string> data)
        {
            Logger.Info("data: " + data.ToDebugString());

            //Count of problem items
            string count = string.Empty;
            try
            {
                count = data["count"];
            }
            catch (Exception exception)
            {
                Logger.LogException(Logger.LogLevel.Error, exception);
                return;
            }

            string title = StringUtils.SafeFormat(Resources.HideItemFailedNotificationTitle_N, count);
            string message = Resources.HideItemMultipleFailedProblemItemsNotificationMessage;
            NIIFFlags notificationFlag = NIIFFlags.NIIF_WARNING;
            TrayIcon.ShowNotification(title, message, notificationFlag);
        }

        /// <summary>
        /// Warning naming the subfolder whose ownership changed.
        /// </summary>
        private void HandleCollaboratedSubfolderOwnershipChangeNotification(Dictionary<string, string> data)
        {
            Logger.Info("data: " + data.ToDebugString());

            //Name to be shown in the notification
            string name = string.Empty;
            try
            {
                name = data["name"];
            }
            catch (Exception exception)
            {
                Logger.LogException(Logger.LogLevel.Error, exception);
                return;
            }

            string title = StringUtils.SafeFormat(Resources.CollaboratedSubfolderOwnershipChangeTitle);
            string message = StringUtils.SafeFormat(Resources.CollaboratedSubfolderOwnershipChangeNotificationMessage, name);
            NIIFFlags notificationFlag = NIIFFlags.NIIF_WARNING;
            TrayIcon.ShowNotification(title, message, notificationFlag);
        }

        /// <summary>
        /// Every value in the data becomes part of the list, whatever its key. Two values such as
        /// a.docx and b.pdf are joined into one string with ",&lt;br&gt;" between them. The title
        /// gets the feature name; the message gets the product name, the feature name and that
        /// list.
        /// </summary>
        private void HandleAskMilarenAiProblemItemsNotification(Dictionary<string, string> data)
        {
            Logger.Info("data: " + data.ToDebugString());

            //collection of file names to be shown in the notification
            string itemList = string.Empty;
            try
            {
                itemList = string.Join(",<br>", data.Values);
            }
            catch (Exception exception)
            {
                // Unlike the other handlers, a failure here is logged at Fatal level.
                Logger.LogException(Logger.LogLevel.Fatal, exception);
                return;
            }

            string title = StringUtils.SafeFormat(Resources.AskMilarenAiProblemItemsTitle, Resources.MilarenAIFeatureName);
            string message = StringUtils.SafeFormat(
                        Resources.AskMilarenAiProblemItemsMessage,
                        Resources.ProductName,
                        Resources.MilarenAIFeatureName,
                        itemList);
            NIIFFlags notificationFlag = NIIFFlags.NIIF_WARNING;
            TrayIcon.ShowNotification(title, message, notificationFlag);
        }

        #endregion

        #region notification debounce delay constants

        /// <summary>
        /// The four upload and problem-item timers wait 2 seconds, the hide and unhide failure
        /// timers 10 seconds, and the summary timer 120 seconds.
        /// </summary>
        private static readonly TimeSpan NewProblemItemNotificationDelayTimeSpan = TimeSpan.FromSeconds(2);
        private static readonly TimeSpan NewUploadProblemItemsNotificationDelayTimeSpan = TimeSpan.FromSeconds(2);
        private static readonly TimeSpan TooLargeNotificationDelayTimeSpan = TimeSpan.FromSeconds(2);
        private static readonly TimeSpan QuotaExceededNotificationDelayTimeSpan = TimeSpan.FromSeconds(2);
        private static readonly TimeSpan HideItemFailedNotificationDelayTimeSpan = TimeSpan.FromSeconds(10);
        private static readonly TimeSpan UnhideItemFailedNotificationDelayTimeSpan = TimeSpan.FromSeconds(10);
        private static readonly TimeSpan SummaryUploadFailureNotificationTimeSpan = TimeSpan.FromSeconds(120);

        #endregion

        #region member variables

        /// <summary>
        /// Shared by all debounce_key notifications, which are told apart by the "type:key" string
        /// built in ShowNotificationCallback; built with a 10-second span.
        /// </summary>
        private Cooldown notificationCooldown = new Cooldown(TimeSpan.FromSeconds(10));

        /// <summary>
        /// One timer per debounced kind, each paired with its own count and list below; the
        /// callback passed to DispatchStart decides what is shown.
        /// </summary>
        private DebounceTimer newProblemItemNotificationTimer = new DebounceTimer(
            NewProblemItemNotificationDelayTimeSpan);

        private DebounceTimer newUploadProblemItemsNotificationTimer = new DebounceTimer(
            NewUploadProblemItemsNotificationDelayTimeSpan);

        private DebounceTimer tooLargeNotificationTimer = new DebounceTimer(
            TooLargeNotificationDelayTimeSpan);

        private DebounceTimer quotaExceededNotificationTimer = new DebounceTimer(
            QuotaExceededNotificationDelayTimeSpan);

        private DebounceTimer hideItemFailedNotificationTimer = new DebounceTimer(
            HideItemFailedNotificationDelayTimeSpan);

        private DebounceTimer unhideItemFailedNotificationTimer = new DebounceTimer(
            UnhideItemFailedNotificationDelayTimeSpan);

        /// <summary>
        /// Started once in the constructor and disposed by its own callback.
        /// </summary>
        private DebounceTimer summaryUploadFailureNotificationTimer = new DebounceTimer(
                    SummaryUploadFailureNotificationTimeSpan);

        /// <summary>
        /// Running total of the sent counts. It can differ from the list length, because each
        /// message contributes its own count.
        /// </summary>
        private int newProblemItemDebounceCount;
        /// <summary>
        /// Names in arrival order; only the first is shown, in the singular balloon.
        /// </summary>
        private List<string> newProblemItemDebounceCollection = new List<string>();

        private int newUploadProblemItemsDebounceCount;
        /// <summary>
        /// Handed to PersistentNotification when the upload problem popup is built.
        /// </summary>
        private List<string> newUploadProblemItemsDebounceCollection = new List<string>();

        private int tooLargeDebounceCount;
        private List<string> tooLargeDebounceCollection = new List<string>();

        private int quotaExceededDebounceCount;
        private List<string> quotaExceededDebounceCollection = new List<string>();

        /// <summary>
        /// Increases by one per hide-failure message, independent of whether a name was added.
        /// </summary>
        private int hideItemFailedDebounceCount;
        private List<string> hideItemFailedDebounceCollection = new List<string>();

        /// <summary>
        /// The unhide kind keeps only a count; there is no matching name list.
        /// </summary>
        private int unhideItemFailedDebounceCount;
        #endregion
    }
}
