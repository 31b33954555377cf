using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Shared
{
	// Converting utf8 to x86 UTF16 (UCS 2)-like unicode string we get BOM,
	// leading byte of single UTF8 character consists of array of x86 words,
	// for example:
	//	тест -> u0442u0435u0441u0442 : this is UTF8
	//	тест -> u8764u9763u8755u8764 : x86-unicode
	//	Therefore we need to marshal string as UTF8 manually
	internal static class UTF8
	{
		/// <summary>
		/// The buffer is one byte larger than the encoded text, and that extra byte stays 0 as the
		/// terminator; for example, "ab" gives 3 bytes. The caller must release the result with
		/// FreeUTF8.
		/// </summary>
		internal static IntPtr ConvertToUTF8(string str)
		{
			var buf = new byte[Encoding.UTF8.GetByteCount(str) + 1];
			Encoding.UTF8.GetBytes(str, 0, str.Length, buf, 0);
			var result = Marshal.AllocHGlobal(buf.Length);
			Marshal.Copy(buf, 0, result, buf.Length);

			return result;
		}

		internal static string ConvertFromUTF8(IntPtr str)
		{
			var offset = 0;
			// Scans to the first zero byte, so the input must be zero-terminated or the read runs
			// past the buffer.
			while (Marshal.ReadByte(str, offset) != 0)
				offset++;
			var buf = new byte[offset];

			Marshal.Copy(str, buf, 0, buf.Length);

			return Encoding.UTF8.GetString(buf);
		}

		/// <summary>
		/// Sets the pointer to zero after freeing, so a second call does nothing.
		/// </summary>
		internal static void FreeUTF8(ref IntPtr str)
		{
			if (str != IntPtr.Zero)
			{
				Marshal.FreeHGlobal(str);
				str = IntPtr.Zero;
			}
		}
	}
}
