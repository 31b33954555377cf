/*
 * Shows the progress of a feedback submission. The caller pushes FeedbackStatus updates into
 * SetStatus, which maps the Compressing and Sending states onto the status text and the progress
 * bar. The close handler hides the window instead of closing it, because WPF cannot show a closed
 * window again, so the same instance can be reused.
 */
using System;
using GalvaRia.Model;
using Shared;
using Shared.UI;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;

namespace GalvaRia.UI
{
    /// <summary>
    /// Interaction logic for FeedbackProgressDlg.xaml.
    /// </summary>
    public partial class FeedbackProgressDlg : PopupDialog
    {
        /// <summary>
        /// Construct an instance of this class.
        /// </summary>
        public FeedbackProgressDlg() : base(escapeHides: true, hideSystemMenu: true, hideTaskbarIcon: false)
        {
            InitializeComponent();
            Loaded += (s, e) => Logger.Info("Loaded");
            Closed += (s, e) => Logger.Info("Closed");

            Title = StringUtils.SafeFormat(GalvaRia.Properties.Resources.FeedbackProgressDlgTitle, GalvaRia.Properties.Resources.CompanyName);
        }

        internal void SetStatus(FeedbackStatus info)
        {
            // Any StatusCode other than Compressing or Sending throws
            // InvalidEnumArgumentException, so a new status value must get its own case here.
            switch (info.StatusCode)
            {
                case FeedbackStatus.Status.Compressing:
                    statusText.Text = GalvaRia.Properties.Resources.FeedbackProgressDlgStatusCompressing;
                    // Compressing carries no percentage here, so the bar spins indeterminately and
                    // its value is reset to 0.
                    progressBar.IsIndeterminate = true;
                    progressBar.Value = 0;
                    break;

                case FeedbackStatus.Status.Sending:
                    // Clamps to 0..100: a Progress of 150 gives 100 and -5 gives 0; 0 gives an
                    // indeterminate bar, while 1 or more gives a determinate bar at that value.
                    int progress = Math.Min(Math.Max(info.Progress, 0), 100);	// Ensure the progress is between 0 and 100
                    statusText.Text = GalvaRia.Properties.Resources.FeedbackProgressDlgStatusSending;
                    progressBar.IsIndeterminate = progress < 1; // If we don't have a percentage completed, show indeterminate state
                    progressBar.Value = progress;
                    break;

                default:
                    throw new InvalidEnumArgumentException();
            }
        }

        private void OnClose(object sender, RoutedEventArgs e)
        {
            Hide();
        }
    }
}
