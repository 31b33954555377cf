/*
 * View model for the hide/unhide reminder notification, exposing its title, message and two
 * commands. Both commands close the HideUnhideReminderNotification passed as the command
 * parameter. The hide-items command also reports a metric and then raises
 * HideUnhidePreferencesRequested so a listener can open the preferences. That event is queued
 * through SafeUIDispatcher.BeginInvoke after Close has been called.
 */
using Shared;
using Shared.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using GalvaRia.Model;
using GalvaRia.UI;
using GalvaRia.Properties;

namespace GalvaRia.UI
{
    internal class HideUnhideReminderNotificationViewModel : NotifyPropertyChangedBase
    {
        /// <summary>
        /// Raised only from OnHideItemsCommand, and this class does not open the preferences
        /// itself: a subscriber has to do it.
        /// </summary>
        internal event EventHandler HideUnhidePreferencesRequested;

        internal HideUnhideReminderNotificationViewModel()
        {
            HideItemsCommand = new BasicCommand(OnHideItemsCommand);
            NotNowCommand = new BasicCommand(OnNotNowCommand);
        }

        public BasicCommand HideItemsCommand { get; }
        public BasicCommand NotNowCommand { get; }
        public string Title => Resources.HideUnhideAdvertisingText;
        /// <summary>
        /// The company name fills the description pattern's placeholder.
        /// </summary>
        public string Message => StringUtils.SafeFormat(Resources.HideUnhideDescriptionText, Resources.CompanyName);

        private void OnHideItemsCommand(object parameter)
        {
            Logger.Enter();
            Logger.Info("'Hide items' button clicked in hide/unhide reminder notification. Opening preferences.");
            IPC.SendCountMetric("HIDE_UNHIDE_PREFERENCES_OPENED", 1, new Dictionary<string, string> { ["user_response"] = "Opened from notification" });
            (parameter as HideUnhideReminderNotification).Close();
            // Queued only after the metric has been sent and the notification has been closed, so
            // subscribers run after this handler's own work.
            SafeUIDispatcher.BeginInvoke(() =>
            {
                HideUnhidePreferencesRequested?.Invoke(this, EventArgs.Empty);
            });
        }

        /// <summary>
        /// Only closes the notification, with no metric and no event.
        /// </summary>
        private void OnNotNowCommand(object parameter)
        {
            Logger.Enter();
            Logger.Info("'Not now' button clicked in hide/unhide reminder notification.");
            (parameter as HideUnhideReminderNotification).Close();
        }
    }
}
