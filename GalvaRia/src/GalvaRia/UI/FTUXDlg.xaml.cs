/*
 * Builds the first-run dialog around a new FTUXDlgViewModel, which also serves as the binding
 * DataContext, and gives it a title made from the product name. On Loaded it logs and sends an
 * FTUX_SHOWN count metric of 1, tagged with source "Welcome", through IPC. On Closed it has the
 * view model send its close metric, then logs.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Interop;
using GalvaRia.Model;
using GalvaRia.UI.Components;
using Shared;
using Shared.UI;

namespace GalvaRia.UI
{
    /// <summary>
    /// Interaction logic for FTUXDlg.xaml.
    /// </summary>
    public partial class FTUXDlg : PopupDialog
    {
        /// <summary>
        /// Constructs the dialog.
        /// </summary>
        public FTUXDlg() : base(false, false, false)
        {
            FTUXDlgViewModel viewModel = new FTUXDlgViewModel();
            ViewModel = viewModel;
            // The DataContext is set before InitializeComponent, so XAML bindings already find the
            // view model when they are first evaluated.
            this.DataContext = ViewModel;

            Title = StringUtils.SafeFormat(GalvaRia.Properties.Resources.FTUXDlgTitleFormat, GalvaRia.Properties.Resources.ProductName);

            InitializeComponent();
            Loaded += (s, e) => Logger.Info("Loaded");
            Loaded += (s, e) =>
                {
                    IPC.SendCountMetric("FTUX_SHOWN", 1, new Dictionary<string, string> { ["source"] = "Welcome" });
                };
            // The captured local is the same instance as ViewModel, so the close metric comes from
            // the view model the dialog was bound to.
            Closed += (s, e) => viewModel.SendCloseMetric();
            Closed += (s, e) => Logger.Info("Closed");
        }

        internal FTUXDlgViewModel ViewModel { get; }
    }
}
