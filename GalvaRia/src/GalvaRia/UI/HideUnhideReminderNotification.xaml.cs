using System;
using Shared;
using Shared.UI;

namespace GalvaRia.UI
{
    /// <summary>
    /// Interaction logic for HideUnhideReminderNotification.xaml: the reminder NotificationHandler
    /// shows, whose "Hide items" button asks the given handler to open the preferences.
    /// </summary>
    public partial class HideUnhideReminderNotification : PopupDialog
    {
        internal HideUnhideReminderNotificationViewModel ViewModel { get; } = new HideUnhideReminderNotificationViewModel();

        public HideUnhideReminderNotification(EventHandler hideUnhidePreferencesRequested) : base(false, false, false)
        {
            ViewModel.HideUnhidePreferencesRequested += hideUnhidePreferencesRequested;
            DataContext = ViewModel;
            InitializeComponent();
            SetupNotification();

            Loaded += (s, e) => Logger.Info("Loaded");
            Closed += (s, e) => Logger.Info("Closed");
        }
    }
}
