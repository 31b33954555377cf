/*
 * Backs a dialog that lists problem items in two observable lists: items flagged as upload
 * problems, and all other items. UpdateProblemItemList fetches the items through the IPC layer on
 * a background thread. It then sorts them into the two lists on the UI dispatcher and assigns both
 * lists. Each list setter raises notifications for the derived status and count properties and
 * clears Busy. Retry empties both lists, sets Busy again and asks the IPC layer to retry. The two
 * item commands open an item's web address or show its parent folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using SR = GalvaRia.Properties.Resources;
using BR = GalvaRia.UI.BindingResources;
using S = Shared;
using SharedS = global::Shared;
using SIPC = global::GalvaRia.Model.IPC;
using SIPCMT = global::GalvaRia.Model.MetricType;
using System.Windows.Controls;
using System.Collections.Generic;

namespace GalvaRia.UI
{
	class ProblemItemsDlgViewModel : Shared.UI.NotifyPropertyChangedBase
	{
		#region ctor
		internal ProblemItemsDlgViewModel() : base()
		{
			RetryCommand = new Shared.UI.BasicCommand(OnRetryCommand);
			ProblemItemMoreInfoCommand = new Shared.UI.BasicCommand(OnProblemItemMoreInfo);
			ParentFolderLinkCommand = new Shared.UI.BasicCommand(OnParentFolderLinkClicked);
		}
		#endregion ctor

		#region Properties

		#region commands
		public Shared.UI.BasicCommand RetryCommand { get; }
		public Shared.UI.BasicCommand ProblemItemMoreInfoCommand { get; }
		public Shared.UI.BasicCommand ParentFolderLinkCommand { get; }
		#endregion commands

		#region misc.
		public string StatusText
		{
			get
			{
				return SR.ProblemItemsDlgHeader;
			}
		}

		public string ViewOnWebsiteText
		{
			get
			{
				return S.UI.StringUtils.SafeFormat(
					SR.ContextMenuViewOnMilaren,
					SR.WebsiteName);
			}
		}

		/// <summary>
		/// These flags are computed from whichever collections are current, and the list setters
		/// re-announce them only when a collection is replaced.
		/// </summary>
		public bool NoProblemItems => UploadFailureProblemItemList.Count == 0 && OtherProblemItemList.Count == 0;
		public bool NoUploadFailureProblemItems => UploadFailureProblemItemList.Count == 0;
		public bool NoOtherProblemItems => OtherProblemItemList.Count == 0;

		/// <summary>
		/// Starts true, so the dialog reports busy until the first list assignment.
		/// </summary>
		bool busy = true;
		public bool Busy
		{
			get => busy;
			private set
			{
				if (busy != value)
				{
					S.Logger.Info("value: " + value);

					busy = value;
					OnPropertyChanged(nameof(Busy));
				}
			}
		}

		private ObservableCollectionEx<Model.ProblemItem> uploadFailureProblemItemList = new ObservableCollectionEx<Model.ProblemItem>();
		public ObservableCollectionEx<Model.ProblemItem> UploadFailureProblemItemList
		{
			get
			{
				return uploadFailureProblemItemList;
			}
			set
			{
				// This is a reference comparison: assigning a new collection always notifies, even
				// an empty one, while assigning the same instance does nothing and leaves Busy
				// alone.
				if (uploadFailureProblemItemList != value)
				{
					S.Logger.Info($"value count: {value.Count}");

					uploadFailureProblemItemList = value;
					OnPropertyChanged(nameof(UploadFailureProblemItemList));
					OnPropertyChanged(nameof(StatusText));
					OnPropertyChanged(nameof(NoProblemItems));
					OnPropertyChanged(nameof(NoUploadFailureProblemItems));
					// Replacing either list clears Busy, so during an update Busy already becomes
					// false when the first of the two lists is assigned.
					Busy = false;
				}
			}
		}

		private Model.ProblemItem selectedUploadFailureProblemItem;
		public Model.ProblemItem SelectedUploadFailureProblemItem
		{
			get => selectedUploadFailureProblemItem;
			set
			{
				if (selectedUploadFailureProblemItem != value)
				{
					if (value == null)
					{
						S.Logger.Info("value: null");
					}
					else
					{
						S.Logger.Info("value id: " + value.ID + ", value name: " + value.Name);
					}

					selectedUploadFailureProblemItem = value;
					OnPropertyChanged(nameof(SelectedUploadFailureProblemItem));
				}
			}
		}

		private ObservableCollectionEx<Model.ProblemItem> otherProblemItemList = new ObservableCollectionEx<Model.ProblemItem>();
		public ObservableCollectionEx<Model.ProblemItem> OtherProblemItemList
		{
			get
			{
				return otherProblemItemList;
			}
			set
			{
				if (otherProblemItemList != value)
				{
					S.Logger.Info($"value count: {value.Count}");

					otherProblemItemList = value;
					OnPropertyChanged(nameof(OtherProblemItemList));
					OnPropertyChanged(nameof(StatusText));
					OnPropertyChanged(nameof(NoProblemItems));
					OnPropertyChanged(nameof(NoOtherProblemItems));
					Busy = false;
				}
			}
		}

		private Model.ProblemItem selectedOtherItemsProblemItem;
		public Model.ProblemItem SelectedOtherItemsProblemItem
		{
			get => selectedOtherItemsProblemItem;
			set
			{
				if (selectedOtherItemsProblemItem != value)
				{
					if (value == null)
					{
						S.Logger.Info($"value: null");
					}
					else
					{
						S.Logger.Info($"value id: {value.ID}, value name: {value.Name}");
					}

					selectedOtherItemsProblemItem = value;
					OnPropertyChanged(nameof(SelectedOtherItemsProblemItem));
				}
			}
		}

		bool showDependencies;
		public bool ShowDependencies
		{
			get => showDependencies;
			set
			{
				if (showDependencies != value)
				{
					S.Logger.Info($"value: {value}");
					showDependencies = value;
					OnPropertyChanged(nameof(ShowDependencies));
				}
			}
		}

		#endregion misc.
		#endregion Properties

		#region Method	
		internal void UpdateProblemItemList()
		{
			S.Logger.Enter();

			// ShowDependencies is read when the background action runs, not when this method is
			// called.
			Action getUpdateItemListAction = () =>
			{
				IEnumerable<Model.ProblemItem> probItems = SIPC.ProblemItems(ShowDependencies, localOnly: false);
				// Sorting and assignment are posted to the UI dispatcher, so the collections are
				// replaced and their notifications raised on the UI thread.
				SafeUIDispatcher.BeginInvoke(() =>
				{
					var probItemsResult = new ObservableCollectionEx<Model.ProblemItem>();
					var otherItemsResult = new ObservableCollectionEx<Model.ProblemItem>();

					foreach (var probItem in probItems)
					{
						// Order is kept within each list; for example, with three items of which
						// two are upload problems, the upload list gets two and the other list
						// gets one.
						if (probItem.IsUploadProblemItem)
						{
							probItemsResult.Add(probItem);
						}
						else
						{
							otherItemsResult.Add(probItem);
						}
					}
					UploadFailureProblemItemList = probItemsResult;
					OtherProblemItemList = otherItemsResult;
				});
			};
			// Runs the action on a thread-pool thread, and the delegate is passed as AsyncState so
			// the completion callback can call EndInvoke on it, which rethrows any exception from
			// the fetch there.
			getUpdateItemListAction.BeginInvoke(ar => { ((Action)ar.AsyncState).EndInvoke(ar); }, getUpdateItemListAction);
		}
		#endregion Method

		#region command property implementations
		private void OnRetryCommand()
		{
			S.Logger.Enter();
			// Order matters: these setters set Busy to false, so Busy must be set to true after
			// them or it would end up false; the lists stay empty until UpdateProblemItemList runs
			// again.
			UploadFailureProblemItemList = new ObservableCollectionEx<Model.ProblemItem>();
			OtherProblemItemList = new ObservableCollectionEx<Model.ProblemItem>();
			Busy = true;
			SIPC.RetryProblemItems();
		}

		private void OnProblemItemMoreInfo(object listItem)
		{
			S.Logger.Enter();

			// The metric is counted with value 1 on every call, before the argument is checked, so
			// it also counts calls whose argument is not a problem item.
			SIPC.SendMetric(
				"ProblemItemDlg",
				"PROBLEM_ITEM_MORE_INFO_CLICKED",
				SIPCMT.Count,
				1L,
				new Dictionary<string, string>());

			if (listItem is Model.ProblemItem prob_item)
			{
				var urlString = prob_item.GetUrl();
				// Only absolute URIs pass; relative or malformed strings are logged and nothing is
				// launched.
				bool isValid = Uri.TryCreate(urlString, UriKind.Absolute, out _);

				if (!isValid)
				{
					S.Logger.Error("Problem item url: '" + urlString + "' is not valid.");
					return;
				}

				try
				{
					// Failures to launch the address are logged rather than thrown to the command
					// caller.
					Process.Start(urlString);
				}
				catch (Exception ex)
				{
					S.Logger.LogException(S.Logger.LogLevel.Error, ex, "Failed to open url: '" + urlString + "' for problem item.");
				}
			}
		}

		private void OnParentFolderLinkClicked(object listItem)
		{
			S.Logger.Enter();

			if (listItem is Model.ProblemItem prob_item)
			{
				// The item's path segments are joined under the root; for example, root C:\R with
				// segments a and b gives C:\R\a\b.
				var fullPath = Path.Combine(Model.EngineFeatures.Features.MilarenRootPath, Path.Combine(prob_item.FullPath.ToArray()));
				if (!PathUtils.ShowSylaRioPath(Model.EngineFeatures.Features.MilarenRootPath, fullPath))
				{
					S.Logger.Error("Could not show " + fullPath + " in Explorer");
				}
			}
		}
		#endregion command property implementations
	}
}
