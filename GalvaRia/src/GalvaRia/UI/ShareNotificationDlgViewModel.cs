/*
 * View model for the share notification, formatting header and description from resource patterns,
 * choosing which animation the view plays, and providing a close command. GifName returns the
 * cloud files animation only when the feature set exists and CFEnabled is true. A null Features
 * object or a flag that is false or null selects the other animation.
 */
using Shared.UI;
using Shared;
using GalvaRia.UI;
using GalvaRia.Model;

namespace GalvaRia.UI
{
    /// <summary>
    /// Provides the view model for the share FTUX notification.
    /// </summary>
    class ShareNotificationDlgViewModel : NotifyPropertyChangedBase
    {
        internal ShareNotificationDlgViewModel()
        {
            CloseDialogCommand = new BasicCommand(OnCloseCommand);
        }

        public BasicCommand CloseDialogCommand { get; }
        public string HeaderText => StringUtils.SafeFormat(Properties.Resources.ShareAdvertisingText, Properties.Resources.ProductName);
        /// <summary>
        /// The product name fills the first placeholder and the service name the second, the
        /// reverse of the folder redirection description's order.
        /// </summary>
        public string DescriptionText => StringUtils.SafeFormat(Properties.Resources.ShareDescriptionText, Properties.Resources.ProductName, Properties.Resources.ServiceName);
        public string GifName
        {
            get
            {
                if (EngineFeatures.Features?.CFEnabled == true)
                    return "ShareNotificationAnimationCloudFiles";
                else
                    return "ShareNotificationAnimationCBFS";
            }
        }

        /// <summary>
        /// Because of the null-conditional call, a parameter that is null or not a
        /// ShareNotificationDlg is ignored and nothing is closed.
        /// </summary>
        void OnCloseCommand(object parameter)
        {
            Logger.Enter();
            (parameter as ShareNotificationDlg)?.Close();
        }
    }
}
