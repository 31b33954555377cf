/*
 * Enables SeImpersonatePrivilege in the current process token by the usual Win32 sequence: look up
 * the privilege's LUID, open the process token with adjust and query rights, then call
 * AdjustTokenPrivileges. Each failure is logged with its Win32 error rather than reported. Every
 * exception is caught, so callers get no result and cannot tell whether the privilege is now on.
 */
using System;

using Shared.Native.AdvAPI32;

namespace Milaren.Updater.Common
{
    public static class Privileges
    {
        public static void EnableImpersonation()
        {
            try
            {
                Logger.Info("LookupPrivilegeValue for {0}", "SeImpersonatePrivilege");

                // LookupPrivilegeValue with a null system name resolves the privilege on the local
                // machine.
                LUID luid = new LUID();

                // Get the LUID of SE IMPERSONATE Privilege...
                if (NativeMethods.LookupPrivilegeValue(null, "SeImpersonatePrivilege", ref luid))
                {
                    Logger.Info("LookupPrivilegeValue succeeded with LUID [{0}][{1}]", luid.HighPart, luid.LowPart);

                    IntPtr hToken = IntPtr.Zero;

                    try
                    {
                        // get process pseudo handle - no need to close...
                        Logger.Info("GetCurrentProcess");

                        IntPtr hProcess = Shared.Native.Kernel32.NativeMethods.GetCurrentProcess();

                        Logger.Info("GetCurrentProcess returned {0}", hProcess);

                        // Get real token from pseudo-referenced process handle returned above...
                        // we want to read the access rights and query the token.
                        //     TOKEN_ADJUST_PRIVILEGES = 0x0020
                        //     TOKEN_QUERY = 0x0008
                        uint desiredAccess = 0x0028;

                        Logger.Info("OpenProcessToken with desired access {0}", desiredAccess);

                        if (NativeMethods.OpenProcessToken(hProcess, desiredAccess, out hToken))
                        {
                            Logger.Info("OpenProcessToken succeeded with token handle {0}", hToken);

                            TOKEN_PRIVILEGES tp = new TOKEN_PRIVILEGES();
                            // set number of privileges to 1
                            tp.PrivilegeCount = 1;
                            // SE_PRIVILEGE_ENABLED = 0x00000002
                            tp.Attributes = 0x00000002;
                            // set luid
                            tp.Luid = luid;

                            Logger.Info("AdjustTokenPrivileges with LUID [{0}][{1}]", luid.HighPart, luid.LowPart);

                            // Enable the privilege...
                            if (NativeMethods.AdjustTokenPrivileges(hToken, false, ref tp, 0, IntPtr.Zero, IntPtr.Zero))
                            {
                                // AdjustTokenPrivileges returns success even when it could not
                                // assign the privilege. The last error must therefore be read
                                // right after the call to tell a full success (0) from a partial
                                // one.
                                int lastError = System.Runtime.InteropServices.Marshal.GetLastWin32Error();

                                Logger.Info("AdjustTokenPrivileges succeeded with last error {0}", lastError);

                                // 1300 is ERROR_NOT_ALL_ASSIGNED, meaning the token does not hold
                                // SeImpersonatePrivilege and nothing was enabled; only this log
                                // line records it.
                                if (lastError == 1300)
                                {
                                    Logger.Error("Invalid last error {0}", lastError);
                                }
                            }
                            else
                            {
                                int lastError = System.Runtime.InteropServices.Marshal.GetLastWin32Error();
                                Logger.Error("AdjustTokenPrivileges failed - error: {0}", lastError);
                            }
                        }
                        else
                        {
                            int error = System.Runtime.InteropServices.Marshal.GetLastWin32Error();
                            Logger.Error("OpenProcessToken failed - error: {0}", error);
                        }
                    }
                    finally
                    {
                        // Runs on every path after the lookup succeeds, including exceptions, so
                        // an opened token handle is released; the process pseudo handle is never
                        // closed.
                        if (hToken != IntPtr.Zero)
                        {
                            Logger.Info("Closing token handle {0}", hToken);

                            Shared.Native.Kernel32.NativeMethods.CloseHandle(hToken);
                        }
                    }
                }
                else
                {
                    int lastError = System.Runtime.InteropServices.Marshal.GetLastWin32Error();
                    Logger.Error("LookupPrivilegeValue failed - error: {0}", lastError);
                }
            }
            catch (Exception e)
            {
                Logger.Error(e, "EnableImpersonation failed");
            }
        }
    }
}
