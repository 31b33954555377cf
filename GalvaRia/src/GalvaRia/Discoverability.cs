namespace GalvaRia
{
    using System;
    using System.Media;
    using System.Windows;
    using GalvaRia.Model;
    using GalvaRia.UI;
    using Shared;

    /// <summary> Shows the new feature tip once. </summary>
    internal static class Discoverability
    {
        /// <summary> Shared key to indicate when the New Feature Message has been seen by the user. </summary>
        private const string SeenDiscoverability = "SeenDiscoverability";

        /// <summary> The amount of time to wait after the system tray icon moves to delay showing the discoverability tip. </summary>
        private static readonly TimeSpan ShowDelay = TimeSpan.FromSeconds(5.0);

        /// <summary> Gets an indication of whether the New Feature Message has been seen by the user. </summary>
        internal static bool Seen
        {
            get => RegistryUtils.GetCurrentUserBool(Discoverability.SeenDiscoverability, false);
            set => RegistryUtils.SetCurrentUserBool(Discoverability.SeenDiscoverability, value, true);
        }

        /// <summary> Show the discoverability popup unless the tray icon is outside the overflow area or it has been seen. </summary>
        /// <returns> Shown </returns>
        internal static bool Show()
        {
            Logger.Enter();

            // A tray icon outside the overflow area is already visible, so the tip is skipped and
            // only a metric is sent.
            if (TrayIcon.IsOutsideCaret)
            {
                IPC.SendCountMetric("discoverability_icon_visible", 1);
                return false;
            }

            // Stored per user in the registry, so each Windows user sees the tip once.
            bool seen = Discoverability.Seen;
            Logger.Info($"seen: {seen}");
            if (seen)
            {
                return false;
            }

            // Dialog creation runs later on the UI thread; true here means scheduled, not yet
            // displayed.
            SafeUIDispatcher.BeginInvoke(new Action(() =>
            {
                var dlg = SingletonDialog<DiscoverabilityDlg>.Dialog();
                Shared.UI.PopupDialogManager.ShowOrQueueDialog(dlg);
                // Removing before adding keeps a single handler when Show reuses the same
                // singleton dialog.
                dlg.Closed -= Discoverability.MarkAsSeen;
                // Any close marks the tip as seen, however the dialog was dismissed.
                dlg.Closed += Discoverability.MarkAsSeen;
            }));

            return true;
        }

        /// <summary>
        /// Close the discoverability popup.
        /// </summary>
        internal static void Close()
        {
            Logger.Enter();
            SingletonDialog<DiscoverabilityDlg>.Close();
        }

        /// <summary> Marks the tip as seen in the registry </summary>
        /// <param name="sender"> Object sending event </param>
        /// <param name="e"> Event </param>
        internal static void MarkAsSeen(object sender, EventArgs e)
        {
            Discoverability.Seen = true;
        }

        public static void TryShowWithDelay()
        {
            // Show checks Seen again after the delay, since it may change during the wait.
            if (Seen == false)
            {
                // Waits ShowDelay, 5 seconds, before trying to show the tip.
                TimerUtils.OneShotDispatchTimer(
                    ShowDelay,
                    () =>
                    {
                        _ = Show();
                    },
                    null);
            }
        }
    }
}
