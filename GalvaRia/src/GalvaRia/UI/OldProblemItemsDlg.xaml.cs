/*
 * Popup dialog that shows problem items through its view model, which becomes the data context
 * before the XAML loads. On load it logs, then asks the view model to fetch the list. After
 * MonitorProblemItems, each count change refreshes that list. Double-clicks run the open command
 * tagged as a double-click.
 */
using System.Windows;
using System.Windows.Input;

using Shared;

namespace GalvaRia.UI
{
	public partial class OldProblemItemsDlg : Shared.UI.PopupDialog
	{
		#region Properties

		internal OldProblemItemsDlgViewModel ViewModel { get; } = new OldProblemItemsDlgViewModel();

		#endregion

		#region Constructors

		public OldProblemItemsDlg() : base(true, false, false)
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
			// Detaching on close stops refreshes after the dialog is gone and drops the source's
			// reference to this handler.
			Closed += (s, e) =>
				problemItems.CountChanged -= ProblemItemsCountChanged;
		}

		private void ProblemItemsCountChanged(Model.ProblemItemCount count)
		{
			ViewModel.UpdateProblemItemList();
		}

		#endregion

		#region Event Handlers

		private void OnMouseDoubleClick(
			object sender, MouseButtonEventArgs e)
		{
			((ICommand)ViewModel.OpenItemCommand).Execute(InputSource.DoubleClick);
		}

		#endregion
	}
}
