/*
 * Drives removal of a separately installed sync product. It reads an uninstall mode from a
 * local-machine registry value and, through a named global event, asks the auto-updater to
 * uninstall the product. It then clears per-user leftovers and, depending on the mode, either
 * starts a sync cleanup through IPC or only removes support files. The static constructor hooks
 * the IPC cleanup-progress callback and subscribes to the updater's success and failure events, so
 * the registry mode already counts on first use of the class. Start is the entry point, the
 * listeners carry the updater's result onward, and every step reports a metric tagged with the
 * numeric mode.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using Shared;
using Shared.Native.AdvAPI32;
using GalvaRia.Model;
using GalvaRia.UI;
using static Shared.GlobalEvent;
using System.Runtime.InteropServices;

namespace GalvaRia
{
    internal static class LandeLin
    {
        /// <summary>
        /// Registry value read by GetMode; when it is absent the default is UninstallWithCleanup
        /// (4).
        /// </summary>
        private const string SyncUninstallModeName = "SyncUninstallMode";
        private const string ProductRegistryRoot = @"SOFTWARE\Milaren\RalleLin";
        private const string FolderIconGuid = @"{4A8FCD9F-623C-4283-96F0-10F41846A98A}";
        private const string CredentialName = "RalleLin";
        /// <summary>
        /// The numbers match the integers stored in the registry value, and GetMode maps any other
        /// integer to Disabled. Silent modes skip the intro and progress dialogs, cleanup modes run
        /// the IPC sync cleanup after uninstall, and 99 also hides the retry and completion
        /// dialogs.
        /// </summary>
        internal enum Mode
        {
            Disabled = 0,
            UninstallSilent = 1,
            Uninstall = 2,
            UninstallSilentWithCleanup = 3,
            UninstallWithCleanup = 4,
            UninstallWithCleanupCompletelySilent = 99,
        }
        private static readonly TimeSpan SetStateDebounceTimeout = TimeSpan.FromSeconds(1);
        private static EventListener? uninstallRalleLinSuccess;
        private static EventListener? uninstallRalleLinFailure;
        /// <summary>
        /// Debounces the dialog state changes made through SetDialogState; Stop disposes it and
        /// sets the field to null.
        /// </summary>
        private static DebounceTimer setStateTimer = new DebounceTimer(SetStateDebounceTimeout);

        /// <summary>
        /// Runs once, on first use of the class, so the cleanup-progress callback and the updater
        /// listeners are in place before Start triggers anything.
        /// </summary>
        static LandeLin()
        {
            IPC.SendSyncCleanupProgressCallback = SendSyncCleanupProgressCallback;
            Listen();
        }

        internal static bool Installed
        {
            get
            {
                // Each line the MSI query reports is logged; the result is true when at least one
                // product code is registered under the sync upgrade code.
                List<string> list = MSIUtils.FetchProductCodes(MSIUtils.Sync4UpgradeCode,
                    s =>
                    {
                        Logger.Info(s);
                    }
                );

                Logger.Info("rallelin product codes: " + string.Join(", ", list));
                return list.Count > 0;
            }
        }

        /// <summary>
        /// Re-reads the registry on every access, as do the other mode properties, so a changed
        /// value takes effect at the next check.
        /// </summary>
        private static bool Uninstall => GetMode() != Mode.Disabled;

        private static bool Cleanup
        {
            get
            {
                Mode mode = GetMode();
                return mode == Mode.UninstallSilentWithCleanup ||
                    mode == Mode.UninstallWithCleanup ||
                    mode == Mode.UninstallWithCleanupCompletelySilent;
            }
        }

        /// <summary>
        /// True for modes 1, 3 and 99. The default mode 4 is not silent, so by default the intro
        /// dialog is shown.
        /// </summary>
        private static bool Silent
        {
            get
            {
                Mode mode = GetMode();
                return mode == Mode.UninstallSilent ||
                    mode == Mode.UninstallSilentWithCleanup ||
                    mode == Mode.UninstallWithCleanupCompletelySilent;
            }
        }

        /// <summary>
        /// Only mode 99; ShowCleanup checks this, while ShowUninstall checks the broader Silent.
        /// </summary>
        private static bool CompletelySilent => GetMode() == Mode.UninstallWithCleanupCompletelySilent;

        internal static void Listen()
        {
            bool uninstall = Uninstall;
            Logger.Info($"uninstall: {uninstall}");
            // Subscribes only when the mode is not Disabled. A success runs the per-user and sync
            // cleanup, and a failure shows the retry state.
            if (uninstall)
            {
                uninstallRalleLinSuccess = SafeUIDispatcher.Listen(GlobalEventNames.SylaRioUninstallRalleLinSuccess,
                    () =>
                    {
                        SendMetric("UNINSTALL_COMPLETED");
                        CleanupRalleLin();
                    }
                );
                uninstallRalleLinFailure = SafeUIDispatcher.Listen(GlobalEventNames.SylaRioUninstallRalleLinFailed,
                    () =>
                    {
                        SendMetric("UNINSTALL_FAILED");
                        ShowUninstallRetry();
                    }
                );
            }
        }

        /// <summary>
        /// Stop leaves the timer field null, so SetDialogState has no timer to dispatch through
        /// after it.
        /// </summary>
        internal static void Stop()
        {
            Logger.Enter();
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
            if (setStateTimer != null)
            {
                setStateTimer.Dispose();
                setStateTimer = null!;
            }
        }

        /// <summary>
        /// Returns true only when the product is installed, uninstall is enabled and the
        /// auto-updater is running. For example, with mode 4, the product installed and the updater
        /// running, the mode is not silent, so the intro dialog is shown, the metric status is
        /// Displayed, and the method returns true.
        /// </summary>
        internal static bool Start()
        {
            if (GetMode() == Mode.Disabled)
            {
                SendMetric("DISABLED");
                return false;
            }

            bool installed = Installed;
            bool uninstall = Uninstall;
            Logger.Info($"installed: {installed}, uninstall: {uninstall}");
            if (installed && uninstall)
            {
                if (AutoUpdate.Running())
                {
                    // "None" is only a placeholder; both branches below overwrite it.
                    Dictionary<string,string> kvps = new Dictionary<string, string>
                    {
                        ["status"] = "None",
                    };

                    bool silent = Silent;
                    Logger.Info($"Uninstalling - silent: {silent}");
                    if (silent)
                    {
                        kvps["status"] = "Silent";
                        UninstallRalleLin();
                    }
                    else
                    {
                        kvps["status"] = "Displayed";
                        ShowUninstallIntro();
                    }
                    SendMetric("UNINSTALL_PROMPT", kvps);

                    return true;
                }
                else
                {
                    Logger.Warning("Autoupdater is not running");
                    SendMetric("UNINSTALL_FAILED_AUTOUPDATER_NOT_RUNNING");
                }
            }
            else
            {
                // Uninstall is always true here because Disabled returned earlier, so this branch
                // means the product is not installed and only leftovers are cleaned.
                CleanupRalleLin();
            }

            return false;
        }

        #pragma warning disable IDE0051
        internal static void UninstallRalleLin()
        #pragma warning restore IDE0051
        {
            Logger.Info("Event: " + GlobalEventNames.SylaRioUninstallRalleLin);
            // A true result from Set is treated as the updater not listening. Otherwise the
            // outcome arrives later through the listeners registered in Listen.
            if (GlobalEvent.Set(GlobalEventNames.SylaRioUninstallRalleLin) == true)
            {
                Logger.Warning($"Autoupdater was not listening - event: {GlobalEventNames.SylaRioUninstallRalleLin}");
                SendMetric("UNINSTALL_FAILED_AUTOUPDATER_NOT_RESPONSIVE");
                ShowUninstallRetry();
            }
            else
            {
                SendMetric("UNINSTALL_STARTED");
                ShowUninstallProgress();
            }
        }

        #pragma warning disable IDE0051
        internal static void ErrorPrompt()
        #pragma warning restore IDE0051
        {
            Logger.Enter();
            ShowUninstallRetry();
        }

        #pragma warning disable IDE0051
        internal static void ReviewOldSyncFolder()
        #pragma warning restore IDE0051
        {
            string path = GalvaRia.Model.IPC.SyncSysPath();
            Logger.Info("sync sys path: " + path);
            // Opens the old sync folder when it still exists; otherwise it shows a message
            // instead.
            if (Directory.Exists(path))
            {
                PathUtils.OpenAnyPath(path);
            }
            else
            {
                PromptDlg.Show(GalvaRia.Properties.Resources.LandeLinDlgReviewFailedMessage);
            }
        }

        internal static void SetDialogState(LandeLinDlg.State state)
        {
            // The singleton dialog is shown or reused, and its state is set inside the debounced
            // dispatch.
            setStateTimer.DispatchStart(() =>
            {
                SingletonDialog<LandeLinDlg>.Show().SetState(state);
            });
        }

        #pragma warning disable IDE0051
        internal static void CancelDialogDebounce()
        #pragma warning restore IDE0051
        {
            setStateTimer?.Dispose();
        }

        internal static void SendMetric(string name, Dictionary<string,string>? extraKvps = null)
        {
            // Each metric name gets the LANDELIN_ prefix and a track key holding the mode integer.
            // Extra keys overwrite keys of the same name, track included. For example,
            // SendMetric("UNINSTALL_PROMPT", status=Silent) in mode 3 sends
            // LANDELIN_UNINSTALL_PROMPT with track=3 and status=Silent.
            Dictionary<string,string> kvps = new Dictionary<string, string>
            {
                ["track"] = $"{(int)GetMode()}",
            };
            extraKvps?.ToList().ForEach(x =>
            {
                kvps[x.Key] = x.Value;
            });
            IPC.SendCountMetric("LANDELIN_" + name, 1, kvps);
        }

        private static void CleanupRalleLin()
        {
            Logger.Enter();
            // Per-user cleanup runs first in every mode, before the IPC step.
            CleanupCurrentUser();
            if (Cleanup == true)
            {
                // Cleanup modes start the IPC sync cleanup, whose progress comes back through
                // SendSyncCleanupProgressCallback. A false result closes the dialog.
                if (IPC.StartSyncCleanup() == true)
                {
                    ShowCleanupProgress();
                }
                else
                {
                    Logger.Info($"Closing UI in cleanup mode");
                    SingletonDialog<LandeLinDlg>.Close();
                }
            }
            else
            {
                // Modes without cleanup only remove support files; the dialog moves to a
                // completion state or closes depending on the IPC result.
                if (IPC.CleanSyncSupportFiles() == true)
                {
                    ShowUninstallComplete();
                }
                else
                {
                    Logger.Info($"Closing UI in non-cleanup mode");
                    SingletonDialog<LandeLinDlg>.Close();
                }
            }
        }

        private static void ShowUninstallIntro()
        {
            ShowUninstall(LandeLinDlg.State.UninstallIntro);
        }

        private static void ShowUninstallProgress()
        {
            ShowUninstall(LandeLinDlg.State.UninstallProgress);
        }

        /// <summary>
        /// Any silent mode (1, 3, 99) closes the dialog instead of showing the intro or progress
        /// state.
        /// </summary>
        private static void ShowUninstall(LandeLinDlg.State state)
        {
            bool silent = Silent;
            Logger.Info($"silent: {silent}, state: {state}");
            if (silent)
            {
                SingletonDialog<LandeLinDlg>.Close();
            }
            else
            {
                SetDialogState(state);
            }
        }

        private static void ShowUninstallRetry()
        {
            ShowCleanup(LandeLinDlg.State.UninstallRetry);
        }

        private static void ShowUninstallComplete()
        {
            string path = GalvaRia.Model.IPC.SyncSysPath();
            Logger.Info("sync sys path: " + path);
            // Picks the completion state by whether the sync folder still exists; a missing folder
            // gets its own state whether or not the mode is silent.
            if (Directory.Exists(path))
            {
                ShowCleanup(Silent ?
                    LandeLinDlg.State.UninstallCompleteSilent :
                    LandeLinDlg.State.UninstallComplete);
            }
            else
            {
                ShowCleanup(LandeLinDlg.State.UninstallCompleteNoSyncFolder);
            }
        }

        private static void ShowCleanupProgress()
        {
            ShowCleanup(Silent ? 
                LandeLinDlg.State.CleanupProgressSilent :
                LandeLinDlg.State.CleanupProgress
            );
        }

        private static void ShowCleanupComplete(bool dirty)
        {
            ShowCleanup(dirty ?
                LandeLinDlg.State.CleanupCompleteDirty :
                LandeLinDlg.State.CleanupComplete
            );
        }

        /// <summary>
        /// Only mode 99 closes the dialog here, so modes 1 and 3 still show retry, cleanup and
        /// completion states.
        /// </summary>
        private static void ShowCleanup(LandeLinDlg.State state)
        {
            bool silent = CompletelySilent;
            Logger.Info($"silent: {silent}, state: {state}");
            if (silent)
            {
                SingletonDialog<LandeLinDlg>.Close();
            }
            else
            {
                SetDialogState(state);
            }
        }

        private static Mode GetMode()
        {
            // Unknown values fall to Disabled, for example 0 or 5; a missing value reads as 4.
            int value = RegistryUtils.GetLocalMachineInt(SyncUninstallModeName, (int)Mode.UninstallWithCleanup);
            Logger.Info($"value: {value}");
            return value switch
            {
                1 => Mode.UninstallSilent,
                2 => Mode.Uninstall,
                3 => Mode.UninstallSilentWithCleanup,
                4 => Mode.UninstallWithCleanup,
                99 => Mode.UninstallWithCleanupCompletelySilent,
                _ => Mode.Disabled,
            };
        }

        /// <summary>
        /// Each step is independent: registry deletions and shortcut deletions catch and log their
        /// own exceptions, so one failure does not stop the rest.
        /// </summary>
        private static void CleanupCurrentUser()
        {
            Logger.Enter();
            Logger.Info("Cleaning HKCU");
            RegistryUtils.DeleteCurrentUserKey(ProductRegistryRoot);

            Logger.Info("Cleaning shortcuts");
            DeleteShortcut(Environment.GetFolderPath(Environment.SpecialFolder.Desktop));
            DeleteShortcut(Environment.GetFolderPath(Environment.SpecialFolder.Favorites));
            DeleteShortcut(Shared.PathUtils.GetLinksFolderPath());

            try
            {
                Logger.Info("Deleting folder icon (HKCU)");
                // throwOnMissingSubKey false makes an absent key a no-op rather than an error.
                Microsoft.Win32.Registry.CurrentUser.DeleteSubKeyTree(
                    @"Software\Classes\CLSID\" + FolderIconGuid,
                    throwOnMissingSubKey: false);
            }
            catch (Exception ex)
            {
                Logger.Info($"Failed to delete - exception: {ex}");
            }

            try
            {
                Logger.Info("Deleting folder icon (HKCU)");
                Microsoft.Win32.Registry.CurrentUser.DeleteSubKeyTree(
                    @"Software\Microsoft\Windows\CurrentVersion\Explorer\Desktop\NameSpace\" + FolderIconGuid,
                    throwOnMissingSubKey: false);
            }
            catch (Exception ex)
            {
                Logger.Info($"Failed to delete - exception: {ex}");
            }

            try
            {
                Logger.Info("Deleting folder icon (HKCU)");
                using (RegistryKey? key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(
                    @"Software\Microsoft\Windows\CurrentVersion\Explorer\HideDesktopIcons\NewStartPanel",
                    true))
                {
                    // key is null when the subkey is missing. Passing true throws if the value is
                    // absent, and the catch below logs that.
                    key?.DeleteValue(FolderIconGuid, true);
                }
            }
            catch (Exception ex)
            {
                Logger.Info($"Failed to delete - exception: {ex}");
            }

            Logger.Info("Cleaning login credentials");
            // CredDelete returns false on failure; the Win32 error code is logged, and the method
            // continues without throwing.
            if (!NativeMethods.CredDelete(CredentialName, CREDENTIAL_TYPE.CRED_TYPE_GENERIC, 0))
            {
                Logger.Info($"Failed to remove credential - name: {CredentialName}, error: {Marshal.GetLastWin32Error()}");
            }
            else
            {
                Logger.Info($"Successfully removed credential - name: {CredentialName}");
            }
        }

        /// <summary>
        /// Exceptions from File.Delete, such as a missing directory or denied access, are logged
        /// and swallowed.
        /// </summary>
        private static void DeleteShortcut(string directory, string name = "RalleLin.lnk")
        {
            string path = Path.Combine(directory, name);
            try
            {
                File.Delete(path);
            }
            catch (Exception ex)
            {
                Logger.Info($"Failed to delete shortcut - path: {path}, exception: {ex}");
            }
        }

        /// <summary>
        /// IPC calls this for each cleanup progress report. The dialog receives every report, and
        /// only the two Done states switch it to a completion state: Done gives CleanupComplete,
        /// and DoneWithLeftovers gives CleanupCompleteDirty.
        /// </summary>
        private static void SendSyncCleanupProgressCallback(SyncCleanupProgress progress)
        {
            Logger.Info($"state: {progress.State}, count: {progress.Count}, total: {progress.Total}");

            SingletonDialog<LandeLinDlg>.Dialog().SetProgress(progress);

            switch (progress.State)
            {
                case SyncCleanupProgress.CleanupState.Done:
                    ShowCleanupComplete(false);
                    break;
                case SyncCleanupProgress.CleanupState.DoneWithLeftovers:
                    ShowCleanupComplete(true);
                    break;
                case SyncCleanupProgress.CleanupState.Unknown:
                default:
                    break;
            }
        }
    }
}
