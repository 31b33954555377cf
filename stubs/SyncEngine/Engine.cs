// Stand-in for the sync engine's side of UIToSync: each call is answered from the local folder the
// stand-in was started on. Calls that return a request id send their results to the UI through
// UIClient after they return; calls with nothing to compute here print what was asked.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using BelleLin;
using SyncUIIPC;

namespace SyncEngine
{
    internal sealed class Engine : UIToSync.ISync
    {
        private const string RootId = "0";

        private readonly string root;
        private readonly UIClient ui;
        private readonly Action onQuit;
        private readonly object locker = new object();
        private readonly Dictionary<int, IEnumerator<string>> searches = new Dictionary<int, IEnumerator<string>>();
        private readonly Dictionary<string, HiddenState> hiddenStates = new Dictionary<string, HiddenState>();
        private readonly BlockingCollection<Action> toUI = new BlockingCollection<Action>();
        private int lastRequestId;

        public Engine(string root, UIClient ui, Action onQuit)
        {
            this.root = root;
            this.ui = ui;
            this.onQuit = onQuit;
            new Thread(() => { foreach (var send in toUI.GetConsumingEnumerable()) send(); }) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Waits until the UI answers, then tells it the engine is ready, online and logged in, and
        /// where the synced folder is.
        /// </summary>
        public void TellUIReady()
        {
            while (ui.LastUsedLoginFlow() == null)
            {
                Thread.Sleep(1000);
            }
            ui.EngineReady();
            ui.OnlineStatus(OnlineStatus.Online);
            ui.LoginStatus(LoginStatus.LoggedIn);
            ui.UpdateFeatureFlips(new EngineFeatures { MilarenRootPath = root });
        }

        public int processId() => Process.GetCurrentProcess().Id;

        public void quit(QuitReason reason)
        {
            Asked();
            onQuit();
        }

        public int search(string terms, ItemIdentifier folder, int maxResults)
        {
            var words = terms.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            var matches = Directory.EnumerateFileSystemEntries(folder == null ? root : PathOf(folder), "*", SearchOption.AllDirectories)
                .Where(path => words.All(word => Path.GetFileName(path).IndexOf(word, StringComparison.OrdinalIgnoreCase) >= 0));
            lock (locker)
            {
                searches[++lastRequestId] = matches.GetEnumerator();
                return Later(lastRequestId, id => SendSearchPage(id, maxResults));
            }
        }

        public bool searchMore(int requestId, int maxResults)
        {
            lock (locker)
            {
                if (!searches.ContainsKey(requestId))
                {
                    return false;
                }
            }
            Later(requestId, id => SendSearchPage(id, maxResults));
            return true;
        }

        public int recents() => Later(NextRequestId(), id =>
            ui.RecentsResponse(id, new RecentsResults
            {
                Code = MilarenItemRequestReturnCode.Success,
                Results = Directory.EnumerateFiles(root, "*", SearchOption.AllDirectories)
                    .OrderByDescending(File.GetLastWriteTimeUtc).Take(sync_uiConstants.RecentsLimit).Select(InfoOf).ToList()
            }));

        public int getFolderChildren(ItemIdentifier folder) => Later(NextRequestId(), id =>
        {
            var path = PathOf(folder);
            var exists = Directory.Exists(path);
            ui.FolderChildrenResponse(id, new FolderChildrenResults
            {
                Code = exists ? FolderChildrenReturnCode.Success : FolderChildrenReturnCode.ItemNotFound,
                Results = exists ? Directory.EnumerateFileSystemEntries(path).Select(InfoOf).ToList() : new List<ItemInfo>(),
                FolderFetchRequired = false
            });
        });

        public int sysPath(ItemIdentifier id) => Later(NextRequestId(), requestId =>
        {
            var path = PathOf(id);
            if (File.Exists(path) || Directory.Exists(path))
            {
                ui.SysPathResponse(requestId, path, ShellReturnCode.Success);
            }
            else
            {
                ui.SysPathResponse(requestId, string.Empty, ShellReturnCode.ErrInvalidId);
            }
        });

        public int thumbnail(ItemIdentifier id, int minSize) =>
            Later(NextRequestId(), requestId => ui.ThumbnailResponse(requestId, new byte[0], ThumbnailRequestReturnCode.ErrOther));

        /// <summary>
        /// The files under the folder that some process holds open: the targets of /proc/&lt;pid&gt;/fd/*
        /// that lie under it, with the process's name from /proc/&lt;pid&gt;/comm. Without /proc, none.
        /// </summary>
        public int openFiles() => Later(NextRequestId(), id =>
        {
            var files = new List<OpenFile>();
            var processes = Directory.Exists("/proc") ? Directory.EnumerateDirectories("/proc").Where(dir => int.TryParse(Path.GetFileName(dir), out _)) : new string[0];
            foreach (var process in processes)
            {
                try
                {
                    var appName = File.ReadAllText(Path.Combine(process, "comm")).Trim();
                    files.AddRange(Directory.EnumerateFileSystemEntries(Path.Combine(process, "fd")).Select(LinkTarget)
                        .Where(path => path.StartsWith(root + Path.DirectorySeparatorChar) && File.Exists(path))
                        .Select(path => new OpenFile { SysPath = path, AppName = appName }));
                }
                catch (Exception)
                {
                    // The process has ended, or its files aren't ours to read.
                }
            }
            ui.OpenFilesResponse(id, files);
        });

        public ItemInfoResult itemInfo(string sysPath)
        {
            var path = Path.GetFullPath(sysPath);
            if (path.StartsWith(root + Path.DirectorySeparatorChar) && (File.Exists(path) || Directory.Exists(path)))
            {
                return new ItemInfoResult { Item = InfoOf(path), ErrorCode = ItemInfoErrorCode.None };
            }
            return new ItemInfoResult { ErrorCode = ItemInfoErrorCode.InvalidItem };
        }

        public Dictionary<string, int> getHiddenStates(List<ItemIdentifier> itemIds)
        {
            lock (locker)
            {
                return itemIds.Select(id => id.Id).Distinct().ToDictionary(id => id, id => (int)HiddenStateOf(id));
            }
        }

        public void writeHiddenStates(List<ItemIdentifier> itemsToHide, List<ItemIdentifier> newMixedItems, List<ItemIdentifier> itemsToUnhide)
        {
            lock (locker)
            {
                itemsToHide.ForEach(item => hiddenStates[item.Id] = HiddenState.Hidden);
                newMixedItems.ForEach(item => hiddenStates[item.Id] = HiddenState.Mixed);
                itemsToUnhide.ForEach(item => hiddenStates.Remove(item.Id));
            }
        }

        public void writeHiddenStatesSyncNoMetrics(List<ItemIdentifier> itemsToHide, List<ItemIdentifier> newMixedItems, List<ItemIdentifier> itemsToUnhide) =>
            writeHiddenStates(itemsToHide, newMixedItems, itemsToUnhide);

        // Nothing to compute here: each says what was asked and answers plainly.
        public void uiReady(bool abort) => Asked();
        public NetworkActivityInfo networkActivity() => Answer(new NetworkActivityInfo());
        public TransferSnapshot fileTransfers() => Answer(new TransferSnapshot { UploadFiles = new List<Transfer>(), DownloadFiles = new List<Transfer>() });
        public bool hasActiveOnDemandDownloads() => Answer(false);
        public bool hasOpenIWorkSessions() => Answer(false);
        public void showInWebApp(ItemIdentifier itemIdentifier, string itemName) => Asked();
        public void copySharedLink(ItemIdentifier itemIdentifier, string itemName) => Asked();
        public void copySharedLinkForItemsAccessibleViaSharedLinkOnly(string sharedLink, string itemName) => Asked();
        public void launchShareDialog(ItemIdentifier itemIdentifier) => Asked();
        public void reportShareDialogFailure(ItemIdentifier itemIdentifier, ShareFailureReason failureReason, string action) => Asked();
        public void emailSharedLink(ItemIdentifier itemIdentifier, string emailData) => Asked();
        public void openWebApp() => Asked();
        public void handleOpeningUrlFailure(OpenUrlActionType actionType, string exceptionMessage) => Asked();
        public void sendMetric(string moduleName, string metricName, MetricType metricType, long metricValue, Dictionary<string, string> keyValuePairs) => Asked();
        public List<ProblemItem> problemItems(bool includeDependencyFailures, bool localOnly) => Answer(new List<ProblemItem>());
        public void sendFeedback(Feedback feedback) => Asked();
        public void sendFeedbackTransferClosed() => Asked();
        public void showPromptResponse(int requestId, PromptResponse response) => Asked();
        public void waitForConfiguredVolumeMountedResponse() => Asked();
        public bool fuseKextIsLoadable() => Answer(false);
        public bool startSyncCleanup() => Answer(false);
        public bool cleanSyncSupportFiles() => Answer(false);
        public string syncSysPath() => Answer(string.Empty);
        public void retryProblemItems() => Asked();
        public bool officeVersionSupportsCoAuth() => Answer(false);
        public CoAuthOnboardingSetupInfo runCoAuthoringAutoProvisioningScript() => Answer(new CoAuthOnboardingSetupInfo());
        public bool isCoAuthoringSetupCompleted() => Answer(false);
        public bool createCanvasFile() => Answer(false);
        public void noUIControlledPopoverFTUXWasShownAtStartup() => Asked();
        public void popoverClosed(PopoverNotificationType popoverNotificationType) => Asked();
        public void mountVolumeChanged(string volume_uuid, bool preserve_unsynced_content) => Asked();
        public string getWebappUrl() => Answer(string.Empty);
        public void openAXCenter(OpenAXCenterEntryPoint requestedFrom, OpenAXCenterContext context) => Asked();
        public void volumeMountStateChanged(bool currently_mounted) => Asked();
        public AuthTokenInfo getAuthToken() => Answer(new AuthTokenInfo());
        public KnownFolderSyncStatus getFolderSyncStatus() => Answer(new KnownFolderSyncStatus());
        public KnownFolderRedirectionResult setFolderSyncEnabled(bool enabled) => Answer(new KnownFolderRedirectionResult());
        public bool getSkipShareDialogOnCopySharedLink() => Answer(false);
        public void setSkipShareDialogOnCopySharedLink(bool enabled) => Asked();

        private static T Answer<T>(T answer, [CallerMemberName] string call = null)
        {
            Asked(call);
            return answer;
        }

        private static void Asked([CallerMemberName] string call = null)
        {
            Console.WriteLine($"Asked: {call}");
        }

        private int NextRequestId()
        {
            lock (locker)
            {
                return ++lastRequestId;
            }
        }

        /// <summary>Returns the request id; send runs once the call has been answered.</summary>
        private int Later(int requestId, Action<int> send)
        {
            toUI.Add(() => send(requestId));
            return requestId;
        }

        /// <summary>Sends up to maxResults more matches; a short page ends the search.</summary>
        private void SendSearchPage(int requestId, int maxResults)
        {
            var results = new List<ItemInfo>();
            lock (locker)
            {
                if (!searches.TryGetValue(requestId, out var matches))
                {
                    return;
                }
                while (results.Count < maxResults && matches.MoveNext())
                {
                    results.Add(InfoOf(matches.Current));
                }
                if (results.Count < maxResults)
                {
                    searches.Remove(requestId);
                }
            }
            ui.SearchResponse(requestId, new SearchResults { Code = MilarenItemRequestReturnCode.Success, Results = results });
        }

        [DllImport("libc", SetLastError = true)]
        private static extern IntPtr readlink(string path, byte[] buffer, IntPtr size);

        private static string LinkTarget(string link)
        {
            var buffer = new byte[4096];
            var length = readlink(link, buffer, (IntPtr)buffer.Length).ToInt64();
            return length < 0 ? string.Empty : Encoding.UTF8.GetString(buffer, 0, (int)length);
        }

        private string PathOf(ItemIdentifier id) => id.Id == RootId ? root : Path.Combine(root, id.Id);

        private HiddenState HiddenStateOf(string id) => hiddenStates.TryGetValue(id, out var state) ? state : HiddenState.NotHidden;

        /// <summary>An item's id is its path below the folder, with '/' between the names.</summary>
        private ItemIdentifier IdentifierOf(string path, bool isFolder) => new ItemIdentifier
        {
            Id = path.Length == root.Length ? RootId : path.Substring(root.Length + 1).Replace(Path.DirectorySeparatorChar, '/'),
            ItemType = isFolder ? ItemType.Folder : ItemType.File,
            FileSystem = FileSystem.Milaren
        };

        private ItemInfo InfoOf(string path)
        {
            var isFolder = Directory.Exists(path);
            var id = IdentifierOf(path, isFolder);
            var parents = id.Id.Split('/').Reverse().Skip(1).Reverse().ToList();
            var pathIds = parents.Select((name, i) => new ItemIdentifier
            {
                Id = string.Join("/", parents.Take(i + 1)),
                ItemType = ItemType.Folder,
                FileSystem = FileSystem.Milaren
            }).ToList();
            var info = new ItemInfo
            {
                Id = id,
                Name = Path.GetFileName(path),
                Path = parents,
                PathIds = pathIds,
                ParentId = pathIds.LastOrDefault()?.Id ?? RootId,
                CreatedAt = new DateTimeOffset(File.GetCreationTimeUtc(path)).ToUnixTimeSeconds(),
                ModifiedAt = new DateTimeOffset(File.GetLastWriteTimeUtc(path)).ToUnixTimeSeconds(),
                Size = isFolder ? 0 : new FileInfo(path).Length
            };
            if (parents.Count > 0)
            {
                info.ParentName = parents.Last();
            }
            lock (locker)
            {
                info.HiddenState = HiddenStateOf(id.Id);
            }
            return info;
        }
    }
}
