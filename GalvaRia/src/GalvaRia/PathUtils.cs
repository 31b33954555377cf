using Microsoft.Win32;
using Shared;
using Shared.UI;
using Shared.Native.Shell32;
using static Shared.Native.Shell32.NativeMethods;
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using static GalvaRia.Model.EngineFeatures;

namespace GalvaRia
{
    /// <summary>
    /// Methods to launch folders & selecting child items from UI.
    /// Initialize allows replacing the dependencies for testing.
    /// </summary>
    internal static class PathUtils
    {
        const string Win10NavigationBarGuid = "{345B91D6-935F-4773-9926-210C335241F9}";
        const string HomeDirectoryGuid = "{59031a47-3f72-44a7-89c5-5595fe6b30ee}";
        /// <summary>
        /// Static dependencies set by the static constructor. Initialize may replace them, and
        /// later calls use whichever pair was set last.
        /// </summary>
        static IExplorerLauncher explorerLauncher;
        static Source.IFileOperations fileOperations;

        static PathUtils()
        {
            Initialize(new ExplorerLauncher(), new Source.FileOperations());
        }

        internal static void Initialize(IExplorerLauncher explorerLauncher, Source.IFileOperations fileOperations)
        {
            PathUtils.explorerLauncher = explorerLauncher;
            PathUtils.fileOperations = fileOperations;
        }

        /// <summary>
        /// Opens the root folder, or shows a warning notification when the root path is blank or
        /// opening fails. Returns whether Explorer or the shell was launched.
        /// </summary>
        internal static bool OpenSylaRioRoot()
        {
            Logger.Enter();

            bool isSuccess = false;
            string path = Features.MilarenRootPath;

            if (!String.IsNullOrWhiteSpace(path))
            {
                Logger.Info($"Opening root - path: '{path}'");
                isSuccess = OpenSylaRioPath(path, path);
            }

            if (!isSuccess)
            {
                Logger.Warning($"Failed to open root - path: '{path}'");
                TrayIcon.ShowNotification(Properties.Resources.OpenRootFolderErrorNotificationTitle, StringUtils.SafeFormat(Properties.Resources.OpenRootFolderErrorNotificationMessage, Properties.Resources.ProductName), NIIFFlags.NIIF_WARNING);
            }

            return isSuccess;
        }

        internal static bool OpenSylaRioPath(string milarenRootPath, string path)
        {
            Logger.Info($"path: '{path}'");

            // The existence checks use the long-path form so items past MAX_PATH are found.
            // Translation and launching still use the original path.
            string fullPath = Shared.PathUtils.GenerateLongPathIfSupported(path);

            if (!fileOperations.DirectoryExists(fullPath) && !fileOperations.FileExists(fullPath))
            {
                Logger.Error("Path doesn't exist - path: " + fullPath);
                return false;
            }

            try
            {
                // Directories open in Explorer through the shell namespace. Files are handed to
                // their registered application.
                if (fileOperations.DirectoryExists(fullPath))
                {
                    string translatedPath = TranslatePath(milarenRootPath, path);
                    Logger.Info($"Launching Explorer - path: '{translatedPath}'");

                    // Only the launcher is used for long paths. The explorer.exe fallback below is
                    // used for all other paths.
                    if (Shared.PathUtils.IsLongPath(translatedPath))
                    {
                        explorerLauncher.Start(translatedPath);
                    }
                    else
                    {
                        OpenFolderUsingExplorerProcess(translatedPath, null);
                    }
                }
                else
                {
                    Logger.Info($"Opening path with shell - path: '{path}'");
                    using (var process = new Process())
                    {
                        // using shell execute will launch WOPI handler if registered for the file
                        // if not, it'll fallback to the default application (Notepad) for opening the file
                        process.StartInfo.FileName = path;
                        process.StartInfo.UseShellExecute = true;
                        // set working directory to handle relative paths (ex, URL file) 
                        // default - system32 folder (due to the elevation)
                        process.StartInfo.WorkingDirectory = Path.GetDirectoryName(path);

                        process.Start();
                    }
                }
            }
            catch (Exception e)
            {
                Logger.LogException(Logger.LogLevel.Error, e, $"path: '{path}'");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Opens the item's parent folder in Explorer with the item selected. If the launcher
        /// throws, it retries through explorer.exe using the untranslated directory path.
        /// </summary>
        internal static bool ShowSylaRioPath(string milarenRootPath, string path)
        {
            Logger.Info($"path: '{path}'");

            string fullPath = Shared.PathUtils.GenerateLongPathIfSupported(path);

            if (!fileOperations.DirectoryExists(fullPath) && !fileOperations.FileExists(fullPath))
            {
                Logger.Error("Path doesn't exist - path: " + fullPath);
                return false;
            }

            try
            {
                // For a root path such as "C:\", GetParent returns null. The resulting exception
                // is caught below and the method returns false.
                string directoryPath = fileOperations.GetParent(path).FullName;
                string translatedDirectoryPath = TranslatePath(milarenRootPath, directoryPath);
                string selectedFileName = Path.GetFileName(path);
                Logger.Info($"Launching Explorer and selecting path - path: '{path}', filename: '{selectedFileName}'");

                try
                {
                    explorerLauncher.Start(translatedDirectoryPath, selectedFileName);
                }
                catch (Exception ex)
                {
                    Logger.LogException(Logger.LogLevel.Warning, ex, $"Using COM failed - directory: '{directoryPath}', selected file: '{selectedFileName}'");
                    OpenFolderUsingExplorerProcess(directoryPath, selectedFileName);
                }
            }
            catch (Exception e)
            {
                Logger.LogException(Logger.LogLevel.Error, e, $"path: '{path}'");
                return false;
            }

            return true;
        }

        internal static void OpenAnyPath(string folderPath, string selectedFileName = null)
        {
            OpenFolderUsingExplorerProcess(folderPath, selectedFileName);
        }

        /// <summary>
        /// Checks if any common known folders (Documents, Desktop, etc.) are redirected under the SylaRio root path.
        /// </summary>
        /// <returns>True if any redirected known folders are found under Milaren root, false otherwise</returns>
        internal static bool IsKnownFolderRedirectionEnabled()
        {
            Logger.Enter();

            try
            {
                string milarenRootPath = Features?.MilarenRootPath;
                if (string.IsNullOrEmpty(milarenRootPath))
                {
                    Logger.Warning("Milaren root path is not available");
                    return false;
                }

                Logger.Info($"Checking folder redirection for Milaren root: '{milarenRootPath}'");

                // List of common known folders to check
                Guid[] knownFolderIds = new[]
                {
                    FOLDERID_Documents,
                    FOLDERID_Desktop,
                    FOLDERID_Downloads,
                    FOLDERID_Pictures,
                    FOLDERID_Music,
                    FOLDERID_Videos
                };

                foreach (Guid folderId in knownFolderIds)
                {
                    try
                    {
                        IntPtr folderPathPtr;
                        // KF_FLAG_DONT_VERIFY returns the configured path even when the folder
                        // does not exist. A failure for one folder is logged, and the loop goes on
                        // to the next.
                        int result = NativeMethods.SHGetKnownFolderPath(folderId, KNOWN_FOLDER_FLAG.KF_FLAG_DONT_VERIFY | KNOWN_FOLDER_FLAG.KF_FLAG_NO_PACKAGE_REDIRECTION, IntPtr.Zero, out folderPathPtr);

                        if (result == 0 && folderPathPtr != IntPtr.Zero)
                        {
                            try
                            {
                                string folderPath = Marshal.PtrToStringUni(folderPathPtr);
                                if (!string.IsNullOrEmpty(folderPath))
                                {
                                    // Check if the folder path is under the Milaren root path
                                    string normalizedMilarenRoot = Path.GetFullPath(milarenRootPath).TrimEnd(Path.DirectorySeparatorChar);
                                    string normalizedFolderPath = Path.GetFullPath(folderPath).TrimEnd(Path.DirectorySeparatorChar);

                                    Logger.Debug($"normalizedMilarenRoot: '{normalizedMilarenRoot}', normalizedFolderPath: '{normalizedFolderPath}'");

                                    if (normalizedFolderPath.Equals(normalizedMilarenRoot, StringComparison.OrdinalIgnoreCase) ||
                                        normalizedFolderPath.StartsWith(normalizedMilarenRoot + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))
                                    {
                                        Logger.Info($"Found redirected known folder under Milaren root: '{folderPath}' is under '{milarenRootPath}'");
                                        return true;
                                    }
                                }
                            }
                            finally
                            {
                                // SHGetKnownFolderPath allocates the string with the COM
                                // allocator, so it is freed here even on the early return above.
                                Marshal.FreeCoTaskMem(folderPathPtr);
                            }
                        }
                        else if (result != 0)
                        {
                            Logger.Warning($"SHGetKnownFolderPath failed for folder {folderId}, HRESULT: {result:X8}");
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.LogException(Logger.LogLevel.Warning, ex, $"Failed to check known folder: {folderId}");
                    }
                }

                Logger.Info("No redirected folders found under SylaRio root");
                return false; // No redirected folders found under Milaren root
            }
            catch (Exception e)
            {
                Logger.LogException(Logger.LogLevel.Error, e, "Failed to check folder redirection");
                return false; // Default to false
            }
        }

        /// <summary>
        /// Maps a local path to a path under a shell namespace, so Explorer shows it under the
        /// drive's navigation node. It tries the drive namespace first, then the user's home folder
        /// namespace. It returns the original path when neither resolves to an existing directory.
        /// </summary>
        static string TranslatePath(string milarenRootPath, string path)
        {
            if (Features.CFEnabled)
            {
                // In Cloud provider mode (Win11) we have to use the dynamic ref guid
                string shellGuid = GetCfShellGuid();
                if (!string.IsNullOrWhiteSpace(shellGuid))
                {
                    string relativePath = GetShellBasedRelativePath(milarenRootPath, shellGuid, path);
                    if (relativePath != null)
                    {
                        return relativePath;
                    }
                }
            }
            else
            {
                // In SF mode we can use the static known ref guid
                // MilarenExplorerExt is still using Win10-NAV-bar for items regardless of the platform
                string relativePath = GetShellBasedRelativePath(milarenRootPath, Win10NavigationBarGuid, path);
                if (relativePath != null)
                {
                    return relativePath;
                }
            }

            // If have no Milaren folder translation, at least try user profile folder translation 
            // - will allow quickly launch other items inside the home folder without navigating from milaren root
            string homeFolderPath = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile, Environment.SpecialFolderOption.DoNotVerify);
            string homeFolderPath_relativePath = GetShellBasedRelativePath(homeFolderPath, HomeDirectoryGuid, path);
            if (homeFolderPath_relativePath != null)
            {
                return homeFolderPath_relativePath;
            }

            return path;
        }

        static string GetShellBasedRelativePath(string shellRootPath, string shellGuid, string path)
        {
            string relativePath = GetRelativePath(shellRootPath, path);

            // guard - verify relative path is not the same as the full path
            // verify relative path only goes deeper and not upwards in the filesytem (".. /")
            if (relativePath != null && !Path.IsPathRooted(relativePath) && !relativePath.StartsWith(".."))
            {
                string fullRelativePath = BuildShellPath(shellGuid, relativePath);

                if (DoesShellPathExists(fullRelativePath))
                {
                    return fullRelativePath;
                }
            }

            return null;
        }

        /// <summary>
        /// Builds "shell:::{guid}" or "shell:::{guid}\relative". An empty relative path adds no
        /// trailing separator.
        /// </summary>
        static string BuildShellPath(string guid, string relativePath)
        {
            StringBuilder sb = new StringBuilder("shell:::");
            sb.Append(guid);
            if (!String.IsNullOrEmpty(relativePath))
            {
                sb.Append('\\');
                sb.Append(relativePath);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Returns the path of fullPath relative to rootFolder, with OS separators and unescaped
        /// characters. Example: root "C:\Milaren" and "C:\Milaren\A B\x.txt" give "A B\x.txt". For a path
        /// outside the root the result starts with "..", or it stays rooted when the drive differs.
        /// </summary>
        static string GetRelativePath(string rootFolder, string fullPath)
        {
            // Uri.MakeRelativeUri treats a root without a trailing separator as a file, so
            // "C:\Milaren" would yield "Milaren\..." instead of a path below it.
            EnsureEndsWithSeperator(ref rootFolder);

            // make sure directory targets are formatted consistently (ends with '/')
            if (fileOperations.DirectoryExists(fullPath))
            {
                // Gives directories the same trailing separator as the root, so the root itself
                // maps to an empty relative path rather than "..\Milaren".
                EnsureEndsWithSeperator(ref fullPath);
            }

            var rootUri = new Uri(Path.GetFullPath(rootFolder), UriKind.Absolute);
            var pathUri = new Uri(Path.GetFullPath(fullPath), UriKind.Absolute);

            // MakeRelativeUri escapes characters such as spaces to %20. Unescaping restores the
            // literal name expected by the shell.
            return Uri.UnescapeDataString(rootUri.MakeRelativeUri(pathUri).ToString().Replace('/', Path.DirectorySeparatorChar));
        }

        static void EnsureEndsWithSeperator(ref string rootFolder)
        {
            if (!rootFolder.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                rootFolder = rootFolder + Path.DirectorySeparatorChar;
            }
        }

        /// <summary>
        /// The quotes keep paths with spaces as a single argument. "/select," makes Explorer open
        /// the parent folder with the item highlighted.
        /// </summary>
        static void OpenFolderUsingExplorerProcess(string folderPath, string selectedFileName)
        {
            // This is a fallback/backup solution in case the use of the object model may fail
            if (string.IsNullOrEmpty(selectedFileName))
            {
                Process.Start("explorer.exe", "\"" + folderPath + "\"");
            }
            else
            {
                string fullFilePath = Path.Combine(folderPath, selectedFileName);
                Process.Start("explorer.exe", "/select, \"" + fullFilePath + "\"");
            }
        }

        /// <summary>
        /// True only when the shell path parses to a PIDL that maps back to an existing directory.
        /// A shell path that resolves to a file gives false, so callers fall back to the plain
        /// path.
        /// </summary>
        static bool DoesShellPathExists(string path)
        {
            IntPtr pidl = IntPtr.Zero;
            uint psfgoAttributes = 0;
            try
            {
                NativeMethods.SHParseDisplayName(path, IntPtr.Zero, out pidl, 0, out psfgoAttributes);
                if (pidl != IntPtr.Zero)
                {
                    // convert PIDL into a directory path - supporting long path registry setting
                    StringBuilder realPath = new StringBuilder();
                    return SHGetPathFromIDListLongPath(pidl, realPath) && fileOperations.DirectoryExists(realPath.ToString());
                }
                return false;
            }
            finally
            {
                if (pidl != IntPtr.Zero)
                {
                    // SHParseDisplayName allocates the PIDL, and it must be released here even
                    // when path resolution throws.
                    NativeMethods.ILFree(pidl);
                }
            }
        }

        /// <summary>
        /// Resolves a PIDL to a file-system path, growing the buffer whenever the call fails. Every
        /// failure is treated as a short buffer, so a PIDL with no file-system path is retried
        /// until the size passes 32767 and then returns false.
        /// </summary>
        static bool SHGetPathFromIDListLongPath(IntPtr pidl, StringBuilder pszPath)
        {
            // initial PATH size is MAX_PATH (260) (http://msdn.microsoft.com/en-us/library/windows/desktop/bb762494)
            int pathSize = 260;

            pszPath.EnsureCapacity(pathSize);

            // The size passed in must not exceed the capacity ensured just above it, or the native
            // call could write past the buffer.
            bool result = NativeMethods.SHGetPathFromIDListEx(pidl, pszPath, pathSize, 0);

            // if SHGetPathFromIDListEx failed try failed - increase path size and try again
            // assumes the failure was due to insufficient buffer size - 260 (max_path) --> 520 --> 1040 --> 2080 --> 4160 --> 8320 --> 16640 --> 32767 (win32_max_path)
            // http://msdn.microsoft.com/en-us/library/aa365247.aspx#win32_file_namespaces
            while (!result && pathSize < 32767 /*win32_max_path*/)
            {
                // increase path size
                pathSize = pathSize * 2;

                // ensure buffer size
                pszPath.EnsureCapacity(pathSize);

                // try again
                result = NativeMethods.SHGetPathFromIDListEx(pidl, pszPath, pathSize, 0);
            }

            return result;
        }

        /// <summary>
        /// Finds the namespace whose InitPropertyBag TargetFolderPath equals the root path,
        /// ignoring case and trailing backslashes. It returns null when nothing matches or the
        /// enumeration fails.
        /// </summary>
        static string GetCfShellGuid()
        {
            try
            {
                // Enumerate all the shell-namespaces and find the one referrencing 'Milaren Root path'
                using (RegistryKey registryKey = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Desktop\NameSpace"))
                {
                    // OpenSubKey returns null when the key is absent. The resulting exception is
                    // caught by the outer handler, which yields null.
                    foreach (string key in registryKey.GetSubKeyNames())
                    {
                        try
                        {
                            // Skip the static guid (already checked)
                            if (string.Compare(key, Win10NavigationBarGuid, StringComparison.InvariantCultureIgnoreCase) == 0)
                                continue;

                            // read folder path from name-space
                            string targetFolderPathRegistryKey = String.Format(CultureInfo.InvariantCulture, @"Software\Classes\CLSID\{0}\Instance\InitPropertyBag", key);
                            using (RegistryKey targetFolderPathKey = Registry.CurrentUser.OpenSubKey(targetFolderPathRegistryKey))
                            {
                                if (targetFolderPathKey == null)
                                    continue;

                                // if the path equals to our milaren root - we have found our guid
                                string shellNamespaceFolderPath = targetFolderPathKey.GetValue("TargetFolderPath") as string;
                                // A missing or non-string TargetFolderPath makes GetFullPath
                                // throw. Only this entry is skipped, through the inner catch.
                                if (string.Compare(Path.GetFullPath(shellNamespaceFolderPath).TrimEnd('\\'), Path.GetFullPath(Features.MilarenRootPath).TrimEnd('\\'), StringComparison.InvariantCultureIgnoreCase) == 0)
                                {
                                    return key;
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            // try next item in the loop to resolve
                            Logger.LogException(Logger.LogLevel.Info, e, $"Failed to read for namespace enumeration: '{key}'");
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Logger.LogException(Logger.LogLevel.Warning, e, "Failed to do namespace enumeration");
            }

            return null;
        }
    }
}
