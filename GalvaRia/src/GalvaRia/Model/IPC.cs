/*
 * Connects the sync engine and the desktop UI over IPC in both directions. Engine calls arrive
 * through the explicit ISync methods. Each one reads a handler that UI code registered in a static
 * property, converts engine types into model types and passes the result to SafeUIDispatcher:
 * BeginInvoke when nothing is returned, Invoke when the engine waits for a value. Outgoing calls
 * go through static methods that act on the single Instance and its syncClient. Asynchronous
 * requests store the caller's callback in a CallbackDictionary under the engine's request id, and
 * the matching *Response method looks that entry up again to deliver the answer. Shutdown disposes
 * the whole instance, and from then on the methods that test syncClient for null return fallback
 * values.
 */
using static BelleLin.SyncToUI;
using static GalvaRia.Model.Feedback;
using Shared;
using Shared.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Threading;

using ItemIdentifierModel = GalvaRia.Model.ItemIdentifier;
using static GalvaRia.Model.Enums;

namespace GalvaRia.Model {
    /// <summary>
    /// Implements ISync so the server can deliver engine calls to this object. One static Instance
    /// backs every static member, and Dispose tears down both IPC endpoints and the pending-request
    /// tables.
    /// </summary>
    internal sealed class IPC : ISync, IDisposable {
        /// <summary>
        /// Guards every handler field below. Each static property takes this lock in both its
        /// getter and its setter, so a UI thread that replaces a handler and an IPC thread that
        /// reads it see a whole reference.
        /// </summary>
        private readonly object callbackLocker = new object();

        /// <summary>
        /// Handler slots that UI code fills through the static properties. Each one is null until
        /// it is registered, and most ISync methods that read one skip the dispatch, or return a
        /// default, while it is still null.
        /// </summary>
        Action engineReadyCallback;
        Action showFTUXCallback;
        Action<OnlineStatus> onlineStatusCallback;
        Action<LoginStatus> loginStatusCallback;
        Func<string> lastUsedLoginFlowCallback;
        Action<ApplicationStatus> applicationStatusCallback;
        Action<ProblemItemCount> problemItemsChangedCallback;
        Func<Feedback.Reason, Feedback> requestFeedbackCallback;
        Action<FeedbackStatus> sendFeedbackStatusCallback;
        Action<NotificationType, Dictionary<string, string>> showNotificationCallback;
        Action<PromptType, Dictionary<string, string>, int> showPromptCallback;
        Action showPreferencesCallback;
        Func<bool> isUpdateAvailableCallback;
        Action<SyncCleanupProgress> sendSyncCleanupProgressCallback;
        Action<SearchFolder> searchFolderCallback;
        Action<PromptType, int> closePromptCallback;
        Func<string> webView2VersionCallback;
        Action<EngineFeatures> updateEngineFeaturesCallback;
        Action showAboutDialogCallback;
        Action showProblemItemsUICallback;
        Action showTransfersUICallback;
        Action showSearchUICallback;
        Action<string> showDesktopAXCenterCallback;
        Action<PopoverNotificationType> showPopoverNotificationCallback;

        /// <summary>
        /// Pending-request tables keyed by the request id the engine returns, each built with a
        /// TimeSpan: 10 seconds for search and system paths, 30 for thumbnails,
        /// FolderChildrenResponseTimeout for folder children and 1 second for open files. The
        /// matching response method reads or removes the entry to find the caller's callback.
        /// </summary>
        private CallbackDictionary<Action<int, MilarenItemRequestReturnCode, IEnumerable<SearchResultItem>>> searchResponseCallbacks =
            new(TimeSpan.FromSeconds(10));
        private CallbackDictionary<Action<int, String, ShellReturnCode>> sysPathResponseCallbacks =
            new(TimeSpan.FromSeconds(10));
        private CallbackDictionary<Action<int, Byte[], ThumbnailReturnCode>> thumbnailResponseCallbacks =
            new(TimeSpan.FromSeconds(30));
        /// <summary>
        /// Window passed to the folder-children table below, set to 19 minutes.
        /// </summary>
        private static readonly TimeSpan FolderChildrenResponseTimeout = TimeSpan.FromMinutes(19);
        private CallbackDictionary<Action<int, FolderChildrenReturnCode, IEnumerable<FolderTreeViewItem>, Boolean>> folderChildrenResponseCallbacks =
            new(FolderChildrenResponseTimeout);
        private CallbackDictionary<Action<int, IEnumerable<OpenFile>>> openFilesResponseCallbacks =
            new(TimeSpan.FromSeconds(1));
        /// <summary>
        /// Rate gate for InProgress cleanup updates in sendSyncCleanupProgress, built with 500 ms.
        /// Updates in other states skip it.
        /// </summary>
        private Cooldown syncCleanupCooldown = new(TimeSpan.FromMilliseconds(500));
        /// <summary>
        /// Receives every applicationStatus call through DispatchStart; it is built with a 3 second
        /// span.
        /// </summary>
        private DebounceTimer appStatusDebounceTimer = new(TimeSpan.FromSeconds(3));
        /// <summary>
        /// Makes the increment and read of currentPromptRequestId atomic, so concurrent showPrompt
        /// calls each get their own id.
        /// </summary>
        private readonly object currentPromptRequestIdLock = new();
        /// <summary>
        /// Created by the static field initializer. Every static member goes through it, so the
        /// constructor, and with it the server start, has run before any static member reads
        /// Instance.
        /// </summary>
        private static readonly IPC Instance = new IPC();
        /// <summary>
        /// Returned by showPrompt when no prompt handler is registered. It has the same value, -1,
        /// that the request methods return when syncClient is null.
        /// </summary>
        internal const int InvalidRequestId = -1;
        /// <summary>
        /// Last prompt id handed out. It starts at 0, so the first prompt gets 1.
        /// </summary>
        private int currentPromptRequestId = 0;

        /// <summary>
        /// uiServer is the endpoint that is handed this object and starts receiving calls.
        /// syncClient sends this process's requests to the engine. Dispose sets both to null.
        /// </summary>
        private SyncUIIPC.UIServer uiServer;
        private SyncUIIPC.SyncClient syncClient;

        /// <summary>
        /// The outgoing client is created before the server is created and started, so syncClient
        /// is already assigned by the time Start lets incoming calls in.
        /// </summary>
        public IPC() {
            DebugHelper.SkipInDesigner();
            Logger.Info("Starting IPC server");
            syncClient = new(true);
            uiServer = new SyncUIIPC.UIServer(this, true);
            uiServer.Start();
        }

        /// <summary>
        /// Each property reads or replaces one handler on Instance under callbackLocker. The ISync
        /// methods copy the value into a local once and then test that local, so another thread
        /// that clears the handler between the test and the call cannot make them invoke null.
        /// </summary>
        internal static Action EngineReadyCallback {
            get {
                lock (Instance.callbackLocker) {
                    return Instance.engineReadyCallback;
                }
            }
            set {
                lock (Instance.callbackLocker) {
                    Instance.engineReadyCallback = value;
                }
            }
        }

        internal static Action ShowFTUXCallback {
            get {
                lock (Instance.callbackLocker) {
                    return Instance.showFTUXCallback;
                }
            }
            set {
                lock (Instance.callbackLocker) {
                    Instance.showFTUXCallback = value;
                }
            }
        }

        internal static Action<EngineFeatures> UpdateEngineFeaturesCallback {
            get {
                lock (Instance.callbackLocker) {
                    return Instance.updateEngineFeaturesCallback;
                }
            }
            set {
                lock (Instance.callbackLocker) {
                    Instance.updateEngineFeaturesCallback = value;
                }
            }
        }

        internal static Action<OnlineStatus> OnlineStatusCallback {
            get {
                lock (Instance.callbackLocker) {
                    return Instance.onlineStatusCallback;
                }
            }
            set {
                lock (Instance.callbackLocker) {
                    Instance.onlineStatusCallback = value;
                }
            }
        }

        /// <summary>
        /// Returns a value, so lastUsedLoginFlow runs it synchronously through Invoke instead of
        /// queuing it.
        /// </summary>
        internal static Func<string> LastUsedLoginFlowCallback {
            get {
                lock (Instance.callbackLocker) {
                    return Instance.lastUsedLoginFlowCallback;
                }
            }
            set {
                lock (Instance.callbackLocker) {
                    Instance.lastUsedLoginFlowCallback = value;
                }
            }
        }

        internal static Action<LoginStatus> LoginStatusCallback {
            get {
                lock (Instance.callbackLocker) {
                    return Instance.loginStatusCallback;
                }
            }
            set {
                lock (Instance.callbackLocker) {
                    Instance.loginStatusCallback = value;
                }
            }
        }

        internal static Action<ApplicationStatus> ApplicationStatusCallback {
            get {
                lock (Instance.callbackLocker) {
                    return Instance.applicationStatusCallback;
                }
            }
            set {
                lock (Instance.callbackLocker) {
                    Instance.applicationStatusCallback = value;
                }
            }
        }

        internal static Action<ProblemItemCount> ProblemItemsChangedCallback {
            get {
                lock (Instance.callbackLocker) {
                    return Instance.problemItemsChangedCallback;
                }
            }
            set {
                lock (Instance.callbackLocker) {
                    Instance.problemItemsChangedCallback = value;
                }
            }
        }

        /// <summary>
        /// Returns the user's choice. requestFeedback runs it synchronously and translates the
        /// model Feedback back into the engine type.
        /// </summary>
        internal static Func<Feedback.Reason, Feedback> RequestFeedbackCallback {
            get {
                lock (Instance.callbackLocker) {
                    return Instance.requestFeedbackCallback;
                }
            }
            set {
                lock (Instance.callbackLocker) {
                    Instance.requestFeedbackCallback = value;
                }
            }
        }

        internal static Action<FeedbackStatus> SendFeedbackStatusCallback {
            get {
                lock (Instance.callbackLocker) {
                    return Instance.sendFeedbackStatusCallback;
                }
            }
            set {
                lock (Instance.callbackLocker) {
                    Instance.sendFeedbackStatusCallback = value;
                }
            }
        }

        internal static Action<NotificationType, Dictionary<string, string>> ShowNotificationCallback {
            get {
                lock (Instance.callbackLocker) {
                    return Instance.showNotificationCallback;
                }
            }
            set {
                lock (Instance.callbackLocker) {
                    Instance.showNotificationCallback = value;
                }
            }
        }

        /// <summary>
        /// The int argument is the id produced by showPrompt. closePrompt later receives the same
        /// id from the engine.
        /// </summary>
        internal static Action<PromptType, Dictionary<string, string>, int> ShowPromptCallback {
            get {
                lock (Instance.callbackLocker) {
                    return Instance.showPromptCallback;
                }
            }
            set {
                lock (Instance.callbackLocker) {
                    Instance.showPromptCallback = value;
                }
            }
        }

        internal static Action ShowPreferencesCallback {
            get {
                lock (Instance.callbackLocker) {
                    return Instance.showPreferencesCallback;
                }
            }
            set {
                lock (Instance.callbackLocker) {
                    Instance.showPreferencesCallback = value;
                }
            }
        }

        internal static Action ShowAboutDialogCallback {
            get {
                lock (Instance.callbackLocker) {
                    return Instance.showAboutDialogCallback;
                }
            }
            set {
                lock (Instance.callbackLocker) {
                    Instance.showAboutDialogCallback = value;
                }
            }
        }

        internal static Action ShowProblemItemsUICallback {
            get {
                lock (Instance.callbackLocker) {
                    return Instance.showProblemItemsUICallback;
                }
            }
            set {
                lock (Instance.callbackLocker) {
                    Instance.showProblemItemsUICallback = value;
                }
            }
        }

        internal static Action ShowTransfersUICallback {
            get {
                lock (Instance.callbackLocker) {
                    return Instance.showTransfersUICallback;
                }
            }
            set {
                lock (Instance.callbackLocker) {
                    Instance.showTransfersUICallback = value;
                }
            }
        }

        internal static Action ShowSearchUICallback {
            get {
                lock (Instance.callbackLocker) {
                    return Instance.showSearchUICallback;
                }
            }
            set {
                lock (Instance.callbackLocker) {
                    Instance.showSearchUICallback = value;
                }
            }
        }

        internal static Action<string> ShowDesktopAXCenterCallback {
            get {
                lock (Instance.callbackLocker) {
                    return Instance.showDesktopAXCenterCallback;
                }
            }
            set {
                lock (Instance.callbackLocker) {
                    Instance.showDesktopAXCenterCallback = value;
                }
            }
        }

        /// <summary>
        /// Runs synchronously from isUpdateAvailable, whose result falls back to false when this is
        /// null.
        /// </summary>
        internal static Func<bool> IsUpdateAvailableCallback {
            get {
                lock (Instance.callbackLocker) {
                    return Instance.isUpdateAvailableCallback;
                }
            }
            set {
                lock (Instance.callbackLocker) {
                    Instance.isUpdateAvailableCallback = value;
                }
            }
        }

        internal static Action<SyncCleanupProgress> SendSyncCleanupProgressCallback {
            get {
                lock (Instance.callbackLocker) {
                    return Instance.sendSyncCleanupProgressCallback;
                }
            }
            set {
                lock (Instance.callbackLocker) {
                    Instance.sendSyncCleanupProgressCallback = value;
                }
            }
        }

        internal static Action<SearchFolder> SearchFolderCallback {
            get {
                lock (Instance.callbackLocker) {
                    return Instance.searchFolderCallback;
                }
            }
            set {
                lock (Instance.callbackLocker) {
                    Instance.searchFolderCallback = value;
                }
            }
        }

        internal static Action<PromptType, int> ClosePromptCallback {
            get {
                lock (Instance.callbackLocker) {
                    return Instance.closePromptCallback;
                }
            }
            set {
                lock (Instance.callbackLocker) {
                    Instance.closePromptCallback = value;
                }
            }
        }

        /// <summary>
        /// Runs synchronously from getWebView2Version, whose result falls back to string.Empty when
        /// this is null.
        /// </summary>
        internal static Func<string> WebView2VersionCallback {
            get {
                lock(Instance.callbackLocker) {
                    return Instance.webView2VersionCallback;
                }
            }
            set {
                lock(Instance.callbackLocker) {
                    Instance.webView2VersionCallback = value;
                }
            }
        }

        internal static Action<PopoverNotificationType> ShowPopoverNotificationCallback {
            get {
                lock (Instance.callbackLocker) {
                    return Instance.showPopoverNotificationCallback;
                }
            }
            set {
                lock (Instance.callbackLocker) {
                    Instance.showPopoverNotificationCallback = value;
                }
            }
        }

        /// <summary>
        /// Disposes each owned resource and sets its field to null. The null checks make a second
        /// Dispose do nothing. After the call, the static methods that test syncClient for null
        /// return their fallback values.
        /// </summary>
        public void Dispose() {
            if (uiServer != null) {
                uiServer.Dispose();
                uiServer = null;
            }
            if (syncClient != null) {
                syncClient.Dispose();
                syncClient = null;
            }
            if (searchResponseCallbacks != null) {
                searchResponseCallbacks.Dispose();
                searchResponseCallbacks = null;
            }
            if (sysPathResponseCallbacks != null) {
                sysPathResponseCallbacks.Dispose();
                sysPathResponseCallbacks = null;
            }
            if (thumbnailResponseCallbacks != null) {
                thumbnailResponseCallbacks.Dispose();
                thumbnailResponseCallbacks = null;
            }
            if (folderChildrenResponseCallbacks != null) {
                folderChildrenResponseCallbacks.Dispose();
                folderChildrenResponseCallbacks = null;
            }
            if (openFilesResponseCallbacks != null) {
                openFilesResponseCallbacks.Dispose();
                openFilesResponseCallbacks = null;
            }
            if (appStatusDebounceTimer != null) {
                appStatusDebounceTimer.Dispose();
                appStatusDebounceTimer = null;
            }
        }

        /// <summary>
        /// Queues the engine-ready handler on the UI thread and returns at once, so the engine call
        /// does not wait for UI work.
        /// </summary>
        void ISync.engineReady() {
            SafeUIDispatcher.BeginInvoke(EngineReadyCallback);
        }

        void ISync.showFTUX() {
            SafeUIDispatcher.BeginInvoke(ShowFTUXCallback);
        }

        /// <summary>
        /// Only logs a warning. The engine gets no action from this process for this call.
        /// </summary>
        void ISync.waitForConfiguredVolumeMounted() {
            Logger.Warning("waitForConfiguredVolumeMounted should not be called on Windows");
        }

        /// <summary>
        /// The engine status is converted to the model enum only when a handler exists. The array
        /// holds the handler's arguments in parameter order.
        /// </summary>
        void ISync.onlineStatus(BelleLin.OnlineStatus onlineStatus) {
            Logger.Info($"status: {onlineStatus}");
            Action<OnlineStatus> callback = OnlineStatusCallback;
            if (callback != null) {
                OnlineStatus status = Enums.Convert(onlineStatus);
                Logger.Info($"dispatch status: {status}");
                SafeUIDispatcher.BeginInvoke(callback, [status]);
            }
        }

        void ISync.loginStatus(BelleLin.LoginStatus loginStatus) {
            Logger.Info($"status: {loginStatus}");
            Action<LoginStatus> callback = LoginStatusCallback;
            if (callback != null) {
                LoginStatus status = Enums.Convert(loginStatus);
                Logger.Info($"dispatch status: {status}");
                SafeUIDispatcher.BeginInvoke(callback, [status]);
            }
        }

        /// <summary>
        /// The engine waits for a string here, so the handler runs through Invoke and the local
        /// flow is read after Invoke returns. That read relies on Invoke running the delegate
        /// before it returns. Without a handler, string.Empty is returned.
        /// </summary>
        string ISync.lastUsedLoginFlow() {
            Logger.Enter();
            var callback = LastUsedLoginFlowCallback;
            if (callback != null) {
                var flow = string.Empty;
                SafeUIDispatcher.Invoke((Action)(() => {
                    flow = callback();
                }));
                Logger.Info("LastLoginFlow: " + flow);
                return flow;
            }
            return string.Empty;
        }

        /// <summary>
        /// Each status goes to appStatusDebounceTimer rather than straight to the UI. The handler
        /// is read inside the lambda, so the handler registered when the timer runs it is the one
        /// used, and a null handler at that moment drops the status. DebounceTimer decides which of
        /// several quickly repeated statuses is delivered.
        /// </summary>
        void ISync.applicationStatus(BelleLin.ApplicationStatus applicationStatus) {
            Logger.Info($"status: {applicationStatus}");
            appStatusDebounceTimer.DispatchStart(() => {
                Action<ApplicationStatus> callback = ApplicationStatusCallback;
                if (callback != null) {
                    ApplicationStatus status = Enums.Convert(applicationStatus);
                    Logger.Info($"status: {status}");
                    callback(status);
                }
            });
        }

        /// <summary>
        /// Only logs the code and the result count. Recents results are not passed to any handler.
        /// </summary>
        void ISync.recentsResponse(Int32 requestId, BelleLin.RecentsResults recentsResults) {
            Logger.Info($"request id: {requestId}, code: {recentsResults.Code}, count: {recentsResults.Results.Count}");
        }

        void ISync.showPreferences() {
            Logger.Enter();
            Action callback = ShowPreferencesCallback;
            if (callback != null) {
                Logger.Info("dispatch");
                SafeUIDispatcher.BeginInvoke(callback);
            }
        }

        /// <summary>
        /// Builds the local path by joining MilarenRootPath with each segment of folder.Path and
        /// then folder.Name. For example, root C:\Root with Path [A, B] and Name C gives
        /// C:\Root\A\B\C. Path.Combine starts over from any segment that is itself rooted.
        /// </summary>
        void ISync.searchInFolder(BelleLin.ItemInfo folder) {
            Logger.Info($"folder id: {folder.Id}, name: {folder.Name}");
            var callback = SearchFolderCallback;
            if (callback != null) {
                var rootPath = EngineFeatures.Features.MilarenRootPath;
                foreach (var p in folder.Path) {
                    rootPath = System.IO.Path.Combine(rootPath, p);
                }
                rootPath = System.IO.Path.Combine(rootPath, folder.Name);
                // The model SearchFolder pairs the engine's folder id with the joined path, and
                // the search UI handler receives it.
                var searchFolder = new SearchFolder(new ItemIdentifier(folder.Id), rootPath);
                Logger.Info($"folder id: {searchFolder.ID}, path: {searchFolder.SysPath}");
                SafeUIDispatcher.BeginInvoke(callback, [searchFolder]);
            }
        }

        /// <summary>
        /// Decides whether the pending search stays registered. A successful response with results
        /// uses GetCallback, which leaves the entry in place for later pages requested through
        /// SearchMore. A successful response with no results, or an error code, uses PopCallback
        /// and ends the search. Any other code removes the entry and then throws
        /// InvalidEnumArgumentException.
        /// </summary>
        void ISync.searchResponse(Int32 requestId, BelleLin.SearchResults searchResults) {
            Logger.Info($"request id: {requestId}, code: {searchResults.Code}, count: {searchResults.Results.Count}");
            Action<int, MilarenItemRequestReturnCode, IEnumerable<SearchResultItem>>? callback;
            var code = Enums.Convert(searchResults.Code);
            switch (code) {
            case MilarenItemRequestReturnCode.Success:
                if (searchResults.Results == null || searchResults.Results.Count == 0) {
                    callback = searchResponseCallbacks.PopCallback(requestId);
                } else {
                    callback = searchResponseCallbacks.GetCallback(requestId);
                }
                break;
            case MilarenItemRequestReturnCode.ErrTimeout:
            case MilarenItemRequestReturnCode.ErrOther:
            case MilarenItemRequestReturnCode.ErrOffline:
                callback = searchResponseCallbacks.PopCallback(requestId);
                break;
            default:
                searchResponseCallbacks.PopCallback(requestId);
                throw new System.ComponentModel.InvalidEnumArgumentException();
            }
            // A null callback means the entry was removed by CancelSearch, ended by an earlier
            // response, or never found, so the response is only logged.
            if (callback == null) {
                Logger.Info($"No callback found - request id: {requestId}");
            } else {
                // Select is deferred: the SearchResultItem projection runs when the UI handler
                // enumerates item, not here. The hidden flag is true only for HiddenState.Hidden,
                // so Mixed counts as not hidden in search results.
                var item = searchResults.Results.Select(x => new SearchResultItem(
                    new ItemIdentifier(x.Id),
                    x.Name,
                    x.ParentName,
                    x.Path,
                    x.PathIds.Select(id => new ItemIdentifier(id)).ToList(),
                    x.ParentId,
                    x.CreatedAt,
                    x.ModifiedAt,
                    x.Size,
                    x.OwnerName,
                    x.CreatorName,
                    x.ModifierName,
                    (x.HiddenState == BelleLin.HiddenState.Hidden),
                    x.AccessibleViaSharedLink));
                Logger.Info($"dispatch request id: {requestId}, code: {code}");
                // Queues the callback with the request id, the converted code and the lazy result
                // sequence, in the order of the callback's parameters.
                SafeUIDispatcher.BeginInvoke(callback, [requestId, code, item]);
            }
        }

        /// <summary>
        /// A system-path lookup gets exactly one answer, so the entry is popped without condition.
        /// The path is passed through unchanged, together with the converted code.
        /// </summary>
        void ISync.sysPathResponse(Int32 requestId, String sysPath, BelleLin.ShellReturnCode shellReturnCode) {
            Logger.Info($"request id: {requestId}, sysPath: '{sysPath}', code: {shellReturnCode}");
            var callback = sysPathResponseCallbacks.PopCallback(requestId);
            if (callback == null) {
                Logger.Info($"No callback found - request id: {requestId}");
            } else {
                ShellReturnCode code = Enums.Convert(shellReturnCode);
                Logger.Info($"dispatch request id: {requestId}, path: '{sysPath}', code: {code}");
                SafeUIDispatcher.BeginInvoke(callback, [requestId, sysPath, code]);
            }
        }

        /// <summary>
        /// Pops the entry without condition, as sysPathResponse does. thumbnail.Length is read for
        /// logging before anything else, so thumbnail must not be null here.
        /// </summary>
        void ISync.thumbnailResponse(Int32 requestId, Byte[] thumbnail, BelleLin.ThumbnailRequestReturnCode returnCode) {
            Logger.Info($"request id: {requestId}, thumbnail size: '{thumbnail.Length}', code: {returnCode}");
            var callback = thumbnailResponseCallbacks.PopCallback(requestId);
            if (callback == null) {
                Logger.Info($"No callback found - request id: {requestId}");
            } else {
                ThumbnailReturnCode code = Enums.Convert(returnCode);
                Logger.Info($"dispatch request id: {requestId}, thumbnail size: '{thumbnail.Length}', code: {code}");
                SafeUIDispatcher.BeginInvoke(callback, [requestId, thumbnail, code]);
            }
        }

        /// <summary>
        /// Both null checks return before PopCallback, so a malformed response leaves the request
        /// registered. The caller then hears only through the timeout action registered in
        /// GetFolderChildren.
        /// </summary>
        void ISync.folderChildrenResponse(Int32 requestId, BelleLin.FolderChildrenResults folderChildrenResults) {
            Logger.Info($"request id: {requestId}, return code: {folderChildrenResults?.Code}, result count: {folderChildrenResults?.Results?.Count}");
            if (folderChildrenResults == null) {
                Logger.Error($"Unexpected response folderChildrenResponse(null) - request id: {requestId}");
                return;
            }
            if (folderChildrenResults.Results == null) {
                Logger.Error($"Unexpected response folderChildrenResponse(.results: null) - request id: {requestId}");
                return;
            }

            var callback = folderChildrenResponseCallbacks.PopCallback(requestId);
            if (callback == null) {
                Logger.Info($"No callback found - request id: {requestId}");
                return;
            }
            // The fourth constructor argument is PathIds.Count + 1; for example, an item whose
            // PathIds holds 2 ids gets 3. The hidden state becomes true, false or null through
            // ConvertHiddenStateToNullableBool.
            IEnumerable<FolderTreeViewItem> folders = folderChildrenResults.Results.Select(folderChild =>
                new FolderTreeViewItem(new ItemIdentifier(folderChild.Id),
                                       folderChild.Name,
                                       ConvertHiddenStateToNullableBool(folderChild.HiddenState),
                                       folderChild.PathIds.Count + 1,
                                       folderChild.IsMFO));
            var returnCode = Enums.Convert(folderChildrenResults.Code);
            Logger.Info($"dispatch request id: {requestId}, return code: {returnCode}");
            // ToList materializes the projection here, so the handler receives a finished list.
            // FolderFetchRequired is passed as the final Boolean.
            SafeUIDispatcher.BeginInvoke(callback, [requestId, returnCode, folders.ToList(), folderChildrenResults.FolderFetchRequired]);
        }

        /// <summary>
        /// Three-way mapping for the folder tree: Hidden gives true, Mixed gives null and NotHidden
        /// gives false. Any other value also gives false.
        /// </summary>
        private static bool? ConvertHiddenStateToNullableBool(BelleLin.HiddenState hiddenState) {
            switch (hiddenState) {
                case BelleLin.HiddenState.Hidden:
                    return true;
                case BelleLin.HiddenState.Mixed:
                    return null;
                case BelleLin.HiddenState.NotHidden:
                    return false;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Pops the entry first. Each engine OpenFile is then projected to the model type, keeping
        /// SysPath and AppName. The projection is deferred until the handler enumerates results.
        /// openFiles must not be null, because its Count is logged first.
        /// </summary>
        void ISync.openFilesResponse(Int32 requestId, List<BelleLin.OpenFile> openFiles) {
            Logger.Info($"request id: {requestId}, count: {openFiles.Count}");
            var callback = openFilesResponseCallbacks.PopCallback(requestId);
            if (callback == null) {
                Logger.Info($"No callback found - request id: {requestId}");
            } else {
                var results = openFiles.Select(x => new OpenFile(x.SysPath, x.AppName));
                Logger.Info($"dispatch request id: {requestId}");
                SafeUIDispatcher.BeginInvoke(callback, [requestId, results]);
            }
        }

        /// <summary>
        /// Copies the All and LocalOnly counts into a new model ProblemItemCount before queuing, so
        /// the UI receives a model object built from the two values rather than the engine's
        /// instance.
        /// </summary>
        void ISync.problemItemsChanged(BelleLin.ProblemItemCount problemItemCount) {
            Logger.Enter();
            Action<ProblemItemCount> callback = ProblemItemsChangedCallback;
            if (callback != null) {
                Logger.Info($"dispatch - count all: {problemItemCount.All}, count local only: {problemItemCount.LocalOnly}");
                SafeUIDispatcher.BeginInvoke(callback, [new ProblemItemCount(problemItemCount.All, problemItemCount.LocalOnly)]);
            }
        }

        /// <summary>
        /// Runs the feedback handler synchronously because the engine waits for the answer.
        /// PreserveUnsyncedItems is sent back as the engine's CheckboxChecked.
        /// </summary>
        BelleLin.Feedback ISync.requestFeedback(BelleLin.SendFeedbackReason reason) {
            Logger.Info($"reason: {reason}");
            var callback = RequestFeedbackCallback;
            if (callback != null) {
                var lReason = Feedback.Enums.Convert(reason);
                Logger.Info($"dispatch reason: {lReason}");
                // The as cast yields null when the handler returns null or something that is not a
                // Feedback. Either case falls through to a default-constructed engine Feedback.
                var feedback = SafeUIDispatcher.Invoke(callback, [lReason]) as Feedback;
                if (feedback != null) {
                    Logger.Info($"Return send logs: {feedback.SendLogs}, preserved items: {feedback.PreserveUnsyncedItems}, reset: {feedback.Reset}, logout: {feedback.Logout}");
                    return new BelleLin.Feedback {
                        SendLogs = feedback.SendLogs,
                        CheckboxChecked = feedback.PreserveUnsyncedItems,
                        Reset = feedback.Reset,
                        Logout = feedback.Logout
                    };
                }
            }
            Logger.Info("Return empty feedback");
            return new BelleLin.Feedback();
        }

        /// <summary>
        /// Wraps the converted status code, the progress and the file path in a model
        /// FeedbackStatus and queues it for the handler.
        /// </summary>
        void ISync.sendFeedbackStatus(BelleLin.SendFeedbackInfo info) {
            Logger.Info($"status: {info.Status}, progress: {info.Progress}, file path: {info.FilePath}");
            Action<FeedbackStatus> callback = SendFeedbackStatusCallback;
            if (callback != null) {
                var lInfo = new FeedbackStatus(FeedbackStatus.Enums.Convert(info.Status), info.Progress, info.FilePath);
                Logger.Info($"dispatch status: {lInfo.StatusCode}, progress: {lInfo.Progress}, file path: '{lInfo.FilePath}'");
                SafeUIDispatcher.BeginInvoke(callback, [lInfo]);
            }
        }

        /// <summary>
        /// Only the notification type is converted. The data dictionary itself is handed to the
        /// handler.
        /// </summary>
        void ISync.showNotification(BelleLin.NotificationType notificationType, Dictionary<String, String> data) {
            Logger.Info($"type: {notificationType}, data: {data.ToDebugString()}");
            Action<NotificationType, Dictionary<string, string>> callback = ShowNotificationCallback;
            if (callback != null) {
                var lNotificationType = Enums.Convert(notificationType);
                Logger.Info($"dispatch type: {lNotificationType}, data: {data.ToDebugString()}");
                SafeUIDispatcher.BeginInvoke(callback, [lNotificationType, data]);
            }
        }

        /// <summary>
        /// Returns an id that the engine later uses to refer to this prompt. When no handler is
        /// registered it returns InvalidRequestId (-1) without touching the counter. The logs use
        /// ToSanitizedDebugString for the prompt data.
        /// </summary>
        Int32 ISync.showPrompt(BelleLin.PromptType promptType, Dictionary<String, String> data) {
            Logger.Info($"type: {promptType}, data: {data.ToSanitizedDebugString()}");
            Action<PromptType, Dictionary<string, string>, int> callback = ShowPromptCallback;
            if (callback == null) {
                return InvalidRequestId;
            }

            // Increment, dispatch and return all happen under the lock. Two concurrent prompts
            // therefore get 1 and 2, never the same value, and each handler call carries the same
            // id that its engine caller receives.
            lock(currentPromptRequestIdLock) {
                currentPromptRequestId++;
                var lPromptType = Enums.Convert(promptType);
                Logger.Info($"dispatch type: {lPromptType}, data: {data.ToSanitizedDebugString()}, request id: {currentPromptRequestId}");
                SafeUIDispatcher.BeginInvoke(callback, [lPromptType, data, currentPromptRequestId]);
                return currentPromptRequestId;
            }
        }

        /// <summary>
        /// Turns each requested string id into localized resource text on the UI thread and waits
        /// with Invoke, so result is complete when it is returned. An id with no case raises
        /// InvalidEnumArgumentException inside the delegate. A repeated id makes Dictionary.Add
        /// throw ArgumentException.
        /// </summary>
        Dictionary<BelleLin.StringID, string> ISync.getStrings(List<BelleLin.StringID> stringIds) {
            Logger.Info("list: " + string.Join(",", stringIds));

            var result = new Dictionary<BelleLin.StringID, string>();
            SafeUIDispatcher.Invoke((Action)(() => {
                Logger.Info("list: " + string.Join(",", stringIds));
                foreach (var stringId in stringIds) {
                    string str;
                    switch (stringId) {
                        case BelleLin.StringID.CopyMilarenLink:
                        str = Properties.Resources.ContextMenuCopyMilarenLink;
                        break;

                        case BelleLin.StringID.EmailSharedLink:
                        str = Properties.Resources.ContextMenuEmailSharedLink;
                        break;

                        case BelleLin.StringID.ViewOnMilaren:
                        // Fills the ContextMenuViewOnMilaren format with the WebsiteName resource.
                        str = Properties.Resources.ContextMenuViewOnMilaren.SafeFormat(Properties.Resources.WebsiteName);
                        break;

                        case BelleLin.StringID.ManageCollaborators:
                        str = Properties.Resources.ContextMenuManageCollaborators;
                        break;

                        case BelleLin.StringID.Lock:
                        str = Properties.Resources.ContextMenuLock;
                        break;

                        case BelleLin.StringID.Unlock:
                        str = Properties.Resources.ContextMenuUnlock;
                        break;

                        case BelleLin.StringID.MarkForOffline:
                        str = Properties.Resources.ContextMenuMFO;
                        break;

                        case BelleLin.StringID.UnmarkForOffline:
                        str = Properties.Resources.ContextMenuUnMFO;
                        break;

                        // The two create entries share ContextMenuCreateMilarenFile and differ
                        // only in the literal name filled into the format.
                        case BelleLin.StringID.CreateMilarenNote:
                        str = Properties.Resources.ContextMenuCreateMilarenFile;
                        str = str.SafeFormat("Milaren Note");
                        break;

                        case BelleLin.StringID.CreateMilarenCanvas:
                        str = Properties.Resources.ContextMenuCreateMilarenFile;
                        str = str.SafeFormat("Milaren Canvas");
                        break;

                        case BelleLin.StringID.IgnoredFileMessage:
                        str = Properties.Resources.ContextMenuIgnoredFile;
                        break;

                        case BelleLin.StringID.ProblemFriendlyMessage:
                        str = Properties.Resources.ContextMenuProblemFile;
                        break;

                        case BelleLin.StringID.SyncStatus:
                        str = Properties.Resources.ContextMenuSyncStatus;
                        break;

                        case BelleLin.StringID.ShareViaSharedLinks:
                        str = Properties.Resources.ContextMenuShare;
                        break;

                        case BelleLin.StringID.SearchInFolder:
                        str = Properties.Resources.ContextMenuSearchFolder;
                        break;

                        case BelleLin.StringID.RefreshFile:
                        str = Properties.Resources.ContextMenuRefreshFile;
                        break;

                        case BelleLin.StringID.RefreshFolder:
                        str = Properties.Resources.ContextMenuRefreshFolder;
                        break;

                        case BelleLin.StringID.Preferences:
                        str = Properties.Resources.ContextMenuPreferences;
                        break;

                        case BelleLin.StringID.RalleLinArchiveName:
                        str = Properties.Resources.RalleLinArchiveName;
                        break;

                        case BelleLin.StringID.SendToMilarenSignMessage:
                        str = Properties.Resources.ContextMenuSendToMilarenSign;
                        break;

                        case BelleLin.StringID.AskMilarenAI:
                        // Both AI entries fill their format with the MilarenAIFeatureName resource
                        // rather than a literal.
                        str = Properties.Resources.ContextMenuAskMilarenAI.SafeFormat(Properties.Resources.MilarenAIFeatureName);
                        break;

                        case BelleLin.StringID.HideFolder:
                        str = Properties.Resources.ContextMenuHideFolder;
                        break;

                        case BelleLin.StringID.HideFile:
                        str = Properties.Resources.ContextMenuHideFile;
                        break;

                        case BelleLin.StringID.HideContent:
                        str = Properties.Resources.ContextMenuHideContent;
                        break;

                        case BelleLin.StringID.SummarizeWithMilarenAI:
                        str = Properties.Resources.ContextMenuSummarizeWithMilarenAI.SafeFormat(Properties.Resources.MilarenAIFeatureName);
                        break;

                        // The four open-with entries share the ContextMenuOpenWith format and
                        // differ only in the application name filled in.
                        case BelleLin.StringID.OpenWithClaudeCode:
                        str = Properties.Resources.ContextMenuOpenWith.SafeFormat("Claude Code");
                        break;
                        
                        case BelleLin.StringID.OpenWithClaudeCowork:
                        str = Properties.Resources.ContextMenuOpenWith.SafeFormat("Claude Cowork");
                        break;

                        case BelleLin.StringID.OpenWithCursor:
                        str = Properties.Resources.ContextMenuOpenWith.SafeFormat("Cursor");
                        break;

                        case BelleLin.StringID.OpenWithChatGPT:
                        str = Properties.Resources.ContextMenuOpenWith.SafeFormat("ChatGPT");
                        break;

                        default:
                        throw new System.ComponentModel.InvalidEnumArgumentException();
                    }
                    result.Add(stringId, str);
                }
            }));
            return result;
        }

        /// <summary>
        /// Asks the UI synchronously and reads updateAvailable after Invoke returns. Without a
        /// handler it returns false.
        /// </summary>
        bool ISync.isUpdateAvailable() {
            Logger.Enter();
            var callback = IsUpdateAvailableCallback;
            if (callback != null) {
                Logger.Info("dispatch");
                var updateAvailable = false;
                SafeUIDispatcher.Invoke((Action)(() => {
                    updateAvailable = callback();
                }));
                Logger.Info($"updateAvailable: {updateAvailable}");
                return updateAvailable;
            }
            Logger.Info("Return empty status");
            return false;
        }

        /// <summary>
        /// States other than InProgress reach the handler whenever one exists. An InProgress update
        /// also needs syncCleanupCooldown.Check to approve the key nameof(SyncCleanupProgress). The
        /// &amp;&amp; and || short-circuit, so Check is called only for InProgress updates and only
        /// when a handler exists.
        /// </summary>
        void ISync.sendSyncCleanupProgress(BelleLin.SyncCleanupProgress progress) {
            Logger.Info($"state: {progress.State}, count: {progress.NumberOfFilesChecked}, total: {progress.TotalNumberOfFilesChecked}");
            Action<SyncCleanupProgress> callback = SendSyncCleanupProgressCallback;
            if (callback != null && (progress.State != BelleLin.SyncCleanupState.InProgress ||
                                     syncCleanupCooldown.Check(nameof(SyncCleanupProgress)))) {
                // FreedBytes becomes the model's Bytes, and the two file counts become Count and
                // Total.
                var lProgress = new SyncCleanupProgress(SyncCleanupProgress.Enums.Convert(progress.State), progress.NumberOfFilesChecked, progress.TotalNumberOfFilesChecked, progress.FreedBytes);
                Logger.Info($"dispatch state: {lProgress.State}, count: {lProgress.Count}, total: {lProgress.Total}, bytes: {lProgress.Bytes}");
                SafeUIDispatcher.BeginInvoke(callback, [lProgress]);
            }
        }

        /// <summary>
        /// requestId is the value that showPrompt returned for the prompt to close. It is passed
        /// through unchanged next to the converted prompt type.
        /// </summary>
        void ISync.closePrompt(BelleLin.PromptType promptType, Int32 requestId) {
            Logger.Info($"type: {promptType}, requestId: {requestId}");
            Action<PromptType, int> callback = ClosePromptCallback;
            if (callback != null) {
                var lPromptType = Enums.Convert(promptType);
                Logger.Info($"dispatch type: {lPromptType}, data: {requestId}");
                SafeUIDispatcher.BeginInvoke(callback, [lPromptType, requestId]);
            }
        }

        /// <summary>
        /// Same synchronous pattern as lastUsedLoginFlow: the version is read after Invoke, and
        /// string.Empty is returned without a handler.
        /// </summary>
        string ISync.getWebView2Version()
        {
            Logger.Enter();

            var callback = WebView2VersionCallback;
            if (callback != null) {
                Logger.Info("dispatch WebView2VersionCallback");
                var version = string.Empty;
                SafeUIDispatcher.Invoke((Action)(() => {
                    version = callback();
                }));
                Logger.Info("WebView2 version: " + version);
                return version;
            }
            Logger.Info("Return empty string");
            return string.Empty;
        }

        /// <summary>
        /// Reads the handler through the locked property and lets UpdateEngineFeatures build and
        /// queue the model EngineFeatures.
        /// </summary>
        void ISync.updateFeatureFlips(BelleLin.EngineFeatures features) {
            Logger.Info($"Updating Engine Features... (mfo enabled: {features.MfoEnabled})");
            UpdateEngineFeatures(features, UpdateEngineFeaturesCallback);
        }

        void ISync.showAboutDialog() {
            Logger.Enter();
            Action callback = ShowAboutDialogCallback;
            if (callback != null) {
                Logger.Info("dispatch");
                SafeUIDispatcher.BeginInvoke(callback);
            }
        }

        /// <summary>
        /// The handlers for the about dialog, problem items, transfers and search are queued
        /// without arguments and skipped when null.
        /// </summary>
        void ISync.showSylaRioProblemItems() {
            Logger.Enter();
            Action callback = ShowProblemItemsUICallback;
            if (callback != null) {
                Logger.Info("dispatch");
                SafeUIDispatcher.BeginInvoke(callback);
            }
        }

        void ISync.showTransfers() {
            Logger.Enter();
            Action callback = ShowTransfersUICallback;
            if (callback != null) {
                Logger.Info("dispatch");
                SafeUIDispatcher.BeginInvoke(callback);
            }
        }

        void ISync.showSylaRioSearch() {
            Logger.Enter();
            var callback = showSearchUICallback;
            if (callback != null) {
                Logger.Info("dispatch");
                SafeUIDispatcher.BeginInvoke(callback);
            }
        }

        /// <summary>
        /// Shared conversion step. Nothing is built or queued when callback is null.
        /// </summary>
        private static void UpdateEngineFeatures(BelleLin.EngineFeatures features, Action<EngineFeatures> callback) {
            if (callback != null) {
                var lFeatures = new EngineFeatures(features);
                Logger.Info($"features: {lFeatures}");
                SafeUIDispatcher.BeginInvoke(callback, [lFeatures]);
            }
        }

        /// <summary>
        /// Converts the popover type to the model enum and queues it. PopoverClosed is the separate
        /// outgoing call for the reverse direction.
        /// </summary>
        void ISync.showPopoverNotification(BelleLin.PopoverNotificationType popoverNotificationType) {
            Logger.Info($"showPopoverNotification: {popoverNotificationType}");
            Action<PopoverNotificationType> callback = ShowPopoverNotificationCallback;
            if (callback != null) {
                var lPopoverNotificationType = Enums.Convert(popoverNotificationType);
                Logger.Info($"showPopoverNotification dispatch type: {lPopoverNotificationType}");
                SafeUIDispatcher.BeginInvoke(callback, [lPopoverNotificationType]);
            }
        }

        /// <summary>
        /// contextQuery is passed to the handler as received.
        /// </summary>
        void ISync.showDesktopAXCenter(string contextQuery) {
            Logger.Info($"contextQuery: {contextQuery}");
            var callback = ShowDesktopAXCenterCallback;
            if (callback != null) {
                Logger.Info("dispatch");
                SafeUIDispatcher.BeginInvoke(callback, [contextQuery]);
            }
        }

        /// <summary>
        /// Only logs. Neither the state nor the error code is acted on.
        /// </summary>
        void ISync.folderSyncStateChanged(BelleLin.KnownFolderSyncState state, BelleLin.KnownFolderSyncErrorCode errorCode){
            Logger.Warning($"folderSyncStateChanged should not be called on Windows. state: {state}, errorCode: {errorCode}");
        }

        /// <summary>
        /// Disposes the shared instance. Afterwards syncClient is null, and the static methods that
        /// check it fall back to their defaults.
        /// </summary>
        internal static void Shutdown() {
            Instance.Dispose();
        }

        /// <summary>
        /// Converts the model QuitReason for the engine. Nothing is sent once syncClient is null.
        /// </summary>
        internal static void Quit(QuitReason reason) {
            Logger.Info($"reason: {reason}");
            Instance.syncClient?.Quit(Enums.Convert(reason));
        }

        /// <summary>
        /// Starts a search and returns the engine's request id, or -1 without a client. A null
        /// searchFolder means the root item with an empty path.
        /// </summary>
        internal static int Search(string searchTerm, SearchFolder? searchFolder, int maxResults, Action<int, MilarenItemRequestReturnCode, IEnumerable<SearchResultItem>> callback) {
            searchFolder = searchFolder ?? new SearchFolder(ItemIdentifierModel.MilarenRoot, string.Empty);
            Logger.Info($"search term: '{searchTerm}', search folder: {searchFolder.Name}({searchFolder.ID}), max results: {maxResults}");
            if (Instance.syncClient == null) {
                Logger.Info("IPC client is null");
                return -1;
            }

            var searchRequestId = 0;
            // RegisterCallback receives a lambda that sends the request and stores the id in
            // searchRequestId. The value returned below is that id only if RegisterCallback runs
            // the lambda before it returns; otherwise it is 0. The timeout argument is null for
            // searches.
            Instance.searchResponseCallbacks.RegisterCallback(() => searchRequestId = Instance.syncClient.Search(searchTerm, ItemIdentifierModel.Convert(searchFolder.ID), maxResults)
                , callback
                , null);
            Logger.Info($"request id: {searchRequestId}");
            return searchRequestId;
        }

        /// <summary>
        /// Asks for more results of a live search. It returns false when the id is no longer in the
        /// table, meaning the search ended, was cancelled or is unknown.
        /// </summary>
        internal static bool SearchMore(int requestId, int maxResults) {
            Logger.Info($"request id: {requestId}, max results: {maxResults}");

            if (!Instance.searchResponseCallbacks.IsRegistered(requestId)) {
                Logger.Info("request id no longer tracked");
                return false;
            }

            // If the engine refuses, the entry is removed as well, so any later response for that
            // id finds no callback and is dropped.
            var accepted = Instance.syncClient.SearchMore(requestId, maxResults);
            if (!accepted) {
                Logger.Info("search more rejected by engine");
                Instance.searchResponseCallbacks.PopCallback(requestId);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Removing the entry is all that cancelling needs: later searchResponse calls for this id
        /// find no callback and are only logged.
        /// </summary>
        internal static void CancelSearch(int requestId) {
            Logger.Info($"request id: {requestId}");
            Instance.searchResponseCallbacks.PopCallback(requestId);
        }

        /// <summary>
        /// Synchronous lookup of an item id by local path. Without a client it returns an
        /// identifier with an empty id, the File type and the Local file system.
        /// </summary>
        internal static ItemIdentifier ItemIdentifier(string sysPath) {
            Logger.Info($"path: '{sysPath}'");
            if (Instance.syncClient == null) {
                Logger.Info("IPC client is null");
                return new ItemIdentifier(string.Empty, ItemIdentifierModel.ItemType.File, ItemIdentifierModel.FileSystem.Local);
            }
            return new ItemIdentifier(Instance.syncClient.ItemIdentifier(sysPath).Id);
        }

        /// <summary>
        /// Returns the request id, or -1 without a client; OpenItem and ShowItem test for exactly
        /// -1. Like Search, the id comes from the lambda that RegisterCallback runs.
        /// </summary>
        internal static int SysPath(ItemIdentifier id, Action<int, string, ShellReturnCode> callback) {
            Logger.Info($"id: {id}");
            if (Instance.syncClient == null) {
                Logger.Info("IPC client is null");
                return -1;
            }

            var sysPathRequestId = 0;
            Instance.sysPathResponseCallbacks.RegisterCallback(() => sysPathRequestId = Instance.syncClient.SysPath(ItemIdentifierModel.Convert(id))
                , callback
                , (int requestId) => {
                    Logger.Info($"Timeout - request id: {requestId}, id: {id}");
                    SafeUIDispatcher.BeginInvoke(callback, [requestId, string.Empty, ShellReturnCode.ErrTimeout]);
                });
            Logger.Info($"request id: {sysPathRequestId}");
            return sysPathRequestId;
        }

        /// <summary>
        /// Same pattern as SysPath. A timed-out thumbnail arrives as a null byte array with
        /// ErrTimeout, so callbacks have to accept null bytes.
        /// </summary>
        internal static int Thumbnail(ItemIdentifier id, int size, Action<int, byte[], ThumbnailReturnCode> callback) {
            Logger.Info($"id: {id}, size: {size}");
            if (Instance.syncClient == null) {
                Logger.Info("IPC client is null");
                return -1;
            }

            var thumbnailRequestId = 0;
            Instance.thumbnailResponseCallbacks.RegisterCallback(() => thumbnailRequestId = Instance.syncClient.Thumbnail(ItemIdentifierModel.Convert(id), size)
                , callback
                , (int requestId) => {
                    Logger.Info($"Timeout - request id: {requestId}, id: {id}");
                    SafeUIDispatcher.BeginInvoke(callback, [requestId, null, ThumbnailReturnCode.ErrTimeout]);
                });
            Logger.Info($"request id: {thumbnailRequestId}");
            return thumbnailRequestId;
        }

        /// <summary>
        /// Same pattern again. On timeout the callback gets ErrTimeout, an empty list and false for
        /// the fetch-required flag. FolderChildrenResponseTimeout sets how long the table waits.
        /// </summary>
        internal static int GetFolderChildren(ItemIdentifier id, Action<int, FolderChildrenReturnCode, IEnumerable<FolderTreeViewItem>, Boolean> callback) {
            Logger.Info($"id: {id}");
            if (Instance.syncClient == null) {
                Logger.Info("IPC client is null");
                return -1;
            }

            var getFolderChildrenRequestId = 0;
            Instance.folderChildrenResponseCallbacks.RegisterCallback(() => getFolderChildrenRequestId = Instance.syncClient.GetFolderChildren(ItemIdentifierModel.Convert(id))
                , callback
                , (int requestId) => {
                    Logger.Info($"Timeout - request id: {requestId}, id: {id}");
                    SafeUIDispatcher.BeginInvoke(callback, [requestId, FolderChildrenReturnCode.ErrTimeout, new List<FolderTreeViewItem>(), false]);
                });
            Logger.Info($"request id: {getFolderChildrenRequestId}");
            return getFolderChildrenRequestId;
        }

        /// <summary>
        /// Passes the three lists through unchanged and sends nothing without a client. Count is
        /// read from each list for logging, so none of them may be null.
        /// </summary>
        internal static void WriteHiddenStates(List<BelleLin.ItemIdentifier> itemsToHide, List<BelleLin.ItemIdentifier> newMixedItems, List<BelleLin.ItemIdentifier> itemsToUnhide) {
            Logger.Info($"items to hide: {itemsToHide.Count}, items to mark as mixed: {newMixedItems.Count}, items to unhide: {itemsToUnhide.Count}");
            Instance.syncClient?.WriteHiddenStates(itemsToHide, newMixedItems, itemsToUnhide);
        }

        /// <summary>
        /// Takes the same three lists but sends them through the engine's
        /// WriteHiddenStatesSyncNoMetrics call.
        /// </summary>
        internal static void WriteHiddenStatesSyncNoMetrics(List<BelleLin.ItemIdentifier> itemsToHide, List<BelleLin.ItemIdentifier> newMixedItems, List<BelleLin.ItemIdentifier> itemsToUnhide) {
            Logger.Info($"items to hide: {itemsToHide.Count}, items to mark as mixed: {newMixedItems.Count}, items to unhide: {itemsToUnhide.Count}");
            Instance.syncClient?.WriteHiddenStatesSyncNoMetrics(itemsToHide, newMixedItems, itemsToUnhide);
        }

        /// <summary>
        /// Returns null without a client; otherwise it returns the engine's dictionary for the
        /// given ids.
        /// </summary>
        internal static Dictionary<String, Int32>? GetHiddenStates(List<BelleLin.ItemIdentifier> itemIds) {
            Logger.Info($"Getting hidden states for items -- total: {itemIds.Count}");
            return Instance.syncClient?.GetHiddenStates(itemIds);
        }
        /// <summary>
        /// Lists open files in the 1 second window of openFilesResponseCallbacks. A timeout
        /// delivers null instead of a sequence, so the callback has to handle null.
        /// </summary>
        internal static int OpenFiles(Action<int, IEnumerable<OpenFile>> callback) {
            Logger.Enter();
            if (Instance.syncClient == null) {
                Logger.Info("IPC client is null");
                return -1;
            }

            var openFilesRequestId = 0;
            Instance.openFilesResponseCallbacks.RegisterCallback(() => openFilesRequestId = Instance.syncClient.OpenFiles()
                , callback
                , (int requestId) => {
                    Logger.Info($"Timeout - request id: {requestId}");
                    SafeUIDispatcher.BeginInvoke(callback, [requestId, null]);
                });
            Logger.Info($"request id: {openFilesRequestId}");
            return openFilesRequestId;
        }

        /// <summary>
        /// The one-way requests from here on convert the model identifier where one is passed,
        /// forward everything else unchanged, and are skipped without a client.
        /// </summary>
        internal static void ShowInWebApp(ItemIdentifier id, string itemName) {
            Logger.Info($"id: {id}, itemName: {itemName}");
            Instance.syncClient?.ShowInWebApp(ItemIdentifierModel.Convert(id), itemName);
        }

        internal static void CopySharedLink(ItemIdentifier id, string itemName) {
            Logger.Info($"id: {id}, itemName: {itemName}");
            Instance.syncClient?.CopySharedLink(ItemIdentifierModel.Convert(id), itemName);
        }

        internal static void CopySharedLinkForItemsAccessibleViaSharedLinkOnly(string sharedLink, string itemName) {
            Logger.Info($"sharedLink: {sharedLink}, itemName: {itemName}");
            Instance.syncClient?.CopySharedLinkForItemsAccessibleViaSharedLinkOnly(sharedLink, itemName);
        }

        internal static void LaunchShareDialog(ItemIdentifier id) {
            Logger.Info($"id: {id}");
            Instance.syncClient?.LaunchShareDialog(ItemIdentifierModel.Convert(id));
        }

        internal static void ReportShareDialogFailure(ItemIdentifier id, BelleLin.ShareFailureReason failureReason, string action) {
            Logger.Info($"id: {id}, failure reason: {failureReason}, action: {action}");
            Instance.syncClient?.ReportShareDialogFailure(ItemIdentifierModel.Convert(id), failureReason, action);
        }

        internal static void EmailSharedLink(ItemIdentifier id, string emailData) {
            Logger.Info($"id: {id}, email shared link");
            Instance.syncClient?.EmailSharedLink(ItemIdentifierModel.Convert(id), emailData);
        }

        internal static void OpenWebApp() {
            Logger.Enter();
            Instance.syncClient?.OpenWebApp();
        }

        internal static void HandleOpeningUrlFailure(BelleLin.OpenUrlActionType actionType, string exceptionMessage) {
            Logger.Info($"action: {actionType}, exception message: {exceptionMessage}");
            Instance.syncClient?.HandleOpeningUrlFailure(actionType, exceptionMessage);
        }

        internal static void UIReady(Boolean abort) {
            Logger.Info($"abort: {abort}");
            Instance.syncClient?.UIReady(abort);
        }

        /// <summary>
        /// Without a client this returns 0, unlike the -1 that the request methods use.
        /// </summary>
        internal static int ProcessId() {
            Logger.Enter();
            if (Instance.syncClient == null) {
                Logger.Info("IPC client is null");
                return 0;
            }
            return Instance.syncClient.ProcessId();
        }

        /// <summary>
        /// Returns a default NetworkActivityInfo when there is no client or the engine returns
        /// nothing. Otherwise it copies the six remaining-work values, upload values first and then
        /// download values.
        /// </summary>
        internal static NetworkActivityInfo NetworkActivity() {
            var info = Instance.syncClient?.NetworkActivity();
            if (info == null) {
                Logger.Debug("No network activity");
                return new NetworkActivityInfo();
            }
            Logger.Debug($"Return upload files: {info.UploadFilesRemaining}");
            Logger.Debug($"Return upload bytes: {info.UploadBytesRemaining}");
            Logger.Debug($"Return upload time: {info.UploadTimeRemaining}");
            Logger.Debug($"Return download files: {info.DownloadFilesRemaining}");
            Logger.Debug($"Return download bytes: {info.DownloadBytesRemaining}");
            Logger.Debug($"Return download time: {info.DownloadTimeRemaining}");
            return new NetworkActivityInfo(info.UploadFilesRemaining, info.UploadBytesRemaining, info.UploadTimeRemaining, info.DownloadFilesRemaining, info.DownloadBytesRemaining, info.DownloadTimeRemaining);
        }

        /// <summary>
        /// Uses the same fallback as NetworkActivity: an empty TransferSnapshot when there is no
        /// client or no data. Upload and download lists go through Transfer.Convert.
        /// </summary>
        internal static TransferSnapshot FileTransfers() {
            var info = Instance.syncClient?.Filetransfers();
            if (info == null) {
                Logger.Debug("No active transfers");
                return new TransferSnapshot();
            }
            Logger.Debug($"Return upload files count: {info.UploadFiles.Count}");
            Logger.Debug($"Return download files count: {info.DownloadFiles.Count}");
            Logger.Debug($"Return problem items count: {info.ProblemItemsCount}");
            return new TransferSnapshot(Transfer.Convert(info.UploadFiles), Transfer.Convert(info.DownloadFiles), info.ProblemItemsCount);
        }

        /// <summary>
        /// Converts the model MetricType and forwards the rest. keyValuePairs is logged through
        /// ToDebugString before the null-conditional call; the Send*Metric helpers below pass an
        /// empty dictionary in place of null tags.
        /// </summary>
        internal static void SendMetric(String moduleName, String metricName, MetricType metricType, Int64 metricValue, Dictionary<String, String> keyValuePairs) {
            Logger.Info($"module: {moduleName}, name: {metricName}, type: {metricType}, value: {metricValue}, key value pairs: {keyValuePairs.ToDebugString()}");
            Instance.syncClient?.SendMetric(moduleName, metricName, Enums.Convert(metricType), metricValue, keyValuePairs);
        }

        /// <summary>
        /// Returns an empty sequence without a client. The returned sequence is deferred:
        /// ProblemItem objects and their converted reasons are built when the caller enumerates it,
        /// while the logged count comes from the engine's list.
        /// </summary>
        internal static IEnumerable<ProblemItem> ProblemItems(Boolean includeDependencyFailures, Boolean localOnly) {
            Logger.Info($"include dependency failures: {includeDependencyFailures}, local only: {localOnly}");
            if (Instance.syncClient == null) {
                Logger.Info("IPC client is null");
                return Enumerable.Empty<ProblemItem>();
            }
            var results = Instance.syncClient?.ProblemItems(includeDependencyFailures, localOnly);
            var item = results.Select(p => new ProblemItem(new ItemIdentifier(p.Item.Id),
                                                           p.Item.ParentName,
                                                           p.Item.Path,
                                                           p.Reasons.Select(r => ProblemItem.Enums.Convert(r)).ToList()));
            Logger.Info($"Return count: {results.Count}");
            return item;
        }

        /// <summary>
        /// Only SendLogs, CheckboxChecked (taken from PreserveUnsyncedItems) and Reset are set on
        /// the engine Feedback. Its other fields keep their defaults.
        /// </summary>
        internal static void SendFeedback(Feedback feedback) {
            Logger.Info($"reset: {feedback.Reset}, send logs: {feedback.SendLogs}, preserved unsynced items: {feedback.PreserveUnsyncedItems}");
            Instance.syncClient?.SendFeedback(new BelleLin.Feedback {
                SendLogs = feedback.SendLogs,
                CheckboxChecked = feedback.PreserveUnsyncedItems,
                Reset = feedback.Reset
            });
        }

        internal static void SendFeedbackTransferClosed() {
            Logger.Enter();
            Instance.syncClient?.SendFeedbackTransferClosed();
        }

        /// <summary>
        /// CheckboxChecked is set only when the caller supplies a value, so otherwise the engine
        /// default stays. With secureServer true, the logged response is replaced by four
        /// asterisks, which keeps the button name and checkbox state out of the log.
        /// </summary>
        internal static void ShowPromptResponse(Int32 requestId, String clickedButtonName, Boolean? checkboxChecked = null, Boolean secureServer = false) {
            var promptResponse = new BelleLin.PromptResponse(){ClickedButtonName = clickedButtonName};
            if (checkboxChecked != null) {
                promptResponse.CheckboxChecked = (Boolean)checkboxChecked;
            }
            var debugResponse = $"clickedButtonName: {clickedButtonName}, checkboxChecked: {checkboxChecked}";
            Logger.Info($"request id: {requestId}, response: {(secureServer ? "****" : debugResponse)}, secure server: {secureServer}");
            Instance.syncClient?.ShowPromptResponse(requestId, promptResponse, secureServer);
        }

        /// <summary>
        /// Both cleanup calls return false when there is no client.
        /// </summary>
        internal static bool StartSyncCleanup() {
            Logger.Enter();
            return Instance.syncClient?.StartSyncCleanup() ?? false;
        }

        internal static bool CleanSyncSupportFiles() {
            Logger.Enter();
            return Instance.syncClient?.CleanSyncSupportFiles() ?? false;
        }

        /// <summary>
        /// Returns null when there is no client.
        /// </summary>
        internal static string SyncSysPath() {
            Logger.Enter();
            return Instance.syncClient?.SyncSysPath();
        }

        internal static void RetryProblemItems() {
            Logger.Enter();
            Instance.syncClient?.RetryProblemItems();
        }

        internal static bool OfficeVersionSupportsCoAuth() {
            Logger.Enter();
            return Instance.syncClient.OfficeVersionSupportsCoAuth();
        }

        internal static BelleLin.CoAuthOnboardingSetupInfo RunCoAuthoringAutoProvisioningScript() {
            Logger.Enter();
            return Instance.syncClient.RunCoAuthoringAutoProvisioningScript();
        }

        /// <summary>
        /// Returns false without a client, as CreateCanvasFile does.
        /// </summary>
        internal static bool IsCoAuthoringSetupCompleted() {
            Logger.Enter();
            if (Instance.syncClient == null) {
                Logger.Info("IPC client is null");
                return false;
            }
            return Instance.syncClient.IsCoAuthoringSetupCompleted();
        }

        internal static bool CreateCanvasFile() {
            Logger.Enter();
            if (Instance.syncClient == null) {
                Logger.Info("IPC client is null");
                return false;
            }
            return Instance.syncClient.CreateCanvasFile();
        }

        internal static void NoUIControlledPopoverFTUXWasShownAtStartup() {
            Logger.Enter();
            Instance.syncClient.NoUIControlledPopoverFTUXWasShownAtStartup();
        }

        internal static void PopoverClosed(BelleLin.PopoverNotificationType notificationType) {
            Logger.Enter();
            Instance.syncClient.PopoverClosed(notificationType);
        }

        internal static string GetWebappUrl() {
            Logger.Enter();
            return Instance.syncClient.GetWebappUrl();
        }

        /// <summary>
        /// Returns false without a client; the setter below does nothing in that case.
        /// </summary>
        internal static bool GetSkipShareDialogOnCopySharedLink() {
            Logger.Enter();
            return Instance.syncClient?.GetSkipShareDialogOnCopySharedLink() ?? false;
        }
        internal static void SetSkipShareDialogOnCopySharedLink(bool enabled) {
            Logger.Enter();
            Instance.syncClient?.SetSkipShareDialogOnCopySharedLink(enabled);
        }

        internal static void OpenAXCenter(BelleLin.OpenAXCenterEntryPoint requestedFrom, BelleLin.OpenAXCenterContext context) {
            Logger.Enter();
            Instance.syncClient.OpenAXCenter(requestedFrom, context);
        }

        internal static BelleLin.AuthTokenInfo GetAuthToken() {
            Logger.Enter();
            return Instance.syncClient.GetAuthToken();
        }

        /// <summary>
        /// Opens a list item by first asking the engine for its local path. Null and Busy items
        /// return false without a request. The returned bool says only whether the request was
        /// sent, not whether the item opened.
        /// </summary>
        internal static bool OpenItem(ListItem item) {
            Logger.Enter();

            if (item == null) {
                Logger.Warning("Cannot open a null item");
                return false;
            }

            if (item.Busy) {
                Logger.Warning("Cannot open a busy item");
                return false;
            }

            // ShowWaitForSysPathRequest checks the table before SysPath registers the new entry,
            // so the wait cursor is set only when no other lookup is pending.
            Instance.ShowWaitForSysPathRequest();
            var id = item.ID;
            // The callback uses the id captured here at request time. It opens the path under
            // MilarenRootPath only on ShellReturnCode.Success.
            return SysPath(id, (requestId, path, code) => {
                Logger.Info($"request id: {requestId}, id: {id}, path: '{path}', code: {code}");
                var success = false;
                if (code == ShellReturnCode.Success) {
                    Logger.Info($"Opening - path: '{path}'");
                    success = PathUtils.OpenSylaRioPath(EngineFeatures.Features.MilarenRootPath, path);
                }
                // The cursor is restored before any notification, even when opening failed. It
                // changes only if no other system-path lookups remain in the table.
                Instance.HideWaitForSysPathRequest();

                // Failure covers both a code other than Success and PathUtils.OpenSylaRioPath
                // returning false. A file with ErrAccessDeniedCloudOnly or ErrFileProcessing gets
                // the bad-file message; any other file failure gets the general file message.
                // Anything that is not a File gets the folder message. Every message is filled
                // with ProductName and the item name.
                if (success == false) {
                    Logger.Warning($"Failed to open - path: '{path}', code: {code}");
                    if (id.IType == ItemIdentifierModel.ItemType.File) {
                        if (code == ShellReturnCode.ErrAccessDeniedCloudOnly || code == ShellReturnCode.ErrFileProcessing) {
                            TrayIcon.ShowNotification(Properties.Resources.OpenSearchResultBadFileErrorNotificationTitle,
                                Properties.Resources.OpenSearchResultBadFileErrorNotificationMessage.SafeFormat(Properties.Resources.ProductName, item.Name),
                                Shared.Native.Shell32.NIIFFlags.NIIF_WARNING);
                        }
                        else {
                            TrayIcon.ShowNotification(Properties.Resources.OpenSearchResultFileErrorNotificationTitle,
                                Properties.Resources.OpenSearchResultFileErrorNotificationMessage.SafeFormat(Properties.Resources.ProductName, item.Name),
                                Shared.Native.Shell32.NIIFFlags.NIIF_WARNING);
                        }
                    }
                    else
                        TrayIcon.ShowNotification(Properties.Resources.OpenSearchResultFolderErrorNotificationTitle,
                            Properties.Resources.OpenSearchResultFolderErrorNotificationMessage.SafeFormat(Properties.Resources.ProductName, item.Name),
                            Shared.Native.Shell32.NIIFFlags.NIIF_WARNING);
                }
            }) != -1;
        }

        /// <summary>
        /// Same flow as OpenItem, but it shows the item in the shell through
        /// PathUtils.ShowSylaRioPath and uses the Show* notification resources. Busy items are not
        /// rejected here.
        /// </summary>
        internal static bool ShowItem(ListItem item) {
            Logger.Enter();

            if (item == null) {
                Logger.Warning("Cannot show a null item");
                return false;
            }

            Instance.ShowWaitForSysPathRequest();
            var id = item.ID;
            return SysPath(id, (requestId, path, code) => {
                Logger.Info($"request id: {requestId}, id: {id}, path: '{path}', code: {code}");
                var success = false;
                if (code == ShellReturnCode.Success) {
                    Logger.Info($"Showing in shell - path: '{path}'");
                    success = PathUtils.ShowSylaRioPath(EngineFeatures.Features.MilarenRootPath, path);
                }
                Instance.HideWaitForSysPathRequest();
                if (success == false) {
                    Logger.Warning($"Failed to show - path: '{path}', code: {code}");
                    if (id.IType == ItemIdentifierModel.ItemType.File)
                    {
                        if (code == ShellReturnCode.ErrAccessDeniedCloudOnly || code == ShellReturnCode.ErrFileProcessing) {
                            TrayIcon.ShowNotification(Properties.Resources.ShowSearchResultBadFileErrorNotificationTitle,
                                Properties.Resources.ShowSearchResultBadFileErrorNotificationMessage.SafeFormat(Properties.Resources.ProductName, item.Name),
                                Shared.Native.Shell32.NIIFFlags.NIIF_WARNING);
                        }
                        else {
                            TrayIcon.ShowNotification(Properties.Resources.ShowSearchResultFileErrorNotificationTitle,
                                Properties.Resources.ShowSearchResultFileErrorNotificationMessage.SafeFormat(Properties.Resources.ProductName, item.Name),
                                Shared.Native.Shell32.NIIFFlags.NIIF_WARNING);
                        }
                    }
                    else
                        TrayIcon.ShowNotification(Properties.Resources.ShowSearchResultFolderErrorNotificationTitle,
                            Properties.Resources.ShowSearchResultFolderErrorNotificationMessage.SafeFormat(Properties.Resources.ProductName, item.Name),
                            Shared.Native.Shell32.NIIFFlags.NIIF_WARNING);
                }
            }) != -1;
        }

        /// <summary>
        /// Uses the caller's source file name as the module name; for example, a call from
        /// C:\src\Views\Tray.cs sends Tray.cs. count defaults to 1, and null tags become an empty
        /// dictionary.
        /// </summary>
        internal static void SendCountMetric(string metricName, long count = 1, Dictionary<string, string> tags = null, [CallerFilePath] string fileName = null) {
            Logger.Info($"name: {metricName}, count: {count}, tags: {(tags == null ? null : tags.ToDebugString())}");
            SendMetric(System.IO.Path.GetFileName(fileName), metricName, MetricType.Count, count, tags ?? new Dictionary<string, string>());
        }

        /// <summary>
        /// Sent as MetricType.Time with the raw millisecond value and no tags.
        /// </summary>
        internal static void SendMillisecondTimerMetric(string metricName, long timeMs, [CallerFilePath] string fileName = null) {
            Logger.Info($"name: {metricName}, timeMs: {timeMs}");
            SendMetric(System.IO.Path.GetFileName(fileName), metricName, MetricType.Time, timeMs, new Dictionary<string, string>());
        }

        /// <summary>
        /// Also sent as MetricType.Time, with seconds as the value. Only metricName tells it apart
        /// from a millisecond timer.
        /// </summary>
        internal static void SendSecondTimerMetric(string metricName, long timeSeconds, Dictionary<string, string> tags = null, [CallerFilePath] string fileName = null) {
            Logger.Info($"name: {metricName}, timeSeconds: {timeSeconds}, tags: {(tags == null ? null : tags.ToDebugString())}");
            SendMetric(System.IO.Path.GetFileName(fileName), metricName, MetricType.Time, timeSeconds, tags ?? new Dictionary<string, string>());
        }

        /// <summary>
        /// Builds a tag dictionary. fq_rm is always set; item_type is added only when itemType is
        /// non-empty, and track only when index is 0 or more. For example, ("menu", null, 2) gives
        /// fq_rm=menu and track="2", while the default index -1 adds no track.
        /// </summary>
        internal static Dictionary<string, string> CreateMetricInputSource(string inputSource, string itemType = null, int index = -1) {
            var result = new Dictionary<string, string> { { "fq_rm", inputSource } };
            if (!string.IsNullOrEmpty(itemType)) {
                result["item_type"] = itemType;
            }

            if (index >= 0) {
                result["track"] = $"{index}";
            }

            return result;
        }

        /// <summary>
        /// Clears the override only when the system-path table is empty. Overlapping OpenItem and
        /// ShowItem calls therefore keep the wait cursor until no lookups remain.
        /// </summary>
        private void HideWaitForSysPathRequest() {
            if (sysPathResponseCallbacks.Count == 0) {
                System.Windows.Input.Mouse.OverrideCursor = null;
            }
        }

        /// <summary>
        /// Sets the wait cursor only when the table is empty, which is the moment before the first
        /// of several overlapping lookups registers.
        /// </summary>
        private void ShowWaitForSysPathRequest() {
            if (sysPathResponseCallbacks.Count == 0) {
                System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
            }
        }
    }
}
