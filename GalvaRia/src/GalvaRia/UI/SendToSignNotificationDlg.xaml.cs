/*
 * Code-behind for the Send to Sign notification popup, binding it to its view model, logging load
 * and close, and reporting a shown metric on load. Two separate handlers are attached to Loaded,
 * and both run on every load in the order they were added. OnCancelButtonClick stores the seen
 * flag for the current user. Closing by other means does not set that flag here.
 */
using Shared;
using Shared.UI;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using GalvaRia.Model;
using GalvaRia.UI;
using GalvaRia.Properties;

namespace GalvaRia.UI
{
    /// <summary>
    /// Interaction logic for Send to Sign -FTUX
    /// </summary>
    public partial class SendToSignNotificationDlg : PopupDialog
    {
        internal SendToSignNotificationDlgViewModel ViewModel { get; } = new SendToSignNotificationDlgViewModel();

        public SendToSignNotificationDlg() : base(false, false, false)
        {
            DataContext = ViewModel;
            InitializeComponent();

            Loaded += (s, e) =>
            {
                Logger.Info("Loaded");
            };

            SetupNotification();
            Loaded += (s, e) => {
                IPC.SendCountMetric("FTUX_SHOWN", 1, new Dictionary<string, string>() { ["source"] = "Send to Sign" }); };

            Closed += (s, e) =>
            {
                Logger.Info("Closed");
            };

        }

        /// <summary>
        /// Only writes the seen flag, and it does not close the dialog itself.
        /// </summary>
        void OnCancelButtonClick(object sender, RoutedEventArgs e)
        {
            Logger.Info("Cancel button clicked in SendToSign popover. Setting SendToSign FTUX as seen.");
            RegistryUtils.SetCurrentUserBool("SeenSendToSignFTUX", true);
        }
    }
}
