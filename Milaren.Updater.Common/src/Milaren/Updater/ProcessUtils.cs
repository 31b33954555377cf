/*
 * Starts a program inside a given Windows session as that session's logged-on user, so it runs
 * with the user's rights and environment rather than the calling service's. GetUserToken turns the
 * session's impersonation token into a primary token. Start builds the user's environment block
 * from that token, launches the process with CreateProcessAsUser, and releases the token,
 * environment block and process handles on every path. Only the new process ID is handed back.
 */
using System;
using System.Runtime.InteropServices;

using Shared.Native.AdvAPI32;
using Shared.Native.Kernel32;
using Shared.Native.UserEnv;
using Shared.Native.WTSAPI32;

namespace Milaren.Updater
{
    public static class ProcessUtils
    {
        /// <summary>
        /// Returns true with processId set only when the process was created; otherwise processId
        /// stays 0.
        /// </summary>
        public static bool Start(string fileName, string arguments, uint sessionId, out int processId)
        {
            Logger.Info("ProcessUtils.Start - file name: {0}, args: {1}, session id: {2}", fileName, arguments, sessionId);

            processId = 0;

            // For CreateProcessAsUser window to display on active user's desktop from System Service...
            IntPtr hUserToken = GetUserToken(sessionId);

            if (hUserToken == IntPtr.Zero)
            {
                Logger.Error("GetUserToken returned null");

                return false;
            }

            IntPtr hEnvBlock = IntPtr.Zero;
            bool envBlockCreated = false;

            try
            {
                Logger.Info("CreateEnvironmentBlock - primary token: {0}", hUserToken);

                envBlockCreated = Shared.Native.UserEnv.NativeMethods.CreateEnvironmentBlock(out hEnvBlock, hUserToken, false);

                if (envBlockCreated)
                {
                    // Quotes are stripped and then added back, so the path ends up quoted exactly
                    // once whether or not it came quoted. For example, C:\Program Files\x.exe with
                    // arguments --installer=y gives the quoted path, a space, then --installer=y;
                    // null arguments leave a trailing space.
                    fileName = fileName.Trim('\"');

                    string commandLine = String.Format("\"{0}\" {1}", fileName, arguments ?? string.Empty);

                    Logger.Info("CreateProcessAsUser - primary token: {0}, file name: {1}, command line: {2}", hUserToken, fileName, commandLine);

                    SECURITY_ATTRIBUTES procSa = new SECURITY_ATTRIBUTES();
                    SECURITY_ATTRIBUTES threadSa = new SECURITY_ATTRIBUTES();
                    PROCESS_INFORMATION pi = new PROCESS_INFORMATION();
                    STARTUPINFO si = new STARTUPINFO();

                    si.cb = Marshal.SizeOf(si);

                    // Flags that specify the priority and creation method of the process.
                    //   CREATE_NO_WINDOW       = 0x08000000
                    //   CREATE_UNICODE_ENVIRONMENT = 0x00000400
                    //   NORMAL_PRIORITY_CLASS  = 0x00000020

                    uint dwCreationFlag = 0x08000000 | 0x00000400 | 0x00000020;

                    // CREATE_UNICODE_ENVIRONMENT is needed because CreateEnvironmentBlock builds a
                    // Unicode block. The null current directory makes the child inherit this
                    // process's working directory.
                    bool res = Shared.Native.AdvAPI32.NativeMethods.CreateProcessAsUser(
                        hUserToken,
                        fileName,
                        commandLine,
                        ref procSa,
                        ref threadSa,
                        false,
                        dwCreationFlag,
                        hEnvBlock,
                        null,
                        ref si,
                        out pi);
                    if (res)
                    {
                        Logger.Info("CreateProcessAsUser success - process id: {0}", pi.dwProcessId);

                        processId = (int)pi.dwProcessId;

                        // These handles are not needed once the ID has been read, and closing them
                        // does not end the new process.
                        Shared.Native.Kernel32.NativeMethods.CloseHandle(pi.hThread);
                        Shared.Native.Kernel32.NativeMethods.CloseHandle(pi.hProcess);

                        return true;
                    }
                    else
                    {
                        int error = Marshal.GetLastWin32Error();

                        Logger.Error("CreateProcessAsUser failed - error: {0}", error);
                    }
                }
                else
                {
                    int error = Marshal.GetLastWin32Error();

                    Logger.Error("CreateEnvironmentBlock failed - error: {0}", error);
                }
            }
            finally
            {
                if (envBlockCreated)
                {
                    Logger.Info("DestroyEnvironmentBlock");

                    Shared.Native.UserEnv.NativeMethods.DestroyEnvironmentBlock(hEnvBlock);
                }

                // Runs on every path once a token was obtained, because Start owns the primary
                // token that GetUserToken returns.
                Shared.Native.Kernel32.NativeMethods.CloseHandle(hUserToken);
            }

            return false;
        }

        /// <summary>
        /// Returns a primary token the caller must close, or IntPtr.Zero when the session has no
        /// user token or duplication fails.
        /// </summary>
        private static IntPtr GetUserToken(uint sessionId)
        {
            IntPtr hImpersonationToken = IntPtr.Zero;

            // Get the user token for the specified session ID...
            if (!Shared.Native.WTSAPI32.NativeMethods.WTSQueryUserToken(sessionId, out hImpersonationToken))
            {
                int error = Marshal.GetLastWin32Error();

                Logger.Info("WTSQueryUserToken failed - error: {0}", error);

                // 1008 is ERROR_NO_TOKEN, usually meaning no user is logged on in the session; the
                // session state and flags are logged only to help diagnose it.
                if (error == 1008)
                {
                    IntPtr buffer = IntPtr.Zero;
                    uint bytesReturned = 0;

                    if (Shared.Native.WTSAPI32.NativeMethods.WTSQuerySessionInformation(IntPtr.Zero, sessionId, WTS_INFO_CLASS.WTSSessionInfoEx, out buffer, out bytesReturned))
                    {
                        WTSINFOEX data = (WTSINFOEX)Marshal.PtrToStructure(buffer, typeof(WTSINFOEX));

                        Logger.Info("Session state is: {0}, flags are: {1}", data.Data.WTSInfoExLevel1.SessionState, data.Data.WTSInfoExLevel1.SessionFlags);
                    }

                    Shared.Native.WTSAPI32.NativeMethods.WTSFreeMemory(buffer);
                }

                return IntPtr.Zero;
            }

            // Convert the impersonation token to a primary token...
            IntPtr hPrimaryToken = IntPtr.Zero;

            // CreateProcessAsUser needs a primary token, so the impersonation token is duplicated
            // as TokenPrimary with TOKEN_ALL_ACCESS (0xF01FF). The original is closed on both
            // outcomes.
            if (!Shared.Native.AdvAPI32.NativeMethods.DuplicateTokenEx(
                hImpersonationToken,
                0xF01FFu,
                IntPtr.Zero,
                SECURITY_IMPERSONATION_LEVEL.SecurityImpersonation,
                TOKEN_TYPE.TokenPrimary,
                out hPrimaryToken))
            {
                int error = Marshal.GetLastWin32Error();

                Logger.Info("DuplicateTokenEx failed - error: {0}", error);

                Shared.Native.Kernel32.NativeMethods.CloseHandle(hImpersonationToken);

                return IntPtr.Zero;
            }

            Shared.Native.Kernel32.NativeMethods.CloseHandle(hImpersonationToken);

            return hPrimaryToken;
        }
    }
}
