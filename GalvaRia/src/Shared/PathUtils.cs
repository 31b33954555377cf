/*
 * Decides once, when the type is first used, whether long-path prefixing is available, by reading
 * a .NET Framework release value from the local machine registry, and offers helpers built on that
 * and on Win32 shell and file calls. DeleteDirectory tries a managed recursive delete first. On
 * any exception it falls back to RemoveDirectoryOnReboot, which walks the tree depth-first,
 * deleting each file and directory natively and scheduling whatever it cannot remove for deletion
 * at the next restart. Every step reports through the caller's logger delegate.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Runtime.InteropServices;
using System.Security;
using Shared;

namespace Shared
{
    internal static class PathUtils
    {
        private const string LongPathPrefix = @"\\?\";

        /// <summary>
        /// The Scope points RegistryUtils' per-thread subkey at the .NET setup key. Defensive
        /// checking is off because that key lies outside the company prefix, and disposing the
        /// scope restores the previous subkey. A missing Release value reads as 0, so the check is
        /// false.
        /// </summary>
        static PathUtils()
        {
            try
            {
                // See - https://docs.microsoft.com/en-us/windows/win32/fileio/maximum-file-path-limitation?tabs=cmd
                using (new RegistryUtils.Scope(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full", false))
                {
                    // The version check is necessary to use LongPath APIs
                    LongPathSupported = RegistryUtils.GetLocalMachineInt("Release", 0) >= 394802;
                }
            }
            catch
            {
                // Any failure here, such as a registry access error, leaves long-path support off
                // instead of failing type initialization.
                LongPathSupported = false;
            }
        }

        /// <summary>
        /// Written only by the static constructor, so it is fixed for the life of the process.
        /// </summary>
        internal static bool LongPathSupported { get; private set; }

        internal static string GetLinksFolderPath()
        {
            IntPtr pathPtr = IntPtr.Zero;
            try
            {
            // A return of 0 (S_OK) means pathPtr holds a shell-allocated string. The finally block
            // frees it after PtrToStringUni has copied it into a managed string.
            if (Shared.Native.Shell32.NativeMethods.SHGetKnownFolderPath(
                Shared.Native.Shell32.NativeMethods.FOLDERID_Links,
                Shared.Native.Shell32.KNOWN_FOLDER_FLAG.KF_FLAG_DEFAULT,
                IntPtr.Zero,
                out pathPtr) == 0)
            {
                return Marshal.PtrToStringUni(pathPtr);
            }

                // Failure yields an empty string, never null.
                return string.Empty;
            }
            finally
            {
                if (pathPtr != IntPtr.Zero)
                {
                    Marshal.FreeCoTaskMem(pathPtr);
                }
            }
        }

        /// <summary>
        /// The prefix is prepended without checking the input, so "C:\a" becomes "\\?\C:\a" when
        /// supported. A path that already carries the prefix would get it twice.
        /// </summary>
        internal static string GenerateLongPathIfSupported(string path)
        {
            if (!LongPathSupported)
            {
                return path;
            }

            return LongPathPrefix + path;
        }

        /// <summary>
        /// Only lengths strictly above 260 count, so a path of exactly 260 characters returns
        /// false.
        /// </summary>
        internal static bool IsLongPath(string path)
        {
            return path.Length > 260;
        }

        /// <summary>
        /// Exceptions never escape. A path that does not exist is logged and left alone.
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
            catch (Exception ex)
            {
                logger($"Failed to delete directory - path: {path}, exception: {ex}");
                RemoveDirectoryOnReboot(path, logger);
            }
        }

        /// <summary>
        /// Subdirectories are handled before this directory's files and then the directory itself,
        /// so RemoveDirectory only sees an emptied folder. If a file could only be scheduled,
        /// RemoveDirectory fails and the directory is scheduled as well. MoveFileEx with a null
        /// target and the delay flag queues the entry for deletion at restart.
        /// </summary>
        private static void RemoveDirectoryOnReboot(string path, Action<string> logger)
        {
            try
            {
                foreach (string subDir in Directory.EnumerateDirectories(path))
                {
                    RemoveDirectoryOnReboot(subDir, logger);
                }

                foreach (string file in Directory.EnumerateFiles(path))
                {
                    logger("Deleting - file: " + file);
                    if (!Shared.Native.Kernel32.NativeMethods.DeleteFile(file))
                    {
                        logger($"Error: {Marshal.GetLastWin32Error()}");
                        logger($"Marking for delete on reboot");
                        if (!Shared.Native.Kernel32.NativeMethods.MoveFileEx(file, null, Shared.Native.Kernel32.MoveFileFlags.MOVEFILE_DELAY_UNTIL_REBOOT))
                        {
                            logger($"Error: {Marshal.GetLastWin32Error()}");
                        }
                    }
                }

                logger("Deleting - path: " + path);
                if (!Shared.Native.Kernel32.NativeMethods.RemoveDirectory(path))
                {
                    logger($"Error: {Marshal.GetLastWin32Error()}");
                    logger($"Marking for delete on reboot");
                    if (!Shared.Native.Kernel32.NativeMethods.MoveFileEx(path, null, Shared.Native.Kernel32.MoveFileFlags.MOVEFILE_DELAY_UNTIL_REBOOT))
                    {
                        logger($"Error: {Marshal.GetLastWin32Error()}");
                    }
                }
            }
            catch (Exception ex)
            {
                // Each recursive call catches its own exceptions, so a failing subdirectory does
                // not stop its siblings. An exception from enumeration at this level skips this
                // level's remaining entries.
                logger($"Failed to mark directory for delete on reboot - path: {path}, exception: {ex}");
            }
        }
    }
}
