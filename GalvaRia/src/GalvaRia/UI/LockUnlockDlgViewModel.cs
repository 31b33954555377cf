/*
 * Keeps the rows of a lock/unlock prompt dialog, each tied to a request id, and sends one response
 * string per row through IPC.ShowPromptResponse. New rows are inserted at the top through
 * SafeUIDispatcher, so callers on other threads can add or remove rows. Each row command records
 * the user's action, maps it to a response string, and then either flags the row or, if it is the
 * only row, removes it and raises ItemsCollectionEmpty so the owning dialog closes. A flagged row
 * leaves the list only when MarkForRemovalCommand runs for it. RemoveItem refuses rows whose
 * ReadyToRemove flag has not yet been set at Render priority.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using GalvaRia.Model;
using Shared;
using Shared.UI;
using static GalvaRia.Model.LockUnlockDlgItem;

namespace GalvaRia.UI
{
	public class LockUnlockDlgViewModel : NotifyPropertyChangedBase
	{
		const string LockResponse = "LOCK";
		const string NotifyMeResponse = "NOTIFY_ME";
		const string CloseDialogResponse = "CLOSE_DIALOG";
		/// <summary>
		/// A row whose action is still None is answered with this value.
		/// </summary>
		const string WindowClosedResponse = "NO_ACTION"; // When the dialog is closed

		public delegate void CollectionEmpty(object sender, EventArgs e);
		/// <summary>
		/// Raised directly by MarkDialogForRemoval when a single row is removed, and by
		/// RemoveDialog when the last removed row was flagged.
		/// </summary>
		public event CollectionEmpty ItemsCollectionEmpty;

		public LockUnlockDlgViewModel()
		{
			ItemsList = new ObservableCollection<LockUnlockDlgItem>();

			LockFileCommand = new BasicCommand(OnLockFileCommand);
			NotifyMeCommand = new BasicCommand(OnNotifyMeCommand);
			CloseDialogCommand = new BasicCommand(OnCloseDialogCommand);
			MarkForRemovalCommand = new BasicCommand(OnMarkedForRemovalCommand);
		}

		public BasicCommand LockFileCommand { get; }
		public BasicCommand NotifyMeCommand { get; }
		public BasicCommand CloseDialogCommand { get; }
		public BasicCommand MarkForRemovalCommand { get; }
		public ObservableCollection<LockUnlockDlgItem> ItemsList { get; }

		private bool showCloseDialogButton;
		public bool ShowCloseDialogButton {
			get => showCloseDialogButton;
			set
			{
				// The guard keeps the log line and the change notification to real changes only.
				if (showCloseDialogButton == value)
				{
					return;
				}

				Logger.Info($"value: {value}");

				showCloseDialogButton = value;
				OnPropertyChanged(nameof(ShowCloseDialogButton));
			}
		}

		#region Public Methods

		public void AddItem(LockUnlockDlgItem.DialogMode mode, string filePath, int requestId)
		{
			var lockUnlockItem = new LockUnlockDlgItem(requestId, filePath, mode);

			SafeUIDispatcher.BeginInvoke(() =>
			{
				ItemsList.Insert(0, lockUnlockItem);
				// The close-all button shows only when there are two or more rows.
				ShowCloseDialogButton = ItemsList.Count > 1;

				if(ItemsList.Count > 1)
				{
					// Only rows that join an existing list are flagged as additions; the first row
					// is not.
					lockUnlockItem.IsMarkedForAddition = true;
				}
			});

			// Delay the removal action to allow the items to render
			SafeUIDispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Render, (Action)delegate
			{
				lockUnlockItem.ReadyToRemove = true;
			});
		}

		public bool RemoveItem(int requestId)
		{
			LockUnlockDlgItem dialogItem = null;

			SafeUIDispatcher.Invoke(() =>
			{
				// The lookup runs synchronously on the UI thread. SingleOrDefault throws if two
				// rows share the same request id.
				dialogItem = ItemsList.Where(c => c.RequestId == requestId).SingleOrDefault();
			});

			// Returns false for a missing row, a flagged row, or a row not yet marked ready.
			// LockUnlockDlg.Close then retries once at Render priority.
			if (dialogItem != null && !dialogItem.IsMarkedForRemoval && dialogItem.ReadyToRemove)
			{
				dialogItem.UserActionResult = LockUnlockDlgItem.UserAction.CloseDialog;
				SendResponseToEngineAndMarkForRemoval(dialogItem);
				return true;
			}
			else
			{
				return false;
			}
		}

		public void RemoveAllItems()
		{
			// Every row that is not already flagged gets a response for its current action (None
			// sends NO_ACTION). Flagged rows are skipped because they have already answered.
			// Clearing the list afterwards does not raise ItemsCollectionEmpty.
			SafeUIDispatcher.BeginInvoke(() =>
			{
                foreach (LockUnlockDlgItem dialogItem in ItemsList)
                {

                    if (!dialogItem.IsMarkedForRemoval)
                    {
                        SendResponseToEngineAndMarkForRemoval(dialogItem);                        
                    }
                }

                ItemsList.Clear();
			});
		}
		#endregion

		#region Command Actions

		private void OnLockFileCommand(object parameter)
		{
			var dialogItem = parameter as LockUnlockDlgItem;
			dialogItem.UserActionResult = LockUnlockDlgItem.UserAction.Lock;
			SendResponseToEngineAndMarkForRemoval(dialogItem);
		}

		private void OnNotifyMeCommand(object parameter)
		{
			var dialogItem = parameter as LockUnlockDlgItem;
			dialogItem.UserActionResult = LockUnlockDlgItem.UserAction.NotifyMe;
			SendResponseToEngineAndMarkForRemoval(dialogItem);
		}

		private void OnCloseDialogCommand(object parameter)
		{
			var dialogItem = parameter as LockUnlockDlgItem;
			// The row's action is not changed here, so a row still at None answers NO_ACTION.
			SendResponseToEngineAndMarkForRemoval(dialogItem);
		}

		private void OnMarkedForRemovalCommand(object parameter)
		{
			var dialogItem = parameter as LockUnlockDlgItem;
            // Removes the row without sending a response; the response was sent when the row was
            // flagged.
            RemoveDialog(dialogItem);
		}
		#endregion

		#region Private Methods

		private void RemoveDialog(LockUnlockDlgItem dialogItem)
		{
			SafeUIDispatcher.BeginInvoke(() =>
			{
				bool removed = ItemsList.Remove(dialogItem);
				ShowCloseDialogButton = ItemsList.Count > 1;

				// A flagged row that leaves the list last closes the dialog.
				if (removed && ItemsList.Count == 0 && dialogItem.IsMarkedForRemoval)
				{
					ItemsCollectionEmpty?.Invoke(this, EventArgs.Empty);
				}
			});
		}

		private void MarkDialogForRemoval(LockUnlockDlgItem dialogItem)
		{
			int itemsCount = 0;
			// The count is read synchronously on the UI thread so the single-row decision uses the
			// current list.
			SafeUIDispatcher.Invoke(() => { itemsCount = ItemsList.Count; });

			// With one row, its removal is queued but the event is raised at once. With more rows,
			// the row is only flagged.
			if (itemsCount == 1)
			{
                RemoveDialog(dialogItem);
				ItemsCollectionEmpty(this, EventArgs.Empty);
			}
			else
			{
				dialogItem.IsMarkedForRemoval = true;
			}
		}

		private void SendResponseToEngineAndMarkForRemoval(LockUnlockDlgItem dialogItem)
		{
			var responseString = string.Empty;

			// A null row sends nothing. An unknown action throws before the row is flagged or any
			// response is sent.
			if (dialogItem != null)
			{
				switch (dialogItem.UserActionResult)
				{
					case LockUnlockDlgItem.UserAction.None:
						responseString = WindowClosedResponse;
						break;
					case LockUnlockDlgItem.UserAction.Lock:
						responseString = LockResponse;
						break;
					case LockUnlockDlgItem.UserAction.NotifyMe:
						responseString = NotifyMeResponse;
						break;
					case LockUnlockDlgItem.UserAction.CloseDialog:
						responseString = CloseDialogResponse;
						break;

					default:
						throw new InvalidEnumArgumentException();
				}

				// The row is flagged before the IPC call, so for the last row the dialog's close
				// is triggered before its response is sent.
				MarkDialogForRemoval(dialogItem);

				IPC.ShowPromptResponse(dialogItem.RequestId, responseString);
			}
		}
		#endregion
	}
}
