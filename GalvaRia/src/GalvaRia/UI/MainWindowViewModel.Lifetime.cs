/*
 * Holds the lifetime side of the main window view model: status properties and their change
 * effects, startup helpers, event listeners, metrics helpers, shutdown and Dispose. Engine
 * callbacks feed the OnlineStatus, LoginStatus and ApplicationStatus setters, and each real change
 * refreshes the tray icon and search state. StartLifetimeManagement runs a background thread that
 * reports UI readiness to the engine and then blocks until the engine process exits. After that
 * exit the thread waits for prompts, runs queued closures, shuts down IPC and calls Dispose. It
 * then asks the UI dispatcher to show any pending update notice and close every window. The
 * listeners created by ListenForUpdates and ListenForInstaller stay in fields until Dispose
 * releases them.
 */
using System;

namespace GalvaRia.UI
{
    internal sealed partial class MainWindowViewModel : Shared.UI.NotifyPropertyChangedBase, IDisposable
    {
        public GalvaRia.Model.OnlineStatus OnlineStatus
        {
            get
            {
                return this.onlineStatus;
            }
            set
            {
                // Equal values return early, so a repeated status from the engine raises no
                // notification, log line, tray refresh or search update. Setting Online twice runs
                // those effects once.
                if (this.onlineStatus == value)
                {
                    return;
                }
                Shared.Logger.Info(string.Format("value: {0}", value));
                this.onlineStatus = value;
                this.OnPropertyChanged(nameof(OnlineStatus));
                this.UpdateTrayIcon();
                this.UpdateSearchState();
            }
        }
        public GalvaRia.Model.LoginStatus LoginStatus
        {
            get
            {
                return this.loginStatus;
            }
            set
            {
                if (this.loginStatus == value)
                {
                    return;
                }
                Shared.Logger.Info(string.Format("value: {0}", value));
                this.loginStatus = value;
                this.OnPropertyChanged(nameof(LoginStatus));
                // UIEnabled is raised here as well, so bound views re-read it whenever the login
                // status really changes.
                this.OnPropertyChanged(nameof(UIEnabled));
                this.UpdateTrayIcon();
                this.UpdateSearchState();
            }
        }
        public GalvaRia.Model.ApplicationStatus ApplicationStatus
        {
            get
            {
                return this.applicationStatus;
            }
            set
            {
                if (this.applicationStatus == value)
                {
                    return;
                }
                Shared.Logger.Info(string.Format("value: {0}", value));
                this.applicationStatus = value;
                this.OnPropertyChanged(nameof(ApplicationStatus));
                this.UpdateTrayIcon();
                this.UpdateSearchState();
            }
        }
        public string SearchTerm
        {
            get
            {
                return this.searchTerm;
            }
            set
            {
                // Plain string equality is used, so null and an empty string count as different
                // values and switching between them starts a search.
                if (this.searchTerm == value)
                {
                    return;
                }
                Shared.Logger.Info("value: " + value);
                this.searchTerm = value;
                this.OnPropertyChanged(nameof(SearchTerm));
                // Every distinct term runs a search straight from the setter, passing false as the
                // second argument.
                this.Search(this.searchTerm, false);
            }
        }
        /// <summary>
        /// Command objects exposed for binding; the private setters mean only this class assigns
        /// them.
        /// </summary>
        public Shared.UI.BasicCommand HideWindowCommand { private set; get; }
        public Shared.UI.BasicCommand SearchButtonCommand { private set; get; }
        public Shared.UI.BasicCommand ClearSearchFolderCommand { private set; get; }
        public Shared.UI.BasicCommand SearchFolderBrowse { private set; get; }
        public Shared.UI.BasicCommand SearchFieldEnterCommand { private set; get; }
        public Shared.UI.BasicCommand ProblemItemsCommand { private set; get; }
        public Shared.UI.BasicCommand HideUnhideCommand { private set; get; }
        public Shared.UI.BasicCommand OpenRootFolderCommand { private set; get; }
        public Shared.UI.BasicCommand OpenWebPageCommand { private set; get; }
        public Shared.UI.BasicCommand HelpCenterCommand { private set; get; }
        public Shared.UI.BasicCommand SendFeedbackCommand { private set; get; }
        public Shared.UI.BasicCommand AboutCommand { private set; get; }
        public Shared.UI.BasicCommand QuitCommand { private set; get; }
        public Shared.UI.BasicCommand UpdateCommand { private set; get; }
        public Shared.UI.BasicCommand DismissUpdateCommand { private set; get; }
        public Shared.UI.BasicCommand LogoutCommand { private set; get; }
        public Shared.UI.BasicCommand DefaultItemActionCommand { private set; get; }
        public Shared.UI.BasicCommand OpenItemCommand { private set; get; }
        public Shared.UI.BasicCommand ShowItemCommand { private set; get; }
        public Shared.UI.BasicCommand ViewItemOnWebCommand { private set; get; }
        public Shared.UI.BasicCommand CopySharedLinkCommand { private set; get; }
        public Shared.UI.BasicCommand ShareCommand { private set; get; }
        public Shared.UI.BasicCommand UnhideItemContextMenuCommand { private set; get; }
        public Shared.UI.BasicCommand AskMilarenAICommand { private set; get; }
        public Shared.UI.BasicCommand SummarizeWithMilarenAICommand { private set; get; }
        /// <summary>
        /// Yields null when there is no current application, no main window, or the main window is
        /// not of type MainWindow.
        /// </summary>
        private MainWindow MainWindow => System.Windows.Application.Current?.MainWindow as MainWindow;

        /// <summary>
        /// Each disposable field is disposed and then set to null, so a second call skips them.
        /// LandeLin.Stop is still called on every call.
        /// </summary>
        public void Dispose()
        {
            LandeLin.Stop();

            if (this.updateAvailableListener != null)
            {
                this.updateAvailableListener.Dispose();
                this.updateAvailableListener = null;
            }
            if (this.installListener != null)
            {
                this.installListener.Dispose();
                this.installListener = null;
            }
            if (this.uninstallListener != null)
            {
                this.uninstallListener.Dispose();
                this.uninstallListener = null;
            }
            if (this.installForceQuitListener != null)
            {
                this.installForceQuitListener.Dispose();
                this.installForceQuitListener = null;
            }
            if (this.uninstallForceQuitListener != null)
            {
                this.uninstallForceQuitListener.Dispose();
                this.uninstallForceQuitListener = null;
            }
            if (this.problemItems != null)
            {
                this.problemItems.Dispose();
                this.problemItems = null;
            }
            if (this.notificationHandler != null)
            {
                this.notificationHandler.Dispose();
                this.notificationHandler = null;
            }
            if (this.search != null)
            {
                this.search.Dispose();
                this.search = null;
            }
            if (this.hideUnhide != null)
            {
                this.hideUnhide.Dispose();
                this.hideUnhide = null;
            }
        }

        /// <summary>
        /// Starts the RalleLin cleanup only after the first-run dialog closes, plus a delay, so the
        /// two do not run at the same time. If no dialog was shown, the engine is told and the
        /// cleanup starts at once.
        /// </summary>
        private static void HandleShowFTUX()
        {
            Shared.Logger.Enter();

            if (StartupDialog.ShowNext())
            {
                StartupDialog.Closed += () =>
                {
                    Shared.Logger.Info("Delay starting RalleLin cleanup");
                    Shared.TimerUtils.OneShotDispatchTimer(
                        StartupDialogSyncCleanupDelay,
                        () => LandeLin.Start());
                };
            }
            else
            {
                // No FTUX dialog was shown, notify the engine.
                GalvaRia.Model.IPC.NoUIControlledPopoverFTUXWasShownAtStartup();
                LandeLin.Start();
            }
        }

        /// <summary>
        /// Runs only when SeenHideUnhideFTUX is true and NextHideUnhideReminderTime is missing or
        /// empty, so an existing timestamp is never overwritten.
        /// </summary>
        private static void BackfillHideUnhideReminderTimestamp()
        {
            // Backfill the reminder timestamp for users who already saw the Hide/Unhide FTUX.
            if (Shared.RegistryUtils.GetCurrentUserBool("SeenHideUnhideFTUX", false) &&
                string.IsNullOrEmpty(Shared.RegistryUtils.GetCurrentUserString("NextHideUnhideReminderTime", null)))
            {
                Shared.Logger.Info("Backfilling NextHideUnhideReminderTime for user who already saw Hide/Unhide FTUX");
                // The stored time is now plus five days in UTC, written with the "u" format so it
                // can be read back and compared as text.
                Shared.RegistryUtils.SetCurrentUserString(
                    "NextHideUnhideReminderTime",
                    DateTimeOffset.UtcNow.AddDays(5).ToString("u")); // Universal Sortable DateTime Pattern (UTC): "2008-06-15 21:15:07Z"
            }
        }

        /// <summary>
        /// Maps the registry Release value to a readable label for the log. For example, 533320
        /// gives ".NET Framework 4.8.1 (533320)" and 0 gives "unknown (0)".
        /// </summary>
        private static string DotNetVersionAsString(int release)
        {
            // See https://docs.microsoft.com/en-us/dotnet/framework/migration-guide/how-to-determine-which-versions-are-installed#query-the-registry-using-code
            switch (release)
            {
                case 528040:
                case 528049: // .NET Framework 4.8
                case 528372:
                case 528449:
                    return $".NET Framework 4.8 ({release})";

                case 533320:
                case 533325: // .NET Framework 4.8.1
                    return $".NET Framework 4.8.1 ({release})";

                default:
                    return $"unknown ({release})";
            }
        }

        /// <summary>
        /// Sets the named global event SylaRioQuitCanceled.
        /// </summary>
        private static void NotifyInstallerQuitCanceled()
        {
            Shared.Logger.Enter();

            // A true result from Set is logged as the installer not listening for the event.
            if (Shared.GlobalEvent.Set("SylaRioQuitCanceled"))
            {
                Shared.Logger.Info("Installer was not listening - event: " + "SylaRioQuitCanceled");
            }
        }

        /// <summary>
        /// A one-to-one mapping from engine quit reasons to quit dialog actions. Any reason outside
        /// the six listed cases throws InvalidEnumArgumentException rather than picking a default.
        /// </summary>
        private static QuitDlgViewModel.QuitActionType ConvertQuitReasonToQuitDlgAction(GalvaRia.Model.QuitReason reason)
        {
            switch (reason)
            {
                case GalvaRia.Model.QuitReason.Quit:
                    return QuitDlgViewModel.QuitActionType.Quit;
                case GalvaRia.Model.QuitReason.Logout:
                    return QuitDlgViewModel.QuitActionType.Logout;
                case GalvaRia.Model.QuitReason.Update:
                    return QuitDlgViewModel.QuitActionType.Update;
                case GalvaRia.Model.QuitReason.Install:
                    return QuitDlgViewModel.QuitActionType.Install;
                case GalvaRia.Model.QuitReason.Uninstall:
                    return QuitDlgViewModel.QuitActionType.Uninstall;
                case GalvaRia.Model.QuitReason.PreserveAndLogout:
                    return QuitDlgViewModel.QuitActionType.PreserveAndLogout;
                default:
                    throw new System.ComponentModel.InvalidEnumArgumentException();
            }
        }

        /// <summary>
        /// Sends a count of 1 for the menu item metric, tagged with where the menu was opened from.
        /// </summary>
        private void SendMenuItemSelectedMetric(string itemType = null)
        {
            GalvaRia.Model.IPC.SendCountMetric(NativeUIMenuItemSelectedMetric, 1L, this.CreateMenuMetricInputSource(itemType));
        }
        private System.Collections.Generic.Dictionary<string, string> CreateMenuMetricInputSource(string itemType = null)
        {
            string source;
            // The source depends on MainWindow.IsVisible: a visible main window reports the gear
            // source, a hidden one the tray icon source. The property is read directly, so the
            // main window must exist when this runs.
            if (this.MainWindow.IsVisible)
                source = MetricInputSourceGear;
            else
                source = MetricInputSourceIcon;
            return GalvaRia.Model.IPC.CreateMetricInputSource(source, itemType, index: -1);
        }
        private System.Collections.Generic.Dictionary<string, string> CreateSidebarMetricInputSource(string itemType = null)
        {
            // Sidebar metrics always use the sidebar input source, with the same item type and
            // index -1 as the menu variant.
            return GalvaRia.Model.IPC.CreateMetricInputSource(inputSource: MetricInputSourceSidebar, itemType, index: -1);
        }
        private string SelectionMetricType()
        {
            // Uses the selected search result, so a selection must exist when this is called.
            return ItemMetricType(this.SelectedSearchResultItem);
        }
        private static string ItemMetricType(GalvaRia.Model.SearchResultItem item)
        {
            // Only File, Folder and Package map to metric names. Any other type is logged as an
            // error and throws.
            switch (item.ID.IType)
            {
                case GalvaRia.Model.ItemIdentifier.ItemType.File:
                    return "file";
                case GalvaRia.Model.ItemIdentifier.ItemType.Folder:
                    return "folder";
                case GalvaRia.Model.ItemIdentifier.ItemType.Package:
                    return "package";
                default:
                    Shared.Logger.Error(string.Format("Bad item type - type: {0}", item.ID.IType));
                    throw new System.ComponentModel.InvalidEnumArgumentException();
            }
        }

        /// <summary>
        /// Callers choose whether the main window closes too. The feedback path keeps it open,
        /// while final shutdown closes it.
        /// </summary>
        private void CloseAllWindows(bool includeMainWindow)
        {
            Shared.Logger.Info($"include main window: {includeMainWindow}");

            // close dialog windows first so they can gracefully quit
            this.readonlyPromptQueue.Close();
            this.accessPolicyPromptQueue.Close();
            this.syncConfirmationPromptQueue.Close();
            Shared.UI.PopupDialogManager.CloseAllDialogs();

            // The flag is true only while the loop below closes windows, and it is reset before
            // the main window is closed.
            AreAllWindowsClosing = true;
            foreach (System.Windows.Window window in System.Windows.Application.Current?.Windows)
            {
                // The main window and the tray icon window are skipped here. The tray window is
                // never closed by this method, and the main window is closed separately below.
                if (window != this.MainWindow && window != TrayIcon.Window)
                {
                    window.Close();
                }
            }
            AreAllWindowsClosing = false;
            if (includeMainWindow)
            {
                Shared.Logger.Info("Closing main window");
                this.MainWindow?.Close();
            }
        }

        /// <summary>
        /// The thread is marked as background so it does not keep the process alive. Its callback
        /// blocks until the engine exits, which is why it needs a thread of its own.
        /// </summary>
        private void StartLifetimeManagement()
        {
            Shared.Logger.Enter();
            var thread = new System.Threading.Thread(new System.Threading.ThreadStart(this.LifetimeManagementThreadCallback))
            {
                Name = "LifetimeManagementThread",
                IsBackground = true
            };
            thread.Start();
        }
        private void ListenForUpdates()
        {
            Shared.Logger.Enter();
            // The first check runs at once, so UpdateStatus is current before any event arrives.
            this.UpdateAvailableCheck();
            this.updateAvailableListener = SafeUIDispatcher.ListenForCurrentSession("SylaRioUpdateAvailableEvent", () =>
            {
                // On each update event the status is recomputed. The app quits for an update only
                // when an update exists and AutoUpdate.Silent is set; otherwise only UpdateStatus
                // changes.
                if (this.UpdateAvailableCheck() != Update.None && AutoUpdate.Silent)
                {
                    this.QuitDrive(GalvaRia.Model.QuitReason.Update);
                }
            });
        }
        private void ListenForInstaller()
        {
            Shared.Logger.Enter();
            // The plain install and uninstall events open the quit dialog so the user can respond.
            // The force-quit events below call QuitDrive directly with the same reason, skipping
            // the dialog.
            this.installListener = SafeUIDispatcher.Listen("SylaRioInstallEvent", () =>
            {
                this.DisplayQuitDialog(GalvaRia.Model.QuitReason.Install);
            });
            this.installForceQuitListener = SafeUIDispatcher.Listen("SylaRioForceQuitInstallEvent", () =>
            {
                this.QuitDrive(GalvaRia.Model.QuitReason.Install);
            });
            this.uninstallListener = SafeUIDispatcher.Listen("SylaRioUninstallEvent", () =>
            {
                this.DisplayQuitDialog(GalvaRia.Model.QuitReason.Uninstall);
            });
            this.uninstallForceQuitListener = SafeUIDispatcher.Listen("SylaRioForceQuitUninstallEvent", () =>
            {
                this.QuitDrive(GalvaRia.Model.QuitReason.Uninstall);
            });
        }

        /// <summary>
        /// Sets and returns UpdateStatus. Example: assembly 1.2.0, update 1.3.0,
        /// AutoUpdate.Running() true and Critical false gives Available; Critical true gives
        /// Critical. An update version that is not newer, or an updater that is not running, gives
        /// None.
        /// </summary>
        private Update UpdateAvailableCheck()
        {
            Shared.Logger.Enter();
            Version assemblyVersion = Shared.VersionInfo.Version;
            Version updateVersion = AutoUpdate.Version;
            bool updateCritical = AutoUpdate.Critical;
            Shared.Logger.Info(string.Format("assembly version: {0}, update version: {1}, is critical: {2}", assemblyVersion, updateVersion, updateCritical));
            // Running() is evaluated only when the update version is newer, because &&
            // short-circuits.
            if (assemblyVersion < updateVersion &&
                AutoUpdate.Running())
            {
                this.UpdateStatus = updateCritical ? Update.Critical : Update.Available;
            }
            else
            {
                this.UpdateStatus = Update.None;
            }
            return this.UpdateStatus;
        }

        private void LifetimeManagementThreadCallback()
        {
            Shared.Logger.Enter();
            Shared.Logger.Info("Fetching update status");
            Update currentUpdateStatus = Update.None;
            // UpdateStatus is read through the dispatcher rather than directly from this
            // background thread.
            SafeUIDispatcher.Invoke(() => currentUpdateStatus = this.UpdateStatus);
            Shared.Logger.Info(string.Format("update status: {0}", currentUpdateStatus));

            // The engine process id is fetched before UIReady, so the wait below targets the
            // process that was running at startup.
            int engineProcessId = GalvaRia.Model.IPC.ProcessId();

            bool checkFailed = Utilities.Utilities.UpdateFailed();
            // A failed earlier update turns off update-on-launch even when AutoUpdate.OnLaunch is
            // set.
            bool updateOnLaunch = AutoUpdate.OnLaunch && !checkFailed;
            Shared.Logger.Info(string.Format("Notifying the engine that the UI IPC is ready - update failed: {0}, update on launch: {1}, update status: {2}", checkFailed, updateOnLaunch, currentUpdateStatus));

            // Because of short-circuiting, NotifyAutoUpdaterUpdateSylaRio is called only when
            // update-on-launch is on and a status other than None was found. Its result decides
            // whether the launch is cut short for the update.
            bool abortForUpdate = updateOnLaunch && currentUpdateStatus != Update.None && AutoUpdate.NotifyAutoUpdaterUpdateSylaRio();
            if (abortForUpdate)
            {
                GalvaRia.Model.IPC.SendCountMetric("update_on_launch", 1L);
            }

            // The registry scope is opened read-only on the .NET Framework setup key. A missing
            // Release value reads as 0 and is sent in the metric as "unknown".
            using (var scope = new Shared.RegistryUtils.Scope(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full", false))
            {
                int release = Shared.RegistryUtils.GetLocalMachineInt("Release", 0);
                Shared.Logger.Info($".NET Version: {DotNetVersionAsString(release)} - {Environment.Version}");
                GalvaRia.Model.IPC.SendCountMetric("dot_net_version", 1L, new System.Collections.Generic.Dictionary<string /*key*/, string /*value*/>()
                {
                    { "client_ver", release == 0 ? "unknown" : $"{release}" }
                });
            }

            // The engine learns the UI is ready only after the metrics above, and it is told
            // whether startup is being aborted for an update.
            GalvaRia.Model.IPC.UIReady(abortForUpdate);

            try
            {
                Shared.Logger.Info($"Waiting on engine - process id: {engineProcessId}");
                // GetProcessById throws when no process has that id, for example if the engine
                // already exited. The catch below then cancels the token as well, so waiters are
                // released on both paths.
                using (System.Diagnostics.Process engineProcess = System.Diagnostics.Process.GetProcessById(engineProcessId))
                {
                    engineProcess?.WaitForExit();
                    // Cancel anything that waits on the engineDiedCancellationTokenSource token after the
                    // engine process terminates.
                    engineDiedCancellationTokenSource.Cancel();
                    Shared.Logger.Info($"Engine exited - process id: {engineProcessId}");
                }
            }
            catch (Exception e)
            {
                Shared.Logger.LogException(Shared.Logger.LogLevel.Error, e, $"Waiting for engine raised - process id: {engineProcessId}");
                engineDiedCancellationTokenSource.Cancel();
            }

            // Shutdown order after the engine exits: finish open prompts, run queued closures,
            // shut down IPC, then release the listeners in Dispose. Only then is the window work
            // handed to the UI thread.
            PromptDlg.WaitForAllPrompts();
            GalvaRiaClosuresManagerSingleton.GetInstance().ExecuteClosures();

            GalvaRia.Model.IPC.Shutdown();
            this.Dispose();
            Shared.Logger.Info("Shutting down app gracefully");

            // Window closing and the tray notification must happen on the UI thread, so they are
            // queued with BeginInvoke. This thread does not wait for them.
            SafeUIDispatcher.BeginInvoke(() =>
            {
                // Display the update notification when the engine exits to replace the previous notification
                // that was (possibly) removed when the popover UI updated the notification area icon.
                // We expect this only to happen when the lifetime management thread detects the engine's exit
                // which implies that the engine quit for an auto-update.
                if (abortForUpdate)
                {
                    Shared.Logger.Info("Displaying update notification");
                    TrayIcon.ShowNotification(
                        Shared.UI.StringUtils.SafeFormat(GalvaRia.Properties.Resources.AutoupdateNotificationTitle, GalvaRia.Properties.Resources.ProductName),
                        Shared.UI.StringUtils.SafeFormat(GalvaRia.Properties.Resources.AutoupdateNotificationMessage, GalvaRia.Properties.Resources.ProductName, AutoUpdate.Version),
                        Shared.Native.Shell32.NIIFFlags.NIIF_INFO);
                }
                // The main window is closed here too, since the engine is gone.
                this.CloseAllWindows(includeMainWindow: true);
            });
        }

        /// <summary>
        /// Only logs; no other state changes when the engine reports ready.
        /// </summary>
        private void EngineReadyCallback()
        {
            Shared.Logger.Info("EngineReady callback received");
        }

        /// <summary>
        /// Hands off to HandleShowFTUX, which decides whether cleanup waits for the startup dialog.
        /// </summary>
        private void ShowFTUXCallback()
        {
            MainWindowViewModel.HandleShowFTUX();
        }

        private void UpdateEngineFeaturesCallback(GalvaRia.Model.EngineFeatures features)
        {
            Shared.Logger.Info(string.Format("features: {0}", features));
            // Features are stored before the backfill runs.
            this.EngineFeatures = features;
            MainWindowViewModel.BackfillHideUnhideReminderTimestamp();
        }

        private void OnlineStatusCallback(GalvaRia.Model.OnlineStatus status)
        {
            Shared.Logger.Info(string.Format("status: {0}", status));
            // Routed through the property so the equality check and tray and search refresh apply.
            this.OnlineStatus = status;
        }

        private void LoginStatusCallback(GalvaRia.Model.LoginStatus status)
        {
            Shared.Logger.Info(string.Format("status: {0}", status));
            // Going through the setter also raises the UIEnabled change.
            this.LoginStatus = status;
        }

        private void ApplicationStatusCallback(GalvaRia.Model.ApplicationStatus status)
        {
            Shared.Logger.Info(string.Format("status: {0}", status));
            // Uses the setter, so a repeated status causes no refresh.
            this.ApplicationStatus = status;
        }

        private GalvaRia.Model.Feedback RequestFeedbackCallback(GalvaRia.Model.Feedback.Reason reason)
        {
            Shared.Logger.Info(string.Format("reason: {0}", reason));

            // Secondary windows and dialogs close before feedback is gathered, while the main
            // window stays open.
            this.CloseAllWindows(includeMainWindow: false);
            
            // Every reason listed shares one path to GetFeedback. A reason not listed falls
            // through to the exception below instead of returning a value.
            switch (reason)
            {
                case GalvaRia.Model.Feedback.Reason.Crash:
                case GalvaRia.Model.Feedback.Reason.AutoupdateFailure:
                case GalvaRia.Model.Feedback.Reason.CrashWithOpenHandlesInSylaRio:
                case GalvaRia.Model.Feedback.Reason.CrashWithNewerDbVersion:
                case GalvaRia.Model.Feedback.Reason.ExitWithInvalidProxyConfig:
                case GalvaRia.Model.Feedback.Reason.CrashWithEngineStreemOutOfSync:
                case GalvaRia.Model.Feedback.Reason.CrashWithStreemDBCorrupt:
                case GalvaRia.Model.Feedback.Reason.CrashWithEngineStreemDBInconsistency:
                case GalvaRia.Model.Feedback.Reason.ExitWithBlockedProtocolError:
                case GalvaRia.Model.Feedback.Reason.CrashWithCbfsDriverNotLoaded:
                case GalvaRia.Model.Feedback.Reason.MountPointInvalid:
                case GalvaRia.Model.Feedback.Reason.MountPointInUseByOther:
                case GalvaRia.Model.Feedback.Reason.OneClickAutoResetFailed:
                case GalvaRia.Model.Feedback.Reason.PreserveUnsyncedContentFailed:
                case GalvaRia.Model.Feedback.Reason.PlatformSpecificDataCleanupFailed:
                case GalvaRia.Model.Feedback.Reason.CrashWithRemoteResetRequested:
                case GalvaRia.Model.Feedback.Reason.CfSyncrootAlreadyExistsElsewhere:
                case GalvaRia.Model.Feedback.Reason.CfDataInstanceMismatch:
                case GalvaRia.Model.Feedback.Reason.CfSyncRootNotClearedProperly:
                case GalvaRia.Model.Feedback.Reason.CfNotSupportedOnMachine:
                case GalvaRia.Model.Feedback.Reason.CfNotSupportedOnMachineForceEnabled:
                case GalvaRia.Model.Feedback.Reason.CfMigrationFromCbfsFailed:
                case GalvaRia.Model.Feedback.Reason.CfMigrationFromCbfsFailedNameInUse:
                case GalvaRia.Model.Feedback.Reason.CfMigrationFromCbfsFailedMigrationStalled:
                case GalvaRia.Model.Feedback.Reason.IncompleteLogoutDetected:
                case GalvaRia.Model.Feedback.Reason.CfNodeCountMismatch:

                    return this.GetFeedback(reason);
            }

            throw new System.ComponentModel.InvalidEnumArgumentException();
        }
    }
}
