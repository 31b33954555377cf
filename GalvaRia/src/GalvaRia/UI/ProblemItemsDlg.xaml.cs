/*
 * Popup dialog that shows problem items through its view model, bound as data context before the
 * XAML loads. On load it logs, then asks the view model to fetch the list, and after
 * MonitorProblemItems each count change refreshes it.
 */
using System.Windows;
using System.Windows.Controls;

using Shared;

namespace GalvaRia.UI
{
	public partial class ProblemItemsDlg : Shared.UI.PopupDialog
	{
		#region Properties

		internal ProblemItemsDlgViewModel ViewModel { get; } = new ProblemItemsDlgViewModel();

		#endregion

		#region Constructors

		public ProblemItemsDlg() : base(true, false, false)
		{
			DataContext = ViewModel;

			InitializeComponent();

			// These should be called in this order.
			Loaded += (s, e) => Logger.Info("Loaded");
			Loaded += (s, e) => ViewModel.UpdateProblemItemList();

			Closed += (s, e) => Logger.Info("Closed");
		}

		#endregion

		#region Methods

		internal void MonitorProblemItems(
			ProblemItems problemItems)
		{
			problemItems.CountChanged += ProblemItemsCountChanged;
			// Detaching on close ends refreshes and releases the source's reference to this
			// handler.
			Closed += (s, e) =>
				problemItems.CountChanged -= ProblemItemsCountChanged;
		}

		private void ProblemItemsCountChanged(Model.ProblemItemCount count)
		{
			ViewModel.UpdateProblemItemList();
		}

		#endregion
	}
}
