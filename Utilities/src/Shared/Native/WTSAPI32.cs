/*
 * Declares wtsapi32.dll calls and layouts for listing the sessions on a host, reading one
 * session's extended information and getting a session user's token. WTSEnumerateSessionsEx
 * returns an array of WTS_SESSION_INFO_1W, which WTSFreeMemoryEx releases given its entry count.
 * WTSQuerySessionInformation with WTSSessionInfoEx returns a WTSINFOEX buffer, which WTSFreeMemory
 * releases. Strings and pointers read from either buffer are valid only until it is freed.
 */
using System;
using System.Runtime.InteropServices;

namespace Shared.Native.WTSAPI32
{
    /// <summary>
    /// The values run from 0 in the native order, so no member may be moved or inserted. WTSActive
    /// is a session with a user logged on.
    /// </summary>
    internal enum WTS_CONNECTSTATE_CLASS
    {
        WTSActive,
        WTSConnected,
        WTSConnectQuery,
        WTSShadow,
        WTSDisconnected,
        WTSIdle,
        WTSListen,
        WTSReset,
        WTSDown,
        WTSInit,
    }

    internal enum WTS_TYPE_CLASS
    {
        /// <summary>
        /// The type class WTSFreeMemoryEx needs for memory from WTSEnumerateSessionsEx at level 1.
        /// </summary>
        WTSTypeSessionInfoLevel1 = 2,
    }

    internal enum WTS_INFO_CLASS
    {
        WTSSessionInfoEx = 25,
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct WTS_SESSION_INFO_1W
    {
        public uint ExecEnvId;
        public WTS_CONNECTSTATE_CLASS State;
        public uint SessionId;
        /// <summary>
        /// These point to Unicode strings inside the returned array and may be IntPtr.Zero. Read
        /// them with Marshal.PtrToStringUni before the array is freed.
        /// </summary>
        public IntPtr pSessionName;
        public IntPtr pHostName;
        public IntPtr pUserName;
        public IntPtr pDomainName;
        public IntPtr pFarmName;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    internal struct WTSINFOEX_LEVEL1_W
    {
        public uint SessionId;
        public WTS_CONNECTSTATE_CLASS SessionState;
        public int SessionFlags;
        /// <summary>
        /// An inline character array whose size counts the terminating null, so a name may be one
        /// character shorter.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 33)]
        public string WinStationName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 21)]
        public string UserName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 18)]
        public string DomainName;
        /// <summary>
        /// The times are FILETIME values, 100-nanosecond ticks since 1601 in UTC, readable with
        /// DateTime.FromFileTimeUtc.
        /// </summary>
        public long LogonTime;
        public long ConnectTime;
        public long DisconnectTime;
        public long LastInputTime;
        public long CurrentTime;
        public uint IncomingBytes;
        public uint OutgoingBytes;
        public uint IncomingFrames;
        public uint OutgoingFrames;
        public uint IncomingCompressedBytes;
        public uint OutgoingCompressedBytes;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct WTSINFOEX_LEVEL_W
    {
        /// <summary>
        /// In native code this is a union with one member, so the struct holds just the level-1
        /// data.
        /// </summary>
        public WTSINFOEX_LEVEL1_W WTSInfoExLevel1;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct WTSINFOEX
    {
        /// <summary>
        /// 1 when Data holds WTSINFOEX_LEVEL1_W.
        /// </summary>
        public uint Level;
        public WTSINFOEX_LEVEL_W Data;
    }

    internal static class NativeMethods
    {
        internal const string DLL = "wtsapi32.dll";

        /// <summary>
        /// The caller must run as LocalSystem. The token returned is the caller's to close.
        /// </summary>
        [DllImport(DLL, SetLastError = true)]
        internal static extern bool WTSQueryUserToken(uint SessionId, out IntPtr phToken);

        [DllImport(DLL, CharSet = CharSet.Unicode, EntryPoint = "WTSEnumerateSessionsExW", SetLastError = true)]
        internal static extern bool WTSEnumerateSessionsEx(IntPtr hServer, ref uint pLevel, uint Filter, out IntPtr ppSessionInfo, out uint pCount);

        [DllImport(DLL, CharSet = CharSet.Unicode, EntryPoint = "WTSFreeMemoryExW")]
        internal static extern bool WTSFreeMemoryEx(WTS_TYPE_CLASS WTSTypeClass, IntPtr pMemory, uint NumberOfEntries);

        [DllImport(DLL, CharSet = CharSet.Unicode, EntryPoint = "WTSQuerySessionInformationW", SetLastError = true)]
        internal static extern bool WTSQuerySessionInformation(IntPtr hServer, uint SessionId, WTS_INFO_CLASS WTSInfoClass, out IntPtr ppBuffer, out uint pBytesReturned);

        [DllImport(DLL)]
        internal static extern void WTSFreeMemory(IntPtr pMemory);
    }
}
