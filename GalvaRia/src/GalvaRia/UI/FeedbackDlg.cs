/*
 * Shows the error or feedback prompt that matches a Feedback.Reason and turns the user's answer
 * into decisions. Show picks one of three layouts. The first is a plain message with send/close or
 * OK buttons. The second is a reset prompt with preserve and send-logs check boxes, which also
 * records a count metric tagged with the reason. The third is a preserve-and-logout prompt for a
 * sync root already used elsewhere. GetMessage, GetTitle and GetResetTitle supply the strings.
 * Callers then pass the returned PromptResult to ShouldSendLogs, ShouldPreserveUnsyncedItems and
 * ShouldLogout.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;

using GalvaRia.Model;
using GalvaRia.Properties;

using Shared;
using Shared.UI;

using SyncUIIPC;

namespace GalvaRia.UI
{
    internal static class FeedbackDlg
    {
        internal const string SupportUrl = "https://support.example";

        /// <summary>
        /// ShouldSendLogs and ShouldLogout compare ButtonClicked with these values, so they must
        /// stay in step with the button slots that Show fills.
        /// </summary>
        internal const PromptDlg.PromptResult.Button SendLogs = PromptDlg.PromptResult.Button.Button2;
        internal const PromptDlg.PromptResult.Button LogoutButton = PromptDlg.PromptResult.Button.Button1;

        internal const string OneClickResetShownMetricName = "ONE_CLICK_RESET_SHOWN";
        internal const string ReasonTagName = "metric_tags_reason";

        internal static PromptDlg.PromptResult Show(Feedback.Reason reason, bool sendLogsEnabled)
        {
            // The reasons listed above default share its branch, and so does any reason not named
            // in the two later groups, such as Crash or CrashWithNewerDbVersion. GetMessage throws
            // for reasons it does not handle, so any reason reaching this default must also be
            // handled there.
            switch (reason)
            {
                case Feedback.Reason.ExitWithBlockedProtocolError:
                case Feedback.Reason.CrashWithOpenHandlesInSylaRio:
                case Feedback.Reason.PreserveUnsyncedContentFailed:
                case Feedback.Reason.OneClickAutoResetFailed:
                case Feedback.Reason.PlatformSpecificDataCleanupFailed:
                case Feedback.Reason.CrashWithCbfsDriverNotLoaded:
                case Feedback.Reason.ExitWithInvalidProxyConfig:
                case Feedback.Reason.MountPointInvalid:
                case Feedback.Reason.AutoupdateFailure:
                case Feedback.Reason.MountPointInUseByOther:
                case Feedback.Reason.UserFeedback:
                default:
                    // With log sending enabled, the dialog gets Send and Close texts. Otherwise it
                    // passes null in place of the send text and uses OK for the last text.
                    return PromptDlg.Show(
                        GetMessage(reason, sendLogsEnabled),
                        GetTitle(reason),
                        null,
                        null,
                        false,
                        null,
                        false,
                        null,
                        sendLogsEnabled ? Resources.FeedbackSendButton : null,
                        sendLogsEnabled ? Resources.CloseButton : Resources.OKButton);

                case Feedback.Reason.CrashWithEngineStreemDBInconsistency:
                case Feedback.Reason.CrashWithEngineStreemOutOfSync:
                case Feedback.Reason.CrashWithStreemDBCorrupt:
                case Feedback.Reason.CrashWithRemoteResetRequested:
                case Feedback.Reason.CfDataInstanceMismatch:
                case Feedback.Reason.CfSyncRootNotClearedProperly:
                case Feedback.Reason.CfNotSupportedOnMachine:
                case Feedback.Reason.CfNotSupportedOnMachineForceEnabled:
                case Feedback.Reason.CfMigrationFromCbfsFailed:
                case Feedback.Reason.CfMigrationFromCbfsFailedNameInUse:
                case Feedback.Reason.CfMigrationFromCbfsFailedMigrationStalled:
                case Feedback.Reason.IncompleteLogoutDetected:
                case Feedback.Reason.CfNodeCountMismatch:

                    // The metric is sent before the prompt is built. The interpolated enum gives
                    // the member name as the tag value.
                    IPC.SendCountMetric(OneClickResetShownMetricName, 1, new Dictionary<string, string>
                    {
                        { ReasonTagName, $"{reason}" }
                    });

                    // Reset prompts use GetResetTitle rather than GetTitle, so the two
                    // not-supported reasons can carry their own titles.
                    var resetDlgTitle = GetResetTitle(reason);
                    var oneClickPreserveText = Resources.FeedbackPreserveFilesCheckBox.SafeFormat(Resources.CompanyName);
                    // Without log sending, the send-logs check box text is null.
                    var sendLogsText = sendLogsEnabled ? Resources.FeedbackSendLogsCheckBox.SafeFormat(Resources.CompanyName) : null;
                    var resetButtonText = Resources.FeedbackResetButtonText;
                    return PromptDlg.Show(
                            GetMessage(reason, sendLogsEnabled),
                            resetDlgTitle,
                            null,
                            oneClickPreserveText,
                            true,
                            sendLogsText,
                            sendLogsEnabled,
                            null,
                            null,
                            resetButtonText,
                            false,
                            true);

                // This layout never offers log sending, so GetMessage is called with false. The
                // prompt pairs a logout text with an exit text.
                case Feedback.Reason.CfSyncrootAlreadyExistsElsewhere:
                    var preserveFilesCount = Resources
                        .CloudFilesSyncrootWasUsedElsewherePreserveCheckbox.SafeFormat(Resources.CompanyName);
                    return PromptDlg.Show(
                        GetMessage(reason, false),
                        GetTitle(reason),
                        null,
                        preserveFilesCount,
                        true,
                        null,
                        false,
                        Resources.LogoutDlgLogOutButton,
                        null,
                        Resources.ExitButton);
            }
        }

        internal static bool ShouldSendLogs(PromptDlg.PromptResult result)
        {
            // In the reset layout, logs are chosen through the second check box. Otherwise the
            // choice is made by clicking Button2. For example, a reset answer with CheckBox2 set
            // returns true whatever ButtonClicked holds.
            return result.Reset ? result.CheckBox2 : result.ButtonClicked == SendLogs;
        }

        internal static bool ShouldPreserveUnsyncedItems(PromptDlg.PromptResult result)
        {
            // The reset and sync root layouts put their preserve text in the first check box slot,
            // so this reads that choice.
            return result.CheckBox1;
        }

        internal static bool ShouldLogout(PromptDlg.PromptResult result)
        {
            // Either the result's Logout flag or a click on Button1 counts as a logout.
            return result.Logout || result.ButtonClicked == LogoutButton;
        }

        /// <summary>
        /// Most error reasons choose between a send-logs and a no-send-logs resource, then fill in
        /// product name, support address and company name. The argument order differs per resource,
        /// so it must match each string's placeholders.
        /// </summary>
        private static string GetMessage(Feedback.Reason reason, bool sendLogsEnabled)
        {
            switch (reason)
            {
                case Feedback.Reason.UserFeedback:
                    return Resources.FeedbackMessage.SafeFormat(
                                                            Resources.CompanyName,
                                                            SupportUrl);

                // Crash is not listed in Show, so it reaches this message through Show's default
                // branch and the plain layout.
                case Feedback.Reason.Crash:
                    return (sendLogsEnabled
                                            ? Resources.FeedbackCrashingMessage
                                            : Resources.FeedbackCrashingNoSendLogsMessage).
                                                          SafeFormat(Resources.ProductName,
                                                            SupportUrl,
                                                            Resources.CompanyName);
                case Feedback.Reason.AutoupdateFailure:
                    return (sendLogsEnabled
                        ? Resources.FeedbackAutoupdateFailedMessage
                        : Resources.FeedbackAutoupdateFailedNoSendLogsMessage).
                        SafeFormat(Resources.ProductName,
                            SupportUrl,
                            Resources.CompanyName);

                case Feedback.Reason.CrashWithOpenHandlesInSylaRio:
                    return (sendLogsEnabled
                                            ? Resources.FeedbackCrashingWithOpenHandlesInSylaRioMessage
                                            : Resources.FeedbackCrashingWithOpenHandlesInSylaRioNoSendLogsMessage).
                                                          SafeFormat(Resources.ProductName,
                                                            SupportUrl,
                                                            Resources.CompanyName);

                case Feedback.Reason.CrashWithNewerDbVersion:
                    return (sendLogsEnabled
                        ? Resources.FeedbackCrashingWithNewerDbVersionMessage
                        : Resources.FeedbackCrashingWithNewerDbVersionNoSendLogsMessage).
                        SafeFormat(Resources.ProductName,
                            SupportUrl,
                            Resources.CompanyName);

                // The proxy message takes only the support address and company name, with no
                // product name.
                case Feedback.Reason.ExitWithInvalidProxyConfig:
                    return (sendLogsEnabled
                                            ? Resources.FeedbackInvalidProxyMessage
                                            : Resources.FeedbackInvalidProxyNoSendLogsMessage)
                                                          .SafeFormat(
                                                            SupportUrl,
                                                            Resources.CompanyName);

                // All reset reasons except the two not-supported ones share one message, and none
                // of them depends on sendLogsEnabled.
                case Feedback.Reason.IncompleteLogoutDetected:
                case Feedback.Reason.CrashWithEngineStreemDBInconsistency:
                case Feedback.Reason.CrashWithEngineStreemOutOfSync:
                case Feedback.Reason.CrashWithStreemDBCorrupt:
                case Feedback.Reason.CrashWithRemoteResetRequested:
                case Feedback.Reason.CfDataInstanceMismatch:
                case Feedback.Reason.CfSyncRootNotClearedProperly:
                case Feedback.Reason.CfMigrationFromCbfsFailed:
                case Feedback.Reason.CfMigrationFromCbfsFailedNameInUse:
                case Feedback.Reason.CfMigrationFromCbfsFailedMigrationStalled:
                case Feedback.Reason.CfNodeCountMismatch:
                    return
                        Resources.FeedbackOneClickResetMessage.SafeFormat(
                            Resources.ProductName,
                            Resources.CompanyName);

                case Feedback.Reason.CfNotSupportedOnMachine:
                    return
                        Resources.FeedbackCfNotSupportedOnMachineMessage.SafeFormat(
                            Resources.ProductName,
                            Resources.CompanyName);

                case Feedback.Reason.CfNotSupportedOnMachineForceEnabled:
                    return
                        Resources.FeedbackCfNotSupportedOnMachineForceEnabledMessage.SafeFormat(
                            Resources.ProductName);

                case Feedback.Reason.OneClickAutoResetFailed:
                case Feedback.Reason.PreserveUnsyncedContentFailed:
                case Feedback.Reason.PlatformSpecificDataCleanupFailed:
                    // These logout messages take four arguments, including an extra help article
                    // address between the product name and the support address.
                    return
                        (sendLogsEnabled
                                    ? Resources.FeedbackLogoutMessage
                                    : Resources.FeedbackLogoutNoSendLogsMessage).
                                      SafeFormat(Resources.ProductName,
                                        "https://support.example/articles/drive-basics",
                                        SupportUrl,
                                        Resources.CompanyName);

                case Feedback.Reason.ExitWithBlockedProtocolError:
                    return Resources.FeedbackExitingWithBlockedProtocolErrorNoSendLogsMessage.SafeFormat(Resources.ProductName);

                case Feedback.Reason.CrashWithCbfsDriverNotLoaded:
                    return Resources.FeedbackCrashingWithCbfsDriverNotLoaded.SafeFormat(Resources.ProductName, SupportUrl, Resources.CompanyName);

                case Feedback.Reason.MountPointInvalid:
                    // These two use string.Format directly, which throws FormatException if the
                    // resource holds a placeholder above {1}.
                    return string.Format(
                        Resources.FeedbackInvalidMountPointMessage,
                        Resources.ProductName,
                        "https://support.example/articles/default-folder-location");

                case Feedback.Reason.MountPointInUseByOther:
                    return string.Format(
                        Resources.FeedbackMountPointInUseByOther,
                        Resources.ProductName,
                        "https://support.example/articles/default-folder-location");

                case Feedback.Reason.CfSyncrootAlreadyExistsElsewhere:
                    return Resources.CloudFilesSyncrootWasUsedElsewhereMessage.SafeFormat(Resources.ProductName);

                // A reason with no case here throws. In the reset layout that would happen after
                // the metric was already sent, because GetMessage runs as an argument after it.
                default:
                    throw new InvalidEnumArgumentException();
            }
        }

        /// <summary>
        /// Only UserFeedback gets the feedback title, and every other reason shows the generic
        /// error title.
        /// </summary>
        private static string GetTitle(Feedback.Reason reason)
        {
            switch (reason)
            {
                case Feedback.Reason.UserFeedback:
                    return Resources.FeedbackTitle;

                default:
                    return PromptDlg.ErrorTitle;
            }
        }

        /// <summary>
        /// Only the reset layout calls this. Reasons other than the two not-supported ones fall to
        /// the default one-click reset title.
        /// </summary>
        private static string GetResetTitle(Feedback.Reason reason)
        {
            switch (reason)
            {
                case Feedback.Reason.CfNotSupportedOnMachine:
                    return Resources.FeedbackCfNotSupportedOnMachineTitle.SafeFormat(Resources.ProductName);

                case Feedback.Reason.CfNotSupportedOnMachineForceEnabled:
                    return Resources.FeedbackCfNotSupportedOnMachineForceEnabledTitle;

                default:
                    return Resources.FeedbackOneClickResetDialogTitle.SafeFormat(Resources.ProductName);
            }
        }
    }
}
