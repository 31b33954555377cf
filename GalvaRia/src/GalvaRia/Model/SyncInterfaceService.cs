using BelleLin;
using System;
using System.Collections.Generic;
using System.Linq;
using Utilities;
using GalvaRia.Util;
using System.ComponentModel;

namespace GalvaRia.Model
{
    /// <summary>
    /// Implements the public UI IPC interface that the Sync service calls
    /// </summary>
    sealed class SyncInterfaceService : BelleLin.SyncToUI.Iface, IDisposable
    {
        /// <summary>
        /// Invalid request ID
        /// </summary>
        const int InvalidRequestId = -1;
        
        /// <summary>
        /// Sync IPC client, used to send commands and requests TO the Sync service
        /// </summary>
        private SyncUIIPC.SyncClient syncClient = new SyncUIIPC.SyncClient(true);
        
        // callback objects to be initialized by UI components choosing to listen to IPC events coming from the Sync service
        private Action<OnlineStatus> onlineStatusCallback;
        private Action<LoginStatus> loginStatusCallback;
        private Action<ApplicationStatus> applicationStatusCallback;
        private Action problemItemsChangedCallback;
        private Func<Feedback.Reason, Feedback> requestFeedbackCallback;
        private Action<Feedback.Status, int> sendFeedbackStatusCallback;
        private Action<NotificationType, Dictionary<string, string>> showNotificationCallback;
        private Action<PromptType, Dictionary<string, string>, int> showPromptCallback;

        // common object for locking
        private readonly object callbackLocker = new object();

        /// <summary>
        /// Last request ID allocated for a ShowPrompt request
        /// </summary>
        private int currentRequestId;

        /// <summary>
        /// Sync IPC server, used to receive commands and requests FROM the Sync service
        /// </summary>
        private SyncUIIPC.UIServer uiServer;

        /// <summary>
        /// Callback storage for remote search requests - one request id may have multiple responses
        /// </summary>
        private CallbackDictionary<Action<int, MilarenItemRequestReturnCode, IEnumerable<SearchResultItem>>> searchResponseCallbacks =
            new CallbackDictionary<Action<int, MilarenItemRequestReturnCode, IEnumerable<SearchResultItem>>>(System.TimeSpan.FromSeconds(10));

        /// <summary>
        /// Callback storage for SysPath requests
        /// </summary>
        private CallbackDictionary<Action<int, string, ShellReturnCode>> sysPathResponseCallbacks =
            new CallbackDictionary<Action<int, string, ShellReturnCode>>(System.TimeSpan.FromSeconds(10));

        /// <summary>
        /// Callback storage for OpenFiles requests
        /// </summary>
        private CallbackDictionary<Action<int, IEnumerable<OpenFile>>> openFilesResponseCallbacks =
            new CallbackDictionary<Action<int, IEnumerable<OpenFile>>>(System.TimeSpan.FromSeconds(1));

        /// <summary>
        /// Constructor
        /// Starts the IPC server
        /// </summary>
        public SyncInterfaceService()
        {
            // The server starts here, before any callback is assigned. Sync > UI calls arriving
            // this early see null callbacks and skip dispatch, except requestFeedback and
            // showPrompt, which return their empty or -1 replies.
            Logging.Info("SyncInterfaceService.SyncInterfaceService", "Starting IPC server");
            uiServer = new SyncUIIPC.UIServer(this, true);
            uiServer.Start();
        }

        #region Callbacks

        /// <summary>
        /// Callback called when the Sync status changes - if offline or online
        /// </summary>
        public Action<OnlineStatus> OnlineStatusCallback
        {
            get
            {
                // Every callback accessor shares one lock because the setters run on UI components
                // while the IPC threads read the values.
                lock (callbackLocker)
                {
                    return onlineStatusCallback;
                }
            }

            set
            {
                lock (callbackLocker)
                {
                    onlineStatusCallback = value;
                }
            }
        }

        /// <summary>
        /// Callback called when the Sync status changes - if logged in or out
        /// </summary>
        public Action<LoginStatus> LoginStatusCallback
        {
            get
            {
                lock (callbackLocker)
                {
                    return loginStatusCallback;
                }
            }

            set
            {
                lock (callbackLocker)
                {
                    loginStatusCallback = value;
                }
            }
        }

        /// <summary>
        /// Callback called when the Sync status changes - if paused or running
        /// </summary>
        public Action<ApplicationStatus> ApplicationStatusCallback
        {
            get
            {
                lock (callbackLocker)
                {
                    return applicationStatusCallback;
                }
            }

            set
            {
                lock (callbackLocker)
                {
                    applicationStatusCallback = value;
                }
            }
        }

        /// <summary>
        /// Callback called when the items with errors change - particularly when the count increases from 0
        /// </summary>
        public Action ProblemItemsChangedCallback
        {
            get
            {
                lock (callbackLocker)
                {
                    return problemItemsChangedCallback;
                }
            }

            set
            {
                lock (callbackLocker)
                {
                    problemItemsChangedCallback = value;
                }
            }
        }

        /// <summary>
        /// Callback called BLOCKING when the UI needs user submitted feedback to send to us
        /// </summary>
        public Func<Feedback.Reason, Feedback> RequestFeedbackCallback
        {
            get
            {
                lock (callbackLocker)
                {
                    return requestFeedbackCallback;
                }
            }

            set
            {
                lock (callbackLocker)
                {
                    requestFeedbackCallback = value;
                }
            }
        }

        /// <summary>
        /// Callback called when the Sync service sends us a progress update for a Feedback object it requested
        /// </summary>
        public Action<Feedback.Status, int> SendFeedbackStatusCallback
        {
            get
            {
                lock (callbackLocker)
                {
                    return sendFeedbackStatusCallback;
                }
            }

            set
            {
                lock (callbackLocker)
                {
                    sendFeedbackStatusCallback = value;
                }
            }
        }

        /// <summary>
        /// Callback called when the Sync service sends a notification to show to the user
        /// </summary>
        public Action<NotificationType, Dictionary<string, string>> ShowNotificationCallback
        {
            get
            {
                lock (callbackLocker)
                {
                    return showNotificationCallback;
                }
            }

            set
            {
                lock (callbackLocker)
                {
                    showNotificationCallback = value;
                }
            }
        }

        /// <summary>
        /// Callback called when the Sync service sends a prompt to show to the user
        /// returns -1 if the callback is not assigned - and no request ID is allocated
        /// </summary>
        public Action<PromptType, Dictionary<string, string>, int> ShowPromptCallback
        {
            get
            {
                lock (callbackLocker)
                {
                    return showPromptCallback;
                }
            }

            set
            {
                lock (callbackLocker)
                {
                    showPromptCallback = value;
                }
            }
        }
        #endregion

        /// <summary>
        /// Gets the number of pending sys path requests
        /// </summary>
        public int SysPathPendingRequestCount { get { return sysPathResponseCallbacks.Count; } }

        #region IDisposable

        /// <summary>
        /// Cleanup method
        /// </summary>
        public void Dispose()
        {
            // dispose of client and server methods which create IPC threads
            if (uiServer != null)
            {
                // The server is disposed first because the Sync > UI handlers read the callback
                // dictionaries disposed below. Nulling each field makes a second Dispose a no-op.
                // It also sends later UI > Sync calls down their null-client fallbacks.
                uiServer.Dispose();
                uiServer = null;
            }
            if (syncClient != null)
            {
                syncClient.Dispose();
                syncClient = null;
            }

            // dispose of callback dictionaries which create expiration-check threads
            if (searchResponseCallbacks != null)
            {
                searchResponseCallbacks.Dispose();
                searchResponseCallbacks = null;
            }
            if (sysPathResponseCallbacks != null)
            {
                sysPathResponseCallbacks.Dispose();
                sysPathResponseCallbacks = null;
            }
            if (openFilesResponseCallbacks != null)
            {
                openFilesResponseCallbacks.Dispose();
                openFilesResponseCallbacks = null;
            }
        }

        #endregion

        //-----------------------------------------
        // UI > Sync IPC methods
        //-----------------------------------------

        #region UI > Sync methods

        /// <summary>
        /// Tells the Sync service to exit immediately
        /// </summary>
        public void Quit()
        {
            Logging.Info("SyncInterfaceService.Quit", "");
            if (syncClient != null)
            {
                syncClient.Quit();
            }
        }

        /// <summary>
        /// Tells the Sync service to log out
        /// </summary>
        public void Logout()
        {
            Logging.Info("SyncInterfaceService.Logout", "");
            if (syncClient != null)
            {
                syncClient.Logout();
            }
        }

        /// <summary>
        /// Sends a remote search request
        /// </summary>
        /// <param name="searchTerm">Search term</param>
        /// <param name="maxResults">Maximum number of results to return</param>
        /// <param name="callback">Callback for IPC thread invocation
        /// if not found, will be called with ErrTimeout return code</param>
        /// <returns>Request ID (negaitve if not sent)</returns>
        public int Search(string searchTerm, int maxResults, Action<int, MilarenItemRequestReturnCode, IEnumerable<SearchResultItem>> callback)
        {
            Logging.Info("SyncInterfaceService.Search", "search term: \"{0}\", max results: {1}", searchTerm, maxResults);
            // No callback is registered on this path, so the supplied callback is never invoked
            // when -1 is returned.
            if (syncClient == null)
            {
                Logging.Info("SyncInterfaceService.Search", "IPC client is null");
                return InvalidRequestId;
            }

            // The request ID is assigned inside the send delegate, so it stays 0 unless
            // RegisterCallback runs that delegate before returning.
            int searchRequestId = 0;
            searchResponseCallbacks.RegisterCallback(
                () => searchRequestId = syncClient.Search(searchTerm, maxResults),
                callback,
                (requestId) =>
                {
                    // This runs when no terminal response arrives within the dictionary's
                    // 10-second expiry. The callback then gets ErrTimeout and a null result list,
                    // so callers must accept null results.
                    Logging.Info("SyncInterfaceService.Search timeout callback", "request id: {0}", requestId);
                    SafeUIDispatcher.BeginInvoke(callback,
                        new object[] { requestId, MilarenItemRequestReturnCode.ErrTimeout, null });
                });

            Logging.Info("SyncInterfaceService.Search", "return request id: {0}", searchRequestId);
            return searchRequestId;
        }

        /// <summary>
        /// Requests the system path of an item
        /// </summary>
        /// <param name="id">Item id</param>
        /// <param name="callback">Callback for IPC thread invocation
        /// if not found, will be called with ErrTimeout return code</param>
        /// <returns>Request ID (negaitve if not sent)</returns>
        public int SysPath(ItemIdentifier id, Action<int, string, ShellReturnCode> callback)
        {
            Logging.Info("SyncInterfaceService.SysPath", "id: {0}", id);
            if (syncClient == null)
            {
                Logging.Info("SyncInterfaceService.SysPath", "IPC client is null");
                return InvalidRequestId;
            }

            int sysPathRequestId = 0;
            sysPathResponseCallbacks.RegisterCallback(
                () => sysPathRequestId = syncClient.SysPath(ItemIdentifier.Convert(id)),
                callback,
                (requestId) =>
                {
                    Logging.Info("SyncInterfaceService.SysPath timeout callback", "request id: {0}, id: {1}", requestId, id);
                    // On timeout the path is string.Empty, never null, so callers must check the
                    // code rather than the path.
                    SafeUIDispatcher.BeginInvoke(callback,
                        new object[] { requestId, string.Empty, ShellReturnCode.ErrTimeout });
                });

            Logging.Info("SyncInterfaceService.SysPath", "return request id: {0}", sysPathRequestId);
            return sysPathRequestId;
        }

        /// <summary>
        /// Requests the list of open files from the Sync service
        /// </summary>
        /// <param name="callback">Callback for IPC thread invocation
        /// if not found, will be called with ErrTimeout return code</param>
        /// <returns>Request ID (negaitve if not sent)</returns>
        public int OpenFiles(Action<int, IEnumerable<OpenFile>> callback)
        {
            Logging.Info("SyncInterfaceService.OpenFiles", "");
            if (syncClient == null)
            {
                Logging.Info("SyncInterfaceService.OpenFiles", "IPC client is null");
                return InvalidRequestId;
            }

            int openFilesRequestId = 0;
            openFilesResponseCallbacks.RegisterCallback(
                () => openFilesRequestId = syncClient.OpenFiles(),
                callback,
                (requestId) =>
                {
                    Logging.Info("SyncInterfaceService.OpenFiles timeout callback", "request id: {0}", requestId);
                    // This dictionary expires after 1 second. The request carries no return code,
                    // so a null list is the only sign of a timeout.
                    SafeUIDispatcher.BeginInvoke(callback,
                        new object[] { requestId, null });
                });

            Logging.Info("SyncInterfaceService.OpenFiles", "return request id: {0}", openFilesRequestId);
            return openFilesRequestId;
        }

        /// <summary>
        /// Tells the Sync service to open a Web Application window
        /// </summary>
        public void OpenWebApp()
        {
            Logging.Info("SyncInterfaceService.OpenWebApp", "");
            if (syncClient != null)
            {
                syncClient.OpenWebApp();
            }
        }

        /// <summary>
        /// Tells the Sync service that the UI is ready and visible on screen
        /// This allows any Sync service events to be delayed until the UI is visible
        /// </summary>
        public void UIReady()
        {
            Logging.Info("SyncInterfaceService.UIReady", "");
            if (syncClient != null)
            {
                syncClient.UIReady();
            }
        }

        /// <summary>
        /// Requests the Sync service's process ID
        /// </summary>
        /// <returns>Sync service process ID
        /// (0 if not available)</returns>
        public int ProcessId()
        {
            Logging.Info("SyncInterfaceService.ProcessId", "");
            if (syncClient == null)
            {
                Logging.Info("SyncInterfaceService.ProcessId", "IPC client is null");
                // 0 means no client is available, not a real process ID.
                return 0;
            }
            return syncClient.ProcessId();
        }

        /// <summary>
        /// Requests network activity summary information from the Sync Service
        /// </summary>
        /// <returns>Network activity info; empty if not available</returns>
        public NetworkActivityInfo NetworkActivity()
        {
            Logging.Debug("SyncInterfaceService.NetworkActivity", "");
            // Both a missing client and a null reply map to an empty info object, so callers never
            // receive null.
            var info = syncClient == null ? null : syncClient.NetworkActivity();
            if (info == null)
            {
                Logging.Debug("SyncInterfaceService.NetworkActivity", "return: Empty");
                return new NetworkActivityInfo();
            }
            Logging.Debug("SyncInterfaceService.NetworkActivity", "return upload files: {0}", info.UploadFilesRemaining);
            Logging.Debug("SyncInterfaceService.NetworkActivity", "return upload bytes: {0}", info.UploadBytesRemaining);
            Logging.Debug("SyncInterfaceService.NetworkActivity", "return upload time: {0}", info.UploadTimeRemaining);
            Logging.Debug("SyncInterfaceService.NetworkActivity", "return download files: {0}", info.DownloadFilesRemaining);
            Logging.Debug("SyncInterfaceService.NetworkActivity", "return download bytes: {0}", info.DownloadBytesRemaining);
            Logging.Debug("SyncInterfaceService.NetworkActivity", "return download time: {0}", info.DownloadTimeRemaining);
            return new NetworkActivityInfo(
                info.UploadFilesRemaining,
                info.UploadBytesRemaining,
                info.UploadTimeRemaining,
                info.DownloadFilesRemaining,
                info.DownloadBytesRemaining,
                info.DownloadTimeRemaining);
        }

        /// <summary>
        /// Sends an IPC Metrics message to the Sync Service
        /// </summary>
        /// <param name="moduleName">
        /// Name of the module
        /// This is for aggregation
        /// </param>
        /// <param name="metricName">
        /// Name of the metric
        /// This is for aggregation
        /// </param>
        /// <param name="metricType">
        /// Type of the metric
        /// This is for aggregation
        /// </param>
        /// <param name="metricValue">
        /// Value of the metric
        /// Must be Integral
        /// </param>
        /// <param name="keyValuePairs">
        /// Additional key-value pairs to tag and differentiate this metric
        /// </param>
        public void SendMetric(
            string moduleName,
            string metricName,
            MetricType metricType,
            long metricValue,
            Dictionary<string, string> keyValuePairs)
        {
            Logging.Info("SyncInterfaceService.SendMetric", "module: {0}, name: {1}, type: {2}, value: {3}, key value pairs: {4}", moduleName, metricName, metricType, metricValue, keyValuePairs.ToDebugString());
            if (syncClient != null)
            {
                syncClient.SendMetric(
                    moduleName,
                    metricName,
                    Enums.Convert(metricType),
                    metricValue,
                    keyValuePairs);
            }
        }

        /// <summary>
        /// Requests the list of problem items from the Sync service
        /// </summary>
        /// <param name="includeDependencyFailures">
        /// Items with Status=ProblemItem that are NOT the root of the problem set
        /// </param>
        /// <param name="localOnly">
        /// only include local items
        /// </param>
        /// <returns>
        /// list of problem items
        /// </returns>
        public IEnumerable<ProblemItem> ProblemItems(bool includeDependencyFailures, bool localOnly)
        {
            Logging.Info("SyncInterfaceService.ProblemItems", "include dependency failures: {0}, local only: {1}", includeDependencyFailures, localOnly);
            if (syncClient == null)
            {
                Logging.Info("SyncInterfaceService.ProblemItems", "IPC client is null");
                // This path returns null, not an empty sequence, unlike ProblemItemCount, which
                // returns 0. Callers must test for null.
                return null;
            }

            var itemsFromIpc = syncClient.ProblemItems(includeDependencyFailures, localOnly);
            // Select is deferred. Conversion runs each time the caller enumerates the result, not
            // here, and the logged count comes from the raw IPC list.
            IEnumerable<ProblemItem> items = itemsFromIpc.Select(x =>
            {
                return new ProblemItem(
                    new ItemIdentifier(x.Item.Id),
                    x.Item.Name,
                    x.Item.ParentName,
                    x.Reasons.Select(r => ProblemItem.Enums.Convert(r)).ToList());
            });
            Logging.Info("SyncInterfaceService.ProblemItems", "return count: {0}", itemsFromIpc.Count);
            return items;
        }

        /// <summary>
        /// Requests the number of current problem items from the Sync service
        /// </summary>
        /// <param name="includeDependencyFailures">
        /// Items with Status=ProblemItem that are NOT the root of the problem set
        /// </param>
        /// <param name="localOnly">
        /// only include local items
        /// </param>
        /// <returns>
        /// number of problem items
        /// </returns>
        public int ProblemItemCount(bool includeDependencyFailures, bool localOnly)
        {
            Logging.Info("SyncInterfaceService.ProblemItemCount", "include dependency failures: {0}, local only: {1}", includeDependencyFailures, localOnly);
            if (syncClient == null)
            {
                Logging.Info("SyncInterfaceService.ProblemItemCount", "IPC client is null");
                return 0;
            }

            var count = syncClient.ProblemItemCount(includeDependencyFailures, localOnly);
            Logging.Info("SyncInterfaceService.ProblemItemCount", "return count: {0}", count);
            return count;
        }

        /// <summary>
        /// Tells the Sync service to show the problem items
        /// </summary>
        public void ShowProblemItems()
        {
            Logging.Info("SyncInterfaceService.ShowProblemItems", "");
            if (syncClient != null)
            {
                syncClient.ShowProblemItems();
            }
        }

        /// <summary>
        /// Sends user submitted feedback to the Sync service
        /// </summary>
        public void SendFeedback(Feedback feedback)
        {
            Logging.Info("SyncInterfaceService.SendFeedback", "message: \"{0}\", send logs: {1}", feedback.Message, feedback.SendLogs);
            if (syncClient != null)
            {
                // Only Message and SendLogs are copied into the IPC type.
                syncClient.SendFeedback(new BelleLin.Feedback()
                {
                    Message = feedback.Message,
                    SendLogs = feedback.SendLogs,
                });
            }
        }

        /// <summary>
        /// Sends a "request online status" message to the Sync service, 
        /// which should later send back an "online status" message with the status
        /// </summary>
        public void RequestOnlineStatus()
        {
            Logging.Info("SyncInterfaceService.RequestOnlineStatus", "");
            if (syncClient != null)
            {
                syncClient.RequestOnlineStatus();
            }
        }

        /// <summary>
        /// Sends a "request login status" message to the Sync service, 
        /// which should later send back an "login status" message with the status
        /// </summary>
        public void RequestLoginStatus()
        {
            Logging.Info("SyncInterfaceService.RequestLoginStatus", "");
            if (syncClient != null)
            {
                syncClient.RequestLoginStatus();
            }
        }

        /// <summary>
        /// Sends the response object for a Prompt to the Sync service
        /// </summary>
        /// <param name="requestId">Request id from the ShowPrompt method</param>
        /// <param name="response">Response content</param>
        public void ShowPromptResponse(int requestId, string response)
        {
            Logging.Info("SyncInterfaceService.ShowPromptResponse", "");
            if (syncClient != null)
            {
                // requestId must be the value showPrompt returned for this prompt, or the Sync
                // service cannot match the answer.
                syncClient.ShowPromptResponse(requestId, response);
            }
        }
        #endregion

        //-----------------------------------------
        // Sync > UI IPC methods
        //-----------------------------------------

        #region Sync > UI methods

        /// <summary>
        /// Called when the online status has changed and the UI should be updated
        /// Notice: This method is NOT re-entrant
        /// </summary>
        /// <param name="onlineStatus">Online status</param>
        void BelleLin.SyncToUI.Iface.onlineStatus(BelleLin.OnlineStatus onlineStatus)
        {
            Logging.Info("SyncInterfaceService.onlineStatus", "status: {0}", onlineStatus);
            // The delegate is copied once under the lock. A concurrent setter nulling the property
            // then cannot break the check-then-dispatch that follows.
            var callback = OnlineStatusCallback;
            if (callback != null)
            {
                var convertedStatus = Enums.Convert(onlineStatus);
                Logging.Info("SyncInterfaceService.onlineStatus dispatch", "status: {0}", convertedStatus);
                // This queues the call on the UI thread without waiting, unlike requestFeedback,
                // which blocks.
                SafeUIDispatcher.BeginInvoke(callback, new object[] { convertedStatus });
            }
        }

        /// <summary>
        /// Called when the login status has changed and the UI should be updated
        /// Notice: This method is NOT re-entrant
        /// </summary>
        /// <param name="loginStatus">Login status</param>
        void BelleLin.SyncToUI.Iface.loginStatus(BelleLin.LoginStatus loginStatus)
        {
            Logging.Info("SyncInterfaceService.loginStatus", "status: {0}", loginStatus);
            var callback = LoginStatusCallback;
            if (callback != null)
            {
                var convertedStatus = Enums.Convert(loginStatus);
                Logging.Info("SyncInterfaceService.loginStatus dispatch", "status: {0}", convertedStatus);
                SafeUIDispatcher.BeginInvoke(callback, new object[] { convertedStatus });
            }
        }

        /// <summary>
        /// Called when the application status has changed and the UI should be updated
        /// Notice: This method is NOT re-entrant
        /// </summary>
        /// <param name="applicationStatus">Application status</param>
        void BelleLin.SyncToUI.Iface.applicationStatus(BelleLin.ApplicationStatus applicationStatus)
        {
            Logging.Info("SyncInterfaceService.applicationStatus", "status: {0}", applicationStatus);
            var callback = ApplicationStatusCallback;
            if (callback != null)
            {
                var convertedStatus = Enums.Convert(applicationStatus);
                Logging.Info("SyncInterfaceService.applicationStatus dispatch", "status: {0}", convertedStatus);
                SafeUIDispatcher.BeginInvoke(callback, new object[] { convertedStatus });
            }
        }

        /// <summary>
        /// Recents response
        /// </summary>
        /// <param name="requestId">ID of the request sent from the Recents method</param>
        /// <param name="recentsResults">Results</param>
        /// <returns>True if the response was accepted</returns>
        bool BelleLin.SyncToUI.Iface.recentsResponse(int requestId, BelleLin.RecentsResults recentsResults)
        {
            Logging.Info("SyncInterfaceService.recentsResponse", "request id: {0}, code: {1}, count: {2}, marker: {3}", requestId, recentsResults.Code, recentsResults.Results.Count, recentsResults.Marker);
            return false;
        }

        /// <summary>
        /// Search response
        /// </summary>
        /// <param name="requestId">ID of the request sent from the Search method</param>
        /// <param name="searchResults">Results</param>
        /// <returns>True if the response was accepted</returns>
        bool BelleLin.SyncToUI.Iface.searchResponse(int requestId, BelleLin.SearchResults searchResults)
        {
            Logging.Info("SyncInterfaceService.searchResponse", "request id: {0}, code: {1}, count: {2}", requestId, searchResults.Code, searchResults.Results.Count);

            Action<int, MilarenItemRequestReturnCode, IEnumerable<SearchResultItem>> callback = null;
            MilarenItemRequestReturnCode code = Enums.Convert(searchResults.Code);
            // A Partial result leaves the callback registered so more responses for the same
            // request ID can reach it; every terminal code removes it, so later responses for that
            // ID find nothing.
            switch (code)
            {
                case MilarenItemRequestReturnCode.Partial:
                    callback = searchResponseCallbacks.GetCallback(requestId);
                    break;

                case MilarenItemRequestReturnCode.NoResult:
                case MilarenItemRequestReturnCode.Done:
                case MilarenItemRequestReturnCode.ErrOffline:
                case MilarenItemRequestReturnCode.ErrTimeout:
                case MilarenItemRequestReturnCode.ErrOther:
                    callback = searchResponseCallbacks.PopCallback(requestId);
                    break;

                default:
                    // The entry is removed before throwing, so an unrecognised code does not leave
                    // the registration pending until it expires.
                    searchResponseCallbacks.PopCallback(requestId);
                    throw new InvalidEnumArgumentException();
            }

            // The callback is null when the ID was never registered, was already completed, or has
            // expired. Returning false reports the response as not accepted.
            if (callback == null)
            {
                Logging.Info("SyncInterfaceService.searchResponse", "no callback found - request id: {0}", requestId);
                return false;
            }

            // Every result is tagged Category.Other. The projection is deferred until the UI
            // callback enumerates it.
            var results = searchResults.Results.Select(x =>
            {
                return new SearchResultItem(
                    new ItemIdentifier(x.Id),
                    x.Name,
                    x.ParentName,
                    x.Path,
                    SearchResultItem.Category.Other,
                    x.CreatedAt,
                    x.ModifiedAt,
                    x.Size,
                    x.OwnerName,
                    x.CreatorName,
                    x.ModifierName);
            });
            Logging.Info("SyncInterfaceService.searchResponse dispatch", "request id: {0}, code: {1}", requestId, code);
            SafeUIDispatcher.BeginInvoke(callback, new object[] { requestId, code, results });
            return true;
        }

        /// <summary>
        /// SysPath response
        /// </summary>
        /// <param name="requestId">ID of the request sent from the SysPath method</param>
        /// <param name="sysPath">System path of the file in question</param>
        /// <param name="shellReturnCode">Whether or not there was an error</param>
        void BelleLin.SyncToUI.Iface.sysPathResponse(int requestId, string sysPath, BelleLin.ShellReturnCode shellReturnCode)
        {
            Logging.Info("SyncInterfaceService.sysPathResponse", "request id: {0}, sysPath: {1}, code: {2}", requestId, sysPath, shellReturnCode);
            // Exactly one response is consumed per SysPath request, so a late or duplicate
            // response for the same ID finds no callback.
            var callback = sysPathResponseCallbacks.PopCallback(requestId);
            if (callback == null)
            {
                Logging.Info("SyncInterfaceService.sysPathResponse", "no callback found - request id: {0}", requestId);
                return;
            }

            ShellReturnCode code = Enums.Convert(shellReturnCode);
            Logging.Info("SyncInterfaceService.sysPathResponse dispatch", "request id: {0}, path: {1}, code: {2}", requestId, sysPath, code);
            SafeUIDispatcher.BeginInvoke(callback, new object[] { requestId, sysPath, code });
        }

        /// <summary>
        /// OpenFiles response
        /// </summary>
        /// <param name="requestId">ID of the request sent from the OpenFiles method</param>
        /// <param name="openFiles">Open Files</param>
        void BelleLin.SyncToUI.Iface.openFilesResponse(int requestId, List<BelleLin.OpenFile> openFiles)
        {
            Logging.Info("SyncInterfaceService.openFilesResponse", "request id: {0}, count: {1}", requestId, openFiles.Count);
            // Exactly one response is consumed per request. A response arriving after the 1-second
            // expiry finds no callback, because the timeout path has already reported a null list.
            var callback = openFilesResponseCallbacks.PopCallback(requestId);
            if (callback == null)
            {
                Logging.Info("SyncInterfaceService.openFilesResponse", "no callback found - request id: {0}", requestId);
                return;
            }

            var results = openFiles.Select(x =>
            {
                return new OpenFile(
                    x.SysPath,
                    x.AppName);
            });
            Logging.Info("SyncInterfaceService.openFilesResponse dispatch", "request id: {0}", requestId);
            SafeUIDispatcher.BeginInvoke(callback, new object[] { requestId, results });
        }

        /// <summary>
        /// Called when the root problem item set changes - particularly when the count increases from 0
        /// </summary>
        void BelleLin.SyncToUI.Iface.problemItemsChanged()
        {
            Logging.Info("SyncInterfaceService.problemItemsChanged", "");
            var callback = ProblemItemsChangedCallback;
            if (callback != null)
            {
                Logging.Info("SyncInterfaceService.problemItemsChanged dispatch", "");
                SafeUIDispatcher.BeginInvoke(callback);
            }
        }

        /// <summary>
        /// Called (BLOCKING) when the UI needs user submitted feedback to send to us
        /// </summary>
        /// <returns>Feedback object to send</returns>
        BelleLin.Feedback BelleLin.SyncToUI.Iface.requestFeedback(BelleLin.SendFeedbackReason reason)
        {
            Logging.Info("SyncInterfaceService.requestFeedback", "reason: {0}", reason);
            var callback = RequestFeedbackCallback;
            if (callback != null)
            {
                var convertedReason = Feedback.Enums.Convert(reason);
                Logging.Info("SyncInterfaceService.requestFeedback blocking dispatch", "reason: {0}", convertedReason);
                // This call waits for the UI callback to return. A null result, or one that is not
                // a Feedback, falls through to the empty reply below.
                Feedback feedback = SafeUIDispatcher.Invoke(callback, new object[] { convertedReason }) as Feedback;
                if (feedback != null)
                {
                    Logging.Info("SyncInterfaceService.requestFeedback", "return message: \"{0}\"", feedback.Message);
                    Logging.Info("SyncInterfaceService.requestFeedback", "return send logs: {0}", feedback.SendLogs);
                    return new BelleLin.Feedback()
                    {
                        Message = feedback.Message,
                        SendLogs = feedback.SendLogs,
                    };
                }
            }

            Logging.Info("SyncInterfaceService.requestFeedback", "return: Empty");
            // The reply is never null. Without a callback or usable feedback, an empty Feedback is
            // returned.
            return new BelleLin.Feedback();
        }

        /// <summary>
        /// Called when the status of Feedback has updated
        /// This is a progress indicator
        /// </summary>
        /// <param name="status">Current status</param>
        /// <param name="progress">Progress percentage (between 0 and 100)</param>
        void BelleLin.SyncToUI.Iface.sendFeedbackStatus(BelleLin.SendFeedbackStatus status, int progress)
        {
            Logging.Info("SyncInterfaceService.sendFeedbackStatus", "status: {0}, progress: {1}", status, progress);
            var callback = SendFeedbackStatusCallback;
            if (callback != null)
            {
                var convertedStatus = Feedback.Enums.Convert(status);
                Logging.Info("SyncInterfaceService.sendFeedbackStatus dispatch", "status: {0}, progress: {1}", convertedStatus, progress);
                GalvaRia.Util.SafeUIDispatcher.BeginInvoke(callback, new object[] { convertedStatus, progress });
            }
        }

        /// <summary>
        /// Called when the Sync service sends a notification to show to the user
        /// </summary>
        /// <param name="notificationType">Type of notification</param>
        /// <param name="data">Additional notification data</param>
        void BelleLin.SyncToUI.Iface.showNotification(BelleLin.NotificationType notificationType, Dictionary<string, string> data)
        {
            Logging.Info("SyncInterfaceService.showNotification", "type: {0}, data: {1}", notificationType, data.ToDebugString());
            var callback = ShowNotificationCallback;
            if (callback != null)
            {
                var convertedType = Enums.Convert(notificationType);
                Logging.Info("SyncInterfaceService.showNotification dispatch", "type: {0}, data: {1}", convertedType, data.ToDebugString());
                SafeUIDispatcher.BeginInvoke(callback, new object[] { convertedType, data });
            }
        }

        /// <summary>
        /// Prompt response
        /// </summary>
        /// <param name="promptType">Type of prompt to show</param>
        /// <param name="data">Additional prompt data</param>
        /// <returns>Request ID (negative if the callback isn't assigned)</returns>
        int BelleLin.SyncToUI.Iface.showPrompt(BelleLin.PromptType promptType, Dictionary<string, string> data)
        {
            Logging.Info("SyncInterfaceService.showPrompt", "type: {0}, data: {1}", promptType, data.ToDebugString());
            var callback = ShowPromptCallback;
            if (callback == null)
            {
                return InvalidRequestId;
            }
            // The counter advances only when a callback is assigned, so the first prompt gets ID 1
            // and -1 stays free to mean "not shown". Past int.MaxValue the unchecked increment
            // wraps to a negative value.
            currentRequestId++;

            PromptType convertedPromptType = Enums.Convert(promptType);
            Logging.Info("SyncInterfaceService.showPrompt dispatch", "type: {0}, data: {1}, request id: {2}", convertedPromptType, data.ToDebugString(), currentRequestId);
            // The UI receives the same ID, so its answer can be sent back through
            // ShowPromptResponse.
            SafeUIDispatcher.BeginInvoke(callback, new object[] { convertedPromptType, data, currentRequestId });
            return currentRequestId;
        }

        /// <summary>
        /// Gets a collection of strings from the UI
        /// </summary>
        /// <param name="stringIds">List of string ids</param>
        /// <returns>List of strings for the given ids</returns>
        System.Collections.Generic.Dictionary<BelleLin.StringID, string> BelleLin.SyncToUI.Iface.getStrings(List<BelleLin.StringID> stringIds)
        {
            Logging.Info("SyncInterfaceService.getStrings", "list: {0}", string.Join(",", stringIds));
            Dictionary<BelleLin.StringID, string> stringDictionary = new Dictionary<BelleLin.StringID, string>();
            foreach (var stringId in stringIds)
            {
                string s;
                switch (stringId)
                {
                    // context menu strings

                    case BelleLin.StringID.ContextMenu_Main:
                        s = Properties.Resources.ContextMenuMain;
                        break;

                    case BelleLin.StringID.ContextMenu_ViewOnService:
                        // These two entries insert the service name into a format string. The
                        // others are plain resource strings.
                        s = string.Format(Properties.Resources.ContextMenuViewOnMilaren, Properties.Resources.ServiceName);
                        break;

                    case BelleLin.StringID.ContextMenu_SharedLink:
                        s = Properties.Resources.ContextMenuSharedLink;
                        break;

                    case BelleLin.StringID.ContextMenu_EmailLink:
                        s = Properties.Resources.ContextMenuEmailLink;
                        break;

                    case BelleLin.StringID.ContextMenu_IgnoredItem:
                        s = Properties.Resources.ContextMenuIgnoredItem;
                        break;

                    case BelleLin.StringID.ContextMenu_ProblemItem:
                        s = Properties.Resources.ContextMenuProblemItem;
                        break;

                    case BelleLin.StringID.ContextMenu_LockFile:
                        s = Properties.Resources.ContextMenuLockFile;
                        break;

                    case BelleLin.StringID.ContextMenu_UnlockFile:
                        s = Properties.Resources.ContextMenuUnlockFile;
                        break;

                    case BelleLin.StringID.ContextMenu_CreateMilarenNote:
                        s = Properties.Resources.ContextMenuCreateMilarenNote;
                        break;

                    case BelleLin.StringID.ContextMenu_ShareOnService:
                        s = string.Format(Properties.Resources.ContextMenuShareOnMilaren, Properties.Resources.ServiceName);
                        break;

                    case BelleLin.StringID.ContextMenu_MarkForOffline:
                        s = Properties.Resources.ContextMenuMarkForOffline;
                        break;

                    case BelleLin.StringID.ContextMenu_UnmarkForOffline:
                        s = Properties.Resources.ContextMenuUnmarkForOffline;
                        break;

                    default:
                        // An unknown ID throws, and no strings are returned for the whole batch,
                        // including IDs already resolved.
                        throw new InvalidEnumArgumentException();
                }
                // Dictionary.Add throws ArgumentException if the same string ID appears twice in
                // the request.
                stringDictionary.Add(stringId, s);
            }
            return stringDictionary;
        }
        #endregion
    }
}
