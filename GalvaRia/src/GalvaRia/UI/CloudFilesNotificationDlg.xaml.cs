/*
 * A popup dialog that binds to a new paged view model and sends a FTUX_SHOWN count metric of 1,
 * tagged with the Cloud Files source, each time Loaded fires.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Threading;
using System.Diagnostics.CodeAnalysis;

namespace GalvaRia.UI
{
    public partial class CloudFilesNotificationDlg : Shared.UI.PopupDialog
    {
        private CloudFilesNotificationDlgViewModel ViewModel { get; } = new CloudFilesNotificationDlgViewModel();

        public CloudFilesNotificationDlg() : base(false, false, false)
        {
            DataContext = ViewModel;
            InitializeComponent();

            Loaded += (s, e) =>
            {
                Model.IPC.SendCountMetric("FTUX_SHOWN", 1, new Dictionary<string, string> { ["source"] = "Cloud Files" });
            };
        }
    }
}
