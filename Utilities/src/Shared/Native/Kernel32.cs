using System;
using System.Runtime.InteropServices;

namespace Shared.Native.Kernel32
{
    [Flags]
    internal enum MoveFileFlags : uint
    {
        MOVEFILE_DELAY_UNTIL_REBOOT = 0x4,
    }

    internal static class NativeMethods
    {
        internal const string DLL = "kernel32.dll";

        [DllImport(DLL, SetLastError = true)]
        internal static extern bool ProcessIdToSessionId(uint dwProcessId, out uint pSessionId);

        [DllImport(DLL, CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern bool SetDllDirectory(string lpPathName);

        /// <summary>
        /// Returns 0xFFFFFFFF when no session is attached to the physical console.
        /// </summary>
        [DllImport(DLL)]
        internal static extern uint WTSGetActiveConsoleSessionId();

        [DllImport(DLL, SetLastError = true)]
        internal static extern bool CloseHandle(IntPtr hObject);

        /// <summary>
        /// A pseudo handle that needs no closing.
        /// </summary>
        [DllImport(DLL)]
        internal static extern IntPtr GetCurrentProcess();

        [DllImport(DLL, SetLastError = true)]
        internal static extern bool SetProcessShutdownParameters(uint dwLevel, uint dwFlags);

        [DllImport(DLL, CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern bool DeleteFile(string lpFileName);

        [DllImport(DLL, CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern bool RemoveDirectory(string lpPathName);

        [DllImport(DLL, CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern bool MoveFileEx(string lpExistingFileName, string lpNewFileName, MoveFileFlags dwFlags);
    }
}
