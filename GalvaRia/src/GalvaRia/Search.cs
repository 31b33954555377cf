/*
 * Runs text searches through IPC, keeps one current request id, and reports results and
 * search-folder changes through two events. Perform trims the term and builds a key from the
 * folder id and the term so that repeats can be skipped, cancels any running request, then starts
 * a new one. Its callback drops any response whose id is not the current one. More asks for
 * further results on that same id. The folder is chosen in a dialog, cleared, or pushed from the
 * shell through the IPC callback set in the constructor.
 */
namespace GalvaRia
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Forms;
    using GalvaRia.Model;
    using GalvaRia.UI;
    using Shared;
    using Shared.UI;
    using FolderBrowserDialog = System.Windows.Forms.FolderBrowserDialog;
    using Res = GalvaRia.Properties.Resources;

    internal sealed class Search : IDisposable
    {
        /// <summary>
        /// Results of Perform: Redundant when the key matches the previous one and force is false,
        /// Whitespace when the trimmed term is empty, and InvalidRequestId when IPC.Search hands
        /// back the sentinel.
        /// </summary>
        internal enum PerformError
        {
            Success,
            Redundant,
            Whitespace,
            InvalidRequestId
        }

        internal delegate void SearchResultEvent(MilarenItemRequestReturnCode code, List<SearchResultItem>? results);
        internal delegate void SearchFolderChangedEvent(SearchFolder? searchFolder, bool fromShell);

        internal event SearchResultEvent? SearchResult;
        internal event SearchFolderChangedEvent? SearchFolderChanged;

        /// <summary>
        /// Sentinel for "no search running"; Searching, CancelCurrentSearch and the result callback
        /// all compare against it.
        /// </summary>
        private const int InvalidRequestId = -1;
        /// <summary>
        /// Page size used both for the first request and for every More call.
        /// </summary>
        private const int MaxSearchResults = 20;
        private const string NativeUISearchMetric = "native_ui_search";
        private const string NativeUISearchInFolderMetric = "native_ui_search_in_folder";

        private SearchFolder? searchFolder = null;
        private int currentSearchRequestId = InvalidRequestId;
        private string lastSearchKey = string.Empty;
        /// <summary>
        /// Start path for the folder dialog; filled from MilarenRootPath on first use, then set to
        /// each path the user confirms, even one that is later rejected.
        /// </summary>
        private string searchFolderBrowseStart = string.Empty;

        internal Search()
        {
            // Folder changes that come from the shell arrive here with fromShell true, so
            // subscribers can tell them apart from changes made in this UI.
            IPC.SearchFolderCallback = (SearchFolder searchFolder) => UpdateSearchFolder(searchFolder, true);
        }

        internal SearchFolder? SearchFolder
        {
            get
            {
                return searchFolder;
            }
        }

        internal bool Searching
        {
            get
            {
                return currentSearchRequestId != InvalidRequestId;
            }
        }

        public void Dispose()
        {
        }

        internal PerformError Perform(string term, bool force)
        {
            Logger.Info($"search term: '{term}'");

            term = term.Trim();
            // Example: "  cat " with folder id "abc" becomes "cat" and key "abc|cat"; the same
            // term with other spacing is Redundant, but the same term in another folder is not.
            var key = GenerateSearchKey(term);
            if (!force && key == lastSearchKey)
            {
                Logger.Info("Ignoring search - redundant");
                return PerformError.Redundant;
            }
            // The key is saved before the empty-term check, so a second empty term in a row
            // returns Redundant rather than Whitespace.
            lastSearchKey = key;

            // Cancelling comes before the empty check, so clearing the term still stops the
            // running search.
            CancelCurrentSearch();
            if (string.IsNullOrWhiteSpace(term))
            {
                Logger.Info("Ignoring search - empty");
                return PerformError.Whitespace;
            }

            currentSearchRequestId = IPC.Search(term, SearchFolder, MaxSearchResults, (int requestId, MilarenItemRequestReturnCode code, IEnumerable<SearchResultItem>? results) =>
            {
                Logger.Info($"request id: {requestId}, current search request id: {currentSearchRequestId}, code: {code}");
                // currentSearchRequestId is read when the callback runs, so replies to requests
                // that a newer Perform or a cancel has replaced are dropped.
                if (requestId != currentSearchRequestId)
                {
                    Logger.Info($"Discarding irrelevant search results - request id: {requestId}");
                    return;
                }

                List<SearchResultItem>? resultList = results != null ? results.ToList() : null;
                // A null or empty list, or any non-success code, ends the search before
                // subscribers are notified, so handlers already see Searching as false; the code
                // and list are still forwarded.
                if (resultList == null || resultList.Count == 0 || code != MilarenItemRequestReturnCode.Success)
                {
                    CancelCurrentSearch();
                }

                SendSearchResults(code, resultList);
                // Only the offline, timeout and other-error codes raise a tray warning, each
                // naming the service and the term.
                switch (code)
                {
                    case MilarenItemRequestReturnCode.ErrOffline:
                        TrayIcon.ShowNotification(Res.SearchOfflineNotificationTitle, StringUtils.SafeFormat(Res.SearchOfflineNotificationMessage, Res.ServiceName, term), Shared.Native.Shell32.NIIFFlags.NIIF_WARNING);
                        break;
                    case MilarenItemRequestReturnCode.ErrTimeout:
                        TrayIcon.ShowNotification(Res.SearchTimeoutNotificationTitle, StringUtils.SafeFormat(Res.SearchTimeoutNotificationMessage, Res.ServiceName, term), Shared.Native.Shell32.NIIFFlags.NIIF_WARNING);
                        break;

                    case MilarenItemRequestReturnCode.ErrOther:
                        TrayIcon.ShowNotification(Res.SearchErrorNotificationTitle, StringUtils.SafeFormat(Res.SearchErrorNotificationMessage, Res.ServiceName, term), Shared.Native.Shell32.NIIFFlags.NIIF_WARNING);
                        break;
                }
            });
            // Counted for every attempt that reaches IPC, including one that returns the sentinel
            // id.
            IPC.SendCountMetric(NativeUISearchMetric, 1);

            return currentSearchRequestId != InvalidRequestId ? PerformError.Success : PerformError.InvalidRequestId;
        }

        internal bool More()
        {
            Logger.Info($"request id: {currentSearchRequestId}");
            // On failure the search is reset, so Searching turns false and any late replies for
            // the old id are dropped.
            if (!IPC.SearchMore(currentSearchRequestId, MaxSearchResults))
            {
                CancelCurrentSearch();
                return false;
            }
            return true;
        }

        internal void PickSearchFolder()
        {
            Logger.Enter();
            IPC.SendCountMetric(NativeUISearchInFolderMetric, 1);
            // Stays false when the chosen path is missing, when its item id is empty, or when an
            // exception is thrown; each of these leads to the error prompt.
            bool success = false;
            try
            {
                using (FolderBrowserDialog dialog = new FolderBrowserDialog())
                {
                    if (string.IsNullOrEmpty(searchFolderBrowseStart))
                    {
                        searchFolderBrowseStart = EngineFeatures.Features.MilarenRootPath;
                    }

                    dialog.ShowNewFolderButton = false;
                    dialog.SelectedPath = searchFolderBrowseStart;
                    dialog.Description = Res.SearchFolderPickerTitle;
                    if (dialog.ShowDialog() == DialogResult.OK)
                    {
                        var path = searchFolderBrowseStart = dialog.SelectedPath;
                        if (System.IO.Directory.Exists(path))
                        {
                            var itemId = IPC.ItemIdentifier(path);
                            if (!string.IsNullOrEmpty(itemId.Id))
                            {
                                UpdateSearchFolder(new SearchFolder(itemId, path), false);
                                success = true;
                            }
                        }
                    }
                    else
                    {
                        // The user cancelled the dialog. Set the state in the UI to its current value.
                        UpdateSearchFolder(SearchFolder, false);
                        // Cancelling counts as success, so no prompt appears and subscribers get
                        // the unchanged folder.
                        success = true;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(Logger.LogLevel.Error, ex, "Failed to pick a new search folder");
            }

            if (!success)
            {
                PromptDlg.Show(StringUtils.SafeFormat(Res.InvalidSearchFolderMessage, Res.ProductName), null, Res.InvalidSearchFolderTitle);
            }
        }

        internal void ClearSearchFolder()
        {
            Logger.Enter();
            UpdateSearchFolder(null, false);
        }

        private void CancelCurrentSearch()
        {
            Logger.Enter();
            IPC.CancelSearch(currentSearchRequestId);
            // Resetting the id makes Searching false and causes the result callback to discard
            // replies for the old id.
            currentSearchRequestId = InvalidRequestId;
        }

        private string GenerateSearchKey(string term)
        {
            // Uses the folder stored at call time, so changing the folder changes the key and lets
            // the same term run again.
            return (searchFolder == null ? string.Empty : searchFolder.ID.Id) + "|" + term;
        }

        private void SendSearchResults(MilarenItemRequestReturnCode code, List<SearchResultItem>? results)
        {
            Logger.Info($"code: {code}, results: {results?.Count}");
            SearchResult.Invoke(code, results);
        }

        private void UpdateSearchFolder(SearchFolder? searchFolder, bool fromShell)
        {
            Logger.Info($"current search folder: {this.searchFolder}, new search folder: {searchFolder}, from shell: {fromShell}");
            // A folder whose id is "0" is stored as null, the same state ClearSearchFolder sets,
            // and subscribers are sent the stored value, not the argument.
            this.searchFolder = searchFolder?.ID.Id == "0" ? null : searchFolder;
            SearchFolderChanged.Invoke(this.searchFolder, fromShell);
        }
    }
}
