/*
 * Declares the msi.dll calls that list the products sharing an upgrade code, ask whether a product
 * is installed and read its properties into buffers the caller sizes. INSTALLSTATE names only the
 * default state.
 */
using System.Runtime.InteropServices;
using System.Text;

namespace Shared.Native.MSI
{
    internal enum INSTALLSTATE
    {
        INSTALLSTATE_DEFAULT = 5,
    }

    internal static class NativeMethods
    {
        internal const string DLL = "msi.dll";

        [DllImport(DLL, CharSet = CharSet.Unicode)]
        internal static extern uint MsiEnumRelatedProducts(string lpUpgradeCode, uint dwReserved, uint iProductIndex, StringBuilder lpProductBuf);

        [DllImport(DLL, CharSet = CharSet.Unicode)]
        internal static extern INSTALLSTATE MsiQueryProductState(string szProduct);

        /// <summary>
        /// pcchValueBuf goes in as the buffer's capacity in characters and comes back as the length
        /// of the value.
        /// </summary>
        [DllImport(DLL, CharSet = CharSet.Unicode)]
        internal static extern uint MsiGetProductInfo(string szProduct, string szAttribute, StringBuilder lpValueBuf, ref uint pcchValueBuf);
    }
}
