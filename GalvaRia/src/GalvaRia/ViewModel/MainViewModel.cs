/*
 * Drives the tray application's main window and dialogs from engine events. The constructor routes
 * every IPC callback to a handler here, and each handler updates bindable properties, shows tray
 * notifications or opens singleton dialogs, sending answers back through IPC where needed. Named
 * global events from the installer and updater are listened for and marshalled to the UI
 * dispatcher. A background thread tells the engine the UI is ready, then blocks until the engine
 * process exits and tears the UI down. Searches carry a request id, and only callbacks matching
 * the current id change the result list, while tray icon, tooltip and empty-state text are
 * recomputed whenever a status property changes.
 */
namespace GalvaRia.ViewModel
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.ServiceProcess;
    using System.Text;
    using System.Threading;
    using System.Windows;
    using System.Windows.Input;
    using GalvaRia.Model;
    using GalvaRia.UI;
    using Shared;
    using Shared.Native.Shell32;
    using Shared.UI;
    using Utilities;
    /// <summary>
    /// Bindable state and command handlers for the main window and tray. Disposing releases the
    /// global-event listeners and the two debounce timers, and the lifetime thread does this once
    /// the engine has exited.
    /// </summary>
    internal sealed class MainViewModel : NotifyPropertyChangedBase, IDisposable
    {
        /// <summary>
        /// Marks that no search or login request is outstanding. Both request-id fields start at
        /// this value and are reset to it when a result is consumed or the results are cleared.
        /// </summary>
        private const int InvalidRequestId = -1;
        /// <summary>
        /// Upper bound on results passed to each IPC search request.
        /// </summary>
        private const int MaxSearchResults = 25;

        /// <summary>
        /// Wait used by the problem-item timer before the count is fetched again from the engine.
        /// </summary>
        private static readonly TimeSpan problemItemDelayTimeSpan = TimeSpan.FromSeconds(2);
        /// <summary>
        /// Wait used by the new-problem-item timer before one balloon is shown for everything
        /// gathered so far.
        /// </summary>
        private static readonly TimeSpan newProblemItemNotificationDelayTimeSpan = TimeSpan.FromSeconds(2);
        /// <summary>
        /// Delay between the first-run dialog closing, after the root folder has been opened, and
        /// StartLandeLin running.
        /// </summary>
        private static readonly TimeSpan startLandeLinDelay = TimeSpan.FromSeconds(5);
        /// <summary>
        /// Delay between an update-status change and the tray balloon about it.
        /// </summary>
        private static readonly TimeSpan updateAvailableNotificationDelay = TimeSpan.FromSeconds(10);

        /// <summary>
        /// Posts OnProblemItemsDebounce to the UI dispatcher. Engine change callbacks start this
        /// timer instead of querying the count directly.
        /// </summary>
        private DebounceTimer problemItemTimer;
        /// <summary>
        /// Posts OnNewProblemItemsDebounce to the UI dispatcher once new-problem-item notifications
        /// have been gathered.
        /// </summary>
        private DebounceTimer newProblemItemNotificationTimer;
        /// <summary>
        /// Last term actually sent to the engine. Non-forced searches skip a repeat of it, and
        /// Enter opens the selection instead of searching again when the box still matches it. It
        /// is reset to empty whenever results are cleared.
        /// </summary>
        private string lastSearchTerm;
        /// <summary>
        /// Running total of new problem items reported since the last balloon. It is emptied
        /// together with the name collection when the notification timer fires.
        /// </summary>
        private int newProblemItemDebounceCount;
        /// <summary>
        /// Number of outstanding UIEnabled = false requests. The UI counts as enabled only while
        /// this is zero.
        /// </summary>
        private int uiDisabledCount;
        private UIStatus.UpdateStatus updateStatus;
        private string emptyStateText;
        private string emptyStateHeaderText;
        private SearchResultItem selectedSearchResultItem;
        private int problemItemCount;
        private string searchTerm;
        private string problemItemMenuText;
        private string sendFeebackMenuText;
        private OnlineStatus onlineStatus;
        private LoginStatus loginStatus;
        private ApplicationStatus applicationStatus;
        /// <summary>
        /// Listeners for named global events. Each one is kept so Dispose can release it.
        /// </summary>
        private GlobalEvent.EventListener updateAvailableListener;
        private GlobalEvent.EventListener uninstallRalleLinSuccess;
        private GlobalEvent.EventListener uninstallRalleLinFailure;
        private GlobalEvent.EventListener installListener;
        private GlobalEvent.EventListener uninstallListener;
        private GlobalEvent.EventListener installForceQuitListener;
        private GlobalEvent.EventListener uninstallForceQuitListener;
        /// <summary>
        /// Request id of the login prompt whose answer is pending. It is cleared before the answer
        /// is sent.
        /// </summary>
        private int currentLoginRequestId = InvalidRequestId;
        /// <summary>
        /// Time of the last critical-update balloon. Because it starts at construction time, a
        /// repeated critical reminder needs at least a day of uptime first.
        /// </summary>
        private DateTime lastCriticalNotification = DateTime.Now;
        /// <summary>
        /// True until the first non-empty search. While it is set and there are no results, the
        /// welcome text fills the empty state.
        /// </summary>
        private bool displayWelcome = true;
        private List<string> newProblemItemDebounceCollection = new List<string>();
        /// <summary>
        /// Queues read-only recovery prompts, keyed by prompt type and item id.
        /// </summary>
        private PromptQueue readonlyPromptQueue = new PromptQueue();
        /// <summary>
        /// Drops repeated notifications that carry the same type and debounce key within ten
        /// seconds.
        /// </summary>
        private Cooldown notificationCooldown = new Cooldown(TimeSpan.FromSeconds(10));
        private int currentSearchRequestId = InvalidRequestId;
        /// <summary>
        /// Replaced as a whole and never mutated in place; see SearchResultList.
        /// </summary>
        private List<SearchResultItem> searchResultList = new List<SearchResultItem>();

        /// <summary>
        /// Order matters here. The IPC callbacks are assigned, the commands created and the update
        /// status read from the registry before StartLifetimeManagement tells the engine the UI is
        /// ready, so the lifetime thread reads an already computed UpdateStatus.
        /// </summary>
        internal MainViewModel()
        {
            // In the designer nothing is wired up, and the object keeps only its field
            // initializers.
            if (DesignerProperties.GetIsInDesignMode(new DependencyObject()))
            {
                return;
            }

            // Hands the localized strings and the resource manager to shared UI helpers before any
            // dialog or converter uses them.
            PromptParser.MenuCopyLinkText = Properties.Resources.MenuCopyLink;
            ImageSourceCache.ResourceManager = Properties.Resources.ResourceManager;
            NameToBitmapConverter.ResourceManager = Properties.Resources.ResourceManager;

            // Routes each kind of engine message to a handler in this class.
            IPC.EngineReadyCallback = EngineReadyCallback;
            IPC.OnlineStatusCallback = OnlineStatusCallback;
            IPC.LoginStatusCallback = LoginStatusCallback;
            IPC.ApplicationStatusCallback = ApplicationStatusCallback;
            IPC.ProblemItemsChangedCallback = ProblemItemsChangedCallback;
            IPC.RequestFeedbackCallback = RequestFeedbackCallback;
            IPC.SendFeedbackStatusCallback = SendFeedbackStatusCallback;
            IPC.ShowNotificationCallback = ShowNotificationCallback;
            IPC.ShowPromptCallback = ShowPromptCallback;
            IPC.GetUIStatusCallback = GetUIStatusCallback;
            IPC.SendSyncCleanupProgressCallback = SendSyncCleanupProgressCallback;

            // Each command wraps one private handler. All are set once here and exposed through
            // getter-only properties.
            HideWindowCommand = new BasicCommand(OnHideCommand);
            SearchButtonCommand = new BasicCommand(OnSearchButtonCommand);
            SearchFieldEnterCommand = new BasicCommand(OnSearchFieldEnterCommand);
            ProblemItemsCommand = new BasicCommand(OnProblemItemsCommand);
            OpenRootFolderCommand = new BasicCommand(OnOpenRootFolderCommand);
            OpenWebPageCommand = new BasicCommand(OnOpenWebPageCommand);
            HelpCenterCommand = new BasicCommand(OnHelpCenterCommand);
            SendFeedbackCommand = new BasicCommand(OnSendFeedbackCommand);
            AboutCommand = new BasicCommand(OnAboutCommand);
            QuitCommand = new BasicCommand(OnQuitCommand);
            UpdateCommand = new BasicCommand(OnUpdateCommand);
            LogoutCommand = new BasicCommand(OnLogoutCommand);
            OpenItemCommand = new BasicCommand(OnOpenItem);
            ShowItemCommand = new BasicCommand(OnShowItem);

            // Seeds the menu text, tray icon, empty state and problem-item text from the default
            // field values before any engine status arrives.
            SendFeebackMenuText = Properties.Resources.MenuSendFeedback;
            UpdateTrayIcon();
            UpdateWelcomeEmptyState();
            UpdateProblemItemStatusText(0);

            // Both timers only post their work to the UI dispatcher, so the handlers run on the UI
            // thread whatever thread the timer callback uses.
            problemItemTimer = new DebounceTimer(problemItemDelayTimeSpan, () => 
            {
                SafeUIDispatcher.BeginInvoke(OnProblemItemsDebounce);
            });
            
            newProblemItemNotificationTimer = new DebounceTimer(newProblemItemNotificationDelayTimeSpan, () => 
            {
                SafeUIDispatcher.BeginInvoke(OnNewProblemItemsDebounce);
            });

            // Each listener is stored in a field so Dispose can release it.
            ListenForUpdates();
            ListenForInstaller();
            ListenForRalleLinUninstallComplete();

            // Reports the UI language as a count metric tagged with the current language code.
            SendCountMetric("UI_LOCALE", 1, new Dictionary<string, string>() { { "language_id", L10N.CurrentLanguageCode } });

            // The last step starts the background thread that notifies the engine and then waits
            // for it to exit.
            StartLifetimeManagement();
        }

        /// <summary>
        /// Why a quit was requested. It maps one to one onto the quit dialog's action type, and
        /// Logout and Update take their own paths in QuitDrive.
        /// </summary>
        private enum QuitReason
        {
            Quit = 0,
            Logout = 1,
            Update = 2,
            Install = 3,
            Uninstall = 4,
        }

        /// <summary>
        /// Reads as enabled only when the user is logged in, engine features have arrived and no
        /// caller has disabled it. Setting it adjusts the disable counter rather than storing the
        /// value.
        /// </summary>
        public bool UIEnabled
        {
            get
            {
                return
                    LoginStatus == LoginStatus.LoggedIn &&
                    EngineFeatures.Features != null &&
                    uiDisabledCount == 0;
            }

            set
            {
                Logging.Info("MainViewModel.UIEnabled set", "value: {0}", value);
                // True undoes one earlier false and never drives the counter below zero; false
                // adds one. Example: the quit dialog sets false (1), a feedback prompt sets false
                // (2) then true (1), and the UI stays disabled until the quit dialog's true brings
                // it to 0.
                if (value)
                {
                    uiDisabledCount--;
                    if (uiDisabledCount < 0)
                    {
                        uiDisabledCount = 0;
                    }
                }
                else
                {
                    uiDisabledCount++;
                }

                Logging.Info("MainViewModel.UIEnabled set", "disabled count: {0}", uiDisabledCount);
                // Raised on every set, even when the computed value does not change.
                OnPropertyChanged("UIEnabled");
            }
        }

        /// <summary>
        /// Setting it refreshes the tray icon and schedules a balloon ten seconds later for a new
        /// or periodically repeated update.
        /// </summary>
        public UIStatus.UpdateStatus UpdateStatus
        {
            get
            {
                return updateStatus;
            }

            set
            {
                Logging.Info("MainViewModel.UpdateAvailable set", "value: {0}", value);
                // The previous value decides whether this set is a transition. Repeating the same
                // value matters only for the daily critical reminder.
                UIStatus.UpdateStatus oldValue = updateStatus;
                updateStatus = value;
                OnPropertyChanged("UpdateStatus");

                UpdateTrayIcon();

                DateTime now = DateTime.Now;
                UIStatus.UpdateStatus notificationType = UIStatus.UpdateStatus.None;
                // Available shows once per transition into Available. Critical shows on entering
                // Critical, and again when set to Critical more than a day after the last critical
                // balloon, at or after 10 o'clock local time. Example: after a balloon at 09:00, a
                // set at 09:30 the next day is skipped because the hour is 9, while one at 10:05
                // shows.
                if (value == UIStatus.UpdateStatus.Available && oldValue != UIStatus.UpdateStatus.Available)
                {
                    Logging.Info("MainViewModel.UpdateAvailable set", "Displaying update available");
                    notificationType = UIStatus.UpdateStatus.Available;
                }
                else if (value == UIStatus.UpdateStatus.Critical && oldValue != UIStatus.UpdateStatus.Critical)
                {
                    Logging.Info("MainViewModel.UpdateAvailable set", "Displaying new critical update available");
                    notificationType = UIStatus.UpdateStatus.Critical;
                }
                else if (value == UIStatus.UpdateStatus.Critical && lastCriticalNotification + TimeSpan.FromDays(1) < now && now.Hour >= 10)
                {
                    Logging.Info("MainViewModel.UpdateAvailable set", "Displaying critical update available again");
                    notificationType = UIStatus.UpdateStatus.Critical;
                }

                // The timer always runs, and with None the switch does nothing. The version is
                // read from the registry when the balloon is built, not when the status was set.
                TimerUtils.OneShotTimer(updateAvailableNotificationDelay, () =>
                {
                    switch (notificationType)
                    {
                        case UIStatus.UpdateStatus.Available:
                            TrayIcon.ShowNotification(
                                String.Format(Properties.Resources.UpdateAvailableNotificationTitle, Properties.Resources.ProductName),
                                String.Format(
                                    Properties.Resources.UpdateAvailableNotificationMessage,
                                    AvailableUpdateVersion(),
                                    Properties.Resources.ProductName),
                                NIIFFlags.NIIF_INFO);
                            break;
                        case UIStatus.UpdateStatus.Critical:
                            TrayIcon.ShowNotification(
                                String.Format(Properties.Resources.UpdateAvailableCriticalNotificationTitle, Properties.Resources.ProductName),
                                String.Format(
                                    Properties.Resources.UpdateAvailableCriticalNotificationMessage,
                                    Properties.Resources.ProductName,
                                    AvailableUpdateVersion()),
                                NIIFFlags.NIIF_INFO);
                            // Recorded only when the critical balloon actually shows. It uses the
                            // time of the set, captured before the delay.
                            lastCriticalNotification = now;
                            break;
                    }
                });
            }
        }

        /// <summary>
        /// Body of the empty-state area, written by UpdateWelcomeEmptyState and by search outcomes.
        /// </summary>
        public string EmptyStateText
        {
            get
            {
                return emptyStateText;
            }

            set
            {
                // Unchanged text raises no change notification and is not logged. The other
                // guarded setters below behave the same way.
                if (emptyStateText == value)
                {
                    return;
                }

                Logging.Info("MainViewModel.EmptyStateText set", "value: {0}", value);
                emptyStateText = value;
                OnPropertyChanged("EmptyStateText");
            }
        }

        public string EmptyStateHeaderText
        {
            get
            {
                return emptyStateHeaderText;
            }

            set
            {
                if (emptyStateHeaderText == value)
                {
                    return;
                }

                Logging.Info("MainViewModel.emptyStateHeaderText set", "value: {0}", value);
                emptyStateHeaderText = value;
                OnPropertyChanged("EmptyStateHeaderText");
            }
        }

        /// <summary>
        /// Id of the search whose callbacks are still accepted. InvalidRequestId means results from
        /// every earlier request are ignored.
        /// </summary>
        public int CurrentSearchRequestId
        {
            get
            {
                return currentSearchRequestId;
            }

            set
            {
                if (currentSearchRequestId == value)
                {
                    return;
                }

                Logging.Info("MainViewModel.CurrentSearchRequestId set", "value: {0}", value);
                currentSearchRequestId = value;
                OnPropertyChanged("CurrentSearchRequestId");
            }
        }

        /// <summary>
        /// When the selection moves from one result to another, the search box shows the newly
        /// selected item's name.
        /// </summary>
        public SearchResultItem SelectedSearchResultItem
        {
            get
            {
                return selectedSearchResultItem;
            }

            set
            {
                if (selectedSearchResultItem == value)
                {
                    return;
                }

                if (value == null)
                {
                    Logging.Info("MainViewModel.SelectedSearchResultItem set", "value: null");
                }
                else
                {
                    Logging.Info("MainViewModel.SelectedSearchResultItem set", "value id: {0}, value name: {1}", value.ID, value.Name);
                }

                SearchResultItem old = selectedSearchResultItem;
                selectedSearchResultItem = value;
                OnPropertyChanged("SelectedSearchResultItem");

                // Only a change between two non-null items rewrites the term; the first selection
                // and clearing do not. The backing field is written directly so the SearchTerm
                // setter does not start a new search. lastSearchTerm is set to match the box, so a
                // following Enter opens the item instead of searching.
                if (old != null && value != null)
                {
                    Logging.Info("MainViewModel.SearchTerm set manually", "value: {0}", value.Name);
                    searchTerm = value.Name;
                    OnPropertyChanged("SearchTerm");
                    if (MainWindow != null)
                    {
                        // An index past any text length places the caret after the inserted name.
                        MainWindow.searchTextBox.CaretIndex = int.MaxValue;
                    }

                    lastSearchTerm = value.Name;
                }
            }
        }

        /// <summary>
        /// Callers must assign a new list to get a change notification, because the setter ignores
        /// an identical reference.
        /// </summary>
        public List<SearchResultItem> SearchResultList
        {
            get
            {
                return searchResultList;
            }

            set
            {
                if (searchResultList == value)
                {
                    return;
                }

                Logging.Info("MainViewModel.SearchResultList set", "value count: {0}", value.Count);
                searchResultList = value;
                OnPropertyChanged("SearchResultList");
            }
        }

        /// <summary>
        /// Always notifies and refreshes the tray icon and menu text, even when the count is
        /// unchanged.
        /// </summary>
        public int ProblemItemCount
        {
            get
            {
                return problemItemCount;
            }

            set
            {
                Logging.Info("MainViewModel.ProblemItemCount set", "value count: {0}", value);
                problemItemCount = value;
                OnPropertyChanged("ProblemItemCount");

                UpdateTrayIcon();
                UpdateProblemItemStatusText(value);
            }
        }

        /// <summary>
        /// Menu text for problem items. It is empty when there are none.
        /// </summary>
        public string ProblemItemMenuText
        {
            get
            {
                return problemItemMenuText;
            }

            set
            {
                if (problemItemMenuText == value)
                {
                    return;
                }

                Logging.Info("MainViewModel.ProblemItemMenuText set", "value: {0}", value);
                problemItemMenuText = value;
                OnPropertyChanged("ProblemItemMenuText");
            }
        }

        /// <summary>
        /// Derived from resources only, with no backing field and no change notification.
        /// </summary>
        public string AboutMenuText
        {
            get
            {
                return String.Format(Properties.Resources.MenuAbout, Properties.Resources.ProductName);
            }
        }

        public string OpenRootFolderMenuText
        {
            get
            {
                return String.Format(Properties.Resources.MenuOpenRootFolder, Properties.Resources.ServiceName);
            }
        }

        public string SearchPlaceholderText
        {
            get
            {
                return String.Format(Properties.Resources.SearchPlaceholder, Properties.Resources.ServiceName);
            }
        }

        public string SearchHotkey
        {
            // Control+Shift+Alt+B
            get
            {
                return String.Format("{0}+{1}+{2}+B", Properties.Resources.CtrlKey, Properties.Resources.ShiftKey, Properties.Resources.AltKey);
            }
        }

        /// <summary>
        /// Menu label for feedback. It is swapped while a feedback upload dialog is open, and the
        /// tray is refreshed on each change.
        /// </summary>
        public string SendFeebackMenuText
        {
            get
            {
                return sendFeebackMenuText;
            }

            set
            {
                if (sendFeebackMenuText == value)
                {
                    return;
                }

                Logging.Info("MainViewModel.SendFeebackMenuText set", "value: {0}", value);
                sendFeebackMenuText = value;
                OnPropertyChanged("SendFeebackMenuText");

                UpdateTrayIcon();
            }
        }

        /// <summary>
        /// Write-only. The value is stored in the static EngineFeatures.Features that the rest of
        /// the UI reads. Null is ignored, so once set, features are never cleared here.
        /// </summary>
        public EngineFeatures EngineFeatures
        {
            set
            {
                if (value == null)
                {
                    return;
                }

                Logging.Info("MainViewModel.EngineReady set", "value: {0}", value);
                EngineFeatures.Features = value;
                OnPropertyChanged("EngineFeatures");

                // Features gate UIEnabled, the tray icon and the welcome text, so all three are
                // refreshed. ShowFTUX then runs for each non-null value the engine sends.
                OnPropertyChanged("UIEnabled");
                UpdateTrayIcon();
                UpdateWelcomeEmptyState();

                ShowFTUX();
            }
        }

        /// <summary>
        /// A change refreshes the tray icon and switches the welcome text between its online and
        /// offline forms.
        /// </summary>
        public OnlineStatus OnlineStatus
        {
            get
            {
                return onlineStatus;
            }

            set
            {
                if (onlineStatus == value)
                {
                    return;
                }

                Logging.Info("MainViewModel.OnlineStatus set", "value: {0}", value);
                onlineStatus = value;
                OnPropertyChanged("OnlineStatus");
                UpdateTrayIcon();
                UpdateWelcomeEmptyState();
            }
        }

        /// <summary>
        /// Login state gates UIEnabled and the tray icon, so both are refreshed together with the
        /// welcome text.
        /// </summary>
        public LoginStatus LoginStatus
        {
            get
            {
                return loginStatus;
            }

            set
            {
                if (loginStatus == value)
                {
                    return;
                }

                Logging.Info("MainViewModel.LoginStatus set", "value: {0}", value);
                loginStatus = value;
                OnPropertyChanged("LoginStatus");

                OnPropertyChanged("UIEnabled");
                UpdateTrayIcon();
                UpdateWelcomeEmptyState();
            }
        }

        /// <summary>
        /// Busy selects the syncing tray icon when no higher-priority state applies.
        /// </summary>
        public ApplicationStatus ApplicationStatus
        {
            get
            {
                return applicationStatus;
            }

            set
            {
                if (applicationStatus == value)
                {
                    return;
                }

                Logging.Info("MainViewModel.ApplicationStatus set", "value: {0}", value);
                applicationStatus = value;
                OnPropertyChanged("ApplicationStatus");
                UpdateTrayIcon();
                UpdateWelcomeEmptyState();
            }
        }

        /// <summary>
        /// Bound to the search box. Each distinct value starts a non-forced search, which Search
        /// skips when the trimmed term equals the last one.
        /// </summary>
        public string SearchTerm
        {
            get
            {
                return searchTerm;
            }

            set
            {
                if (searchTerm == value)
                {
                    return;
                }

                Logging.Info("MainViewModel.SearchTerm set", "value: {0}", value);
                searchTerm = value;
                OnPropertyChanged("SearchTerm");
                Search(searchTerm, false);
            }
        }

        /// <summary>
        /// Commands are created in the constructor and never replaced.
        /// </summary>
        public BasicCommand HideWindowCommand { get; }

        public BasicCommand SearchButtonCommand { get; }

        public BasicCommand SearchFieldEnterCommand { get; }

        public BasicCommand ProblemItemsCommand { get; }

        public BasicCommand OpenRootFolderCommand { get; }

        public BasicCommand OpenWebPageCommand { get; }

        public BasicCommand HelpCenterCommand { get; }

        public BasicCommand SendFeedbackCommand { get; }

        public BasicCommand AboutCommand { get; }

        public BasicCommand QuitCommand { get; }

        public BasicCommand UpdateCommand { get; }

        public BasicCommand LogoutCommand { get; }

        public BasicCommand OpenItemCommand { get; }

        public BasicCommand ShowItemCommand { get; }

        /// <summary>
        /// The application's main window when it is a MainWindow. It is null otherwise, including
        /// when no Application exists, so callers check for null.
        /// </summary>
        private MainWindow MainWindow
        {
            get
            {
                return System.Windows.Application.Current?.MainWindow as MainWindow;
            }
        }

        /// <summary>
        /// Releases every listener and timer and nulls each field, so a second call does nothing.
        /// ProblemItemsChangedCallback starts the timer with ?., so change callbacks that arrive
        /// afterwards schedule no work.
        /// </summary>
        public void Dispose()
        {
            if (updateAvailableListener != null)
            {
                updateAvailableListener.Dispose();
                updateAvailableListener = null;
            }

            if (uninstallRalleLinSuccess != null)
            {
                uninstallRalleLinSuccess.Dispose();
                uninstallRalleLinSuccess = null;
            }

            if (uninstallRalleLinFailure != null)
            {
                uninstallRalleLinFailure.Dispose();
                uninstallRalleLinFailure = null;
            }

            if (installListener != null)
            {
                installListener.Dispose();
                installListener = null;
            }

            if (uninstallListener != null)
            {
                uninstallListener.Dispose();
                uninstallListener = null;
            }

            if (installForceQuitListener != null)
            {
                installForceQuitListener.Dispose();
                installForceQuitListener = null;
            }

            if (uninstallForceQuitListener != null)
            {
                uninstallForceQuitListener.Dispose();
                uninstallForceQuitListener = null;
            }

            if (problemItemTimer != null)
            {
                problemItemTimer.Dispose();
                problemItemTimer = null;
            }

            if (newProblemItemNotificationTimer != null)
            {
                newProblemItemNotificationTimer.Dispose();
                newProblemItemNotificationTimer = null;
            }
        }

        /// <summary>
        /// Displays the welcome/FTUX dialogs.
        /// </summary>
        /// <param name="welcome"> Whether or not to open the welcome dialog, or whether or not it has already been seen. </param>
        /// <param name="mfo"> Whether or not to open the MFO dialog, or whether or not it has already been seen. </param>
        internal void ShowFTUX(bool? welcome = null, bool? mfo = null)
        {
            Logging.Info("MainViewModel.ShowFTUX", "");

            // If an explicit value was provided, mark the FTUX as seen or unseen.
            if (welcome.HasValue)
            {
                // The stored flag is the inverse of the argument, so welcome = true marks the
                // dialog unseen and ShouldShow can return true. Any open dialog is closed so it is
                // rebuilt from the new flags. Example: a debug prompt with welcome "1" and mfo "0"
                // marks SeenFTUX unseen and SeenMFOFTUX seen.
                FTUXDlg.SetSeen("SeenFTUX", !welcome.Value);
                SingletonDialog<FTUXDlg>.Close();
            }

            if (mfo.HasValue)
            {
                FTUXDlg.SetSeen("SeenMFOFTUX", !mfo.Value);
                SingletonDialog<FTUXDlg>.Close();
            }

            // A dialog that is still open is brought forward and nothing else runs. The close
            // handler attached when it was first shown still handles its end.
            if (SingletonDialog<FTUXDlg>.Active)
            {
                // Display.
                Logging.Info("MainViewModel.ShowFTUX", "Redisplaying FTUX");
                SingletonDialog<FTUXDlg>.Show();
                return;
            }

            if (FTUXDlg.ShouldShow())
            {
                // Display.
                Logging.Info("MainViewModel.ShowFTUX", "Displaying FTUX");
                // The handler is attached before Show. On close it opens the root folder, then
                // runs StartLandeLin(true) after the five-second delay.
                SingletonDialog<FTUXDlg>.Dialog().Closed += (s, e) =>
                {
                    Logging.Info("MainViewModel.ShowFTUX closed event", "Opening the root folder");
                    OnOpenRootFolderCommand();

                    Logging.Info("MainViewModel.ShowFTUX closed event", "Delay starting LandeLin");
                    TimerUtils.OneShotTimer(startLandeLinDelay, () =>
                    {
                        StartLandeLin(true);
                    });
                };
                SingletonDialog<FTUXDlg>.Show();
            }
            else
            {
                // Explicit arguments come only from the debug prompt. With none, and no dialog
                // needed, StartLandeLin runs now instead of after a dialog closes.
                if (!welcome.HasValue && !mfo.HasValue)
                {
                    Logging.Info("MainViewModel.ShowFTUX", "Starting LandeLin");
                    StartLandeLin(true);
                }
            }
        }

        /// <summary>
        /// Wraps GlobalEvent.Listen. A timed-out wait is logged and ignored, and a signal queues
        /// the callback on the UI dispatcher so the callback may touch UI objects.
        /// </summary>
        private static GlobalEvent.EventListener Listen(string name, Action callback)
        {
            Logging.Info("MainViewModel.Listen", "name: {0}", name);

            return GlobalEvent.Listen(name, (state, timedOut) =>
            {
                Logging.Info("MainViewModel.Listen callback", "Event triggered - state name: {0}, name: {1}, timed out: {2}", (state as GlobalEvent.EventListener)?.Name, name, timedOut);
                if (!timedOut)
                {
                    SafeUIDispatcher.BeginInvoke(callback);
                }
            });
        }

        /// <summary>
        /// Signals the installer that the user cancelled the quit. A true result from
        /// GlobalEvent.Set is treated as nobody listening and is only logged.
        /// </summary>
        private static void NotifyInstallerQuitCanceled()
        {
            Logging.Info("MainViewModel.NotifyInstallerQuitCanceled");

            if (GlobalEvent.Set("SylaRioQuitCanceled"))
            {
                // The installer is most likely no longer listening.
                Logging.Info("MainViewModel.NotifyInstallerQuitCanceled", "Installer was not listening - event: {0}", "SylaRioQuitCanceled");
            }
        }

        /// <summary>
        /// True when either updater service is running. The second service is queried only if the
        /// first is not running.
        /// </summary>
        private static bool AutoUpdaterRunning()
        {
            Logging.Info("MainViewModel.AutoUpdaterRunning");

            return AutoUpdaterRunning("MilarenDesktopUpdateSvc") || AutoUpdaterRunning("MilarenUpdateSvc");
        }

        /// <summary>
        /// Queries the named Windows service. Any exception, such as a service that is not
        /// installed, is logged as a warning and counts as not running.
        /// </summary>
        private static bool AutoUpdaterRunning(string name)
        {
            Logging.Info("MainViewModel.AutoUpdaterRunning", "name: {0}", name);
            try
            {
                using (ServiceController sc = new ServiceController(name))
                {
                    Logging.Info("MainViewModel.AutoUpdaterRunning", "checking service status - name: {0}", name);
                    return sc.Status == ServiceControllerStatus.Running;
                }
            }
            catch (Exception ex)
            {
                Logging.LogException(Logging.LogLevel.Warning, ex, "MainViewModel.AutoUpdaterRunning", "unable to check service status - name: {0}", name);
            }

            return false;
        }

        /// <summary>
        /// Formats pairs for logging as quoted key=value entries separated by spaces. The value of
        /// any key equal to "password", in any case, is masked. Example: url=a and Password=x give
        /// "url"="a" "Password"="****" with a trailing space.
        /// </summary>
        private static string DictToString<T, V>(IEnumerable<KeyValuePair<T, V>> items)
        {
            StringBuilder sb = new StringBuilder();
            foreach (KeyValuePair<T, V> item in items)
            {
                object value = item.Value;
                if (string.Equals(Convert.ToString(item.Key), "password", StringComparison.OrdinalIgnoreCase))
                {
                    value = "****";
                }

                sb.AppendFormat("\"{0}\"=\"{1}\" ", item.Key, value);
            }

            return sb.ToString();
        }

        /// <summary>
        /// These local-machine registry values are read on every call. Silent mode defaults to off,
        /// and update-on-launch defaults to on.
        /// </summary>
        private static bool AutoUpdateSilent()
        {
            return RegistryUtils.GetLocalMachineBool("AutoUpdateSilent", false);
        }

        private static bool AutoUpdateOnLaunch()
        {
            return RegistryUtils.GetLocalMachineBool("updateOnLaunch", true);
        }

        /// <summary>
        /// Null when the registry holds no downloaded version. String.Format then shows an empty
        /// value, and UpdateAvailableCheck treats it as no update.
        /// </summary>
        private static Version AvailableUpdateVersion()
        {
            return RegistryUtils.GetLocalMachineVersion("AutoUpdateLastDownloadedVersion", null);
        }

        private static bool AvailableUpdateCritical()
        {
            return RegistryUtils.GetLocalMachineBool("AutoUpdateLastDownloadedCritical", false);
        }

        /// <summary>
        /// One-to-one mapping. An out-of-range value throws InvalidEnumArgumentException.
        /// </summary>
        private static QuitDlgViewModel.QuitActionType ConvertQuitReasonToQuitDlgAction(MainViewModel.QuitReason reason)
        {
            switch (reason)
            {
                case QuitReason.Quit:
                    return QuitDlgViewModel.QuitActionType.Quit;
                case QuitReason.Logout:
                    return QuitDlgViewModel.QuitActionType.Logout;
                case QuitReason.Update:
                    return QuitDlgViewModel.QuitActionType.Update;
                case QuitReason.Install:
                    return QuitDlgViewModel.QuitActionType.Install;
                case QuitReason.Uninstall:
                    return QuitDlgViewModel.QuitActionType.Uninstall;
                default:
                    throw new InvalidEnumArgumentException();
            }
        }

        /// <summary>
        /// Closes the read-only prompt queue and every window except the main one and the tray
        /// icon's window. The main window closes only when asked, which happens only in the
        /// lifetime thread's final step.
        /// </summary>
        private void CloseAllWindows(bool includeMainWindow)
        {
            Logging.Info("MainViewModel.CloseAllWindows", "Include main window: {0}", includeMainWindow);
            readonlyPromptQueue.Close();

            foreach (Window window in System.Windows.Application.Current?.Windows)
            {
                if (window != MainWindow && window != TrayIcon.Window)
                {
                    window.Close();
                }
            }

            if (includeMainWindow)
            {
                Logging.Info("MainViewModel.CloseAllWindows", "Closing main window");
                MainWindow?.Close();
            }
        }

        /// <summary>
        /// A background thread, so it does not keep the process alive on its own.
        /// </summary>
        private void StartLifetimeManagement()
        {
            Logging.Info("MainViewModel.StartLifetimeManagement");
            new Thread(LifetimeManagementThreadCallback)
            {
                Name = "LifetimeManagementThread",
                IsBackground = true,
            }.Start();
        }

        /// <summary>
        /// Checks once at startup, then again each time the update event fires. In silent mode a
        /// found update quits straight into the update, without the quit dialog.
        /// </summary>
        private void ListenForUpdates()
        {
            Logging.Info("MainViewModel.ListenForUpdates");

            UpdateAvailableCheck();

            updateAvailableListener = Listen("SylaRioUpdateAvailableEvent", () =>
            {
                if (UpdateAvailableCheck() != UIStatus.UpdateStatus.None && AutoUpdateSilent())
                {
                    QuitDrive(QuitReason.Update);
                }
            });
        }

        /// <summary>
        /// Plain install and uninstall events ask the user through the quit dialog. The force-quit
        /// variants skip the dialog and quit at once.
        /// </summary>
        private void ListenForInstaller()
        {
            Logging.Info("MainViewModel.ListenForInstaller");

            installListener = Listen("SylaRioInstallEvent", () =>
            {
                DisplayQuitDialog(QuitReason.Install);
            });

            installForceQuitListener = Listen("SylaRioForceQuitInstallEvent", () =>
            {
                QuitDrive(QuitReason.Install);
            });

            uninstallListener = Listen("SylaRioUninstallEvent", () =>
            {
                DisplayQuitDialog(QuitReason.Uninstall);
            });

            uninstallForceQuitListener = Listen("SylaRioForceQuitUninstallEvent", () =>
            {
                QuitDrive(QuitReason.Uninstall);
            });
        }

        /// <summary>
        /// Listeners are registered only when LandeLin reports that an uninstall is wanted. Success
        /// reruns StartLandeLin with tryUninstall false, so it goes on to cleanup instead of asking
        /// again. Failure shows a prompt.
        /// </summary>
        private void ListenForRalleLinUninstallComplete()
        {
            Logging.Info("MainViewModel.ListenForRalleLinUninstallComplete");

            if (LandeLin.Uninstall)
            {
                uninstallRalleLinSuccess = Listen("SylaRioUninstallRalleLinSuccess", () =>
                {
                    StartLandeLin(tryUninstall: false);
                });

                uninstallRalleLinFailure = Listen("SylaRioUninstallRalleLinFailed", () =>
                {
                    PromptDlg.Show("We failed to uninstall RalleLin");
                });
            }
        }

        private UIStatus.UpdateStatus UpdateAvailableCheck()
        {
            Logging.Info("MainViewModel.UpdateAvailableCheck");

            Version assemblyVersion = new Version(System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString());

            Version updateVersion = AvailableUpdateVersion();
            bool criticalUpdate = AvailableUpdateCritical();

            Logging.Info("MainViewModel.UpdateAvailableCheck", "assembly version: {0}, update version: {1}, is critical: {2}", assemblyVersion, updateVersion, criticalUpdate);

            // Do not notify for updates prior to our current running version.
            if (assemblyVersion < updateVersion && AutoUpdaterRunning())
            {
                // Reached only for a newer version with a running updater. A null registry version
                // compares lower than any Version, so a missing entry ends in None, and the
                // service check then never runs.
                UpdateStatus = criticalUpdate ? UIStatus.UpdateStatus.Critical : UIStatus.UpdateStatus.Available;
            }
            else
            {
                UpdateStatus = UIStatus.UpdateStatus.None;
            }

            return UpdateStatus;
        }

        /// <summary>
        /// Runs on the lifetime thread for the life of the app. It decides whether to abort for an
        /// update, tells the engine the UI is ready and blocks until the engine process exits. It
        /// then shuts IPC down, disposes this object and closes every window on the UI thread.
        /// </summary>
        private void LifetimeManagementThreadCallback()
        {
            Logging.Info("MainViewModel.LifetimeManagementThreadCallback");

            Logging.Info("MainViewModel.LifetimeManagementThreadCallback", "Fetching update status");
            UIStatus.UpdateStatus currentUpdateStatus = UIStatus.UpdateStatus.None;
            // UpdateStatus is read with a synchronous Invoke on the UI thread, so the value set
            // during construction is seen from this thread.
            SafeUIDispatcher.Invoke(() => { currentUpdateStatus = UpdateStatus; });

            Logging.Info("MainViewModel.LifetimeManagementThreadCallback", $"update status: {currentUpdateStatus}");

            int processId = IPC.ProcessId();

            bool updateOnLaunch = AutoUpdateOnLaunch();

            Logging.Info("MainViewModel.LifetimeManagementThreadCallback", $"Notifying the engine that the UI IPC is ready - update on launch: {updateOnLaunch}, update status: {currentUpdateStatus}");

            // Aborts for an update only when update-on-launch is on, an update is known and the
            // updater answered its event. The event is signalled only when the first two
            // conditions hold.
            bool abortForUpdate = updateOnLaunch && currentUpdateStatus != UIStatus.UpdateStatus.None && NotifyAutoUpdaterUpdateSylaRio();
            if (abortForUpdate)
            {
                SendCountMetric("update_on_launch");
            }

            // The abort flag goes to the engine with the ready message.
            IPC.UIReady(abortForUpdate);

            try
            {
                Logging.Info("MainViewModel.LifetimeManagementThreadCallback", $"Waiting on engine - process id: {processId}");
                // Blocks this thread until the engine exits. If the process is already gone,
                // GetProcessById throws, and this is logged and treated like an exit.
                Process.GetProcessById(processId)?.WaitForExit();
                Logging.Info("MainViewModel.LifetimeManagementThreadCallback", $"Engine exited - process id: {processId}");
            }
            catch (Exception ex)
            {
                Logging.LogException(Logging.LogLevel.Error, ex, "MainViewModel.LifetimeManagementThreadCallback", $"Waiting for engine raised - process id: {processId}");
            }

            // Wait for any active prompts outside of the dispatcher
            PromptDlg.WaitForAllPrompts();

            // Shutdown runs in this order: prompts finish, IPC closes, listeners and timers are
            // disposed, and only then is UI work posted.
            IPC.Shutdown();

            Dispose();

            Logging.Info("MainViewModel.LifetimeManagementThreadCallback", "Shutting down app gracefully");

            // If the launch was aborted for an update, a balloon naming the version is shown
            // before all windows, main included, are closed.
            SafeUIDispatcher.BeginInvoke(() =>
            {
                if (abortForUpdate)
                {
                    Logging.Info("MainViewModel.LifetimeManagementThreadCallback shutdown dispatch", "Displaying update notification");
                    TrayIcon.ShowNotification(
                        String.Format(Properties.Resources.AutoupdateNotificationTitle, Properties.Resources.ProductName),
                        String.Format(
                            Properties.Resources.AutoupdateNotificationMessage,
                            Properties.Resources.ProductName,
                            AvailableUpdateVersion()),
                        NIIFFlags.NIIF_INFO);
                }

                CloseAllWindows(includeMainWindow: true);
            });
        }

        /// <summary>
        /// Runs on the UI thread from the problem-item timer. It refreshes the count and, if the
        /// native problem-items dialog is open, that dialog's list.
        /// </summary>
        private void OnProblemItemsDebounce()
        {
            Logging.Info("MainViewModelMainViewModel.OnProblemItemsDebounce");

            UpdateProblemItemCount();

            if (SingletonDialog<ProblemItemsDlg>.Active)
            {
                SingletonDialog<ProblemItemsDlg>.Dialog().ViewModel.UpdateProblemItemList();
            }
        }

        private void EngineReadyCallback(EngineFeatures features)
        {
            Logging.Info("MainViewModel.EngineReadyCallback", "features: {0}", features);
            EngineFeatures = features;
        }

        private void OnlineStatusCallback(OnlineStatus status)
        {
            Logging.Info("MainViewModel.OnlineStatusCallback", "status: {0}", status);
            OnlineStatus = status;
        }

        private void LoginStatusCallback(LoginStatus status)
        {
            Logging.Info("MainViewModel.LoginStatusCallback", "status: {0}", status);
            LoginStatus = status;
        }

        private void ApplicationStatusCallback(ApplicationStatus status)
        {
            Logging.Info("MainViewModel.ApplicationStatusCallback", "status: {0}", status);
            ApplicationStatus = status;
        }

        /// <summary>
        /// Change bursts are not queried one by one; the query runs from the timer's callback.
        /// </summary>
        private void ProblemItemsChangedCallback()
        {
            Logging.Info("MainViewModel.ProblemItemsChangedCallback");

            // We need to re-run problem item count check and possibly update the problem items dialog.
            problemItemTimer?.Start();
        }

        /// <summary>
        /// Queries the count synchronously over IPC with both flags false, then posts the property
        /// set to the UI dispatcher, which refreshes the tray icon and menu text.
        /// </summary>
        private void UpdateProblemItemCount()
        {
            Logging.Info("MainViewModel.UpdateProblemItemCount");

            int count = IPC.ProblemItemCount(false, false);

            SafeUIDispatcher.BeginInvoke(() =>
            {
                ProblemItemCount = count;
            });
        }

        /// <summary>
        /// Answers an engine request for feedback. Other windows close first, the user is asked for
        /// the listed reasons, and the answer is returned to the engine. Unlisted reasons throw.
        /// </summary>
        private Feedback RequestFeedbackCallback(Feedback.Reason reason)
        {
            Logging.Info("MainViewModel.RequestFeedbackCallback", "reason: {0}", reason);

            CloseAllWindows(includeMainWindow: false);
            // Stays at sendFeedback false unless GetFeedback returns an object.
            Feedback result = new Feedback(sendFeedback: false);

            switch (reason)
            {
                case Feedback.Reason.CrashDumpFound:
                case Feedback.Reason.Crash:
                case Feedback.Reason.AutoupdateFailure:
                case Feedback.Reason.CrashWithOpenHandlesInSylaRio:
                case Feedback.Reason.CrashWithNewerDbVersion:
                case Feedback.Reason.ExitWithInvalidProxyConfig:
                case Feedback.Reason.CrashWithEngineStreemOutOfSync:
                case Feedback.Reason.LegacyFileSystemFilterDriversBlocked:
                case Feedback.Reason.CrashWithStreemDBCorrupt:
                    {
                        Feedback feedback = GetFeedback(reason);
                        if (feedback != null)
                        {
                            result = feedback;
                        }

                        break;
                    }

                // Unrecognized values. Feedback.Reason is sent over a network, so need to protect against bad values.
                default:
                    throw new InvalidEnumArgumentException();
            }

            return result;
        }

        /// <summary>
        /// Drives the feedback progress dialog from engine status. The first compressing or sending
        /// status opens it and swaps the menu text, later ones update it, and completion or an
        /// error closes it and shows a prompt.
        /// </summary>
        private void SendFeedbackStatusCallback(Feedback.Status status, int progress)
        {
            Logging.Info("MainViewModel.SendFeedbackStatusCallback", "status: {0}, progress: {1}", status, progress);

            switch (status)
            {
                case Feedback.Status.Compressing:
                case Feedback.Status.Sending:
                    // Opened once per upload. The Closed handler restores the menu text whatever
                    // closes the dialog.
                    if (!SingletonDialog<FeedbackProgressDlg>.Active)
                    {
                        SendFeebackMenuText = Properties.Resources.MenuSendingFeedback;
                        SingletonDialog<FeedbackProgressDlg>.Dialog().Closed += (s, e) =>
                        {
                            SendFeebackMenuText = Properties.Resources.MenuSendFeedback;
                        };

                        SingletonDialog<FeedbackProgressDlg>.Show();
                    }

                    // Every compressing or sending status, including the first, passes its status
                    // and progress to the dialog.
                    SingletonDialog<FeedbackProgressDlg>.Dialog().SetStatus(status, progress);
                    break;
                case Feedback.Status.Complete:
                    // Completion closes the progress dialog before the confirmation prompt.
                    SingletonDialog<FeedbackProgressDlg>.Close();
                    PromptDlg.Show(
                        string.Format(Properties.Resources.FeedbackProgressComplete, Properties.Resources.CompanyName, "https://support.example"));
                    break;

                // We're combining both ErrOffline and OtherError into a generic error screen.
                case Feedback.Status.ErrOffline:
                case Feedback.Status.ErrOther:
                    // Both error kinds close the dialog and show the same error prompt.
                    SingletonDialog<FeedbackProgressDlg>.Close();
                    PromptDlg.Show(
                        string.Format(Properties.Resources.FeedbackProgressError, Properties.Resources.CompanyName, "https://support.example"),
                        PromptDlg.ErrorTitle);
                    break;

                // Unrecognized values. Feedback.Status is sent over a network, so need to protect against bad values.
                default:
                    throw new InvalidEnumArgumentException();
            }
        }

        /// <summary>
        /// Entry point for engine notifications. A debounce_key entry puts the notification under
        /// the ten-second cooldown keyed by type and key, and it is dropped when the cooldown's
        /// Check returns false. Example: type LockUnlock with debounce_key abc is checked under
        /// "LockUnlock:abc".
        /// </summary>
        private void ShowNotificationCallback(NotificationType notificationType, Dictionary<string, string> data)
        {
            Logging.Info("MainViewModel.ShowNotificationCallback", "type: {0}, data: {1}", notificationType, DictToString(data));
            string debounceKey = String.Empty;
            if (data.TryGetValue("debounce_key", out debounceKey) && !notificationCooldown.Check($"{notificationType}:{debounceKey}"))
            {
                return;
            }

            // Each type goes to its own handler. Unknown values throw
            // InvalidEnumArgumentException.
            switch (notificationType)
            {
                case NotificationType.NewProblemItems:
                    HandleNewProblemItemsNotification(data);
                    break;
                case NotificationType.CannotConstructSharingURL:
                    HandleCannotConstructSharingURLNotification(data);
                    break;
                case NotificationType.CannotConstructWebAppURL:
                    HandleCannotConstructWebAppURLNotification(data);
                    break;
                case NotificationType.ConflictResolved:
                    HandleConflictResolvedNotification(data);
                    break;
                case NotificationType.LockUnlock:
                    HandleLockUnlockNotification(data);
                    break;
                case NotificationType.SessionStorageFailed:
                    HandleSessionStorageFailedNotification(data);
                    break;
                case NotificationType.ShareLinkCompleted:
                    HandleShareLinkCompletedNotification(data);
                    break;
                case NotificationType.ReadonlyFailure:
                    HandleReadonlyFailureNotification(data);
                    break;
                case NotificationType.FSOpenFolderFailed:
                    HandleFSOpenFolderFailedNotification(data);
                    break;
                case NotificationType.CreateBoxnoteFailed:
                    HandleCreateBoxnoteFailedNotification(data);
                    break;
                case NotificationType.CannotOpenOffline:
                    HandleCannotOpenOfflineNotification(data);
                    break;
                case NotificationType.CannotOpenFolderOffline:
                    HandleCannotOpenFolderOfflineNotification(data);
                    break;
                case NotificationType.GenericDownloadFailedReachedHDCap:
                    HandleGenericDownloadFailedReachedHDCapNotification(data);
                    break;
                case NotificationType.SpecificDownloadFailedReachedHDCap:
                    HandleSpecificDownloadFailedReachedHDCapNotification(data);
                    break;

                default:
                    throw new InvalidEnumArgumentException();
            }
        }

        /// <summary>
        /// Accumulates counts and names across notifications so the timer shows one balloon per
        /// batch. The data holds "count" plus names keyed "0", "1" and so on, and the loop reads
        /// keys up to data.Count - 2. Example: count 3 with names under 0, 1 and 2 makes four
        /// entries, so keys 0 to 2 are read. A missing key or an unparsable count is logged, and
        /// whatever was added before the failure is kept.
        /// </summary>
        private void HandleNewProblemItemsNotification(Dictionary<string, string> data)
        {
            Logging.Info("MainViewModel.HandleNewProblemItemsNotification", "data: {0}", DictToString(data));

            try
            {
                // Increment new count
                int count = Convert.ToInt32(data["count"]);
                newProblemItemDebounceCount += count;

                // Store the names of the problem items.
                for (int i = 0; i < data.Count - 1; i++)
                {
                    newProblemItemDebounceCollection.Add(data[Convert.ToString(i)]);
                }
            }
            catch (Exception ex)
            {
                Logging.LogException(Logging.LogLevel.Error, ex, "MainViewModel.HandleNewProblemItemsNotification");
            }

            // The timer starts only when at least one name and a positive total are stored.
            if (newProblemItemDebounceCollection.Count > 0 && newProblemItemDebounceCount > 0)
            {
                Logging.Info("MainViewModel.HandleNewProblemItemsNotification", "kicking notification timer - collection count: {0}, count: {1}", newProblemItemDebounceCollection.Count, newProblemItemDebounceCount);
                newProblemItemNotificationTimer?.Start();
            }
        }

        /// <summary>
        /// Runs on the UI thread from the notification timer. It takes the first stored name and
        /// the total, empties both, then posts one balloon. Example: a total of 1 names the item, a
        /// total of 4 shows the count, and 0 shows nothing.
        /// </summary>
        private void OnNewProblemItemsDebounce()
        {
            // Get name of problem item and clear stored collection.
            Logging.Info("MainViewModel.OnNewProblemItemsDebounce timer callback");
            // Precondition: the collection is not empty. The timer is started only after a name
            // was stored.
            string itemName = newProblemItemDebounceCollection[0];
            int itemCount = newProblemItemDebounceCount;

            // Cleared before the balloon, so notifications arriving meanwhile start a new batch.
            newProblemItemDebounceCollection.Clear();
            newProblemItemDebounceCount = 0;

            if (itemCount == 1)
            {
                SafeUIDispatcher.BeginInvoke(() =>
                {
                    TrayIcon.ShowNotification(
                        Properties.Resources.NewProblemItemsNotificationTitle_1,
                        String.Format(
                            Properties.Resources.NewProblemItemsNotificationMessage_1,
                            itemName),
                        NIIFFlags.NIIF_WARNING);
                });
            }
            else if (itemCount > 1)
            {
                SafeUIDispatcher.BeginInvoke(() =>
                {
                    TrayIcon.ShowNotification(
                        Properties.Resources.NewProblemItemsNotificationTitle_N,
                        String.Format(
                            Properties.Resources.NewProblemItemsNotificationMessage_N,
                            itemCount),
                        NIIFFlags.NIIF_WARNING);
                });
            }
        }

        /// <summary>
        /// Shows a warning naming the item. A missing "name" key is logged and no balloon appears.
        /// </summary>
        private void HandleCannotConstructSharingURLNotification(Dictionary<string, string> data)
        {
            Logging.Info("MainViewModel.HandleCannotConstructSharingURLNotification", "data: {0}", DictToString(data));

            string name = String.Empty;
            try
            {
                name = data["name"];
            }
            catch (Exception ex)
            {
                Logging.LogException(Logging.LogLevel.Error, ex, "MainViewModel.HandleCannotConstructSharingURLNotification");
                return;
            }

            TrayIcon.ShowNotification(
                String.Format(Properties.Resources.CannotConstructSharingURLNotificationTitle, Properties.Resources.ServiceName),
                String.Format(Properties.Resources.CannotConstructSharingURLNotificationMessage, name, Properties.Resources.ServiceName),
                NIIFFlags.NIIF_WARNING);
        }

        /// <summary>
        /// Same shape as the sharing-URL handler, using the web-app texts.
        /// </summary>
        private void HandleCannotConstructWebAppURLNotification(Dictionary<string, string> data)
        {
            Logging.Info("MainViewModel.HandleCannotConstructWebAppURLNotification", "data: {0}", DictToString(data));

            string name = String.Empty;
            try
            {
                name = data["name"];
            }
            catch (Exception ex)
            {
                Logging.LogException(Logging.LogLevel.Error, ex, "MainViewModel.HandleCannotConstructWebAppURLNotification");
                return;
            }

            TrayIcon.ShowNotification(
                String.Format(Properties.Resources.CannotConstructWebAppURLNotificationTitle, Properties.Resources.ServiceName),
                String.Format(Properties.Resources.CannotConstructWebAppURLNotificationMessage, name, Properties.Resources.ServiceName),
                NIIFFlags.NIIF_WARNING);
        }

        /// <summary>
        /// Needs name, newname and action. Any missing key drops the notification after logging.
        /// The message names the old and new item names.
        /// </summary>
        private void HandleConflictResolvedNotification(Dictionary<string, string> data)
        {
            Logging.Info("MainViewModel.HandleConflictResolvedNotification", "data: {0}", DictToString(data));

            string name = string.Empty;
            string newName = string.Empty;
            string action = string.Empty;

            try
            {
                name = data["name"];
                newName = data["newname"];
                action = data["action"];
            }
            catch (Exception ex)
            {
                Logging.LogException(Logging.LogLevel.Error, ex, "MainViewModel.HandleConflictResolvedNotification");
                return;
            }

            TrayIcon.ShowNotification(
                Properties.Resources.ConflictResolvedNotificationTitle,
                String.Format(Properties.Resources.ConflictResolvedNotificationMessage, name, newName, Properties.Resources.ServiceName),
                NIIFFlags.NIIF_INFO);
        }

        /// <summary>
        /// Picks the text from the lock direction and the error code. "lock" is parsed as an
        /// integer, where nonzero means locking. A missing key or a bad number drops the
        /// notification.
        /// </summary>
        private void HandleLockUnlockNotification(Dictionary<string, string> data)
        {
            Logging.Info("MainViewModel.HandleLockUnlockNotification", "data: {0}", DictToString(data));

            bool isLocking = false;
            string name = string.Empty;
            string errorCode = string.Empty;

            try
            {
                isLocking = Convert.ToBoolean(Convert.ToInt32(data["lock"]));
                name = data["name"];
                errorCode = data["errorcode"];
            }
            catch (Exception ex)
            {
                Logging.LogException(Logging.LogLevel.Error, ex, "MainViewModel.HandleLockUnlockNotification");
                return;
            }

            string title = string.Empty;
            string message = string.Empty;
            // The unknown-error texts for the direction are the fallback for codes the switch
            // below does not match.
            if (isLocking)
            {
                title = Properties.Resources.LockUnknownErrorNotificationTitle;
                message = String.Format(Properties.Resources.LockUnknownErrorNotificationMessage, name, Properties.Resources.ServiceName);
            }
            else
            {
                title = Properties.Resources.UnlockUnknownErrorNotificationTitle;
                message = String.Format(Properties.Resources.UnlockUnknownErrorNotificationMessage, name, Properties.Resources.ServiceName);
            }

            // Direction prefix and code are joined to pick the text. Example: lock "1" with
            // errorcode NETWORK_COMMUNICATION_ERROR gives LOCKED_NETWORK_COMMUNICATION_ERROR. The
            // not-yet-synced codes replace only the message and keep the unknown-error title.
            switch ((isLocking ? "LOCKED_" : "UNLOCKED_") + errorCode)
            {
                case "LOCKED_SUCCESS":
                    title = Properties.Resources.LockSuccessNotificationTitle;
                    message = String.Format(Properties.Resources.LockSuccessNotificationMessage, name, Properties.Resources.ServiceName);
                    break;
                case "UNLOCKED_SUCCESS":
                    title = Properties.Resources.UnlockSuccessNotificationTitle;
                    message = String.Format(Properties.Resources.UnlockSuccessNotificationMessage, name, Properties.Resources.ServiceName);
                    break;
                case "LOCKED_NETWORK_COMMUNICATION_ERROR":
                    title = Properties.Resources.LockNetworkCommunicationErrorNotificationTitle;
                    message = String.Format(Properties.Resources.LockNetworkCommunicationErrorNotificationMessage, name, Properties.Resources.ServiceName);
                    break;
                case "UNLOCKED_NETWORK_COMMUNICATION_ERROR":
                    title = Properties.Resources.UnlockNetworkCommunicationErrorNotificationTitle;
                    message = String.Format(Properties.Resources.UnlockNetworkCommunicationErrorNotificationMessage, name, Properties.Resources.ServiceName);
                    break;
                case "LOCKED_APPARENTLY_NOT_YET_SYNCED":
                    message = String.Format(Properties.Resources.LockApparentlyNotSynced, name);
                    break;
                case "UNLOCKED_APPARENTLY_NOT_YET_SYNCED":
                    message = String.Format(Properties.Resources.UnlockApparentlyNotSynced, name);
                    break;
            }

            // Only SUCCESS uses the info icon; every other code warns.
            NIIFFlags flags = errorCode == "SUCCESS" ? NIIFFlags.NIIF_INFO : NIIFFlags.NIIF_WARNING;

            TrayIcon.ShowNotification(
                title,
                message,
                flags);
        }

        /// <summary>
        /// Shows a fixed warning. The data is only logged.
        /// </summary>
        private void HandleSessionStorageFailedNotification(Dictionary<string, string> data)
        {
            Logging.Info("MainViewModel.HandleSessionStorageFailedNotification", "data: {0}", DictToString(data));

            TrayIcon.ShowNotification(
                Properties.Resources.SessionStorageFailedNotificationTitle,
                String.Format(Properties.Resources.SessionStorageFailedNotificationMessage, Properties.Resources.ProductName),
                NIIFFlags.NIIF_WARNING);
        }

        /// <summary>
        /// Starts from the unknown-error texts and overrides them for each known error code. Only
        /// SUCCESS uses the info icon.
        /// </summary>
        private void HandleShareLinkCompletedNotification(Dictionary<string, string> data)
        {
            Logging.Info("MainViewModel.HandleShareLinkCompletedNotification", "data: {0}", DictToString(data));

            string name = string.Empty;
            string errorCode = string.Empty;
            try
            {
                name = data["name"];
                errorCode = data["errorcode"];
            }
            catch (Exception ex)
            {
                Logging.LogException(Logging.LogLevel.Error, ex, "MainViewModel.HandleShareLinkCompletedNotification");
                return;
            }

            string title = Properties.Resources.ShareLinkCompletedUnknownErrorNotificationTitle;
            string message = String.Format(Properties.Resources.ShareLinkCompletedUnknownErrorNotificationMessage, name);

            switch (errorCode)
            {
                case "SUCCESS":
                    title = Properties.Resources.ShareLinkCompletedSuccessNotificationTitle;
                    message = String.Format(Properties.Resources.ShareLinkCompletedSuccessNotificationMessage, name);
                    break;
                case "INVALID_API_RESPONSE":
                    title = Properties.Resources.ShareLinkCompletedInvalidAPIResponseNotificationTitle;
                    message = String.Format(Properties.Resources.ShareLinkCompletedInvalidAPIResponseNotificationMessage, name);
                    break;
                case "NETWORK_COMMUNICATION_ERROR":
                    title = Properties.Resources.ShareLinkCompletedNetworkCommunicationErrorNotificationTitle;
                    message = String.Format(Properties.Resources.ShareLinkCompletedNetworkCommunicationErrorNotificationMessage, name);
                    break;
                case "APPARENTLY_NOT_YET_SYNCED":
                    title = Properties.Resources.ShareLinkCompletedApparentlyNotSyncedYetNotificationTitle;
                    message = String.Format(Properties.Resources.ShareLinkCompletedApparentlyNotSyncedYetNotificationMessage, name);
                    break;
                case "PROBLEM_OR_HIDDEN_ITEM":
                    title = Properties.Resources.ShareLinkCompletedProblemOrHiddenItemNotificationTitle;
                    message = String.Format(Properties.Resources.ShareLinkCompletedProblemOrHiddenItemNotificationMessage, name);
                    break;
            }

            NIIFFlags flags = errorCode == "SUCCESS" ? NIIFFlags.NIIF_INFO : NIIFFlags.NIIF_WARNING;

            TrayIcon.ShowNotification(
                title,
                message,
                flags);
        }

        /// <summary>
        /// Picks the text by failure type. An unmatched type leaves title and message empty, and
        /// the balloon is still shown with them.
        /// </summary>
        private void HandleReadonlyFailureNotification(Dictionary<string, string> data)
        {
            Logging.Info("MainViewModel.HandleReadonlyFailureNotification", "data: {0}", DictToString(data));

            string name = string.Empty;
            string failureType = string.Empty;

            try
            {
                name = data["name"];
                failureType = data["type"];
            }
            catch (Exception ex)
            {
                Logging.LogException(Logging.LogLevel.Error, ex, "MainViewModel.HandleReadonlyFailureNotification");
                return;
            }

            string title = string.Empty;
            string message = string.Empty;

            switch (failureType)
            {
                case "MOVE":
                    title = Properties.Resources.ReadonlyMoveNotificationTitle;
                    message = String.Format(Properties.Resources.ReadonlyMoveNotificationMessage, name);
                    break;
                case "RENAME":
                    title = Properties.Resources.ReadonlyRenameNotificationTitle;
                    message = String.Format(Properties.Resources.ReadonlyRenameNotificationMessage, name);
                    break;
                case "DELETE":
                    title = Properties.Resources.ReadonlyDeleteNotificationTitle;
                    message = String.Format(Properties.Resources.ReadonlyDeleteNotificationMessage, name);
                    break;
                case "CREATE":
                    title = Properties.Resources.ReadonlyCreateNotificationTitle;
                    message = String.Format(Properties.Resources.ReadonlyCreateNotificationMessage, name);
                    break;
            }

            TrayIcon.ShowNotification(
                title,
                message,
                NIIFFlags.NIIF_WARNING);
        }

        /// <summary>
        /// Shows a warning naming the folder. A missing "name" key drops the notification after
        /// logging.
        /// </summary>
        private void HandleFSOpenFolderFailedNotification(Dictionary<string, string> data)
        {
            Logging.Info("MainViewModel.HandleFSOpenFolderFailedNotification", "data: {0}", DictToString(data));

            string name = String.Empty;
            try
            {
                name = data["name"];
            }
            catch (Exception ex)
            {
                Logging.LogException(Logging.LogLevel.Error, ex, "MainViewModel.HandleFSOpenFolderFailedNotification");
                return;
            }

            string title = Properties.Resources.FSOpenFolderFailedNotificationTitle;
            string message = String.Format(Properties.Resources.FSOpenFolderFailedNotificationMessage, name);

            TrayIcon.ShowNotification(
            title,
            message,
            NIIFFlags.NIIF_WARNING);
        }

        /// <summary>
        /// The title is fixed, and the message resource is chosen by error code, falling back to
        /// the unknown-error text. The chosen resource is formatted with the item name only after
        /// the switch.
        /// </summary>
        private void HandleCreateBoxnoteFailedNotification(Dictionary<string, string> data)
        {
            Logging.Info("MainViewModel.HandleCreateBoxnoteFailedNotification", "data: {0}", DictToString(data));

            string name = String.Empty;
            string errorCode = String.Empty;
            try
            {
                name = data["name"];
                errorCode = data["errorcode"];
            }
            catch (Exception ex)
            {
                Logging.LogException(Logging.LogLevel.Error, ex, "MainViewModel.HandleCreateBoxnoteFailedNotification");
                return;
            }

            string title = Properties.Resources.CreateBoxnoteFailedNotificationTitle;
            string message = Properties.Resources.CreateBoxnoteFailedUnknownErrorMessage;
            switch (errorCode)
            {
                case "NETWORK_COMMUNICATION_ERROR":
                    message = Properties.Resources.CreateBoxnoteFailedNetworkErrorMessage;
                    break;
                case "APPARENTLY_NOT_YET_SYNCED":
                    message = Properties.Resources.CreateBoxnoteFailedApparentlyNotSyncedYetErrorMessage;
                    break;
                case "PROBLEM_OR_HIDDEN_ITEM":
                    message = Properties.Resources.CreateBoxnoteFailedProblemOrHiddenErrorMessage;
                    break;
            }

            message = String.Format(message, name);
            TrayIcon.ShowNotification(
            title,
            message,
            NIIFFlags.NIIF_WARNING);
        }

        /// <summary>
        /// Shows a warning naming the item that cannot be opened offline. A missing "name" key
        /// drops it after logging.
        /// </summary>
        private void HandleCannotOpenOfflineNotification(Dictionary<string, string> data)
        {
            Logging.Info("MainViewModel.HandleCannotOpenOfflineNotification", "data: {0}", DictToString(data));
            string name = string.Empty;
            try
            {
                name = data["name"];
            }
            catch (Exception ex)
            {
                Logging.LogException(Logging.LogLevel.Error, ex, "MainViewModel.HandleCannotOpenOfflineNotification");
                return;
            }

            Logging.Info("MainViewModel.HandleCannotOpenOfflineNotification", "Displaying notification");
            string title = Properties.Resources.CannotOpenOfflineNotificationTitle;
            string message = String.Format(Properties.Resources.CannotOpenOfflineNotificationMessage, name);
            TrayIcon.ShowNotification(
            title,
            message,
            NIIFFlags.NIIF_WARNING);
        }

        /// <summary>
        /// Folder variant of the offline warning, with the same required "name" key.
        /// </summary>
        private void HandleCannotOpenFolderOfflineNotification(Dictionary<string, string> data)
        {
            Logging.Info("MainViewModel.HandleCannotOpenFolderOfflineNotification", "data: {0}", DictToString(data));
            string name = string.Empty;
            try
            {
                name = data["name"];
            }
            catch (Exception ex)
            {
                Logging.LogException(Logging.LogLevel.Error, ex, "MainViewModel.HandleCannotOpenFolderOfflineNotification");
                return;
            }

            Logging.Info("MainViewModel.HandleCannotOpenFolderOfflineNotification", "Displaying notification");
            string title = Properties.Resources.CannotOpenFolderOfflineNotificationTitle;
            string message = String.Format(Properties.Resources.CannotOpenFolderOfflineNotificationMessage, name);
            TrayIcon.ShowNotification(
            title,
            message,
            NIIFFlags.NIIF_WARNING);
        }

        /// <summary>
        /// Fixed text; nothing is read from the data.
        /// </summary>
        private void HandleGenericDownloadFailedReachedHDCapNotification(Dictionary<string, string> data)
        {
            Logging.Info("MainViewModel.HandleGenericDownloadFailedReachedHDCapNotification", "data: {0}", DictToString(data));

            TrayIcon.ShowNotification(
                Properties.Resources.GenericDownloadFailedReachedHDCapNotificationTitle,
                Properties.Resources.GenericDownloadFailedReachedHDCapNotificationMessage,
                NIIFFlags.NIIF_WARNING);
        }

        /// <summary>
        /// Names the item whose download failed. A missing "name" key drops the notification after
        /// logging.
        /// </summary>
        private void HandleSpecificDownloadFailedReachedHDCapNotification(Dictionary<string, string> data)
        {
            Logging.Info("MainViewModel.HandleSpecificDownloadFailedReachedHDCapNotification", "data: {0}", DictToString(data));

            string name = String.Empty;
            try
            {
                name = data["name"];
            }
            catch (Exception ex)
            {
                Logging.LogException(Logging.LogLevel.Error, ex, "MainViewModel.HandleSpecificDownloadFailedReachedHDCapNotification");
                return;
            }

            Logging.Info("MainViewModel.HandleSpecificDownloadFailedReachedHDCapNotification", "Displaying notification");
            string title = Properties.Resources.SpecificDownloadFailedReachedHDCapNotificationTitle;
            string message = String.Format(Properties.Resources.SpecificDownloadFailedReachedHDCapNotificationMessage, name);

            TrayIcon.ShowNotification(
                title,
                message,
                NIIFFlags.NIIF_WARNING);
        }

        /// <summary>
        /// Handles engine prompts. Some answer the engine through ShowPromptResponse with the given
        /// request id, the login answer arriving later from the dialog's close, while others only
        /// show a dialog. Unknown types throw.
        /// </summary>
        private void ShowPromptCallback(PromptType promptType, Dictionary<string, string> data, int requestId)
        {
            Logging.Info("MainViewModel.ShowPromptCallback", "type: {0}, data: {1}, requestId: {2}", promptType, DictToString(data), requestId);

            switch (promptType)
            {
                case PromptType.Login:
                    HandleLogin(requestId, data);
                    break;
                case PromptType.ReadonlyEditRecovery:
                case PromptType.ReadonlyEditRecoveryFailureOpenFileHandle:
                case PromptType.ReadonlyMoveRecoveryFailureOpenFileHandle:
                case PromptType.ReadonlyRenameRecoveryFailureOpenFileHandle:
                case PromptType.ReadonlyMoveRecoveryFailureSourceParentDeleted:
                    HandleReadonlyPrompts(promptType, data);
                    break;
                case PromptType.LogoutTokenExpired:
                    // The OK answer is sent after Show returns.
                    PromptDlg.Show(
                        String.Format(Properties.Resources.LogoutTokenExpiredPromptMessage, Properties.Resources.ProductName),
                        Properties.Resources.LogoutTokenExpiredPromptTitle);
                    IPC.ShowPromptResponse(requestId, "OK");
                    break;
                case PromptType.RestartingUpdateFailed:
                    HandleUpdateFailed(
                        String.Format(Properties.Resources.UpdateFailedPromptMessage, Properties.Resources.ProductName, AvailableUpdateVersion()));
                    break;
                case PromptType.RestartingLogoutRebootRequired:
                    PromptDlg.Show(
                        String.Format(Properties.Resources.LogoutIncompleteMessage, Properties.Resources.ProductName),
                        String.Format(Properties.Resources.LogoutIncompleteTitle, Properties.Resources.ProductName));
                    break;
                // Unauthorized-device and device-limit prompts only inform the user, and no answer
                // is sent.
                case PromptType.UnauthorizedDevice:
                    PromptDlg.Show(
                        String.Format(Properties.Resources.UnauthorizedDevicePromptMessage, Properties.Resources.ServiceName),
                        Properties.Resources.UnauthorizedDevicePromptTitle);
                    break;
                case PromptType.ExceededDeviceLimit:
                    PromptDlg.Show(
                        String.Format(Properties.Resources.ExceededDeviceLimitPromptMessage, Properties.Resources.ServiceName, Properties.Resources.ProductName),
                        Properties.Resources.ExceededDeviceLimitPromptTitle);
                    break;
                case PromptType.RunawayProcessPrompt:
                    // When Show returns Button1, a metric tagged with the item name is sent and
                    // the engine is answered with that name. Any other result sends an untagged
                    // metric and an empty answer.
                    PromptDlg.PromptResult runawayResult = PromptDlg.Show(
                        String.Format(Properties.Resources.RunawayProcessPromptBody, data["name"]),
                        Properties.Resources.RunawayProcessPromptTitle,
                        null,
                        Properties.Resources.RunawayProcessBlock,
                        Properties.Resources.RunawayProcessIgnore);
                    Dictionary<string, string> metricsTags = new Dictionary<string, string>();
                    if (runawayResult == PromptDlg.PromptResult.Button1)
                    {
                        metricsTags.Add("item_name", data["name"]);
                        SendCountMetric("RUNAWWAY_PROCESS_PROMPT_BLOCK", 1, metricsTags);
                        IPC.ShowPromptResponse(requestId, data["name"]);
                    }
                    else
                    {
                        SendCountMetric("RUNAWAY_PROCESS_IGNORE_IGNORE", 1, metricsTags);
                        IPC.ShowPromptResponse(requestId, string.Empty);
                    }
                    break;
                // The debug prompt's name selects the action. FTUX resets the flags from welcome
                // and mfo, where "1" means show. PLAYGROUND shows a sample formatted prompt.
                // SYNCCLEANUP opens the LandeLin dialog with progress 57 of 100, a state from
                // "mode" and a random number below 2,000,000,000. Other names do nothing.
                case PromptType.DebugPrompt:
                    string problem = data["name"];
                    if (problem == "FTUX")
                    {
                        ShowFTUX(data["welcome"] == "1", data["mfo"] == "1");
                    }
                    else if (problem == "PLAYGROUND")
                    {
                        PromptDlg.Show("<body text-align=\"center\">This is a <a href=\"https://www.google.com\">link</a>! Neat!<b><br/>Here's<br/>some<br/>bold!<br/></b> Lorem ipsum dolor sit amet, consectetur adipiscing elit. Praesent ut risus ut elit dapibus consequat. Sed eu diam sit amet lectus efficitur aliquet et at tortor. Suspendisse potenti. Aliquam velit nisi, malesuada eu fermentum ut, pulvinar in lorem. Vivamus scelerisque neque sed leo tincidunt tristique et ac est. Nullam vehicula tortor eu diam feugiat, aliquam imperdiet neque ullamcorper. Cras imperdiet vel tortor sed efficitur. Ut pretium nisi id tincidunt mattis. Integer non sapien ac mi aliquam finibus ullamcorper non enim. Aenean sodales faucibus fringilla. Vivamus tempus mollis placerat. Integer id mi pretium, venenatis nisl in, tincidunt augue. Integer bibendum mauris dui, quis vulputate turpis iaculis non. Proin et arcu ac nisi interdum interdum vitae vel odio. Vestibulum posuere varius tellus. Pellentesque tincidunt, risus vel vehicula mollis, ante erat condimentum nisl, ut placerat ex sapien quis ante.</body>");
                    }
                    else if (problem == "SYNCCLEANUP")
                    {
                        // Progress is set on the dialog before Show, and the state is set on the
                        // dialog that Show returns.
                        SingletonDialog<LandeLinDlg>.Dialog().SetProgress(new SyncCleanupProgress(SyncCleanupProgress.CleanupState.Cleaning, 57, 100));
                        SingletonDialog<LandeLinDlg>.Show().SetState((LandeLinDlg.State)Convert.ToInt32(data["mode"]), new Random().Next(2000000000));
                    }

                    break;
                // Accepted and ignored.
                case PromptType.SyncCleanupFolderRenameFailed:
                    break;
                // Unrecognized values. PromptType is sent over a network, so need to protect against bad values.
                default:
                    throw new InvalidEnumArgumentException();
            }
        }

        /// <summary>
        /// Answers the engine's status query with the current update status and the downloaded
        /// version from the registry, which is null if absent.
        /// </summary>
        private UIStatus GetUIStatusCallback()
        {
            Logging.Info("MainViewModel.GetUIStatusCallback");
            return new UIStatus(UpdateStatus, AvailableUpdateVersion());
        }

        /// <summary>
        /// Stores the login parameters on LoginDlg and remembers the request id for
        /// HandleLoginClose. A missing key leaves its value null, because TryGetValue sets the out
        /// value to its default when the key is absent.
        /// </summary>
        private void HandleLogin(int requestId, Dictionary<string, string> data)
        {
            Logging.Info("MainViewModel.HandleLogin", "request id: {0}, data: {1}", requestId, DictToString(data));

            string url = string.Empty;
            data.TryGetValue("url", out url);

            string username = string.Empty;
            data.TryGetValue("username", out username);

            string password = string.Empty;
            data.TryGetValue("password", out password);

            string useragent = string.Empty;
            data.TryGetValue("useragent", out useragent);

            // Overwritten by each login prompt, so only the latest request id is answered.
            currentLoginRequestId = requestId;

            LoginDlg.Url = url;
            LoginDlg.Username = username;
            LoginDlg.Password = password;
            LoginDlg.UserAgent = useragent;

            LoginDlg loginDlg = SingletonDialog<LoginDlg>.Dialog();
            // Removing before adding keeps a single subscription when the same singleton dialog is
            // reused for a later login prompt.
            loginDlg.Closed -= HandleLoginClose;
            loginDlg.Closed += HandleLoginClose;
            SingletonDialog<LoginDlg>.Show();
        }

        /// <summary>
        /// Without a code, closing the dialog quits the app. With one, the request id is cleared
        /// and the code is sent as the answer.
        /// </summary>
        private void HandleLoginClose(object sender, EventArgs e)
        {
            Logging.Info("MainViewModel.HandleLoginClose");
            LoginDlg loginDlg = sender as LoginDlg;
            if (String.IsNullOrEmpty(loginDlg.Code))
            {
                Logging.Info("MainViewModel.HandleLoginClose", "Login dialog was closed before signing in");
                QuitDrive(QuitReason.Quit);
                return;
            }

            string code = loginDlg.Code;
            int protectedRequestId = currentLoginRequestId;

            // Cleared before answering, so a later close cannot reuse the id.
            currentLoginRequestId = InvalidRequestId;

            // Only the last four characters are logged, and Math.Max keeps the start at zero for
            // shorter codes. Example: abcdef12 logs ****ef12, and abc logs ****abc.
            Logging.Info("MainViewModel.HandleLoginClose", "Login dialog completed - request id: {0}, code: ****{1}", protectedRequestId, code.Substring(Math.Max(0, code.Length - 4)));
            IPC.ShowPromptResponse(protectedRequestId, code);
        }

        /// <summary>
        /// Builds a read-only recovery prompt and hands it to the queue under
        /// "type:unique_item_id". Missing keys drop the prompt after logging, and unknown types
        /// throw.
        /// </summary>
        private void HandleReadonlyPrompts(PromptType promptType, Dictionary<string, string> data)
        {
            Logging.Info("MainViewModel.HandleReadonlyPrompts", "type: {0}, data: {1}", promptType, DictToString(data));

            string uniqueItemId = string.Empty;
            string name = string.Empty;
            try
            {
                uniqueItemId = data["unique_item_id"];
                name = data["name"];
            }
            catch (Exception ex)
            {
                Logging.LogException(Logging.LogLevel.Error, ex, "MainViewModel.HandleReadonlyPrompts");
                return;
            }

            string title = string.Empty;
            string message = string.Empty;
            switch (promptType)
            {
                case PromptType.ReadonlyEditRecovery:
                    title = Properties.Resources.ReadonlyEditRecoveryPromptTitle;
                    message = String.Format(Properties.Resources.ReadonlyEditRecoveryPromptMessage, name, Properties.Resources.ServiceName);
                    break;
                case PromptType.ReadonlyEditRecoveryFailureOpenFileHandle:
                    title = Properties.Resources.ReadonlyEditRecoveryFailureOpenFileHandlePromptTitle;
                    message = String.Format(Properties.Resources.ReadonlyEditRecoveryFailureOpenFileHandlePromptMessage, name, Properties.Resources.ServiceName);
                    break;
                case PromptType.ReadonlyMoveRecoveryFailureOpenFileHandle:
                    title = Properties.Resources.ReadonlyMoveRecoveryFailureOpenFileHandlePromptTitle;
                    message = String.Format(Properties.Resources.ReadonlyMoveRecoveryFailureOpenFileHandlePromptMessage, name);
                    break;
                case PromptType.ReadonlyRenameRecoveryFailureOpenFileHandle:
                    title = Properties.Resources.ReadonlyRenameRecoveryFailureOpenFileHandlePromptTitle;
                    message = String.Format(Properties.Resources.ReadonlyRenameRecoveryFailureOpenFileHandlePromptMessage, name);
                    break;
                case PromptType.ReadonlyMoveRecoveryFailureSourceParentDeleted:
                    title = Properties.Resources.ReadonlyMoveRecoveryFailureSourceParentDeletedPromptTitle;
                    message = String.Format(Properties.Resources.ReadonlyMoveRecoveryFailureSourceParentDeletedPromptMessage, name, Properties.Resources.ServiceName);
                    break;
                // Unrecognized values. PromptType is sent over a network, so need to protect against bad values.
                default:
                    throw new InvalidEnumArgumentException();
            }

            PromptDlg.PromptInfo promptInfo = new PromptDlg.PromptInfo
            {
                Title = title,
                Message = message,
            };

            // When the queue accepts the prompt, a metric records the backlog as Count - 1.
            // Example: Count 3 reports READONLY_MODAL_QUEUE_COUNT_2, Count 11 reports _10, Count
            // 12 or more reports OVER_10, and Count 1 reports nothing.
            if (readonlyPromptQueue.Show(promptInfo, $"{promptType}:{uniqueItemId}"))
            {
                if (readonlyPromptQueue.Count > 11)
                {
                    SendCountMetric("READONLY_MODAL_QUEUE_COUNT_OVER_10", 1);
                }
                else if (readonlyPromptQueue.Count > 1)
                {
                    SendCountMetric($"READONLY_MODAL_QUEUE_COUNT_{readonlyPromptQueue.Count - 1}", 1);
                }
            }
        }

        /// <summary>
        /// Silent mode suppresses the prompt. Otherwise the prompt is posted to the UI thread, and
        /// when it returns Button2, an AutoupdateFailure feedback request is built and sent if
        /// non-null.
        /// </summary>
        private void HandleUpdateFailed(string message)
        {
            Logging.Info("MainViewModel.HandleUpdateFailed", "message: {0}", message);

            if (AutoUpdateSilent())
            {
                Logging.Info("MainViewModel.HandleUpdateFailed", "AU silent mode so skipping displaying prompt");
                return;
            }

            SafeUIDispatcher.BeginInvoke(() =>
            {
                Logging.Info("MainViewModel.HandleUpdateFailed dispatch", "Prompting user that AU failed");
                if (PromptDlg.Show(
                    message,
                    null,
                    null,
                    null,
                    Properties.Resources.UpdateFailedSendLogsButtonText,
                    Properties.Resources.UpdateFailedDismissButtonText) == PromptDlg.PromptResult.Button2)
                {
                    Logging.Info("MainViewModel.HandleUpdateFailed dispatch", "Requesting feedback from user");
                    Feedback feedback = GetFeedback(Feedback.Reason.AutoupdateFailure);
                    if (feedback != null)
                    {
                        Logging.Info("MainViewModel.HandleUpdateFailed dispatch", "Sending feedback from user");
                        IPC.SendFeedback(feedback);
                    }
                }
            });
        }

        /// <summary>
        /// Zero clears the menu text, one uses the singular resource, and more formats the count
        /// into the plural one. Example: 5 fills MenuProblemItemsFormat_N with 5.
        /// </summary>
        private void UpdateProblemItemStatusText(int count)
        {
            Logging.Info("MainViewModel.UpdateProblemItemStatusText", "count: {0}", count);

            // Display the problem item count, as appropriate.
            if (count == 0)
            {
                ProblemItemMenuText = string.Empty;
            }
            else if (count == 1)
            {
                ProblemItemMenuText = Properties.Resources.MenuProblemItemsFormat_1;
            }
            else
            {
                ProblemItemMenuText = String.Format(Properties.Resources.MenuProblemItemsFormat_N, count);
            }
        }

        /// <summary>
        /// Carries out a quit that is confirmed, silent or forced, after closing every window but
        /// the main one. Logout asks the engine to log out, then on the UI thread disables the UI,
        /// hides the tray icon and shows the logout busy dialog. Update quits only if the updater
        /// answered its event; otherwise a failure prompt appears and UpdateStatus drops to None.
        /// Quit, Install and Uninstall ask the engine to quit.
        /// </summary>
        private void QuitDrive(QuitReason reason)
        {
            Logging.Info("MainViewModel.QuitDrive", "reason: {0}", reason);

            CloseAllWindows(includeMainWindow: false);
            switch (reason)
            {
                case QuitReason.Logout:
                    IPC.Logout();

                    SafeUIDispatcher.BeginInvoke(() =>
                    {
                        Logging.Info("MainViewModel.QuitDrive dispatch", "Disabling UI");
                        UIEnabled = false;

                        Logging.Info("MainViewModel.QuitDrive dispatch", "Hiding tray icon");
                        TrayIcon.Visible = false;

                        Logging.Info("MainViewModel.QuitDrive dispatch", "Displaying logout busy dialog");
                        LogoutBusyDlg busyDlg = new LogoutBusyDlg();
                        busyDlg.ShowDialog();
                    });
                    break;
                default:
                    // The updater is signalled first, and the engine is told to quit only when the
                    // updater was listening.
                    if (reason == QuitReason.Update && !NotifyAutoUpdaterUpdateSylaRio())
                    {
                        HandleUpdateFailed(
                            String.Format(Properties.Resources.AutoupdateNotRespondingMessage, Properties.Resources.ProductName, AvailableUpdateVersion()));
                        // Reset so the tray icon and update UI stop showing the update.
                        UpdateStatus = UIStatus.UpdateStatus.None;
                    }
                    else
                    {
                        // Reached for Quit, Install, Uninstall, and an Update that the updater
                        // answered.
                        IPC.Quit();
                    }

                    break;
            }
        }

        /// <summary>
        /// Shows the LandeLin dialog and passes the engine's cleanup progress to it.
        /// </summary>
        private void SendSyncCleanupProgressCallback(SyncCleanupProgress progress)
        {
            Logging.Info("MainViewModel.SendSyncCleanupProgressCallback", "state: {0}, count: {1}, total: {2}", progress.State, progress.Count, progress.Total);
            SingletonDialog<LandeLinDlg>.Show().SetProgress(progress);
        }

        private void OnHideCommand()
        {
            Logging.Info("MainViewModel.OnHideCommand");

            MainWindow?.HideUI();
        }

        /// <summary>
        /// Forces a search of the box's current text, even when it equals the last term, then
        /// returns focus to the box.
        /// </summary>
        private void OnSearchButtonCommand()
        {
            Logging.Info("MainViewModel.OnSearchButtonCommand");

            if (MainWindow != null)
            {
                string searchText = MainWindow.searchTextBox.Text;
                Search(searchText, force: true);
                MainWindow.searchTextBox.Focus();
            }
        }

        /// <summary>
        /// Handles Enter in the search box. Empty text clears the results. A term with no results,
        /// or one different from the last search, searches again. Otherwise the selected result, if
        /// any, is opened.
        /// </summary>
        private void OnSearchFieldEnterCommand()
        {
            Logging.Info("MainViewModel.OnSearchFieldEnterCommand");

            string searchText = MainWindow?.searchTextBox.Text;

            if (string.IsNullOrEmpty(searchText))
            {
                // Clear all search results.
                ClearSearchResults();
            }
            else if (SearchResultList.Count == 0 || searchText != lastSearchTerm)
            {
                // This is to handle the following scenario: 
                // 1. User enters search term. 2. Search returns results. 3. User hits enter, we show results. 
                // 4. Search has timed out search result, SearchResultList becomes empty. 5. User hits enter again which triggers a new search instead of opening files. 
                Search(searchText, force: true);
            }
            else if (SelectedSearchResultItem != null)
            {
                // Opens only when there is a selection; Enter with none does nothing.
                IPC.OpenItem(SelectedSearchResultItem);
            }
        }

        /// <summary>
        /// A current-user registry flag selects the native dialog. Otherwise the engine is asked to
        /// show the problem items.
        /// </summary>
        private void OnProblemItemsCommand()
        {
            Logging.Info("MainViewModel.OnProblemItemsCommand");

            if (RegistryUtils.GetCurrentUserBool("NativeProblemItems", false))
            {
                SingletonDialog<ProblemItemsDlg>.Show();
            }
            else
            {
                IPC.ShowProblemItems();
            }
        }

        /// <summary>
        /// Opens the root path the engine reported. An empty path or a failed open shows a warning
        /// balloon.
        /// </summary>
        private void OnOpenRootFolderCommand()
        {
            Logging.Info("MainViewModel.OnOpenRootFolderCommand");

            bool opened = false;
            string path = EngineFeatures.Features.MilarenRootPath;
            if (!string.IsNullOrWhiteSpace(path))
            {
                Logging.Info("MainViewModel.OnOpenRootFolderCommand", "opening - path: {0}", path);
                opened = PathUtils.OpenPath(path, path);
            }

            if (!opened)
            {
                Logging.Warning("MainViewModel.OnOpenRootFolderCommand", "failed to open root - path: {0}, code: {1}", path);
                TrayIcon.ShowNotification(
                    Properties.Resources.OpenRootFolderErrorNotificationTitle,
                    String.Format(Properties.Resources.OpenRootFolderErrorNotificationMessage, Properties.Resources.ProductName),
                    NIIFFlags.NIIF_WARNING);
            }
        }

        private void OnOpenWebPageCommand()
        {
            Logging.Info("MainViewModel.OnOpenWebPageCommand");

            IPC.OpenWebApp();
        }

        /// <summary>
        /// Opens the help page through the shell. Failures are only logged.
        /// </summary>
        private void OnHelpCenterCommand()
        {
            Logging.Info("MainViewModel.OnHelpCenterCommand");
            try
            {
                Process.Start("https://help.example/desktop-apps");
            }
            catch (Exception ex)
            {
                Logging.LogException(Logging.LogLevel.Info, ex, "MainViewModel.HelpCenter", "Failed to open help page - url: {0}", "https://help.example/desktop-apps");
            }
        }

        /// <summary>
        /// While an upload dialog is open, it is brought forward instead of starting another
        /// request. Otherwise the user is asked, and the feedback is sent if one is returned.
        /// </summary>
        private void OnSendFeedbackCommand()
        {
            Logging.Info("MainViewModel.OnSendFeedbackCommand");

            if (SingletonDialog<FeedbackProgressDlg>.Active)
            {
                SingletonDialog<FeedbackProgressDlg>.Show();
                return;
            }

            Feedback feedback = GetFeedback(Feedback.Reason.UserFeedback);
            if (feedback != null)
            {
                IPC.SendFeedback(feedback);
            }
        }

        private void OnAboutCommand()
        {
            Logging.Info("MainViewModel.OnAboutCommand");
            SingletonDialog<AboutDlg>.Show();
        }

        private void OnQuitCommand()
        {
            Logging.Info("MainViewModel.OnQuitCommand");
            DisplayQuitDialog(QuitReason.Quit);
        }

        private void OnUpdateCommand()
        {
            Logging.Info("MainViewModel.OnUpdateCommand");
            DisplayQuitDialog(QuitReason.Update);
        }

        private void OnLogoutCommand()
        {
            Logging.Info("MainViewModel.OnLogoutCommand");
            DisplayQuitDialog(QuitReason.Logout);
        }

        /// <summary>
        /// In silent mode the quit proceeds at once. Otherwise the open files are fetched
        /// asynchronously, and the quit dialog is built in the callback.
        /// </summary>
        private void DisplayQuitDialog(QuitReason reason)
        {
            Logging.Info("MainViewModel.DisplayQuitDialog", "reason: {0}", reason);

            if (AutoUpdateSilent())
            {
                Logging.Info("MainViewModel.DisplayQuitDialog", "Silent mode enabled");
                QuitDrive(reason);
                return;
            }

            // No matter the case, we'll have to query the open files control.
            IPC.OpenFiles((int requestId, IEnumerable<OpenFile> openFiles) =>
            {
                Logging.Info("MainViewModel.DisplayQuitDialog OpenFiles callback", "Request id: {0}", requestId);

                // The IPC times out if the engine does not respond to quickly (presumably because it is busy), so openFiles is null
                if (openFiles == null)
                {
                    Logging.Warning("MainViewModel.DisplayQuitDialog OpenFiles callback", "Request for open files timed out");
                    // A timeout is shown as no open files rather than holding up the quit.
                    openFiles = new List<OpenFile>();
                }

                QuitDlgViewModel.QuitActionType uiAction = ConvertQuitReasonToQuitDlgAction(reason);

                // If there is no update available, but we are trying to update, restart instead.
                if (uiAction == QuitDlgViewModel.QuitActionType.Update && UpdateStatus == UIStatus.UpdateStatus.None)
                {
                    Logging.Warning("MainViewModel.DisplayQuitDialog OpenFiles callback", "Quit action type downgraded to quit");
                    uiAction = QuitDlgViewModel.QuitActionType.Quit;
                }

                // Any existing quit dialog is closed so a fresh one carries this action and file
                // list.
                SingletonDialog<QuitDlg>.Close();

                QuitDlg quitDlg = SingletonDialog<QuitDlg>.Dialog();

                QuitDlgViewModel vm = quitDlg.ViewModel;
                vm.QuitAction = uiAction;
                // The enumerable is materialized once into a list for the dialog.
                vm.OpenFiles = openFiles.ToList();

                // Disabled while the dialog is up. The Closed handler's UIEnabled = true undoes
                // this one step, after any QuitDrive call.
                UIEnabled = false;

                quitDlg.Closed += (s, e) =>
                {
                    // Only Install and Uninstall notify the installer on cancel; a cancelled Quit,
                    // Update or Logout does nothing more.
                    if (vm.Accepted)
                    {
                        Logging.Info("MainViewModel.DisplayQuitDialog quit dialog closed event handler", "User elected to quit");
                        QuitDrive(reason);
                    }
                    else
                    {
                        Logging.Info("MainViewModel.DisplayQuitDialog quit dialog closed event handler", "User canceled the quit dialog - reason: {0}", reason);
                        switch (reason)
                        {
                            case QuitReason.Install:
                            case QuitReason.Uninstall:
                                // Notify the Installer that our quit was canceled
                                NotifyInstallerQuitCanceled();
                                break;
                        }
                    }

                    UIEnabled = true;
                };

                SingletonDialog<QuitDlg>.Show();
            });
        }

        /// <summary>
        /// Passes the current selection, which may be null, to the engine.
        /// </summary>
        private void OnOpenItem()
        {
            Logging.Info("MainViewModel.OnOpenItem");

            IPC.OpenItem(SelectedSearchResultItem);
        }

        /// <summary>
        /// Asks the engine to show the current selection, which may be null.
        /// </summary>
        private void OnShowItem()
        {
            Logging.Info("MainViewModel.OnShowItem");

            IPC.ShowItem(SelectedSearchResultItem);
        }

        /// <summary>
        /// Runs a search for the trimmed term. Empty text clears the results, and a non-forced
        /// repeat of the last term is skipped. Otherwise the results are cleared, the term is
        /// recorded, and the returned request id becomes current, while callbacks for other ids are
        /// ignored.
        /// </summary>
        private void Search(string term, bool force)
        {
            Logging.Info("MainViewModel.Search", "search term: \"{0}\", force: {1}", term, force);
            // Remove leading and trailing whitespace.
            term = term.Trim();

            if (string.IsNullOrEmpty(term))
            {
                // Clear all search results.
                ClearSearchResults();
                return;
            }

            // Stays false for the life of the view model, so the welcome text never returns after
            // the first real search.
            displayWelcome = false;

            if (!force && term == lastSearchTerm)
            {
                return;
            }

            ClearSearchResults();
            lastSearchTerm = term;
            CurrentSearchRequestId = IPC.Search(term, MaxSearchResults, (requestId, code, results) =>
            {
                Logging.Info("MainViewModel.Search callback", "request id: {0}, current search request id: {1}, code: {2}", requestId, CurrentSearchRequestId, code);

                // Stale callbacks are dropped, including those that arrive after
                // ClearSearchResults reset the id to InvalidRequestId.
                if (requestId != CurrentSearchRequestId)
                {
                    return;
                }

                bool newSearchResults = false;
                switch (code)
                {
                    case MilarenItemRequestReturnCode.NoResult:
                        // ClearSearchResults blanks the empty state because displayWelcome is
                        // false by now. Each outcome therefore sets EmptyStateText after clearing,
                        // not before.
                        ClearSearchResults();
                        EmptyStateText = Properties.Resources.SearchEmptyStateNoResults;
                        break;
                    case MilarenItemRequestReturnCode.Done:
                    // Partial and Done both append, so a search delivered in several batches
                    // accumulates.
                    case MilarenItemRequestReturnCode.Partial:
                        newSearchResults = AddSearchResults(results);
                        break;
                    case MilarenItemRequestReturnCode.ErrTimeout:
                        ClearSearchResults();
                        // Timeout, offline and other errors each set an error text and show a
                        // balloon naming the term.
                        EmptyStateText = Properties.Resources.SearchEmptyStateError;
                        TrayIcon.ShowNotification(
                            Properties.Resources.SearchTimeoutNotificationTitle,
                            String.Format(Properties.Resources.SearchTimeoutNotificationMessage, Properties.Resources.ServiceName, term),
                            NIIFFlags.NIIF_WARNING);
                        break;
                    case MilarenItemRequestReturnCode.ErrOffline:
                        ClearSearchResults();
                        EmptyStateText = Properties.Resources.SearchEmptyStateOffline;
                        TrayIcon.ShowNotification(
                            Properties.Resources.SearchOfflineNotificationTitle,
                            String.Format(Properties.Resources.SearchOfflineNotificationMessage, Properties.Resources.ServiceName, term),
                            NIIFFlags.NIIF_WARNING);
                        break;
                    case MilarenItemRequestReturnCode.ErrOther:
                        ClearSearchResults();
                        EmptyStateText = Properties.Resources.SearchEmptyStateError;
                        TrayIcon.ShowNotification(
                            Properties.Resources.SearchErrorNotificationTitle,
                            String.Format(Properties.Resources.SearchErrorNotificationMessage, Properties.Resources.ServiceName, term),
                            NIIFFlags.NIIF_WARNING);
                        break;

                    // Unrecognized values. MilarenItemRequestReturnCode is sent over a network, so need to protect against bad values.
                    default:
                        throw new InvalidEnumArgumentException();
                }

                // Results are listed in the debug log only when this batch grew the list.
                if (newSearchResults)
                {
                    int resultCount = 0;
                    foreach (var result in results)
                    {
                        Logging.Debug("MainViewModel.Search", "Search result - id: {0}, name: {1}, parent: {2}, group: {3}", result.ID, result.Name, result.ParentName, result.GroupName);
                        resultCount++;
                    }

                    Logging.Debug("MainViewModel.Search", "Search result - count: {0}", resultCount);
                }
            });
        }

        // Returns true if the results changed, false otherwise.
        private bool AddSearchResults(IEnumerable<SearchResultItem> results)
        {
            Logging.Info("MainViewModel.AddSearchResults");
            // Copies the current list and appends to it, so SearchResultList receives a new
            // reference and raises its change. An empty batch returns false. Example: 5 existing
            // results plus 3 new give 8 and true.
            List<SearchResultItem> newResults = SearchResultList.ToList();

            int oldCount = newResults.Count;
            newResults.AddRange(results);
            int newCount = newResults.Count;

            // The empty state is refreshed after the list changes.
            SearchResultList = newResults;

            UpdateWelcomeEmptyState();

            return oldCount != newCount;
        }

        /// <summary>
        /// Resets the list, request id and last term together. A later search of the same term is
        /// then not skipped, and callbacks from the old request are ignored.
        /// </summary>
        private void ClearSearchResults()
        {
            Logging.Info("MainViewModel.ClearSearchResults");
            SearchResultList = new List<SearchResultItem>();
            CurrentSearchRequestId = InvalidRequestId;
            lastSearchTerm = string.Empty;

            UpdateWelcomeEmptyState();
        }

        /// <summary>
        /// The welcome text shows only before the first search and while the list is empty, in an
        /// online or offline variant. In every other case the header and body are blanked.
        /// </summary>
        private void UpdateWelcomeEmptyState()
        {
            Logging.Info("MainViewModel.UpdateWelcomeEmptyState", "display: {0}, result count: {1}, online: {2}", displayWelcome, SearchResultList.Count, onlineStatus);

            if (displayWelcome && SearchResultList.Count == 0)
            {
                if (onlineStatus == OnlineStatus.Online)
                {
                    EmptyStateHeaderText = Properties.Resources.WelcomeTitleOnline;
                    EmptyStateText = String.Format(Properties.Resources.WelcomeMessageOnline, Properties.Resources.ProductName);
                }
                else
                {
                    EmptyStateHeaderText = Properties.Resources.WelcomeTitleOffline;
                    EmptyStateText = Properties.Resources.WelcomeMessageOffline;
                }
            }
            else
            {
                EmptyStateHeaderText = string.Empty;
                EmptyStateText = string.Empty;
            }
        }

        /// <summary>
        /// Picks the icon and tooltip by precedence: logged out, offline, engine not ready,
        /// critical update, update available, problem items, busy, and otherwise the online
        /// default. Example: logged in, online and ready, with an update Available and 3 problem
        /// items, shows the update icon.
        /// </summary>
        private void UpdateTrayIcon()
        {
            Logging.Info("MainViewModel.UpdateTrayIcon", "engine features: {0}, login status: {1}, online status: {2}, application status: {3}, update available: {4}, problem item count: {5}", EngineFeatures.Features, LoginStatus, OnlineStatus, ApplicationStatus, UpdateStatus, ProblemItemCount);
            System.Drawing.Icon icon = Properties.Resources.onlineicon;
            string tooltip = Properties.Resources.ProductName;

            if (LoginStatus != LoginStatus.LoggedIn)
            {
                icon = Properties.Resources.offlineicon;
                tooltip = String.Format(Properties.Resources.ToolTipLoggedOutFormat, Properties.Resources.ProductName);
            }
            else if (onlineStatus != OnlineStatus.Online)
            {
                icon = Properties.Resources.offlineicon;
                tooltip = String.Format(Properties.Resources.ToolTipOfflineFormat, Properties.Resources.ProductName);
            }
            else if (EngineFeatures.Features == null)
            {
                icon = Properties.Resources.offlineicon;
                tooltip = String.Format(Properties.Resources.ToolTipNotReadyFormat, Properties.Resources.ServiceName);
            }
            else if (UpdateStatus == UIStatus.UpdateStatus.Critical)
            {
                icon = Properties.Resources.criticalicon;
                tooltip = String.Format(Properties.Resources.ToolTipCriticalUpdateAvailableFormat, Properties.Resources.ProductName);
            }
            else if (UpdateStatus == UIStatus.UpdateStatus.Available)
            {
                icon = Properties.Resources.updateicon;
                tooltip = String.Format(Properties.Resources.ToolTipUpdateAvailableFormat, Properties.Resources.ProductName);
            }
            else if (ProblemItemCount > 0)
            {
                // Problem items keep the default icon and tooltip, but they stop the busy check
                // below.
                icon = Properties.Resources.onlineicon;
                tooltip = Properties.Resources.ProductName;
            }
            else if (ApplicationStatus == ApplicationStatus.Busy)
            {
                icon = Properties.Resources.syncingicon;
                tooltip = String.Format(Properties.Resources.ToolTipSyncingFormat, Properties.Resources.ProductName);
            }

            TrayIcon.Icon = icon;
            // If the tooltip setter rejects the formatted text with ArgumentOutOfRangeException,
            // the bare product name is used instead.
            try
            {
                TrayIcon.Tooltip = tooltip;
            }
            catch (System.ArgumentOutOfRangeException)
            {
                TrayIcon.Tooltip = Properties.Resources.ProductName;
            }
        }

        /// <summary>
        /// Handles the process of getting a reason to the user and wrapping up the flow with the
        /// appropriate response. This method handles all cases and can be called anywhere a Feedback
        /// object is requested for wrapping up local layers.
        /// </summary>
        /// <param name="reason"> The reason for feedback given by the engine. </param>
        /// <returns>Returns the resulting feedback object (non-null) or a feedback object with sendFeedback = false.</returns>
        private Feedback GetFeedback(Feedback.Reason reason)
        {
            Logging.Info("MainViewModel.GetFeedback", "reason: {0}", reason);

            // The feedback menu item and the UI stay disabled while the feedback dialog is shown.
            // A result of Button2 sets sendFeedback to true.
            TrayIcon.DisableMenuItem("SettingsSendFeedback", true);
            UIEnabled = false;
            Feedback result = new Feedback(FeedbackDlg.Show(reason) == PromptDlg.PromptResult.Button2);
            TrayIcon.EnableMenuItem("SettingsSendFeedback", true);
            // Setting true undoes the disable above. For reasons after which the app quits, false
            // disables once more, so the counter goes 0, 1, 2 and the UI stays disabled.
            UIEnabled = !Feedback.Enums.WillQuitAfter(reason);

            return result;
        }

        /// <summary>
        /// With tryUninstall, an installed LandeLin that wants uninstalling is offered for
        /// uninstall through the updater, silently or by prompt, and nothing else runs; a stopped
        /// updater aborts this with a metric. Otherwise, when cleanup is wanted, the current user
        /// is cleaned up and the engine's sync cleanup is started.
        /// </summary>
        private void StartLandeLin(bool tryUninstall)
        {
            Logging.Info("MainViewModel.StartLandeLin", $"try uninstall: {tryUninstall}");

            // The flags are read once up front, so the log shows the state used for every decision
            // below.
            bool installed = LandeLin.Installed;
            bool uninstall = LandeLin.Uninstall;
            bool doCleanup = LandeLin.Cleanup;
            Logging.Info("MainViewModel.StartLandeLin", $"installed: {installed}, uninstall: {uninstall}, cleanup: {doCleanup}");

            // This message requires RalleLin auto-uninstall support.
            if (tryUninstall && installed && uninstall)
            {
                // The AU service must be running before attempting to uninstall RalleLin.
                if (!AutoUpdaterRunning())
                {
                    Logging.Warning("MainViewModel.StartLandeLin", "Autoupdater is not running");
                    SendCountMetric("LANDELIN_FAILED_AUTOUPDATER_NOT_RUNNING");
                    return;
                }

                // The status tag records Silent, Accept or Reject in a single prompt metric.
                Dictionary<string, string> metricsTags = new Dictionary<string, string>() { { "status", "None" } };

                bool silent = LandeLin.Silent;
                Logging.Info("MainViewModel.StartLandeLin", $"Uninstalling - silent: {silent}");
                // Silent mode skips the question. Otherwise DefaultButton counts as acceptance.
                if (silent)
                {
                    Logging.Info("MainViewModel.StartLandeLin", "Silently uninstalling RalleLin");
                    NotifyAutoUpdaterUninstallRalleLin();
                    metricsTags["status"] = "Silent";
                }
                else if (PromptDlg.Show("Do you want to uninstall RalleLin?") == PromptDlg.PromptResult.DefaultButton)
                {
                    Logging.Info("MainViewModel.StartLandeLin", "User elected to uninstall RalleLin");
                    NotifyAutoUpdaterUninstallRalleLin();
                    metricsTags["status"] = "Accept";
                }
                else
                {
                    Logging.Info("MainViewModel.StartLandeLin", "User elected not to uninstall RalleLin");
                    metricsTags["status"] = "Reject";
                }

                SendCountMetric("LANDELIN_UNINSTALL_PROMPT", 1, metricsTags);
                return;
            }

            // Cleanup runs only when no uninstall was attempted in this call.
            if (doCleanup)
            {
                // Cleanup the current user (if needed).
                LandeLin.CleanupCurrentUser();

                // Local user cleanup finishes before the engine is asked to start its cleanup.
                IPC.StartSyncCleanup();
            }
        }

        /// <summary>
        /// Signals the updater to update. It returns false, after a warning and a metric, when
        /// GlobalEvent.Set reports true, which this code treats as nobody listening.
        /// </summary>
        private bool NotifyAutoUpdaterUpdateSylaRio()
        {
            string eventName = $"SylaRioQuitUpdateEvent";
            Logging.Info("MainViewModel.NotifyAutoUpdaterUpdateSylaRio", $"event: {eventName}");
            if (GlobalEvent.Set(eventName))
            {
                Logging.Warning("MainViewModel.NotifyAutoUpdaterUpdateSylaRio", $"Autoupdater was not listening - event: {eventName}");
                SendCountMetric("AUTOUPDATER_NOT_LISTENING");

                return false;
            }

            return true;
        }

        /// <summary>
        /// Signals the updater to uninstall RalleLin. When nobody is listening, it reports a metric
        /// and tells the user to reboot and try again. The outcome comes back through the listeners
        /// registered in ListenForRalleLinUninstallComplete.
        /// </summary>
        private void NotifyAutoUpdaterUninstallRalleLin()
        {
            Logging.Info("MainViewModel.NotifyAutoUpdaterUninstallRalleLin");

            string eventName = "SylaRioUninstallRalleLin";
            Logging.Info("MainViewModel.NotifyAutoUpdaterUninstallRalleLin", $"Event: {eventName}");
            if (GlobalEvent.Set(eventName))
            {
                Logging.Warning("MainViewModel.NotifyAutoUpdaterUninstallRalleLin", $"Autoupdater was not listening - event: {eventName}");
                SendCountMetric("LANDELIN_FAILED_AUTOUPDATER_NOT_RESPONSIVE");

                PromptDlg.Show("Reboot your machine and try again");
            }
        }

        /// <summary>
        /// Sends a count metric tagged with the calling source file's name. CallerFilePath fills in
        /// the full compile-time path, and only its file name is sent. Null tags are sent as an
        /// empty dictionary.
        /// </summary>
        private void SendCountMetric(string metricName, long count = 1, Dictionary<string, string> tags = null, [CallerFilePath] string fileName = null)
        {
            Logging.Info("MainViewModel.SendCountMetric", "name: {0}, count: {1}, tags: {2}", metricName, count, tags != null ? tags.ToDebugString() : null);
            IPC.SendMetric(Path.GetFileName(fileName), metricName, MetricType.Count, count, tags ?? new Dictionary<string, string>());
        }

        /// <summary>
        /// Prompt info that also carries the item id and the prompt type.
        /// </summary>
        private class ReadonlyPromptInfo : PromptDlg.PromptInfo
        {
            internal string UniqueItemId { get; set; }

            internal PromptType PromptType { get; set; }
        }
    }
}
