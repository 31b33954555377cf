/*
 * Reads, writes and deletes named values under one subkey of HKCU or HKLM. On a 64-bit OS it opens
 * the 64-bit view, so 32-bit and 64-bit processes see the same keys. The subkey is per thread:
 * each thread starts at DefaultRegistrySubKey, and a Scope switches it until disposed. Every
 * helper called on that thread in the meantime uses the scoped key. The public CurrentUser and
 * LocalMachine members only choose the hive and forward to private typed helpers. Those helpers
 * store bools as 0/1 integers, versions as strings and dates as file times. The getters fall back
 * to the caller's default when the key or value is missing or has an unexpected type.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Security;
using System.Threading;
using Microsoft.Win32;

namespace Shared
{
    internal static class RegistryUtils
    {
        /// <summary>
        /// On a 32-bit OS only the 32-bit view exists, so Registry32 is used there.
        /// </summary>
        private static RegistryView registryView = Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32;
        /// <summary>
        /// The factory runs once per thread, so a Scope opened on one thread never changes the
        /// subkey seen by another.
        /// </summary>
        private static ThreadLocal<string> registrySubKeyInternal = new ThreadLocal<string>(() => DefaultRegistrySubKey);
        internal const string DefaultRegistrySubKey = @"SOFTWARE\Milaren\Milaren";
        internal const string CompanyRegistryKey = @"SOFTWARE\Milaren\";

        internal static string RegistrySubKey => registrySubKeyInternal.Value;

        /// <summary>
        /// The constructor saves the current subkey and Dispose puts it back, so nested scopes
        /// unwind correctly when disposed in reverse order. Because the value is thread-local, a
        /// scope must be disposed on the thread that created it. The defensive check is a
        /// case-sensitive prefix test, so "software\Milaren\X" is rejected. Dispose is an explicit
        /// interface member, so it runs only through IDisposable, as in a using block.
        /// </summary>
        internal sealed class Scope : IDisposable
        {
            private readonly string oldRegistryKey = string.Empty;

            internal Scope(string registryKey = DefaultRegistrySubKey, bool defensive = true)
            {
                if (defensive && !registryKey.StartsWith(CompanyRegistryKey))
                {
                    throw new ArgumentException("The registry key must start with SOFTWARE\\Milaren\\ - key: " + registryKey, nameof(registryKey));
                }

                oldRegistryKey = RegistrySubKey;
                RegKey = registrySubKeyInternal.Value = registryKey;
            }

            private string RegKey { get; set; }

            void IDisposable.Dispose()
            {
                registrySubKeyInternal.Value = oldRegistryKey;
            }
        }

        /// <summary>
        /// Each CurrentUser member forwards with the HKCU hive; the LocalMachine members below are
        /// the same with HKLM.
        /// </summary>
        internal static bool SetCurrentUserBool(string name, bool value, bool deleteFalse = false)
            => SetBool(RegistryHive.CurrentUser, name, value, deleteFalse);
        internal static bool SetCurrentUserInt(string name, int value)
            => SetInt(RegistryHive.CurrentUser, name, value);
        internal static bool SetCurrentUserString(string name, string value)
            => SetString(RegistryHive.CurrentUser, name, value);
        internal static bool SetCurrentUserVersion(string name, Version value)
            => SetVersion(RegistryHive.CurrentUser, name, value);
        internal static bool SetCurrentUserDateTime(string name, DateTime value)
            => SetDateTime(RegistryHive.CurrentUser, name, value);

        /// <summary>
        /// The getters return defaultValue both when nothing is stored and when the stored data
        /// cannot be read as the requested type.
        /// </summary>
        internal static bool GetCurrentUserBool(string name, bool defaultValue = false)
            => GetBool(RegistryHive.CurrentUser, name, defaultValue);
        internal static int GetCurrentUserInt(string name, int defaultValue = default)
            => GetInt(RegistryHive.CurrentUser, name, defaultValue);
        internal static string GetCurrentUserString(string name, string defaultValue = null)
            => GetString(RegistryHive.CurrentUser, name, defaultValue);
        internal static Version GetCurrentUserVersion(string name, Version defaultValue = null)
            => GetVersion(RegistryHive.CurrentUser, name, defaultValue);
        internal static DateTime GetCurrentUserDateTime(string name, DateTime defaultValue = default)
            => GetDateTime(RegistryHive.CurrentUser, name, defaultValue);

        internal static bool DeleteCurrentUserValue(string name)
            => DeleteValue(RegistryHive.CurrentUser, name);
        internal static bool DeleteCurrentUserKey(string key)
            => DeleteKey(RegistryHive.CurrentUser, key);

        /// <summary>
        /// True for a value of any kind, unlike the typed getters, which also check the stored
        /// type.
        /// </summary>
        internal static bool CheckCurrentUserValueSet(string name)
            => CheckValueSet(RegistryHive.CurrentUser, name);

        internal static bool SetLocalMachineBool(string name, bool value, bool deleteFalse = false)
            => SetBool(RegistryHive.LocalMachine, name, value, deleteFalse);
        internal static bool SetLocalMachineInt(string name, int value)
            => SetInt(RegistryHive.LocalMachine, name, value);
        internal static bool SetLocalMachineString(string name, string value)
            => SetString(RegistryHive.LocalMachine, name, value);
        internal static bool SetLocalMachineVersion(string name, Version value)
            => SetVersion(RegistryHive.LocalMachine, name, value);
        internal static bool SetLocalMachineDateTime(string name, DateTime value)
            => SetDateTime(RegistryHive.LocalMachine, name, value);

        internal static bool GetLocalMachineBool(string name, bool defaultValue = false)
            => GetBool(RegistryHive.LocalMachine, name, defaultValue);
        internal static int GetLocalMachineInt(string name, int defaultValue = default)
            => GetInt(RegistryHive.LocalMachine, name, defaultValue);
        internal static string GetLocalMachineString(string name, string defaultValue = null)
            => GetString(RegistryHive.LocalMachine, name, defaultValue);
        internal static Version GetLocalMachineVersion(string name, Version defaultValue = null)
            => GetVersion(RegistryHive.LocalMachine, name, defaultValue);
        internal static DateTime GetLocalMachineDateTime(string name, DateTime defaultValue = default)
            => GetDateTime(RegistryHive.LocalMachine, name, defaultValue);

        internal static bool DeleteLocalMachineValue(string name)
            => DeleteValue(RegistryHive.LocalMachine, name);
        internal static bool DeleteLocalMachineKey(string key)
            => DeleteKey(RegistryHive.LocalMachine, key);

        /// <summary>
        /// With deleteFalse set, false removes the value instead of storing 0. A later GetBool then
        /// returns the caller's default: store false with deleteFalse, read with default true, and
        /// the result is true.
        /// </summary>
        private static bool SetBool(RegistryHive hkey, string name, bool value, bool deleteFalse) =>
            (!value && deleteFalse) ? DeleteValue(hkey, name) : SetValue(hkey, name, value ? 1 : 0);

        private static bool SetInt(RegistryHive hkey, string name, int value) => SetValue(hkey, name, value);

        private static bool SetString(RegistryHive hkey, string name, string value) => SetValue(hkey, name, value);

        /// <summary>
        /// A null version reaches SetValue as null, which only deletes the entry.
        /// </summary>
        private static bool SetVersion(RegistryHive hkey, string name, Version value)
            => SetValue(hkey, name, value?.ToString());

        /// <summary>
        /// RegistryKey.SetValue stores a long, given without a value kind, as its string form. That
        /// is why GetDateTime looks for a string and parses it back.
        /// </summary>
        private static bool SetDateTime(RegistryHive hkey, string name, DateTime value)
            => SetValue(hkey, name, value.ToFileTimeUtc());

        /// <summary>
        /// Only a stored integer of exactly 1 reads as true; 2 or 0 read as false. When nothing is
        /// stored, the default maps to 1 or 0, so it round-trips.
        /// </summary>
        private static bool GetBool(RegistryHive hkey, string name, bool defaultValue = false)
            => 1 == GetInt(hkey, name, defaultValue ? 1 : 0);

        /// <summary>
        /// A value stored as another kind, for example the string "5", is not converted and yields
        /// the default.
        /// </summary>
        private static int GetInt(RegistryHive hkey, string name, int defaultValue = default)
        {
            if (GetValue(hkey, name, out var obj) && obj is int)
            {
                return (int)obj;
            }

            return defaultValue;
        }

        private static string GetString(RegistryHive hkey, string name, string defaultValue = null)
        {
            if (GetValue(hkey, name, out var obj) && obj is string)
            {
                return obj as string;
            }

            return defaultValue;
        }

        /// <summary>
        /// Text that Version cannot parse, such as "abc", is swallowed and the default is returned.
        /// </summary>
        private static Version GetVersion(RegistryHive hkey, string name, Version defaultValue = null)
        {
            if (GetValue(hkey, name, out var obj) && obj is string)
            {
                try
                {
                    return new Version(obj as string);
                }
                catch
                {
                }
            }

            return defaultValue;
        }

        /// <summary>
        /// A string that Convert.ToInt64 cannot parse, or a number outside the file-time range,
        /// falls back to the default.
        /// </summary>
        private static DateTime GetDateTime(RegistryHive hkey, string name, DateTime defaultValue = default)
        {
            if (GetValue(hkey, name, out var obj) && obj is string)
            {
                try
                {
                    return DateTime.FromFileTimeUtc(Convert.ToInt64(obj, CultureInfo.InvariantCulture));
                }
                catch
                {
                }
            }

            return defaultValue;
        }

        /// <summary>
        /// CreateSubKey creates any missing part of the subkey path and opens it writable. The
        /// value is deleted first, with no error if it is absent, so a null value clears the entry
        /// and still returns true.
        /// </summary>
        private static bool SetValue(RegistryHive hkey, string name, object value)
        {
            using (var hklm = RegistryKey.OpenBaseKey(hkey, registryView))
            using (var key = hklm.CreateSubKey(RegistrySubKey))
            {
                if (key == null)
                {
                    return false;
                }

                key.DeleteValue(name, false);
                if (value != null)
                {
                    key.SetValue(name, value);
                }

                return true;
            }
        }

        /// <summary>
        /// Opened read-only. result stays null and the method returns false when either the key or
        /// the value is missing.
        /// </summary>
        private static bool GetValue(RegistryHive hkey, string name, out object result)
        {
            result = null;
            using (var hklm = RegistryKey.OpenBaseKey(hkey, registryView))
            using (var key = hklm.OpenSubKey(RegistrySubKey))
            {
                if (key == null)
                {
                    return false;
                }

                result = key.GetValue(name);
                return result != null;
            }
        }

        /// <summary>
        /// throwOnMissingValue is true, so false means the key was missing, the value was missing,
        /// or the delete failed.
        /// </summary>
        private static bool DeleteValue(RegistryHive hkey, string name)
        {
            using (var hklm = RegistryKey.OpenBaseKey(hkey, registryView))
            using (var key = hklm.OpenSubKey(RegistrySubKey, true))
            {
                if (key == null)
                {
                    return false;
                }

                try
                {
                    key.DeleteValue(name, true);
                }
                catch
                {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// The key is a path from the hive root, not from the scoped subkey, and the whole tree
        /// below it is removed. A key outside the company prefix throws rather than returning
        /// false. A missing key makes DeleteSubKeyTree throw, which is reported as false.
        /// </summary>
        private static bool DeleteKey(RegistryHive hkey, string key)
        {
            if (!key.StartsWith(CompanyRegistryKey))
            {
                throw new ArgumentException("The registry key must start with SOFTWARE\\Milaren\\ - key: " + key, nameof(key));
            }

            using (var hklm = RegistryKey.OpenBaseKey(hkey, registryView))
            {
                try
                {
                    hklm.DeleteSubKeyTree(key, true);
                }
                catch
                {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Opened read-only, so checking never creates the subkey.
        /// </summary>
        private static bool CheckValueSet(RegistryHive hkey, string name)
        {
            using (var hklm = RegistryKey.OpenBaseKey(hkey, registryView))
            using (var key = hklm.OpenSubKey(RegistrySubKey, false))
            {
                if (key == null)
                {
                    return false;
                }

                return key.GetValue(name) != null;
            }
        }
    }
}
