using Shared;
using Shared.UI;
using IO = System.IO;
using System.Windows;
using GalvaRia.Properties;

namespace GalvaRia.UI
{
    /// <summary>
    /// This class acts as the ViewModel in the MVVM design pattern for CoauthOnboardingNotificationDlg.
    /// </summary>
    internal class CoauthOnboardingNotificationDlgViewModel : NotifyPropertyChangedBase
    {
        /// <summary>
        /// Passed as the second format argument to the benefits text, so the resource string must
        /// accept two placeholders.
        /// </summary>
        private const string instructionUrl = "https://support.example/coauthoring";

        internal CoauthOnboardingNotificationDlgViewModel()
        {
            CloseDialogCommand = new BasicCommand(OnCloseCommand);
        }

        /// <summary>
        /// Close Dialog Command
        /// </summary>
        public BasicCommand CloseDialogCommand { get; }

        /// <summary>
        /// The co-authoring advertising Header Text
        /// </summary>
        public string CoAuthoringAdvertisingText
        {
            get
            {
                // SafeFormat inserts the service name into the localized advertising text.
                return StringUtils.SafeFormat(Resources.CoauthOnboardingAdvertisingText, Resources.ServiceName);
            }
        }

        /// <summary>
        /// Header text
        /// </summary>
        public string HeaderText
        {
            get
            {
                // Header and body are aliases so the markup binds to layout-neutral names while
                // the content properties keep descriptive names.
                return CoAuthoringAdvertisingText;
            }
        }

        /// <summary>
        /// The co-authoring benefits text
        /// </summary>
        public string CoAuthoringBenefitsText
        {
            get
            {
                // The service name goes in as the first argument and the instruction link as the
                // second.
                return StringUtils.SafeFormat(Resources.CoauthOnboardingBenefitsText, Resources.ServiceName,instructionUrl);
            }
        }

        /// <summary>
        /// Body text
        /// </summary>
        public string BodyText
        {
            get
            {
                // Read once by the markup (OneTime binding), so a later change will not reach the
                // view.
                return CoAuthoringBenefitsText;
            }
        }

        /// <summary>
        /// Text to be displayed on Close Button
        /// </summary>
        public string CancelButtonText
        {
            get
            {
                return Resources.CoauthOnboardingCloseButton;
            }
        }

        /// <summary>
        /// Text to be displayed on Set Up Button
        /// </summary>
        public string SetUpButtonText
        {
            get
            {
                return Resources.CoauthOnboardingSetUpButton;
            }
        }


        /// <summary>
        /// Close Notifcation Dialog
        /// </summary>
        /// <param name="parameter"></param>
        private void OnCloseCommand(object parameter)
        {
            Logger.Enter();
            (parameter as CoauthOnboardingNotificationDlg).Close();
        }
    }
}
