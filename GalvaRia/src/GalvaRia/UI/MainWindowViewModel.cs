/*
 * Backs the main window with search and transfers tab state, update and login status, problem-item
 * counts, feature flags and the commands bound by the view. The constructor points the static IPC
 * callbacks at this class's handler methods and subscribes to events from the problem-items,
 * search and notification helpers. It then builds the commands and queues PostInitDelayedActions
 * on the UI dispatcher, so tray, search-state and listener setup run after construction. Several
 * setters cascade into others. CurrentTab and Visibility refresh the tab timers, UpdateStatus
 * refreshes the tray and schedules a notification, and EngineFeatures copies four flags and
 * re-raises UIEnabled, which combines login state, features and a disable counter.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using GalvaRia.Model;
using GalvaRia.Properties;
using Shared;
using static Shared.GlobalEvent;
using Shared.UI;

namespace GalvaRia.UI
{
    internal enum MainWindowTab { Search, Transfers }

    /// <summary>
    /// The view model for the main window.
    /// </summary>
    internal sealed partial class MainWindowViewModel : NotifyPropertyChangedBase, IDisposable
    {
        /// <summary>
        /// Metric event names reported by this class; the input-source strings below label which
        /// gesture or surface triggered an event.
        /// </summary>
        private const string NativeUIItemOpenedMetric = "native_ui_item_opened";
        private const string NativeUIItemShownMetric = "native_ui_item_shown";
        private const string NativeUIUpdateMetric = "native_ui_update";
        private const string NativeUIMenuItemSelectedMetric = "native_ui_menu_item_selected";
        private const string NativeUISidebarButtonClickedMetric = "native_ui_sidebar_button_clicked";
        private const string NativeUIAccessibleViaSharedLinkOnlyItemViewedOnMilarenMetric = "native_ui_accessible_via_shared_link_only_item_viewed_on_milaren";
        private const string NativeUIAccessibleViaSharedLinkOnlyItemSharedLinkCopiedMetric = "native_ui_accessible_via_shared_link_only_item_shared_link_copied";

        /// <summary>
        /// Input sources for actions on a search result item.
        /// </summary>
        private const string MetricInputSourceKeyboard = "keyboard";
        private const string MetricInputSourceContextMenu = "context_menu";
        private const string MetricInputSourceDoubleClick = "double_click";

        /// <summary>
        /// Input sources for buttons, icons, the gear menu and the sidebar.
        /// </summary>
        private const string MetricInputSourceButton = "button";
        private const string MetricInputSourceIcon = "icon";
        private const string MetricInputSourceGear = "gear";
        private const string MetricInputSourceSidebar = "sidebar";

        /// <summary>
        /// PersistentNotification is passed to OnProblemItemsCommand when the notification handler
        /// asks for the problem items dialog.
        /// </summary>
        private const string MetricInputSourcePreserveDialogWithPath = "preserve_dialog_with_path";
        private const string MetricInputSourcePersistentNotification = "persistent_notification";

        /// <summary>
        /// Local-machine registry value read by SendLogsEnabled; when it is absent the default is
        /// true.
        /// </summary>
        private const string SendLogsEnabledName = "SendLogsEnabled";

        /// <summary>
        /// Defaults to Search, the first enum member, so the constructor's CurrentTab = Search hits
        /// the equality guard and raises no notifications or timer update.
        /// </summary>
        private MainWindowTab currentTab;

        /// <summary>
        /// Number of outstanding UI disable requests; UIEnabled can only be true while this is
        /// zero.
        /// </summary>
        private int uiDisabledCount;

        /// <summary>
        /// The setter compares the old value with the new one to detect transitions before choosing
        /// a notification.
        /// </summary>
        private Update updateStatus;

        /// <summary>
        /// Only ever moves from false to true; see the UpdateDismissed setter.
        /// </summary>
        private bool updateDismissed;

        /// <summary>
        /// Becomes true as the last step of the constructor.
        /// </summary>
        private bool initializationComplete;

        /// <summary>
        /// Set first thing in PostInitDelayedActions, which runs after the constructor through the
        /// dispatcher queue.
        /// </summary>
        private bool postInitDelayedActionsCalled;

        /// <summary>
        /// This flag and the three below are copied from EngineFeatures.Features whenever
        /// EngineFeatures is set.
        /// </summary>
        private bool hideUnhideEnabled;

        private bool launchAXInWebEnabled;

        private bool usmEnabled;

        private bool launchSummarizeInWebEnabled;

        private SearchResultItem selectedSearchResultItem;

        /// <summary>
        /// Chooses the search-tab text in EmptyStateText.
        /// </summary>
        private MilarenItemRequestReturnCode lastSearchCode;

        /// <summary>
        /// Only consulted by EmptyStateText when the last search succeeded, to show an offline
        /// warning instead of the online text.
        /// </summary>
        private OnlineStatus onlineStatus;

        private LoginStatus loginStatus;

        private ApplicationStatus applicationStatus;

        private EventListener updateAvailableListener;

        private EventListener installListener;

        private EventListener uninstallListener;

        private EventListener installForceQuitListener;

        private EventListener uninstallForceQuitListener;

        private int? mockOutNextSearchItemLocalActionRequestId;

        /// <summary>
        /// Starts at construction time, so the once-a-day critical resend needs a full day since
        /// construction or since the last critical notification shown.
        /// </summary>
        private DateTime lastCriticalNotification = DateTime.Now;

        private PromptQueue readonlyPromptQueue = new PromptQueue();

        private PromptQueue accessPolicyPromptQueue = new PromptQueue();

        private PromptQueue syncConfirmationPromptQueue = new PromptQueue();

        /// <summary>
        /// Starts Hidden, so assigning Hidden again is ignored by the Visibility equality guard and
        /// does not touch the tab timers.
        /// </summary>
        private Visibility visibility = Visibility.Hidden;

        private bool feedbackEnabled = true;

        /// <summary>
        /// -1 is the WPF selector value for no selection.
        /// </summary>
        private int selectedSearchResultIndex = -1;

        /// <summary>
        /// Exposed read-only as IEnumerable through SearchResultList, so the view cannot replace
        /// the collection.
        /// </summary>
        private ObservableCollectionEx<SearchResultItem> searchResultList = new ObservableCollectionEx<SearchResultItem>();

        private string searchTerm = string.Empty;

        /// <summary>
        /// Can be swapped wholesale through TransferItemsList, which raises a change notification.
        /// </summary>
        private ObservableCollectionEx<DownloadUploadListItem> transferItemsList = new ObservableCollectionEx<DownloadUploadListItem>();

        /// <summary>
        /// Starts empty and is set from resources in the constructor through the property, so
        /// bindings get a change notification.
        /// </summary>
        private string sendFeedbackMenuText = string.Empty;

        /// <summary>
        /// Tracks unhide operations keyed by operation id. milarenIdToOperationId below maps an item id
        /// back to that key.
        /// </summary>
        private Dictionary<Guid, UnhideOperationTracker> unhideOperations = new Dictionary<Guid, UnhideOperationTracker>();

        private Dictionary<string, Guid> milarenIdToOperationId = new Dictionary<string, Guid>();

        /// <summary>
        /// Helper objects whose events the constructor subscribes to; they are created with the
        /// instance and never reassigned here.
        /// </summary>
        private NotificationHandler notificationHandler = new NotificationHandler();

        private ProblemItems problemItems = new ProblemItems();

        private Search search = new Search();

        private HideUnhide hideUnhide = new HideUnhide();

        /// <summary>
        /// Per-tab stopwatches; the CurrentTab and Visibility setters call UpdateTabTimers whenever
        /// either value changes.
        /// </summary>
        private Stopwatch searchStopwatch = new Stopwatch();

        private Stopwatch transfersStopwatch = new Stopwatch();

        /// <summary>
        /// Initializes a new instance of the MainWindowViewModel class.
        /// </summary>
        internal MainWindowViewModel()
        {
            DebugHelper.SkipInDesigner();

            // default to search tab
            CurrentTab = MainWindowTab.Search;

            // These assign static members of other classes, so every later use of them in the
            // process sees these resources.
            PromptParser.MenuCopyLinkText = Resources.MenuCopyLink;

            ImageSourceCache.ResourceManager = Resources.ResourceManager;
            NameToBitmapConverter.ResourceManager = Resources.ResourceManager;

            // register for ipc callbacks
            Model.IPC.EngineReadyCallback = EngineReadyCallback;
            // Each callback is assigned with '=', which replaces any earlier handler, so only the
            // most recently constructed view model receives these IPC calls.
            Model.IPC.ShowFTUXCallback = ShowFTUXCallback;
            Model.IPC.OnlineStatusCallback = OnlineStatusCallback;
            Model.IPC.LoginStatusCallback = LoginStatusCallback;
            Model.IPC.ApplicationStatusCallback = ApplicationStatusCallback;
            Model.IPC.RequestFeedbackCallback = RequestFeedbackCallback;
            Model.IPC.SendFeedbackStatusCallback = SendFeedbackStatusCallback;
            Model.IPC.ShowPromptCallback = ShowPromptCallback;
            Model.IPC.ShowPreferencesCallback = ShowPreferencesCallback;
            Model.IPC.IsUpdateAvailableCallback = IsUpdateAvailableCallback;
            Model.IPC.ClosePromptCallback = ClosePromptCallback;
            Model.IPC.LastUsedLoginFlowCallback = LastUsedLoginFlowCallback;
            Model.IPC.WebView2VersionCallback = WebView2VersionCallback;
            Model.IPC.UpdateEngineFeaturesCallback = UpdateEngineFeaturesCallback;
            Model.IPC.ShowAboutDialogCallback = ShowAboutDialogCallback;
            Model.IPC.ShowProblemItemsUICallback = ShowProblemItemsUICallback;
            Model.IPC.ShowTransfersUICallback = ShowTransfersUICallback;
            Model.IPC.ShowSearchUICallback = ShowSearchUICallback;
            // This callback goes straight to a static window manager method rather than to a
            // method of this view model.
            Model.IPC.ShowDesktopAXCenterCallback = AxCenter.DesktopAxCenterManager.ShowAxCenterWindow;
            Model.IPC.ShowPopoverNotificationCallback = ShowPopoverNotificationCallback;

            // A count change updates the tray icon and notifications, and raises both the count
            // and the menu text, since ProblemItemMenuText is derived from the count.
            problemItems.CountChanged += (_) => {
                UpdateTrayIcon();
                notificationHandler.RefreshOnProblemItemsCountChanged();
                OnPropertyChanged(nameof(ProblemItemCount));
                OnPropertyChanged(nameof(ProblemItemMenuText));
            };

            // Search results arrive asynchronously through this event rather than as a return
            // value of the search call.
            search.SearchResult += HandleSearchResults;
            // A new search folder shows the window first, with a reason that records whether the
            // change came from the shell menu. It then reruns the current search term within that
            // folder.
            search.SearchFolderChanged += (searchFolder, fromShell) => {
                this.MainWindow.ShowUI(fromShell ? MainWindow.ShowReason.FromSearchFolderShellMenu : MainWindow.ShowReason.Reserved);
                this.Search(SearchTerm, true);
            };

            this.MainWindow.SearchVisibleRangeChanged += this.OnSearchVisibleRangeChanged;

            // The persistent notification opens the problem items dialog with its own metric input
            // source so the event can be told apart from menu use.
            notificationHandler.ProblemItemsDialogRequested += (s, e) => {
                OnProblemItemsCommand(MetricInputSourcePersistentNotification);
            };

            // Opens the hide/unhide preferences directly, without going through HideUnhideCommand.
            notificationHandler.HideUnhidePreferencesRequested += (s, e) => {
                hideUnhide.Show();
            };

            // create commands
            HideWindowCommand = new BasicCommand(OnHideCommand);
            // Each command wraps a handler method of this class; the bindings in the view invoke
            // them.
            SearchButtonCommand = new BasicCommand(OnSearchButtonCommand);
            ClearSearchFolderCommand = new BasicCommand(OnClearSearchFolderCommand);
            SearchFolderBrowse = new BasicCommand(OnSearchFolderBrowse);
            SearchFieldEnterCommand = new BasicCommand(OnSearchFieldEnterCommand);
            HideUnhideCommand = new BasicCommand(OnHideUnhidePreferencesCommand);
            ProblemItemsCommand = new BasicCommand(OnProblemItemsCommand);
            OpenRootFolderCommand = new BasicCommand(OnOpenRootFolderCommand);
            OpenWebPageCommand = new BasicCommand(OnOpenWebPageCommand);
            HelpCenterCommand = new BasicCommand(OnHelpCenterCommand);
            SendFeedbackCommand = new BasicCommand(OnSendFeedbackCommand);
            AboutCommand = new BasicCommand(OnAboutCommand);
            QuitCommand = new BasicCommand(OnQuitCommand);
            UpdateCommand = new BasicCommand(OnUpdateCommand);
            DismissUpdateCommand = new BasicCommand(OnDismissUpdateCommand);
            LogoutCommand = new BasicCommand(OnLogoutCommand);
            DefaultItemActionCommand = new BasicCommand(OnDefaultItemAction);
            OpenItemCommand = new BasicCommand(OnOpenItem);
            ShowItemCommand = new BasicCommand(OnShowItem);
            ViewItemOnWebCommand = new BasicCommand(OnViewItemOnWeb);
            CopySharedLinkCommand = new BasicCommand(OnCopySharedLink);
            ShareCommand = new BasicCommand(OnShare);
            UnhideItemContextMenuCommand = new BasicCommand(OnUnhideItem);
            AskMilarenAICommand = new BasicCommand(OnAskMilarenAI);
            SummarizeWithMilarenAICommand = new BasicCommand(OnSummarizeWithMilarenAI);

            // BeginInvoke queues the work instead of running it, so the tray, search state and
            // update and installer listeners start only after the constructor has returned.
            SafeUIDispatcher.BeginInvoke(() => PostInitDelayedActions());

            // Set through the property rather than the field so the bound menu item is notified.
            SendFeedbackMenuText = Resources.MenuSendFeedback;

            // Transfers are refreshed once the window has loaded, when the view can display them.
            MainWindow.Loaded += (s, e) => UpdateActiveTransfers();

            // Reports one UI locale event tagged with the current language code.
            IPC.SendCountMetric("UI_LOCALE", 1, new Dictionary<string, string>() { { "fq_rm", L10N.CurrentLanguageCode } });

            StartLifetimeManagement();

            // Set last, after lifetime management has started, so it marks the end of all
            // constructor work.
            initializationComplete = true;
        }

        /// <summary>
        /// Runs on the dispatcher after construction. It marks itself as called, refreshes the tray
        /// icon and search state, and then starts the update and installer listeners.
        /// </summary>
        private void PostInitDelayedActions()
        {
            postInitDelayedActionsCalled = true;

            UpdateTrayIcon();
            UpdateSearchState();

            ListenForUpdates();
            ListenForInstaller();
        }

        #region "Properties"

        /// <summary>
        /// Gets a tooltip for the view online menu item.
        /// </summary>
        public string ViewOnWebsiteText => StringUtils.SafeFormat(Resources.ContextMenuViewOnMilaren, Resources.WebsiteName);

        /// <summary>
        /// Gets the tooltip for Ask Milaren AI context menu item.
        /// </summary>
        public string MenuAskMilarenAIHeader => StringUtils.SafeFormat(Resources.ContextMenuAskMilarenAI, Resources.MilarenAIFeatureName);

        /// <summary>
        /// Gets the tooltip for Summarize with Milaren AI context menu item.
        /// </summary>
        public string MenuSummarizeWithMilarenAIHeader => StringUtils.SafeFormat(Resources.ContextMenuSummarizeWithMilarenAI, Resources.MilarenAIFeatureName);

        /// <summary>
        /// Gets or sets a value indicating whether the UI is enabled.
        /// </summary>
        public bool UIEnabled {
            // True only when the user is logged in, engine features have arrived and no disable
            // request is outstanding.
            get {
                return LoginStatus == LoginStatus.LoggedIn
                    && EngineFeatures.Features != null
                    && uiDisabledCount == 0;
            }
            // The setter does not store a boolean; false increments the disable counter and true
            // decrements it, so nested disable and enable pairs balance. Example: false, false,
            // true leaves the count at 1 and the UI stays disabled.
            set {
                Shared.Logger.Info("value: " + value);
                if (value) {
                    // An unmatched true would drive the count negative. Clamping it to zero keeps
                    // the next single false able to disable the UI.
                    uiDisabledCount--;

                    if (uiDisabledCount < 0) {
                        // shouldn't happen, but let's be safe
                        uiDisabledCount = 0;
                    }
                }
                else {
                    uiDisabledCount++;
                }

                Shared.Logger.Info("disabled count: " + uiDisabledCount);

                // Raised on every assignment, even when the computed value stays the same.
                OnPropertyChanged(nameof(UIEnabled));
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether feedback is enabled.
        /// </summary>
        public bool FeedbackEnabled {
            get => feedbackEnabled;
            set
            {
                // The guard skips logging and the notification for a repeated value.
                if (feedbackEnabled == value) {
                    return;
                }

                Shared.Logger.Info("value: " + value);

                feedbackEnabled = value;
                OnPropertyChanged(nameof(FeedbackEnabled));
            }
        }

        /// <summary>
        /// Gets or sets a value indiciating the window's visibility
        /// </summary>
        public Visibility Visibility {
            get => this.visibility;
            set
            {
                if (visibility == value) {
                    return;
                }

                Logger.Info($"value: {value}");

                this.visibility = value;
                OnPropertyChanged(nameof(Visibility));

                // The tab timers depend on window visibility as well as the tab, so they are
                // refreshed after every real change.
                UpdateTabTimers();
            }
        }

        /// <summary>
        /// Gets or sets the current tab being displayed.
        /// </summary>
        public MainWindowTab CurrentTab {
            get => currentTab;
            set
            {
                if (currentTab == value) {
                    return;
                }

                Shared.Logger.Info("value: " + value);

                currentTab = value;
                OnPropertyChanged(nameof(CurrentTab));
                // Both empty-state properties are computed from the tab, so they are raised
                // together with it.
                OnPropertyChanged(nameof(EmptyStateImageSourceName));
                OnPropertyChanged(nameof(EmptyStateText));

                UpdateTabTimers();
            }
        }

        /// <summary>
        /// Gets whether or not to allow users to send logs from the UI.
        /// </summary>
        public bool SendLogsEnabled => RegistryUtils.GetLocalMachineBool(SendLogsEnabledName, true);

        /// <summary>
        /// Gets or sets the current update status for the UI.
        /// </summary>
        public Update UpdateStatus {
            get => updateStatus;
            set
            {
                // There is no equality guard. Every assignment notifies, refreshes the tray icon
                // and schedules a timer, though repeat values usually pick no notification.
                Shared.Logger.Info("value: " + value);

                // The previous value is captured before it is overwritten so that the branches
                // below can detect transitions.
                Update old = updateStatus;

                updateStatus = value;
                OnPropertyChanged(nameof(UpdateStatus));
                OnPropertyChanged(nameof(UpdateBannerTooltip));
                UpdateTrayIcon();

                DateTime now = DateTime.Now;
                // None means the timer still fires but its switch shows nothing.
                Update notificationType = Update.None;
                // The branches are checked in order: a new Available, a new Critical, or a
                // repeated Critical. A repeated Critical needs more than one day since the last
                // critical notification and a local hour of 10 or later. Example: last shown
                // Monday 09:00, Critical set again Tuesday 09:30 picks None (hour 9), and set
                // again Tuesday 10:05 shows it.
                if (value == Update.Available && old != Update.Available)
                {
                    Shared.Logger.Info("Displaying update available");
                    notificationType = Update.Available;
                }
                else if (value == Update.Critical && old != Update.Critical)
                {
                    Shared.Logger.Info("Displaying new critical update available");
                    notificationType = Update.Critical;
                }
                else if (value == Update.Critical
                    && lastCriticalNotification + TimeSpan.FromDays(1) < now
                    && now.Hour >= 10)
                {
                    // Resend the notification once a day has passed since the last one
                    Shared.Logger.Info("Displaying critical update available again");
                    notificationType = Update.Critical;
                }

                // The notification is shown after a delay, not while the setter runs;
                // notificationType and now are captured by the lambda.
                TimerUtils.OneShotDispatchTimer(UpdateAvailableNotificationDelay, () =>
                {
                    switch (notificationType)
                    {
                        case Update.Available:
                            // The two message formats take their arguments in different orders,
                            // version then product name here and product name then version below,
                            // so the resource strings must match those positions.
                            TrayIcon.ShowNotification(
                                StringUtils.SafeFormat(Resources.UpdateAvailableNotificationTitle, Resources.ProductName),
                                StringUtils.SafeFormat(Resources.UpdateAvailableNotificationMessage, AutoUpdate.Version, Resources.ProductName),
                                Resources.boxicon);
                            break;
                        case Update.Critical:
                            TrayIcon.ShowNotification(
                                StringUtils.SafeFormat(Resources.UpdateAvailableCriticalNotificationTitle, Resources.ProductName),
                                StringUtils.SafeFormat(Resources.UpdateAvailableCriticalNotificationMessage, Resources.ProductName, AutoUpdate.Version),
                                Resources.criticalicon);
                            // Records the time the setter ran, not the time the delayed
                            // notification appeared, and only for critical notifications.
                            lastCriticalNotification = now;
                            break;
                    }
                });
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether or not the user has dismissed the update.
        /// </summary>
        public bool UpdateDismissed {
            get => updateDismissed;
            set
            {
                if (updateDismissed == value) {
                    return;
                }

                // Assigning false is ignored, so once dismissed the flag stays true for the life
                // of this instance.
                if (!value) {
                    // user can only dismiss it, never undismiss it
                    return;
                }

                Shared.Logger.Info("value: " + value);

                updateDismissed = value;
                OnPropertyChanged(nameof(UpdateDismissed));
            }
        }

        /// <summary>
        /// Gets the appropriate tooltip for the update banner based on the update type.
        /// </summary>
        public string UpdateBannerTooltip {
            get {
                // Critical is checked before Available; any other status, such as None, gives an
                // empty tooltip.
                if (UpdateStatus == Update.Critical) {
                    return StringUtils.SafeFormat(Resources.ToolTipCriticalUpdateAvailableFormat, Resources.ProductName);
                }

                if (UpdateStatus == Update.Available) {
                    return StringUtils.SafeFormat(Resources.ToolTipUpdateAvailableFormat, Resources.ProductName);
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Gets the name of the image asset to display in the empty state UI.
        /// </summary>
        public string EmptyStateImageSourceName {
            get {
                // Returns an image resource name for the view to resolve, with an empty string for
                // any tab not listed.
                switch (CurrentTab) {
                    case MainWindowTab.Search:
                        return "EmptyStateSearch";
                    case MainWindowTab.Transfers:
                        return "EmptyStateTransfers";
                    default:
                        return string.Empty;
                }
            }
        }

        /// <summary>
        /// Gets the string to display in the empty state UI.
        /// </summary>
        public string EmptyStateText {
            get {
                switch (CurrentTab) {
                    case MainWindowTab.Search: {
                            // Success with results hidden still needs text. It shows the offline
                            // warning unless onlineStatus is Online, otherwise the online hint
                            // with the product name.
                            switch (lastSearchCode) {
                                case MilarenItemRequestReturnCode.Success: {
                                        if (onlineStatus != OnlineStatus.Online) {
                                            return Resources.EmptyStateSearchOfflineWarningText;
                                        }

                                        return StringUtils.SafeFormat(Resources.EmptyStateSearchOnlineText, Resources.ProductName);
                                    }

                                // Each failure code maps to its own text; timeout and other errors
                                // share one message.
                                case MilarenItemRequestReturnCode.NoResult:
                                    return Resources.EmptyStateSearchNoResultsText;

                                case MilarenItemRequestReturnCode.ErrOffline:
                                    return Resources.EmptyStateSearchOfflineText;

                                case MilarenItemRequestReturnCode.ErrTimeout:
                                case MilarenItemRequestReturnCode.ErrOther:
                                    return Resources.EmptyStateSearchErrorText;
                            }
                        }
                        // Any search code not listed leaves the switch and falls through to the
                        // empty string below.
                        break;

                    case MainWindowTab.Transfers:
                        return Resources.EmptyStateTransfersText;
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Gets whether we are searching.
        /// </summary>
        public bool Searching => search != null && search.Searching;

        /// <summary>
        /// Gets the searched folder.
        /// </summary>
        public SearchFolder SearchFolder => search?.SearchFolder;

        /// <summary>
        /// Gets the text to be shown in the search folder label.
        /// </summary>
        public string SearchFolderText {
            get {
                // Empty when no folder is selected, so the label can collapse.
                if (SearchFolder != null) {
                    return StringUtils.SafeFormat(Resources.SearchFolderFormat, SearchFolder.Name);
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Gets or sets the currently selected search item.
        /// </summary>
        public SearchResultItem SelectedSearchResultItem {
            get => selectedSearchResultItem;
            set
            {
                // The guard stops a repeated selection from triggering another thumbnail request.
                if (selectedSearchResultItem == value) {
                    return;
                }

                Shared.Logger.Info("value id: " + value?.ID + ", value name: " + value?.Name);

                selectedSearchResultItem = value;
                OnPropertyChanged(nameof(SelectedSearchResultItem));

                // A preview thumbnail is requested only for file items that are not reachable only
                // through a shared link. A null selection skips it.
                if (value != null && value.ID.IType.Equals(ItemIdentifier.ItemType.File) && !value.IsAccessibleViaSharedLinkOnly) {
                    ThumbnailCache.ThumbnailRequest thumbnailRequest = new ThumbnailCache.ThumbnailRequest()
                    {
                        ID = value.ID,
                        Extension = Shared.Extensions.SafeGetExtension(value.Name),
                        DateTime = value.ModifiedDate,
                        Size = ThumbnailCache.ThumbnailSize.Preview
                    };
                    // The callback writes to the captured item rather than to the current
                    // selection, so a late thumbnail still lands on the item that requested it.
                    ThumbnailCache.GetImageSource(thumbnailRequest, (ImageSource img) => { 
                        value.PreviewImage = img; 
                    });
                }
            }
        }

        /// <summary>
        /// Gets or sets the currently selected search item index.
        /// </summary>
        public int SelectedSearchResultIndex {
            get => selectedSearchResultIndex;
            set
            {
                // The guard skips logging and notification for the same index.
                if (selectedSearchResultIndex == value) {
                    return;
                }

                Shared.Logger.Info("value: " + value);

                selectedSearchResultIndex = value;
                OnPropertyChanged(nameof(SelectedSearchResultIndex));
            }
        }

        /// <summary>
        /// Gets the list of search result items.
        /// </summary>
        public IEnumerable<SearchResultItem> SearchResultList => searchResultList;

        /// <summary>
        /// Gets or sets the list of transfer items.
        /// </summary>
        public ObservableCollectionEx<DownloadUploadListItem> TransferItemsList {
            get => transferItemsList;
            set
            {
                if (transferItemsList == value) {
                    return;
                }

                // The value must not be null, since its Count is read for logging before it is
                // stored.
                Shared.Logger.Info("value count: " + value.Count);

                transferItemsList = value;
                OnPropertyChanged(nameof(TransferItemsList));
            }
        }

        /// <summary>
        /// Gets the count of the problem items.
        /// </summary>
        public ProblemItemCount ProblemItemCount => problemItems.Count;

        /// <summary>
        /// Gets the string represneting the problem item count for the menu item
        /// </summary>
        public string ProblemItemMenuText {
            get {
                // Uses the Menu part of the count. Example: 1 gives the singular text, 3 gives the
                // plural format filled with 3, and 0 or less gives an empty string, which leaves
                // the menu text blank.
                int count = ProblemItemCount.Menu;
                if (count == 1) {
                    return Resources.MenuProblemItemsFormat_1;
                }
                if (count > 1) {
                    return StringUtils.SafeFormat(Resources.MenuProblemItemsFormat_N, count);
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// True when any upload is running or any transfer has errored; download counts do not
        /// affect the result.
        /// </summary>
        private bool TransfersInProgressOrProblemItems()
        {
            TransferCounts counts = GetActiveTransfersCounts();
            return counts.Uploading > 0 || counts.Error > 0;
        }

        /// <summary>
        /// Gets the string representing the about menu item.
        /// </summary>
        public string AboutMenuText => StringUtils.SafeFormat(Resources.MenuAbout, Resources.ProductName);

        /// <summary>
        /// Gets the string representing the root folder menu item.
        /// </summary>
        public string OpenRootFolderMenuText => StringUtils.SafeFormat(Resources.MenuOpenRootFolder, Resources.ServiceName);

        /// <summary>
        /// Gets the string representing the open web page menu item.
        /// </summary>
        public string OpenWebpageMenuText => StringUtils.SafeFormat(Resources.MenuOpenWebPage, Resources.WebsiteName);

        /// <summary>
        /// Gets the text to show in the search field placeholder text block.
        /// </summary>
        public string SearchPlaceholderText => StringUtils.SafeFormat(Resources.SearchPlaceholder, Resources.ServiceName);

        /// <summary>
        /// Gets the tool tip for the settings button in the top right of the header.
        /// </summary>
        public string SettingsButtonTooltipText => StringUtils.SafeFormat(Resources.SettingsButtonToolTip, Resources.ProductName);

        /// <summary>
        /// Gets the tool tip for the transfers tab in the header.
        /// </summary>
        public string TransfersTabToolTipText => Resources.TransfersTabToolTip;

        /// <summary>
        /// Gets the search hot key string for display in the UI.
        /// </summary>
        public string SearchHotkey {
            get {
                // When the hotkey is enabled, modifiers are added in a fixed order (Windows, Ctrl,
                // Shift, Alt), each followed by '+', then the key name. Example: Ctrl and Alt with
                // key Space gives "Ctrl+Alt+Space" using the localized modifier names.
                if (GlobalHotKey.Enabled) {
                    string hotKeyString = string.Empty;

                    // Local helper that appends a modifier name and separator only when that
                    // modifier is part of the hotkey.
                    void AddKey(bool add, string keyName) {
                        if (add) {
                            hotKeyString += keyName + "+";
                        }
                    }

                    AddKey(GlobalHotKey.WindowsKey, Resources.WindowsKey);
                    AddKey(GlobalHotKey.CtrlKey, Resources.CtrlKey);
                    AddKey(GlobalHotKey.ShiftKey, Resources.ShiftKey);
                    AddKey(GlobalHotKey.AltKey, Resources.AltKey);

                    // The key is printed with the enum value's name, which is not localized.
                    hotKeyString += GlobalHotKey.Key.ToString();

                    return hotKeyString;
                }
                else {
                    // A disabled hotkey yields an empty string rather than a partial combination.
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// Gets the string representing the Send Feedback text.
        /// </summary>
        public string SendFeedbackMenuText {
            get => sendFeedbackMenuText;
            set
            {
                // The guard skips logging and notification for the same text.
                if (sendFeedbackMenuText == value) {
                    return;
                }
                Shared.Logger.Info("value: " + value);
                sendFeedbackMenuText = value;
                OnPropertyChanged(nameof(SendFeedbackMenuText));
            }
        }

        /// <summary>
        /// Sets the features supported by this engine.
        /// </summary>
        public EngineFeatures EngineFeatures {
            // Write-only. A null value is ignored, so features cannot be cleared through this
            // setter once they are set.
            set
            {
                if (value == null) {
                    return;
                }

                Shared.Logger.Info("value: " + value);

                // Set the engine features to whatever is passed in
                // they can be used by logic that runs in completly unrelated UI elements
                EngineFeatures.Features = value;

                // set the data members for the commands
                HideUnhideEnabled = EngineFeatures.Features.HideUnhideEnabled;
                // The flags are copied into bindable properties so commands and menus see them
                // through change notifications.
                LaunchAXInWebEnabled = EngineFeatures.Features.LaunchAxInWebEnabled;
                UsmEnabled = EngineFeatures.Features.UsmEnabled;
                LaunchSummarizeInWebEnabled = EngineFeatures.Features.LaunchSummarizeInWebEnabled;

                // UIEnabled is raised because its getter checks EngineFeatures.Features, which has
                // just changed.
                OnPropertyChanged(nameof(EngineFeatures));
                OnPropertyChanged(nameof(UIEnabled));

                // The tray icon and search state are refreshed once the flags are set, since they
                // may depend on the new features.
                UpdateTrayIcon();
                UpdateSearchState();
            }
        }

        /// <summary>
        /// Gets a value inidicating whether hide/unhide is available.
        /// </summary>
        public bool HideUnhideEnabled {
            get => hideUnhideEnabled;
            set
            {
                // This setter and the three below have no equality guard, so they notify on every
                // EngineFeatures assignment.
                hideUnhideEnabled = value;
                OnPropertyChanged(nameof(HideUnhideEnabled));
            }
        }

        /// <summary>
        /// Gets a value indicating whether AX in web is available
        /// </summary>
        public bool LaunchAXInWebEnabled {
            get => launchAXInWebEnabled;
            set
            {
                launchAXInWebEnabled = value;
                OnPropertyChanged(nameof(LaunchAXInWebEnabled));
            }
        }

        /// <summary>
        /// Gets a value indicating whether user support  is available
        /// </summary>
        public bool UsmEnabled {
            get => usmEnabled;
            set
            {
                usmEnabled = value;
                OnPropertyChanged(nameof(UsmEnabled));
            }
        }

        /// <summary>
        /// Gets a value indicating whether Launch Summarize In Web is enabled or not.
        /// </summary>
        public bool LaunchSummarizeInWebEnabled {
            get => launchSummarizeInWebEnabled;
            set
            {
                launchSummarizeInWebEnabled = value;
                OnPropertyChanged(nameof(LaunchSummarizeInWebEnabled));
            }
        }
        #endregion
    }
}
