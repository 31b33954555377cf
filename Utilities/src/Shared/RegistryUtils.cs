/*
 * Reads, writes and deletes typed values under one registry subkey in the current-user or
 * local-machine hive, using the 64-bit view on 64-bit Windows. The subkey is kept per thread: it
 * starts as the default Milaren key, and a Scope replaces it for the calling thread until the
 * Scope is disposed. Public wrappers choose the hive and call typed helpers, which store values as
 * DWORDs or strings and go through SetValue, GetValue and DeleteValue. Those three each open and
 * close the base key and the subkey on every call. The getters fall back to the supplied default
 * when the key or value is missing, has the wrong type or fails to parse.
 */
using Microsoft.Win32;
using System;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Threading;

namespace Shared
{
    internal static class RegistryUtils
    {
        /// <summary>
        /// The default subkey for each thread; it lies under CompanyRegistryKey, which Scope and
        /// DeleteKey require as a prefix.
        /// </summary>
        internal const string DefaultRegistrySubKey = @"SOFTWARE\Milaren\Milaren";
        internal const string CompanyRegistryKey = @"SOFTWARE\Milaren\";

        /// <summary>
        /// Read by every value operation, so changing it through a Scope redirects all of them, but
        /// only on that thread.
        /// </summary>
        internal static string RegistrySubKey { get { return registrySubKeyInternal.Value; } }
        /// <summary>
        /// Swaps the calling thread's subkey and restores the previous one on Dispose, so nested
        /// scopes unwind correctly when they are disposed in reverse order. Other threads keep
        /// their own value.
        /// </summary>
        internal sealed class Scope : IDisposable
        {
            private readonly string oldRegistryKey = string.Empty;

            /// <summary>
            /// With defensive set to true, a key outside SOFTWARE\Milaren\ throws before anything
            /// changes; passing false allows any key. String.StartsWith with no comparison argument
            /// is case-sensitive, so "software\milaren\" is rejected.
            /// </summary>
            internal Scope(string registryKey = DefaultRegistrySubKey, bool defensive = true)
            {
                if (defensive && !registryKey.StartsWith(CompanyRegistryKey))
                {
                    throw new ArgumentException("The registry key must start with " + CompanyRegistryKey + " - key: " + registryKey, nameof(registryKey));
                }
                oldRegistryKey = RegistrySubKey;
                RegKey = registrySubKeyInternal.Value = registryKey;
            }

            private string RegKey { get; set; }

            void IDisposable.Dispose()
            {
                // Must run on the thread that created the scope, because the ThreadLocal writes to
                // the current thread's slot.
                registrySubKeyInternal.Value = oldRegistryKey;
            }
        }

        /// <summary>
        /// Each hive wrapper passes CurrentUser or LocalMachine to the matching private helper;
        /// only the CurrentUser side has CheckValueSet.
        /// </summary>
        internal static bool SetCurrentUserBool(string name, bool value, bool deleteFalse = false) { return SetBool(RegistryHive.CurrentUser, name, value, deleteFalse); }
        internal static bool SetCurrentUserInt(string name, int value) { return SetInt(RegistryHive.CurrentUser, name, value); }
        internal static bool SetCurrentUserString(string name, string value) { return SetString(RegistryHive.CurrentUser, name, value); }
        internal static bool SetCurrentUserVersion(string name, Version value) { return SetVersion(RegistryHive.CurrentUser, name, value); }
        internal static bool SetCurrentUserDateTime(string name, DateTime value) { return SetDateTime(RegistryHive.CurrentUser, name, value); }
        internal static bool GetCurrentUserBool(string name, bool defaultValue = false) { return GetBool(RegistryHive.CurrentUser, name, defaultValue); }
        internal static int GetCurrentUserInt(string name, int defaultValue = 0) { return GetInt(RegistryHive.CurrentUser, name, defaultValue); }
        internal static string GetCurrentUserString(string name, string defaultValue = null) { return GetString(RegistryHive.CurrentUser, name, defaultValue); }
        internal static Version GetCurrentUserVersion(string name, Version defaultValue = null) { return GetVersion(RegistryHive.CurrentUser, name, defaultValue); }
        internal static DateTime GetCurrentUserDateTime(string name, DateTime defaultValue = default(DateTime)) { return GetDateTime(RegistryHive.CurrentUser, name, defaultValue); }
        internal static bool DeleteCurrentUserValue(string name) { return DeleteValue(RegistryHive.CurrentUser, name); }
        internal static bool DeleteCurrentUserKey(string key) { return DeleteKey(RegistryHive.CurrentUser, key); }
        internal static bool CheckCurrentUserValueSet(string name) { return CheckValueSet(RegistryHive.CurrentUser, name); }

        internal static bool SetLocalMachineBool(string name, bool value, bool deleteFalse = false) { return SetBool(RegistryHive.LocalMachine, name, value, deleteFalse); }
        internal static bool SetLocalMachineInt(string name, int value) { return SetInt(RegistryHive.LocalMachine, name, value); }
        internal static bool SetLocalMachineString(string name, string value) { return SetString(RegistryHive.LocalMachine, name, value); }
        internal static bool SetLocalMachineVersion(string name, Version value) { return SetVersion(RegistryHive.LocalMachine, name, value); }
        internal static bool SetLocalMachineDateTime(string name, DateTime value) { return SetDateTime(RegistryHive.LocalMachine, name, value); }
        internal static bool GetLocalMachineBool(string name, bool defaultValue = false) { return GetBool(RegistryHive.LocalMachine, name, defaultValue); }
        internal static int GetLocalMachineInt(string name, int defaultValue = 0) { return GetInt(RegistryHive.LocalMachine, name, defaultValue); }
        internal static string GetLocalMachineString(string name, string defaultValue = null) { return GetString(RegistryHive.LocalMachine, name, defaultValue); }
        internal static Version GetLocalMachineVersion(string name, Version defaultValue = null) { return GetVersion(RegistryHive.LocalMachine, name, defaultValue); }
        internal static DateTime GetLocalMachineDateTime(string name, DateTime defaultValue = default(DateTime)) { return GetDateTime(RegistryHive.LocalMachine, name, defaultValue); }
        internal static bool DeleteLocalMachineValue(string name) { return DeleteValue(RegistryHive.LocalMachine, name); }
        internal static bool DeleteLocalMachineKey(string key) { return DeleteKey(RegistryHive.LocalMachine, key); }

        /// <summary>
        /// With deleteFalse set, false removes the value instead of writing 0; true is always
        /// stored as the DWORD 1.
        /// </summary>
        static bool SetBool(RegistryHive hkey, string name, bool value, bool deleteFalse) { return deleteFalse && !value ? DeleteValue(hkey, name) : SetValue(hkey, name, value ? 1 : 0); }
        static bool SetInt(RegistryHive hkey, string name, int value) { return SetValue(hkey, name, value); }
        static bool SetString(RegistryHive hkey, string name, string value) { return SetValue(hkey, name, value); }
        /// <summary>
        /// A null version reaches SetValue as null, which only deletes the existing value.
        /// </summary>
        static bool SetVersion(RegistryHive hkey, string name, Version value) { return SetValue(hkey, name, value != null ? value.ToString() : null); }
        /// <summary>
        /// Converts the time to a UTC file time (100-nanosecond ticks since 1601) and passes that
        /// long to SetValue.
        /// </summary>
        static bool SetDateTime(RegistryHive hkey, string name, DateTime value) { return SetValue(hkey, name, value.ToFileTimeUtc()); }
        /// <summary>
        /// True only when the value read, or the default, equals 1. A stored DWORD 2 gives false,
        /// and a missing or non-DWORD value gives defaultValue.
        /// </summary>
        static bool GetBool(RegistryHive hkey, string name, bool defaultValue = false) { return 1 == GetInt(hkey, name, defaultValue ? 1 : 0); }
        /// <summary>
        /// Only a REG_DWORD, which is boxed as int, is accepted; a string "5" returns the default.
        /// </summary>
        static int GetInt(RegistryHive hkey, string name, int defaultValue = 0) { object obj; return GetValue(hkey, name, out obj) && (obj is int) ? (int)obj : defaultValue; }
        static string GetString(RegistryHive hkey, string name, string defaultValue = null) { object obj; return GetValue(hkey, name, out obj) && (obj is string) ? (obj as string) : defaultValue; }
        /// <summary>
        /// Malformed version strings throw inside the try, the exception is swallowed, and the
        /// default is returned.
        /// </summary>
        static Version GetVersion(RegistryHive hkey, string name, Version defaultValue = null) { object obj; if (GetValue(hkey, name, out obj) && (obj is string)) try { return new Version(obj as string); } catch { } return defaultValue; }
        /// <summary>
        /// Accepts only a string value, which is parsed with the invariant culture as a file time;
        /// any parse or range failure returns the default.
        /// </summary>
        static DateTime GetDateTime(RegistryHive hkey, string name, DateTime defaultValue = default(DateTime)) { object obj; if (GetValue(hkey, name, out obj) && (obj is string)) try { return DateTime.FromFileTimeUtc(Convert.ToInt64(obj, CultureInfo.InvariantCulture)); } catch { } return defaultValue; }

        /// <summary>
        /// Creates the subkey when it is absent. The old value is deleted first, so a null value
        /// leaves the name removed and still returns true.
        /// </summary>
        static bool SetValue(RegistryHive hkey, string name, object value)
        {
            using (RegistryKey bKey = RegistryKey.OpenBaseKey(hkey, registryView))
            using (RegistryKey subKey = bKey.CreateSubKey(RegistrySubKey))
            {
                if (subKey == null)
                    return false;
                subKey.DeleteValue(name, false);
                if (value != null)
                    subKey.SetValue(name, value);
                return true;
            }
        }

        /// <summary>
        /// Returns false when the subkey or the value is missing; otherwise result holds the raw
        /// object, whose type depends on how the value was stored.
        /// </summary>
        static bool GetValue(RegistryHive hkey, string name, out object result)
        {
            result = null;
            using (RegistryKey bKey = RegistryKey.OpenBaseKey(hkey, registryView))
            using (RegistryKey subKey = bKey.OpenSubKey(RegistrySubKey, false))
            {
                if (subKey == null)
                    return false;
                result = subKey.GetValue(name);
                return result != null;
            }
        }

        /// <summary>
        /// Deletes with throwOnMissing set to true and turns any exception into false, so a missing
        /// value and a refused delete both return false.
        /// </summary>
        static bool DeleteValue(RegistryHive hkey, string name)
        {
            using (RegistryKey bKey = RegistryKey.OpenBaseKey(hkey, registryView))
            using (RegistryKey subKey = bKey.OpenSubKey(RegistrySubKey, true))
            {
                if (subKey == null)
                    return false;
                try
                {
                    subKey.DeleteValue(name, true);
                }
                catch
                {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Takes a full path from the hive root rather than one relative to RegistrySubKey, and
        /// always enforces the company prefix whatever Scope is active. The whole subtree under
        /// that path is removed.
        /// </summary>
        static bool DeleteKey(RegistryHive hkey, string key)
        {
            if (!key.StartsWith(CompanyRegistryKey))
            {
                throw new ArgumentException("The registry key must start with SOFTWARE\\Milaren\\ - key: " + key, nameof(key));
            }
            using (RegistryKey bKey = RegistryKey.OpenBaseKey(hkey, registryView))
            {
                try
                {
                    bKey.DeleteSubKeyTree(key);
                }
                catch
                {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Unlike the typed getters, returns true when a value of that name exists at all, whatever
        /// its type.
        /// </summary>
        static bool CheckValueSet(RegistryHive hkey, string name)
        {
            using (RegistryKey bKey = RegistryKey.OpenBaseKey(hkey, registryView))
            using (RegistryKey subKey = bKey.OpenSubKey(RegistrySubKey, false))
            {
                if (subKey == null)
                    return false;
                return null != subKey.GetValue(name);
            }
        }

        /// <summary>
        /// On 64-bit Windows the 64-bit view is used even from a 32-bit process, so both bitnesses
        /// read and write the same keys instead of the redirected 32-bit branch.
        /// </summary>
        static readonly RegistryView registryView = Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32;
        /// <summary>
        /// Each thread gets its own copy, set to DefaultRegistrySubKey the first time that thread
        /// reads it.
        /// </summary>
        private static ThreadLocal<string> registrySubKeyInternal = new ThreadLocal<string>(() => DefaultRegistrySubKey);
    }
}
