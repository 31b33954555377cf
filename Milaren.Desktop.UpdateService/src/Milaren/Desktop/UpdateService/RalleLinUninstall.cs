using System;
using System.Diagnostics;
using Shared;

namespace Milaren.Desktop.UpdateService
{
    /// <summary>
    /// Removes the older sync product, RalleLin, when the UI asks: its running instance is closed,
    /// then every installed product of its upgrade code is uninstalled by msiexec.
    /// </summary>
    internal static class RalleLinUninstall
    {
        /// <summary>
        /// True when no product of the upgrade code is left installed, also when none was.
        /// </summary>
        internal static bool Uninstall()
        {
            Action<string> log = s => Logger.Info(s);
            try
            {
                // An id of 0 means the process could not be read, so it is not killed.
                int? processId;
                while ((processId = ProcessHelper.GetOneRalleLinProcessId(log)) > 0)
                {
                    using (Process process = Process.GetProcessById(processId.Value))
                    {
                        Logger.Info($"Closing RalleLin - id: {processId.Value}");
                        process.Kill();
                        process.WaitForExit();
                    }
                }

                bool success = true;
                foreach (string productCode in MSIUtils.FetchProductCodes(MSIUtils.Sync4UpgradeCode, log))
                {
                    var startInfo = new ProcessStartInfo("msiexec.exe", $"/x {productCode} /qn /norestart") { UseShellExecute = false };
                    using (Process msiexec = Process.Start(startInfo))
                    {
                        msiexec.WaitForExit();
                        Logger.Info($"RalleLin uninstall finished - product code: {productCode}, exit code: {msiexec.ExitCode}");

                        // 3010 is ERROR_SUCCESS_REBOOT_REQUIRED: removed, with files replaced at the next restart.
                        success &= msiexec.ExitCode == 0 || msiexec.ExitCode == 3010;
                    }
                }

                return success;
            }
            catch (Exception e)
            {
                Logger.LogException(Logger.LogLevel.Error, e, "Failed to uninstall RalleLin");
                return false;
            }
        }
    }
}
