/*
 * A popup dialog bound to its own view model. It logs when it loads, and when it closes it reports
 * the AXCenterInWeb popover as closed over IPC.
 */
using System.Windows;
using System.Diagnostics.CodeAnalysis;

namespace GalvaRia.UI
{
	/// <summary>
	/// Interaction logic for AXCenterInWebNotificationDlg.xaml
	/// </summary>
	public partial class AXCenterInWebNotificationDlg : Shared.UI.PopupDialog
	{
		internal FTUX.AXCenter.AXCenterInWebNotificationDlgViewModel ViewModel { get; } = new FTUX.AXCenter.AXCenterInWebNotificationDlgViewModel();
		private bool _popoverSeen = false;

		public AXCenterInWebNotificationDlg() : base(false, false, false)
		{
			DataContext = ViewModel;
			InitializeComponent();

			Loaded += (s, e) =>
			{
				Shared.Logger.Info("Loaded");
			};

			Closed += (s, e) =>
			{
				NotifyPopoverSeenIfNeeded();
				Shared.Logger.Info("Closed");
			};
		}

		private void NotifyPopoverSeenIfNeeded()
		{
			// The flag limits the IPC report to one per dialog instance, even if this runs more
			// than once.
			if (_popoverSeen) return;
			_popoverSeen = true;
			Model.IPC.PopoverClosed(BelleLin.PopoverNotificationType.AXCenterInWeb);
		}
	}
}
