using System;
using Shared;
using GalvaRia.Model;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.ComponentModel;
using Shared.UI;
using System.Windows.Threading;

namespace GalvaRia.UI
{
	/// <summary>
	/// Interaction logic for LockUnlockDlg.xaml
	/// </summary>
	public partial class LockUnlockDlg : PopupDialog
	{
		/// <summary>
		/// Device-independent units, because the work area is converted from device pixels before
		/// use.
		/// </summary>
		private const double DialogMargin = 30;

		public LockUnlockDlgViewModel ViewModel { get; } = new LockUnlockDlgViewModel();
		static readonly TimeSpan CheckOverlayIconTimeSpan = TimeSpan.FromSeconds(5);

		private DispatcherTimer timerRefreshOverlay;

		public LockUnlockDlg() : base(escapeHides: false, hideSystemMenu: false, hideTaskbarIcon: false)
		{
			DataContext = ViewModel;

			InitializeComponent();
			// Use the dispatcher to wait until this control is fully rendered, at which point SetPositionTopRight will know the actual size,
			// instead of using the estimated default size.
			Loaded += (_, __) => this.Dispatcher.BeginInvoke(new Action(() => SetPositionTopRight()));

			// The timer is created only once the window is loaded, and it ticks on the UI thread.
			// Closing stops it and clears it.
			Loaded += (s, e) =>
			{
				Logger.Info("Loaded");
                // Overlay Icon Timer
                timerRefreshOverlay = new DispatcherTimer() { Interval = CheckOverlayIconTimeSpan };
                timerRefreshOverlay.Tick += (s2, o2) => { CheckOverlayIcon(); };
                timerRefreshOverlay.Start();
            };

			Closed += (s, e) =>
			{
				Logger.Info("Closed");
			};

			ViewModel.ItemsCollectionEmpty += ViewModel_ItemsCollectionEmpty;
		}

		private void SetPositionTopRight()
		{
			var source = PresentationSource.FromVisual(this);
			// There is no presentation source before the window is shown, so the position is left
			// unchanged.
			if (source == null)
			{
				return;
			}

			var editDialogArea = DisplayHelper.GetPrimaryDisplayWorkArea();

			// The work area is treated as device pixels and converted to WPF units. At 150%
			// scaling, 1920 pixels become 1280 units.
			var matrix = source.CompositionTarget.TransformFromDevice;
			editDialogArea.Transform(matrix);

			Left = editDialogArea.Right - ActualWidth - DialogMargin;
			Top = editDialogArea.Top + DialogMargin;
		}

		internal void Show(LockUnlockDlgItem.DialogMode dialogMode, string filePath, int requestId)
		{
			ViewModel.AddItem(dialogMode, filePath, requestId);

			// Why InvokeAsync and not Invoke?
			//
			// Request from LVServ (running on Watchdog thread) - PromptForEditing - Calling Activate from the Watchdog thread (Show/ForceForeground) doesn't do anything.
			//
			// So need to force the Activate to run on the UI thread, specifically using BeginInvoke() which is Async. There is no IPC callback for when the Dialog has been
			// Shown/Closed, so making the call to BegeinInvoke() is the only way to get this to work.
			// If invoke was used, timing issues result in the call to Foreground (Activate) being performed immediately after the dialog has been created, so the dialog itself has
			// not yet been Shown, therfore the call to Activate()/Foreground is ignored.
			// 
			// Note: Attempted using events - doesn't work - Owner.Activated, Owner.AddHandler(Popup.IsOpenProperty,...), Owner.AddHandler(Popup.OpenedEvent,...)
			SafeUIDispatcher.BeginInvoke(() => ForceForeground(true));
		}

		/// <summary>
		/// RemoveItem fails while the row's queued insert or ReadyToRemove step has not run yet.
		/// One Render-priority retry is queued after them, and its result is not checked.
		/// </summary>
		internal void Close(int requestId)
		{
			if(!ViewModel.RemoveItem(requestId))
			{
				Logger.Debug("Removing prompt failed, adding retry to dispatcher");
				SafeUIDispatcher.BeginInvoke(DispatcherPriority.Render, (Action)delegate
				{
					ViewModel.RemoveItem(requestId);
				});
			}
		}

		/// <summary>
		/// Any row still open sends its response to the engine before the window closes.
		/// </summary>
		private void Dialog_Closing(object sender, CancelEventArgs e)
		{
			ViewModel.RemoveAllItems();

			timerRefreshOverlay?.Stop();
			timerRefreshOverlay = null;
		}

		private void ViewModel_ItemsCollectionEmpty(object sender, EventArgs e)
		{
			// This is Window.Close, not the Close(int) overload.
			Close();
		}

        private void CheckOverlayIcon()
		{
			// While the window is hidden the tick does nothing, and the timer keeps running.
			if (this.IsVisible)
			{
				try
				{
					// Stop the timer, because it can take a long time
					// Can also be updated from previously, so checking then as well
					timerRefreshOverlay.Stop();

					// Using foreach on purpose to force the UI update in case we add a scroll.
					foreach (object item in listView.Items)
					{
						ContentPresenter contentPresenter = VisualTreeHelper.GetChild(listView.ItemContainerGenerator?.ContainerFromItem(item) as FrameworkElement, 0) as ContentPresenter;
						ShellIcon shellIcon = contentPresenter?.ContentTemplate?.FindName("shellIcon", contentPresenter) as ShellIcon;
						shellIcon?.CheckOverlayIcon();
					}
				}
				catch (Exception e)
				{
					Logger.LogException(Logger.LogLevel.Debug, e);
				}
				finally
				{
					// Restarting in finally means an exception does not stop the refresh, and the
					// next interval counts from the end of this pass.
					timerRefreshOverlay.Start();
				}
			}
		}
	}
}
