/*
 * Runs a background update agent that periodically asks an update manifest for a newer package,
 * downloads it into a protected installer folder, checks its embedded signature and then waits for
 * the app's processes to exit before handing the installer to a helper executable. Run sets a
 * crash flag, starts metrics, subscribes to two global events and starts a timer; each tick runs
 * CheckForUpdates, which on success stores the package, signals every session and starts an engine
 * watcher thread. Either that watcher or the UI's quit event calls WaitForDrive, which starts a
 * monitor thread that waits for the processes to go and then calls LaunchInstaller. updateLock
 * guards the package, the instruction flag and the monitor thread, which are shared across timer,
 * event and worker threads. Dispose stops the timer and both threads and clears the crash flag.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using Milaren.Desktop.DeviceId;
using Milaren.Desktop.UpdateService.Utilities.Net;
using Milaren.Updater.Common;
using Shared;
using Shared.UI;
using Logger = Shared.Logger;

namespace Milaren.Desktop.UpdateService
{
    /// <summary>
    /// Run must be called before the timer, events or threads exist, and Dispose undoes them; the
    /// public CheckForUpdates can also be called directly and is serialized with the timer by
    /// checkForUpdateLock.
    /// </summary>
    public sealed class ApplicationUpdater : IDisposable
    {
        /// <summary>
        /// Picks the due time for the next tick: Retry waits one minute and counts an attempt,
        /// Reset waits the configured interval and zeroes the count, Delay waits one day and leaves
        /// the count alone.
        /// </summary>
        private enum ScheduleTimerType
        {
            Retry,
            Reset,
            Delay
        }

        /// <summary>
        /// Polled by the monitor thread under updateLock: None tells it to stop, Update tells it to
        /// launch the installer once the processes have exited.
        /// </summary>
        private enum UpdateInstruction
        {
            None,
            Update
        }

        /// <summary>
        /// Traced through the callback: failures with retryAttempts at 0, 1, 2 and 3 each schedule
        /// a one-minute retry and raise the count to 4; the next failure sees 4, which is not below
        /// 4, so it falls back to Reset and the normal interval.
        /// </summary>
        private const int MaxRetries = 4;
        /// <summary>
        /// With a 10-second wait, the monitor thread aborts on the 31st timed wait, because
        /// ++retryCount first exceeds 30 there, so it waits at most about 31 times 10 seconds plus
        /// the one-second sleeps between them.
        /// </summary>
        private const int MaxShutdownWaitRetries = 30;
        private const int ShutdownWaitTimeInSeconds = 10;

        /// <summary>
        /// Count of consecutive Retry reschedules; only ScheduleNextUpdateCheck changes it.
        /// </summary>
        private int                                     retryAttempts;
        private Timer                                   checkForUpdatesTimer;
        private GlobalEvent.EventListener               requestUpdate;
        private GlobalEvent.EventListener               requestUninstallRalleLin;
        /// <summary>
        /// Written by WaitForDrive (Update) and ShutdownProcessMonitorThread (None), and read by
        /// the monitor thread, each time under updateLock.
        /// </summary>
        private UpdateInstruction                       updateInstruction;
        /// <summary>
        /// Set under updateLock once a download has passed the signature check, and read by
        /// WaitForDrive as the package to install.
        /// </summary>
        private UpdatePackage                           latestUpdatePackage;
        private Thread                                  processMonitorThread;
        private Thread                                  milarenEngineProcessWatcherThread;
        /// <summary>
        /// Created together with the watcher thread and disposed right after it is joined, both
        /// under milarenEngineProcessWatcherLock, so the two fields are either both set or both
        /// null.
        /// </summary>
        private CancellationTokenSource                 milarenEngineProcessWatcherCancellationTokenSource;
        private object                                  updateLock                      = new object();
        private object                                  milarenEngineProcessWatcherLock     = new object();
        /// <summary>
        /// Starts at the empty Version, so the first package found is always recorded; later checks
        /// that find the same version do not record UpdateInstallFoundUpdate again.
        /// </summary>
        private Version                                 lastMetrickedFoundVersion       = new Version();

        private const string                            UpdateInstallFailed             = "UpdateInstallFailed";
        private const string                            UpdateInstallSuccess            = "UpdateInstallSuccess";
        private const string                            UpdateInstallInvalidCert        = "UpdateInstallInvalidCert";
        private const string                            UpdateDownloadFailed            = "UpdateDownloadFailed";
        private const string                            Crashed                         = "Crashed";

        private readonly object checkForUpdateLock = new object();

        /// <summary>
        /// Exists only from RunDeviceIdChecker until StoreDeviceIdCheckerMetricsAndRemoveObject,
        /// which records its delayed metrics once metrics have been initialized.
        /// </summary>
        private Milaren.Desktop.DeviceId.DeviceIdChecker    deviceIdChecker;

        public void Run()
        {
            Logger.Info("Starting Autoupdater");
            Logger.Info($"RunningInCloudFilesMode Enabled: {Configuration.RunningInCloudFilesMode}");

            // Run Device Id Checker
            RunDeviceIdChecker();

            // make sure Tls12 is enabled by default, especially for Win7
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;

            // The old value is read before setting the flag to true. Only Dispose sets it back to
            // false, so a process that ends without Dispose leaves it true and the next Run
            // records Crashed.
            bool autoUpdateCrashed = Configuration.AutoUpdateCrashed;
            Configuration.AutoUpdateCrashed = true;

            // Must run before any Metrics.Record below; the device id checker above ran earlier,
            // which is why its metrics are stored afterwards.
            InitMetrics();

            Metrics.Record("Starting");

            if (autoUpdateCrashed)
            {
                Logger.Error("Autoupdater crashed on last run");
                Metrics.Record(Crashed);
            }

            // The checker ran before metrics existed, so the metrics it gathered are recorded only
            // now, and the object is then dropped.
            StoreDeviceIdCheckerMetricsAndRemoveObject();

            // Event listeners
            requestUpdate           = GlobalEvent.Listen("SylaRioQuitUpdateEvent",
                                                (state, timedOut) => ProceedWithUpdateRequestFromUI(timedOut));
            // Both listeners stay in fields for the life of the updater; each callback gets a
            // timedOut flag, and both handlers return at once when it is true.
            requestUninstallRalleLin = GlobalEvent.Listen("SylaRioUninstallRalleLin",
                                                (state, timedOut) => UninstallRalleLin(timedOut));

            // schedule a check for the configured interval
            TimeSpan firstUpdateDelay = TimeSpan.FromSeconds( 5 );
            TimeSpan updateInterval = Configuration.AutoUpdateInterval;

            Logger.Info($"Starting update check timer - delay: {firstUpdateDelay}, interval: {updateInterval}");
            // First tick after 5 seconds, then every updateInterval, though each tick replaces
            // this schedule through ScheduleNextUpdateCheck.
            checkForUpdatesTimer = new Timer( CheckForUpdatesTimerCallback, null, firstUpdateDelay, updateInterval );
        }

        public void Dispose()
        {
            Logger.Info("Stopping Autoupdater");

            // kill our scheduler
            if (checkForUpdatesTimer != null)
            {
                // Disposing first and nulling the field keeps a running callback from
                // rescheduling; ScheduleNextUpdateCheck handles both the null and the disposed
                // timer.
                checkForUpdatesTimer.Dispose();
                checkForUpdatesTimer = null;
            }

            // The watcher is stopped before the monitor thread because the watcher can call
            // WaitForDrive, which creates a new monitor thread; stopping it first means no new
            // monitor thread can start after ShutdownProcessMonitorThread returns.
            StopMilarenEngineProcessWatcher();

            // Shutdown thread monitoring shell/explorer
            ShutdownProcessMonitorThread();

            Metrics.Record("Stopping");
            Metrics.Shutdown();

            // Cleared last, so the crash flag is only false after every step above has run.
            Configuration.AutoUpdateCrashed = false;
        }

        /// <summary>
        /// Builds the metrics database path under the common application data folder; returns false
        /// without starting metrics if that folder lookup throws, otherwise returns whatever
        /// Metrics.Init returns.
        /// </summary>
        private static bool InitMetrics()
        {
            Logger.Info("Initializing metrics");

            string programDataPath;

            try
            {
                programDataPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            }
            catch (Exception ex)
            {
                Logger.LogException(Logger.LogLevel.Error, ex, "Failed to get the program data directory - Aborting metrics collection");

                return false;
            }

            return Metrics.Init(
                Configuration.DeviceID, "SylaRio.AutoUpdater", Configuration.CurrentVersion.ToString(),
                "https://metrics.example/index.php?rm=gen204_sync_record", programDataPath + @"\Milaren\Milaren\Metrics\au_metrics.db", null);
        }

        /// <summary>
        /// Applies the admin-and-system-only access control to the existing installer folder; any
        /// failure propagates to the caller.
        /// </summary>
        private static void LockDownInstallerDirectoryPermissions()
        {
            Logger.Info("Setting installer directory permissions");
            DirectoryInfo dir = new DirectoryInfo(Configuration.InstallerFolderPath);
            dir.SetAccessControl(Permissions.AdminAndSystemOnly);
        }

        /// <summary>
        /// Three outcomes: a missing folder is created with the restricted access control, an
        /// existing folder with the placeholder file gets the access control applied again, and an
        /// existing folder without the placeholder is handed to
        /// Permissions.RecreateProtectedFolders.
        /// </summary>
        private static void LockDownOrRecreateInstallerDirectory()
        {
            var installerPath = Configuration.InstallerFolderPath;
            if (!Directory.Exists(installerPath))
            {
                Logger.Info("Installer directory does not exist. Creating with proper permissions.");
                Directory.CreateDirectory(installerPath, Permissions.AdminAndSystemOnly);
            }
            else
            {
                Logger.Info("Installer directory already exists.");
                var placeHolderFilePath = Path.Combine(installerPath, "placeholder");

                if (File.Exists(placeHolderFilePath))
                {
                    LockDownInstallerDirectoryPermissions();
                }

                else
                {
                    Permissions.RecreateProtectedFolders();
                }
            }
        }

        /// <summary>
        /// Removes every subfolder recursively and every file except the placeholder. Errors are
        /// only logged, so a partly cleared folder does not stop the download; a leftover installer
        /// then makes the later File.Move throw, which DownloadUpdate catches.
        /// </summary>
        private static void ClearInstallersDirectory()
        {
            Logger.Info("Clearing old installers");
            string path = Configuration.InstallerFolderPath;
            try
            {
                DirectoryInfo dir = new DirectoryInfo(path);

                // Subfolders include the UI copies placed by CopyInstallerHelper, so the helper
                // files are copied again before each launch.
                foreach (var d in dir.GetDirectories())
                    d.Delete(true);

                foreach (FileInfo file in dir.GetFiles())
                {
                    if (file.Name == "placeholder")
                    {
                        continue;
                    }

                    file.Delete();
                }
            }
            catch (Exception e)
            {
                Logger.LogException(Logger.LogLevel.Error, e, "Failed to delete contents of installer dir: '" + path + "'");
            }
        }

        /// <summary>
        /// Runs on the monitor thread. It checks the installer's signature again, starts the helper
        /// with the installer and application paths, and records success, failure or an invalid
        /// certificate. Every exception is caught and recorded.
        /// </summary>
        private static void LaunchInstaller(UpdatePackage updatePackage)
        {
            Logger.Info("Launching installer");
            // This is the package's own dictionary, so any exception details are added to it in
            // place.
            Dictionary<string, string> combinedMetrics = updatePackage.MetricsData;

            try
            {
                // get the path of the version we are going to install
                var path = GetUpdatePackageSecurePath(updatePackage);

                // The access control is applied again right before the file in this folder is
                // verified and launched.
                LockDownInstallerDirectoryPermissions();

                // A second check, separate from the one in DownloadComplete, because a cached or
                // rehydrated installer reaches this point too, and rehydration in WaitForDrive
                // only checks that the file exists.
                var isCertSigned = CertificateVerifier.VerifyEmbeddedSignature(path);
                
                if (isCertSigned)
                {
                    ProcessStartInfo startInfo = new ProcessStartInfo();
                    startInfo.FileName = GetInstallerHelperPath();
                    // Each path follows a prefix from MakePrefix and is quoted, so paths with
                    // spaces stay one argument. If GetInstallerHelperPath returned an empty
                    // string, Process.Start throws on the empty file name and the catch below
                    // records UpdateInstallFailed.
                    startInfo.Arguments =
                        $"{InstallerHelperCommon.MakePrefix("installer")}\"{path}\" {InstallerHelperCommon.MakePrefix("application")}\"{GetApplicationPath()}\"";

                    Logger.Info("Installing update - path: '" + startInfo.FileName + "', args: " + startInfo.Arguments);
                    Process process = Process.Start(startInfo);

                    // Process.Start can return null without throwing; no metric is recorded on
                    // this path.
                    if (process == null)
                    {
                        Logger.Error("Failed to start MilarenInstallerHelper");
                    }
                    else
                    {
                        Logger.Info($"MilarenInstallerHelper pid: {process.Id}, exited: {process.HasExited}");

                        // MilarenInstallerHelper should essentially never exit, so if HasExited == false, 
                        // then we can assume it successfully launched
                        if (!process.HasExited)
                            Metrics.Record(UpdateInstallSuccess);
                        else
                            Metrics.Record(UpdateInstallFailed);
                    }
                }
                else
                {
                    Logger.Error("Certificate validation failed - before install");

                    // After the file is deleted, LastDownloadedVersion may still name this
                    // version, but DownloadUpdate's cache check also needs the file, so the next
                    // check downloads it again.
                    File.Delete(path);
                    Metrics.Record(UpdateInstallInvalidCert, combinedMetrics);
                }
            }
            catch(Exception e)
            {
                Logger.LogException(Logger.LogLevel.Error, e, "Failed while installing update");
                Metrics.AddException(combinedMetrics, e);
                Metrics.Record(UpdateInstallFailed, combinedMetrics);
            }
        }


        /// <summary>
        /// For version 2.5.100 this gives the installer folder combined with "Milaren.2.5.100.msi";
        /// DownloadUpdate, DownloadComplete, LaunchInstaller and WaitForDrive all derive the same
        /// path from the version.
        /// </summary>
        private static string GetUpdatePackageSecurePath(UpdatePackage updatePackage)
        {
            return Path.Combine(Configuration.InstallerFolderPath, GetInstallerFileName( updatePackage.Version ) );
        }

        private static string GetApplicationPath()
        {
            return Path.Combine(Configuration.ExeDirectory, "milaren.exe");
        }

        /// <summary>
        /// Returns the helper's path in the installer folder after a full copy, or an empty string
        /// if any file failed to copy.
        /// </summary>
        private static string GetInstallerHelperPath()
        {
            Logger.Info("fetching the installer helper path");
            string installerHelperPath;

            // first attempt to copy the updated version of the Installer Helper
            if (CopyInstallerHelper(out installerHelperPath))
            {
                // success, return the installation path
                return installerHelperPath;
            }

            // a failure occurred while copying the executable.
            // most likely the helper is already running, so return an empty string
            // ApplicationUpdater logs this condition adequately
            Logger.Error("Failed to get the installer helper path");

            return string.Empty;
        }

        /// <summary>
        /// Paths are relative and are resolved against both ExeDirectory and InstallerFolderPath by
        /// CopyInstallerHelper, so the same relative layout appears in both places.
        /// </summary>
        private static List<string> GetInstallerHelperFiles()
        {
            List<string> filesToCopy = new List<string>()
            {
                "MilarenInstallerHelper.exe",
                "MilarenInstallerHelper.exe.config",
                "Milaren.Updater.Common.dll",
                "Logger.dll"
            };

            // Find all culture code directories with resources
            filesToCopy.Add(Path.Combine("UI", "NorreTo.exe"));
            filesToCopy.Add(Path.Combine("UI", "NorreTo.exe.config"));
            foreach (string langCode in L10N.GetLanguageCodes(true))
            {
                // One resource file per language code, for example a code "de" gives
                // UI\de\NorreTo.resources.dll.
                filesToCopy.Add(Path.Combine("UI", langCode, "NorreTo.resources.dll"));
            }

            return filesToCopy;
        }

        /// <summary>
        /// Copies each listed file from ExeDirectory to the installer folder, keeping its relative
        /// path and overwriting. It stops at the first failure and returns false with exePath
        /// empty; files copied before that stay in place.
        /// </summary>
        private static bool CopyInstallerHelper(out string exePath)
        {
            string dstInstallerHelperPath = Configuration.InstallerFolderPath;

            Logger.Info("Copying installer helper to '" + dstInstallerHelperPath + "'");
            exePath = string.Empty;

            var filesToCopy = GetInstallerHelperFiles();

            // try and copy the files since something could be already running
            foreach (string fileName in filesToCopy)
            {
                string src = Path.Combine(Configuration.ExeDirectory, fileName);
                string dst = Path.Combine(dstInstallerHelperPath, fileName);

                try
                {
                    Logger.Info("Copying installer helper file from '" + src + "' to '" + dst + "'");
                    string dirPath = Path.GetDirectoryName(dst);
                    try
                    {
                        // Creates nested folders such as UI\<code>. A failure is only logged; the
                        // copy then fails and the whole method returns false.
                        Directory.CreateDirectory(dirPath);
                    }
                    catch (Exception exCreateDir)
                    {
                        Logger.LogException(Logger.LogLevel.Error, exCreateDir, "Unable to create directory - path: '" + dirPath + "'");
                    }

                    // Overwrite is true, so an older helper copy is replaced; if that copy is
                    // locked by a running helper, this throws and the method fails.
                    File.Copy(src, dst, true);
                }
                catch (Exception ex)
                {
                    Logger.LogException(Logger.LogLevel.Error, ex, "Failed to copy installer helper file from '" + src +
                                        "' to '" + dst + "'");

                    // return an out of date path or indicate failure
                    return false;
                }
            }

            // The first entry in GetInstallerHelperFiles must stay MilarenInstallerHelper.exe, because
            // this path is taken from it.
            exePath = Path.Combine(dstInstallerHelperPath, filesToCopy[0]);
            Logger.Info("Helper path is: '" + exePath + "'");

            return true;
        }

        private static string GetInstallerFileName(Version version)
        {
            // Version 2.5.100 gives "Milaren.2.5.100.msi". This name is both the cache key and the
            // launch path.
            return string.Format("{0}.{1}.msi", "Milaren", version);
        }

        private void CheckForUpdatesTimerCallback( object state )
        {
            // The timer is pushed out a full day before the check runs. A slow check therefore
            // cannot overlap another tick, and the ScheduleNextUpdateCheck call at the end replaces
            // this with the real schedule when the check ends.
            Logger.Info("Pausing update checks for 1 day");
            ScheduleNextUpdateCheck(ScheduleTimerType.Delay);
            // Reset is the default, so Success, None and a Retry with no attempts left all go back
            // to the normal interval and zero the count.
            ScheduleTimerType nextDelay = ScheduleTimerType.Reset;

            UpdateResult result = 
                CheckForUpdates();

            Logger.Info($"Check for updates returned {result}");

            if (result == UpdateResult.Retry)
            {
                // retryAttempts is only read here; ScheduleNextUpdateCheck increments it when the
                // Retry schedule is applied.
                if (retryAttempts < MaxRetries)
                {
                    Logger.Info($"Attempting update retry - attempt: {retryAttempts}");
                    nextDelay = ScheduleTimerType.Retry;
                }
                else
                {
                    Logger.Error("Performed too many retries");
                }
            }
            else
            {
                Logger.Info($"Check for update result was: {result}");
            }

            // Replaces the one-day Delay set at the start of this callback with the real next due
            // time.
            ScheduleNextUpdateCheck(nextDelay);
        }

        /// <summary>
        /// Only the due time varies: one minute, the configured interval or one day. The period
        /// passed to Change is always the configured interval, so after the first fire the timer
        /// falls back to the normal interval until the next callback changes it.
        /// </summary>
        private void ScheduleNextUpdateCheck( ScheduleTimerType scheduleTimerType )
        {
            Logger.Info($"Scheduling next update check - schedule type: {scheduleTimerType}");

            TimeSpan updateInterval = Configuration.AutoUpdateInterval;
            TimeSpan nextTimerInterval = updateInterval;

            switch ( scheduleTimerType )
            {
                case ScheduleTimerType.Retry:
                    nextTimerInterval = TimeSpan.FromMinutes( 1 );
                    retryAttempts ++;
                    break;
                case ScheduleTimerType.Reset:
                    retryAttempts = 0;
                    break;
                case ScheduleTimerType.Delay:
                    nextTimerInterval = TimeSpan.FromDays(1);
                    break;
            }

            Logger.Info($"Next timer will fire after: {nextTimerInterval}");
            try
            {
                // The null check covers Dispose having already nulled the field, and the catch
                // covers disposal between that check and this call.
                checkForUpdatesTimer?.Change( nextTimerInterval, updateInterval );
            }
            catch (ObjectDisposedException)
            {
                // The timer was disposed by Dispose while a check was running.
                Logger.Info("Update check timer already disposed - not rescheduling");
            }
        }

        /// <summary>
        /// Session 0 is excluded before counting, so sessions {0, 1, 2} give {1, 2} and return
        /// true, while {0, 1} returns false.
        /// </summary>
        public bool AreMultipleUsersLoggedToMachine()
        {
            var users = SessionUtil.GetActiveSessionsIds().Where(id => id != 0).ToList();
            var moreThanOneUser = users.Count > 1;
            return moreThanOneUser;
        }


        /// <summary>
        /// Check for any updates, if one is found, download the installer and notify the UI.
        /// </summary>
        /// <returns><c>Success</c> or <c>None</c> when done, <c>Retry</c> if the check should be retried</returns>
        public UpdateResult CheckForUpdates()
        {
            // if multiple checks get queued, we won't allow them to run simultaneously
            lock (checkForUpdateLock)
            {
                Logger.Info("Checking for update");

                UpdatePackage updatePackage = null;
                try
                {
                    // Checked before the manifest is fetched. Any result other than Retry clears
                    // the stored update information and signals the UI.
                    if (AreMultipleUsersLoggedToMachine())
                    {
                        Logger.Info("Multiple users logged to machine - Not updating");
                        ClearUpdateInformation();

                        return UpdateResult.None;
                    }

                    // this is the latest update info
                    var configuration = new UpdateManifest.Configuration( Configuration.AutoUpdateURL, Configuration.AutoUpdateTrack, Configuration.CurrentVersion, Configuration.UpdateRolloutID );
                    var downloadFailed = false;
                    // downloadFailed separates "the manifest could not be fetched" from "no newer
                    // version", which decides between Retry and None below.
                    updatePackage = UpdateManifest.GetUpdatePackage(configuration, out downloadFailed);

                    if ( updatePackage == null )
                    {
                        Logger.Info($"No new version found - download failed: {downloadFailed}");

                        // A failed fetch returns Retry without clearing the stored version, so an
                        // earlier downloaded installer stays usable.
                        if (downloadFailed)
                            return UpdateResult.Retry;

                        ClearUpdateInformation();

                        return UpdateResult.None;
                    }

                    // Checked again after the network fetch, so a user who logged on during the
                    // fetch still stops the update.
                    if (AreMultipleUsersLoggedToMachine())
                    {
                        Logger.Info("Multiple users logged to machine after download of file - Not updating");
                        ClearUpdateInformation();

                        return UpdateResult.None;
                    }
                    
                    Logger.Info($"New version found - version: {updatePackage.Version}");

                    if ( updatePackage.Version != lastMetrickedFoundVersion )
                    {
                        Metrics.Record("UpdateInstallFoundUpdate", updatePackage.MetricsData );
                        lastMetrickedFoundVersion = updatePackage.Version;
                    }

                    // Some installers from previous versions don't lock down
                    // the installer directory. Lock it down before we download an update.
                    LockDownOrRecreateInstallerDirectory();

                    // From here the result comes from DownloadUpdate and DownloadComplete: Success
                    // only when the file verifies and the UI is notified, otherwise Retry.
                    return DownloadUpdate(updatePackage);
                }
                catch ( Exception ex )
                {
                    Logger.LogException(Logger.LogLevel.Error, ex, "Failed while checking for updates");

                    // The package is null if the exception happened before the manifest returned,
                    // so an empty dictionary is used for the metric instead.
                    Dictionary<string, string> data = updatePackage == null
                                                          ? new Dictionary<string, string>()
                                                          : updatePackage.MetricsData;
                    Metrics.AddException( data, ex );
                    Metrics.Record("UpdateCheckFailed", data);
                }

                // couldn't be determined if there was a new version sokick off a retry
                return UpdateResult.Retry;
            }
        }

        /// <summary>
        /// Clears the update information.
        /// </summary>
        private void ClearUpdateInformation()
        {
            Logger.Info("Clearing available update");
            // Clears the persisted version and critical flag, which are also the data WaitForDrive
            // uses to rebuild a package when none is held in memory.
            Configuration.LastDownloadedVersion = null;
            Configuration.LastDownloadedCritical = false;
            // The same global event is set for both the available and the not-available outcome.
            NotifyDriveUpdateNotAvailable();
        }

        /// <summary>
        /// Serves a cached installer when the stored version matches and the file exists; otherwise
        /// clears the folder, downloads to a temp file and moves it into place. Either way
        /// DownloadComplete verifies it, and any exception gives Retry.
        /// </summary>
        private UpdateResult DownloadUpdate(UpdatePackage updatePackage)
        {
            Logger.Info($"Downloading update - version: {updatePackage?.Version}");
            // The temp file sits inside the same installer folder, so it is also removed by
            // ClearInstallersDirectory.
            string tempPath = Path.Combine(Configuration.InstallerFolderPath, "temp");

            try
            {
                string securePath = GetUpdatePackageSecurePath(updatePackage);
                // If the version we have already downloaded exists, and has been validated
                // then we can return the cached update package.
                if (updatePackage.Version == Configuration.LastDownloadedVersion && File.Exists(securePath))
                {
                    Logger.Info($"Discovered cached installer - path: '{securePath}', version: {updatePackage.Version}");
                    return DownloadComplete(updatePackage);
                }

                // Clearing the folder removes any earlier installer of the same name, which lets
                // the File.Move below succeed. The placeholder file is kept because
                // LockDownOrRecreateInstallerDirectory uses it to choose between locking the folder
                // down and recreating it.
                ClearInstallersDirectory();

                // download the new file to a temporary location
                using (FileStream stream = File.OpenWrite( tempPath ))
                {
                    using (ProxyAwareWebClient webClient = new ProxyAwareWebClient())
                    {
                        var url = updatePackage.Url;
                        Logger.Info("Downloading update - from: " + url + ", to: '" + tempPath + "'");
                        webClient.OpenRead(url).CopyTo(stream);
                    }
                }

                Logger.Info("Copying installer - from: '" + tempPath + "', path: '" + securePath + "'");

                // copy the file to the secure location
                File.Move(tempPath, securePath);

                Logger.Info("Update downloaded without error");
                return DownloadComplete(updatePackage);
            }
            catch (Exception e)
            {
                Logger.LogException(Logger.LogLevel.Error, e, "Failed while downloading update");

                // cleanup the temporary path
                try
                {
                    // Deleting a missing file does not throw, and any other failure here is
                    // ignored so the download metric below is still recorded.
                    File.Delete( tempPath );
                }
                catch
                {
                    // who cares
                }

                var metricsData = updatePackage.MetricsData;
                Metrics.AddException( metricsData, e );
                Metrics.Record( UpdateDownloadFailed, metricsData );
            }

            return UpdateResult.Retry;
        }

        /// <summary>
        /// On a valid signature, persists the version and critical flag and hands off to
        /// NotifyDriveUpdateAvailable; on an invalid one, records a metric, deletes the file and
        /// returns Retry. An exception while verifying also gives Retry.
        /// </summary>
        private UpdateResult DownloadComplete(UpdatePackage updatePackage)
        {
            Logger.Info($"Download complete - version: {updatePackage?.Version}");

            try
            {
                string securePath = GetUpdatePackageSecurePath(updatePackage);
                if (CertificateVerifier.VerifyEmbeddedSignature(securePath))
                {
                    Logger.Info("Cert valid - after download");

                    // when the update package is downloaded, store the version, so when we next 
                    // start up we know that we should launch immediately instead of updating
                    Configuration.LastDownloadedVersion = updatePackage.Version;
                    Configuration.LastDownloadedCritical = updatePackage.IsCritical;

                    // all the files are there, notify the UI
                    return NotifyDriveUpdateAvailable(updatePackage);
                }
                else
                {
                    Logger.Error("Certificate validation failed - after download");

                    Metrics.Record("UpdateDownloadInvalidCert", updatePackage.MetricsData);
                    
                    // An installer that fails the signature check is deleted. The cache check above
                    // then fails, and the retry downloads it again.
                    File.Delete(securePath);
                    return UpdateResult.Retry;
                }
            }
            catch (Exception e)
            {
                Logger.LogException(Logger.LogLevel.Error, e, "Failed while verifying download");

                var metricsData = updatePackage.MetricsData;
                Metrics.AddException( metricsData, e );
                Metrics.Record( "UpdateVerificationFailed", metricsData );
            }

            return UpdateResult.Retry;
        }

        private UpdateResult NotifyDriveUpdateAvailable(UpdatePackage updatePackage)
        {
            Logger.Info("Notifying the UI an update is available");

            // The package is stored under updateLock because WaitForDrive reads it from the UI
            // event thread or the watcher thread.
            lock (updateLock)
            {
                if (updatePackage == null)
                {
                    Logger.Warning("Update package is null when notifying the UI");
                    return UpdateResult.Retry;
                }

                latestUpdatePackage = updatePackage;
            }

            // note the UI is notified
            NotifyUIAboutUpdate();

            // Start the runner helper thread to see when the engine isn't running
            StartMilarenEngineProcessWatcher();

            return UpdateResult.Success;
        }

        private void NotifyDriveUpdateNotAvailable()
        {
            Logger.Info("Notifying the UI an update is not available");
            NotifyUIAboutUpdate();
        }

        private static void NotifyUIAboutUpdate()
        {
            // Signals the event in every session, so the UI in each session can react.
            SessionSpecificGlobalEvent.SetForAllSessions("SylaRioUpdateAvailableEvent");
        }

        private void StartMilarenEngineProcessWatcher()
        {
            CancellationToken cancelationToken;
            // Called before taking the lock. Stop takes the same lock and joins the old thread, so
            // at most one watcher runs.
            StopMilarenEngineProcessWatcher();
            
            lock (milarenEngineProcessWatcherLock)
            {
                Logger.Info("Starting milarenEngineProcessWatcher thread");

                milarenEngineProcessWatcherCancellationTokenSource = new CancellationTokenSource();
                cancelationToken = milarenEngineProcessWatcherCancellationTokenSource.Token;
                // The token is copied to a local first, so the thread keeps its own token even
                // after the fields are replaced or nulled by a later Stop.
                milarenEngineProcessWatcherThread = new Thread(() => StartWatchingMilarenEngineProcess(cancelationToken))
                {
                    IsBackground = true,
                    Priority = ThreadPriority.Normal,
                    Name = "MilarenEngineAutoUpdateProcessWatcherThread"
                };
                milarenEngineProcessWatcherThread.Start();
            }
        }

        /// <summary>
        /// Cancelling sets the token's wait handle, which ends the watcher's wait early. Join then
        /// blocks the caller until the watcher returns, which can include a full WaitForDrive call
        /// if the watcher had already passed its wait.
        /// </summary>
        private void StopMilarenEngineProcessWatcher()
        {
            lock (milarenEngineProcessWatcherLock)
            { 
                // Shutdown thread
                if (milarenEngineProcessWatcherThread != null)
                {
                    Logger.Info("Stopping milarenEngineProcessWatcher thread");
                    milarenEngineProcessWatcherCancellationTokenSource.Cancel();
                    // Joining while holding the lock cannot deadlock with the watcher, because the
                    // watcher's code path does not take milarenEngineProcessWatcherLock.
                    milarenEngineProcessWatcherThread.Join();
                    milarenEngineProcessWatcherThread = null;

                    milarenEngineProcessWatcherCancellationTokenSource.Dispose();
                    milarenEngineProcessWatcherCancellationTokenSource = null;
                }
            }
        }

        /// <summary>
        /// Runs once per start: waits the configured number of seconds, for example 60 gives a
        /// 60000 ms wait, then checks for the engine process a single time. It calls WaitForDrive
        /// only if no engine process is found.
        /// </summary>
        private void StartWatchingMilarenEngineProcess(CancellationToken cancelationToken)
        {
            try
            {
                // Wait until the timeout signals
                if (cancelationToken.WaitHandle.WaitOne(Configuration.AutoUpdateProcessWatcherWaitTime * 1000))
                {
                    // Cancellation requested..
                    Logger.Info("MilarenEngineProcessWatcher thread was cancelled");
                    return;
                }

                // Check if sylario is running
                int? milarenProcessId = ProcessHelper.GetMilarenEngineProcessId((string s) => { Logger.Info(s); });
                // When the engine is running, the watcher ends without checking again; the next
                // successful update check starts a new watcher.
                if (milarenProcessId != null)
                {
                    // There is instance of sylario running
                    Logger.Info($"Milaren.exe process is running, not updating - id: {milarenProcessId.Value}");
                    return;
                }

                // Proceed with update because the engine is not running.
                Configuration.AutoUpdateNoRelaunch = true;
                Logger.Info("Milaren.exe process has exited and we good to go with the update");
                WaitForDrive(false);
            }
            catch (OperationCanceledException)
            {
                Logger.Info("OperationCanceledException: MilarenEngineProcessWatcher thread was cancelled");
            }
            catch (Exception ex)
            {
                Logger.LogException(Logger.LogLevel.Error, ex, "Failure in MilarenEngineProcessWatcher thread");
            }
        }

        /// <summary>
        /// Stops the watcher before starting the install path, so the watcher cannot start a second
        /// WaitForDrive with the no-relaunch flag set.
        /// </summary>
        private void ProceedWithUpdateRequestFromUI(bool timedOut)
        {
            Logger.Info($"Event received that Drive is quitting - timed out: {timedOut}");

            // The old design does not kill milaren.exe therefore the Drive autoupdater
            // would not update when milaren.exe is running.
            // Stop MilarenEngineProcessWatcher thread since the helper
            // now knows to kill the engine and update if someone wants to update.
            StopMilarenEngineProcessWatcher();
            Configuration.AutoUpdateNoRelaunch = false;

            WaitForDrive(timedOut);
        }

        /// <summary>
        /// Starts the monitor thread that installs the update once all app processes are gone. The
        /// package comes from memory or, failing that, from the persisted version, and only if its
        /// installer file exists.
        /// </summary>
        private void WaitForDrive(bool timedOut)
        {
            if (timedOut)
            {
                return;
            }

            // query for the most recent updated version
            UpdatePackage updatePackage;

            // turn off the monitor thread if it's currently running
            ShutdownProcessMonitorThread();

            // The new thread is started while this lock is held, and its first read of
            // updateInstruction takes the same lock, so it sees Update only after this method
            // releases the lock.
            lock (updateLock)
            {
                // Get most up to date version of the update package
                updatePackage = latestUpdatePackage;

                if (updatePackage == null)
                {
                    Logger.Warning("Notified that Drive quit before the AU knows what version to update to... attempting to rehydrate");

                    // If we are here, we must not have even finished the first check for updates.
                    // Rehydrate the update package info based on the last downloaded version on disk,
                    // and only if the downloaded package exists.
                    updatePackage = new UpdatePackage() {
                        Version = Configuration.LastDownloadedVersion,
                        IsCritical = Configuration.LastDownloadedCritical
                    };
                    // A package built from persisted settings is only used if it reports itself
                    // valid and its installer file is present; otherwise nothing is started.
                    if (!updatePackage.IsValid)
                    {
                        Logger.Warning("Failed to find a version to rehydrate from");
                        return;
                    }

                    if (!File.Exists(GetUpdatePackageSecurePath(updatePackage)))
                    {
                        Logger.Warning("Reyhdrated installer path doesn't exist");
                        return;
                    }
                }

                updateInstruction       = UpdateInstruction.Update;
                Logger.Info($"Creating monitor thread - update instruction: {updateInstruction}");

                processMonitorThread    = new Thread(() =>
                {
                    Logger.Info("Monitor thread started");

                    int retryCount                          = 0;
                    UpdateInstruction monitorThreadsNextStep= UpdateInstruction.None;

                    Action<string> LogCallBack = (s) => { Logger.Info(s); };
                    // The loop runs while this returns an id; null means no app process was found,
                    // which is the exit condition.
                    int? processId = ProcessHelper.GetOneSylaRioProcessId(LogCallBack);

                    while (processId != null)
                    {
                        monitorThreadsNextStep = UpdateInstruction.None;
                        lock (this.updateLock)
                        {
                            // Read under the lock on each pass, so ShutdownProcessMonitorThread
                            // can stop the loop between waits by setting None.
                            monitorThreadsNextStep = this.updateInstruction;
                            if (monitorThreadsNextStep == UpdateInstruction.None)
                            {
                                // we have been cancelled...
                                Logger.Info("Aborting process monitor thread before waiting");
                                return;
                            }
                        }

                        // An id of 0 is only logged; no wait happens and retryCount is not
                        // incremented on this path, so such passes do not count toward the
                        // 30-retry limit.
                        if (processId.Value == 0)
                        {
                            Logger.Info("Process raised when fetching properties.");
                        }
                        else
                        {
                            try
                            {
                                Logger.Info(
                                    $"Waiting on valid process to exit - id: {processId.Value},"
                                    + $" timeout: {ShutdownWaitTimeInSeconds}");

                                bool wait = false;
                                string processName = string.Empty;
                                // GetProcessById throws ArgumentException if the process has
                                // already gone; the outer catch logs it and the loop sleeps and
                                // queries again without counting a retry.
                                using (Process process = Process.GetProcessById(processId.Value))
                                {
                                    processName = process?.ProcessName ?? "unknown";
                                    // Waits up to 10 seconds for this one process; the loop then
                                    // queries again, so several processes are waited on one at a
                                    // time.
                                    wait = process.WaitForExit(ShutdownWaitTimeInSeconds * 1000);
                                    Logger.Info($"Waiting exited - result: {wait}");
                                }

                                // This second lookup only logs whether the process exited; its
                                // ArgumentException is caught here so it does not skip the retry
                                // count below.
                                try
                                {
                                    using (Process process = Process.GetProcessById(processId.Value))
                                    {
                                        if (process?.HasExited == true)
                                        {
                                            Logger.Info("Process has exited");
                                        }
                                    }
                                }
                                catch (ArgumentException)
                                {
                                    // If process is not running here then GetProcessById will throw
                                    // System.ArgumentException: Process <processId> exited
                                    Logger.Debug("Process no longer exists");
                                }
                                    

                                if (++retryCount > MaxShutdownWaitRetries)
                                {
                                    Logger.Info("Aborting process monitor thread due to too many retries");
                                    // Adds the waited process's name to the package's own metrics
                                    // dictionary before recording the timeout.
                                    var data = updatePackage.MetricsData;
                                    data["name"] = processName;
                                    Metrics.Record("UpdateAppShutdownTimeout", data);
                                    return;
                                }
                            }
                            catch (Exception e)
                            {
                                Logger.LogException(
                                    Logger.LogLevel.Error, e, $"Process not found: {processId.Value}");
                            }
                        }
                        // Sleeping for 1 second
                        Thread.Sleep(TimeSpan.FromSeconds(1));

                        processId = ProcessHelper.GetOneSylaRioProcessId(LogCallBack);
                    }

                    Logger.Info("All Drive processes exited");

                    // Read again after the loop, because ShutdownProcessMonitorThread may have set
                    // None during the last sleep or query.
                    lock (this.updateLock)
                    {
                        monitorThreadsNextStep = this.updateInstruction;
                    }

                    switch (monitorThreadsNextStep)
                    {
                        case UpdateInstruction.None:
                            Logger.Info("Aborting process monitor thread now that no processes are running");
                            return;
                        case UpdateInstruction.Update:
                            break;
                        default:
                            return;
                    }

                    if (Configuration.AutoUpdateNoRelaunch)
                    {
                        Metrics.Record("UpdateAttemptWithoutRelaunching");
                    }

                    // The installer is launched on this monitor thread, after the lock has been
                    // released.
                    LaunchInstaller(updatePackage);
                })
                {
                    // A background thread does not keep the service process alive if it is still
                    // waiting at shutdown.
                    IsBackground    = true,
                    Priority        = ThreadPriority.Normal,
                    Name            = "SylaRioAutoUpdateProcessMonitorThread"
                };

                processMonitorThread.Start();
            }
        }

        /// <summary>
        /// Reports the outcome by setting one of two global events, success or failure; a timed-out
        /// request does nothing.
        /// </summary>
        private void UninstallRalleLin(bool timedOut)
        {
            Logger.Info($"Request from the UI to uninstall RalleLin - timed out: {timedOut}");

            if (timedOut)
            {
                return;
            }

            if (RalleLinUninstall.Uninstall())
            {
                Logger.Info("RalleLin uninstall succeeded");
                GlobalEvent.Set("SylaRioUninstallRalleLinSuccess");
            }
            else
            {
                Logger.Info("RalleLin uninstall failed");
                GlobalEvent.Set("SylaRioUninstallRalleLinFailed");
            }
        }

        /// <summary>
        /// Puts the monitor thread into its stop state and waits for it to end. A thread still
        /// inside LaunchInstaller is waited for until it finishes.
        /// </summary>
        private void ShutdownProcessMonitorThread()
        {
            Logger.Info("Stopping process monitor thread");

            Thread monitorThread;

            lock (updateLock)
            {
                // put the monitor thread into a "do nothing" state
                updateInstruction   = UpdateInstruction.None;
                // The thread reference is copied under the lock and joined outside it, because the
                // monitor thread takes updateLock to read the instruction; joining while holding
                // the lock would block both.
                monitorThread       = processMonitorThread;
            }

            // wait for it to finish
            monitorThread?.Join();

            Logger.Info("Process monitor thread complete");
        }

        /// <summary>
        /// Runs the device id checker. Should run on AutoUpdater startup.
        /// </summary>
        private void RunDeviceIdChecker()
        {
            var logger = new DeviceIdCheckerLoggerImpl();
            deviceIdChecker = new DeviceIdChecker(logger, true);
            deviceIdChecker.CheckDeviceId();
        }

        /// <summary>
        /// Stores the device id checker metrics that could not be sent earlier and then remove the device id checker object.
        /// </summary>
        private void StoreDeviceIdCheckerMetricsAndRemoveObject()
        {
            if (deviceIdChecker == null)
            {
                return;
            }

            var metrics = new DeviceIdCheckerMetricsImpl();
            deviceIdChecker.RecordDelayedMetrics(metrics);
            deviceIdChecker = null;
        }
    }
}
