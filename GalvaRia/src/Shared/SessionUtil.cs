/*
 * Lists the IDs of sessions on the local server that are active or disconnected. It calls
 * WTSEnumerateSessionsEx at level 1, which returns a native array of WTS_SESSION_INFO_1W entries,
 * and copies them out one by one. The array is released in the finally block with WTSFreeMemoryEx,
 * using the same count. If enumeration fails, the result is an empty list.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Shared.Native.WTSAPI32;

namespace Shared
{
    public class SessionUtil
    {
        public static List<uint> GetActiveSessionsIds()
        {
            List<uint> activeSessions = new List<uint>();
            IntPtr pOutSessionInfo = IntPtr.Zero;
            uint OutSessionCount = 0;
            try
            {
                // A zero handle means the current server; level 1 selects the WTS_SESSION_INFO_1W
                // layout and the filter must be 0.
                IntPtr serverHandle = IntPtr.Zero;
                uint level = 1;
                uint filter = 0;

                if (NativeMethods.WTSEnumerateSessionsEx(
                      serverHandle,
                      ref level,
                      filter,
                      out pOutSessionInfo,
                      out OutSessionCount))
                {
                    int dataSize = Marshal.SizeOf<WTS_SESSION_INFO_1W>();

                    // Entries are contiguous, so entry i starts at the base address plus i times
                    // dataSize. Using long arithmetic works for both 32-bit and 64-bit pointers.
                    long current = (long)pOutSessionInfo;

                    for (int i = 0; i < OutSessionCount; i++)
                    {
                        WTS_SESSION_INFO_1W wts_session_info_1 = (WTS_SESSION_INFO_1W)Marshal.PtrToStructure((System.IntPtr)current, typeof(WTS_SESSION_INFO_1W));
                        current += dataSize;

                        // Disconnected sessions are kept alongside active ones; sessions in any
                        // other state are skipped.
                        if (wts_session_info_1.State == WTS_CONNECTSTATE_CLASS.WTSActive
                            || wts_session_info_1.State == WTS_CONNECTSTATE_CLASS.WTSDisconnected)
                        {
                            activeSessions.Add(wts_session_info_1.SessionId);
                        }
                    }
                }
            }
            finally
            {
                if (pOutSessionInfo != IntPtr.Zero)
                {
                    NativeMethods.WTSFreeMemoryEx(
                    WTS_TYPE_CLASS.WTSTypeSessionInfoLevel1,
                    pOutSessionInfo,
                    OutSessionCount);
                }
            }

            return activeSessions;
        }
    }
}
