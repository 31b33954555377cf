/*
 * Places an always-on-top tip popup against the taskbar so that its tooth points at the tray icon,
 * and displays the carousel held by DiscoverabilityDlgViewModel. The Loaded handlers run in
 * subscription order: log, move the window far off screen, queue SetPosition on the dispatcher,
 * then send an FTUX_SHOWN metric tagged Discoverability. DpiChanged also queues a repositioning,
 * which OnDpiChanged skips when the scale has not changed. SetPosition converts the taskbar edge
 * and the tray icon centre from device pixels to WPF units before setting Left and Top.
 */
using Shared;
using Shared.Native;
using Shared.UI;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using AppBarEdge = Shared.Native.Shell32.AppBarEdge;

namespace GalvaRia.UI
{
    public partial class DiscoverabilityDlg : PopupDialog
    {
        /// <summary>
        /// Distance, in WPF units, from the icon centre to the window's far edge along the taskbar.
        /// ToothHalfWidth derives as 25.
        /// </summary>
        public const double ToothFullWidth = 50;
        public const double ToothHalfWidth = ToothFullWidth / 2;

        /// <summary>
        /// The view model entity.
        /// </summary>
        internal DiscoverabilityDlgViewModel ViewModel
        {
            get;
        } = new DiscoverabilityDlgViewModel();

        /// <summary>
        /// Constructs an always-on-top dialog.
        /// </summary>
        public DiscoverabilityDlg() : base(true, false, false)
        {
            DataContext = ViewModel;
            InitializeComponent();

            Loaded += (s, e) =>
            {
                Logger.Info("Loaded");
            };

            // Hide-shift-show because of a WPF bug that sometimes results in a baked-in first position
            // rather than the second.
            Loaded += (s, e) =>
            {
                // At -10000 the window sits outside any desktop, so it stays unseen until the
                // queued SetPosition runs, or for good if positioning bails out.
                Left = Top = -10000;
            };

            Loaded += (s, e) =>
            {
                // BeginInvoke defers positioning until after the Loaded handlers finish, so the
                // off-screen move above is applied first.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    SetPosition();
                }));
            };

            Loaded += (s, e) =>
            {
                Model.IPC.SendCountMetric("FTUX_SHOWN", 1L, new Dictionary<string, string>() { { "source", "Discoverability" } });
            };

            Closed += (s, e) =>
            {
                Logger.Info("Closed");
            };

            // Checks DPI change handler on this Dlg window.
            DpiChanged += (s, e) =>
            {
                // Queued rather than run inline, like the positioning on Loaded.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    OnDpiChanged(s, e);
                }));
            };
        }


        /// <summary>
        /// Sets dialog position relative to the tray meeting with aesthetic points.
        /// </summary>
        private void SetPosition()
        {
            PresentationSource source = PresentationSource.FromVisual(this);
            // With no presentation source there is no device transform, so the current position is
            // kept.
            if (source == null)
            {
                return;
            }
            AppBarEdge edge = Shared.UI.TaskbarHelper.GetTaskbarPosition(out Rect rect);
            Logger.Info($"taskbar - edge: {edge}, rect: {rect}");
            Rect iconRect = TrayIcon.Rect;
            // An unknown icon rect leaves the window wherever it is, which is off screen during
            // the load pass.
            if (iconRect == Rect.Empty)
            {
                Logger.Warning("TrayIcon position was not set.");
                return;
                
            }
            Logger.Info($"icon - rect: {iconRect}");
            // Converts physical pixels to WPF units; for example, at 150% scale a device x of 1500
            // becomes 1000.
            var screenToImage = source.CompositionTarget.TransformFromDevice;
            Point alpha = new Point();
            Point beta;

            // In each case alpha is the point on the taskbar's inner edge level with the icon
            // centre. Bottom example at 100% with taskbar top 1040, icon x 1800–1840, Width 360,
            // Height 200: alpha is (1820,1040), Left is 1820−310=1510, Top is 840, and the right
            // edge falls 50 past the icon centre.
            switch (edge)
            {
                // An unrecognised edge leaves the position unchanged.
                default:
                    break;
                case AppBarEdge.ABE_LEFT:
                    alpha.X = rect.Right;
                    alpha.Y = (iconRect.Top + iconRect.Bottom) / 2;
                    beta = screenToImage.Transform(alpha);
                    Left = beta.X;
                    // For side taskbars the window's bottom ends ToothFullWidth below the icon
                    // centre: the bottom is beta.Y + 50.
                    Top = beta.Y - (Height - ToothFullWidth);
                    break;
                case AppBarEdge.ABE_TOP:
                    alpha.X = (iconRect.Left + iconRect.Right) / 2;
                    alpha.Y = rect.Bottom;
                    beta = screenToImage.Transform(alpha);
                    Left = beta.X - (Width - ToothFullWidth);
                    Top = beta.Y;
                    break;
                case AppBarEdge.ABE_RIGHT:
                    alpha.X = rect.Left;
                    alpha.Y = (iconRect.Top + iconRect.Bottom) / 2;
                    beta = screenToImage.Transform(alpha);
                    Left = beta.X - Width;
                    Top = beta.Y - (Height - ToothFullWidth);
                    break;
                case AppBarEdge.ABE_BOTTOM:
                    alpha.X = (iconRect.Left + iconRect.Right) / 2;
                    alpha.Y = rect.Top;
                    beta = screenToImage.Transform(alpha);
                    Left = beta.X - (Width - ToothFullWidth);
                    Top = beta.Y - Height;
                    break;
            }
        }

        /// <summary>
        /// Handles WPF's DPI Changed events of current window.
        /// Re-controls the dialog position to adapt new layout environment.
        /// </summary>
        private void OnDpiChanged(object sender, RoutedEventArgs e)
        {
            DpiChangedEventArgs dpiChangedEventArgs = e as DpiChangedEventArgs;
            // A null cast result still repositions; only an event whose X and Y scales both match
            // is skipped.
            if (dpiChangedEventArgs != null && dpiChangedEventArgs.NewDpi.DpiScaleX == dpiChangedEventArgs.OldDpi.DpiScaleX 
                && dpiChangedEventArgs.NewDpi.DpiScaleY == dpiChangedEventArgs.OldDpi.DpiScaleY)
            {
                return;
            }
            SetPosition();
        }
    }
}
