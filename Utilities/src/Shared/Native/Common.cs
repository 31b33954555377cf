using System.Runtime.InteropServices;

namespace Shared.Native
{
    internal static class HResult
    {
        internal const uint S_OK = 0;
    }

    /// <summary>
    /// Types and HRESULTs that several modules share.
    /// </summary>
    internal static class Common
    {
        internal const uint S_FALSE = 1;
        internal const uint E_NOTIMPL = 0x80004001;

        /// <summary>
        /// A class, so a native call that fills a RECT takes it as a pointer and the caller reads
        /// the result from the same instance.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal class RECT
        {
            public int left;
            public int top;
            public int right;
            public int bottom;

            public int Width => right - left;

            public int Height => bottom - top;
        }

        [StructLayout(LayoutKind.Sequential)]
        internal class POINT
        {
            public int x;
            public int y;
        }
    }
}
