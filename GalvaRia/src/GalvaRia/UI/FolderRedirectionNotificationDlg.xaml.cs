/*
 * Code-behind for the folder redirection notification popup, binding it to its view model and
 * wiring window lifetime events to it. On Loaded the view model stores the seen flag and reports a
 * shown metric. On Closed it reports a dismissed metric, which reads whether the close button was
 * used.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using GalvaRia.UI;
using Shared;
using Shared.UI;

namespace GalvaRia.UI
{
    /// <summary>
    /// Interaction logic for FolderRedirectionNotificationDlg.xaml
    /// </summary>
    public partial class FolderRedirectionNotificationDlg : PopupDialog
    {
        internal FolderRedirectionNotificationDlgViewModel ViewModel { get; } = new FolderRedirectionNotificationDlgViewModel();

        public FolderRedirectionNotificationDlg() : base(false, false, false)
        {
            DataContext = ViewModel;
            InitializeComponent();

            Loaded += (s, e) =>
            {
                Logger.Info("Loaded");
                // The seen flag is written on Loaded rather than in the constructor, so a dialog
                // that is built but never shown is not recorded as seen.
                ViewModel.MarkAsSeen();
                ViewModel.SendShownMetric();
            };
            Closed += (s, e) =>
            {
                Logger.Info("Closed");
                ViewModel.SendDismissedMetric();
            };
        }
    }
}
