/*
 * Turns prompt requests, each a request id plus a string dictionary, into dialogs and reports the
 * user's choice back through IPC.ShowPromptResponse under the same id. Some handlers block on
 * PromptDlg.Show and answer at once. Others hand a PromptInfo and a callback to
 * syncConfirmationPromptQueue, keyed by the PromptType name and unique_item_id, and the callback
 * sends the answer. Parameters are checked first, and a missing one is logged and ends the handler
 * with no prompt and no response. The same part also builds transfer lists and counts from
 * IPC.FileTransfers snapshots, runs a self-rescheduling refresh of the transfer list, routes quit
 * requests by reason, and backs several search, hide and problem-item commands.
 */
namespace GalvaRia.UI
{
    using GalvaRia.Model;
    using Shared;
    using Shared.UI;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    /// <summary>
    /// Describes the View's bindable actions.
    /// </summary>
    internal sealed partial class MainWindowViewModel : NotifyPropertyChangedBase, IDisposable
    {
        /// <summary>
        /// Handler for the OpeningDefaultBrowserFailure prompts.
        /// </summary>
        /// <param name="requestId"></param>
        /// <param name="data"></param>
        private void HandleOpeningDefaultBrowserFailurePrompts(int requestId, Dictionary<string, string> data)
        {
            // Starts empty so the variable is definitely assigned; a failed lookup returns before
            // the switch, so this empty value never reaches it.
            string context = string.Empty;

            try
            {
                // The dictionary indexer throws when the key is absent, and the catch then logs
                // and leaves without showing any dialog.
                context = data["context"];
            }
            catch (Exception e) // Null handled by the Creator class
            {
                Logger.LogException(Logger.LogLevel.Error, e);
                return;
            }

            // The match is exact and case-sensitive. Only the external-browser message takes a
            // format argument, the service name.
            switch (context)
            {
                case "EXTERNAL_BROWSER_LOGIN":
                    PromptDlg.Show(StringUtils.SafeFormat(Properties.Resources.OpeningDefaultBrowserExternalBrowserLoginFailureMessage, Properties.Resources.ServiceName), Properties.Resources.OpeningDefaultBrowserExternalBrowserLoginFailureTitle);
                    break;
                case "GENERIC":
                    PromptDlg.Show(Properties.Resources.OpeningDefaultBrowserGenericFailureMessage, Properties.Resources.OpeningDefaultBrowserGenericFailureTitle);
                    break;
                default:
                    // Any other value, for example "generic" in lower case, throws out of the
                    // handler instead of being logged like a missing key.
                    throw new InvalidEnumArgumentException();
            }
        }

        /// <summary>
        /// Handler for the OpenWithAppFailedPrompt
        /// </summary>
        /// <param name="data"></param>
        private void HandleOpenWithAppFailedPrompt(Dictionary<string, string> data)
        {
            string appDisplayName = string.Empty;

            try
            {
                // This one value fills both the message template and the title template below.
                appDisplayName = data["app_display_name"];
            }
            catch (Exception e) // Null handled by the Creator class
            {
                Logger.LogException(Logger.LogLevel.Error, e);
                return;
            }

            string message = StringUtils.SafeFormat(Properties.Resources.OpenWithAppFailedPromptMessage, appDisplayName);
            string title = StringUtils.SafeFormat(Properties.Resources.OpenWithAppFailedPromptTitle, appDisplayName);

            PromptDlg.Show(message, title);
        }

        /// <summary>
        /// Shows the UserIdChanged prompt to the user and sends the appropriate response
        /// </summary>
        /// <param name="requestId"></param>
        /// <param name="data"></param>
        private void HandleUserIdChanged(int requestId, Dictionary<string, string> data)
        {
            string username = string.Empty;

            try 
            {
                // Without a username there is no prompt and no reply, so the requester receives
                // neither "logout" nor "quit" for this id.
                username = data["username"];
            }
            catch (Exception e) // Null handled by the Creator class
            {
                Logger.LogException(Logger.LogLevel.Error, e);
                return;
            }

            string msg = StringUtils.SafeFormat(Properties.Resources.UserIdChangedMessageFormat, username);

            // The logout label is built from the product name. Exit is the default button, so
            // pressing Enter ends in "quit".
            PromptDlg.PromptResult result = PromptDlg.Show(
                msg,
                Properties.Resources.UserIdChangedTitle,
                button2: StringUtils.SafeFormat(Properties.Resources.LogoutButton, Properties.Resources.ProductName),
                defaultButton: Properties.Resources.ExitButton);

            // Button2 is the logout button; any other result, including Exit and closing the dialog,
            // sends "quit".
            var response = result.ButtonClicked == PromptDlg.PromptResult.Button.Button2 ? "logout" : "quit";

            // Exactly one reply is sent per shown dialog, whichever button produced the result.
            IPC.ShowPromptResponse(requestId, response);
        }

        /// <summary>
        /// Shows the UserIdAndLoginChanged prompt to the user and sends the appropriate response
        /// </summary>
        /// <param name="requestId"></param>
        /// <param name="data"></param>
        private void HandleUserIdAndLoginChanged(int requestId, Dictionary<string, string> data)
        {
            string username = string.Empty;

            try
            {
                // Same lookup pattern as the user-id prompt; only the message, the title and the
                // non-logout answer differ.
                username = data["username"];
            }
            catch (Exception e) // Null handled by the Creator class
            {
                Logger.LogException(Logger.LogLevel.Error, e);
                return;
            }

            string msg = StringUtils.SafeFormat(Properties.Resources.UserIdAndLoginChangedMessageFormat, username);

            // Cancel is the default here, so pressing Enter or closing the dialog answers
            // "cancel", never "quit".
            PromptDlg.PromptResult result = PromptDlg.Show(
                msg,
                Properties.Resources.UserIdAndLoginChangedTitle,
                button2: StringUtils.SafeFormat(Properties.Resources.LogoutButton, Properties.Resources.ProductName),
                defaultButton: Properties.Resources.CancelButton);

            // Button2 is the logout button; any other result, including closing the window, answers
            // "cancel".
            var response = result.ButtonClicked == PromptDlg.PromptResult.Button.Button2 ? "logout" : "cancel";

            IPC.ShowPromptResponse(requestId, response);
        }

        /// <summary>
        /// Shows the LargeFolderDeleted prompt to the user and sends the appropriate response
        /// </summary>
        /// <param name="requestId"></param>
        /// <param name="data"></param>
        private void HandleLargeFolderDeletedPrompt(int requestId, Dictionary<string, string> data)
        {
            // The checks short-circuit, so only the first missing or null key is logged. An early
            // return sends no response for requestId.
            if (!IsParameterValid("folder_name", data) 
                || !IsParameterValid("file_count", data) 
                || !IsParameterValid("unique_item_id", data))
            {
                return;
            }

            int fileCount;
            // A value that is present but not a valid Int32, such as "12abc" or "3000000000",
            // passes the null check and fails here.
            if (!int.TryParse(data["file_count"], out fileCount))
            {
                Logger.Error("Invalid parameter: 'file_count'");
                return;
            }

            string title = Properties.Resources.LargeFolderDeletedPromptTitle;
            // "n0" adds group separators and drops decimals using the current culture, so 12345
            // becomes "12,345" under en-US.
            string fileCountStr = fileCount.ToString("n0");

            string msg;
            string button1;

            bool beforeDeletion;
            // before_deletion is optional. Only a value that bool.TryParse reads as true, such as
            // "true" or "True", picks the before-deletion text with a Cancel button. A missing,
            // unparsable or false value picks the already-deleted text with Undo. Button1 answers
            // "cancel" in both cases.
            if (data.ContainsKey("before_deletion") && bool.TryParse(data["before_deletion"], out beforeDeletion) && beforeDeletion)
            {
                msg = StringUtils.SafeFormat(Properties.Resources.LargeFolderBeforeDeletionPromptMessage, data["folder_name"], fileCountStr);
                button1 = Properties.Resources.CancelButton;
            }
            else
            {
                msg = StringUtils.SafeFormat(Properties.Resources.LargeFolderDeletedPromptMessage, data["folder_name"], fileCountStr);
                button1 = Properties.Resources.UndoButton;
            }

            // Delete is the default button for both texts. Of the large-item prompts, only this
            // one and the upload prompt also set StayOnTop.
            var promptInfo = new PromptDlg.PromptInfo()
            {
                Message = msg,
                Title = title,
                Header = null,

                Button1 = button1,
                DefaultButton = Properties.Resources.DeleteButton,
                HideSystemMenu = true,
                StayOnTop = true,
            };

            // Button1 maps to "cancel" and DefaultButton to "confirm". Any other result sends
            // nothing from this delegate. The same mapping is repeated in each queued handler
            // below.
            PromptQueue.PromptResultReceivedDelegate promptResultCallback = (PromptDlg.PromptResult result) =>
            {
                if (result.ButtonClicked == PromptDlg.PromptResult.Button.Button1)
                {
                    IPC.ShowPromptResponse(requestId, "cancel");
                }

                if (result.ButtonClicked == PromptDlg.PromptResult.Button.DefaultButton)
                {
                    IPC.ShowPromptResponse(requestId, "confirm");
                }
            };

            // The key joins the enum name and the item id, for example "LargeFolderDeleted:42".
            // The request id goes along with the prompt and the callback.
            syncConfirmationPromptQueue.Show(promptInfo, PromptType.LargeFolderDeleted.ToString() + ":" + data["unique_item_id"], promptResultCallback, requestId);
        }

        /// <summary>
        /// Shows the LargeFileUpload prompt to the user and sends the appropriate response
        /// </summary>
        /// <param name="requestId"></param>
        /// <param name="data"></param>
        private void HandleLargeFileUploadPrompt(int requestId, Dictionary<string, string> data)
        {
            // No count is shown here, so no numeric parsing is needed and only two keys are
            // required.
            if (!IsParameterValid("file_name", data) || !IsParameterValid("unique_item_id", data))
            {
                return;
            }

            string title = Properties.Resources.LargeFileUploadPromptTitle;
            // The file name fills the first placeholder and the service name the second.
            string msg = StringUtils.SafeFormat(Properties.Resources.LargeFileUploadPromptMessage, data["file_name"], Properties.Resources.ServiceName);

            // The button labels line up with the replies: Cancel is Button1 and answers "cancel",
            // Confirm is the default and answers "confirm".
            var promptInfo = new PromptDlg.PromptInfo()
            {
                Message = msg,
                Title = title,
                Header = null,

                Button1 = Properties.Resources.CancelButton,
                DefaultButton = Properties.Resources.ConfirmButton,
                HideSystemMenu = true,
                StayOnTop = true,
            };

            PromptQueue.PromptResultReceivedDelegate promptResultCallback = (PromptDlg.PromptResult result) =>
            {
                if (result.ButtonClicked == PromptDlg.PromptResult.Button.Button1)
                {
                    IPC.ShowPromptResponse(requestId, "cancel");
                }

                if (result.ButtonClicked == PromptDlg.PromptResult.Button.DefaultButton)
                {
                    IPC.ShowPromptResponse(requestId, "confirm");
                }
            };

            syncConfirmationPromptQueue.Show(promptInfo, PromptType.LargeFileUpload.ToString() + ":" + data["unique_item_id"], promptResultCallback, requestId);
        }

        /// <summary>
        /// Shows the LargeFolderMoved prompt to the user and sends the appropriate response
        /// </summary>
        /// <param name="requestId"></param>
        /// <param name="data"></param>
        private void HandleLargeFolderMovedPrompt(int requestId, Dictionary<string, string> data)
        {
            // All four keys must be present and non-null before file_count is parsed.
            if (!IsParameterValid("destination_folder", data) 
                || !IsParameterValid("moved_folder", data) 
                || !IsParameterValid("file_count", data) 
                || !IsParameterValid("unique_item_id", data))
            {
                return;
            }

            int fileCount;
            // Parsing works as in the folder-deleted prompt: a present but non-numeric count is
            // logged and the handler ends without a reply.
            if (!int.TryParse(data["file_count"], out fileCount))
            {
                Logger.Error("Invalid parameter: 'file_count'");
                return;
            }

            string title = Properties.Resources.LargeFolderMovedPromptTitle;
            string fileCountStr = fileCount.ToString("n0");
            // Placeholder order is moved folder, formatted count, then destination; the resource
            // template must use that order.
            string msg = StringUtils.SafeFormat(Properties.Resources.LargeFolderMovedPromptMessage, data["moved_folder"], fileCountStr, data["destination_folder"]);

            // StayOnTop is not set here, unlike the folder-deleted and file-upload prompts.
            var promptInfo = new PromptDlg.PromptInfo()
            {
                Message = msg,
                Title = title,
                Header = null,

                Button1 = Properties.Resources.UndoButton,
                DefaultButton = Properties.Resources.MoveButton,
                HideSystemMenu = true,
            };

            PromptQueue.PromptResultReceivedDelegate promptResultCallback = (PromptDlg.PromptResult result) =>
            {
                if (result.ButtonClicked == PromptDlg.PromptResult.Button.Button1)
                {
                    IPC.ShowPromptResponse(requestId, "cancel");
                }

                if (result.ButtonClicked == PromptDlg.PromptResult.Button.DefaultButton)
                {
                    IPC.ShowPromptResponse(requestId, "confirm");
                }
            };

            syncConfirmationPromptQueue.Show(promptInfo, PromptType.LargeFolderMoved.ToString() + ":" + data["unique_item_id"], promptResultCallback, requestId);
        }

        /// <summary>
        /// Shows the HandleItemMovedFromCollaboratedToPrivateFolder prompt to the user and sends the appropriate response
        /// </summary>
        /// <param name="requestId"></param>
        /// <param name="data"></param>
        private void HandleItemMovedFromCollaboratedToPrivateFolderPrompt(int requestId, Dictionary<string, string> data)
        {
            // All five keys are required, even though the dialog only shows text and buttons.
            if (!IsParameterValid("moved_item", data) 
                || !IsParameterValid("unique_item_id", data)  
                || !IsParameterValid("previous_owner_name", data)
                || !IsParameterValid("previous_owner_email", data)
                || !IsParameterValid("destination_folder", data))
            {
                return;
            }

            string title = Properties.Resources.ItemMovedFromCollaboratedToPrivateFolderPromptTitle;
            // Arguments go in as item, destination, previous owner name, previous owner email,
            // matching the template's placeholders 0 to 3.
            string msg = StringUtils.SafeFormat(Properties.Resources.ItemMovedFromCollaboratedToPrivateFolderPromptMessage,
                                                 data["moved_item"], data["destination_folder"], data["previous_owner_name"], data["previous_owner_email"]);

            // Undo is Button1, so the "cancel" reply means undoing the move; Move is the default
            // and answers "confirm".
            var promptInfo = new PromptDlg.PromptInfo()
            {
                Message = msg,
                Title = title,
                Header = null,

                Button1 = Properties.Resources.UndoButton,
                DefaultButton = Properties.Resources.MoveButton,
                HideSystemMenu = true,
            };

            PromptQueue.PromptResultReceivedDelegate promptResultCallback = (PromptDlg.PromptResult result) =>
            {
                if (result.ButtonClicked == PromptDlg.PromptResult.Button.Button1)
                {
                    IPC.ShowPromptResponse(requestId, "cancel");
                }

                if (result.ButtonClicked == PromptDlg.PromptResult.Button.DefaultButton)
                {
                    IPC.ShowPromptResponse(requestId, "confirm");
                }
            };

            syncConfirmationPromptQueue.Show(promptInfo, PromptType.ItemMovedFromCollaboratedToPrivateFolder.ToString() + ":" + data["unique_item_id"], promptResultCallback, requestId);
        }

        /// <summary>
        /// Shows the HandleMoveAndTransferOwnership prompt to the user and sends the appropriate response
        /// </summary>
        /// <param name="requestId"></param>
        /// <param name="data"></param>
        private void HandleMoveAndTransferOwnershipPrompt(int requestId, Dictionary<string, string> data)
        {
            // All seven keys must be non-null; this covers both the previous and the new owner.
            if (!IsParameterValid("moved_item", data) 
                || !IsParameterValid("unique_item_id", data)  
                || !IsParameterValid("previous_owner_name", data)
                || !IsParameterValid("previous_owner_email", data) 
                || !IsParameterValid("new_owner_name", data)
                || !IsParameterValid("new_owner_email", data)
                || !IsParameterValid("destination_folder", data))
            {
                return;
            }

            string title = Properties.Resources.MovedAndTransferredOwnershipPromptTitle;
            // Six placeholders, in order: item, destination, previous name, previous email, new
            // name, new email.
            string msg = StringUtils.SafeFormat(Properties.Resources.MovedAndTransferredOwnershipPromptMessage, 
                                                 data["moved_item"], data["destination_folder"], data["previous_owner_name"], data["previous_owner_email"], data["new_owner_name"], data["new_owner_email"]);

            var promptInfo = new PromptDlg.PromptInfo()
            {
                Message = msg,
                Title = title,
                Header = null,

                Button1 = Properties.Resources.UndoButton,
                DefaultButton = Properties.Resources.MoveButton,
                HideSystemMenu = true,
            };

            PromptQueue.PromptResultReceivedDelegate promptResultCallback = (PromptDlg.PromptResult result) =>
            {
                if (result.ButtonClicked == PromptDlg.PromptResult.Button.Button1)
                {
                    IPC.ShowPromptResponse(requestId, "cancel");
                }

                if (result.ButtonClicked == PromptDlg.PromptResult.Button.DefaultButton)
                {
                    IPC.ShowPromptResponse(requestId, "confirm");
                }
            };

            syncConfirmationPromptQueue.Show(promptInfo, PromptType.MoveAndTransferOwnership.ToString() + ":" + data["unique_item_id"], promptResultCallback, requestId);
        }

        /// <summary>
        /// Shows the HandleItemMovedToExternallyOwnedFolder prompt to the user and sends the appropriate response
        /// </summary>
        /// <param name="requestId"></param>
        /// <param name="data"></param>
        private void HandleItemMovedToExternallyOwnedFolder(int requestId, Dictionary<string, string> data)
        {
            // unique_item_id is checked last here, but it is still required for the queue key.
            if (!IsParameterValid("moved_item", data) 
                || !IsParameterValid("destination_folder", data) 
                || !IsParameterValid("new_owner_name", data)
                || !IsParameterValid("new_owner_email", data)
                || !IsParameterValid("unique_item_id", data))
            {
                return;
            }

            string title = Properties.Resources.ItemMovedToExternallyOwnedPromptTitle;
            // Only the new owner's details are formatted in; no previous-owner fields are read.
            string msg = StringUtils.SafeFormat(Properties.Resources.ItemMovedToExternallyOwnedPromptMessage, 
                                                 data["moved_item"], data["destination_folder"], data["new_owner_name"], data["new_owner_email"]);

            var promptInfo = new PromptDlg.PromptInfo()
            {
                Message = msg,
                Title = title,
                Header = null,

                Button1 = Properties.Resources.UndoButton,
                DefaultButton = Properties.Resources.MoveButton,
                HideSystemMenu = true,
            };

            PromptQueue.PromptResultReceivedDelegate promptResultCallback = (PromptDlg.PromptResult result) =>
            {
                if (result.ButtonClicked == PromptDlg.PromptResult.Button.Button1)
                {
                    IPC.ShowPromptResponse(requestId, "cancel");
                }

                if (result.ButtonClicked == PromptDlg.PromptResult.Button.DefaultButton)
                {
                    IPC.ShowPromptResponse(requestId, "confirm");
                }
            };

            syncConfirmationPromptQueue.Show(promptInfo, PromptType.ItemMovedToExternallyOwnedFolder.ToString() + ":" + data["unique_item_id"], promptResultCallback, requestId);
        }

        /// <summary>
        /// Shows the HandleMoveAndChangeCollaborators prompt to the user and sends the appropriate response
        /// </summary>
        /// <param name="requestId"></param>
        /// <param name="data"></param>
        private void HandleMoveAndChangeCollaboratorsPrompt(int requestId, Dictionary<string, string> data)
        {
            // Only the item, the destination and the id are needed, since the message names no
            // people.
            if (!IsParameterValid("moved_item", data) 
                || !IsParameterValid("destination_folder", data) 
                || !IsParameterValid("unique_item_id", data))
            {
                return;
            }

            string title = Properties.Resources.MoveAndChangeCollaboratorsPromptTitle;
            // Two placeholders: the moved item, then the destination folder.
            string msg = StringUtils.SafeFormat(Properties.Resources.MoveAndChangeCollaboratorsPromptMessage, 
                                                 data["moved_item"], data["destination_folder"]);

            var promptInfo = new PromptDlg.PromptInfo()
            {
                Message = msg,
                Title = title,
                Header = null,

                Button1 = Properties.Resources.UndoButton,
                DefaultButton = Properties.Resources.MoveButton,
                HideSystemMenu = true,
            };

            PromptQueue.PromptResultReceivedDelegate promptResultCallback = (PromptDlg.PromptResult result) =>
            {
                if (result.ButtonClicked == PromptDlg.PromptResult.Button.Button1)
                {
                    IPC.ShowPromptResponse(requestId, "cancel");
                }

                if (result.ButtonClicked == PromptDlg.PromptResult.Button.DefaultButton)
                {
                    IPC.ShowPromptResponse(requestId, "confirm");
                }
            };

            syncConfirmationPromptQueue.Show(promptInfo, PromptType.MoveAndChangeCollaborators.ToString() + ":" + data["unique_item_id"], promptResultCallback, requestId);
        }

        /// <summary>
        /// Shows the HandleHideUnhideMFOItemWarning prompt to the user and sends the appropriate response
        /// </summary>
        /// <param name="requestId"></param>
        /// <param name="data"></param>
        private void HandleHideUnhideMFOItemWarningPrompt(int requestId, Dictionary<string, string> data)
        {
            // All three keys must be present and non-null, even on the branch that uses only some
            // of them.
            if (!IsParameterValid("name", data) 
                || !IsParameterValid("item_type", data) 
                || !IsParameterValid("multiple_items_selected", data))
            {
                return;
            }

            string msg;
            string title;

            // The comparison is exact, so "True" or "TRUE" takes the single-item branch.
            if (data["multiple_items_selected"] == "true")
            {
                msg = Properties.Resources.HideUnhideMFOMultipleItemsWarningPromptMessage;
                title = Properties.Resources.HideUnhideMFOMultipleItemsWarningPromptTitle;
            }
            else
            {
                // Only the exact string "folder" selects the folder text; any other item type gets
                // the file text.
                msg = data["item_type"] == "folder" ?
                    Properties.Resources.HideUnhideMFOItemWarningPromptMessageFolder :
                    Properties.Resources.HideUnhideMFOItemWarningPromptMessageFile;

                // The item name fills the title template. Because the title is shown as the
                // header, the name appears in the header.
                title = StringUtils.SafeFormat(Properties.Resources.HideUnhideMFOItemWarningPromptTitle, data["name"]);
            }

            // The title text is passed as the header.
            PromptDlg.PromptResult result = PromptDlg.Show(
                msg,
                checkBox1:                  Properties.Resources.DontAskAgainCheckbox,
                header:                     title,
                button1:                    Properties.Resources.CancelButton,
                button2:                    Properties.Resources.OpenPreferencesButton,
                defaultButton:              Properties.Resources.ConfirmButton
            );

            // Each of the three buttons sends its own reply together with the current state of the
            // don't-ask-again checkbox.
            if (result.ButtonClicked == PromptDlg.PromptResult.Button.Button1)
            {
                IPC.ShowPromptResponse(requestId, "cancel", result.CheckBox1);
            }

            if (result.ButtonClicked == PromptDlg.PromptResult.Button.DefaultButton)
            {
                IPC.ShowPromptResponse(requestId, "confirm", result.CheckBox1);
            }
            
            // Closing the window matches no branch, and no response is sent for this request.
            if (result.ButtonClicked == PromptDlg.PromptResult.Button.Button2)
            {
                IPC.ShowPromptResponse(requestId, "preferences", result.CheckBox1);
            }
        }

        /// <summary>
        /// Checks if the prompt parameter data is valid
        /// </summary>
        /// <param name="parameterName"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        private bool IsParameterValid(string parameterName, Dictionary<string, string> data)
        {
            // ContainsKey runs first, so the indexer cannot throw here. A null value is rejected
            // but an empty string passes; for example {"file_count": ""} passes this check and
            // then fails int.TryParse.
            if (!data.ContainsKey(parameterName) || data[parameterName] == null)
            {
                Logger.Error("Invalid or missing parameter: '" + parameterName + "'");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Gets the list of active transfers from the engine.
        /// </summary>
        /// <returns>A live data structure</returns>
        private ObservableCollectionEx<DownloadUploadListItem> GetActiveTransfersList()
        {
            TransferSnapshot activeTransfers;
            // One snapshot serves both lists and the problem count, so they describe the same
            // moment.
            activeTransfers = IPC.FileTransfers();
            ObservableCollectionEx<DownloadUploadListItem> transfersList = new ObservableCollectionEx<DownloadUploadListItem>();
            // A null list is skipped by "?.". The percentage multiplies by 100 before dividing,
            // and Math.Max makes a zero size divide by 1. For example, 512 of 2048 bytes gives
            // 51200 / 2048 = 25, and a zero size with zero bytes done gives 0.
            activeTransfers.DownloadFiles?.ForEach(x => { int percentage = (int)((x.BytesCompleted * 100) / Math.Max(1, x.Size)); transfersList.Add(new DownloadUploadListItem(x.Name, x.Size, percentage, TransferAction.Downloading)); });
            activeTransfers.UploadFiles?.ForEach(x => { int percentage = (int)((x.BytesCompleted * 100) / Math.Max(1, x.Size)); transfersList.Add(new DownloadUploadListItem(x.Name, x.Size, percentage, TransferAction.Uploading)); });
            // The problem-count entry goes after all downloads and uploads, and only when at least
            // one problem item exists.
            if (activeTransfers.ProblemItemsCount > 0)
            {
                transfersList.Add(new DownloadUploadListItem(activeTransfers.ProblemItemsCount));
            }
            return transfersList;
        }

        /// <summary>
        /// Gets the active transfer counts from the engine.
        /// </summary>
        /// <returns></returns>
        private TransferCounts GetActiveTransfersCounts()
        {
            // This takes its own snapshot, so the counts can differ from a list built by a
            // separate call.
            TransferSnapshot activeTransfers = IPC.FileTransfers();
            TransferCounts counters = new TransferCounts
            {
                Downloading = activeTransfers.DownloadFiles?.Count ?? 0,
                Uploading = activeTransfers.UploadFiles?.Count ?? 0,
                Error = activeTransfers.ProblemItemsCount
            };
            return counters;
        }

        /// <summary>
        /// Gets fresh data from engine, cooks and updates the UI. This
        /// method is called periodically and reschedules itself.
        /// </summary>
        private void UpdateActiveTransfers()
        {
            // Fetching happens only while the Transfers tab is current and the window is visible.
            // Otherwise the method only reschedules, so the polling chain continues at the same
            // period.
            if (CurrentTab == MainWindowTab.Transfers && Visibility == Visibility.Visible)
            {
                ObservableCollectionEx<DownloadUploadListItem> transferList = GetActiveTransfersList();
                // The list is built on the calling thread and assigned on the UI dispatcher. The
                // next run is scheduled inside the dispatched action, so it is queued only after
                // the new list has been assigned.
                SafeUIDispatcher.BeginInvoke((Action)(() =>
                {
                    TransferItemsList = transferList;
                    // The engine-died token is passed with each rescheduling, so every link of the
                    // chain is tied to that one cancellation source.
                    TimerUtils.RunOneShotTask(ActiveTransfersPeriodTimeSpan, UpdateActiveTransfers, engineDiedCancellationTokenSource.Token);
                }));
            }
            else
            {
                TimerUtils.RunOneShotTask(ActiveTransfersPeriodTimeSpan, UpdateActiveTransfers, engineDiedCancellationTokenSource.Token);
            }
        }

        /// <summary>
        /// Closes all windows and asks the engine to quit for the given reason.
        /// </summary>
        /// <param name="reason">Reason for quitting.</param>
        private void QuitDrive(QuitReason reason)
        {
            // Child windows close first; passing includeMainWindow as false leaves the main window
            // open.
            Logger.Info("reason: " + reason);
            CloseAllWindows(includeMainWindow: false);
            // Both logout reasons are passed to IPC.Quit unchanged. The UI is then disabled and
            // the tray icon hidden on the dispatcher, and the method returns early.
            if (reason == QuitReason.Logout || reason == QuitReason.PreserveAndLogout)
            {
                IPC.Quit(reason);
                SafeUIDispatcher.BeginInvoke((Action)(() =>
                {
                    Logger.Info("Disabling UI");
                    UIEnabled = false;
                    Logger.Info("Hiding tray icon");
                    TrayIcon.Visible = false;
                }));
                return;
            }
            else if (reason == QuitReason.Update)
            {
                // When this call returns false, the failure is shown with the product name and the
                // updater version, UpdateStatus goes back to None, and no quit is sent.
                if (!AutoUpdate.NotifyAutoUpdaterUpdateSylaRio())
                {
                    HandleUpdateFailed(StringUtils.SafeFormat(Properties.Resources.AutoupdateNotRespondingMessage, Properties.Resources.ProductName, AutoUpdate.Version));
                    UpdateStatus = Update.None;
                }
                else
                {
                    // A successful updater notification is followed by a plain Quit, not Update.
                    IPC.Quit(QuitReason.Quit);
                }
            }
            else
            {
                // Every reason other than the two logouts and Update becomes a plain Quit.
                IPC.Quit(QuitReason.Quit);
            }
        }

        /// <summary>
        /// Notification callback from engine to show a popover notification.
        /// </summary>
        /// <param name="notificationType"></param>
        private void ShowPopoverNotificationCallback(PopoverNotificationType notificationType)
        {
            // The type is logged before the popover is shown, so the log records every request
            // that reaches this callback.
            Logger.Info($"[ShowPopoverNotificationCallback] notificationType: {notificationType}");

            HandlePopoverNotification(notificationType);
        }

        /// <summary>
        /// Shows the popover for the given notification type.
        /// </summary>
        /// <param name="notificationType"></param>
        private static void HandlePopoverNotification(PopoverNotificationType notificationType)
        {
            Logger.Enter();
            // The static helper only logs its entry and hands the type to PopoversManager.
            PopoversManager.Show(notificationType);
        }

        /// <summary>
        /// Hides the main window.
        /// </summary>
        private void OnHideCommand()
        {
            Logger.Enter();
            // With no main window, the null-conditional call makes this a no-op.
            MainWindow?.HideUI();
        }

        /// <summary>
        /// Focuses the search textbox.
        /// </summary>
        private void OnSearchButtonCommand()
        {
            Logger.Enter();
            // The null-conditional skips the focus call when there is no main window.
            MainWindow?.searchTextBox.Focus();
        }

        /// <summary>
        /// Clear selection button
        /// </summary>
        private void OnClearSearchFolderCommand()
        {
            Logger.Enter();
            // Clearing is delegated to the search object; this view model only logs.
            search.ClearSearchFolder();
        }

        /// <summary>
        /// The Browse button, it lets the user pick the search folder.
        /// </summary>
        private void OnSearchFolderBrowse()
        {
            Logger.Enter();
            // Picking the folder is delegated to the search object as well.
            search.PickSearchFolder();
        }

        /// <summary>
        /// When the search textbox has focus and the Enter key is pressed this command executes,
        /// either it takes the search term from the textbox, or it performs the default
        /// action on the selected search result.
        /// </summary>
        /// <param name="textField"></param>
        private void OnSearchFieldEnterCommand(object textField)
        {
            Logger.Enter();
            // With no search result selected, Enter commits the text box contents as the search
            // term. With a selection, it runs that item's default action and records the keyboard
            // as the input source.
            if (SelectedSearchResultItem == null)
            {
                SearchTerm = (textField as TextBox).Text;
                return;
            }
            PerformSearchItemDefaultAction(InputSource.Keyboard);
        }


        /// <summary>
        /// Show problem items window and helpful text.
        /// </summary>
        /// <param name="metricSource">If not null, selection was triggered from the menu represented by this source.</param>
        private void OnProblemItemsCommand(object metricSource = null)
        {
            Logger.Enter();

            // A string argument identifies the menu that raised the command and is sent with a
            // metric input source built by IPC. Null or a non-string value uses the generic
            // menu-selected metric. The window is shown in every case.
            var source = metricSource as string;
            if (source != null)
            {
                IPC.SendCountMetric(NativeUIMenuItemSelectedMetric, 1, IPC.CreateMetricInputSource(source, "problem_items"));
            }
            else
            {
                SendMenuItemSelectedMetric("problem_items");
            }

            problemItems.Show();
        }
    }
}
