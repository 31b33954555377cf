/*
 * View model for the folder redirection notification, supplying header and description text
 * formatted from resources, a close command, and the calls that store the seen flag and report
 * metrics. The dialog calls MarkAsSeen and SendShownMetric on load and SendDismissedMetric on
 * close. OnCloseCommand sets a flag before closing so the dismissed metric can tell the close
 * button apart from other ways the window closes.
 */
using System.Collections.Generic;
using GalvaRia.Model;
using Shared;
using Shared.UI;

namespace GalvaRia.UI
{
    /// <summary>
    /// Provides the view model for the folder redirection FTUX notification.
    /// </summary>
    class FolderRedirectionNotificationDlgViewModel : NotifyPropertyChangedBase
    {
        /// <summary>
        /// Set only by OnCloseCommand, and it stays false when the window closes any other way,
        /// which the dismissed metric reports as x_button.
        /// </summary>
        bool _closedWithButton;

        internal FolderRedirectionNotificationDlgViewModel()
        {
            CloseDialogCommand = new BasicCommand(OnCloseCommand);
        }

        internal void MarkAsSeen()
        {
            RegistryUtils.SetCurrentUserBool("SeenFolderRedirectionFTUX", true);
        }

        internal void SendShownMetric() => IPC.SendCountMetric("FTUX_SHOWN", 1, new Dictionary<string, string>() { ["source"] = "Folder Redirection" });

        /// <summary>
        /// Reads _closedWithButton at the time of the call, so it gives close_button only if
        /// OnCloseCommand ran before the dialog's Closed handler called this.
        /// </summary>
        internal void SendDismissedMetric() => IPC.SendCountMetric("FOLDER_REDIRECTION_FTUX_DISMISSED", 1, new Dictionary<string, string>() { ["user_response"] = _closedWithButton ? "close_button" : "x_button" });

        public BasicCommand CloseDialogCommand { get; }
        /// <summary>
        /// The description pattern takes the service name as its first argument and the product
        /// name as its second.
        /// </summary>
        public string FolderRedirectionDescriptionText => StringUtils.SafeFormat(Properties.Resources.FolderRedirectionDescriptionText, Properties.Resources.ServiceName, Properties.Resources.ProductName);
        public string FolderRedirectionHeaderText => StringUtils.SafeFormat(Properties.Resources.FolderRedirectionHeaderText, Properties.Resources.ServiceName);

        void OnCloseCommand(object parameter)
        {
            Logger.Enter();
            Logger.Info("'Close' button clicked in Folder Redirection FTUX. Setting Folder Redirection FTUX as seen.");
            // Assigned before Close so that the Closed handler, which sends the dismissed metric,
            // already sees it as true.
            _closedWithButton = true;
            (parameter as FolderRedirectionNotificationDlg).Close();
        }
    }
}
