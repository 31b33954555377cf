/*
 * Reads, writes and deletes typed values under one per-thread subkey, RegistrySubKey, in HKCU or
 * HKLM, through the registry view chosen by OS bitness. Public wrappers pick the hive and call the
 * typed Set/Get helpers. Those helpers convert to DWORD or string and end in SetValue, GetValue,
 * DeleteValue, DeleteKey or CheckValueSet, each of which opens and closes its own keys per call.
 * Scope redirects the subkey for the current thread and restores it on dispose. Getters return the
 * caller's default for a missing or mistyped value, while setters and deleters report a missing
 * key as false.
 */
using System;
using System.Globalization;
using System.Security;
using System.Threading;

using Microsoft.Win32;

namespace Shared
{
    // This class is compiled into all executables that run on the users machines.

    // There are two main reasons for abstracting Registry access into its own class,
    // 1) When running tests, all registry values will be written to the Test key
    //    and not the production key.

    // 2) The key we use to write to depends on whether we are on a 64-bit or a 32-bit operating
    //    sytem. If the former we need to use the Registry64 key if the latter, we need to use
    //    the Registry32 key. We should never, in either scenario, write to Wow6432Node.

    internal static class RegistryUtils
    {
        /// <summary>
        /// Starts with CompanyRegistryKey, so it passes the prefix checks in Scope and DeleteKey.
        /// </summary>
        internal const string DefaultRegistrySubKey = "SOFTWARE\\Milaren\\Milaren";
        internal const string CompanyRegistryKey = "SOFTWARE\\Milaren\\";

        /// <summary>
        /// Chosen from the OS, not the process: a 32-bit process on 64-bit Windows still opens
        /// Registry64, so its writes land where 64-bit readers look.
        /// </summary>
        private static RegistryView registryView = Environment.Is64BitOperatingSystem ?
            RegistryView.Registry64 : RegistryView.Registry32;

        /// <summary>
        /// ThreadLocal, so each thread starts at DefaultRegistrySubKey and a Scope on one thread
        /// does not redirect reads or writes on another.
        /// </summary>
        private static ThreadLocal<string> registrySubKeyInternal = new ThreadLocal<string>(() => DefaultRegistrySubKey);

        internal static string RegistrySubKey
        {
            get { return registrySubKeyInternal.Value; }
        }

        /// <summary>
        /// Meant for a using block: the constructor switches this thread's subkey and Dispose
        /// restores the one seen at construction. Nested scopes must end in reverse order;
        /// disposing an outer one first restores its saved key, and the inner Dispose then brings
        /// back a key whose scope has already ended.
        /// </summary>
        internal sealed class Scope : IDisposable
        {
            private readonly string oldRegistryKey = string.Empty;

            internal Scope(string registryKey = DefaultRegistrySubKey, bool defensive = true)
            {
                // With defensive left true, a key outside SOFTWARE\Milaren\ is rejected before the
                // thread's subkey changes; passing false skips the check. The comparison is
                // case-sensitive, so a lower-case "software\milaren\..." is rejected.
                if (defensive && !registryKey.StartsWith(CompanyRegistryKey))
                {
                    throw new ArgumentException($"The registry key must start with {CompanyRegistryKey} - key: {registryKey}", nameof(registryKey));
                }

                this.oldRegistryKey = RegistrySubKey;
                this.RegKey = registrySubKeyInternal.Value = registryKey;
            }

            private string RegKey { get; set; }

            /// <summary>
            /// Explicit interface member, reached through using or a cast to IDisposable; it writes
            /// the disposing thread's ThreadLocal slot, so it has to run on the thread that created
            /// the scope.
            /// </summary>
            void IDisposable.Dispose()
            {
                registrySubKeyInternal.Value = this.oldRegistryKey;
            }
        }

        internal static bool SetCurrentUserBool(string name, bool value, bool deleteFalse = false)
        {
            return SetBool(RegistryHive.CurrentUser, name, value, deleteFalse);
        }

        internal static bool SetCurrentUserInt(string name, int value)
        {
            return SetInt(RegistryHive.CurrentUser, name, value);
        }

        internal static bool SetCurrentUserString(string name, string value)
        {
            return SetString(RegistryHive.CurrentUser, name, value);
        }

        internal static bool SetCurrentUserVersion(string name, Version value)
        {
            return SetVersion(RegistryHive.CurrentUser, name, value);
        }

        internal static bool SetCurrentUserDateTime(string name, DateTime value)
        {
            return SetDateTime(RegistryHive.CurrentUser, name, value);
        }

        internal static bool GetCurrentUserBool(string name, bool defaultValue = false)
        {
            return GetBool(RegistryHive.CurrentUser, name, defaultValue);
        }

        internal static int GetCurrentUserInt(string name, int defaultValue = 0)
        {
            return GetInt(RegistryHive.CurrentUser, name, defaultValue);
        }

        internal static string GetCurrentUserString(string name, string defaultValue = null)
        {
            return GetString(RegistryHive.CurrentUser, name, defaultValue);
        }

        internal static Version GetCurrentUserVersion(string name, Version defaultValue = null)
        {
            return GetVersion(RegistryHive.CurrentUser, name, defaultValue);
        }

        internal static DateTime GetCurrentUserDateTime(string name, DateTime defaultValue = default(DateTime))
        {
            return GetDateTime(RegistryHive.CurrentUser, name, defaultValue);
        }

        internal static bool DeleteCurrentUserValue(string name)
        {
            return DeleteValue(RegistryHive.CurrentUser, name);
        }

        internal static bool DeleteCurrentUserKey(string key)
        {
            return DeleteKey(RegistryHive.CurrentUser, key);
        }

        /// <summary>
        /// Reports whether the name exists under the current subkey with any value type, unlike the
        /// typed getters, which also check the kind.
        /// </summary>
        internal static bool CheckCurrentUserValueSet(string name)
        {
            return CheckValueSet(RegistryHive.CurrentUser, name);
        }

        internal static bool SetLocalMachineBool(string name, bool value, bool deleteFalse = false)
        {
            return SetBool(RegistryHive.LocalMachine, name, value, deleteFalse);
        }

        internal static bool SetLocalMachineInt(string name, int value)
        {
            return SetInt(RegistryHive.LocalMachine, name, value);
        }

        internal static bool SetLocalMachineString(string name, string value)
        {
            return SetString(RegistryHive.LocalMachine, name, value);
        }

        internal static bool SetLocalMachineVersion(string name, Version value)
        {
            return SetVersion(RegistryHive.LocalMachine, name, value);
        }

        internal static bool SetLocalMachineDateTime(string name, DateTime value)
        {
            return SetDateTime(RegistryHive.LocalMachine, name, value);
        }

        internal static bool GetLocalMachineBool(string name, bool defaultValue = false)
        {
            return GetBool(RegistryHive.LocalMachine, name, defaultValue);
        }

        internal static int GetLocalMachineInt(string name, int defaultValue = 0)
        {
            return GetInt(RegistryHive.LocalMachine, name, defaultValue);
        }

        internal static string GetLocalMachineString(string name, string defaultValue = null)
        {
            return GetString(RegistryHive.LocalMachine, name, defaultValue);
        }

        internal static Version GetLocalMachineVersion(string name, Version defaultValue = null)
        {
            return GetVersion(RegistryHive.LocalMachine, name, defaultValue);
        }

        internal static DateTime GetLocalMachineDateTime(string name, DateTime defaultValue = default(DateTime))
        {
            return GetDateTime(RegistryHive.LocalMachine, name, defaultValue);
        }

        internal static bool DeleteLocalMachineValue(string name)
        {
            return DeleteValue(RegistryHive.LocalMachine, name);
        }

        internal static bool DeleteLocalMachineKey(string key)
        {
            return DeleteKey(RegistryHive.LocalMachine, key);
        }

        /// <summary>
        /// Booleans are stored as DWORD 1 or 0. With deleteFalse, false removes the name, so a
        /// later GetBool returns the caller's default rather than false; with a default of true it
        /// reads back as true.
        /// </summary>
        private static bool SetBool(RegistryHive hkey, string name, bool value, bool deleteFalse)
        {
            if (!value && deleteFalse)
            {
                return DeleteValue(hkey, name);
            }

            return SetValue(hkey, name, value ? 1 : 0);
        }

        private static bool SetInt(RegistryHive hkey, string name, int value)
        {
            return SetValue(hkey, name, value);
        }

        private static bool SetString(RegistryHive hkey, string name, string value)
        {
            return SetValue(hkey, name, value);
        }

        private static bool SetVersion(RegistryHive hkey, string name, Version value)
        {
            return SetValue(hkey, name, value?.ToString());
        }

        private static bool SetDateTime(RegistryHive hkey, string name, DateTime value)
        {
            // ToFileTimeUtc yields a long, and RegistryKey.SetValue without a kind stores anything
            // but int, string[] and byte[] as a string via ToString. The value therefore lands as
            // REG_SZ decimal text, which is why GetDateTime expects a string.
            return SetValue(hkey, name, value.ToFileTimeUtc());
        }

        private static bool GetBool(RegistryHive hkey, string name, bool defaultValue = false)
        {
            // Only a stored DWORD 1 reads as true: a 2 reads as false, and a missing or non-DWORD
            // value gives defaultValue.
            return GetInt(hkey, name, defaultValue ? 1 : 0) == 1;
        }

        private static int GetInt(RegistryHive hkey, string name, int defaultValue = 0)
        {
            object result;
            // A DWORD comes back as int; a string or QWORD value fails the type test and yields
            // defaultValue.
            if (GetValue(hkey, name, out result) && result is int)
            {
                return (int)result;
            }

            return defaultValue;
        }

        private static string GetString(RegistryHive hkey, string name, string defaultValue = null)
        {
            object result;
            if (GetValue(hkey, name, out result) && result is string)
            {
                return (result as string);
            }

            return defaultValue;
        }

        /// <summary>
        /// Parses the text written by SetVersion; unparseable text such as "1" (only one component)
        /// or "abc" is swallowed and gives defaultValue.
        /// </summary>
        private static Version GetVersion(RegistryHive hkey, string name, Version defaultValue = null)
        {
            object result;
            if (GetValue(hkey, name, out result) && result is string)
            {
                try
                {
                    return new Version(result as string);
                }
                catch
                {
                }
            }

            return defaultValue;
        }

        private static DateTime GetDateTime(RegistryHive hkey, string name, DateTime defaultValue = default(DateTime))
        {
            object result;
            if (GetValue(hkey, name, out result) && result is string)
            {
                try
                {
                    // Reverses SetDateTime: the decimal file-time string becomes a UTC DateTime,
                    // and text that isn't a number or is outside the file-time range gives
                    // defaultValue.
                    return DateTime.FromFileTimeUtc(Convert.ToInt64(result, CultureInfo.InvariantCulture));
                }
                catch
                {
                }
            }

            return defaultValue;
        }

        /// <summary>
        /// CreateSubKey opens the subkey writable and creates every missing level of the path, so
        /// the first write under a new Scope builds the key. A null value only deletes the name and
        /// still returns true.
        /// </summary>
        private static bool SetValue(RegistryHive hkey, string name, object value)
        {
            using (var baseKey = RegistryKey.OpenBaseKey(hkey, registryView))
            {
                using (var subKey = baseKey.CreateSubKey(RegistrySubKey))
                {
                    if (subKey == null)
                    {
                        return false;
                    }

                    // delete the name value first to ensure we don't write garbage to the registry
                    // we may accidentally misstype the value kind
                    // see https://support.microsoft.com/en-us/kb/310516
                    subKey.DeleteValue(name, false);

                    if (value != null)
                    {
                        subKey.SetValue(name, value);
                    }

                    return true;
                }
            }
        }

        /// <summary>
        /// Opens read-only. Returns false when the subkey or the value is missing; result then
        /// stays null, so callers fall back to their default.
        /// </summary>
        private static bool GetValue(RegistryHive hkey, string name, out object result)
        {
            result = null;
            using (var baseKey = RegistryKey.OpenBaseKey(hkey, registryView))
            {
                using (var subKey = baseKey.OpenSubKey(RegistrySubKey))
                {
                    if (subKey == null)
                    {
                        return false;
                    }

                    result = subKey.GetValue(name);
                    return (result != null);
                }
            }
        }

        /// <summary>
        /// Opens the subkey writable. False means the subkey or the value was absent or the
        /// deletion failed; true means the name was removed.
        /// </summary>
        private static bool DeleteValue(RegistryHive hkey, string name)
        {
            using (var baseKey = RegistryKey.OpenBaseKey(hkey, registryView))
            {
                using (var subKey = baseKey.OpenSubKey(RegistrySubKey, true))
                {
                    if (subKey == null)
                    {
                        return false;
                    }

                    try
                    {
                        // throws an ArgumentException if the value name doesn't exist
                        // see https://msdn.microsoft.com/en-us/library/wkf85k99(v=vs.110).aspx
                        subKey.DeleteValue(name, true);
                    }
                    catch
                    {
                        return false;
                    }

                    return true;
                }
            }
        }

        /// <summary>
        /// Unlike the value methods, key is a full path from the hive root, not relative to
        /// RegistrySubKey, and must start with CompanyRegistryKey. For example,
        /// "SOFTWARE\Milaren\Milaren" deletes the default subkey with all its children.
        /// </summary>
        static bool DeleteKey(RegistryHive hkey, string key)
        {
            if (!key.StartsWith(CompanyRegistryKey))
            {
                throw new ArgumentException($"The registry key must start with {CompanyRegistryKey} - key: {key}", nameof(key));
            }

            using (var baseKey = RegistryKey.OpenBaseKey(hkey, registryView))
            {
                try
                {
                    // With throwOnMissingSubKey true, a missing key throws and is caught, so false
                    // covers absent keys as well as other failures.
                    baseKey.DeleteSubKeyTree(key, true);
                }
                catch
                {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Opens read-only; a missing subkey counts as not set.
        /// </summary>
        static bool CheckValueSet(RegistryHive hkey, string name)
        {
            using (var baseKey = RegistryKey.OpenBaseKey(hkey, registryView))
            {
                using (var subKey = baseKey.OpenSubKey(RegistrySubKey))
                {
                    if (subKey == null)
                    {
                        return false;
                    }

                    return subKey.GetValue(name) != null;
                }
            }
        }
    }
}
