/*
 * Decides whether a file on disk is a signed installer from the expected publisher, in two stages
 * that must both pass: Windows Authenticode verification through WinVerifyTrust, then a comparison
 * of the signer certificate's public key against a pinned hex string. A missing file, a failed
 * trust check or any exception while reading the certificate all give false.
 */
using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;

using Shared.Native.WinTrust;

namespace Milaren.Updater
{
    public sealed class CertificateVerifier
    {
        /// <summary>
        /// Hex form of the expected signer public key, compared exactly as
        /// X509Certificate.GetPublicKeyString returns it, so the case and encoding must match that
        /// output.
        /// </summary>
        private static readonly String MilarenCertPublicKey = "3082010A028201010082729614E1A670079BAA2B3806EECD7E2F139AB1BC98144C5B337F27F3E1EB314480E873DEE2290CBF0A5A2A76A19C1C01193D0B15CA0F2D71E8D1CB62F6024C449A9803039DE43151C16EB325A76B9C93C0ACE15FA01238F218ABC2677A44661948FE6B52A8FEF0335F700182E5E63189AC7DDF74BEF2CBD4D175FCD06FFA1BDEC1F5F4899093F8E59C5AED651D5EA314B8567FAC40FE875541D150BA901A3C90A19306D8CAAE5B612C453713E827C7F45EAA522D19350BED1E45A4BC46AF12CEF58E16008C65568069484250887F33B8821BF016959051DB49BAB5DB95452E59BC689C24564A7C92B59E0A9A5308EC0C083D7FF9992CAD466C804ED67ABBFB0203010001";

        public static bool VerifyEmbeddedSignature(string filePath)
        {
            Logger.Info("Verifying embedded signature - path: {0}", filePath);

            if (!File.Exists(filePath))
            {
                Logger.Warning("File does not exist - path: {0}", filePath);
                return false;
            }

            WINTRUST_DATA trustData = new WINTRUST_DATA(filePath);

            WinVerifyTrustResult result = NativeMethods.WinVerifyTrustEx(
                NativeMethods.INVALID_HANDLE_VALUE,
                NativeMethods.WINTRUST_ACTION_GENERIC_VERIFY_V2,
                trustData);

            if (result == WinVerifyTrustResult.Success)
            {
                try
                {
                    // Reached only after WinVerifyTrust succeeds, so a file with a valid signature
                    // from another publisher still fails at the key comparison below.
                    X509Certificate x509cert = X509Certificate.CreateFromSignedFile(filePath);

                    String publicKey = x509cert.GetPublicKeyString();

                    return MilarenCertPublicKey == publicKey;
                }
                catch (Exception e)
                {
                    Logger.Error(e, "Failed to verify embedded signature");
                }
            }
            else
            {
                Logger.Warning("Unable to verify installer - path: {0}, error: {1}", filePath, result);
            }

            return false;
        }
    }
}
