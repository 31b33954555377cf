using System;
using System.Runtime.InteropServices;

namespace Shared.Native.WinTrust
{
    internal static class WinTrust
    {
        /// <summary>
        /// As the window handle, it asks WinVerifyTrust for no UI at all.
        /// </summary>
        internal static readonly IntPtr INVALID_HANDLE_VALUE = new IntPtr(-1);

        internal static readonly Guid WINTRUST_ACTION_GENERIC_VERIFY_V2 = new Guid("00AAC56B-CD44-11d0-8CC2-00C04FC295EE");
    }

    /// <summary>
    /// Anything but Success is an HRESULT such as TRUST_E_NOSIGNATURE.
    /// </summary>
    internal enum WinVerifyTrustResult : uint
    {
        Success = 0,
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct WINTRUST_SIGNATURE_SETTINGS
    {
        public uint cbStruct;
        public uint dwIndex;
        public uint dwFlags;
        public uint cSecondarySigs;
        public uint dwVerifiedSigIndex;
        public IntPtr pCryptoPolicy;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct WINTRUST_FILE_INFO
    {
        public uint cbStruct;
        public IntPtr pcwszFilePath;
        public IntPtr hFile;
        public IntPtr pgKnownSubject;
    }

    /// <summary>
    /// A class, so it is passed to WinVerifyTrustEx as a pointer.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal sealed class WINTRUST_DATA
    {
        public uint cbStruct = (uint)Marshal.SizeOf(typeof(WINTRUST_DATA));
        public IntPtr pPolicyCallbackData;
        public IntPtr pSIPClientData;
        public uint dwUIChoice;
        public uint fdwRevocationChecks;
        public uint dwUnionChoice;
        public IntPtr pFile;
        public uint dwStateAction;
        public IntPtr hWVTStateData;
        public IntPtr pwszURLReference;
        public uint dwProvFlags;
        public uint dwUIContext;
        public IntPtr pSignatureSettings;
    }

    /// <summary>
    /// Owns the unmanaged file info and signature settings that one WinVerifyTrustEx call of a
    /// file reads and fills; they are freed on Dispose. The settings ask for the count of
    /// secondary signatures besides checking the first one.
    /// </summary>
    internal sealed class WinTrustDataWrapper : IDisposable
    {
        private const uint WTD_UI_NONE = 2;
        private const uint WTD_REVOKE_NONE = 0;
        private const uint WTD_CHOICE_FILE = 1;
        private const uint WTD_STATEACTION_IGNORE = 0;
        private const uint WSS_VERIFY_SPECIFIC = 0x1;
        private const uint WSS_GET_SECONDARY_SIG_COUNT = 0x2;

        private IntPtr filePath;
        private IntPtr fileInfo;
        private IntPtr signatureSettings;
        private readonly WINTRUST_DATA data;

        internal WinTrustDataWrapper(string path)
        {
            filePath = Marshal.StringToCoTaskMemUni(path);
            fileInfo = AllocStructure(new WINTRUST_FILE_INFO
            {
                cbStruct = (uint)Marshal.SizeOf(typeof(WINTRUST_FILE_INFO)),
                pcwszFilePath = filePath,
            });
            signatureSettings = AllocStructure(new WINTRUST_SIGNATURE_SETTINGS
            {
                cbStruct = (uint)Marshal.SizeOf(typeof(WINTRUST_SIGNATURE_SETTINGS)),
                dwIndex = 0,
                dwFlags = WSS_VERIFY_SPECIFIC | WSS_GET_SECONDARY_SIG_COUNT,
            });
            data = new WINTRUST_DATA
            {
                dwUIChoice = WTD_UI_NONE,
                fdwRevocationChecks = WTD_REVOKE_NONE,
                dwUnionChoice = WTD_CHOICE_FILE,
                pFile = fileInfo,
                dwStateAction = WTD_STATEACTION_IGNORE,
                pSignatureSettings = signatureSettings,
            };
        }

        internal WINTRUST_DATA GetWinTrustData()
        {
            return data;
        }

        /// <summary>
        /// Reads back the settings as the last WinVerifyTrustEx call left them.
        /// </summary>
        internal WINTRUST_SIGNATURE_SETTINGS GetSignatureSettings()
        {
            return (WINTRUST_SIGNATURE_SETTINGS)Marshal.PtrToStructure(signatureSettings, typeof(WINTRUST_SIGNATURE_SETTINGS));
        }

        public void Dispose()
        {
            Marshal.FreeCoTaskMem(signatureSettings);
            Marshal.FreeCoTaskMem(fileInfo);
            Marshal.FreeCoTaskMem(filePath);
            signatureSettings = fileInfo = filePath = IntPtr.Zero;
        }

        private static IntPtr AllocStructure<T>(T value) where T : struct
        {
            var memory = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(T)));
            Marshal.StructureToPtr(value, memory, false);
            return memory;
        }
    }

    internal static class NativeMethods
    {
        internal const string DLL = "wintrust.dll";

        [DllImport(DLL, SetLastError = false)]
        internal static extern WinVerifyTrustResult WinVerifyTrustEx(IntPtr hwnd, [MarshalAs(UnmanagedType.LPStruct)] Guid pgActionID, WINTRUST_DATA pWinTrustData);
    }
}
