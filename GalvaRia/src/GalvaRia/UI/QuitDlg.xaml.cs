/*
 * Code-behind for the quit dialog: it uses its own view model as the data context and attaches
 * Loaded and Closed handlers that log, send a quit-status metric and update or close the view
 * model. MonitorProblemItems seeds the problem-item count, follows later changes and unsubscribes
 * when the dialog closes. OnTargetUpdated scrolls the open-files list back to the top.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using BR = GalvaRia.UI.BindingResources;

namespace GalvaRia.UI
{
	public partial class QuitDlg
	{
		internal QuitDlgViewModel ViewModel { get; } = new QuitDlgViewModel();

		#region ctor
		public QuitDlg() : base(false, false, false)
		{
			DataContext = ViewModel;

			InitializeComponent();

			Loaded += (s, e) => { Shared.Logger.Info("Loaded"); };
			// Handlers on one event run in the order they were added, so loading is logged before
			// the metric and the update.
			Loaded += (s, e) => { ViewModel.MetricQuitStatus(true); };
			Loaded += (s, e) => { ViewModel.Update(this.Dispatcher); };

			// Closed is set on the view model before the closing metric is sent.
			Closed += (s, e) => { ViewModel.Closed = true; };
			Closed += (s, e) => { ViewModel.MetricQuitStatus(false); };
			Closed += (s, e) => { Shared.Logger.Info("Closed"); };
		}
		#endregion ctor
		internal void MonitorProblemItems(ProblemItems problemItems)
		{
			// The current count is pushed first, because the event only reports later changes.
			ViewModel.UpdateProblemItemCount(problemItems.Count);

			problemItems.CountChanged += ViewModel.UpdateProblemItemCount;
			// Unsubscribing on close stops the problem-items source from calling into this view
			// model after the dialog is gone.
			Closed += (s, e) => { problemItems.CountChanged -= ViewModel.UpdateProblemItemCount; };
		}

		private void OnTargetUpdated(object sender, DataTransferEventArgs e)
		{
			try
			{
				//Find the scroll of the list view and scroll to the top
				var border = VisualTreeHelper.GetChild(openFilesListView.InternalListView, 0) as Decorator;
				// GetChild throws ArgumentOutOfRangeException when the list has no visual child,
				// which is handled below, and a failed cast leads to an exception that is logged
				// by the general handler.
				var scroll = border.Child as System.Windows.Controls.ScrollViewer;
				scroll.ScrollToTop();
			}
			catch (ArgumentOutOfRangeException)
			{
				// There is no scroll...
				Shared.Logger.Info("There is no scroll");
			}
			catch (Exception ex)
			{
				Shared.Logger.LogException(Shared.Logger.LogLevel.Error, ex, "Failed moving the scroll to top");
			}
		}
	}
}
