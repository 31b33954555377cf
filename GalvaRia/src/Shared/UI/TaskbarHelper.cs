/*
 * Queries the shell's taskbar through SHAppBarMessage for its auto-hide state and for its edge and
 * bounds.
 */
using Shared.Native.Shell32;
using System.Windows;

namespace Shared.UI
{
    internal static class TaskbarHelper
    {
        internal static bool IsTaskbarSetToAutoHide()
        {
            var data = new APPBARDATA();
            var result = (uint)NativeMethods.SHAppBarMessage(NativeMethods.ABM_GETSTATE, data);
            return (result & NativeMethods.ABS_AUTOHIDE) == NativeMethods.ABS_AUTOHIDE;
        }

        internal static AppBarEdge GetTaskbarPosition(out Rect dimensions)
        {
            var data = new APPBARDATA();
            NativeMethods.SHAppBarMessage(NativeMethods.ABM_GETTASKBARPOS, data);

            // Converts edge coordinates to origin plus size: rc 0,1040,1920,1080 gives a Rect at
            // (0,1040) sized 1920 by 40.
            dimensions = new Rect(data.rc.left, data.rc.top, data.rc.right - data.rc.left, data.rc.bottom - data.rc.top);

            return (AppBarEdge)data.uEdge;
        }
    }
}
