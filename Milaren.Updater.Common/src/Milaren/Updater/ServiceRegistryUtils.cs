/*
 * Reads string values from a logged-on user's HKCU key on behalf of a service that has no user
 * hive of its own. It tries the console session first, then each session Windows enumerates. For
 * each session it takes the user token, impersonates it, opens that user's hive with
 * RegOpenCurrentUser and queries the value. All failures, including exceptions, end as "not
 * found".
 */
using System;
using System.Security.Principal;
using System.Text;

using Shared.Native.AdvAPI32;
using Shared.Native.Kernel32;
using Shared.Native.WTSAPI32;

namespace Milaren.Updater
{
    public static class ServiceRegistryUtils
    {
        // Several of our registry keys live in HKCU. This is because, as a service, we can't use those keys agnostically.
        // We *can* read a user's registry keys, as long as we impersonate that user first.
        // Most of the time it's best to put registry keys into HKLM, but there are cases, like double-quarantine folder stuff,
        // that we can't do that.

        private const string RegistrySubKey = @"SOFTWARE\Fabrikam\Fabrikam";

        public static string GetCurrentUserString(string name, string defaultValue = null)
        {
            object result;

            // A found value that is not a string also falls back to defaultValue.
            if (GetCurrentUserRegistryValue(name, out result) && result is string)
            {
                return result as string;
            }

            return defaultValue;
        }

        private static bool GetCurrentUserRegistryValue(string name, out object result)
        {
            result = null;

            bool success = false;

            try
            {
                uint sessionId = NativeMethods.WTSGetActiveConsoleSessionId();

                // 0xFFFFFFFF means no session is attached to the physical console, so only the
                // session scan is tried.
                if (sessionId != 0xFFFFFFFF)
                {
                    success = GetRegistryValueFromSession(name, sessionId, out result);
                }

                // Also reached when the console user lacks the value; the first enumerated session
                // that has it wins.
                if (!success)
                {
                    success = GetAnyActiveUserRegistryValue(name, out result);
                }
            }
            catch
            { }

            return success;
        }

        private static bool GetRegistryValueFromSession(string name, uint sessionId, out object result)
        {
            result = null;

            IntPtr userToken = IntPtr.Zero;
            IntPtr hKeyCurrentUser = IntPtr.Zero;
            IntPtr hSubKey = IntPtr.Zero;

            try
            {
                // A session without a logged-on user gives no token and counts as a miss.
                if (!NativeMethods.WTSQueryUserToken(sessionId, out userToken) || userToken == IntPtr.Zero)
                {
                    return false;
                }

                // RegOpenCurrentUser opens the hive of the user being impersonated, so it must run
                // inside this block. The impersonation ends before the finally block closes the
                // keys and the token.
                using (WindowsIdentity.Impersonate(userToken))
                {
                    // KEY_READ is 0x20019.

                    if (NativeMethods.RegOpenCurrentUser(0x20019, out hKeyCurrentUser) == 0 &&
                        NativeMethods.RegOpenKeyEx(hKeyCurrentUser, RegistrySubKey, 0, 0x20019, out hSubKey) == 0)
                    {
                        UInt32 valueType, valueSize = 0;

                        // check value size first
                        if (NativeMethods.RegQueryValueEx(hSubKey, name, IntPtr.Zero, out valueType, null, ref valueSize) == 0)
                        {
                            var retVal = new StringBuilder((Int32)valueSize);

                            if (NativeMethods.RegQueryValueEx(hSubKey, name, IntPtr.Zero, out valueType, retVal, ref valueSize) == 0)
                            {
                                result = retVal.ToString();
                            }
                        }
                    }
                }
            }
            finally
            {
                if (hSubKey != IntPtr.Zero)
                {
                    NativeMethods.RegCloseKey(hSubKey);
                }

                if (hKeyCurrentUser != IntPtr.Zero)
                {
                    NativeMethods.RegCloseKey(hKeyCurrentUser);
                }

                if (userToken != IntPtr.Zero)
                {
                    NativeMethods.CloseHandle(userToken);
                }
            }

            // True only when both reads succeeded; a missing key or value leaves result null.
            return result != null;
        }

        private static bool GetAnyActiveUserRegistryValue(string name, out object result)
        {
            result = null;

            foreach (uint sessionId in SessionUtil.GetActiveSessionsIds())
            {
                if (GetRegistryValueFromSession(name, sessionId, out result) && result != null)
                {
                    return true;
                }
            }

            return false;
        }
    }

    public class SessionUtil
    {
        /// <summary>
        /// Returns the ID of every session WTSEnumerateSessions reports on the local server,
        /// whatever its state, or an empty list when the call fails.
        /// </summary>
        public static System.Collections.Generic.List<uint> GetActiveSessionsIds()
        {
            System.Collections.Generic.List<uint> sessionIds = new System.Collections.Generic.List<uint>();

            IntPtr pointerSessionInfo = IntPtr.Zero;

            try
            {
                uint sessionInfoCount = 0;

                bool result;
                IntPtr serverHandle = IntPtr.Zero;
                uint versionSessionInfo = 0;
                uint sessionEnumCode = 0;
                uint enumerateCount = 1;

                // The null server handle means the local server. sessionEnumCode fills the
                // reserved argument, which must be 0, and enumerateCount fills the version, which
                // must be 1.
                result = NativeMethods.WTSEnumerateSessions(
                            serverHandle,
                            sessionEnumCode,
                            enumerateCount,
                            out pointerSessionInfo,
                            out sessionInfoCount);

                int dataSize = System.Runtime.InteropServices.Marshal.SizeOf(typeof(WTS_SESSION_INFO));
                long ignore = (long)pointerSessionInfo;

                if (result)
                {
                    // The result is an array of sessionInfoCount structures; ignore holds the
                    // address of the next one and advances by the marshalled structure size.
                    for (int i = 0; i < (long)sessionInfoCount; i++)
                    {
                        WTS_SESSION_INFO sesionInfo = (WTS_SESSION_INFO)System.Runtime.InteropServices.Marshal.PtrToStructure(
                                                (System.IntPtr)ignore, typeof(WTS_SESSION_INFO));

                        ignore += dataSize;

                        sessionIds.Add(sesionInfo.SessionID);
                    }
                }
            }
            finally
            {
                // The array is allocated by WTS and must be released with WTSFreeMemory.
                if (pointerSessionInfo != IntPtr.Zero)
                {
                    NativeMethods.WTSFreeMemory(pointerSessionInfo);
                }
            }

            return sessionIds;
        }
    }
}
