using System.Collections.Generic;
using BelleLin;
using Utilities;

namespace SyncUIIPC
{
    /// <summary>
    /// Incorporates methods that correspond to the functions defined in SyncToUI.
    /// These methods are called from the Service, not from our settings tool UI.
    /// </summary>
    public sealed class UIClient : IPCClient<SyncToUI.Client>
    {
        /// <summary>
        /// Both constructors build the pipe name from "UIServer", so the UI side must listen on the
        /// name made from the same base and suffix.
        /// </summary>
        public UIClient(bool useOptionalSuffix) : base(Utilities.Utilities.GetUniquePipeName("UIServer", useOptionalSuffix)) { }
        /// <param name="connectionAttempts">Defaults to 10. This is the TOTAL number of connection attempts. So if this is 10, it will try 10 times with with the sliding scale wait time between each attempt.</param>
        /// <param name="pipeSuffix">Suffix used to build the pipe name.</param>
        public UIClient(string pipeSuffix, int connectionAttempts = 10) : base(Utilities.Utilities.GetUniquePipeName("UIServer", pipeSuffix), connectionAttempts) { }
        #region Public Methods

        /// <summary>
        /// Called by the Sync to indicate that its engine is ready to start communicating.
        /// </summary>
        public void EngineReady() => TrySend(() => { Client?.engineReady();});

        /// <summary>
        /// Called from Service to open the FTUX.
        /// </summary>
        public void ShowFTUX() => TrySend(() => { Client?.showFTUX(); });

        /// <summary>
        /// Tells the UI which features are on or off.
        /// </summary>
        public void UpdateFeatureFlips(EngineFeatures features) => TrySend(() => { Client?.updateFeatureFlips(features);});

        public void OnlineStatus(OnlineStatus onlineStatus) => TrySend(() => { Client?.onlineStatus(onlineStatus);});

        public void LoginStatus(LoginStatus loginStatus) => TrySend(() => { Client?.loginStatus(loginStatus);});

        /// <returns> The last login flow used to sign in.</returns>
        public string LastUsedLoginFlow()
        {
            // Starts empty, but when Client is null the null-conditional assigns null over it, so
            // callers may get either null or an empty string.
            var flow = string.Empty;
            TrySend(() => { flow = Client?.lastUsedLoginFlow(); });
            return flow;
        }

        public void ApplicationStatus(ApplicationStatus applicationStatus) => TrySend(() => { Client?.applicationStatus(applicationStatus);});

        /// <summary>
        /// Tells the UI to display the preferences dialog.
        /// </summary>
        public void ShowPreferences() => TrySend(() => { Client.showPreferences();});

        /// <summary>
        /// Tells the UI to display the About dialog.
        /// </summary>
        public void ShowAboutDialog() => TrySend(() => { Client.showAboutDialog();});

        /// <summary>
        /// Tell the UI to open the search dialog.
        /// </summary>
        public void ShowSylaRioSearch() => TrySend(() => { Client.showSylaRioSearch();});

        public void SearchFolder(ItemInfo folder) => TrySend(() => { Client.searchInFolder(folder); });

        /// <summary>
        /// Returns the results of our prior call to Search.
        /// </summary>
        /// <param name="requestId">The request id returned to us in our prior call.</param>
        /// <param name="searchResults">The search results.</param>
        public void SearchResponse(int requestId, SearchResults searchResults) => TrySend(() => { Client?.searchResponse(requestId, searchResults); });

        /// <summary>
        /// Returns the results of our prior call to Recents.
        /// </summary>
        /// <param name="requestId">The request id returned to us in our prior call.</param>
        /// <param name="recentsResults">The recents results.</param>
        public void RecentsResponse(int requestId, RecentsResults recentsResults) => TrySend(() => { Client?.recentsResponse(requestId, recentsResults); });

        /// <summary>
        /// Returns the results of our prior call to SysPath.
        /// </summary>
        /// <param name="requestId">The request id returned to us in our prior call.</param>
        /// <param name="sysPath">The sys path.</param>
        public void SysPathResponse(int requestId, string sysPath, ShellReturnCode shellReturnCode) => TrySend(() => { Client?.sysPathResponse(requestId, sysPath, shellReturnCode); });

        /// <summary>
        /// Returns the results of our prior call to Thumbnail.
        /// </summary>
        /// <param name="requestId">The request id returned to us in our prior call.</param>
        /// <param name="thumbnail">The thumbnail.</param>
        public void ThumbnailResponse(int requestId, byte[] thumbnail, ThumbnailRequestReturnCode returnCode) =>
            TrySend(() => { Client?.thumbnailResponse(requestId, thumbnail, returnCode); });

        /// <summary>
        /// Returns the results of our prior call to GetFolderChildren.
        /// </summary>
        /// <param name="requestId">The request id returned to us in our prior call.</param>
        /// <param name="folderChildrenResults">The item info and marked favorite state of the folder children.</param>
        public void FolderChildrenResponse(int requestId, FolderChildrenResults folderChildrenResults) => TrySend(() => { Client?.folderChildrenResponse(requestId, folderChildrenResults); });

        /// <summary>
        /// Returns the open files found by a prior call to OpenFiles.
        /// </summary>
        /// <param name="requestId">The request id returned to us in our prior call.</param>
        /// <param name="openFiles">The list of open files.</param>
        public void OpenFilesResponse(int requestId, List<OpenFile> openFiles) => TrySend(() => { Client?.openFilesResponse(requestId, openFiles); });

        /// <summary>
        /// Tells the client that the problem item count changed.
        /// </summary>
        public void ProblemItemsChanged(ProblemItemCount problemItemCount) => TrySend(() => { Client?.problemItemsChanged(problemItemCount); });

        /// <summary>
        /// Tells the client to send feedback with a reason
        /// </summary>
        public Feedback RequestFeedback(SendFeedbackReason reason)
        {
            Feedback feedback = null;
            TrySend(() =>
            {
                feedback = Client?.requestFeedback(reason);
            });
            // Returns null when no reply was assigned, so callers must check before using the
            // feedback.
            return feedback;
        }

        /// <summary>
        /// Sends the feedback status to the client.
        /// </summary>
        public void SendFeedbackStatus(SendFeedbackInfo info) => TrySend(() => { Client?.sendFeedbackStatus(info);});

        public void ShowNotification(NotificationType notificationType, Dictionary<string, string> data) => TrySend(() => { Client?.showNotification(notificationType, data);});

        /// <summary>
        /// Shows a prompt dialog.
        /// </summary>
        /// <returns>request id</returns>
        public int ShowPrompt(PromptType promptType, Dictionary<string, string> data)
        {
            // The id returned here is the one ClosePrompt later takes. -1 means no prompt id was
            // obtained.
            int? requestId = null;

            TrySend(() =>
            {
                requestId = Client?.showPrompt(promptType, data);
            });

            return requestId ?? -1;
        }

        /// <summary>
        /// Called from the Sync engine to request a list of strings.
        /// </summary>
        /// <returns>The strings requested.</returns>
        public Dictionary<StringID, string> GetStrings(List<StringID> stringIds)
        {
            Dictionary < StringID, string> result = null;

            TrySend(() => { result = Client?.getStrings(stringIds); });

            // Returns null when no reply was assigned. Callers must handle a missing dictionary as
            // well as missing keys.
            return result;
        }

        /// <summary>
        /// Called from the Sync engine to ask whether an update is available.
        /// </summary>
        /// <returns>True if an update is available.</returns>
        public bool IsUpdateAvailable()
        {
            bool? status = null;

            TrySend(() => { status = Client?.isUpdateAvailable(); });

            // false covers both "no update" and "no reply".
            return status ?? false;
        }

        /// <summary>
        /// Sends the partner cleanup progress.
        /// </summary>
        public void SendSyncCleanupProgress(SyncCleanupProgress progress) => TrySend(() => { Client?.sendSyncCleanupProgress(progress); });

        /// <summary>
        /// Called from the Sync engine to close a prompt dialog.
        /// </summary>
        public void ClosePrompt(PromptType promptType, int requestId) => TrySend(() => { Client?.closePrompt(promptType, requestId); });

        public string GetWebView2Version()
        {
            // Same as LastUsedLoginFlow: the empty start value is replaced by null when Client is
            // null.
            var version = string.Empty;

            TrySend(() => { version = Client?.getWebView2Version(); });

            return version;
        }

        public void ShowPopoverNotification(PopoverNotificationType notificationType) =>
            TrySend(() => { Client?.showPopoverNotification(notificationType); });

        public void ShowDesktopAXCenter(string contextQuery) =>
            TrySend(() => { Client?.showDesktopAXCenter(contextQuery); } );
        #endregion
    }
}
