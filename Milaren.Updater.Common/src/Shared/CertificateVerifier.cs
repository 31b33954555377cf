namespace Shared
{
    using Native.WinTrust;
    using System;
    using System.IO;
    using System.Linq;
    using System.Security.Cryptography.X509Certificates;

    /// <summary>
    /// Accepts a file only when WinVerifyTrust succeeds, there is exactly one signature, and the
    /// signing certificate either has a known public key or chains to the known root and carries
    /// both required EKUs. Every failure path returns false; none throws to the caller.
    /// </summary>
    public sealed class CertificateVerifier
    {
        // Primary and backup public keys of the signing certificate
        private const string MilarenCertPublicKeyPrimary = "3082020A0282020100E1221B655922BEB635F95146E1A318DADE5CFEA7CEC305848A92C198AF35167784323A219489932F80C6C68FDB96744BE1C8C5C255A00E7C248514E09E50B2F6C165181833A579205FAC40148C11B27301FAD48554392922444DF2773304E7B861AC03B2AF813428A56F7ABC69727B509321CA0DEFB11897982E8AC78DA004AC0E575B6AEABB38074C4A8E06427AB2C85DA681B49F1E42D1E7512CECFA85FD69B12EC0B2915E062005B672B0EDA0F1356CE08FA8B753F84CFA438B95E97741C2728AD6B94734832718BC9B9B7B5BA07A292895A5956B755608095453874BB4E6C006B072124F05B28AE65BFA4E7B06FA3A2EFDE982F1FCA7401ECC1ECDF12745F0FAE06EA49D0CE3857305D85F334565E6EDB317D2FE8AD5B4AE90B7E2264BA9097B6B20696FE03AC7CFC2E9343BDFEB9986C67E8C1DACEB87B901884295240FFB63942EC4201EB31F12E569F2CB0780EC0F5463D1E3173F102ABB53C032565AB763C6647C8E40B92C76858BB072966954549343CFE33474A341A55B8395B73356D9341CDAEFA01A09D42115A1DE2B964DA43C4C8FF7B48417EB03E489BB9A6EE5CB8542D9ACE8D9999C0005A68B855D2D0DB792644AE5F783FB0080C0EA19B08C327984306ACB562796F363516BB951BC1D9163DD751E7D492E2FB2041F4AF1CD62DCA710623D239ED6B5B5146DEBEB3F2CD227F7875B5442D79F865DED34E50203010001";

        private const string MilarenCertPublicKeyBackup = "3082018A0282018100A7470FB6EF34253710383A7B1CB78ACC1005343932758FB36FC7535ED9FFBE8A790C9E7D0A71E6FC4E57631C166F68089CC9A0E4BD13A57C5C910E11F0F3AA196F05C527A82D38A910D0F93BEB0171B6AFE6473F700F9F4B29982EF93D5CD26C40E8A34D4116916E5853B43F888410A866E2E6A3EFA14BAA6B3C3CD4008B1A718AD8989DD02CBB0ED2224BE77156C0944598A12A2662D993A7E8C0024971412CAE66323EF219952035F61DB13FF50E5F26A6A0905ACDF422F1893A5B1236AAD71E574D746786AF72B656FB6018370817E216CB3BB0DC3DDBCB996A50E42E17DF867B7AFCFC2720EB6192D3FD26EA68AE7ACC8FB86E1578ED0F747FCA75ECB8554ADEC4556226B6DF94487B3AB3F76DA6D702B6BF625338F7C06C8443E94C946DB26A42AED5A13CCF8D88BA02126CF7F17184EF0EF650BE266E9428FB42B6282E253D816E3C5A11706C54A9A0B2C6AAE59636FBECAF74A8AADF254D88941B6899BA86A54066CD20774355A273753C7A035BACE9B89D65EADDC7E7403ACB860C090203010001";

        // Public key of certificate in chain that matches against our root of trust in execution environment
        private const string MicrosoftRoot2020PublicKey = "3082020A0282020100B3912A07830667FD9E9DE0C7C0B7A4E642047F0FA6DB5FFBD55AD745A0FB770BF080F3A66D5A4D7953D8A08684574520C7A254FBC7A2BF8AC76E35F3A215C42F4EE34A8596490DFFBE99D814F6BC2707EE429B2BF50B9206E4FD691365A89172F29884EB833D0EE4D771124821CB0DEDF64749B79BF9C9C717B6844FFFB8AC9AD773674985E386BD3740D02586D4DEB5C26D626AD5A978BC2D6F49F9E56C1414FD14C7D3651637DECB6EBC5E298DFD629B152CD605E6B9893233A362C7D7D6526708C42EF4562B9E0B87CCECA7B4A6AAEB05CD1957A53A0B04271C91679E2D622D2F1EBEDAC020CB0419CA33FB89BE98E272A07235BE79E19C836FE46D176F90F33D008675388ED0E0499ABBDBD3F830CAD55788684D72D3BF6D7F71D8FDBD0DAE926448B75B6F7926B5CD9B952184D1EF0F323D7B578CF345074C7CE05E180E35768B6D9ECB3674AB05F8E0735D3256946797250AC6353D9497E7C1448B80FDC1F8F47419E530F606FB21573E061C8B6B158627497B8293CA59E87547E83F38F4C75379A0B6B4E25C51EFBD5F38C113E6780C955A2EC5405928CC0F24C0ECBA0977239938A6B61CDAC7BA20B6D737D87F37AF08E33B71DB6E731B7D9972B0E486335974B516007B506DC68613DAFDC439823D24009A60DABA94C005512C34AC50991387BBB30580B24D30025CB826835DB46373EFAE23954F6028BE37D55BA50203010001";

        // Subscriber certificates for code signing carry this EKU
        const string MILAREN_TRUSTED_SIGNING_SUBSCRIBER_EKU = "1.3.6.1.4.1.311.97.983877852.980922460.595172631.659317244";

        // EKU for subscriber certificates whose identity is validated
        const string PUBLIC_TRUST_IDENTITY_VALIDATION_EKU = "1.3.6.1.4.1.311.97.1.0";

        /// <summary>
        /// Verifies the embedded signature of the specified file <paramref name="filePath"/>.
        /// </summary>
        /// <param name="filePath">Path to the file.</param>
        /// <returns>Returns true if file has been verified, false otherwise.</returns>
        public static bool VerifyEmbeddedSignature(string filePath)
        {
            Logger.Info($"Verifying embedded signature - path: '{filePath}'");

            if (!File.Exists(filePath))
            {
                Logger.Warning($"File does not exist - path: '{filePath}'");
                return false;
            }

            using (var data = new WinTrustDataWrapper(filePath))
            {
                WinVerifyTrustResult result = NativeMethods.WinVerifyTrustEx(
                    WinTrust.INVALID_HANDLE_VALUE,
                    WinTrust.WINTRUST_ACTION_GENERIC_VERIFY_V2,
                    data.GetWinTrustData());

                if (result == WinVerifyTrustResult.Success)
                {
                    WINTRUST_SIGNATURE_SETTINGS settings = data.GetSignatureSettings();
                    // WinVerifyTrust can succeed while the file also carries further signatures;
                    // the file is rejected if there is more than one signature, so that exactly
                    // one signature is ever trusted.
                    if (settings.cSecondarySigs > 0)
                    {
                        Logger.Warning($"Too many signatures: {settings.cSecondarySigs}");
                        return false;
                    }

                    // Verify subordinate certificate attributes
                    try
                    {
                        // Load certificate from the file
                        using (var installerCert = new X509Certificate2(filePath))
                        {
                            // Directly compare public keys of installer certificate and known signing certificates.
                            string publicKey = installerCert.GetPublicKeyString();
                            // A known key match returns before any chain, root or EKU check, so a
                            // certificate with one of these keys is accepted even when it is
                            // expired or lacks the EKUs.
                            if (MilarenCertPublicKeyPrimary == publicKey || MilarenCertPublicKeyBackup == publicKey)
                            {
                                return true;
                            }

                            using (X509Chain chain = new X509Chain())
                            {
                                // Populate the extraStore with certificates contained in the chain
                                // This should help resolving untrusted chains if the client isn't
                                // able to resolve it locally
                                var chainContainedCertificates = new X509Certificate2Collection();
                                try
                                {
                                    // Import reads the certificates embedded in the file's
                                    // signature. A failure is only logged, because the chain may
                                    // still build from the local stores.
                                    chainContainedCertificates.Import(filePath);
                                    chain.ChainPolicy.ExtraStore.AddRange(chainContainedCertificates);
                                }
                                catch (Exception certEx)
                                {
                                    Logger.Warning("Failed to import embedded certificates: " + certEx.Message);
                                }

                                // ignore certificate time validity
                                chain.ChainPolicy.VerificationFlags = X509VerificationFlags.IgnoreNotTimeValid;

                                // no online revocation check
                                chain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;


                                // Unlike the callback variant, any chain build failure here is
                                // final, including an untrusted root, so a machine lacking the
                                // known root in its store rejects the file.
                                if (chain.Build(installerCert))
                                {
                                    // Check we have one of our well-known Microsoft root certificate public keys in chain
                                    if (!chain.ChainElements.Cast<X509ChainElement>().Any(e => e.Certificate?.GetPublicKeyString() == MicrosoftRoot2020PublicKey))
                                    {
                                        Logger.Warning("No certificate in chain matches known Microsoft root");
                                        Logger.Warning($"Chain Policy Extra Store count: {chain.ChainPolicy.ExtraStore.Count}");
                                        return false;
                                    }

                                    // Go through each extension in the certificate, to ensure it contains correct EKU
                                    bool foundMilarenEKU = false;
                                    bool foundPublicTrustIdentityValidationEKU = false;
                                    foreach (X509Extension extension in installerCert.Extensions)
                                    {
                                        if (extension is X509EnhancedKeyUsageExtension eku)
                                        {
                                            // Go through each Ekus, and check for the correct OID
                                            foreach (var oid in eku.EnhancedKeyUsages)
                                            {
                                                // The two OIDs are distinct, so a single OID can set
                                                // at most one flag; both must be found, in the same
                                                // extension or in separate ones.
                                                if (oid.Value == MILAREN_TRUSTED_SIGNING_SUBSCRIBER_EKU)
                                                {
                                                    foundMilarenEKU = true;
                                                }
                                                else if (oid.Value == PUBLIC_TRUST_IDENTITY_VALIDATION_EKU)
                                                {
                                                    foundPublicTrustIdentityValidationEKU = true;
                                                }
                                            }
                                        }
                                    }

                                    if (!foundMilarenEKU)
                                    {
                                        Logger.Warning($"Cert does not contain Examplesoft Trusted Signing Subscriber EKU");
                                    }
                                    if (!foundPublicTrustIdentityValidationEKU)
                                    {
                                        Logger.Warning($"Cert does not contain Public Trust Identity Validation EKU");
                                    }
                                    // Both EKUs are required; each missing one is logged first so
                                    // that one call reports every cause.
                                    if (!foundMilarenEKU || !foundPublicTrustIdentityValidationEKU)
                                    {
                                        return false;
                                    }

                                    // If we've reached here, the chain is built and the embedded certificate
                                    // reports correct EKUs, which means this certificate is good to use
                                    return true;
                                }
                                else
                                {
                                    Logger.Warning($"Unable to verify certificate attributes using chain");
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Exceptions from loading the certificate or from chain building end in
                        // false here rather than reaching the caller.
                        Logger.LogException(Logger.LogLevel.Error, ex, "Failed to verify embedded signature");
                    }
                }
                else
                {
                    Logger.Warning($"Unable to verify installer - path: '{filePath}', error: {result}");
                }
            }
            return false;
        }

        /// <summary>
        /// Verifies the embedded signature of the specified file <paramref name="filePath"/> with
        /// a given error callback.
        /// </summary>
        /// <param name="filePath">Path to the file.</param>
        /// <param name="errorCallback">A callback to handle error messages/exceptions.</param>
        /// <returns>Returns true if file has been verified, false otherwise.</returns>
        public static bool VerifyEmbeddedSignatureWithErrorCallback(string filePath, Action<string> errorCallback)
        {
            if (!File.Exists(filePath))
            {
                // A null callback is allowed throughout; errors are then silently dropped and only
                // the result remains.
                errorCallback?.Invoke($"File does not exist: {filePath}");
                return false;
            }

            using (var data = new WinTrustDataWrapper(filePath))
            {
                WinVerifyTrustResult result = NativeMethods.WinVerifyTrustEx(
                    WinTrust.INVALID_HANDLE_VALUE,
                    WinTrust.WINTRUST_ACTION_GENERIC_VERIFY_V2,
                    data.GetWinTrustData());

                if (result == WinVerifyTrustResult.Success)
                {
                    WINTRUST_SIGNATURE_SETTINGS settings = data.GetSignatureSettings();
                    // Any additional signature rejects the file, even when the primary signature
                    // is valid.
                    if (settings.cSecondarySigs > 0)
                    {
                        errorCallback?.Invoke($"Too many signatures: {settings.cSecondarySigs}");
                        return false;
                    }

                    // Verify subordinate certificate attributes
                    try
                    {
                        // Load certificate from the file
                        using (var installerCert = new X509Certificate2(filePath))
                        {
                            // Directly compare public keys of installer certificate and known signing certificates.
                            string publicKey = installerCert.GetPublicKeyString();
                            // A known key match short-circuits every later check, as in the
                            // logging variant.
                            if (MilarenCertPublicKeyPrimary == publicKey || MilarenCertPublicKeyBackup == publicKey)
                            {
                                return true;
                            }

                            using (X509Chain chain = new X509Chain())
                            {
                                // Populate the extraStore with certificates contained in the chain
                                // This should help resolving untrusted chains if the client isn't
                                // able to resolve it locally
                                var chainContainedCertificates = new X509Certificate2Collection();
                                try
                                {
                                    chainContainedCertificates.Import(filePath);
                                    chain.ChainPolicy.ExtraStore.AddRange(chainContainedCertificates);
                                    // An empty extra store is reported but does not stop
                                    // verification; the local stores may still complete the chain.
                                    if (chain.ChainPolicy.ExtraStore.Count == 0)
                                    {
                                        errorCallback?.Invoke("No embedded certificates found to import into chain extra store");
                                    }
                                }
                                catch (Exception certEx)
                                {
                                    errorCallback?.Invoke($"Failed to import embedded certificates: {certEx.Message}");
                                }

                                // ignore certificate time validity
                                chain.ChainPolicy.VerificationFlags = X509VerificationFlags.IgnoreNotTimeValid;

                                // no online revocation check
                                chain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;

                                // Build returns false whenever any status flag is set, so success
                                // alone cannot be relied on; the status list is inspected below to
                                // decide which failures are tolerated.
                                bool chainBuilt = chain.Build(installerCert);

                                if (!chainBuilt)
                                {
                                    // Capture build errors and report with error callback, so the caller
                                    // is aware that the cert was probably untrusted
                                    foreach (X509ChainStatus chainStatus in chain.ChainStatus)
                                    {
                                        errorCallback?.Invoke($"Chain build status error: {chainStatus.Status} - {chainStatus.StatusInformation?.Trim()}");
                                    }

                                    // Only an untrusted root is tolerated here; it is checked against our known root below
                                    if (chain.ChainStatus.Any(s => s.Status != X509ChainStatusFlags.NoError && s.Status != X509ChainStatusFlags.UntrustedRoot))
                                    {
                                        return false;
                                    }
                                }

                                // If chain elements are not available, bail out
                                if (chain.ChainElements == null || chain.ChainElements.Count < 1)
                                {
                                    errorCallback?.Invoke("Unable to verify certificate attributes using chain elements due to chain being null or empty.");
                                    return false;
                                }

                                // Check if our known root certificate in chain, as execution environment
                                // may not consider it trusted
                                if (!chain.ChainElements.Cast<X509ChainElement>().Any(e => e.Certificate?.GetPublicKeyString() == MicrosoftRoot2020PublicKey))
                                {
                                    // Retrieve topmost certificate from chain
                                    X509ChainElement lastChainElement = chain.ChainElements[chain.ChainElements.Count - 1];
                                    X509Certificate2 certificate = lastChainElement.Certificate;
                                    if (certificate == null)
                                    {
                                        errorCallback?.Invoke("Unable to retrieve certificate from chain elements. No topmost certificate found.");
                                    }
                                    else
                                    {
                                        errorCallback?.Invoke(
                                            $"No certificate in chain matches known Microsoft root. " +
                                            $"- cnt: {chain.ChainElements.Count} - extra store cnt: {chain.ChainPolicy.ExtraStore.Count} - {certificate?.Thumbprint} - {certificate?.Subject}");
                                    }

                                    return false;
                                }

                                // Go through each extension in the certificate, to ensure it contains correct EKU
                                bool foundMilarenEKU = false;
                                bool foundPublicTrustIdentityValidationEKU = false;
                                foreach (X509Extension extension in installerCert.Extensions)
                                {
                                    if (extension is X509EnhancedKeyUsageExtension eku)
                                    {
                                        // Go through each Ekus, and check for the correct OID
                                        foreach (var oid in eku.EnhancedKeyUsages)
                                        {
                                            if (oid.Value == MILAREN_TRUSTED_SIGNING_SUBSCRIBER_EKU)
                                            {
                                                foundMilarenEKU = true;
                                            }
                                            else if (oid.Value == PUBLIC_TRUST_IDENTITY_VALIDATION_EKU)
                                            {
                                                foundPublicTrustIdentityValidationEKU = true;
                                            }
                                        }
                                    }
                                }

                                if (!foundMilarenEKU)
                                {
                                    errorCallback?.Invoke($"Cert does not contain Examplesoft Trusted Signing Subscriber EKU");
                                }
                                if (!foundPublicTrustIdentityValidationEKU)
                                {
                                    errorCallback?.Invoke($"Cert does not contain Public Trust Identity Validation EKU");
                                }
                                // Both missing EKUs are reported before rejecting, so the caller
                                // sees every cause at once.
                                if (!foundMilarenEKU || !foundPublicTrustIdentityValidationEKU)
                                {
                                    return false;
                                }

                                // If we've reached here, the chain contains our known root and the embedded certificate
                                // reports correct EKUs, which means this certificate is good to use
                                return true;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Only the message reaches the callback; the stack trace is dropped.
                        errorCallback?.Invoke($"Failed to verify embedded signature: {ex.Message}");
                    }
                }
                else
                {
                    errorCallback?.Invoke($"Unable to verify installer - error: {result.ToString()}, path: '{filePath}'");
                }
            }
            return false;
        }
    }
}
