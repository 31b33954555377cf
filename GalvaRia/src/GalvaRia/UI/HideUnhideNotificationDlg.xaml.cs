/*
 * Shows a first-run popup that introduces the hide/unhide feature and records how the user left
 * it. The dialog creates its view model and binds it as the data context. Loading the dialog sends
 * a shown metric. Closing it by any route sends a dismissed metric, marks the popup as seen and
 * stores the next reminder time. The command handlers write userResponse before closing the
 * window, so the Closed handler reports whichever route was taken.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using GalvaRia.UI.Components;
using GalvaRia.Model;
using Shared;
using Shared.UI;

namespace GalvaRia.UI
{
    public partial class HideUnhideNotificationDlg : PopupDialog
    {
        internal HideUnhideNotificationDlgViewModel ViewModel { get; } = new HideUnhideNotificationDlgViewModel();

        public HideUnhideNotificationDlg()
          : base(false, false, false)
        {
            // The data context is assigned before InitializeComponent, so the XAML bindings
            // resolve against the view model as soon as they are created.
            DataContext = ViewModel;
            InitializeComponent();

            Loaded += (s, e) =>
            {
                Logger.Info($"Loaded");
                // Send FTUX shown metric
                HideUnhideNotificationDlgViewModel.SendShownMetric();
            };

            // Closed fires for the title-bar button as well as for both commands, so the seen flag
            // and reminder are written once on every path out of the dialog.
            Closed += (s, e) =>
            {
                ViewModel.MarkFTUXSeenAndScheduleReminder();
            };
        }
    }

    class HideUnhideNotificationDlgViewModel : NotifyPropertyChangedBase
    {
        /// <summary>
        /// This is the reported value when neither command ran, meaning the window was closed some
        /// other way, such as the title bar.
        /// </summary>
        private string userResponse = "Close via title-bar";

        internal HideUnhideNotificationDlgViewModel()
        {
            CloseDialogCommand = new BasicCommand(OnCloseCommand);
            OpenPreferencesCommand = new BasicCommand(OnOpenPreferencesCommand);
        }
        
        internal static void SendShownMetric()
        {
            IPC.SendCountMetric(
                "FTUX_SHOWN",
                1,
                new Dictionary<string, string> { ["source"] = "Hide/Unhide" });
        }

        internal void SendDismissedMetric()
        {
            IPC.SendCountMetric(
                "HIDE_UNHIDE_FTUX_DISMISSED",
                1,
                new Dictionary<string, string> { ["user_response"] = userResponse });
        }

        /// <summary>
        /// The reminder is stored as UTC text in the sortable "u" pattern (yyyy-MM-dd HH:mm:ssZ),
        /// five days after the moment of closing.
        /// </summary>
        internal void MarkFTUXSeenAndScheduleReminder()
        {
            Logger.Info("Closed");
            // Send metric for dialog dismissed
            SendDismissedMetric();
            
            // Mark FTUX as seen only when user interacts with the dialog
            RegistryUtils.SetCurrentUserBool("SeenHideUnhideFTUX", true, false);

            // Set next reminder for 5 days from now
            RegistryUtils.SetCurrentUserString(
            "NextHideUnhideReminderTime", 
            DateTimeOffset.UtcNow.AddDays(5).ToString("u"));
        }

        public BasicCommand CloseDialogCommand { get; }
        public BasicCommand OpenPreferencesCommand { get; }

        /// <summary>
        /// Inserts the product name into the localized description template.
        /// </summary>
        public string DescriptionText => StringUtils.SafeFormat(GalvaRia.Properties.Resources.HideUnhideDescriptionText, GalvaRia.Properties.Resources.ProductName);

        private void OnCloseCommand(object parameter)
        {
            Logger.Enter();
            userResponse = "Close via dialog button";
            // The command parameter is expected to be the dialog itself. Closing it runs the
            // Closed handler, which reports the response that was just set.
            HideUnhideNotificationDlg window = parameter as HideUnhideNotificationDlg;
            window.Close();
        }

        private void OnOpenPreferencesCommand(object parameter)
        {
            Logger.Enter();
            userResponse = "Set up in Preferences";
            IPC.SendCountMetric(
                "HIDE_UNHIDE_PREFERENCES_OPENED",
                1,
                new Dictionary<string, string> { ["user_response"] = "Opened from FTUX" });
            // The dialog closes before the dashboard opens, so the dismissed metric and reminder
            // are recorded with "Set up in Preferences" first.
            HideUnhideNotificationDlg window = parameter as HideUnhideNotificationDlg;
            window.Close();
            SingletonDialog<HideUnhideDashboard>.Show();
        }
        
    }
}
