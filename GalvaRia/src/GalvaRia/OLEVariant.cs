using System;
using System.Runtime.InteropServices;

namespace GalvaRia
{
    /// <summary>
    /// Owns unmanaged memory holding a VARIANT; the finalizer frees the buffer but does not clear
    /// the VARIANT, so contained references are not released.
    /// </summary>
    public sealed class OLEVariant : IDisposable
    {
        // constructor has to be private so only this class can access it
        // the user must call Create which will create the marshalled object
        private OLEVariant(IntPtr value)
        {
            p = value;
        }

        ~OLEVariant()
        {
            this.DisposeInternal();
        }

        // Creates the marshalled object
        public static OLEVariant Create<T>(T value)
        {
            // to correctly marshal the object we must allocate space for a variant. 
            // The variant types corespond to the actual type we use in our case delegate and
            // in all other cases the reference to a structure that defines a class
            IntPtr nativeVariant = Marshal.AllocHGlobal(IntPtr.Size == 8 ? 24 : 16); // sizeof VARIANT

            Marshal.GetNativeVariantForObject<T>(value, nativeVariant);
            return new OLEVariant(nativeVariant);
        }
        /// <summary>
        /// The pointer is only valid until Dispose or finalization; keep the OLEVariant alive while
        /// native code uses it.
        /// </summary>
        public static implicit operator IntPtr(OLEVariant v)
        {
            return v.p;
        }
        [DllImport("oleaut32.dll")]
        private static extern int VariantClear(IntPtr pvarg);

        public void Dispose()
        {
            if (p != IntPtr.Zero)
            {
                VariantClear(p);
            }
            this.DisposeInternal();
            GC.SuppressFinalize(this);
        }

        private void DisposeInternal()
        {
            if (p != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(p);
                p = IntPtr.Zero;
            }
        }
        private IntPtr p = IntPtr.Zero;
    }
}
