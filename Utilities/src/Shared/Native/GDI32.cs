using System;
using System.Runtime.InteropServices;

namespace Shared.Native.GDI32
{
    internal static class NativeMethods
    {
        [DllImport("gdi32.dll")]
        internal static extern bool DeleteObject(IntPtr hObject);
    }
}
