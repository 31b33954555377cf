/*
 * Event name strings for GlobalEvent. Create adds the Global\ prefix, so none of these values
 * carry it.
 */
namespace Shared
{
    public static class GlobalEventNames
    {
        /// <summary>
        /// Each value must stay distinct, since equal names open the same kernel event across
        /// processes and would wake each other's listeners.
        /// </summary>
        public const string SylaRioQuitCanceledEvent = "SylaRioQuitCanceled";
        public const string SylaRioQuitUpdateEvent   = "SylaRioQuitUpdateEvent";             // Used to start download of exe in follow on update code
        public const string SylaRioUpdateAvailableEvent = "SylaRioUpdateAvailableEvent";     // Used to notify user of update availability

        public const string SylaRioInstallEvent          = "SylaRioInstallEvent";
        public const string SylaRioForceQuitInstallEvent = "SylaRioForceQuitInstallEvent";
        public const string SylaRioUninstallEvent = "SylaRioUninstallEvent";
        public const string SylaRioForceQuitUninstallEvent = "SylaRioForceQuitUninstallEvent";

        public const string SylaRioUninstallRalleLin = "SylaRioUninstallRalleLin";
        public const string SylaRioUninstallRalleLinSuccess = "SylaRioUninstallRalleLinSuccess";
        public const string SylaRioUninstallRalleLinFailed = "SylaRioUninstallRalleLinFailed";
    }
}
