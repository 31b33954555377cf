/*
 * Asks the shell through SHAppBarMessage whether the taskbar auto-hides, and on which screen edge
 * it sits and what bounds it has.
 */
namespace GalvaRia
{
    using System.Drawing;
    using Shared.Native.Shell32;

    internal static class TaskbarHelper
    {
        #region internal methods

        internal static bool IsTaskbarSetToAutoHide()
        {
            APPBARDATA taskbarData = new APPBARDATA();

            var state = NativeMethods.SHAppBarMessage((uint)AppBarMessage.GetState, taskbarData);

            // Bit 1 of the returned state is the auto-hide flag; other bits are ignored.
            var isTaskbarSetToHide = ((uint)state & 1) == 1;

            return isTaskbarSetToHide;
        }

        internal static AppBarEdge GetTaskbarPosition(out Rectangle dimensions)
        {
            APPBARDATA taskbarData = new APPBARDATA();

            // The call's return value is ignored; the result is read from the filled structure.
            NativeMethods.SHAppBarMessage((uint)AppBarMessage.GetTaskBarPosition, taskbarData);

            // Edges become width and height, so left 0 and right 1920 give width 1920.
            dimensions = new Rectangle(taskbarData.rc.left, taskbarData.rc.top, (taskbarData.rc.right - taskbarData.rc.left), (taskbarData.rc.bottom - taskbarData.rc.top));
            return (AppBarEdge)taskbarData.uEdge;
        }

        #endregion
    }
}
