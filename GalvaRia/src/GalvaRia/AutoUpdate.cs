namespace GalvaRia
{
    using System;
    using System.ServiceProcess;
    using Shared;

    /// <summary>
    /// Check for updates.
    /// </summary>
    internal static class AutoUpdate
    {
        /// <summary>
        /// Gets a value indicating whether the updater should run silently.
        /// </summary>
        internal static bool Silent => RegistryUtils.GetLocalMachineBool("AutoUpdateSilent", false);

        /// <summary>
        /// Gets a value indicating whether the updater should always check for updates when the local agent app starts.
        /// </summary>
        internal static bool OnLaunch => RegistryUtils.GetLocalMachineBool("updateOnLaunch", true);

        /// <summary>
        /// Gets the version number of the last update downloaded.
        /// </summary>
        internal static Version Version => RegistryUtils.GetLocalMachineVersion("AutoUpdateLastDownloadedVersion", null);

        /// <summary>
        /// Gets a value indicating whether the last update downloaded was a critical update.
        /// </summary>
        internal static bool Critical => RegistryUtils.GetLocalMachineBool("AutoUpdateLastDownloadedCritical", false);

        /// <summary>
        /// Notifies the AutoUpdater to start the update process if an update is available.
        /// </summary>
        /// <returns>True if the notification was sent, false if the AutoUpdater was not listening.</returns>
        internal static bool NotifyAutoUpdaterUpdateSylaRio()
        {
            // The updater is signalled through this named global event.
            string eventId = "SylaRioQuitUpdateEvent";
            Logger.Info($"event: {eventId}");
            // Only this branch sends the AUTOUPDATER_NOT_LISTENING metric; callers get false here
            // and true otherwise.
            if (GlobalEvent.Set(eventId))
            {
                Logger.Warning($"Autoupdater was not listening - event: {eventId}");
                GalvaRia.Model.IPC.SendCountMetric("AUTOUPDATER_NOT_LISTENING", 1);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Check if the AutoUpdater service is running.
        /// </summary>
        /// <returns>
        /// True if the service is running.
        /// </returns>
        internal static bool Running()
        {
            Logger.Enter();

            // Either service name counts; the second is checked only when the first is not
            // running.
            return Running("MilarenDesktopUpdateSvc") || Running("MilarenUpdateSvc");
        }

        /// <summary>
        /// Check if a service is running.
        /// </summary>
        /// <param name="name">Service name.</param>
        /// <returns>True if running.</returns>
        private static bool Running(string name)
        {
            Logger.Info($"name: {name}");

            try
            {
                // A missing service or denied access throws here or when Status is read; every
                // exception is logged as a warning and treated as not running.
                using (ServiceController controller = new ServiceController(name))
                {
                    Logger.Info($"Checking service status - name: {name}");
                    // Any other state, such as StartPending or Paused, counts as not running.
                    return controller.Status == ServiceControllerStatus.Running;
                }
            }
            catch (Exception e)
            {
                Logger.LogException(Logger.LogLevel.Warning, e, $"Unable to check service status - name: {name}");
            }

            return false;
        }
    }
}
