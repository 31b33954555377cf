/*
 * Reads and writes settings under one fixed key path in the local-machine registry, and reads
 * string settings from the same path in a logged-on user's hive. The public typed setters and
 * getters all go through two private helpers, which open the key in the registry view that matches
 * the operating system's bitness. Getters return the caller's default when the key or value is
 * missing or has the wrong stored type. Per-user reads try the active console session first and
 * then each session listed by SessionUtil, impersonating that session's user token to open its
 * HKEY_CURRENT_USER through native calls.
 */
using System;
using Microsoft.Win32;
using System.Text;
using System.Security.Principal;
using Shared;

namespace Milaren.Updater
{
    public static class RegistryUtil
    {
        /// <summary>
        /// This relative path is used both under HKEY_LOCAL_MACHINE and under each user's own hive.
        /// </summary>
        private const string RegistrySubKey = @"SOFTWARE\Milaren\Milaren";

        // Write
        public static bool SetLocalMachineBool(string name, bool value)
        {
            // Booleans are stored as the integers 1 and 0, and only a stored 1 reads back as true,
            // so a stored 2 gives false.
            return SetLocalMachineRegistryValue(name, value ? 1 : 0);
        }

        public static bool SetLocalMachineInt(string name, int value)
        {
            return SetLocalMachineRegistryValue(name, value);
        }

        public static bool SetLocalMachineString(string name, string value)
        {
            return SetLocalMachineRegistryValue(name, value);
        }

        public static bool SetLocalMachineVersion(string name, Version value)
        {
            return SetLocalMachineRegistryValue(name, value.ToString());
        }

        // Read
        public static bool GetLocalMachineBool(string name, bool defaultValue = false)
        {
            object result;
            // An int passed to SetValue is stored as a DWORD and comes back as int, but a string
            // value "1" fails this check and the default is returned.
            if (GetLocalMachineRegistryValue(name, out result) && result is int)
            {
                return Convert.ToInt32(result) == 1;
            }
            return defaultValue;
        }

        public static int GetLocalMachineInt(string name, int defaultValue = 0)
        {
            object result;
            if (GetLocalMachineRegistryValue(name, out result) && result is int)
            {
                return Convert.ToInt32(result);
            }
            return defaultValue;
        }    

        public static string GetLocalMachineString(string name, string defaultValue = null)
        {
            object result;
            if (GetLocalMachineRegistryValue(name, out result) && result is string)
            {
                return Convert.ToString(result);
            }
            return defaultValue;
        }

        public static Version GetLocalMachineVersion(string name, Version defaultValue = null)
        {
            object result;
            if (GetLocalMachineRegistryValue(name, out result) && result is string)
            {
                try
                {
                    // Text that is not a valid version, such as "abc", makes the constructor
                    // throw, and the empty catch turns that into the default.
                    return new Version(Convert.ToString(result));
                }
                catch { }
            }
            return defaultValue;
        }

        public static string GetCurrentUserString(string name, string defaultValue = null)
        {
            object result;
            if (GetCurrentUserRegistryValue(name, out result) && result is string)
            {
                return Convert.ToString(result);
            }
            return defaultValue;
        }

        // Generic method to write a registry value
        private static bool SetLocalMachineRegistryValue(string name, object value)
        {
            // The view follows the operating system rather than the process, so a 32-bit process
            // on 64-bit Windows still uses the 64-bit view instead of the redirected WOW6432Node
            // location.
            var hive = Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32;

            // Open the HKEY_LOCAL_MACHINE\SOFTWARE\Milaren\Milaren registry key
            using (RegistryKey localMachineSoftwareKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, hive).OpenSubKey(RegistrySubKey, true))
            {
                // The key is never created here, so writing fails with false when the key does not
                // already exist.
                if (localMachineSoftwareKey == null)
                {
                    return false;
                }

                // Passing false means a missing value is not an error before the new value is
                // written.
                localMachineSoftwareKey.DeleteValue(name, false);
                localMachineSoftwareKey.SetValue(name, value);
                return true;
            }
        }

        // Generic method to read a registry value
        private static bool GetLocalMachineRegistryValue(string name, out object result)
        {
            result = null;
            var hive = Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32;

            // Open the HKEY_LOCAL_MACHINE\SOFTWARE\Milaren\Milaren registry key
            using (RegistryKey localMachineSoftwareKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, hive).OpenSubKey(RegistrySubKey))
            {
                if (localMachineSoftwareKey == null)
                {
                    return false;
                }

                result = localMachineSoftwareKey.GetValue(name);
                // A missing value comes back as null and counts as failure, so the typed getters
                // fall back to their defaults.
                if (result == null)
                {
                    return false;
                }
                return true;
            }
        }

        // Generic method to read a registry value from the current user or any active users
        private static bool GetCurrentUserRegistryValue(string name, out object result)
        {
            result = null;
            var success = false;

            try
            {
                var activeConsoleSessionId = Shared.Native.Kernel32.NativeMethods.WTSGetActiveConsoleSessionId();
                // WTSGetActiveConsoleSessionId returns 0xFFFFFFFF when no session is attached to
                // the console, and in that case the fallback below is used directly.
                if (activeConsoleSessionId != uint.MaxValue)
                {
                    // First try get registry from active console session.
                    success = GetRegistryValueFromSession(name, activeConsoleSessionId, out result);
                }

                if (!success)
                {
                    // If fails, get registry value from any active user.
                    success = GetAnyActiveUserRegistryValue(name, out result);
                }
            }
            catch { }

            // Exceptions from either lookup are swallowed by the catch, so any failure reports
            // false.
            return success;
        }

        // Generic method to read a registry value from an user:
        // 1. Convert session to user
        // 2. Impersonate user
        // 3. Read value from HKCU
        // 4. Revert impersonate
        private static bool GetRegistryValueFromSession(string name, uint sessionId, out object result)
        {
            result = null;
            var userToken = IntPtr.Zero;
            try
            {
                // WTSQueryUserToken succeeds only for a caller that holds the Act as part of the
                // operating system privilege; otherwise nothing is read and false is returned.
                if (Shared.Native.WTSAPI32.NativeMethods.WTSQueryUserToken(sessionId, out userToken) && userToken != IntPtr.Zero)
                {
                    // Impersonation stays active only inside this using block, and the registry
                    // handles are closed before it is reverted.
                    using (WindowsIdentity.Impersonate(userToken))
                    {
                        // Open the HKEY_CURRENT_USER
                        IntPtr hKeyUser = IntPtr.Zero;
                        IntPtr hsubKeyUser = IntPtr.Zero;
                        // RegOpenCurrentUser opens the hive of the impersonated user, whereas
                        // Registry.CurrentUser would point at the process's own user.
                        if (Shared.Native.AdvAPI32.NativeMethods.RegOpenCurrentUser(Shared.Native.AdvAPI32.REGSAM.KEY_READ, out hKeyUser) == 0 &&
                            Shared.Native.AdvAPI32.NativeMethods.RegOpenKeyEx(hKeyUser, RegistrySubKey, 0, Shared.Native.AdvAPI32.REGSAM.KEY_READ, out hsubKeyUser) == 0)
                        {
                            // Get value length
                            uint type = 0;
                            uint size = 0;
                            // This first call passes no buffer and only reports the value's size,
                            // which then sizes the builder for the second call.
                            if (Shared.Native.AdvAPI32.NativeMethods.RegQueryValueEx(hsubKeyUser, name, IntPtr.Zero, out type, null, ref size) == 0)
                            {
                                // Get value
                                StringBuilder sb = new StringBuilder((int)size);
                                if (Shared.Native.AdvAPI32.NativeMethods.RegQueryValueEx(hsubKeyUser, name, IntPtr.Zero, out type, sb, ref size) == 0)
                                {
                                    // Whatever the stored type, the value is returned as a string.
                                    result = sb.ToString();
                                }
                            }

                            // Close opened keys
                            Shared.Native.AdvAPI32.NativeMethods.RegCloseKey(hsubKeyUser);
                        }

                        // This handle is closed separately because RegOpenCurrentUser can succeed
                        // even when opening the subkey fails.
                        if (hKeyUser != IntPtr.Zero)
                        {
                            Shared.Native.AdvAPI32.NativeMethods.RegCloseKey(hKeyUser);
                        }
                    }
                }
            }
            finally
            {
                // Close token handle
                if (userToken != IntPtr.Zero)
                {
                    // The finally block closes the token on every path, including exceptions
                    // thrown during impersonation.
                    Shared.Native.Kernel32.NativeMethods.CloseHandle(userToken);
                }
            }

            // Any non-null result counts as found, including an empty string.
            return result != null;
        }

        // Generic method to determine if there was any active user,
        // and reads registry from that user
        private static bool GetAnyActiveUserRegistryValue(string name, out object result)
        {
            result = null;
            var activeSessionIds = SessionUtil.GetActiveSessionsIds();
            foreach (var sessionId in activeSessionIds)
            {
                // The first session that yields a value wins, in the order SessionUtil returns,
                // and the console session may be queried a second time here.
                if (GetRegistryValueFromSession(name, sessionId, out result) && result != null)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
