/*
 * Central settings for the updater: fixed names and limits, plus properties that read and write
 * values under the local machine registry through RegistryUtils on every access. Nothing is
 * cached, so a changed registry value takes effect on the next read. Paths are built under the
 * common application data folder from the company and product names, which is the same root Logger
 * uses for its logs. Only the update track falls back to the current user's registry, which it
 * reads through impersonation in ServiceRegistryUtils.
 */
using System;
using System.IO;

using Shared;

namespace Milaren.Updater.Common
{
    public static class Configuration
    {
        public const string CompanyName = "Fabrikam";
        public const string ProductName = "Fabrikam";
        public const string AppName = @"fabrikam.exe";

        public const int MaxTimesToPromptForUpdate = 3;

        private const string DefaultJSONURL = "https://cdn.fabrikam.example/Autoupdate.json";

        public static Version CurrentVersion
        {
            get
            {
                // Parses the compiled-in version string, so a malformed constant would throw here
                // on every read.
                return new Version(VersionInfo.Version);
            }
        }

        public static string DeviceID
        {
            get
            {
                // Null when the value is absent, because null is passed as the default.
                return RegistryUtils.GetLocalMachineString("InstallID", null);
            }
        }

        public static TimeSpan AutoUpdateInterval
        {
            get
            {
                int storedValue = RegistryUtils.GetLocalMachineInt("AutoUpdateInterval", 240);

                // Stored in minutes with a default of 240, which is four hours; a stored 0 or
                // negative value is raised to 1 minute.
                return TimeSpan.FromMinutes(Math.Max(storedValue, 1));
            }
        }

        public static string AutoUpdateURL
        {
            get
            {
                return RegistryUtils.GetLocalMachineString("AutoUpdateOverrideURL", DefaultJSONURL);
            }
        }

        public static string AutoUpdateTrack
        {
            get
            {
                Logger.Info("Getting {0}", "AutoUpdateTrack");

                const string AutoUpdateTrackName = "AutoUpdateTrack";

                string storedValue = RegistryUtils.GetLocalMachineString(AutoUpdateTrackName, null);
                // An empty string in HKLM counts as missing, the same as no value at all.
                if (string.IsNullOrEmpty(storedValue))
                {
                    Logger.Info("Failed to get track from HKLM... Checking HKCU");

                    string valueFromHKCU = ServiceRegistryUtils.GetCurrentUserString(AutoUpdateTrackName);
                    if (string.IsNullOrEmpty(valueFromHKCU))
                    {
                        Logger.Error("Failed to get track from HKCU");

                        // Callers get an empty string, never null, when neither hive has a track.
                        return string.Empty;
                    }
                    else
                    {
                        Logger.Info("Storing value from HKCU into HKLM - value: {0}", valueFromHKCU);

                        // Copies the user's value into HKLM, so later reads are answered there
                        // without impersonating a user.
                        RegistryUtils.SetLocalMachineString(AutoUpdateTrackName, valueFromHKCU);

                        return valueFromHKCU;
                    }
                }
                else
                {
                    Logger.Info("Returned track from HKLM - value: {0}", storedValue);

                    return storedValue;
                }
            }
        }

        public static int UpdateRolloutID
        {
            get
            {
                // A random default from 0 to 99 is drawn on every read, but it is used only while
                // no value is stored. Writing it back fixes it: if the first read draws 42, every
                // later read returns 42.
                int storedValue = RegistryUtils.GetLocalMachineInt("AutoUpdateRolloutID", new Random().Next(100));

                RegistryUtils.SetLocalMachineInt("AutoUpdateRolloutID", storedValue);

                return storedValue;
            }
        }

        public static Version LastDownloadedVersion
        {
            get
            {
                return RegistryUtils.GetLocalMachineVersion("AutoUpdateLastDownloadedVersion", new Version(0, 0, 0, 0));
            }
            set
            {
                RegistryUtils.SetLocalMachineVersion("AutoUpdateLastDownloadedVersion", value);
            }
        }

        public static bool LastDownloadedCritical
        {
            get
            {
                return RegistryUtils.GetLocalMachineBool("AutoUpdateLastDownloadedCritical", false);
            }
            set
            {
                RegistryUtils.SetLocalMachineBool("AutoUpdateLastDownloadedCritical", value, true);
            }
        }

        public static bool AutoUpdateCrashed
        {
            get
            {
                // Defaults to false, so a missing value means no crash has been recorded.
                return RegistryUtils.GetLocalMachineBool("AutoUpdateCrashed", false);
            }
            set
            {
                RegistryUtils.SetLocalMachineBool("AutoUpdateCrashed", value, false);
            }
        }

        public static string AutoUpdaterDataRootDirectory
        {
            get
            {
                String commonAppData = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);

                return Path.Combine(commonAppData, CompanyName, ProductName);
            }
        }

        public static String InstallerFolderPath
        {
            get
            {
                // Downloaded installers go in a subfolder of the data root, next to Logs.
                return Path.Combine(AutoUpdaterDataRootDirectory, "Installer");
            }
        }

        public static string LogsDirectory
        {
            get
            {
                // The same folder Logger gives log4net as LogsDir.
                return Path.Combine(AutoUpdaterDataRootDirectory, "Logs");
            }
        }

        /// <summary>
        /// The folder this service runs from, which also holds milaren.exe and the installer
        /// helper's files.
        /// </summary>
        public static string ExeDirectory
        {
            get
            {
                // The application domain's base directory, which for an ordinary process is the
                // folder the executable was loaded from.
                return AppDomain.CurrentDomain.BaseDirectory;
            }
        }

        public static bool RunningInCloudFilesMode
        {
            get
            {
                return RegistryUtils.GetLocalMachineBool("RunningInCloudFilesMode", false);
            }
        }

        public static int AutoUpdateProcessWatcherWaitTime
        {
            get
            {
                // Seconds the engine watcher waits after a download before it looks for milaren.exe.
                return RegistryUtils.GetLocalMachineInt("AutoUpdateProcessWatcherWaitTime", 300);
            }
        }

        /// <summary>
        /// Set when the update is installed without the engine having been running, so the
        /// installer helper leaves it stopped afterwards.
        /// </summary>
        public static bool AutoUpdateNoRelaunch
        {
            get
            {
                return RegistryUtils.GetLocalMachineBool("AutoUpdateNoRelaunch", false);
            }
            set
            {
                RegistryUtils.SetLocalMachineBool("AutoUpdateNoRelaunch", value, false);
            }
        }
    }
}
