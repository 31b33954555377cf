/*
 * View model for the Send to Sign notification, formatting header and body text from resource
 * patterns with the service name. It supplies the cancel button label and a close command for the
 * dialog passed as the parameter. HeaderText and BodyText forward to the advertising and
 * description properties, so both pairs of names bind to the same strings.
 */
using Shared;
using Shared.UI;
using GalvaRia.Model;

namespace GalvaRia.UI
{
    /// <summary>
    /// Provides the view model for the Send to Sign -FTUX.
    /// </summary>
    class SendToSignNotificationDlgViewModel : NotifyPropertyChangedBase
    {
        internal SendToSignNotificationDlgViewModel()
        {
            CloseDialogCommand = new BasicCommand(OnCloseCommand);
        }

        public BasicCommand CloseDialogCommand { get; }
        public string SendToSignAdvertisingText => StringUtils.SafeFormat(Properties.Resources.SendToSignAdvertisingText, Properties.Resources.ServiceName);
        public string HeaderText => SendToSignAdvertisingText;
        public string SendToSignDescriptionText => StringUtils.SafeFormat(Properties.Resources.SendToSignDescriptionText, Properties.Resources.ServiceName);
        public string BodyText => SendToSignDescriptionText;
        public string CancelButtonText => Properties.Resources.SendToSignNotificationCloseButton;

        /// <summary>
        /// Unlike the dialog's cancel click handler, this command does not set the seen flag and
        /// only closes the window.
        /// </summary>
        void OnCloseCommand(object parameter)
        {
            Logger.Enter();
            (parameter as SendToSignNotificationDlg).Close();
            
        }
    }
}
