using GalvaRia.Properties;
using Shared;
using Shared.UI;
using System;
using System.Windows;
using System.Windows.Navigation;
using GalvaRia.Model;

namespace GalvaRia.UI
{
    public partial class LandeLinDlg : PopupDialog
    {
        /// <summary>
        /// Each state sets the image, buttons and all three texts in SetState, so a new state must
        /// set every one of them.
        /// </summary>
        internal enum State
        {
            UninstallIntro,
            UninstallProgress,
            UninstallRetry,
            UninstallComplete,
            UninstallCompleteSilent,
            UninstallCompleteNoSyncFolder,
            CleanupProgress,
            CleanupProgressSilent,
            CleanupComplete,
            CleanupCompleteDirty
        }

        /// <summary>
        /// True only while the intro is shown. The Closed handler uses it to report that the
        /// uninstall prompt was dismissed.
        /// </summary>
        private bool introMode = false;

        internal LandeLinDlgViewModel ViewModel { get; } = new LandeLinDlgViewModel();
        private long Bytes { get; set; }

        private const string SupportUrl = "https://support.vendor.example";
        private static readonly TimeSpan CloseDialogAfterTimeout = TimeSpan.FromSeconds(3);

        public LandeLinDlg() : base(critical: true, silent: false, stayOnTop: false)
        {
            // Initialize
            DataContext = ViewModel;
            InitializeComponent();

            // Support external hyperlink clicks through parent delegate
            DescTextMilaren.LinkClickHandler = new RequestNavigateEventHandler(ViewModel.OnLinkClicked);
            InfoTextMilaren.LinkClickHandler = new RequestNavigateEventHandler(ViewModel.OnLinkClicked);

            DescTextMilaren.Logger = s => Logger.Info(s);
            InfoTextMilaren.Logger = s => Logger.Info(s);

            // Callbacks
            Loaded += (s, e) =>
            {
                Logger.Info("Loaded");
            };

            // The Closed handlers run in the order they are added: cancel the debounce, send the
            // metric, then log.
            Closed += (s, e) =>
            {
                LandeLin.CancelDialogDebounce();
            };

            Closed += (s, e) =>
            {
                if (introMode)
                {
                    LandeLin.SendMetric("UNINSTALL_PROMPT_CLOSED", null);
                }
            };

            Closed += (s, e) =>
            {
                Logger.Info("Closed");
            };
        }

        internal void SetState(State state)
        {
            Logger.Info($"state: {state}");

            // Cleared first so every state other than UninstallIntro leaves intro mode, and a
            // later close sends no metric.
            introMode = false;
            switch (state)
            {
                // Uninstall
                case State.UninstallIntro:
                    introMode = true;
                    ViewModel.Image = LandeLinDlgViewModel.ImageMode.Uninstall;
                    ViewModel.Button = LandeLinDlgButtonMode.Continue;
                    ViewModel.HeaderText = Resources.LandeLinDlgUninstallIntroHeader;
                    ViewModel.DescriptionText = StringUtils.SafeFormat(Resources.LandeLinDlgUninstallIntroDescription, Resources.ProductName);
                    ViewModel.InfoText = Resources.LandeLinDlgUninstallIntroInfo;
                    break;
                case State.UninstallProgress:
                    ViewModel.Image = LandeLinDlgViewModel.ImageMode.Spinner;
                    ViewModel.Button = LandeLinDlgButtonMode.None;
                    ViewModel.HeaderText = Resources.LandeLinDlgUninstallProgressHeader;
                    ViewModel.DescriptionText = Resources.LandeLinDlgUninstallProgressDescription;
                    ViewModel.InfoText = Resources.LandeLinDlgUninstallProgressInfo;
                    break;
                case State.UninstallRetry:
                    ViewModel.Image = LandeLinDlgViewModel.ImageMode.None;
                    ViewModel.Button = LandeLinDlgButtonMode.RetryExit;
                    ViewModel.HeaderText = Resources.LandeLinDlgUninstallRetryHeader;
                    ViewModel.DescriptionText = StringUtils.SafeFormat(Resources.LandeLinDlgUninstallRetryDescription, SupportUrl);
                    ViewModel.InfoText = Resources.LandeLinDlgUninstallRetryInfo;
                    // Sent each time this state is entered, so repeated retries are counted
                    // repeatedly.
                    LandeLin.SendMetric("UNINSTALL_RETRY_PROMPT", null);
                    break;
                case State.UninstallComplete:
                    ViewModel.Image = LandeLinDlgViewModel.ImageMode.Folder;
                    ViewModel.Button = LandeLinDlgButtonMode.Review;
                    ViewModel.HeaderText = Resources.LandeLinDlgUninstallCompleteHeader;
                    ViewModel.DescriptionText = Resources.LandeLinDlgUninstallCompleteDescription;
                    ViewModel.InfoText = Resources.LandeLinDlgUninstallCompleteInfo;
                    break;
                case State.UninstallCompleteSilent:
                    ViewModel.Image = LandeLinDlgViewModel.ImageMode.Folder;
                    ViewModel.Button = LandeLinDlgButtonMode.Review;
                    ViewModel.HeaderText = Resources.LandeLinDlgUninstallCompleteSilentHeader;
                    ViewModel.DescriptionText = Resources.LandeLinDlgUninstallCompleteSilentDescription;
                    ViewModel.InfoText = Resources.LandeLinDlgUninstallCompleteSilentInfo;
                    break;
                case State.UninstallCompleteNoSyncFolder:
                    ViewModel.Image = LandeLinDlgViewModel.ImageMode.Spinner;
                    ViewModel.Button = LandeLinDlgButtonMode.Exit;
                    ViewModel.HeaderText = Resources.LandeLinDlgUninstallCompleteNoSyncFolderHeader;
                    ViewModel.DescriptionText = Resources.LandeLinDlgUninstallCompleteNoSyncFolderDescription;
                    ViewModel.InfoText = Resources.LandeLinDlgUninstallCompleteNoSyncFolderInfo;
                    ViewModel.SetComplete();
                    // Only this state closes the dialog by itself, once, after three seconds.
                    TimerUtils.OneShotDispatchTimer(CloseDialogAfterTimeout, Close);
                    break;

                // Cleanup
                case State.CleanupProgress:
                    ViewModel.Image = LandeLinDlgViewModel.ImageMode.Spinner;
                    ViewModel.Button = LandeLinDlgButtonMode.None;
                    ViewModel.HeaderText = Resources.LandeLinDlgCleanupProgressHeader;
                    ViewModel.DescriptionText = StringUtils.SafeFormat(Resources.LandeLinDlgCleanupProgressDescription, Resources.ProductName, Resources.ServiceName);
                    ViewModel.InfoText = StringUtils.SafeFormat(Resources.LandeLinDlgCleanupProgressInfo, Resources.ServiceName);
                    break;
                case State.CleanupProgressSilent:
                    ViewModel.Image = LandeLinDlgViewModel.ImageMode.Spinner;
                    ViewModel.Button = LandeLinDlgButtonMode.None;
                    ViewModel.HeaderText = Resources.LandeLinDlgCleanupProgressSilentHeader;
                    ViewModel.DescriptionText = StringUtils.SafeFormat(Resources.LandeLinDlgCleanupProgressSilentDescription, Resources.ProductName, Resources.ServiceName);
                    ViewModel.InfoText = StringUtils.SafeFormat(Resources.LandeLinDlgCleanupProgressSilentInfo, Resources.ServiceName);
                    break;
                case State.CleanupComplete:
                    ViewModel.Image = LandeLinDlgViewModel.ImageMode.Spinner;
                    ViewModel.Button = LandeLinDlgButtonMode.Exit;
                    ViewModel.HeaderText = Resources.LandeLinDlgCleanupCompleteHeader;
                    // The size text comes from the last SetProgress call. Without one, Bytes is
                    // still 0.
                    ViewModel.DescriptionText = StringUtils.SafeFormat(Resources.LandeLinDlgCleanupCompleteDescription, Resources.ServiceName, Bytes.ToSizeString());
                    ViewModel.InfoText = StringUtils.SafeFormat(Resources.LandeLinDlgCleanupCompleteInfo, Resources.ServiceName);
                    ViewModel.SetComplete();
                    break;
                case State.CleanupCompleteDirty:
                    ViewModel.Image = LandeLinDlgViewModel.ImageMode.Spinner;
                    ViewModel.Button = LandeLinDlgButtonMode.Review;
                    ViewModel.HeaderText = Resources.LandeLinDlgCleanupCompleteDirtyHeader;
                    ViewModel.DescriptionText = StringUtils.SafeFormat(Resources.LandeLinDlgCleanupCompleteDirtyDescription, Bytes.ToSizeString(), Resources.ProductName);
                    ViewModel.InfoText = Resources.LandeLinDlgCleanupCompleteDirtyInfo;
                    ViewModel.SetComplete();
                    break;
            }
        }

        internal void SetProgress(SyncCleanupProgress progress)
        {
            // Bytes is only stored here; it reaches the screen when SetState moves to
            // CleanupComplete or CleanupCompleteDirty.
            Bytes = progress.Bytes;
            ViewModel.Progress = progress.Count;
            ViewModel.ProgressMax = progress.Total;
        }
    }
}
