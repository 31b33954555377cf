/*
 * Code-behind for the share notification popup, binding it to its view model and logging load and
 * close. On close it reports through IPC.PopoverClosed that the share popover closed. The
 * _popoverSeen flag guards that call, so it is sent at most once per dialog instance.
 */
using Shared.UI;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Shared;
using GalvaRia.UI;
using BelleLin;
using GalvaRia.Model;

namespace GalvaRia.UI
{
    /// <summary>
    /// Interaction logic for ShareNotificationDlg.xaml
    /// </summary>
    public partial class ShareNotificationDlg : PopupDialog
    {
        /// <summary>
        /// Starts false and is set to true only by NotifyPopoverSeenIfNeeded, just before the IPC
        /// call.
        /// </summary>
        bool _popoverSeen;

        internal ShareNotificationDlgViewModel ViewModel { get; } = new ShareNotificationDlgViewModel();

        public ShareNotificationDlg() : base(false, false, false)
        {
            DataContext = ViewModel;
            InitializeComponent();

            Loaded += (s, e) =>
            {
                Logger.Info("Loaded");
            };
            Closed += (s, e) =>
            {
                NotifyPopoverSeenIfNeeded();
                Logger.Info("Closed");
            };
        }

        private void NotifyPopoverSeenIfNeeded()
        {
            // Makes repeated calls do nothing, so the popover closed notice goes out at most once.
            if (_popoverSeen)
                return;

            _popoverSeen = true;

            IPC.PopoverClosed(BelleLin.PopoverNotificationType.Share);
        }
    }
}
