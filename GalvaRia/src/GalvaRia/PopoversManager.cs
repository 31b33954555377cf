/*
 * Maps a popover notification type to the dialog that shows it. Only Share and AXCenterInWeb open
 * a dialog; every other type, listed or not, is only logged. Both dialogs go through the same two
 * steps. First, any open instance of that singleton dialog is closed. Then Dialog() supplies the
 * instance that is handed to PopupDialogManager.ShowOrQueueDialog.
 */
using GalvaRia.Model;
using Shared;
using Shared.UI;

namespace GalvaRia
{
    internal class PopoversManager
    {
        private PopoversManager() { }

        public static PopoversManager Instance { get { return instance; } }

        public static void Show(PopoverNotificationType notificationType)
        {
            Logger.Enter();
            Logger.Info($"PopoverManager:Show -> {notificationType}");
            switch (notificationType)
            {
                // The listed types and the default branch behave the same way. To support one of
                // these types, move it out of this group into its own case.
                case PopoverNotificationType.Canvas:
                case PopoverNotificationType.CanvasFollowUp:
                case PopoverNotificationType.HideUnhide:
                case PopoverNotificationType.Thumbnails:
                case PopoverNotificationType.SendToSign:
                case PopoverNotificationType.CoAuthOnboarding:
                case PopoverNotificationType.CoAuthOnboardingFollowUp:
                case PopoverNotificationType.Discoverability:
                case PopoverNotificationType.CloudFiles:
                    Logger.Info($"Feature {notificationType} not supported in Popovers Manager yet");
                    break;
                case PopoverNotificationType.Share:
                    ShowSharePopover();
                    break;
                case PopoverNotificationType.AXCenterInWeb:
                    ShowAXCenterInWebPopover();
                    break;
                default:
                    Logger.Info($"Feature {notificationType} not supported in Popovers Manager yet");
                    break;
            }
        }

        private static void ShowSharePopover()
        {
            Logger.Info("Displaying USM Share FTUX popover");

            // Closing first means the instance passed to ShowOrQueueDialog below is the one
            // Dialog() returns after any earlier share dialog has been closed.
            GalvaRia.UI.SingletonDialog<GalvaRia.UI.ShareNotificationDlg>.Close();

            PopupDialogManager.ShowOrQueueDialog(
                GalvaRia.UI.SingletonDialog<GalvaRia.UI.ShareNotificationDlg>.Dialog()
                );
        }

        private static void ShowAXCenterInWebPopover()
        {
            Logger.Info("Displaying AX Center in Web FTUX popover");

            GalvaRia.UI.SingletonDialog<GalvaRia.UI.AXCenterInWebNotificationDlg>.Close();

            PopupDialogManager.ShowOrQueueDialog(
                GalvaRia.UI.SingletonDialog<GalvaRia.UI.AXCenterInWebNotificationDlg>.Dialog()
                );
        }

        private static readonly PopoversManager instance = new PopoversManager();
    }
}
