/*
 * Runs the hide/unhide dashboard dialog with a HideUnhideDashboardViewModel as its data context.
 * OK, Cancel and the window's own close button all go through one confirmation step that asks the
 * view model whether to proceed. Loading expands the view model's tree root, and closing sends the
 * fetch-count metric.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using Shared;
using Shared.UI;


namespace GalvaRia.UI {
  /// <summary>
  /// Interaction logic for HideUnhideDashboard.xaml
  /// </summary>
  public partial class HideUnhideDashboard : PopupDialog {
    internal HideUnhideDashboardViewModel ViewModel { get; } = new HideUnhideDashboardViewModel();

    /// <summary>
    /// Set only after a confirmed action, so the Close call that follows passes through
    /// OnWindowClosing instead of being cancelled and prompting a second time.
    /// </summary>
    bool hasUserClickedActionButtonToCloseWindow;

    public HideUnhideDashboard() : base(false, false, false) {
      DataContext = ViewModel;

      Loaded += OnWindowLoaded;
      Closed += OnWindowClosed;
      Closing += OnWindowClosing;

      InitializeComponent();
    }

    void OnWindowLoaded(object sender, RoutedEventArgs e) {
      Logger.Info("Loaded", 0);

      ViewModel.InitializeRootItems();
    }

    void OnWindowClosed(object sender, EventArgs e) {
      Logger.Info("Closed", 0);

      ViewModel.SendGetFolderChildrenCallCountMetric();
    }

    void OnOkButtonCommand(object sender, EventArgs e) {
      ShowConfirmationPrompt("OK button", ViewModel.ShowAndCheckIfApplyActionWasConfirmed);
    }

    void OnCancelButtonCommand(object sender, EventArgs e) {
      ShowConfirmationPrompt("Cancel button", ViewModel.ShowAndCheckIfCancelActionWasConfirmed);
    }

    void OnWindowClosing(object sender, CancelEventArgs e) {
      // When every window is shutting down, any open confirmation prompt is closed and this close
      // is let through without asking.
      if (MainWindowViewModel.AreAllWindowsClosing) {
        HideUnhideConfirmationPrompt.CloseHideUnhideConfirmationPrompt();
        return;
      }

      // Any other close while the dialog is shown, such as the 'X' button, is cancelled here and
      // treated like Cancel; the window closes later only if that prompt is confirmed.
      if (IsVisible && !hasUserClickedActionButtonToCloseWindow) {
        e.Cancel = true;
        ShowConfirmationPrompt("Close ('X')", ViewModel.ShowAndCheckIfCancelActionWasConfirmed);
      }
    }

    void ShowConfirmationPrompt(string actionType, Func<bool> isActionConfirmed) {
      // The window stays disabled until the prompt returns, so no second action can start. The
      // prompt runs in a later dispatcher pass, after the current handler, including a cancelled
      // Closing, has returned.
      IsEnabled = false;
      SafeUIDispatcher.BeginInvoke(() => {
        Logger.Info(actionType + " action started...");

        if (isActionConfirmed()) {
          Logger.Info(actionType + " action confirmed. Closing Preferences window...");
          hasUserClickedActionButtonToCloseWindow = true;
          Close();
          return;
        }

        IsEnabled = true;
      });
    }
  }
}
