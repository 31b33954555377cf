/*
 * Lists the ids of local sessions that are active or disconnected by calling
 * WTSEnumerateSessionsEx and walking the returned native array of WTS_SESSION_INFO_1W records. The
 * native buffer is freed in finally even if reading it throws; if enumeration fails, the list
 * comes back empty.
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
            var ret = new List<uint>();
            var ppSessionInfo = IntPtr.Zero;
            uint count = 0;
            try
            {
                // A zero handle means the local server; level 1 selects WTS_SESSION_INFO_1W
                // records, and flags must be 0.
                var hWTSServer = IntPtr.Zero;
                var Version = 1u;
                uint flags = 0u;

                if (NativeMethods.WTSEnumerateSessionsEx(hWTSServer, ref Version, flags, out ppSessionInfo, out count))
                {
                    var dataSize = Marshal.SizeOf(typeof(WTS_SESSION_INFO_1W));
                    var current = (long)ppSessionInfo;

                    // Records lie back to back, so the pointer advances by the struct size; with
                    // three sessions they sit at offsets 0, dataSize and 2*dataSize.
                    for (var i = 0; i < (long)count; i++)
                    {
                        var sessionInfo = (WTS_SESSION_INFO_1W)Marshal.PtrToStructure((IntPtr)current, typeof(WTS_SESSION_INFO_1W));
                        current += dataSize;

                        // Sessions in every other state, such as listening ones, are left out.
                        if (sessionInfo.State == WTS_CONNECTSTATE_CLASS.WTSActive ||
                            sessionInfo.State == WTS_CONNECTSTATE_CLASS.WTSDisconnected)
                        {
                            ret.Add(sessionInfo.SessionId);
                        }
                    }
                }
            }
            finally
            {
                if (ppSessionInfo != IntPtr.Zero)
                {
                    NativeMethods.WTSFreeMemoryEx(WTS_TYPE_CLASS.WTSTypeSessionInfoLevel1, ppSessionInfo, count);
                }
            }

            return ret;
        }
    }
}
