/*
 * Queries the shell's app-bar messages for the taskbar's auto-hide state and for its screen edge
 * and bounds.
 */
namespace GalvaRia.Util
{
    using System.Drawing;
    using System.Security.Cryptography;
    using System.Security.Principal;
    using System.Windows;
    using Shared.Native;

    internal static class TaskbarHelper
    {
        internal static bool IsTaskbarSetToAutoHide()
        {
            Shell32.APPBARDATA appBarData = new Shell32.APPBARDATA();
            // The state comes back as bit flags, so auto-hide is tested by masking out every other
            // bit.
            return ((uint)Shell32.NativeMethods.SHAppBarMessage((uint)Shell32.ABMsgFlags.ABM_GETSTATE, appBarData)
                    & (uint)Shell32.ABStateFlags.ABS_AUTOHIDE) == (uint)Shell32.ABStateFlags.ABS_AUTOHIDE;
        }

        internal static Shell32.AppBarEdge GetTaskbarPosition(out Rectangle dimensions)
        {
            Shell32.APPBARDATA appBarData = new Shell32.APPBARDATA();
            Shell32.NativeMethods.SHAppBarMessage((uint)Shell32.ABMsgFlags.ABM_GETTASKBARPOS, appBarData);
            // Converts the edge-based RECT into origin plus size: left, top, right, bottom of 0,
            // 1040, 1920, 1080 become x 0, y 1040, width 1920, height 40.
            dimensions = new Rectangle(appBarData.rc.left, appBarData.rc.top, appBarData.rc.right - appBarData.rc.left, appBarData.rc.bottom - appBarData.rc.top);

            return (Shell32.AppBarEdge)appBarData.uEdge;
        }
    }
}
