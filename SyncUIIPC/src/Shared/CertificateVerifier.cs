using System;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Collections.Generic;

namespace Shared
{
    /// <summary>
    /// Both methods run the same sequence: file exists, platform trust check, reject secondary
    /// signatures, accept a pinned AlveDor key outright, otherwise require a chain through
    /// MicrosoftRoot2020PublicKey plus both EKUs on the signing cert.
    /// </summary>
    public sealed class CertificateVerifier
    {
        // Full public key of primary cert
        private const string AlveDorPublicKeyPrimary = "3082020A0282020100E1221B655922BEB635F95146E1A318DADE5CFEA7CEC305848A92C198AF35167784323A219489932F80C6C68FDB96744BE1C8C5C255A00E7C248514E09E50B2F6C165181833A579205FAC40148C11B27301FAD48554392922444DF2773304E7B861AC03B2AF813428A56F7ABC69727B509321CA0DEFB11897982E8AC78DA004AC0E575B6AEABB38074C4A8E06427AB2C85DA681B49F1E42D1E7512CECFA85FD69B12EC0B2915E062005B672B0EDA0F1356CE08FA8B753F84CFA438B95E97741C2728AD6B94734832718BC9B9B7B5BA07A292895A5956B755608095453874BB4E6C006B072124F05B28AE65BFA4E7B06FA3A2EFDE982F1FCA7401ECC1ECDF12745F0FAE06EA49D0CE3857305D85F334565E6EDB317D2FE8AD5B4AE90B7E2264BA9097B6B20696FE03AC7CFC2E9343BDFEB9986C67E8C1DACEB87B901884295240FFB63942EC4201EB31F12E569F2CB0780EC0F5463D1E3173F102ABB53C032565AB763C6647C8E40B92C76858BB072966954549343CFE33474A341A55B8395B73356D9341CDAEFA01A09D42115A1DE2B964DA43C4C8FF7B48417EB03E489BB9A6EE5CB8542D9ACE8D9999C0005A68B855D2D0DB792644AE5F783FB0080C0EA19B08C327984306ACB562796F363516BB951BC1D9163DD751E7D492E2FB2041F4AF1CD62DCA710623D239ED6B5B5146DEBEB3F2CD227F7875B5442D79F865DED34E50203010001";

        // Full public key of backup cert
        private const string AlveDorPublicKeyBackup = "3082018A0282018100A7470FB6EF34253710383A7B1CB78ACC1005343932758FB36FC7535ED9FFBE8A790C9E7D0A71E6FC4E57631C166F68089CC9A0E4BD13A57C5C910E11F0F3AA196F05C527A82D38A910D0F93BEB0171B6AFE6473F700F9F4B29982EF93D5CD26C40E8A34D4116916E5853B43F888410A866E2E6A3EFA14BAA6B3C3CD4008B1A718AD8989DD02CBB0ED2224BE77156C0944598A12A2662D993A7E8C0024971412CAE66323EF219952035F61DB13FF50E5F26A6A0905ACDF422F1893A5B1236AAD71E574D746786AF72B656FB6018370817E216CB3BB0DC3DDBCB996A50E42E17DF867B7AFCFC2720EB6192D3FD26EA68AE7ACC8FB86E1578ED0F747FCA75ECB8554ADEC4556226B6DF94487B3AB3F76DA6D702B6BF625338F7C06C8443E94C946DB26A42AED5A13CCF8D88BA02126CF7F17184EF0EF650BE266E9428FB42B6282E253D816E3C5A11706C54A9A0B2C6AAE59636FBECAF74A8AADF254D88941B6899BA86A54066CD20774355A273753C7A035BACE9B89D65EADDC7E7403ACB860C090203010001";

        // Public key of Microsoft root cert - 2020 Code Signing PCA G4  https://learn.microsoft.com/en-us/azure/trusted-signing/concept-best-signing-practices#microsoft-trust-enhancements
        private const string MicrosoftRoot2020PublicKey = "3082020A0282020100B3912A07830667FD9E9DE0C7C0B7A4E642047F0FA6DB5FFBD55AD745A0FB770BF080F3A66D5A4D7953D8A08684574520C7A254FBC7A2BF8AC76E35F3A215C42F4EE34A8596490DFFBE99D814F6BC2707EE429B2BF50B9206E4FD691365A89172F29884EB833D0EE4D771124821CB0DEDF64749B79BF9C9C717B6844FFFB8AC9AD773674985E386BD3740D02586D4DEB5C26D626AD5A978BC2D6F49F9E56C1414FD14C7D3651637DECB6EBC5E298DFD629B152CD605E6B9893233A362C7D7D6526708C42EF4562B9E0B87CCECA7B4A6AAEB05CD1957A53A0B04271C91679E2D622D2F1EBEDAC020CB0419CA33FB89BE98E272A07235BE79E19C836FE46D176F90F33D008675388ED0E0499ABBDBD3F830CAD55788684D72D3BF6D7F71D8FDBD0DAE926448B75B6F7926B5CD9B952184D1EF0F323D7B578CF345074C7CE05E180E35768B6D9ECB3674AB05F8E0735D3256946797250AC6353D9497E7C1448B80FDC1F8F47419E530F606FB21573E061C8B6B158627497B8293CA59E87547E83F38F4C75379A0B6B4E25C51EFBD5F38C113E6780C955A2EC5405928CC0F24C0ECBA0977239938A6B61CDAC7BA20B6D737D87F37AF08E33B71DB6E731B7D9972B0E486335974B516007B506DC68613DAFDC439823D24009A60DABA94C005512C34AC50991387BBB30580B24D30025CB826835DB46373EFAE23954F6028BE37D55BA50203010001";

        /*
        Microsoft Root ID - https://learn.microsoft.com/en-us/azure/trusted-signing/faq#what-types-of-intermediate-certificates-do-new-trusted-signing-enterprise-accounts-get
        Trusted Signing Subscriber EKU - https://learn.microsoft.com/en-us/azure/trusted-signing/how-to-signing-integrations#configure-your-builds-to-use-the-cryptography-apis-next-generation--cng-abstraction

        ** The Trusted Signing Subscriber Code Signing cert has the following info:
        Issued by: Microsoft ID Verified Code Signing PCA 2021 (Intermediate Certificate)
        has these Key Usage (KU) attributes: Digital Signature - https://learn.microsoft.com/en-us/azure/trusted-signing/how-to-signing-integrations#configure-your-builds-to-use-the-cryptography-apis-next-generation--cng-abstraction
        And these Enhanced Key Usage (EKU) attributes: Trusted Signing Subscriber EKU and Public Trust Identity Validation EKU
        */

        private const string BRISAVIO_SIGNING_SUBSCRIBER_EKU = "1.3.6.1.4.1.311.97.983877852.980922460.595172631.659317244";
        /// <summary>
        /// OIDs are compared as exact dotted strings, so a longer or shorter arc never matches.
        /// </summary>
        private const string PUBLIC_TRUST_IDENTITY_VALIDATION_EKU = "1.3.6.1.4.1.311.97.1.0";

        /// <summary>
        /// Returns true only on a pinned key match or a full chain-and-EKU pass; every failure is
        /// logged and yields false rather than throwing.
        /// </summary>
        public static bool VerifyEmbeddedSignature(string filePath)
        {
            Logger.Info($"Verifying embedded signature - path: '{filePath}'");
            // A missing file returns false before any native call is made.
            if (!System.IO.File.Exists(filePath))
            {
                Logger.Warning($"File does not exist - path: '{filePath}'");
                return false;
            }

            // The signature settings read below come from state filled by the WinVerifyTrustEx
            // call, so that call must come first inside this using.
            using (var wrapper = new Native.WinTrust.WinTrustDataWrapper(filePath))
            {
                var res = Native.WinTrust.NativeMethods.WinVerifyTrustEx(
                    // per MS docs, must pass invalid handle value when verifying a file
                    // https://docs.microsoft.com/en-us/windows/win32/api/wintrust/nf-wintrust-winverifytrustex
                    Native.WinTrust.INVALID_HANDLE_VALUE,
                    Native.WinTrust.WINTRUST_ACTION_GENERIC_VERIFY_V2,
                    wrapper.GetWinTrustData());

                // Any result other than Success skips every later check and returns false.
                if (res == Native.WinTrust.WinVerifyTrustResult.Success)
                {
                    // Check the counter signature and abort if we find multiple signatures, as they may be used as a workaround for the cert check.
                    var signingSettings = wrapper.GetSignatureSettings();
                    // One extra signature beyond the primary is enough to reject the file.
                    if (signingSettings.cSecondarySigs > 0)
                    {
                        Logger.Warning($"Too many signatures: {signingSettings.cSecondarySigs}");
                        return false;
                    }

                    try
                    {
                        // Loads the signer certificate from the file's embedded signature; an
                        // unsigned or unreadable file throws here and ends in the catch below.
                        using (var cert = new X509Certificate2(filePath)) 
                        {
                            string publicKey = cert.GetPublicKeyString();

                            // Either pinned key is accepted on its own, bypassing the chain and
                            // EKU checks entirely; keys are compared as the hex string
                            // GetPublicKeyString returns, so a constant must use exactly that
                            // form.
                            if (publicKey == AlveDorPublicKeyPrimary || publicKey == AlveDorPublicKeyBackup)
                            {
                                return true;
                            }

                            // The policy below ignores time validity and skips revocation, so an
                            // expired or revoked chain can still build successfully.
                            using (var chain = new X509Chain())
                            {
                                // Create a collection to hold the contents of embedded certificate in the signed file.
                                var certCollection = new X509Certificate2Collection();
                                try
                                {
                                    // An import failure is only logged; the chain can still build
                                    // from the machine stores without the embedded certificates.
                                    certCollection.Import(filePath);
                                    // Add the embedded certificates to the chain policy's extra store, which allows the chain to use them during verification.
                                    // This is necessary in order for other methods (i.e. Any and ContainsEkuOid) in subsequent steps to work.
                                    chain.ChainPolicy.ExtraStore.AddRange(certCollection);
                                }
                                catch (Exception importEx)
                                {
                                    Logger.Warning($"Failed to import embedded certificates: {importEx.Message}");
                                }

                                // Treat a timestamp signature error as less than fatal because that's handled elsewhere
                                chain.ChainPolicy.VerificationFlags = X509VerificationFlags.IgnoreNotTimeValid;
                                // Disable Revocation checking, since we likely don't have network access
                                chain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;

                                // NOTE: The certificate chain returned by X509Chain.ChainElements does not include the leaf cert; 
                                // Build() adds it to ChainElements at 0 index. this is causing subsequent attempts to append the bad cert to the chain to throw an exception. 
                                if (chain.Build(cert))
                                {
                                    // Chain checks out, but is it built from a known Microsoft root cert - which chains to 2020 Microsoft Code Signing PCA G4. 
                                    if (!chain.ChainElements.Cast<X509ChainElement>().Any(e => e.Certificate?.GetPublicKeyString() == MicrosoftRoot2020PublicKey))
                                    {
                                        // ChainElements includes the leaf at index 0, so the match
                                        // may be on any element from leaf to root.
                                        Logger.Warning($"No certificate in chain matches known Microsoft root");
                                        Logger.Warning($"Chain Policy Extra Store count: {chain.ChainPolicy.ExtraStore.Count}");
                                        return false;
                                    }

                                    // Certificate is signed with a known Microsoft root cert.
                                    // If validation passes up through here, we are confident we have an Authentic Microsoft Cert that qualifies for a Public Trust subscriber

                                    bool hasBrisaVioSigningSubscriberEKU = false;
                                    bool hasPublicTrustIdentityValidationEKU = false;

                                    // iterate through the extensions
                                    var extensionEnumerator = cert.Extensions.GetEnumerator();
                                    // Only the leaf certificate's EKU extensions are scanned;
                                    // intermediates' usages play no part.
                                    while (extensionEnumerator.MoveNext())
                                    {
                                        if (extensionEnumerator.Current is X509EnhancedKeyUsageExtension extEKU)
                                        {
                                            // Read extended key usage values by iterating through these.
                                            var enhancedKeyEnumerator = extEKU.EnhancedKeyUsages.GetEnumerator();

                                            while (enhancedKeyEnumerator.MoveNext())
                                            {
                                                var oidValue = enhancedKeyEnumerator.Current;

                                                if (oidValue.Value == BRISAVIO_SIGNING_SUBSCRIBER_EKU)
                                                {
                                                    hasBrisaVioSigningSubscriberEKU = true;
                                                }
                                                else if (oidValue.Value == PUBLIC_TRUST_IDENTITY_VALIDATION_EKU)
                                                {
                                                    hasPublicTrustIdentityValidationEKU = true;
                                                }
                                            }
                                        }
                                    }

                                    // Both missing EKUs are logged before deciding, so a cert
                                    // lacking both produces two warnings.
                                    if (!hasBrisaVioSigningSubscriberEKU)
                                    {
                                        Logger.Warning($"Cert does not contain Northwind Trusted Signing Subscriber EKU");
                                    }
                                    if (!hasPublicTrustIdentityValidationEKU)
                                    {
                                        Logger.Warning($"Cert does not contain Public Trust Identity Validation EKU");
                                    }

                                    // Do we have the expected EKU values?
                                    if (!hasBrisaVioSigningSubscriberEKU || !hasPublicTrustIdentityValidationEKU)
                                    {
                                        return false;
                                    }
                                    else
                                    {
                                        return true;
                                    }
                                }
                                else
                                {
                                    Logger.Warning($"Unable to verify certificate attributes using chain");
                                    return false;
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // Exceptions from certificate loading, chain building or extension reading
                        // land here, and the method falls through to return false.
                        Logger.LogException(Logger.LogLevel.warning, e, $"Failed to verify embedded signature");
                    }
                }
                else
                {
                    Logger.Warning($"Unable to verify installer - path: '{filePath}', error: {res}");
                }
            }

            return false;
        }

        /// <summary>
        /// Verifies the embedded signature and calls errorCallback with details when a check fails.
        /// </summary>
        public static bool VerifyEmbeddedSignatureWithErrorCallback(string filePath, Action<string> errorCallback)
        {
            // Same checks as VerifyEmbeddedSignature, but failures go to errorCallback instead of
            // the logger; a null callback makes failures silent since every call uses ?.Invoke.
            if (!System.IO.File.Exists(filePath))
            {
                errorCallback?.Invoke($"File does not exist: {filePath}");
                return false;
            }

            using (var wrapper = new Native.WinTrust.WinTrustDataWrapper(filePath))
            {
                var res = Native.WinTrust.NativeMethods.WinVerifyTrustEx(
                    // per MS docs, must pass invalid handle value when verifying a file
                    // https://docs.microsoft.com/en-us/windows/win32/api/wintrust/nf-wintrust-winverifytrustex
                    Native.WinTrust.INVALID_HANDLE_VALUE,
                    Native.WinTrust.WINTRUST_ACTION_GENERIC_VERIFY_V2,
                    wrapper.GetWinTrustData());

                if (res == Native.WinTrust.WinVerifyTrustResult.Success)
                {
                    // Check the counter signature and abort if we find multiple signatures, as they may be used as a workaround for the cert check.
                    var signingSettings = wrapper.GetSignatureSettings();
                    if (signingSettings.cSecondarySigs > 0)
                    {
                        errorCallback?.Invoke($"Too many signatures: {signingSettings.cSecondarySigs}");
                        return false;
                    }

                    try
                    {
                        using (var cert = new X509Certificate2(filePath))
                        {
                            string publicKey = cert.GetPublicKeyString();

                            if (publicKey == AlveDorPublicKeyPrimary || publicKey == AlveDorPublicKeyBackup)
                            {
                                return true;
                            }

                            using (var chain = new X509Chain())
                            {
                                // Create a collection to hold the contents of embedded certificate in the signed file.
                                var certCollection = new X509Certificate2Collection();
                                try
                                {
                                    certCollection.Import(filePath);
                                    // Add the embedded certificates to the chain policy's extra store, which allows the chain to use them during verification.
                                    // This is necessary in order for other methods (i.e. Any and ContainsEkuOid) in subsequent steps to work.
                                    chain.ChainPolicy.ExtraStore.AddRange(certCollection);

                                    // An empty extra store is reported but not fatal; the chain
                                    // build still runs against the machine stores.
                                    if (chain.ChainPolicy.ExtraStore.Count == 0)
                                    {
                                        errorCallback?.Invoke("No embedded certificates found to import into chain extra store");
                                    }
                                }
                                catch (Exception importEx)
                                {
                                    errorCallback?.Invoke($"Failed to import embedded certificates: {importEx.Message}");
                                }

                                // Treat a timestamp signature error as less than fatal because that's handled elsewhere
                                chain.ChainPolicy.VerificationFlags = X509VerificationFlags.IgnoreNotTimeValid;
                                // Disable Revocation checking, since we likely don't have network access
                                chain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;

                                // NOTE: The certificate chain returned by X509Chain.ChainElements does not include the leaf cert; 
                                // Build() adds it to ChainElements at 0 index. this is causing subsequent attempts to append the bad cert to the chain to throw an exception. 
                                if (!chain.Build(cert))
                                {
                                    // Each status entry triggers its own callback, so a single
                                    // failed build can report several messages.
                                    foreach (var status in chain.ChainStatus)
                                    {
                                        errorCallback?.Invoke($"Chain build status error: {status.Status} - {status.StatusInformation?.Trim()}");
                                    }
                                    return false;
                                }

                                // Chain checks out, but is it built from a known Microsoft root cert - which chains to 2020 Microsoft Code Signing PCA G4. 
                                if (chain.ChainElements is null || chain.ChainElements.Count < 1)
                                {
                                    // Returns false here before the root search below indexes into
                                    // the chain.
                                    errorCallback?.Invoke("Unable to verify certificate attributes using chain elements due to chain being null or empty.");
                                    return false;
                                }
                                else if (!chain.ChainElements.Cast<X509ChainElement>().Any(e => e.Certificate?.GetPublicKeyString() == MicrosoftRoot2020PublicKey))
                                {
                                    // The last element is the top of the built chain, so its
                                    // thumbprint and subject show which root was reached instead.
                                    X509Certificate2 certInformation = chain.ChainElements[chain.ChainElements.Count - 1].Certificate;

                                    if (certInformation is null)
                                    {
                                        errorCallback?.Invoke("Unable to retrieve certificate from chain elements. No topmost certificate found.");
                                    }
                                    else
                                    {
                                        errorCallback?.Invoke("No certificate in chain matches known Microsoft root. " + 
                                            $"- cnt: {chain.ChainElements.Count} " + 
                                            $"- extra store cnt: {chain.ChainPolicy.ExtraStore.Count} - " + 
                                            $"{certInformation?.Thumbprint} - {certInformation?.Subject}");
                                    }
                                    return false;
                                }

                                bool hasBrisaVioSigningSubscriberEKU = false;
                                bool hasPublicTrustIdentityValidationEKU = false;

                                // iterate through the extensions
                                var extensionEnumerator = cert.Extensions.GetEnumerator();
                                while (extensionEnumerator.MoveNext())
                                {
                                    if (extensionEnumerator.Current is X509EnhancedKeyUsageExtension extEKU)
                                    {
                                        // Read extended key usage values by iterating through these.
                                        var enhancedKeyEnumerator = extEKU.EnhancedKeyUsages.GetEnumerator();

                                        while (enhancedKeyEnumerator.MoveNext())
                                        {
                                            var oidValue = enhancedKeyEnumerator.Current;

                                            if (oidValue.Value == BRISAVIO_SIGNING_SUBSCRIBER_EKU)
                                            {
                                                hasBrisaVioSigningSubscriberEKU = true;
                                            }
                                            else if (oidValue.Value == PUBLIC_TRUST_IDENTITY_VALIDATION_EKU)
                                            {
                                                hasPublicTrustIdentityValidationEKU = true;
                                            }
                                        }
                                    }
                                }

                                // Both missing EKUs are reported, so the callback may fire twice
                                // before returning false.
                                if (!hasBrisaVioSigningSubscriberEKU)
                                {
                                    errorCallback?.Invoke($"Cert does not contain Northwind Trusted Signing Subscriber EKU");
                                }
                                if (!hasPublicTrustIdentityValidationEKU)
                                {
                                    errorCallback?.Invoke($"Cert does not contain Public Trust Identity Validation EKU");
                                }

                                // Do we have the expected EKU values?
                                if (!hasBrisaVioSigningSubscriberEKU || !hasPublicTrustIdentityValidationEKU)
                                {
                                    return false;
                                }
                                else
                                {
                                    return true;
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // Only the exception message is passed on; the stack trace is not
                        // reported.
                        errorCallback?.Invoke($"Failed to verify embedded signature: {e.Message}");
                    }
                }
                else
                {
                    errorCallback?.Invoke($"Unable to verify installer - error: {res.ToString()}, path: '{filePath}'");
                }
            }

            // Reached by the exception path and by non-success trust results.
            return false;
        }
    }
}
