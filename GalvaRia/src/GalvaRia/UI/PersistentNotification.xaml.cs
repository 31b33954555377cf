/*
 * A popup listing problem items, whose view model is seeded with a copy of the given paths and
 * count. After MonitorProblemItemsCount is called, each count change from the handler refetches
 * problem items off the UI thread. Then, on the UI thread, it keeps only upload problems and
 * either closes the popup or narrows the list to paths that still fail.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace GalvaRia.UI
{
  /// <summary>
  /// Interaction logic for PersistentNotification.xaml
  /// </summary>

  public partial class PersistentNotification : Shared.UI.PopupDialog
  {
    internal PersistentNotificationDlgViewModel ViewModel { get; } = new PersistentNotificationDlgViewModel();


    public PersistentNotification(List<String> problemItems, int problemItemsCount, EventHandler problemItemsDialogRequest): base(false, false, false)
    {
      ViewModel.Count = problemItemsCount;
      ViewModel.Source = new List<String>(problemItems);
      DataContext = ViewModel;
      ViewModel.ProblemItemsDialogRequested += problemItemsDialogRequest;
      this.InitializeComponent();//Important, comes after viewmodel setup
      this.SetupNotification();
    }

    internal void MonitorProblemItemsCount(NotificationHandler notificationhandler)
    {
      notificationhandler.ProblemItemsCountChanged += this.RefreshProblemItemList;
      // Unsubscribing on close stops the handler from refreshing a closed window and from keeping
      // a reference to it.
      this.Closed += (s, e) => { notificationhandler.ProblemItemsCountChanged -= this.RefreshProblemItemList; };
    }

    public void RefreshProblemItemList(Object sender, EventArgs e)
    {
      Shared.Logger.Enter();
      Action UpdatePopupContent = () =>
      {
        // This fetch runs off the UI thread, and only its result is handed to the dispatcher.
        var allupload = Model.IPC.ProblemItems(false, false);
        SafeUIDispatcher.BeginInvoke(new Action(() =>
        {
          var activeUploadFailures = new ObservableCollectionEx<Model.ProblemItem>();
          foreach (Model.ProblemItem uploadFailure in allupload)
          {
            if (uploadFailure.IsUploadProblemItem)
            {
              activeUploadFailures.Add(uploadFailure);
            }
          }
          // Each path is rebuilt by joining the item's FullPath segments, so it can be compared
          // with the strings held in Source.
          var activeUploadFailuresPaths = activeUploadFailures.Select(uploadFailure => System.IO.Path.Combine(uploadFailure.FullPath.ToArray())).ToList();
          if (activeUploadFailuresPaths.Count == 0)
          {
            this.Close();
            return;
          }
          // In summary mode, or when the count exceeds the list limit, the popup is left as it is;
          // only the close-when-empty check above applies.
          if (ViewModel.IsSummary || ViewModel.Count > ViewModel.MaxProblemItems)
          {
              return;
          }
          // This keeps shown paths that still fail and never adds new ones. Example: with Source
          // a, b, c and only b still failing, Count becomes 1 and Source becomes b.
          var remaining = ViewModel.Source.Where(uploadFailure => activeUploadFailuresPaths.Contains(uploadFailure)).ToList();
          if (remaining.Count == 0)
          {
            this.Close();
            return;
          }
          ViewModel.Count = remaining.Count;
          ViewModel.Source = remaining;
        }
        ));
      };
      // Delegate BeginInvoke runs the fetch asynchronously, with EndInvoke passed as the callback
      // to complete the call.
      UpdatePopupContent.BeginInvoke(UpdatePopupContent.EndInvoke, null);
    }
  }
}
