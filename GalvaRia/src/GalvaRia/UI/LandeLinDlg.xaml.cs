/*
 * Shows a popup dialog whose content is chosen by a state: SetState fills the bound ViewModel with
 * an image mode, a button mode and header, description and info texts taken from resources, and
 * SetProgress passes in item counts and a byte total. The byte total is only read by the two
 * cleanup completion states, so SetProgress should run before those states are set, or their size
 * text is built from 0. The three Closed handlers cancel the LandeLin dialog debounce, send a
 * prompt-closed metric only when the last state set was UninstallIntro, and then log.
 */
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
        /// Uninstall states and cleanup states; each Silent variant reads its own resource strings
        /// rather than the non-silent ones.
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
        /// True only while the most recent SetState call was UninstallIntro, because every call
        /// resets it first; a Closed handler reads it to decide on the prompt-closed metric.
        /// </summary>
        private bool introMode = false;

        internal LandeLinDlgViewModel ViewModel { get; } = new LandeLinDlgViewModel();
        /// <summary>
        /// Last byte count from SetProgress, 0 until it is called; used only in the CleanupComplete
        /// and CleanupCompleteDirty descriptions.
        /// </summary>
        private long Bytes { get; set; }

        private const string SupportUrl = "https://support.vendor.example";
        /// <summary>
        /// Delay before the dialog closes itself in the UninstallCompleteNoSyncFolder state.
        /// </summary>
        private static readonly TimeSpan CloseDialogAfterTimeout = TimeSpan.FromSeconds(3);

        public LandeLinDlg() : base(escapeHides: true, hideSystemMenu: false, hideTaskbarIcon: false)
        {
            // Initialize
            DataContext = ViewModel;
            InitializeComponent();

            // Support external hyperlink clicks through parent delegate
            DescTextBox.LinkClickHandler = new RequestNavigateEventHandler(ViewModel.OnLinkClicked);
            InfoTextBox.LinkClickHandler = new RequestNavigateEventHandler(ViewModel.OnLinkClicked);

            DescTextBox.Logger = s => Logger.Info(s);
            InfoTextBox.Logger = s => Logger.Info(s);

            // Callbacks
            Loaded += (s, e) =>
            {
                Logger.Info("Loaded");
            };

            // Separate Closed handlers run in the order they are added: cancel the debounce, send
            // the metric, then log.
            Closed += (s, e) =>
            {
                LandeLin.CancelDialogDebounce();
            };

            Closed += (s, e) =>
            {
                // The metric fires only when the dialog closes while still showing the uninstall
                // intro, and not once any later state has been set.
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

        /// <summary>
        /// Each listed state sets all five view model values, so no state inherits text or buttons
        /// from the one before it; a value outside the enum leaves them unchanged, but introMode is
        /// still cleared.
        /// </summary>
        internal void SetState(State state)
        {
            Logger.Info($"state: {state}");

            introMode = false;
            switch (state)
            {
                // Uninstall
                case State.UninstallIntro:
                    introMode = true;
                    ViewModel.Image = LandeLinDlgViewModel.ImageMode.Uninstall;
                    ViewModel.Button = LandeLinDlgButtonMode.Continue;
                    ViewModel.HeaderText = Properties.Resources.LandeLinDlgUninstallIntroHeader;
                    // The product name is inserted into the intro description template.
                    ViewModel.DescriptionText = StringUtils.SafeFormat(Properties.Resources.LandeLinDlgUninstallIntroDescription, Properties.Resources.ProductName);
                    ViewModel.InfoText = Properties.Resources.LandeLinDlgUninstallIntroInfo;
                    break;
                case State.UninstallProgress:
                    ViewModel.Image = LandeLinDlgViewModel.ImageMode.Spinner;
                    ViewModel.Button = LandeLinDlgButtonMode.None;
                    ViewModel.HeaderText = Properties.Resources.LandeLinDlgUninstallProgressHeader;
                    ViewModel.DescriptionText = Properties.Resources.LandeLinDlgUninstallProgressDescription;
                    ViewModel.InfoText = Properties.Resources.LandeLinDlgUninstallProgressInfo;
                    break;
                case State.UninstallRetry:
                    ViewModel.Image = LandeLinDlgViewModel.ImageMode.None;
                    ViewModel.Button = LandeLinDlgButtonMode.RetryExit;
                    ViewModel.HeaderText = Properties.Resources.LandeLinDlgUninstallRetryHeader;
                    // The support address is inserted into the retry description, and every time
                    // this state is entered a retry metric is sent.
                    ViewModel.DescriptionText = StringUtils.SafeFormat(Properties.Resources.LandeLinDlgUninstallRetryDescription, SupportUrl);
                    ViewModel.InfoText = Properties.Resources.LandeLinDlgUninstallRetryInfo;
                    LandeLin.SendMetric("UNINSTALL_RETRY_PROMPT", null);
                    break;
                case State.UninstallComplete:
                    ViewModel.Image = LandeLinDlgViewModel.ImageMode.Folder;
                    ViewModel.Button = LandeLinDlgButtonMode.Review;
                    ViewModel.HeaderText = Properties.Resources.LandeLinDlgUninstallCompleteHeader;
                    ViewModel.DescriptionText = Properties.Resources.LandeLinDlgUninstallCompleteDescription;
                    ViewModel.InfoText = Properties.Resources.LandeLinDlgUninstallCompleteInfo;
                    break;
                case State.UninstallCompleteSilent:
                    ViewModel.Image = LandeLinDlgViewModel.ImageMode.Folder;
                    ViewModel.Button = LandeLinDlgButtonMode.Review;
                    ViewModel.HeaderText = Properties.Resources.LandeLinDlgUninstallCompleteSilentHeader;
                    ViewModel.DescriptionText = Properties.Resources.LandeLinDlgUninstallCompleteSilentDescription;
                    ViewModel.InfoText = Properties.Resources.LandeLinDlgUninstallCompleteSilentInfo;
                    break;
                case State.UninstallCompleteNoSyncFolder:
                    ViewModel.Image = LandeLinDlgViewModel.ImageMode.Spinner;
                    ViewModel.Button = LandeLinDlgButtonMode.Exit;
                    ViewModel.HeaderText = Properties.Resources.LandeLinDlgUninstallCompleteNoSyncFolderHeader;
                    ViewModel.DescriptionText = Properties.Resources.LandeLinDlgUninstallCompleteNoSyncFolderDescription;
                    ViewModel.InfoText = Properties.Resources.LandeLinDlgUninstallCompleteNoSyncFolderInfo;
                    // Marks the view model complete and starts a one-shot dispatcher timer, so the
                    // dialog closes itself 3 seconds later with no user action.
                    ViewModel.SetComplete();
                    Shared.TimerUtils.OneShotDispatchTimer(CloseDialogAfterTimeout, Close);
                    break;

                // Cleanup
                case State.CleanupProgress:
                    ViewModel.Image = LandeLinDlgViewModel.ImageMode.Spinner;
                    ViewModel.Button = LandeLinDlgButtonMode.None;
                    ViewModel.HeaderText = Properties.Resources.LandeLinDlgCleanupProgressHeader;
                    ViewModel.DescriptionText = StringUtils.SafeFormat(Properties.Resources.LandeLinDlgCleanupProgressDescription, Properties.Resources.ProductName, Properties.Resources.ServiceName);
                    ViewModel.InfoText = StringUtils.SafeFormat(Properties.Resources.LandeLinDlgCleanupProgressInfo, Properties.Resources.ServiceName);
                    break;
                case State.CleanupProgressSilent:
                    ViewModel.Image = LandeLinDlgViewModel.ImageMode.Spinner;
                    ViewModel.Button = LandeLinDlgButtonMode.None;
                    ViewModel.HeaderText = Properties.Resources.LandeLinDlgCleanupProgressSilentHeader;
                    ViewModel.DescriptionText = StringUtils.SafeFormat(Properties.Resources.LandeLinDlgCleanupProgressSilentDescription, Properties.Resources.ProductName, Properties.Resources.ServiceName);
                    ViewModel.InfoText = StringUtils.SafeFormat(Properties.Resources.LandeLinDlgCleanupProgressSilentInfo, Properties.Resources.ServiceName);
                    break;
                case State.CleanupComplete:
                    ViewModel.Image = LandeLinDlgViewModel.ImageMode.Spinner;
                    ViewModel.Button = LandeLinDlgButtonMode.Exit;
                    ViewModel.HeaderText = Properties.Resources.LandeLinDlgCleanupCompleteHeader;
                    // The service name and the formatted Bytes fill the template in that order; if
                    // SetProgress never ran, the size comes from 0.
                    ViewModel.DescriptionText = StringUtils.SafeFormat(Properties.Resources.LandeLinDlgCleanupCompleteDescription, Properties.Resources.ServiceName, Bytes.ToSizeString());
                    ViewModel.InfoText = StringUtils.SafeFormat(Properties.Resources.LandeLinDlgCleanupCompleteInfo, Properties.Resources.ServiceName);
                    ViewModel.SetComplete();
                    break;
                case State.CleanupCompleteDirty:
                    ViewModel.Image = LandeLinDlgViewModel.ImageMode.Spinner;
                    ViewModel.Button = LandeLinDlgButtonMode.Review;
                    ViewModel.HeaderText = Properties.Resources.LandeLinDlgCleanupCompleteDirtyHeader;
                    // The argument order here is size first and then product name, which differs
                    // from CleanupComplete, so the two templates must match their own order.
                    ViewModel.DescriptionText = StringUtils.SafeFormat(Properties.Resources.LandeLinDlgCleanupCompleteDirtyDescription, Bytes.ToSizeString(), Properties.Resources.ProductName);
                    ViewModel.InfoText = Properties.Resources.LandeLinDlgCleanupCompleteDirtyInfo;
                    ViewModel.SetComplete();
                    break;
            }
        }

        /// <summary>
        /// Count and Total go straight to the bound progress values, but Bytes is only stored and
        /// appears once a cleanup completion state is set.
        /// </summary>
        internal void SetProgress(SyncCleanupProgress progress)
        {
            Bytes = progress.Bytes;
            ViewModel.Progress = progress.Count;
            ViewModel.ProgressMax = progress.Total;
        }
    }
}
