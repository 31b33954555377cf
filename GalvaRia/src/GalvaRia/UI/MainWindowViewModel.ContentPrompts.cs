/*
 * Shows the dialogs that other processes ask for over IPC and tracks unhide operations. Prompt
 * handlers read required keys from the request's data dictionary and log and return early when a
 * key is missing. They build a title and message from Resources and show a PromptDlg, queue the
 * prompt, or hand it to a singleton dialog; some reply through IPC.ShowPromptResponse. The
 * preserved-content and reset dialogs can store a path in the static
 * showPreservedContentInExplorerPath, which the public ShowPreservedContentInExplorer() later
 * opens and clears. Unhide tracking works in three steps: SendGetFolderChildrenRequest issues a
 * request, EndGetFolderChildrenRequest adds each reply to a tracker found through
 * milarenIdToOperationId and unhideOperations, and CompleteUnhideOperation runs once every sent
 * request has been answered.
 */
#region

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Windows;
using GalvaRia.Properties;
using BelleLin;
using GalvaRia.Model;
using Shared;
using Shared.UI;
using Utilities;
using Logger = Shared.Logger;
using Window = System.Windows.Window;

#endregion

namespace GalvaRia.UI
{
    internal sealed partial class MainWindowViewModel : NotifyPropertyChangedBase, IDisposable
    {
        /// <summary>
        /// Shows a dialog with a Learn More button and an OK default, and opens the URL in the
        /// system browser only when Learn More (Button1) was chosen.
        /// </summary>
        private void ShowPromptWithExternalLink(int requestId, string title, string message, string url)
        {
            var result = PromptDlg.Show(message,
                                        title,
                                        button1: Resources.LearnMoreButton,
                                        defaultButton: Resources.OKButton);

            // Any other result, including the default OK, skips the browser and goes straight to
            // the reply.
            if (result.ButtonClicked == PromptDlg.PromptResult.Button.Button1)
            {
                var browser = new OpenInSystemBrowser();
                browser.OpenUrl(url, BelleLin.OpenUrlActionType.ResolveAndOpen);
            }

            // The reply "ok" is sent whichever button was pressed, once PromptDlg.Show has
            // returned.
            IPC.ShowPromptResponse(requestId, "ok");
        }

        /// <summary>
        /// Returns the name of the last login flow recorded by LoginDialog, or an empty string with
        /// a warning when that value is null or empty.
        /// </summary>
        private string LastUsedLoginFlowCallback()
        {
            Logger.Info($"LastFlowUsed: {LoginDialog.LastFlowUsed}");
            if (!string.IsNullOrEmpty(LoginDialog.LastFlowUsed))
            {
                return LoginDialog.LastFlowUsed;
            }
            Logger.Warning(
                $"LastUsedLoginFlowCallback called while no login flow used.");
            return string.Empty;
        }

        /// <summary>
        /// Reads the version from WebView2Checker. Only a FileNotFoundException is caught; it is
        /// logged and turned into an empty string, and any other exception reaches the caller.
        /// </summary>
        private string WebView2VersionCallback()
        {
            try
            {
                return WebView2Checker.Version;
            }
            catch (FileNotFoundException)
            {
                Logger.Warning("WebView2 DLLs are not loaded properly, probably 32 bit OS is used.");
            }

            return string.Empty;
        }

        /// <summary>
        /// Opens the path that an earlier preserved-content or reset dialog stored when Button1 was
        /// chosen, then clears it. A second call does nothing until a dialog stores a new path,
        /// because the private overload ignores an empty path.
        /// </summary>
        public static void ShowPreservedContentInExplorer()
        {
            ShowPreservedContentInExplorer(showPreservedContentInExplorerPath);
            showPreservedContentInExplorerPath = string.Empty;
        }

        /// <summary>
        /// Opens the parent folder of the given path and passes the path as the second argument. A
        /// null or empty path is skipped.
        /// </summary>
        private static void ShowPreservedContentInExplorer(string path)
        {
            if (!string.IsNullOrEmpty(path))
            {
                PathUtils.OpenAnyPath(Directory.GetParent(path).FullName, path);
            }
        }

        /// <summary>
        /// If "path" is missing, the indexer throws KeyNotFoundException; it is logged and the
        /// method returns before any dialog, metric or ShowPromptResponse.
        /// </summary>
        private void ShowPreservedUnsyncedContentPrompt(int requestId, Dictionary<String, string> data)
        {
            string path = string.Empty;

            try
            {
                path = data["path"];
            }
            catch (Exception e)
            {
                Logger.LogException(Logger.LogLevel.Error, e);
                return;
            }

            // Set to true by either route that shows the files, the handler or Button1. The lambda
            // captures it, so it must be declared before the dialog is shown.
            bool showPreservedFiles = false;
            var subtitle = Resources.PreserveDlgHeader;
            // Positional arguments: the eighth is the open-button text, the tenth is Done, and the
            // last is a handler. Whenever PromptDlg invokes that handler, it opens the folder at
            // once and records that the files were shown.
            var result = PromptDlg.Show(
                StringUtils.SafeFormat(Resources.PreserveDlgLink, Resources.ProductName, path),
                null,
                subtitle,
                null,
                false,
                null,
                false,
                Resources.PreserveDlgOpenButton,
                null,
                Resources.DoneButton,
                false,
                false,
                (s, e) =>
                {
                    showPreservedFiles = true;
                    ShowPreservedContentInExplorer(path);
                });

            // Button1 does not open the folder here. It only stores the path for a later
            // ShowPreservedContentInExplorer() call.
            if (result.ButtonClicked == PromptDlg.PromptResult.Button.Button1)
            {
                showPreservedFiles = true;
                showPreservedContentInExplorerPath = path;
            }

            // Status is "show_files" if either route ran and "ok" otherwise. One count metric is
            // sent for each dialog, followed by the "OK" reply.
            var metricData = new Dictionary<string, string> { { "status", showPreservedFiles  ? "show_files" : "ok" } };
            IPC.SendCountMetric(MetricInputSourcePreserveDialogWithPath, 1, metricData);
            IPC.ShowPromptResponse(requestId, "OK");
        }

        /// <summary>
        /// silent is true only when "reset_type" is present and equals "silent" ignoring case, so
        /// "SILENT" counts while a missing key or "normal" does not. isPreserved chooses between a
        /// dialog that names the path and offers an open button, and a Done-only dialog.
        /// </summary>
        private void ShowResetContentPrompt(int requestId, Dictionary<String, string> data, bool isPreserved)
        {
            bool silent = data.TryGetValue("reset_type", out string resetType) && string.Equals(resetType, "silent", StringComparison.OrdinalIgnoreCase);

            string promptMessage;
            if (isPreserved)
            {
                string path = string.Empty;
                try
                {
                    // Needed only in the preserved branch. A missing key logs the exception and
                    // returns without a reply.
                    path = data["path"];
                }
                catch (Exception e)
                {
                    Logger.LogException(Logger.LogLevel.Error, e);
                    return;
                }

                // The silent text also takes the company name and the path. The non-silent text is
                // the same link message used by the preserved-content dialog.
                if (silent)
                {
                    promptMessage = StringUtils.SafeFormat(Resources.SilentRemoteResetContentPreservedDlgMessage, Resources.ProductName, Resources.CompanyName, path);
                }
                else
                {
                    promptMessage = StringUtils.SafeFormat(Resources.PreserveDlgLink, Resources.ProductName, path);
                }

                // SafeFormat is called with no format arguments, so the header goes through the
                // same formatting helper as the message.
                var subtitle = StringUtils.SafeFormat(Resources.ResetDlgHeader);

                var result = PromptDlg.Show(
                    promptMessage,
                    null,
                    subtitle,
                    null,
                    false,
                    null,
                    false,
                    StringUtils.SafeFormat(Resources.PreserveDlgOpenButton),
                    null,
                    Resources.DoneButton,
                    false,
                    false,
                    (s, e) =>
                    {
                        ShowPreservedContentInExplorer(path);
                    });

                // As in the preserved-content dialog, Button1 only stashes the path for
                // ShowPreservedContentInExplorer().
                if (result.ButtonClicked == PromptDlg.PromptResult.Button.Button1)
                {
                    showPreservedContentInExplorerPath = path;
                }
            }
            else
            {
                if (silent)
                {
                    promptMessage = StringUtils.SafeFormat(Resources.SilentRemoteResetContentNotPreservedDlgMessage, Resources.ProductName);
                }
                else
                {
                    promptMessage = StringUtils.SafeFormat(Resources.ResetNoPreservationDlgInfo);
                }

                var subtitle = StringUtils.SafeFormat(Resources.ResetDlgHeader);

                // No open button and no handler are given, and the result is ignored because Done
                // is the only choice.
                PromptDlg.Show(
                    promptMessage,
                    null,
                    subtitle,
                    null,
                    false,
                    null,
                    false,
                    null,
                    null,
                    Resources.DoneButton,
                    false,
                    false,
                    null);
            }

            // Reached by both branches unless the preserved branch returned early on a missing
            // path.
            IPC.ShowPromptResponse(requestId, "OK");
        }

        /// <summary>
        /// Asks for a folder's children and ignores the return code and the fetch-required flag in
        /// the callback. The captured id is passed on, so the reply can be matched. The folder must
        /// already be mapped in milarenIdToOperationId when the reply arrives, or
        /// EndGetFolderChildrenRequest drops the results with a warning.
        /// </summary>
        internal void SendGetFolderChildrenRequest(GalvaRia.Model.ItemIdentifier milarenItemId)
        {
            IPC.GetFolderChildren(
                milarenItemId,
                (requestId, ignoredReturnCode, receivedResults, ignoredMilarenFolderFetchWasRequired) => EndGetFolderChildrenRequest(requestId, milarenItemId, receivedResults));
        }

        private void EndGetFolderChildrenRequest(
            int requestId,
            GalvaRia.Model.ItemIdentifier milarenFolderId,
            IEnumerable<FolderTreeViewItem> receivedResults)
        {
            Logger.Info($"Handling GetFolderChildren response, request id: {requestId}, for Milaren folder id: {milarenFolderId}");

            // Two lookups: folder id to operation id, then operation id to tracker. A reply for a
            // folder whose operation has already completed fails here, because completion removes
            // its mappings.
            if (!milarenIdToOperationId.TryGetValue(milarenFolderId.Id, out Guid operationId))
            {
                Logger.Warning("No UnhideOperation found for milarenId=" + milarenFolderId.Id);
                return;
            }

            if (!unhideOperations.TryGetValue(operationId, out UnhideOperationTracker unhide))
            {
                Logger.Warning($"No UnhideOperation found for operationId={operationId}");
                return;
            }

            // The counter is raised before the results are appended, and the operation completes
            // when completed equals sent. For example, with 3 requests sent, the first two replies
            // only accumulate and the third makes 3 == 3 and triggers completion.
            unhide.IncrementRequestsCompleted();
            unhide.FolderChildrenResults.AddRange(receivedResults);

            if (unhide.FolderChildrenRequestsCompleted == unhide.FolderChildrenRequestsSent)
            {
                CompleteUnhideOperation(operationId);
            }
        }

        /// <summary>
        /// Converts the item's PathIds into the first list of ids. The collected children, except
        /// folders whose id is among those PathIds, become the second list. The item's own id is
        /// the third. All three go to WriteHiddenStatesSyncNoMetrics; then the item is marked not
        /// hidden, the timer is stopped, the metric is sent, and the tracking is removed.
        /// </summary>
        private void CompleteUnhideOperation(Guid operationId)
        {
            if (!unhideOperations.TryGetValue(operationId, out UnhideOperationTracker unhideOperation))
            {
                Logger.Warning($"No UnhideOperation found for operationId={operationId}");
                return;
            }

            var mixedFolderIdsToProcess = unhideOperation.ItemToUnhide.PathIds.Select(id => GalvaRia.Model.ItemIdentifier.Convert(id)).ToList();

            // Lazy projection: Contains below enumerates it again for each child, so the cost
            // grows with children times path length.
            var newMixedItemsStrIds = mixedFolderIdsToProcess.Select(x => x.Id);

            // Only folders are filtered out. A non-folder child whose id matches a path id stays
            // in the list.
            var newMilarenItemsToProcess = unhideOperation.FolderChildrenResults
                .Where(
                    (child) => !(child.IsFolder && newMixedItemsStrIds.Contains(child.ID.Id)))
                .Select(
                    (child) => GalvaRia.Model.ItemIdentifier.Convert(child.ID))
                .ToList();

            // Holds only the unhidden item's own id, converted to the BelleLin identifier type,
            // and is passed as the third argument.
            var itemsToHideNow = new List<BelleLin.ItemIdentifier>() { GalvaRia.Model.ItemIdentifier.Convert(unhideOperation.ItemToUnhide.ID) };

            IPC.WriteHiddenStatesSyncNoMetrics(newMilarenItemsToProcess, mixedFolderIdsToProcess, itemsToHideNow);
            unhideOperation.ItemToUnhide.IsHidden = false;
            unhideOperation.Timer.Stop();

            // The count is children kept plus path ids. For example, with 2 PathIds and 5
            // children, one of them a folder on that path, the count is 4 + 2 = 6.
            SendUnhideItemFromSearchMetrics(
                unhideOperation.ItemToUnhide,
                unhideOperation.Timer.Elapsed,
                newMilarenItemsToProcess.Count + mixedFolderIdsToProcess.Count);

            unhideOperations.Remove(operationId);

            // Every folder key that points to this operation is collected into a list first,
            // because the dictionary cannot be changed while its keys are being enumerated.
            var sharedFolderIdsToRemove = milarenIdToOperationId.Keys.Where(key => milarenIdToOperationId[key] == operationId).ToList();
            foreach (var folderId in sharedFolderIdsToRemove)
            {
                milarenIdToOperationId.Remove(folderId);
            }

            Logger.Info($"Removing operation and associated folder tracking with operationId={operationId}");
        }

        /// <summary>
        /// Requires "unique_item_id" and "name". The prompt type selects the title and message, and
        /// any type not listed throws InvalidEnumArgumentException after the data has been read.
        /// </summary>
        private void HandleReadonlyPrompts(GalvaRia.Model.PromptType promptType, Dictionary<String, string> data)
        {
            Logger.Info($"type: {promptType}, data: {data.ToDebugString()}");
            string uniqueId = string.Empty;
            string name = string.Empty;
            try
            {
                uniqueId = data["unique_item_id"];
                name = data["name"];
            }
            catch (Exception e)
            {
                Logger.LogException(Logger.LogLevel.Error, e);
                return;
            }

            var title = string.Empty;
            var message = string.Empty;

            switch (promptType)
            {
                case GalvaRia.Model.PromptType.ReadonlyEditRecovery:
                    title = Resources.ReadonlyEditRecoveryPromptTitle;
                    message = StringUtils.SafeFormat(Resources.ReadonlyEditRecoveryPromptMessage, name, Resources.ServiceName);
                    break;

                case GalvaRia.Model.PromptType.ReadonlyEditRecoveryFailureOpenFileHandle:
                    title = Resources.ReadonlyEditRecoveryFailureOpenFileHandlePromptTitle;
                    message = StringUtils.SafeFormat(Resources.ReadonlyEditRecoveryFailureOpenFileHandlePromptMessage, name, Resources.ServiceName);
                    break;

                case GalvaRia.Model.PromptType.ReadonlyMoveRecoveryFailureOpenFileHandle:
                    title = Resources.ReadonlyMoveRecoveryFailureOpenFileHandlePromptTitle;
                    message = StringUtils.SafeFormat(Resources.ReadonlyMoveRecoveryFailureOpenFileHandlePromptMessage, name);
                    break;

                case GalvaRia.Model.PromptType.ReadonlyRenameRecoveryFailureOpenFileHandle:
                    title = Resources.ReadonlyRenameRecoveryFailureOpenFileHandlePromptTitle;
                    message = StringUtils.SafeFormat(Resources.ReadonlyRenameRecoveryFailureOpenFileHandlePromptMessage, name);
                    break;

                case GalvaRia.Model.PromptType.ReadonlyMoveRecoveryFailureSourceParentDeleted:
                    title = Resources.ReadonlyMoveRecoveryFailureSourceParentDeletedPromptTitle;
                    message = StringUtils.SafeFormat(Resources.ReadonlyMoveRecoveryFailureSourceParentDeletedPromptMessage, name, Resources.ServiceName);
                    break;

                default:
                    throw new InvalidEnumArgumentException();
            }

            var info = new PromptDlg.PromptInfo() { Title = title, Message = message };

            // The cookie combines the prompt type and the item id, so the same item can have one
            // entry per prompt type in readonlyPromptQueue.
            var cookie = promptType.ToString() + ":" + uniqueId;
            // The metric is sent only when Show returns true. A count of 1 sends nothing, 3 sends
            // READONLY_MODAL_QUEUE_COUNT_2, 11 sends READONLY_MODAL_QUEUE_COUNT_10, and 12 or more
            // sends the OVER_10 metric.
            if (readonlyPromptQueue.Show(info, cookie))
            {
                var prompts = readonlyPromptQueue.Count;
                if (prompts > 11)
                {
                    IPC.SendCountMetric("READONLY_MODAL_QUEUE_COUNT_OVER_10");
                }
                else if (prompts > 1)
                {
                    IPC.SendCountMetric($"READONLY_MODAL_QUEUE_COUNT_{prompts - 1}");
                }
            }
        }

        /// <summary>
        /// Requires "unique_item_id", "name" and "policytype". The policy type chooses a text
        /// family, and the prompt type chooses the move-failure variant within it.
        /// </summary>
        private void HandleForbiddenByAccessPolicyPrompts(GalvaRia.Model.PromptType promptType, Dictionary<String, string> data)
        {
            Logger.Info($"type: {promptType}, data: {data.ToDebugString()}");
            string uniqueId = string.Empty;
            string name = string.Empty;
            string policytype = string.Empty;
            try
            {
                uniqueId = data["unique_item_id"];
                name = data["name"];
                policytype = data["policytype"];
            }
            catch (Exception e)
            {
                Logger.LogException(Logger.LogLevel.Error, e);
                return;
            }

            var title = string.Empty;
            var message = string.Empty;

            // Matching is exact and case-sensitive. An unlisted policy type, or a prompt type
            // outside the two move-failure cases, leaves title and message empty, and the prompt
            // is still queued without an exception.
            switch (policytype)
            {
                case "SHIELD_CLASSIFICATION":
                    switch (promptType)
                    {
                        case GalvaRia.Model.PromptType.ForbiddenByAccessPolicyMoveRecoveryFailureOpenFileHandle:
                            title = Resources.ShieldClassificationPolicyMoveRecoveryFailureOpenFileHandlePromptTitle;
                            message = StringUtils.SafeFormat(Resources.ShieldClassificationPolicyMoveRecoveryFailureOpenFileHandlePromptMessage, name);
                            break;

                        case GalvaRia.Model.PromptType.ForbiddenByAccessPolicyMoveRecoveryFailureSourceParentDeleted:
                            title = Resources.ShieldClassificationPolicyMoveRecoveryFailureSourceParentDeletedPromptTitle;
                            message = StringUtils.SafeFormat(Resources.ShieldClassificationPolicyMoveRecoveryFailureSourceParentDeletedPromptMessage, name);
                            break;
                    }
                    break;
                case "SHIELD_MALICIOUS_CONTENT":
                    switch (promptType)
                    {
                        case GalvaRia.Model.PromptType.ForbiddenByAccessPolicyMoveRecoveryFailureOpenFileHandle:
                            title = Resources.ShieldMaliciousPolicyMoveRecoveryFailureOpenFileHandlePromptTitle;
                            message = StringUtils.SafeFormat(Resources.ShieldMaliciousPolicyMoveRecoveryFailureOpenFileHandlePromptMessage, name);
                            break;

                        case GalvaRia.Model.PromptType.ForbiddenByAccessPolicyMoveRecoveryFailureSourceParentDeleted:
                            title = Resources.ShieldMaliciousPolicyMoveRecoveryFailureSourceParentDeletedPromptTitle;
                            message = StringUtils.SafeFormat(Resources.ShieldMaliciousPolicyMoveRecoveryFailureSourceParentDeletedPromptMessage, name);
                            break;
                    }
                    break;
                case "UNKNOWN":
                    switch (promptType)
                    {
                        case GalvaRia.Model.PromptType.ForbiddenByAccessPolicyMoveRecoveryFailureOpenFileHandle:
                            title = Resources.UnknownPolicyMoveRecoveryFailureOpenFileHandlePromptTitle;
                            message = StringUtils.SafeFormat(Resources.UnknownPolicyMoveRecoveryFailureOpenFileHandlePromptMessage, name);
                            break;

                        case GalvaRia.Model.PromptType.ForbiddenByAccessPolicyMoveRecoveryFailureSourceParentDeleted:
                            title = Resources.UnknownPolicyMoveRecoveryFailureSourceParentDeletedPromptTitle;
                            message = StringUtils.SafeFormat(Resources.UnknownPolicyMoveRecoveryFailureSourceParentDeletedPromptMessage, name);
                            break;
                    }
                    break;
            }

            var info = new PromptDlg.PromptInfo() { Title = title, Message = message };

            var cookie = promptType.ToString() + ":" + uniqueId;
            // Same cookie scheme as the read-only queue. The Show result is ignored, and no
            // queue-size metric is sent here.
            accessPolicyPromptQueue.Show(info, cookie);
        }

        /// <summary>
        /// In AutoUpdate silent mode, only the log lines are written. Otherwise the dialog is
        /// queued through SafeUIDispatcher.BeginInvoke, so this method returns without waiting for
        /// the user.
        /// </summary>
        private void HandleUpdateFailed(string message)
        {
            Logger.Info($"message: {message}");
            if (AutoUpdate.Silent)
            {
                Logger.Info($"AU silent mode so skipping displaying prompt");
                return;
            }

            SafeUIDispatcher.BeginInvoke(
                () =>
                {
                    Logger.Info($"Prompting user that AU failed");

                    var result = PromptDlg.Show(
                        message,
                        button1: Resources.UpdateFailedSendLogsButtonText,
                        button2: Resources.UpdateFailedDismissButtonText);

                    // Button1 sends feedback with logs, without preserving unsynced items, and
                    // tagged with the autoupdate-failure reason. Button2 only closes the dialog.
                    if (result.ButtonClicked == PromptDlg.PromptResult.Button.Button1)
                    {
                        Logger.Info("Requesting logs from user");
                        var fb = new GalvaRia.Model.Feedback(
                            sendLogs: true,
                            preserveUnsyncedItems: false);
                        SendFeedback(GalvaRia.Model.Feedback.Reason.AutoupdateFailure, fb);
                    }
                });
        }

        /// <summary>
        /// Requires "path". Both supported types reuse the one LockUnlockDlg from SingletonDialog,
        /// and requestId is handed to the dialog instead of being answered here. Any other type
        /// throws InvalidEnumArgumentException.
        /// </summary>
        private void HandleLockUnlockPrompts(int requestId, GalvaRia.Model.PromptType promptType, Dictionary<String, string> data)
        {
            var path = string.Empty;

            try
            {
                path = data["path"];
            }
            catch (Exception e)
            {
                Logger.LogException(Logger.LogLevel.Error, e);
                return;
            }

            var lockUnlockDialog = SingletonDialog<LockUnlockDlg>.Dialog();
            switch (promptType)
            {
                case GalvaRia.Model.PromptType.LockFile:
                    lockUnlockDialog.Show(LockUnlockDlgItem.DialogMode.LockFile, path, requestId);
                    break;

                case GalvaRia.Model.PromptType.FileLockedByCollaborator:
                    lockUnlockDialog.Show(LockUnlockDlgItem.DialogMode.FileLockedByCollaborator, path, requestId);
                    break;

                default:
                    throw new InvalidEnumArgumentException();
            }
        }

        /// <summary>
        /// Requires "name" and "errorcode". The message starts as the unknown-error text and is
        /// replaced only on an exact, case-sensitive code match, so any unlisted code keeps the
        /// unknown-error message.
        /// </summary>
        private void HandleSignatureRequestFailurePrompts(int requestId, Dictionary<String, string> data)
        {
            string name = string.Empty;
            string errorCode = string.Empty;
            try
            {
                name = data["name"];
                errorCode = data["errorcode"];
            }
            catch (Exception e)
            {
                Logger.LogException(Logger.LogLevel.Error, e);
                return;
            }

            var title = Resources.SignatureRequestFailurePromptTitle;
            var message = StringUtils.SafeFormat(Resources.SignatureRequestFailureUnknownErrorPromptMessage, name);

            switch (errorCode)
            {
                case "PROBLEM_OR_HIDDEN_ITEM":
                    message = StringUtils.SafeFormat(Resources.SignatureRequestFailureProblemOrHiddenItemPromptMessage, name);
                    break;
                case "APPARENTLY_NOT_YET_SYNCED":
                    message = StringUtils.SafeFormat(Resources.SignatureRequestFailureApparentlyNotSyncedYetPromptMessage, name);
                    break;
                case "NETWORK_COMMUNICATION_ERROR":
                    message = StringUtils.SafeFormat(Resources.SignatureRequestFailureNetworkCommunicationErrorPromptMessage, name);
                    break;
                case "PERMISSION_ERROR":
                    message = StringUtils.SafeFormat(Resources.SignatureRequestFailurePermissionErrorPromptMessage, name);
                    break;
                case "ITEM_DELETED":
                    message = StringUtils.SafeFormat(Resources.SignatureRequestFailureItemDeletedPromptMessage, name);
                    break;
                case "VERSION_MISMATCH":
                    message = StringUtils.SafeFormat(Resources.SignatureRequestFailureVersionMismatchPromptMessage, name);
                    break;
            }

            PromptDlg.Show(message, title);
        }

        /// <summary>
        /// Requires "name". The message is formatted with the file name and the service name under
        /// a fixed title.
        /// </summary>
        private void HandleStaleOfficeFilePrompt(int requestId, Dictionary<String, string> data)
        {
            string name = string.Empty;
            try
            {
                name = data["name"];
            }
            catch (Exception e)
            {
                Logger.LogException(Logger.LogLevel.Error, e);
                return;
            }

            PromptDlg.Show(
                StringUtils.SafeFormat(Resources.StaleOfficeFilePromptMessage, name, Resources.ServiceName),
                Resources.StaleOfficeFilePromptTitle);
        }
    }
}
