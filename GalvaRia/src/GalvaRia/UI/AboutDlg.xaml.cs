using Shared;
using Shared.UI;
using System.Diagnostics.CodeAnalysis;
using System.Windows;

namespace GalvaRia.UI
{
    /// <summary>
    /// Interaction logic for AboutDlg.
    /// </summary>
    public partial class AboutDlg : PopupDialog
    {
        /// <summary>
        /// Construct the object.
        /// </summary>
        public AboutDlg() : base(escapeHides: false, hideSystemMenu: false, hideTaskbarIcon: false)
        {
            System.Version version = System.Reflection.Assembly.GetEntryAssembly().GetName().Version;
            Version = StringUtils.SafeFormat(GalvaRia.Properties.Resources.VersionFormat, version.Major, version.Minor, version.Build);
            Title = StringUtils.SafeFormat(GalvaRia.Properties.Resources.AboutDlgTitleFormat, GalvaRia.Properties.Resources.ProductName);
            CopyrightStr = StringUtils.SafeFormat(GalvaRia.Properties.Resources.Copyright, "2026");

            InitializeComponent();
            Loaded += (s, e) => Logger.Info("Loaded");
            Closed += (s, e) => Logger.Info("Closed");
        }
        /// <summary>
        /// Copyright text.
        /// </summary>
        public string CopyrightStr { get; }

        /// <summary>
        /// Current version.
        /// </summary>
        public string Version { get; }

        /// <summary>
        /// Closing first means the About box and the notices dialog are never open at the same
        /// time; the notices dialog is reused if it is already open.
        /// </summary>
        private void OnOpenSourceLinkClicked(object sender, RoutedEventArgs e)
        {
            Logger.Enter();
            Close(); // Close this dialog in preperation of viewing license dlg.
            SingletonDialog<AcknowledgementsDlg>.Show(); // Opening license Dlg.
        }
    }
}
