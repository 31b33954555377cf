/*
 * Allocates unmanaged memory holding a native VARIANT converted from a managed value, exposes its
 * address through an implicit IntPtr conversion, and frees that memory on Dispose or finalization.
 */
using System;
using System.Runtime.InteropServices;

namespace GalvaRia.Util {
    public sealed class OLEVariant : IDisposable {
        IntPtr p = IntPtr.Zero;

        private OLEVariant(IntPtr value) {
            p = value;
        }
        public static OLEVariant Create<T>(T value) {
            // 8 + 2 * IntPtr.Size gives 16 bytes in a 32-bit process and 24 in a 64-bit one.
            IntPtr intPtr = Marshal.AllocHGlobal(8 + 2 * IntPtr.Size);
            Marshal.GetNativeVariantForObject((object)value, intPtr);
            return new OLEVariant(intPtr);
        }
        /// <summary>
        /// Yields IntPtr.Zero once the instance has been disposed.
        /// </summary>
        public static implicit operator IntPtr(OLEVariant v) {
            return v.p;
        }
        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        private void Dispose(bool disposing) {
            if (p == IntPtr.Zero)
                return;
            Marshal.FreeHGlobal(p);
            // Zeroing the pointer makes repeated Dispose calls and the later finalizer do nothing.
            p = IntPtr.Zero;
        }
        ~OLEVariant() {
            Dispose(false);
        }
    }
}
