/*
 * Declares user32.dll calls for window styles, window rectangles, system parameters, window
 * placement, registered messages, foreground activation, icon cleanup and global hot keys, with
 * the constants and flags they take. GetWindowLong and SetWindowLong bind to their wide entry
 * points and take GWL_STYLE to read and write style bits such as WS_SYSMENU.
 */
using System;
using System.Runtime.InteropServices;
using static Shared.Native.Common;

namespace Shared.Native.User32
{
    internal static class Win32
    {
        internal const int GWL_STYLE = -16;
        internal const int WS_SYSMENU = 0x00080000;
    }

    /// <summary>
    /// Combined with | for RegisterHotKey. MOD_NONE registers the bare key.
    /// </summary>
    [Flags]
    internal enum KeyModifier : uint
    {
        MOD_NONE = 0,
        MOD_ALT = 0x1,
        MOD_CONTROL = 0x2,
        MOD_SHIFT = 0x4,
        MOD_WIN = 0x8,
    }

    /// <summary>
    /// The mouse and balloon messages a notify icon's callback message carries in lParam.
    /// </summary>
    internal enum WindowMessage : uint
    {
        WM_LBUTTONUP = 0x0202,
        WM_RBUTTONUP = 0x0205,
        NIN_BALLOONSHOW = 0x0402,
        NIN_BALLOONHIDE = 0x0403,
        NIN_BALLOONTIMEOUT = 0x0404,
        NIN_BALLOONUSERCLICK = 0x0405,
    }

    internal static class NativeMethods
    {
        internal const string DLL = "user32.dll";

        /// <summary>
        /// Posted to the window given to RegisterHotKey, with the hot key's id in wParam.
        /// </summary>
        internal const int WM_HOTKEY = 0x0312;

        [Flags]
        internal enum SWP : uint
        {
            NOSIZE = 0x0001,
            NOZORDER = 0x0004,
            NOACTIVATE = 0x0010,
        }

        [DllImport(DLL, EntryPoint = "GetWindowLongW", SetLastError = true)]
        internal static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        /// <summary>
        /// Returns the previous value. A 32-bit int is enough for the style bits in both 32-bit and
        /// 64-bit processes.
        /// </summary>
        [DllImport(DLL, EntryPoint = "SetWindowLongW", SetLastError = true)]
        internal static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        [DllImport(DLL, SetLastError = true)]
        internal static extern bool GetWindowRect(IntPtr hWnd, RECT lpRect);

        /// <summary>
        /// pvParam is a RECT, so this declaration fits only actions that read or write a rectangle.
        /// </summary>
        [DllImport(DLL, EntryPoint = "SystemParametersInfoW", SetLastError = true)]
        internal static extern bool SystemParametersInfo(uint uiAction, uint uiParam, RECT pvParam, uint fWinIni);

        /// <summary>
        /// Both overloads pass the flags as the same 32-bit value; this one takes raw bits, the
        /// next takes the named SWP flags.
        /// </summary>
        [DllImport(DLL, SetLastError = true)]
        internal static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int X, int Y, int cx, int cy, uint uFlags);

        [DllImport(DLL, SetLastError = true)]
        internal static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int X, int Y, int cx, int cy, SWP uFlags);

        /// <summary>
        /// The same string gives the same message id to every process in the session. 0 means
        /// failure.
        /// </summary>
        [DllImport(DLL, CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern uint RegisterWindowMessage(string lpString);

        [DllImport(DLL)]
        internal static extern bool SetForegroundWindow(IntPtr hWnd);

        [DllImport(DLL, SetLastError = true)]
        internal static extern bool DestroyIcon(IntPtr hIcon);

        /// <summary>
        /// Fails if another program already holds the key combination. The same hWnd and id later
        /// go to UnregisterHotKey.
        /// </summary>
        [DllImport(DLL, SetLastError = true)]
        internal static extern bool RegisterHotKey(IntPtr hWnd, int id, KeyModifier fsModifiers, uint vk);

        [DllImport(DLL, SetLastError = true)]
        internal static extern bool UnregisterHotKey(IntPtr hWnd, int id);
    }
}
