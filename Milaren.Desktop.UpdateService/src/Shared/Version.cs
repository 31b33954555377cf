/*
 * Holds shared helpers: build constants, Windows Installer product lookup, path and
 * directory-deletion utilities, and typed registry access. FetchProductCodes enumerates the
 * products related to an upgrade code and keeps those in the default install state for the current
 * user. PathUtils decides long-path support once, at type initialization, by reading a value
 * through RegistryUtils under a temporary Scope. It also deletes directories, falling back to
 * scheduling leftovers for removal at reboot. RegistryUtils routes every read and write through a
 * per-thread subkey under the current user or local machine hive, using the 64-bit view on 64-bit
 * Windows.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using Microsoft.Win32;

namespace Shared
{
    internal sealed class VersionInfo
    {
        internal const string VersionStr = "2.55.145.0";
        /// <summary>
        /// Parsed once at type initialization, so a malformed VersionStr would make the type
        /// initializer throw.
        /// </summary>
        internal static readonly Version Version = new Version(VersionStr);
    }

    internal sealed class CopyrightInfo
    {
        internal const string CopyrightYear = "2026";
        internal const string CopyrightStr = "Copyright © 2016-" + CopyrightYear + " Contoso Software and/or its affiliates. All rights reserved.";
    }

    internal sealed class MSIUtils
    {
        internal static readonly Guid Sync4UpgradeCode = new Guid("{85BBBEAD-4933-4BC5-8008-FD0A6F8170A7}");

        /// <summary>
        /// Calls MsiEnumRelatedProducts with indexes counting up from 0 until it reports
        /// ERROR_NO_MORE_ITEMS, and returns only the product codes whose state is
        /// INSTALLSTATE_DEFAULT; an empty list means none qualified. log receives one line per
        /// step.
        /// </summary>
        internal static List<string> FetchProductCodes(Guid upgradeCode, Action<string> log)
        {
            log($"Getting product codes - upgrade code: {upgradeCode}");

            uint productIndex = 0;
            uint err = 0;
            var productCodes = new List<string>();

            while (err != Native.MSI.NativeMethods.ERROR_NO_MORE_ITEMS)
            {
                // 39 characters fit a braced GUID of 38 characters plus the terminating null.
                var productCode = new StringBuilder(39);
                // productIndex is post-incremented, so an index that fails is skipped rather than
                // retried.
                err = Native.MSI.NativeMethods.MsiEnumRelatedProducts(upgradeCode.ToString("B"), 0, productIndex++, productCode);
                if (err == 0)
                {
                    if (productCode != null)
                    {
                        var productCodeStr = productCode.ToString();
                        // The name is looked up only for the log line and may be null.
                        var productName = GetProductInfo(productCodeStr, "ProductName");
                        log($"Found product code - upgrade code: {upgradeCode}, product code: {productCodeStr}, name: {productName}");

                        // The product code is installed for this user and it's valid
                        var installState = Native.MSI.NativeMethods.MsiQueryProductState(productCodeStr);
                        if (installState == Native.MSI.INSTALLSTATE.INSTALLSTATE_DEFAULT)
                        {
                            log($"Product code is installed for this user - product code: {productCodeStr}, state: {installState}");
                            productCodes.Add(productCodeStr);
                        }
                        else
                        {
                            log($"Product not installed for current user - product code: {productCodeStr}, state: {installState}");
                        }
                    }
                }
                else if (err != Native.MSI.NativeMethods.ERROR_NO_MORE_ITEMS)
                {
                    log($"Failed to find next product code - upgrade code: {upgradeCode}, error: {err}");
                }
            }

            log($"Found product codes - count: {productCodes.Count}");

            return productCodes;
        }

        /// <summary>
        /// Starts with a 4-character buffer; on ERROR_MORE_DATA the call writes the needed length
        /// into len, and the retry adds one for the terminating null. For example, a 10-character
        /// name fails at 4, then succeeds with 11. Any other error yields null.
        /// </summary>
        private static string GetProductInfo(string productCode, string property, uint len = 4)
        {
            StringBuilder value = new StringBuilder((int)len);
            var err = Native.MSI.NativeMethods.MsiGetProductInfo(productCode, property, value, ref len);
            switch (err)
            {
                case Native.MSI.NativeMethods.ERROR_SUCCESS:
                    return value.ToString();
                case Native.MSI.NativeMethods.ERROR_MORE_DATA:
                    return GetProductInfo(productCode, property, len + 1);
                default:
                    return null;
            }
        }
    }

    internal static class PathUtils
    {
        /// <summary>
        /// Reads the .NET Framework setup Release value once. Scope with defensive false points
        /// RegistrySubKey at a key outside the company path for this thread only, and the read goes
        /// to the local machine hive. A missing key or value reads as 0, and any exception also
        /// leaves long paths off.
        /// </summary>
        static PathUtils()
        {
            try
            {
                using (new RegistryUtils.Scope(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full", false))
                {
                    // https://msdn.microsoft.com/en-us/library/w4atty68(v=vs.110).aspx
                    LongPathSupported = RegistryUtils.GetLocalMachineInt("Release", 0) >= 394802; // >= win10
                }
            }
            catch
            {
                LongPathSupported = false;
            }
        }

        /// <summary>
        /// Set only by the static constructor.
        /// </summary>
        internal static bool LongPathSupported
        {
            get; private set;
        }

        /// <summary>
        /// Returns the Links known folder, or an empty string when SHGetKnownFolderPath does not
        /// return S_OK. The shell-allocated buffer is freed with FreeCoTaskMem whenever a pointer
        /// came back, on success or failure.
        /// </summary>
        internal static string GetLinksFolderPath()
        {
            var ptr = IntPtr.Zero;
            try
            {
                if (Native.Shell32.NativeMethods.SHGetKnownFolderPath(Native.Shell32.FOLDERID_Links, Native.Shell32.KNOWN_FOLDER_FLAG.KF_FLAG_DEFAULT, IntPtr.Zero, out ptr) == 0)
                {
                    return Marshal.PtrToStringUni(ptr);
                }
                return string.Empty;
            }
            finally
            {
                if (ptr != IntPtr.Zero)
                {
                    Marshal.FreeCoTaskMem(ptr);
                }
            }
        }

        private const string LongPathPrefix = @"\\?\";

        /// <summary>
        /// Prefixes \\?\ only when long paths are supported, so C:\data becomes \\?\C:\data;
        /// otherwise the path comes back unchanged.
        /// </summary>
        internal static string GenerateLongPathIfSupported(string path)
        {
            return LongPathSupported ? LongPathPrefix + path : path;
        }

        /// <summary>
        /// The comparison is strict: a 260-character path is not long, but a 261-character one is.
        /// A null path throws.
        /// </summary>
        internal static bool IsLongPath(string path)
        {
            // 260 is MAX_PATH in Windows
            return path.Length > 260;
        }

        /// <summary>
        /// Removes the tree recursively if it exists; a missing directory is not an error. On any
        /// exception it logs and falls back to deleting item by item with reboot scheduling, so
        /// deletion failures are logged rather than thrown.
        /// </summary>
        internal static void DeleteDirectory(string path, Action<string> logger)
        {
            try
            {
                logger($"Deleting directory - path: {path}");
                if (Directory.Exists(path))
                {
                    Directory.Delete(path, true);
                }
            }
            catch (Exception e)
            {
                logger($"Failed to delete directory - path: {path}, exception: {e}");
                RemoveDirectoryOnReboot(path, logger);
            }
        }

        /// <summary>
        /// Works depth-first: subdirectories, then files, then the directory itself, so the
        /// directory is as empty as possible when RemoveDirectory runs. Each item that cannot be
        /// deleted now is passed to MoveFileEx with a null target and MOVEFILE_DELAY_UNTIL_REBOOT,
        /// which deletes it at the next restart. Each recursive call has its own catch, so an error
        /// in one subdirectory is logged without stopping its siblings.
        /// </summary>
        private static void RemoveDirectoryOnReboot(string path, Action<string> logger)
        {
            try
            {
                foreach (var d in Directory.EnumerateDirectories(path))
                {
                    RemoveDirectoryOnReboot(d, logger);
                }

                foreach (var f in Directory.EnumerateFiles(path))
                {
                    logger($"Deleting - file: {f}");
                    if (!Native.Kernel32.NativeMethods.DeleteFile(f))
                    {
                        logger($"Error: {Marshal.GetLastWin32Error()}");
                        logger($"Marking for delete on reboot");
                        if (!Native.Kernel32.NativeMethods.MoveFileEx(f, null, Native.Kernel32.MoveFileFlags.MOVEFILE_DELAY_UNTIL_REBOOT))
                        {
                            logger($"Error: {Marshal.GetLastWin32Error()}");
                        }
                    }
                }

                logger($"Deleting - path: {path}");
                // This fails while scheduled children are still present; the directory itself is
                // then scheduled after them.
                if (!Native.Kernel32.NativeMethods.RemoveDirectory(path))
                {
                    logger($"Error: {Marshal.GetLastWin32Error()}");
                    logger($"Marking for delete on reboot");
                    if (!Native.Kernel32.NativeMethods.MoveFileEx(path, null, Native.Kernel32.MoveFileFlags.MOVEFILE_DELAY_UNTIL_REBOOT))
                    {
                        logger($"Error: {Marshal.GetLastWin32Error()}");
                    }
                }
            }
            catch (Exception e)
            {
                logger($"Failed to mark directory for delete on reboot - path: {path}, exception: {e}");
            }
        }
    }

    internal static class RegistryUtils
    {
        internal const string DefaultRegistrySubKey = @"SOFTWARE\Milaren\Milaren";
        /// <summary>
        /// Scope and DeleteKey accept only keys starting with CompanyRegistryKey, and the
        /// comparison is case-sensitive.
        /// </summary>
        internal const string CompanyRegistryKey = @"SOFTWARE\Milaren\";

        // By default all values are stored under DefaultRegistrySubKey. A Scope object can point
        // RegistrySubKey at another registry path for the current thread (for example, for tests)
        // and restores the previous value at the end of its scope.
        internal static string RegistrySubKey
        {
            get
            {
                return registrySubKeyInternal.Value;
            }
        }

        /// <summary>
        /// Picks the 64-bit view on 64-bit Windows, so a 32-bit process reads and writes the same
        /// keys as a 64-bit one instead of the redirected 32-bit view.
        /// </summary>
        private static readonly RegistryView registryView = Environment.Is64BitOperatingSystem
                        ? Microsoft.Win32.RegistryView.Registry64
                        : Microsoft.Win32.RegistryView.Registry32;

        /// <summary>
        /// Each thread starts with DefaultRegistrySubKey, so a Scope on one thread does not affect
        /// reads or writes on another.
        /// </summary>
        private static ThreadLocal<string> registrySubKeyInternal
            = new ThreadLocal<string>(() => { return DefaultRegistrySubKey; });

        /// <summary>
        /// Swaps RegistrySubKey for the current thread and restores the previous value on Dispose.
        /// Nested scopes must therefore be disposed in reverse order of creation, on the same
        /// thread. With defensive true, a key outside CompanyRegistryKey throws ArgumentException
        /// before anything changes. Dispose is an explicit interface member, so it is reached
        /// through using or an IDisposable cast.
        /// </summary>
        internal sealed class Scope : IDisposable
        {
            private readonly string oldRegistryKey = string.Empty;

            internal Scope(string registryKey = DefaultRegistrySubKey, bool defensive = true)
            {
                if (!defensive || registryKey.StartsWith(CompanyRegistryKey))
                {
                    this.oldRegistryKey = RegistryUtils.RegistrySubKey;
                    this.RegKey = RegistryUtils.registrySubKeyInternal.Value = registryKey;
                    return;
                }

                throw new ArgumentException($"The registry key must start with {CompanyRegistryKey} - key: {registryKey}", nameof(registryKey));
            }

            private string RegKey { get; set; }

            void IDisposable.Dispose()
            {
                RegistryUtils.registrySubKeyInternal.Value = this.oldRegistryKey;
            }
        }

        /// <summary>
        /// The CurrentUser and LocalMachine wrappers differ only in the hive; all of them use the
        /// current thread's RegistrySubKey.
        /// </summary>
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
        /// With deleteFalse, false removes the value instead of writing 0, so a later GetBool
        /// returns its default. Booleans are stored as the integers 1 and 0.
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
            // A null version reaches SetValue as null, which removes any existing value and still
            // returns true.
            return SetValue(hkey, name, value?.ToString());
        }

        private static bool SetDateTime(RegistryHive hkey, string name, DateTime value)
        {
            // The file time is a long, which RegistryKey.SetValue without a value kind stores as a
            // string, so GetDateTime reads it back as a string. The value must be representable as
            // a file time, or ToFileTimeUtc throws.
            return SetValue(hkey, name, value.ToFileTimeUtc());
        }

        private static bool GetBool(RegistryHive hkey, string name, bool defaultValue = false)
        {
            // Only exactly 1 reads as true, so a stored 2 reads as false; a missing or non-integer
            // value falls back to defaultValue.
            return 1 == GetInt(hkey, name, defaultValue ? 1 : 0);
        }

        private static int GetInt(RegistryHive hkey, string name, int defaultValue = 0)
        {
            object val;
            var isSet = GetValue(hkey, name, out val);
            // Only a DWORD value comes back as int; a QWORD or string value returns defaultValue.
            if (isSet && val is int)
            {
                return (int)val;
            }

            return defaultValue;
        }

        private static string GetString(RegistryHive hkey, string name, string defaultValue = null)
        {
            object val;
            var isSet = GetValue(hkey, name, out val);
            if (isSet && val is string)
            {
                return val as string;
            }

            return defaultValue;
        }

        private static Version GetVersion(RegistryHive hkey, string name, Version defaultValue = null)
        {
            object val;
            var isSet = GetValue(hkey, name, out val);
            if (isSet && val is string)
            {
                try
                {
                    // A malformed string such as "abc" makes the constructor throw, and the catch
                    // turns that into defaultValue.
                    return new Version(val as string);
                }
                catch { }
            }

            return defaultValue;
        }

        private static DateTime GetDateTime(RegistryHive hkey, string name, DateTime defaultValue = default(DateTime))
        {
            object val;
            var isSet = GetValue(hkey, name, out val);
            if (isSet && val is string)
            {
                try
                {
                    // Missing, non-string or non-numeric values all yield defaultValue.
                    return DateTime.FromFileTimeUtc(Convert.ToInt64(val, System.Globalization.CultureInfo.InvariantCulture));
                }
                catch { }
            }

            return defaultValue;
        }

        /// <summary>
        /// Creates the subkey if it is absent, removes the existing value, then writes only a
        /// non-null value, so passing null deletes. It returns false only when CreateSubKey gives
        /// null; access errors while opening keys are not caught.
        /// </summary>
        private static bool SetValue(RegistryHive hkey, string name, object value)
        {
            using (var parentRegKey = RegistryKey.OpenBaseKey(hkey, registryView))
            using (var regKey = parentRegKey.CreateSubKey(RegistrySubKey))
            {
                if (regKey == null)
                {
                    return false;
                }

                // Protects against a race where other thread may have delete the key after above line
                regKey.DeleteValue(name, false);
                if (value != null)
                {
                    // Without a value kind, an int is stored as DWORD, while string and long
                    // values are stored as strings.
                    regKey.SetValue(name, value);
                }

                return true;
            }
        }

        /// <summary>
        /// Reads through a read-only handle; false means the subkey or the value is missing, and
        /// result is then null.
        /// </summary>
        private static bool GetValue(RegistryHive hkey, string name, out object result)
        {
            result = null;

            using (var parentRegKey = RegistryKey.OpenBaseKey(hkey, registryView))
            using (var regKey = parentRegKey.OpenSubKey(RegistrySubKey))
            {
                if (regKey == null)
                {
                    return false;
                }

                result = regKey.GetValue(name);
                return result != null;
            }
        }

        /// <summary>
        /// Returns false when the subkey is missing, the value does not exist or deletion fails;
        /// the handle is opened writable for the delete.
        /// </summary>
        private static bool DeleteValue(RegistryHive hkey, string name)
        {
            using (var parentRegKey = RegistryKey.OpenBaseKey(hkey, registryView))
            using (var regKey = parentRegKey.OpenSubKey(RegistrySubKey, true))
            {
                if (regKey == null)
                {
                    return false;
                }

                try
                {
                    regKey.DeleteValue(name, true);
                }
                catch { return false; }

                return true;
            }
        }

        /// <summary>
        /// Unlike the value methods, key is a full path from the hive root, not relative to
        /// RegistrySubKey. A missing key or any deletion error returns false, while a disallowed
        /// prefix throws instead.
        /// </summary>
        private static bool DeleteKey(RegistryHive hkey, string key)
        {
            // Only sub keys under CompanyRegistryKey may be deleted
            if (!key.StartsWith(CompanyRegistryKey))
            {
                throw new ArgumentException($"The registry key must start with {CompanyRegistryKey} - key: {key}", nameof(key));
            }

            using (var parentRegKey = RegistryKey.OpenBaseKey(hkey, registryView))
            {
                try
                {
                    parentRegKey.DeleteSubKeyTree(key);
                }
                catch { return false; }

                return true;
            }
        }

        /// <summary>
        /// Performs the same lookup as GetValue without returning the data; any non-null value
        /// counts, whatever its type.
        /// </summary>
        private static bool CheckValueSet(RegistryHive hkey, string name)
        {
            using (var parentRegKey = RegistryKey.OpenBaseKey(hkey, registryView))
            using (var regKey = parentRegKey.OpenSubKey(RegistrySubKey))
            {
                if (regKey == null)
                {
                    return false;
                }

                return regKey.GetValue(name) != null;
            }
        }
    }
}
