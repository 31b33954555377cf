/*
 * View model for the problem item dialog: it fetches the list over IPC on a worker thread, then
 * assigns a fresh collection on the UI thread. Assigning through ProblemItemList re-announces the
 * values derived from it and clears Busy, which starts true. Retry empties the list, marks the
 * model busy and asks IPC to retry. Commands are created once in the constructor and exposed for
 * binding.
 */
using System;
using System.Windows.Threading;

using Shared;
using Shared.UI;

namespace GalvaRia.UI
{
	internal class OldProblemItemsDlgViewModel : NotifyPropertyChangedBase
	{
		#region Fields

		private Model.ProblemItem selectedProblemItem = null;
		private ObservableCollectionEx<Model.ProblemItem> problemItemList = new ObservableCollectionEx<GalvaRia.Model.ProblemItem>();
		private bool showDependencies = false;
		/// <summary>
		/// Starts true; only the ProblemItemList setter clears it, so the model reads as busy until
		/// the first list is assigned.
		/// </summary>
		private bool busy = true;

		#endregion

		#region Properties

		public BasicCommand RetryCommand { get; }

		public BasicCommand OpenItemCommand { get; }

		public BasicCommand ShowItemCommand { get; }

		public BasicCommand ViewItemOnWebCommand { get; }

		public BasicCommand InfoCommand { get; }

		/// <summary>
		/// Zero items gives an empty string, one uses the singular resource, and e.g. 5 formats the
		/// plural resource with 5.
		/// </summary>
		public string StatusText
		{
			get
			{
				var count = problemItemList.Count;
				if (count == 1) return Properties.Resources.ProblemItemsStatusFormat_1;
				else if (count > 1) return StringUtils.SafeFormat(Properties.Resources.ProblemItemsStatusFormat_N, count);
				return string.Empty;
			}
		}

		public string ViewOnWebsiteText =>
			StringUtils.SafeFormat(
				Properties.Resources.ContextMenuViewOnMilaren,
				Properties.Resources.WebsiteName);

		public bool NoProblemItems => ProblemItemList.Count == 0;

		public bool Busy
		{
			get => busy;
			private set
			{
				if (busy == value) return;
				Logger.Info(FormattableString.Invariant($"value: {value}"));
				busy = value;
				OnPropertyChanged(nameof(Busy));
			}
		}

		public Model.ProblemItem SelectedProblemItem
		{
			get => selectedProblemItem;
			set
			{
				if (selectedProblemItem == value) return;

				if (value == null)
				{
					Logger.Info("value: null");
				}
				else
				{
					Logger.Info(FormattableString.Invariant($"value id: {value.ID}, value name: {value.Name}"));
				}

				selectedProblemItem = value;
				OnPropertyChanged(nameof(SelectedProblemItem));
			}
		}

		/// <summary>
		/// StatusText and NoProblemItems are re-announced only here, on replacement, so the list is
		/// swapped rather than edited in place.
		/// </summary>
		public ObservableCollectionEx<Model.ProblemItem> ProblemItemList
		{
			get => problemItemList;
			set
			{
				if (problemItemList == value) return;
				Logger.Info(FormattableString.Invariant($"value count: {value.Count}"));
				problemItemList = value;
				OnPropertyChanged(nameof(ProblemItemList));
				OnPropertyChanged(nameof(StatusText));
				OnPropertyChanged(nameof(NoProblemItems));
				Busy = false;
			}
		}

		public bool ShowDependencies
		{
			get => showDependencies;
			set
			{
				if (showDependencies == value) return;
				Logger.Info(
					FormattableString.Invariant($"value: {value}"));
				showDependencies = value;
				OnPropertyChanged(nameof(ShowDependencies));
			}
		}

		#endregion

		#region Constructors

		internal OldProblemItemsDlgViewModel()
		{
			RetryCommand = new BasicCommand(OnRetryCommand);
			OpenItemCommand = new BasicCommand(OnOpenItem);
			ShowItemCommand = new BasicCommand(OnShowItem);
			ViewItemOnWebCommand = new BasicCommand(OnViewItemOnWeb);
			InfoCommand = new BasicCommand(OnInfo);
		}

		#endregion

		#region Methods

		/// <summary>
		/// The worker reads ShowDependencies when it runs, not when this is called, and the result
		/// reaches ProblemItemList only after the dispatcher runs the posted action.
		/// </summary>
		internal void UpdateProblemItemList()
		{
			Logger.Enter();
			var caller = new Action(() =>
			{
				var inner = Model.IPC.ProblemItems(ShowDependencies, false);
				SafeUIDispatcher.BeginInvoke(new Action(() =>
				{
					ProblemItemList = new ObservableCollectionEx<GalvaRia.Model.ProblemItem>(inner);
				}));
			});

			// Passing EndInvoke as the completion callback finishes the asynchronous delegate call
			// on the worker side.
			caller.BeginInvoke(caller.EndInvoke, null);
		}

		#endregion

		#region Command Handlers

		private void OnRetryCommand()
		{
			Logger.Enter();
			// Order matters: assigning the list sets Busy to false, so Busy must be set true
			// afterwards to stay busy during the retry.
			ProblemItemList = new ObservableCollectionEx<GalvaRia.Model.ProblemItem>();
			Busy = true;
			Model.IPC.RetryProblemItems();
		}

		private void OnOpenItem(object parameter)
		{
			var src = InputSourceHelper.Convert(parameter);
			Logger.Info(FormattableString.Invariant($"parameter: {src}"));
		}

		private void OnShowItem()
		{
			Logger.Enter();
		}

		private void OnViewItemOnWeb()
		{
			Logger.Enter();
		}

		private void OnInfo(object listItem)
		{
			Logger.Enter();
			// Anything other than a ProblemItem is ignored; a match has its URL handed to
			// Process.Start.
			if (listItem is Model.ProblemItem problem)
			{
				System.Diagnostics.Process.Start(problem.GetUrl());
			}
		}

		#endregion
	}
}
