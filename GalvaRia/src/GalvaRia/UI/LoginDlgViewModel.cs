/*
 * Supplies the login dialog's bound texts, the error-view toggle and its two commands. Title,
 * header and message texts are built from resource format strings. Changing ShowError also raises
 * TitleText, because the title depends on it. Changing Error raises ErrorText. Retry relaunches
 * the dialog passed as the command parameter. Troubleshoot asks the user and can switch the dialog
 * to the IE login flow.
 */
using GalvaRia.Model;
using GalvaRia.Properties;

using Shared;
using Shared.UI;

using System.Windows.Controls;

namespace GalvaRia.UI
{
    internal class LoginDlgViewModel : NotifyPropertyChangedBase
    {
        private const string SupportUrl = "https://support.example";

        // Render externally so we can hide data while determining whether to show error text initially
        protected bool showError;
        protected string error;

        internal LoginDlgViewModel()
        {
            RetryCommand = new BasicCommand(OnRetryCommand);
            TroubleshootCommand = new BasicCommand(OnTroubleshootCommand);
        }

        public BasicCommand RetryCommand { get; }
        public BasicCommand TroubleshootCommand { get; }
        public string TitleText
        {
            get
            {
                var text = showError ? PromptDlg.ErrorTitle : StringUtils.SafeFormat(Resources.LoginDlgTitleFormat, Resources.ProductName);

                return text;
            }
        }

        public string HeaderText => StringUtils.SafeFormat(Resources.LoginDlgHeaderFormat, Resources.ServiceName);
        public string MessageText => StringUtils.SafeFormat(Resources.LoginDlgMessageFormat, LoginDlgViewModel.SupportUrl, Resources.CompanyName);

        /// <summary>
        /// Null or empty Error yields an empty string, so the format is never filled with nothing.
        /// </summary>
        public string ErrorText => 
            string.IsNullOrEmpty(Error) ? 
            string.Empty : 
            StringUtils.SafeFormat(Resources.LoginDlgErrorFormat, Error);

        public bool ShowError
        {
            get => showError; set
            {
                // Setting an equal value returns early, with no log line and no change
                // notifications.
                if (showError == value) return;
                Shared.Logger.Info($"value: {value}");

                showError = value;
                OnPropertyChanged(nameof(ShowError));
                OnPropertyChanged(nameof(TitleText));
            }
        }

        internal string Error
        {
            // The getter is private, so bindings read the formatted ErrorText rather than the raw
            // value.
            private get => error; set
            {
                if (error == value) return;
                Logger.Info("value: " + value);

                error = value;
                OnPropertyChanged(nameof(ErrorText));
            }
        }

        private void OnRetryCommand(object parameter)
        {
            Logger.Enter();
            IPC.SendCountMetric("login_retry", 1);
            var dlg = (parameter as LoginDialog);
            // Relaunch is virtual, so this runs the relaunch of whichever dialog type was passed,
            // such as LoginDlgIE.
            dlg.Relaunch();
        }

        private void OnTroubleshootCommand(object parameter)
        {
            Logger.Enter();
            IPC.SendCountMetric("login_help_click", 1);
            var res = PromptDlg.Show(StringUtils.SafeFormat(Resources.LoginDlgSwitchFlowPromptFormat, Resources.ProductName, SupportUrl, Resources.CompanyName),
                button2: Resources.LoginDlgSwitchButton,
                defaultButton: Resources.CancelButton);
            // Only the switch button leads to a change of flow; choosing cancel or dismissing the
            // prompt leaves the dialog as it is.
            if (res.ButtonClicked == PromptDlg.PromptResult.Button.Button2)
            {
                // Here the parameter is taken as the Edge dialog, which hands over to the IE flow
                // and passes "link" as its reason.
                var dlg = (parameter as LoginDlgEdge);
                dlg.RelaunchToLoginDlgIE("link");
            }
        }
    }
}
