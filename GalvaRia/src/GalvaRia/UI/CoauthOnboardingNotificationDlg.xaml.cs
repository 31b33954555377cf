/*
 * Shows a popup that offers co-authoring setup and drives a separate singleton CoauthOnboardingDlg
 * based on the user's choice. The view model is bound before InitializeComponent. On load the
 * popup logs and sends an FTUX_SHOWN count metric tagged CoAuth, and closing it also closes the
 * singleton dialog. Clicking Set Up hides the popup and runs the auto-provisioning script over
 * IPC. The deep-link feature flag and the script result then decide whether to record deep-link
 * use and close, or to show the singleton dialog.
 */
using Shared;
using Shared.UI;
using System.Collections.Generic;
using System.Windows;

namespace GalvaRia.UI
{
    public partial class CoauthOnboardingNotificationDlg : PopupDialog
    {
        /// <summary>
        /// The view model entity.
        /// </summary>
        internal CoauthOnboardingNotificationDlgViewModel ViewModel
        {
            get;
        } = new CoauthOnboardingNotificationDlgViewModel();

        /// <summary>
        /// Constructs the co-authoring onboarding notification dialog.
        /// </summary>
        public CoauthOnboardingNotificationDlg() : base(false, false, false)
        {
            // DataContext is assigned before InitializeComponent so the XAML bindings find the
            // view model on their first evaluation.
            DataContext = ViewModel;
            InitializeComponent();

            Loaded += (s, e) =>
            {
                Logger.Info("Loaded");
            };

            SetupNotification();

            Loaded += (s, e) =>
            {
                Model.IPC.SendCountMetric("FTUX_SHOWN", 1L, new Dictionary<string, string>() { { "source", "CoAuth" } });
            };

            Closed += (s, e) =>
            {
                // Closing this popup also closes the singleton onboarding dialog, so neither is
                // left open after the popup goes away.
                SingletonDialog<CoauthOnboardingDlg>.Close();
            };

            Closed += (s, e) =>
            {
                Logger.Info("Closed");
            };
        }

        internal void InitializeData(CoauthOnboardingTrigger showTrigger)
        {
            // Passes the trigger straight to the singleton CoauthOnboardingDlg; this popup keeps
            // no copy of it.
            SingletonDialog<CoauthOnboardingDlg>.Dialog().InitializeData(showTrigger);
        }

        /// <summary>
        /// Handles the Set Up button click event of current dialog.
        /// </summary>
        private void OnSetUpButtonClicked(object sender, RoutedEventArgs events)
        {
            // Hide keeps the window alive while the script runs; it is closed later in every
            // branch below, or, with the flag off, when the onboarding dialog closes.
            Hide();
            SingletonDialog<CoauthOnboardingDlg>.Dialog().SetUpButtonClicked();
            var autoProvisioningResult = Model.IPC.RunCoAuthoringAutoProvisioningScript();

            // A null result counts as failure, but the flow continues after the warning.
            bool failedToRunAutoProvisioning = (autoProvisioningResult == null || !autoProvisioningResult.Result);
            if (failedToRunAutoProvisioning)
            {
                Logger.Warning("Engine failed to execute co-authoring auto-provisioning script." +
                    " Drivehub might not be visible under Open tab in Office applications.");
            }

            // A null Features object is treated the same as the flag being off.
            if (Model.EngineFeatures.Features?.CoAuthOnboardingWithDeepLinkEnabled ?? false)
            {
                // Only a successful run that reports the AutoProvisioning setup method takes the
                // deep-link path; any other script type falls through to showing the dialog.
                if (!failedToRunAutoProvisioning && autoProvisioningResult != null &&
                     autoProvisioningResult.ScriptType == BelleLin.CoAuthOnboardingSetupMethod.AutoProvisioning)
                {
                    SingletonDialog<CoauthOnboardingDlg>.Dialog().SetDeepLinkToOfficeAppUsedStatus();
                    Close();
                }
                else
                {
                    // Show dialog only if deeplink auto provision failed to setup or 
                    // not enough permission to run the script.
                    Close(); // Close the current dialog.
                    SingletonDialog<CoauthOnboardingDlg>.Show();
                }
            }
            else
            {
                // Show coauthOnboarting confirmation popup dialog.
                SingletonDialog<CoauthOnboardingDlg>.Show().Closed += (s, e) => { Close(); };
            }
        }
    }
}
