/*
 * Callbacks that turn incoming feedback-status and prompt requests into dialogs on the main
 * window's view model, and report the user's answers back through IPC. Feedback status updates
 * take one progress dialog from opening to closing, and end with a final message. Prompt requests
 * are routed by PromptType, either to handler methods or to a dialog shown directly. Many of them
 * answer with IPC.ShowPromptResponse, using the request id they arrived with. ClosePromptCallback
 * uses that same id to withdraw a prompt that is still open or queued. The small Show…Callback
 * methods open windows, and IsUpdateAvailableCallback reports the update state.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows.Documents;
using Shared;
using Shared.UI;
using GalvaRia.Model;
using GalvaRia.UI.AxCenter;
using SyncUIIPC;
using GalvaRia;

namespace GalvaRia.UI
{
    internal sealed partial class MainWindowViewModel : NotifyPropertyChangedBase, IDisposable
    {
        /// <summary>
        /// Takes a feedback send through one progress dialog. Compressing and Sending updates
        /// create the dialog if it is not open and then push the status into it. Complete,
        /// ErrOffline and ErrOther close the dialog, show a result prompt, and then send
        /// IPC.SendFeedbackTransferClosed. Any other status throws.
        /// </summary>
        private void SendFeedbackStatusCallback(FeedbackStatus info)
        {
            Logger.Info($"status: {info.StatusCode}, progress: {info.Progress}, file path: '{info.FilePath}'");
            switch (info.StatusCode)
            {
                case FeedbackStatus.Status.Compressing:
                case FeedbackStatus.Status.Sending:
                    // Only the first in-progress update creates and shows the dialog. Later
                    // updates reuse it, so the Loaded and Closed handlers are attached once per
                    // dialog instance rather than once per update.
                    if (!SingletonDialog<FeedbackProgressDlg>.Active)
                    {
                        var dlg = SingletonDialog<FeedbackProgressDlg>.Dialog();

                        // The menu text follows the dialog's lifetime. It switches to the sending
                        // text when the dialog loads, and goes back when the dialog closes for any
                        // reason, including the Close calls in the final cases below.
                        dlg.Loaded += (s, e) => { SendFeedbackMenuText = Properties.Resources.MenuSendingFeedback; };
                        dlg.Closed += (s, e) => { SendFeedbackMenuText = Properties.Resources.MenuSendFeedback; };

                        SingletonDialog<FeedbackProgressDlg>.Show();
                    }

                    // This runs for every in-progress update, including the one that just opened
                    // the dialog, so the first progress value is shown as well.
                    SingletonDialog<FeedbackProgressDlg>.Dialog().SetStatus(info);
                    break;
                case FeedbackStatus.Status.Complete:
                    // The progress dialog is closed before the final prompt. PromptDlg.Show
                    // returns a result, so the code waits on it, and the closed-transfer notice
                    // goes out only after the user dismisses the prompt.
                    SingletonDialog<FeedbackProgressDlg>.Close();
                    PromptDlg.Show(StringUtils.SafeFormat(Properties.Resources.FeedbackProgressComplete, Properties.Resources.CompanyName, "https://support.example"));
                    IPC.SendFeedbackTransferClosed();
                    break;
                case FeedbackStatus.Status.ErrOffline:
                case FeedbackStatus.Status.ErrOther:
                    SingletonDialog<FeedbackProgressDlg>.Close();
                    // The message depends on the file path. If it is empty, or names a file that
                    // no longer exists, a plain error message is shown. Otherwise the failure
                    // message carries a link handler that can reveal that file.
                    if (string.IsNullOrEmpty(info.FilePath) || !File.Exists(info.FilePath))
                    {
                        PromptDlg.Show(StringUtils.SafeFormat(Properties.Resources.FeedbackProgressError, Properties.Resources.CompanyName, "https://support.example"), PromptDlg.ErrorTitle);
                    }
                    else
                    {
                        PromptDlg.Show(
                            StringUtils.SafeFormat(Properties.Resources.FeedbackProgressSendFailed, Properties.Resources.CompanyName, "https://support.example"),
                            PromptDlg.ErrorTitle,
                            linkClickHandler: (s, e) =>
                            {
                                // Only a hyperlink whose Tag is the string LOGLINK opens the
                                // parent folder of the reported file, passing the file as well.
                                // Any other link, or a sender that is not a Hyperlink, goes to
                                // PromptParser.OnLinkClicked.
                                if ((s as Hyperlink)?.Tag as string == "LOGLINK")
                                {
                                    PathUtils.OpenAnyPath(Directory.GetParent(info.FilePath).FullName, info.FilePath);
                                }
                                else
                                {
                                    PromptParser.OnLinkClicked(s, e);
                                }
                            });
                    }
                    IPC.SendFeedbackTransferClosed();
                    break;
                default:
                    // A status value with no case here throws, so a new FeedbackStatus value needs
                    // a case added here.
                    throw new InvalidEnumArgumentException();
            }
        }

        /// <summary>
        /// Routes each prompt request by its type. Handlers that take requestId can answer later.
        /// Several direct cases answer at once with ShowPromptResponse. Others, such as
        /// RestartingLogoutRebootRequired, UnauthorizedDevice and SessionStorageFailed, only show a
        /// dialog and send no answer from here. Entries read with data["…"] must be present, or a
        /// KeyNotFoundException is thrown. An unlisted PromptType throws
        /// InvalidEnumArgumentException.
        /// </summary>
        private void ShowPromptCallback(PromptType promptType, Dictionary<string, string> data, int requestId)
        {
            // The request data is logged through ToSanitizedDebugString, because a Login request
            // passes through here with a password entry.
            Logger.Info($"type: {promptType}, data: {data.ToSanitizedDebugString()}, requestId: {requestId}");
            switch (promptType)
            {
                case PromptType.Login:
                    HandleLogin(requestId, data);
                    break;
                case PromptType.Share:
                    HandleShare(requestId, data);
                    break;
                // These read-only recovery variants share one handler, which is told the exact
                // type. It gets no requestId, so no id-based answer comes from this path.
                case PromptType.ReadonlyEditRecovery:
                case PromptType.ReadonlyEditRecoveryFailureOpenFileHandle:
                case PromptType.ReadonlyMoveRecoveryFailureOpenFileHandle:
                case PromptType.ReadonlyRenameRecoveryFailureOpenFileHandle:
                case PromptType.ReadonlyMoveRecoveryFailureSourceParentDeleted:
                    HandleReadonlyPrompts(promptType, data);
                    break;
                case PromptType.ForbiddenByAccessPolicyMoveRecoveryFailureOpenFileHandle:
                case PromptType.ForbiddenByAccessPolicyMoveRecoveryFailureSourceParentDeleted:
                    HandleForbiddenByAccessPolicyPrompts(promptType, data);
                    break;
                case PromptType.LogoutTokenExpired:
                    PromptDlg.Show(StringUtils.SafeFormat(Properties.Resources.LogoutTokenExpiredPromptMessage, Properties.Resources.ProductName),
                        Properties.Resources.LogoutTokenExpiredPromptTitle);
                    // The fixed answer "OK" is sent once the token-expired prompt returns.
                    IPC.ShowPromptResponse(requestId, "OK");
                    break;
                case PromptType.RestartingUpdateFailed:
                    // The update-failed message is filled with the product name and
                    // AutoUpdate.Version.
                    HandleUpdateFailed(StringUtils.SafeFormat(Properties.Resources.UpdateFailedPromptMessage, Properties.Resources.ProductName, AutoUpdate.Version));
                    break;
                case PromptType.RestartingLogoutRebootRequired:
                    PromptDlg.Show(StringUtils.SafeFormat(Properties.Resources.LogoutIncompleteMessage, Properties.Resources.ProductName),
                        StringUtils.SafeFormat(Properties.Resources.LogoutIncompleteTitle, Properties.Resources.ProductName));
                    break;
                case PromptType.UnauthorizedDevice:
                    PromptDlg.Show(StringUtils.SafeFormat(Properties.Resources.UnauthorizedDevicePromptMessage, Properties.Resources.ServiceName), Properties.Resources.UnauthorizedDevicePromptTitle);
                    break;
                case PromptType.SessionStorageFailed:
                    PromptDlg.Show(StringUtils.SafeFormat(Properties.Resources.SessionStorageFailedPromptMessage, Properties.Resources.ProductName), Properties.Resources.SessionStorageFailedPromptTitle);
                    break;
                case PromptType.RunawayProcessPrompt:
                    {
                        // Requires a "name" entry. Button1 is the block choice and the default
                        // button is the ignore choice. The answer is the name itself when the user
                        // blocks, and an empty string otherwise.
                        var result = PromptDlg.Show(StringUtils.SafeFormat(Properties.Resources.RunawayProcessPromptBody, data["name"]),
                       Properties.Resources.RunawayProcessPromptTitle, button1: Properties.Resources.RunawayProcessBlock, defaultButton: Properties.Resources.RunawayProcessIgnore);
                        var parameters = new Dictionary<string, string>();
                        // Any result other than Button1, including the default button, takes the
                        // ignore path. That path sends the empty parameters dictionary with its
                        // metric.
                        if (result.ButtonClicked == PromptDlg.PromptResult.Button.Button1)
                        {
                            parameters.Add("item_name", data["name"]);
                            IPC.SendCountMetric("RUNAWWAY_PROCESS_PROMPT_BLOCK", 1, parameters);
                            IPC.ShowPromptResponse(requestId, data["name"]);
                        }
                        else
                        {
                            IPC.SendCountMetric("RUNAWAY_PROCESS_IGNORE_IGNORE", 1, parameters);
                            IPC.ShowPromptResponse(requestId, string.Empty);
                        }
                        break;
                    }
                case PromptType.SyncCleanupFolderRenameFailed:
                    // The rename failure is recorded and shown through LandeLin, and no answer is
                    // sent for this request id.
                    LandeLin.SendMetric("RENAME_FAILED", null);
                    LandeLin.ErrorPrompt();
                    break;
                case PromptType.LockFile:
                case PromptType.FileLockedByCollaborator:
                    // Both lock prompts get the request id, which ClosePromptCallback later uses
                    // to close the matching LockUnlockDlg.
                    HandleLockUnlockPrompts(requestId, promptType, data);
                    break;
                case PromptType.UserIdChanged:
                    HandleUserIdChanged(requestId, data);
                    break;
                case PromptType.UserIdAndLoginChanged:
                    HandleUserIdAndLoginChanged(requestId, data);
                    break;
                case PromptType.UnsyncedContentPreserved:
                    ShowPreservedUnsyncedContentPrompt(requestId, data);
                    break;
                case PromptType.ResetPreserveContent:
                    ShowResetContentPrompt(requestId, data, isPreserved: true);
                    break;
                case PromptType.ResetNoPreserveContent:
                    ShowResetContentPrompt(requestId, data, isPreserved: false);
                    break;
                case PromptType.CoAuthOnboardingOnCloseFile:
                    // The onboarding is shown with the argument false, and no answer is sent.
                    StartupDialog.ShowCoauthOnboarding(false);
                    break;
                case PromptType.SendToEvroRixFailed:
                    HandleSignatureRequestFailurePrompts(requestId, data);
                    break;
                case PromptType.OpeningDefaultBrowserFailed:
                    HandleOpeningDefaultBrowserFailurePrompts(requestId, data);
                    break;
                case PromptType.OpenWithAppFailed:
                    HandleOpenWithAppFailedPrompt(data);
                    break;
                case PromptType.LargeFolderDeleted:
                    HandleLargeFolderDeletedPrompt(requestId, data);
                    break;
                case PromptType.LargeFolderMoved:
                    HandleLargeFolderMovedPrompt(requestId, data);
                    break;
                case PromptType.LargeFileUpload:
                    HandleLargeFileUploadPrompt(requestId, data);
                    break;
                case PromptType.ItemMovedToExternallyOwnedFolder:
                    HandleItemMovedToExternallyOwnedFolder(requestId, data);
                    break;
                case PromptType.ItemMovedFromCollaboratedToPrivateFolder:
                    HandleItemMovedFromCollaboratedToPrivateFolderPrompt(requestId, data);
                    break;
                case PromptType.MoveAndChangeCollaborators:
                    HandleMoveAndChangeCollaboratorsPrompt(requestId, data);
                    break;
                case PromptType.MoveAndTransferOwnership:
                    HandleMoveAndTransferOwnershipPrompt(requestId, data);
                    break;
                case PromptType.CbfsDriverOnArmBasedDevice:
                    PromptDlg.Show(StringUtils.SafeFormat(Properties.Resources.CbfsDriverOnArmBasedDevice, Properties.Resources.ProductName),
                        StringUtils.SafeFormat(Properties.Resources.ErrorDlgTitle, Properties.Resources.ProductName));
                    // An empty answer is sent after the user dismisses the prompt, because the
                    // request only needs to be acknowledged.
                    IPC.ShowPromptResponse(requestId, string.Empty);
                    break;
                case PromptType.CfToCbfsRollback:
                    // Button1 restarts now through IPC.Quit(QuitReason.Restart). The default
                    // "update later" button and any other result do nothing further, and no
                    // ShowPromptResponse is sent in either case.
                    var rollbackResult = PromptDlg.Show(StringUtils.SafeFormat(Properties.Resources.CfToCbfsRollbackMessage, Properties.Resources.ProductName),
                    StringUtils.SafeFormat(Properties.Resources.CfToCbfsRollbackTitle, Properties.Resources.ProductName),
                    button1: StringUtils.SafeFormat(Properties.Resources.CfToCbfsRollbackRestartNow),
                    defaultButton: StringUtils.SafeFormat(Properties.Resources.CfToCbfsRollbackUpdateLater));

                    if (rollbackResult.ButtonClicked == PromptDlg.PromptResult.Button.Button1)
                    {
                        IPC.Quit(QuitReason.Restart);
                    }
                    break;
                case PromptType.HideUnhideMFOWarning:
                    HandleHideUnhideMFOItemWarningPrompt(requestId, data);
                    break;
                case PromptType.ShareFailed:
                    HandleShareFailedPrompt(requestId, data);
                    break;
                case PromptType.CfCleanupFailed:
                    // Positional arguments are used. The text offers a send-logs checkbox, OK
                    // fills the first button slot, and Try again fills the last slot, which
                    // ShowPromptWithRetry also uses as the DefaultButton.
                    PromptDlg.PromptResult cleanupFailedPromptResult = PromptDlg.Show(Properties.Resources.CfCleanupFailedMessage, Properties.Resources.CfCleanupFailedTitle,
                        null, StringUtils.SafeFormat(Properties.Resources.FeedbackSendLogsCheckBox, Properties.Resources.CompanyName), true,
                        null, false, Properties.Resources.OKButton, null, Properties.Resources.TryAgainButton);

                    // to handle the Close button being clicked.
                    string cleanupFailedPromptResponse = "ok";
                    // Only the default button, Try again, maps to "try_again". OK, and every other
                    // result, keeps the "ok" answer.
                    if (cleanupFailedPromptResult.ButtonClicked == PromptDlg.PromptResult.Button.DefaultButton)
                    {
                        cleanupFailedPromptResponse = "try_again";
                    }

                    // The checkbox state, CheckBox1, is passed along with the answer, so the
                    // send-logs choice reaches IPC together with the button choice.
                    IPC.ShowPromptResponse(requestId, cleanupFailedPromptResponse, cleanupFailedPromptResult.CheckBox1);
                    break;
                case PromptType.StaleOfficeFile:
                    HandleStaleOfficeFilePrompt(requestId, data);
                    break;
                case PromptType.AxCenterUnsupported:
                    DesktopAxCenterManager.HandleUnsupportedPrompt();
                    break;
                case PromptType.ApiVersionBlockedUpdateReady:
                    // Both API-version cases share the same title and details link and differ only
                    // in their message. The product name is passed twice to fill two placeholders.
                    ShowPromptWithExternalLink(requestId,
                        StringUtils.SafeFormat(Properties.Resources.ApiVersionBlockedPromptTitle, Properties.Resources.ProductName),
                        StringUtils.SafeFormat(Properties.Resources.ApiVersionBlockedUpdateReadyPromptMessage, Properties.Resources.ProductName, Properties.Resources.ProductName),
                        "https://support.example/articles/browser-and-os-support-policy");
                    break;
                case PromptType.ApiVersionBlockedManualDownload:
                    ShowPromptWithExternalLink(requestId,
                        StringUtils.SafeFormat(Properties.Resources.ApiVersionBlockedPromptTitle, Properties.Resources.ProductName),
                        StringUtils.SafeFormat(Properties.Resources.ApiVersionBlockedManualDownloadPromptMessage, Properties.Resources.ProductName, Properties.Resources.ProductName),
                        "https://support.example/articles/browser-and-os-support-policy");
                    break;
                case PromptType.DebugPrompt:
                    // Sub-routed by the required "name" entry. Names with no case here are ignored
                    // without an answer. Only MOCK_OUT_NEXT_SEARCH_ITEM_LOCAL_ACTION replies to
                    // the request.
                    switch (data["name"])
                    {
                        case "FTUX":
                            // Requires a "features" entry, which is passed unchanged to
                            // StartupDialog.ForceShow.
                            StartupDialog.ForceShow(data["features"]);
                            break;
                        case "PLAYGROUND":
                            // Fixed sample markup with a link, bold text and long filler, used to
                            // try out how PromptDlg renders.
                            PromptDlg.Show("<body text-align=\"center\">This is a <a href=\"https://www.google.com\">link</a>! Neat!" +
                                "<b><br/>Here's<br/>some<br/>bold!<br/></b>" +
                                " Lorem ipsum dolor sit amet, consectetur adipiscing elit. Praesent ut risus ut elit dapibus consequat. Sed eu diam sit amet lectus efficitur aliquet et at tortor. Suspendisse potenti. Aliquam velit nisi, malesuada eu fermentum ut, pulvinar in lorem. Vivamus scelerisque neque sed leo tincidunt tristique et ac est. Nullam vehicula tortor eu diam feugiat, aliquam imperdiet neque ullamcorper. Cras imperdiet vel tortor sed efficitur. Ut pretium nisi id tincidunt mattis. Integer non sapien ac mi aliquam finibus ullamcorper non enim. Aenean sodales faucibus fringilla. Vivamus tempus mollis placerat. Integer id mi pretium, venenatis nisl in, tincidunt augue. Integer bibendum mauris dui, quis vulputate turpis iaculis non. Proin et arcu ac nisi interdum interdum vitae vel odio. Vestibulum posuere varius tellus. Pellentesque tincidunt, risus vel vehicula mollis, ante erat condimentum nisl, ut placerat ex sapien quis ante." +
                                "</body>");
                            break;
                        case "SYNCCLEANUP":
                            // The progress numbers are fixed sample values. The "mode" entry must
                            // hold an integer that maps to a LandeLinDlg.State value, or
                            // Convert.ToInt32 throws.
                            SingletonDialog<LandeLinDlg>.Dialog().SetProgress(new SyncCleanupProgress(SyncCleanupProgress.CleanupState.Cleaning, 57, 100, new Random().Next(2000000000)));
                            LandeLin.SetDialogState((LandeLinDlg.State)Convert.ToInt32(data["mode"]));
                            break;
                        case "DISCOVERABILITY":
                            // Any open instance is closed before a dialog is handed to
                            // PopupDialogManager, which either shows it now or queues it.
                            SingletonDialog<DiscoverabilityDlg>.Close();
                            PopupDialogManager.ShowOrQueueDialog(SingletonDialog<DiscoverabilityDlg>.Dialog());
                            break;
                        case "DISCOVERABILITY_WITH_HIDDEN_CHECK":
                            Discoverability.Seen = false;
                            Discoverability.Show();
                            break;
                        case "MOCK_OUT_NEXT_SEARCH_ITEM_LOCAL_ACTION":
                            // The request id is kept in a field so that a later search-item local
                            // action can be matched to this mock. The mock is then acknowledged at
                            // once.
                            this.mockOutNextSearchItemLocalActionRequestId = requestId;
                            IPC.ShowPromptResponse(requestId, "SEARCH_ITEM_LOCAL_ACTION_MOCK_REGISTERED");
                            break;
                        
                        case "AX_CENTER":
                            // Requires a "contextQuery" entry for the window.
                            DesktopAxCenterManager.ShowAxCenterWindow(data["contextQuery"]);
                            break;
                        default: break;
                    }
                    break;
                default:
                    throw new InvalidEnumArgumentException();
            }
        }

        /// <summary>
        /// Withdraws a prompt shown earlier, matched by type and request id. Lock dialogs are
        /// closed by id if one is active. A login dialog is closed without its callback, and only
        /// when its RequestId matches. The sync confirmation types are dropped from
        /// syncConfirmationPromptQueue. Any other type throws NotImplementedException, so only
        /// these types can be withdrawn.
        /// </summary>
        private void ClosePromptCallback(PromptType promptType, int requestId)
        {
            switch (promptType)
            {
                case PromptType.LockFile:
                case PromptType.FileLockedByCollaborator:
                    if (SingletonDialog<LockUnlockDlg>.Active)
                    {
                        SingletonDialog<LockUnlockDlg>.Dialog().Close(requestId);
                    }
                    break;
                case PromptType.Login:
                    // The id check keeps a close request for an older login from shutting a login
                    // dialog opened for a newer request.
                    if (SingletonDialog<LoginDialogExternalBrowser>.Active && SingletonDialog<LoginDialogExternalBrowser>.Dialog().RequestId == requestId)
                    {
                        LoginDialogExternalBrowser.CloseCurrentDialogWithoutCallback();
                    }
                    break;
                case PromptType.LargeFolderDeleted:
                case PromptType.LargeFolderMoved:
                case PromptType.LargeFileUpload:
                case PromptType.ItemMovedFromCollaboratedToPrivateFolder:
                case PromptType.ItemMovedToExternallyOwnedFolder:
                case PromptType.MoveAndChangeCollaborators:
                case PromptType.MoveAndTransferOwnership:
                    // The seven confirmation types share one queue, and DiscardById removes only
                    // the entry with this request id.
                    syncConfirmationPromptQueue.DiscardById(requestId);
                    break;
                default:
                    throw new NotImplementedException();

            }
        }

        private void ShowPreferencesCallback()
        {
            Logger.Enter();
            // Preferences are opened through the hideUnhide field's Show.
            hideUnhide.Show();
        }

        private void ShowAboutDialogCallback()
        {
            Logger.Enter();
            OnAboutCommand();
        }

        private void ShowProblemItemsUICallback()
        {
            Logger.Enter();
            OnProblemItemsCommand(null);
        }

        private void ShowTransfersUICallback()
        {
            Logger.Enter();
            // The ShowReason value tells MainWindow.ShowUI which view to open, Transfers here and
            // Search below.
            this.MainWindow.ShowUI(MainWindow.ShowReason.CfStatusUITransfers);
        }

        private void ShowSearchUICallback()
        {
            Logger.Enter();
            this.MainWindow.ShowUI(MainWindow.ShowReason.CfStatusUISearch);
        }

        private bool IsUpdateAvailableCallback()
        {
            Logger.Enter();
            // Any update state other than None counts as available.
            return UpdateStatus != Update.None;
        }

        /// <summary>
        /// Reads the optional login entries and launches one of three login dialogs. TryGetValue
        /// sets its out variable to null when a key is missing, overwriting the string.Empty start
        /// values. Missing entries therefore reach the Launch methods as null, not as empty
        /// strings.
        /// </summary>
        private void HandleLogin(int requestId, Dictionary<string, string> data)
        {
            Logger.Info($"request id: {requestId}, data: {data.ToSanitizedDebugString()}");

            var url = string.Empty;
            var username = string.Empty;
            var password = string.Empty;
            var userAgent = string.Empty;
            var errorMessage = string.Empty;
            var loginFlow = string.Empty;
            var state = string.Empty;
            var codeChallenge = string.Empty;

            data.TryGetValue("url", out url);
            data.TryGetValue("username", out username);
            data.TryGetValue("password", out password);
            data.TryGetValue("useragent", out userAgent);
            data.TryGetValue("error", out errorMessage);
            data.TryGetValue("flow", out loginFlow);
            data.TryGetValue("state", out state);
            data.TryGetValue("codechallenge", out codeChallenge);

            // The flow comparison is exact and case-sensitive. ExternalBrowser gets the code
            // challenge and state but no user agent. WebView2 is used only when
            // WebView2Checker.Available is true. Any other case, including a null flow or WebView2
            // being unavailable, falls back to LoginDlgIE.
            if (loginFlow == "ExternalBrowser")
            {
                LoginDialogExternalBrowser.Launch(requestId, url, username, password, codeChallenge, state, errorMessage);
            }
            else if (loginFlow == "WebView2" && WebView2Checker.Available)
            {
                LoginDlgEdge.Launch(requestId, url, username, password, userAgent, errorMessage);
            }
            else
            {
                LoginDlgIE.Launch(requestId, url, username, password, userAgent, errorMessage);
            }
        }

        /// <summary>
        /// Every share entry is required. A missing key or an unparsable expiry throws inside the
        /// try block, and the exception is logged. In that case no dialog opens and no answer is
        /// sent for the request id.
        /// </summary>
        private void HandleShare(int requestId, Dictionary<string, string> data)
        {
            Logger.Info($"request id: {requestId}, data: {data.ToSanitizedDebugString()}");

            try
            {
                string uniqueItemId = data["unique_item_id"];
                string itemType = data["item_type"];
                string action = data["action"];
                string token = data["token"];
                // int.Parse turns "3600" into 3600. Text that is not a number, or a value outside
                // the int range, throws and lands in the catch below.
                int expirationInSeconds = int.Parse(data["token_expiry_in_s"]);

                // The web app URL override is always passed as null to ShareDlg.Launch.
                string apiUrl = null;
                ShareDlg.Launch(requestId, uniqueItemId, itemType, action, token, expirationInSeconds, apiUrl);
            }
            catch (Exception e)
            {
                Logger.LogException(Logger.LogLevel.Error, e);
            }
        }

        /// <summary>
        /// Checks failure_reason, then picks a prompt. A missing or unparsable reason is logged and
        /// the method returns without an answer. Enum.TryParse also accepts numeric text, so a
        /// number that matches no named reason parses successfully and then throws in the default
        /// case.
        /// </summary>
        private void HandleShareFailedPrompt(int requestId, Dictionary<string, string> data)
        {
            Logger.Info($"requestId: {requestId}, data: {data.ToDebugString()}");

            if (!data.ContainsKey("failure_reason"))
            {
                Logger.Error($"Missing parameter: 'failure_reason'");
                return;
            }
            if (!Enum.TryParse(data["failure_reason"], out BelleLin.ShareFailureReason failureReason))
            {
                Logger.Error($"Invalid failure_reason: '{data["failure_reason"]}'");
                return;
            }

            switch (failureReason)
            {
                // The server and network errors use ShowPromptWithRetry, which always answers
                // "retry" or "cancel". The blocked-version case answers through
                // ShowPromptWithExternalLink. ItemNotAvailable and UnexpectedError use
                // ShowPromptDefault, which sends no answer.
                case BelleLin.ShareFailureReason.ShareFailedError:
                    ShowPromptWithRetry(
                        requestId,
                        Properties.Resources.ShareDialogServerErrorTitle,
                        Properties.Resources.ShareDialogServerErrorMessage);
                    break;
                case BelleLin.ShareFailureReason.NetworkError:
                    ShowPromptWithRetry(
                        requestId,
                        StringUtils.SafeFormat(Properties.Resources.ShareDialogNetworkUnavailableErrorTitle, Properties.Resources.ProductName),
                        StringUtils.SafeFormat(Properties.Resources.ShareDialogNetworkUnavailableErrorMessage, Properties.Resources.ProductName));
                    break;
                case BelleLin.ShareFailureReason.BlockedApiVersion:
                    var blockedApiVersionDetailsLink = "https://support.example/articles/browser-and-os-support-policy";
                    ShowPromptWithExternalLink(
                        requestId,
                        Properties.Resources.WebView2UpdateDialogTitle,
                        Properties.Resources.WebView2UpdateDialogMessage,
                        blockedApiVersionDetailsLink);
                    break;
                case BelleLin.ShareFailureReason.ItemNotAvailable:
                    ShowPromptDefault(
                        Properties.Resources.ShareDialogItemNotAvailableErrorTitle,
                        StringUtils.SafeFormat(Properties.Resources.ShareDialogItemNotAvailableErrorMessage, Properties.Resources.ProductName));
                    break;
                case BelleLin.ShareFailureReason.UnexpectedError:
                    ShowPromptDefault(
                        Properties.Resources.ShareDialogUnexpectedErrorTitle,
                        Properties.Resources.ShareDialogUnexpectedErrorMessage);
                    break;
                default:
                    throw new InvalidEnumArgumentException();
            }
        }

        /// <summary>
        /// Swaps the order of the arguments for PromptDlg.Show, which takes the message first. No
        /// IPC answer is sent.
        /// </summary>
        private void ShowPromptDefault(string title, string message)
        {
            PromptDlg.Show(message, title);
        }

        /// <summary>
        /// Cancel fills the first button slot and Retry is the default button. Only the default
        /// button gives "retry", and any other result, such as Cancel, gives "cancel", which is
        /// sent under the request id.
        /// </summary>
        private void ShowPromptWithRetry(int requestId, string title, string message)
        {
            var result = PromptDlg.Show(message,
                title,
                null, null, false, null, false,
                Properties.Resources.CancelButton,
                null,
                Properties.Resources.RetryButton);
            var response = result.ButtonClicked == PromptDlg.PromptResult.Button.DefaultButton ? "retry" : "cancel";
            IPC.ShowPromptResponse(requestId, response);
        }
    }
}
