using System.Collections.Generic;
using BelleLin;
using Utilities;

namespace SyncUIIPC
{
    /// <summary>
    /// Incorporates methods that correspond to the functions defined in UIToSync.
    /// These methods are called from our SettngsToolUI, not from the Service.
    /// </summary>
    public sealed class SyncClient: IPCClient<UIToSync.Client>
    {
        /// <summary>
        /// Both constructors build the pipe name from "EngineServer", so the engine must listen on
        /// the name GetUniquePipeName makes from the same base and suffix, or no connection is
        /// made.
        /// </summary>
        public SyncClient(bool useOptionalSuffix) : base(Utilities.Utilities.GetUniquePipeName("EngineServer", useOptionalSuffix)) { }

        /// <param name="connectionAttempts">Defaults to 10. This is the TOTAL number of connection attempts. So if this is 10, it will try 10 times with with the sliding scale wait time between each attempt.</param>
        /// <param name="pipeSuffix">Suffix used to build the pipe name.</param>
        public SyncClient(string pipeSuffix, int connectionAttempts = 10) : base(Utilities.Utilities.GetUniquePipeName("EngineServer", pipeSuffix), connectionAttempts) { }

        #region Public Methods
        /// <summary>
        /// Called by the Client to indicate that its UI interface is ready to start communicating. Can also be called in the case of
        /// an unrecoverable UI exception, to allow the Service to continue to process locally. In this case, the parameter should be true.
        /// </summary>
        public void UIReady(bool abort) => TrySend(() => { Client?.uiReady(abort); });

        /// <summary>
        /// Tells the Service it can exit.
        /// </summary>
        public void Quit(QuitReason reason) => TrySend(() =>
        {
            // Disable sits in the same lambda after quit, so it is reached only when quit returns
            // without throwing.
            Client?.quit(reason);

            // Prevent reconnection attempts if service quits
            Disable();
        });

        /// <summary>
        /// Returns recently accessed items in heuristic order.
        /// </summary>
        /// <returns>See requestId parameter in RecentsResponse.</returns>
        public int Recents()
        {
            // Nullable so that a missing reply can be told apart from a real id. When Client is
            // null or the lambda never assigns, -1 is returned instead of an id.
            int? requestId = null;

            TrySend(() => { requestId = Client?.recents(); });

            return requestId ?? -1;
        }

        /// <summary>
        /// Tells the Service to do a file search and return the results via the UIInterface.
        /// </summary>
        /// <returns>See requestId parameter in SearchResponse.</returns>
        public int Search(string terms, ItemIdentifier folder, int maxResults)
        {
            int? requestId = null;

            TrySend(() => { requestId = Client?.search(terms, folder, maxResults); });

            // Uses the same -1 fallback as Recents. Results arrive later through SearchResponse,
            // carrying the id returned here.
            return requestId ?? -1;
        }

        /// <summary>
        /// Continues the last search if there were other results besides what we requested.
        /// </summary>
        /// <returns>True if there were additional results.</returns>
        public bool SearchMore(int requestId, int maxResults)
        {
            bool? success = null;

            TrySend(() => { success = Client?.searchMore(requestId, maxResults); });

            // false covers both "no further results" and "no reply", so callers cannot tell the
            // two apart.
            return success ?? false;
        }

        /// <summary>
        /// Gets the NTFS path for an item identified by an ItemIdentified.
        /// </summary>
        /// <returns>See requestId parameter in SysPathResponse.</returns>
        public int SysPath(ItemIdentifier id)
        {
            int? requestId = null;

            TrySend(() =>
            {
                requestId = Client?.sysPath(id);
            });

            return requestId ?? -1;
        }

        /// <summary>
        /// Gets the thumbnail for an item identified by an ItemIdentified.
        /// </summary>
        /// <returns>See requestId parameter in ThumbnailResponse.</returns>
        public int Thumbnail(ItemIdentifier id, int minSize)
        {
            int? requestId = null;

            TrySend(() =>
            {
                requestId = Client?.thumbnail(id, minSize);
            });

            return requestId ?? -1;
        }

        /// <summary>
        /// Gets the children of a folder with marked as favorite status.
        /// </summary>
        /// <returns>See requestId parameter in FolderChildrenResponse.</returns>
        public int GetFolderChildren(ItemIdentifier folder)
        {
            int? requestId = null;

            TrySend(() =>
            {
                requestId = Client?.getFolderChildren(folder);
            });

            return requestId ?? -1;
        }

        /// <summary>
        /// Writes the hidden states of the given items.
        /// </summary>
        public void WriteHiddenStates(List<ItemIdentifier> itemsToHide, List<ItemIdentifier> newMixedItems,
            List<ItemIdentifier> itemsToUnhide) =>
            TrySend(() => { Client?.writeHiddenStates(itemsToHide, newMixedItems, itemsToUnhide); });
        /// <summary>
        /// Same as WriteHiddenStates but is used for sync
        /// metrics. Will not log sync metrics when sync is
        /// favorited or unfavorited via context menu item.
        /// </summary>
        public void WriteHiddenStatesSyncNoMetrics(List<ItemIdentifier> itemsToHide, List<ItemIdentifier> newMixedItems,
            List<ItemIdentifier> itemsToUnhide)
        {
            TrySend(() => { Client?.writeHiddenStatesSyncNoMetrics(itemsToHide, newMixedItems, itemsToUnhide); });
        }

        /// <summary>
        /// Returns the hidden states (see HiddenState definition) for the items passed in.
        /// </summary>
        /// <param name="itemIds"></param>
        /// <returns>A map of the input item IDs to their respective states. If there are IDs that
        /// are not contained in the service response, then their state will be assumed to be HiddenState.NotHidden</returns>
        public Dictionary<string, int> GetHiddenStates(List<ItemIdentifier> itemIds)
        {
            // Stays null when nothing is assigned. Unlike the other queries there is no empty
            // fallback, so callers must check for null as well as for IDs absent from the map.
            Dictionary<string, int> hiddenStates = null;

            TrySend(() =>
            {
                hiddenStates = Client.getHiddenStates(itemIds);
            });

            return hiddenStates;
        }

        /// <summary>
        /// Obtains the ItemIdentifier corresponding to a SysPath
        /// </summary>
        public ItemInfo ItemIdentifier(string sysPath)
        {
            // Starts as an empty ItemInfo, so a call that never assigns returns an empty object
            // rather than null.
            ItemInfo id = new ItemInfo();

            TrySend(() =>
            {
                id = Client.itemInfo(sysPath).Item;
            });
            return id;
        }

        /// <summary>
        /// Checks for any currently open synced files.
        /// </summary>
        public int OpenFiles()
        {
            int? requestId = null;

            TrySend(() =>
            {
                requestId = Client?.openFiles();
            });

            return requestId ?? -1;
        }

        /// <summary>
        /// Shows the requested item in our webapp.
        /// </summary>
        public void ShowInWebApp(ItemIdentifier id, string itemName) => TrySend(() => { Client?.showInWebApp(id, itemName); });

        public void CopySharedLink(ItemIdentifier id, string itemName) => TrySend(() => { Client?.copySharedLink(id, itemName); });
        public void CopySharedLinkForItemsAccessibleViaSharedLinkOnly(string sharedLink, string itemName) => TrySend(() => { Client?.copySharedLinkForItemsAccessibleViaSharedLinkOnly(sharedLink, itemName); });

        /// <summary>
        /// Opens our share dialog in the webview for the requested item.
        /// </summary>
        public void LaunchShareDialog(ItemIdentifier id) => TrySend(() => { Client?.launchShareDialog(id); });

        /// <summary>
        /// Reports a failure of the share dialog.
        /// </summary>
        public void ReportShareDialogFailure(ItemIdentifier id, ShareFailureReason failureReason, string action) => TrySend(() => { Client?.reportShareDialogFailure(id, failureReason, action); });

        /// <summary>
        /// Emails the share link for the given item from the user's account.
        /// </summary>
        public void EmailSharedLink(ItemIdentifier id, string emailData) => TrySend(() => { Client?.emailSharedLink(id, emailData); });

        /// <summary>
        /// Opens the WebApp.
        /// </summary>
        public void OpenWebApp() => TrySend(() => { Client?.openWebApp(); });

        /// <summary>
        /// Handles opening URL failures.
        /// </summary>
        public void HandleOpeningUrlFailure(OpenUrlActionType actionType, string exceptionMessage) => TrySend(() => { Client?.handleOpeningUrlFailure(actionType, exceptionMessage); });

        /// <summary>
        /// Returns the ProcessId of the running service.
        /// </summary>
        /// <returns> the integer ProcessId </returns>
        public int ProcessId()
        {
            int? processId = null;

            TrySend(() =>
            {
                processId = Client?.processId();
            });
            // Falls back to 0 rather than -1, so 0 means no process id was obtained.
            return processId ?? 0;
        }

        /// <summary>
        /// Returns information about the current network activity of the Service.
        /// </summary>
        /// <returns> the NetworkActivityInfo </returns>
        public NetworkActivityInfo NetworkActivity()
        {
            NetworkActivityInfo nai = null;

            TrySend(() =>
            {
                nai = Client?.networkActivity();
            });

            // Returns null when no reply was assigned. Filetransfers and
            // RunCoAuthoringAutoProvisioningScript follow the same rule.
            return nai;
        }

        /// <summary>
        /// Returns the current state of all file uploads/downloads.
        /// </summary>
        public TransferSnapshot Filetransfers()
        {
            TransferSnapshot transferSnapshot = null;

            TrySend(() =>
            {
                transferSnapshot = Client?.fileTransfers();
            });

            return transferSnapshot;
        }

        /// <summary>
        /// Sends a metric to be recorded for the Service. 
        /// Metrics are intended to be fire-and-forget. 
        /// Non-essential metrics should not cause your application to block if they fail to be recorded.
        /// </summary>
        /// <param name="moduleName">The module name context for this metric.</param>
        /// <param name="metricName">The name of the metric.</param>
        /// <param name="metricType">The type of the metric.</param>
        /// <param name="metricValue">The values of the metric.</param>
        /// <param name="keyValuePairs">The extra keys and values associated with this metric.</param>
        public void SendMetric(string moduleName, string metricName, MetricType metricType, long metricValue, Dictionary<string, string> keyValuePairs) => TrySend(() => { Client?.sendMetric(moduleName, metricName, metricType, metricValue, keyValuePairs); });

        /// <summary>
        /// Returns the items which have sync problems.
        /// </summary>
        public List<ProblemItem> ProblemItems(bool includeDependencyFailures, bool localOnly)
        {
            List<ProblemItem> problemItems = null;

            TrySend(() =>
            {
                problemItems = Client?.problemItems(includeDependencyFailures, localOnly);
            });

            // Never null. An empty list covers both "no problem items" and "no reply".
            return problemItems ?? new List<ProblemItem>();
        }

        /// <summary>
        /// Sends feedback to the server.
        /// </summary>
        public void SendFeedback(Feedback feedback) => TrySend(() => { Client?.sendFeedback(feedback); });

        /// <summary>
        /// Triggers log transfer to complete.
        /// </summary>
        public void SendFeedbackTransferClosed() => TrySend(() => { Client?.sendFeedbackTransferClosed(); });

        /// <summary>
        /// Used to tell the Sync engine what the user clicked so it can act appropriately.
        /// </summary>
        public void ShowPromptResponse(int requestId, PromptResponse response, bool secureServer = false) =>
            TrySend(() => { Client?.showPromptResponse(requestId, response); }, secureServer);

        /// <summary>
        /// Starts the partner cleanup.
        /// </summary>
        public bool StartSyncCleanup()
        {
            bool? success = null;

            TrySend(() => { success = Client?.startSyncCleanup(); });

            // false when no reply was assigned, the same value as a failed start.
            return success ?? false;
        }

        /// <summary>
        /// Same fallback as StartSyncCleanup: false stands for either a failure or no reply.
        /// </summary>
        public bool CleanSyncSupportFiles()
        {
            bool? success = null;

            TrySend(() => { success = Client?.cleanSyncSupportFiles(); });

            return success ?? false;
        }

        public string SyncSysPath()
        {
            string path = null;

            TrySend(() => { path = Client?.syncSysPath(); });

            // Never null. An empty string means no path was obtained.
            return path ?? string.Empty;
        }

        public void RetryProblemItems() => TrySend(() => { Client?.retryProblemItems(); });

        public bool OfficeVersionSupportsCoAuth()
        {
            var isSupporting = false;

            // The ?? is needed because Client?. yields a bool?; a null Client gives false.
            TrySend(() => { isSupporting = Client?.officeVersionSupportsCoAuth() ?? false; });

            return isSupporting;
        }

        public CoAuthOnboardingSetupInfo RunCoAuthoringAutoProvisioningScript()
        {
            CoAuthOnboardingSetupInfo result = null;
            TrySend(() => { result = Client?.runCoAuthoringAutoProvisioningScript(); });

            return result;
        }

        public bool IsCoAuthoringSetupCompleted()
        {
            bool? success = null;

            TrySend(() => { success = Client?.isCoAuthoringSetupCompleted(); });

            return success ?? false;
        }

        /// <summary>
        /// Asks the Service to create a new canvas file, or to use an existing one; false when it could not.
        /// </summary>
        public bool CreateCanvasFile()
        {
            bool? success = null;

            TrySend(() => { success = Client?.createCanvasFile(); });

            return success ?? false;
        }
        
        public void NoUIControlledPopoverFTUXWasShownAtStartup() => TrySend(() => { Client?.noUIControlledPopoverFTUXWasShownAtStartup(); });

        public void PopoverClosed(PopoverNotificationType notificationType) =>
            TrySend(() => { Client?.popoverClosed(notificationType); });

        public string GetWebappUrl()
        {
            var fallbackUrl = "https://app.cloudsync.example/";
            // Keeps the built-in address when Client is null or the engine returns null. Only a
            // non-null reply replaces it.
            TrySend(() => { fallbackUrl = Client?.getWebappUrl() ?? fallbackUrl; });
            return fallbackUrl;
        }

        public void OpenAXCenter(OpenAXCenterEntryPoint requestedFrom, OpenAXCenterContext context) =>
            TrySend(() => { Client?.openAXCenter(requestedFrom, context); });

        public AuthTokenInfo GetAuthToken()
        {
            AuthTokenInfo authTokenInfo = null;
            TrySend(() => { authTokenInfo = Client?.getAuthToken(); });

            // Never null. Without a reply the caller gets a new AuthTokenInfo with no fields set.
            return authTokenInfo ?? new AuthTokenInfo();
        }

        public bool GetSkipShareDialogOnCopySharedLink()
        {
            var enabled = false;
            // A null Client yields false, the same as the setting being off.
            TrySend(() => { enabled = Client?.getSkipShareDialogOnCopySharedLink() ?? false; });
            return enabled;
        }

        public void SetSkipShareDialogOnCopySharedLink(bool enabled) =>
            TrySend(() => { Client?.setSkipShareDialogOnCopySharedLink(enabled); });
        #endregion
    }
}
