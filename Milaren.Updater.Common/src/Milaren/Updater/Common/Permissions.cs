/*
 * Resets an installer folder with restricted permissions. It makes sure a root data directory
 * exists, deletes the installer folder with all its contents, then recreates it with an ACL whose
 * only rules give LocalSystem and Administrators full control, plus an empty placeholder file.
 */
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;

namespace Milaren.Updater.Common
{
    public static class Permissions
    {
        /// <summary>
        /// Each read builds a new DirectorySecurity object.
        /// </summary>
        public static DirectorySecurity AdminAndSystemOnly
        {
            get
            {
                var dirSecurity = new DirectorySecurity();

                // NoPropagateInherit passes these rules to direct children but not to deeper
                // descendants.
                dirSecurity.AddAccessRule(new FileSystemAccessRule(
                    new SecurityIdentifier(WellKnownSidType.LocalSystemSid, null),
                    FileSystemRights.FullControl,
                    InheritanceFlags.ObjectInherit | InheritanceFlags.ContainerInherit,
                    PropagationFlags.NoPropagateInherit,
                    AccessControlType.Allow));

                dirSecurity.AddAccessRule(new FileSystemAccessRule(
                    new SecurityIdentifier(WellKnownSidType.BuiltinAdministratorsSid, null),
                    FileSystemRights.FullControl,
                    InheritanceFlags.ObjectInherit | InheritanceFlags.ContainerInherit,
                    PropagationFlags.NoPropagateInherit,
                    AccessControlType.Allow));

                // Blocks inheritance from the parent and discards inherited rules, so only the two
                // rules above apply.
                dirSecurity.SetAccessRuleProtection(true, false);

                return dirSecurity;
            }
        }

        public static void RecreateProtectedFolders()
        {
            if (!Directory.Exists(Configuration.AutoUpdaterDataRootDirectory))
            {
                Directory.CreateDirectory(Configuration.AutoUpdaterDataRootDirectory);
            }

            var installerDir = Configuration.InstallerFolderPath;

            if (Directory.Exists(installerDir))
            {
                Directory.Delete(installerDir, true);
            }

            if (!Directory.Exists(installerDir))
            {
                Directory.CreateDirectory(installerDir, AdminAndSystemOnly);
                // File.Create returns an open stream, so Close releases the handle and leaves no
                // lock on the file.
                File.Create(Path.Combine(installerDir, "placeholder")).Close();
            }
        }
    }
}
