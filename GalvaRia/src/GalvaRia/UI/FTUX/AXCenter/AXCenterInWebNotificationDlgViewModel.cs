/*
 * View model for the AX Center in-web notification dialog. It builds the header and description by
 * formatting localized resource strings with the feature and product names. It picks an animation
 * name by whether the CF engine feature is enabled, and exposes a close command that closes the
 * dialog passed as its parameter.
 */
using Shared;
using Shared.UI;

namespace GalvaRia.UI.FTUX.AXCenter
{
    internal class AXCenterInWebNotificationDlgViewModel
    {
        internal AXCenterInWebNotificationDlgViewModel()
        {
            CloseDialogCommand = new BasicCommand(OnCloseCommand);
        }

        public BasicCommand CloseDialogCommand { get; }

        public string HeaderText => StringUtils.SafeFormat(Properties.Resources.AXCenterInWebAdvertisingText, Properties.Resources.MilarenAIFeatureName, Properties.Resources.ProductName);

        public string DescriptionText => StringUtils.SafeFormat(
            Properties.Resources.AXCenterInWebDescriptionText,
            Properties.Resources.ProductName,
            StringUtils.SafeFormat(Properties.Resources.ContextMenuAskMilarenAI, Properties.Resources.MilarenAIFeatureName),
            StringUtils.SafeFormat(Properties.Resources.ContextMenuSummarizeWithMilarenAI, Properties.Resources.MilarenAIFeatureName),
            Properties.Resources.MilarenAIFeatureName);

        /// <summary>
        /// When Features is null or CFEnabled is false, the CBFS animation is chosen.
        /// </summary>
        public string GifName => Model.EngineFeatures.Features?.CFEnabled ?? false ? "AXCenterInWebNotificationAnimationCloudFiles" : "AXCenterInWebNotificationAnimationCBFS";

        private void OnCloseCommand(object parameter)
        {
            // The command parameter must be the dialog itself; null or any other object is ignored
            // after the entry is logged.
            Logger.Enter();
            (parameter as AXCenterInWebNotificationDlg)?.Close();
        }
    }
}
