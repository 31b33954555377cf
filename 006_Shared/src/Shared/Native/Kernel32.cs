using System;
using System.Runtime.InteropServices;

namespace Shared.Native.Kernel32
{
    internal static class NativeMethods
    {
        internal const string DLL = "kernel32.dll";

        [DllImport(DLL, SetLastError = true)]
        internal static extern bool ProcessIdToSessionId(uint dwProcessId, out uint pSessionId);
    }
}
