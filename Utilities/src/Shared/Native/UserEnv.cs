/*
 * Declares userenv.dll calls that build a user token's environment variable block and release it.
 * Each block CreateEnvironmentBlock returns must go back through DestroyEnvironmentBlock.
 */
using System;
using System.Runtime.InteropServices;

namespace Shared.Native.UserEnv
{
    internal static class NativeMethods
    {
        internal const string DLL = "userenv.dll";

        [DllImport(DLL, SetLastError = true)]
        internal static extern bool CreateEnvironmentBlock(out IntPtr lpEnvironment, IntPtr hToken, bool bInherit);

        [DllImport(DLL, SetLastError = true)]
        internal static extern bool DestroyEnvironmentBlock(IntPtr lpEnvironment);
    }
}
