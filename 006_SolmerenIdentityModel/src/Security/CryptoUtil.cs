/*
 * Resolves XML signature, digest and encryption algorithm URIs into .NET crypto objects and WIF
 * credentials, and derives keys with P_SHA-1. InitializeDotNet registers CNG-backed SHA-384,
 * SHA-512 and AES-GCM types in the process-wide CryptoConfig table. It must run before the factory
 * methods if those URIs are to resolve to the registered types. GetHashAlgorithm,
 * GetSignatureFormatter and GetSignatureDeformatter all ask CryptoConfig first and fall back to
 * hard-coded switches; the signature fallbacks call MapAlgorithmToOidName to name the hash. The
 * Create overloads turn algorithm URIs into signing or encrypting credentials, and
 * GenerateDerivedKey builds a seed from label and nonce and hands it to the two CalculatePSHA1
 * overloads.
 */
namespace Solmeren.IdentityModel.Security
{
    using System;
    using System.Security.Cryptography;
    using Microsoft.IdentityModel.SecurityTokenService;
    using System.IdentityModel.Tokens;
    using Microsoft.IdentityModel;
    using System.Collections.Generic;
    using System.Security.Cryptography.X509Certificates;

    /// <summary>
    /// Holds no instance state; the only state its methods share is the CryptoConfig registry,
    /// which InitializeDotNet alters and the factory methods read.
    /// </summary>
    internal static class CryptoUtil
    {
        /// <summary>
        /// Short hash names as CryptoConfig and SetHashAlgorithm accept them; MapAlgorithmToOidName
        /// returns them and the GetHashAlgorithm fallback also accepts them as input.
        /// </summary>
        private const string SHAString = "SHA";
        private const string SHA1String = "SHA1";
        private const string SHA224String = "SHA224";
        private const string SHA256String = "SHA256";
        private const string SHA384String = "SHA384";
        private const string SHA512String = "SHA512";

        /// <summary>
        /// Registrations are process-wide and affect every later CreateFromName call. After a first
        /// call, the SHA-384 and SHA-512 URIs resolve to the CNG types, which fail both the null
        /// test and the default-type test. The GCM URIs are no longer null either, so a repeat call
        /// registers nothing.
        /// </summary>
        public static void InitializeDotNet()
        {
            object cryptoCfgResult;
            // Read once, so each test compares against the type CryptoConfig would pick by default
            // under the current policy: the CryptoServiceProvider class when only FIPS algorithms
            // are allowed, and the managed class otherwise.
            bool fipsAlgorithmPolicy = CryptoConfig.AllowOnlyFipsAlgorithms;

            // Add SHA384
            cryptoCfgResult = CryptoConfig.CreateFromName("http://www.w3.org/2001/04/xmldsig-more#sha384");
            // The mapping is replaced only when it is absent or still that default; a URI already
            // mapped to any other type is left as it is.
            if ((cryptoCfgResult == null || cryptoCfgResult.GetType() == (fipsAlgorithmPolicy ? typeof(SHA384CryptoServiceProvider) : typeof(SHA384Managed))))
            {
                CryptoConfig.AddAlgorithm(typeof(SHA384Cng), "http://www.w3.org/2001/04/xmldsig-more#sha384");
            }

            // Add SHA512
            cryptoCfgResult = CryptoConfig.CreateFromName("http://www.w3.org/2001/04/xmlenc#sha512");
            // Same rule as SHA-384: an absent or default mapping is replaced by SHA512Cng.
            if ((cryptoCfgResult == null || cryptoCfgResult.GetType() == (fipsAlgorithmPolicy ? typeof(SHA512CryptoServiceProvider) : typeof(SHA512Managed))))
            {
                CryptoConfig.AddAlgorithm(typeof(SHA512Cng), "http://www.w3.org/2001/04/xmlenc#sha512");
            }

            // Add GCM algorithms
            cryptoCfgResult = CryptoConfig.CreateFromName("http://www.w3.org/2009/xmlenc11#aes128-gcm");
            // Only a null lookup triggers registration for the GCM URIs, and all three key sizes
            // share the one AuthenticatedAesCng type.
            if (cryptoCfgResult == null)
            {
                CryptoConfig.AddAlgorithm(typeof(global::Security.Cryptography.AuthenticatedAesCng), "http://www.w3.org/2009/xmlenc11#aes128-gcm");
            }
            cryptoCfgResult = CryptoConfig.CreateFromName("http://www.w3.org/2009/xmlenc11#aes192-gcm");
            if (cryptoCfgResult == null)
            {
                CryptoConfig.AddAlgorithm(typeof(global::Security.Cryptography.AuthenticatedAesCng), "http://www.w3.org/2009/xmlenc11#aes192-gcm");
            }
            cryptoCfgResult = CryptoConfig.CreateFromName("http://www.w3.org/2009/xmlenc11#aes256-gcm");
            if (cryptoCfgResult == null)
            {
                CryptoConfig.AddAlgorithm(typeof(global::Security.Cryptography.AuthenticatedAesCng), "http://www.w3.org/2009/xmlenc11#aes256-gcm");
            }
        }

        /// <summary>
        /// Maps an algorithm string to an algorithm object name.
        /// </summary>
        /// <param name="algorithm">The algorithm whose object mapping is needed.</param>
        /// <returns>The mapping name from the incoming algorithm.</returns>
        public static string MapAlgorithmToOidName(string algorithm)
        {
            // Null yields null rather than throwing, so SetHashAlgorithm callers would receive
            // null for a null URI; any other unknown value throws below.
            if (algorithm == null)
            {
                return null;
            }

            // Signature URIs and digest URIs for the same hash map to one short name. For example,
            // rsa-sha256 and xmlenc#sha256 both give SHA256, which the formatter and deformatter
            // fallbacks pass to SetHashAlgorithm.
            switch (algorithm)
            {
                // Signature
                case "http://www.w3.org/2000/09/xmldsig#dsa-sha1":
                case "http://www.w3.org/2000/09/xmldsig#rsa-sha1":
                case "http://www.w3.org/2000/09/xmldsig#sha1":
                    return SHA1String;

                case "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256":
                case "http://www.w3.org/2001/04/xmlenc#sha256":
                case "http://www.w3.org/2009/xmldsig11#dsa-sha256":
                    return SHA256String;

                case "http://www.w3.org/2001/04/xmldsig-more#rsa-sha224":
                case "http://www.w3.org/2001/04/xmldsig-more#sha224":
                    return SHA224String;

                case "http://www.w3.org/2001/04/xmldsig-more#rsa-sha384":
                case "http://www.w3.org/2001/04/xmldsig-more#sha384":
                    return SHA384String;

                case "http://www.w3.org/2001/04/xmldsig-more#rsa-sha512":
                case "http://www.w3.org/2001/04/xmlenc#sha512":
                    return SHA512String;
            }
            // Reached for any non-null value without a case, an empty string included.
            throw new CryptographicException("UnsupportedAlgorithmForCryptoOperation");
        }

        /// <summary>
        /// Get a hash algorithm
        /// </summary>
        /// <param name="algorithm">The algorithm to use</param>
        public static HashAlgorithm GetHashAlgorithm(string algorithm)
        {
            HashAlgorithm hash;

            // An empty name is reported as ArgumentNullException, just like null.
            if (string.IsNullOrEmpty(algorithm))
            {
                throw new ArgumentNullException("algorithm");
            }

            // The CryptoConfig table, including anything InitializeDotNet registered, is consulted
            // first; the switch below runs only when it has no entry. CreateFromName builds a new
            // object on each call, so the returned hash belongs to the caller.
            object o = CryptoConfig.CreateFromName(algorithm);
            if (o == null)
            {
                // For SHA-256, SHA-384 and SHA-512, this picks the CryptoServiceProvider class
                // under a FIPS-only policy and the managed class otherwise; SHA-1 always gets the
                // CryptoServiceProvider class.
                bool fipsAlgorithmPolicy = CryptoConfig.AllowOnlyFipsAlgorithms;
                switch (algorithm)
                {
                    // Short names, digest URIs and signature URIs are all accepted, so a signature
                    // URI such as rsa-sha1 yields the hash that signature uses.
                    case SHAString:
                    case SHA1String:
                    case "http://www.w3.org/2000/09/xmldsig#sha1":
                    case "http://www.w3.org/2000/09/xmldsig#rsa-sha1":
                    case "http://www.w3.org/2000/09/xmldsig#dsa-sha1":
                        hash = new SHA1CryptoServiceProvider();
                        break;

                    case "http://www.w3.org/2001/04/xmlenc#sha256":
                    case "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256":
                    case "http://www.w3.org/2009/xmldsig11#dsa-sha256":
                    case SHA256String:
                        hash = (fipsAlgorithmPolicy ? (HashAlgorithm)new SHA256CryptoServiceProvider() : new SHA256Managed());
                        break;

                    case "http://www.w3.org/2001/04/xmldsig-more#sha384":
                    case "http://www.w3.org/2001/04/xmldsig-more#rsa-sha384":
                    case SHA384String:
                        hash = (fipsAlgorithmPolicy ? (HashAlgorithm)new SHA384CryptoServiceProvider() : new SHA384Managed());
                        break;

                    case "http://www.w3.org/2001/04/xmlenc#sha512":
                    case "http://www.w3.org/2001/04/xmldsig-more#rsa-sha512":
                    case SHA512String:
                        hash = (fipsAlgorithmPolicy ? (HashAlgorithm)new SHA512CryptoServiceProvider() : new SHA512Managed());
                        break;

                    // Any name not listed in the cases above throws.
                    default:
                        throw new CryptographicException("UnsupportedAlgorithmForCryptoOperation");
                }
            }
            else
            {
                // A registered signature URI may resolve to a SignatureDescription rather than a
                // hash; its CreateDigest supplies the digest that signature uses.
                SignatureDescription signatureDescription = o as SignatureDescription;
                if (signatureDescription != null)
                {
                    hash = signatureDescription.CreateDigest();
                }
                else
                {
                    HashAlgorithm h = o as HashAlgorithm;
                    if (h != null)
                    {
                        hash = h;
                    }
                    else
                    {
                        // A registered object that is neither kind, for instance a symmetric
                        // cipher, is rejected.
                        throw new CryptographicException("UnsupportedAlgorithmForCryptoOperation");
                    }
                }
            }

            return hash;
        }

        /// <summary>
        /// Get a signature formatter
        /// </summary>
        /// <param name="key">The key to use in operation</param>
        /// <param name="algorithm">The algorithm to use</param>
        public static AsymmetricSignatureFormatter GetSignatureFormatter(AsymmetricAlgorithm key, string algorithm)
        {
            // Both arguments are required; an empty algorithm string counts as missing.
            if (key == null)
            {
                throw new ArgumentNullException("key");
            }

            if (string.IsNullOrEmpty(algorithm))
            {
                throw new ArgumentNullException("algorithm");
            }

            AsymmetricSignatureFormatter asymmetricSignatureFormatter;
            // As in GetHashAlgorithm, the registry is tried first; the switch covers the RSA
            // PKCS#1 and DSA URIs only when no entry exists.
            object o = CryptoConfig.CreateFromName(algorithm);
            if (o == null)
            {
                switch (algorithm)
                {
                    case "http://www.w3.org/2000/09/xmldsig#rsa-sha1":
                    case "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256":
                    case "http://www.w3.org/2001/04/xmldsig-more#rsa-sha384":
                    case "http://www.w3.org/2001/04/xmldsig-more#rsa-sha512":
                        // The constructor binds the key, and MapAlgorithmToOidName turns, for
                        // example, rsa-sha384 into SHA384 for SetHashAlgorithm. CreateSignature
                        // then expects a hash made with that algorithm, such as the one
                        // GetHashAlgorithm returns for the same URI.
                        RSAPKCS1SignatureFormatter rsaFormatter = new RSAPKCS1SignatureFormatter(key);
                        rsaFormatter.SetHashAlgorithm(CryptoUtil.MapAlgorithmToOidName(algorithm));
                        asymmetricSignatureFormatter = rsaFormatter;
                        break;

                    case "http://www.w3.org/2000/09/xmldsig#dsa-sha1":
                    case "http://www.w3.org/2009/xmldsig11#dsa-sha256":
                        // The DSA URIs follow the same pattern, so dsa-sha256 sets the hash name
                        // SHA256.
                        DSASignatureFormatter dsaFormatter = new DSASignatureFormatter(key);
                        dsaFormatter.SetHashAlgorithm(CryptoUtil.MapAlgorithmToOidName(algorithm));
                        asymmetricSignatureFormatter = dsaFormatter;
                        break;

                    default:
                        throw new CryptographicException("UnsupportedAlgorithmForCryptoOperation");
                }
            }
            else
            {
                // A SignatureDescription builds a formatter that already holds the key and its
                // hash name.
                SignatureDescription signatureDescription = o as SignatureDescription;
                if (signatureDescription != null)
                {
                    asymmetricSignatureFormatter = signatureDescription.CreateFormatter(key);
                }
                else
                {
                    // A formatter registered directly under the URI still needs the key. SetKey
                    // may cast the key to the type the formatter expects; an InvalidCastException
                    // from it is rethrown as NotSupportedException, with the cast error kept as
                    // the inner exception.
                    AsymmetricSignatureFormatter f = o as AsymmetricSignatureFormatter;
                    if (f != null)
                    {
                        try
                        {
                            f.SetKey(key);
                        }
                        catch (InvalidCastException ice)
                        {
                            throw new NotSupportedException("AlgorithmAndKeyMisMatch", ice);
                        }

                        asymmetricSignatureFormatter = f;
                    }
                    else
                    {
                        throw new CryptographicException("UnsupportedAlgorithmForCryptoOperation");
                    }
                }
            }

            return asymmetricSignatureFormatter;
        }

        /// <summary>
        /// Get a signature deformatter for asymmetric key
        /// </summary>
        /// <param name="key">The key to use in operation</param>
        /// <param name="algorithm">The algorithm to use</param>
        public static AsymmetricSignatureDeformatter GetSignatureDeformatter(AsymmetricAlgorithm key, string algorithm)
        {
            // This is the verification counterpart of GetSignatureFormatter: it has the same
            // argument checks and the same registry-then-switch order. It returns a deformatter
            // whose VerifySignature expects a hash made with the matching algorithm.
            if (key == null)
            {
                throw new ArgumentNullException("key");
            }

            if (string.IsNullOrEmpty(algorithm))
            {
                throw new ArgumentNullException("algorithm");
            }

            AsymmetricSignatureDeformatter asymmetricSignatureDeformatter;
            // The registry is tried first; the switch below runs only when CreateFromName finds
            // nothing.
            object o = CryptoConfig.CreateFromName(algorithm);
            if (o == null)
            {
                switch (algorithm)
                {
                    case "http://www.w3.org/2000/09/xmldsig#rsa-sha1":
                    case "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256":
                    case "http://www.w3.org/2001/04/xmldsig-more#rsa-sha384":
                    case "http://www.w3.org/2001/04/xmldsig-more#rsa-sha512":
                        // MapAlgorithmToOidName supplies the short hash name, for example SHA512
                        // for rsa-sha512.
                        RSAPKCS1SignatureDeformatter rsaDeformatter = new RSAPKCS1SignatureDeformatter(key);
                        rsaDeformatter.SetHashAlgorithm(CryptoUtil.MapAlgorithmToOidName(algorithm));
                        asymmetricSignatureDeformatter = rsaDeformatter;
                        break;

                    case "http://www.w3.org/2000/09/xmldsig#dsa-sha1":
                    case "http://www.w3.org/2009/xmldsig11#dsa-sha256":
                        DSASignatureDeformatter dsaDeformatter = new DSASignatureDeformatter(key);
                        dsaDeformatter.SetHashAlgorithm(CryptoUtil.MapAlgorithmToOidName(algorithm));
                        asymmetricSignatureDeformatter = dsaDeformatter;
                        break;

                    default:
                        throw new CryptographicException("UnsupportedAlgorithmForCryptoOperation");
                }
            }
            else
            {
                // A SignatureDescription creates the deformatter already bound to the key.
                SignatureDescription signatureDescription = o as SignatureDescription;
                if (signatureDescription != null)
                {
                    asymmetricSignatureDeformatter = signatureDescription.CreateDeformatter(key);
                }
                else
                {
                    // A deformatter registered directly gets the key through SetKey, and a
                    // key-type cast failure is rethrown as NotSupportedException.
                    AsymmetricSignatureDeformatter f = o as AsymmetricSignatureDeformatter;
                    if (f != null)
                    {
                        try
                        {
                            f.SetKey(key);
                        }
                        catch (InvalidCastException ice)
                        {
                            throw new NotSupportedException("AlgorithmAndKeyMisMatch", ice);
                        }

                        asymmetricSignatureDeformatter = f;
                    }
                    else
                    {
                        throw new CryptographicException("UnsupportedAlgorithmForCryptoOperation");
                    }
                }
            }

            return asymmetricSignatureDeformatter;
        }

        /// <summary>
        /// Maps an RSA signature URI to the digest URI paired with it, for example rsa-sha384 to
        /// xmldsig-more#sha384. Only the four listed RSA URIs are known. DSA URIs, null and any
        /// other value reach default and throw NotSupportedException, because no case label matches
        /// a null string here.
        /// </summary>
        public static string GetSignatureDigestAlgorithm(string algorithm)
        {
            string digestAlgorithm = null;

            switch (algorithm)
            {

                case "http://www.w3.org/2000/09/xmldsig#rsa-sha1":
                    digestAlgorithm = "http://www.w3.org/2000/09/xmldsig#sha1";
                    break;
                case "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256":
                    digestAlgorithm = "http://www.w3.org/2001/04/xmlenc#sha256";
                    break;
                case "http://www.w3.org/2001/04/xmldsig-more#rsa-sha384":
                    digestAlgorithm = "http://www.w3.org/2001/04/xmldsig-more#sha384";
                    break;
                case "http://www.w3.org/2001/04/xmldsig-more#rsa-sha512":
                    digestAlgorithm = "http://www.w3.org/2001/04/xmlenc#sha512";
                    break;

                default:
                    throw new NotSupportedException("UnsupportedAlgorithmForCryptoOperation");
            }

            return digestAlgorithm;
        }

        /// <summary>
        /// Pairs a symmetric algorithm URI with its key size in bits and wraps the given
        /// credentials, as the key-wrapping credentials, in EncryptedKeyEncryptingCredentials. Null
        /// selects AES-256-CBC. An unrecognized URI returns null instead of throwing, so callers
        /// have to check the result.
        /// </summary>
        public static EncryptingCredentials Create(string encryptionAlgorithm, EncryptingCredentials encryptingCredentials)
        {
            if (encryptingCredentials == null)
            {
                throw new ArgumentNullException("encryptingCredentials");
            }

            int keySize;

            // The key size comes from the URI; for example, aes128-gcm gives 128, tripledes-cbc
            // gives 192 and camellia256-cbc gives 256.
            switch (encryptionAlgorithm)
            {
                case "http://www.w3.org/2001/04/xmlenc#tripledes-cbc":
                case "http://www.w3.org/2001/04/xmldsig-more#camellia192-cbc":
                    keySize = 192;
                    break;

                case "http://www.w3.org/2001/04/xmlenc#aes128-cbc":
                case "http://www.w3.org/2009/xmlenc11#aes128-gcm":
                case "http://www.w3.org/2001/04/xmldsig-more#camellia128-cbc":
                    keySize = 128;
                    break;
                case "http://www.w3.org/2001/04/xmlenc#aes192-cbc":
                case "http://www.w3.org/2009/xmlenc11#aes192-gcm":
                    keySize = 192;
                    break;

                case "http://www.w3.org/2001/04/xmlenc#aes256-cbc":
                case "http://www.w3.org/2009/xmlenc11#aes256-gcm":
                case "http://www.w3.org/2001/04/xmldsig-more#camellia256-cbc":
                    keySize = 256;
                    break;

                // Null is matched explicitly here, so it becomes AES-256-CBC rather than falling
                // through to default.
                case null:
                    encryptionAlgorithm = "http://www.w3.org/2001/04/xmlenc#aes256-cbc";
                    keySize = 256;
                    break;

                // Any other URI, an empty string included, returns null.
                default: 
                    return null;
            }

            return new EncryptedKeyEncryptingCredentials(encryptingCredentials, keySize, encryptionAlgorithm);
        }


        /// <summary>
        /// Builds X509 encrypting credentials whose key identifier is a clause of type T created
        /// from the certificate's token, so T decides how the certificate that wraps the key is
        /// identified.
        /// </summary>
        public static EncryptingCredentials Create<T>(X509Certificate2 encryptingCertificate, string keyWrapAlghorithm) where T : SecurityKeyIdentifierClause
        {
            if (encryptingCertificate == null)
            {
                throw new ArgumentNullException("encryptingCertificate");
            }

            // RSA-OAEP-MGF1P and RSA 1.5 pass through unchanged. Null and the XML Encryption 1.1
            // rsa-oaep URI are both rewritten to rsa-oaep-mgf1p. Anything else returns null before
            // any token is built.
            switch (keyWrapAlghorithm)
            {
                case "http://www.w3.org/2001/04/xmlenc#rsa-oaep-mgf1p":
                case "http://www.w3.org/2001/04/xmlenc#rsa-1_5":
                    break;

                case null:
                case "http://www.w3.org/2009/xmlenc11#rsa-oaep":
                    keyWrapAlghorithm = "http://www.w3.org/2001/04/xmlenc#rsa-oaep-mgf1p";
                    break;

                default:
                    return null;
            }

            // The token serves only to create the identifier clause; the credentials themselves
            // take the certificate directly.
            var encryptingToken = new X509SecurityToken(encryptingCertificate);
            var encryptingKeyIdentifierClause = (SecurityKeyIdentifierClause)encryptingToken.CreateKeyIdentifierClause<T>();
            var encryptingKeyIdentifier = new SecurityKeyIdentifier(encryptingKeyIdentifierClause);

            return new X509EncryptingCredentials(encryptingCertificate, encryptingKeyIdentifier, keyWrapAlghorithm);
        }

        /// <summary>
        /// Rebuilds signing credentials for a requested signature URI, pairing it with its digest
        /// URI and keeping the existing key and key identifier. An X509SigningCredentials input
        /// yields the same subtype, so its Certificate stays reachable.
        /// </summary>
        public static SigningCredentials Create(string signatureAlgorithm, SigningCredentials signingCredentials)
        {
            if (signingCredentials == null)
            {
                throw new ArgumentNullException("signingCredentials");
            }

            var x509SigningCredentials = signingCredentials as X509SigningCredentials;
            if (x509SigningCredentials != null)
            {
                // For example, rsa-sha256 gives signature rsa-sha256 with digest xmlenc#sha256,
                // built from the input's certificate and identifier.
                switch (signatureAlgorithm)
                {
                    case "http://www.w3.org/2000/09/xmldsig#rsa-sha1":
                        return new X509SigningCredentials(x509SigningCredentials.Certificate, x509SigningCredentials.SigningKeyIdentifier, "http://www.w3.org/2000/09/xmldsig#rsa-sha1", "http://www.w3.org/2000/09/xmldsig#sha1");

                    case "http://www.w3.org/2001/04/xmldsig-more#rsa-sha224":
                        return new X509SigningCredentials(x509SigningCredentials.Certificate, x509SigningCredentials.SigningKeyIdentifier, "http://www.w3.org/2001/04/xmldsig-more#rsa-sha224", "http://www.w3.org/2001/04/xmldsig-more#sha224");

                    case "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256":
                        return new X509SigningCredentials(x509SigningCredentials.Certificate, x509SigningCredentials.SigningKeyIdentifier, "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256", "http://www.w3.org/2001/04/xmlenc#sha256");

                    case "http://www.w3.org/2001/04/xmldsig-more#rsa-sha512":
                        return new X509SigningCredentials(x509SigningCredentials.Certificate, x509SigningCredentials.SigningKeyIdentifier, "http://www.w3.org/2001/04/xmldsig-more#rsa-sha512", "http://www.w3.org/2001/04/xmlenc#sha512");

                    case "http://www.w3.org/2001/04/xmldsig-more#rsa-ripemd160":
                        return new X509SigningCredentials(x509SigningCredentials.Certificate, x509SigningCredentials.SigningKeyIdentifier, "http://www.w3.org/2001/04/xmldsig-more#rsa-ripemd160", "http://www.w3.org/2001/04/xmlenc#ripemd160");
                }
            }
            else
            {
                // Non-X509 credentials are rebuilt from SigningKey and SigningKeyIdentifier with
                // the same URI pairs as in the branch above.
                switch (signatureAlgorithm)
                {
                    case "http://www.w3.org/2000/09/xmldsig#rsa-sha1":
                        return new SigningCredentials(signingCredentials.SigningKey, "http://www.w3.org/2000/09/xmldsig#rsa-sha1", "http://www.w3.org/2000/09/xmldsig#sha1", signingCredentials.SigningKeyIdentifier);

                    case "http://www.w3.org/2001/04/xmldsig-more#rsa-sha224":
                        return new SigningCredentials(signingCredentials.SigningKey, "http://www.w3.org/2001/04/xmldsig-more#rsa-sha224", "http://www.w3.org/2001/04/xmldsig-more#sha224", signingCredentials.SigningKeyIdentifier);

                    case "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256":
                        return new SigningCredentials(signingCredentials.SigningKey, "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256", "http://www.w3.org/2001/04/xmlenc#sha256", signingCredentials.SigningKeyIdentifier);

                    case "http://www.w3.org/2001/04/xmldsig-more#rsa-sha512":
                        return new SigningCredentials(signingCredentials.SigningKey, "http://www.w3.org/2001/04/xmldsig-more#rsa-sha512", "http://www.w3.org/2001/04/xmlenc#sha512", signingCredentials.SigningKeyIdentifier);

                    case "http://www.w3.org/2001/04/xmldsig-more#rsa-ripemd160":
                        return new SigningCredentials(signingCredentials.SigningKey, "http://www.w3.org/2001/04/xmldsig-more#rsa-ripemd160", "http://www.w3.org/2001/04/xmlenc#ripemd160", signingCredentials.SigningKeyIdentifier);
                }
            }

            // In either branch, null or any URI without a case returns the input instance
            // unchanged rather than throwing.
            return signingCredentials;
        }

        /// <summary>
        /// Creates X509 signing credentials from a bare certificate, with a key identifier clause
        /// of type T and a signature and digest URI pair chosen by signatureAlgorithm.
        /// </summary>
        public static X509SigningCredentials Create<T>(string signatureAlgorithm, X509Certificate2 signingCertificate) where T : SecurityKeyIdentifierClause
        {
            if (signingCertificate == null)
            {
                throw new ArgumentNullException("signingCertificate");
            }

            // The identifier is built before the algorithm is checked, so an unsupported URI
            // throws only after that work is done.
            var signingToken = new X509SecurityToken(signingCertificate);
            var signingKeyIdentifierClause = (SecurityKeyIdentifierClause)signingToken.CreateKeyIdentifierClause<T>();
            var signingKeyIdentifier = new SecurityKeyIdentifier(signingKeyIdentifierClause);

            switch (signatureAlgorithm)
            {
                // Null defaults to RSA-SHA1 with the SHA-1 digest, whereas Create(string,
                // SigningCredentials) leaves the credentials unchanged for null.
                case "http://www.w3.org/2000/09/xmldsig#rsa-sha1":
                case null:
                    return new X509SigningCredentials(signingCertificate, signingKeyIdentifier, "http://www.w3.org/2000/09/xmldsig#rsa-sha1", "http://www.w3.org/2000/09/xmldsig#sha1");

                case "http://www.w3.org/2001/04/xmldsig-more#rsa-sha224":
                    return new X509SigningCredentials(signingCertificate, signingKeyIdentifier, "http://www.w3.org/2001/04/xmldsig-more#rsa-sha224", "http://www.w3.org/2001/04/xmldsig-more#sha224");

                case "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256":
                    return new X509SigningCredentials(signingCertificate, signingKeyIdentifier, "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256", "http://www.w3.org/2001/04/xmlenc#sha256");

                case "http://www.w3.org/2001/04/xmldsig-more#rsa-sha512":
                    return new X509SigningCredentials(signingCertificate, signingKeyIdentifier, "http://www.w3.org/2001/04/xmldsig-more#rsa-sha512", "http://www.w3.org/2001/04/xmlenc#sha512");

                case "http://www.w3.org/2001/04/xmldsig-more#rsa-ripemd160":
                    return new X509SigningCredentials(signingCertificate, signingKeyIdentifier, "http://www.w3.org/2001/04/xmldsig-more#rsa-ripemd160", "http://www.w3.org/2001/04/xmlenc#ripemd160");

                // Unlike the other signing Create, this overload throws for unknown URIs.
                default:
                    throw new CryptographicException("UnsupportedAlgorithmForCryptoOperation");
            }
        }

        /// <summary>
        /// Derives derivedKeySize bits of key material from key, starting position bytes into the
        /// P_SHA-1 output, with a seed built from label and nonce in an order set by algorithm.
        /// Both sizes reach CalculatePSHA1 unchanged, so derivedKeySize is in bits and position is
        /// in bytes.
        /// </summary>
        public static byte[] GenerateDerivedKey(byte[] key, string algorithm, byte[] label, byte[] nonce, int derivedKeySize, int position)
        {
            if (key == null)
            {
                throw new ArgumentNullException("key");
            }

            if (string.IsNullOrEmpty(algorithm))
            {
                throw new ArgumentNullException("algorithm");
            }

            // Label and nonce may be empty arrays; only null is rejected.
            if (label == null)
            {
                throw new ArgumentNullException("label");
            }

            if (nonce == null)
            {
                throw new ArgumentNullException("nonce");
            }

            // Only zero and negative sizes are refused. CalculatePSHA1 rounds a size that is not a
            // multiple of 8 down to whole bytes, so 1 to 7 bits yield an empty array.
            if (derivedKeySize <= 0)
            {
                throw new ArgumentOutOfRangeException("derivedKeySize");
            }

            byte[] seed;
            // Both p_sha1 URIs seed with the label followed by the nonce; for example, a 3-byte
            // label and a 16-byte nonce give a 19-byte seed with the nonce at offset 3.
            switch (algorithm)
            {
                case "http://schemas.xmlsoap.org/ws/2005/02/sc/dk/p_sha1":
                case "http://docs.oasis-open.org/ws-sx/ws-secureconversation/200512/dk/p_sha1":
                    seed = new byte[label.Length + nonce.Length];
                    label.CopyTo(seed, 0);
                    nonce.CopyTo(seed, label.Length);
                    return CryptoUtil.CalculatePSHA1(key, seed, derivedKeySize, position);

                // The CK/HASH URI uses the reverse order, nonce first and then label, with the
                // same P_SHA-1 routine and the same secret.
                case "http://docs.oasis-open.org/ws-sx/ws-trust/200512/CK/HASH":
                    byte[] combinedNL = new byte[nonce.Length + label.Length];
                    nonce.CopyTo(combinedNL, 0);
                    label.CopyTo(combinedNL, nonce.Length);

                    return CryptoUtil.CalculatePSHA1(key, combinedNL, derivedKeySize, position);
            }

            // Unknown URIs throw InvalidOperationException here, not the CryptographicException
            // used by the other methods in this class.
            throw new InvalidOperationException("UnsupportedAlgorithmForCryptoOperation");
        }

        /// <summary>
        /// Returns sizeBits/8 bytes of the P_SHA-1 output starting at the given byte position.
        /// </summary>
        private static byte[] CalculatePSHA1(byte[] secret, byte[] seed, int sizeBits, int position)
        {
            // Position is a byte offset, so it is converted to bits and added to the request so
            // that the stream covers both parts. For example, sizeBits 256 and position 32 ask for
            // 512 bits, which is 64 bytes, and bytes 32 to 63 are returned.
            var stream = CalculatePSHA1(secret, seed, position * 8 + sizeBits);
            // Integer division drops any partial byte of sizeBits.
            var result = new byte[sizeBits / 8];
            Array.Copy(stream, position, result, 0, result.Length);
            return result;
        }

        /// <summary>
        /// Produces sizeBits/8 bytes of P_SHA-1 output. A(0) is the seed, and each round sets A(i)
        /// to the HMAC of A(i-1) under secret. It then appends the HMAC of A(i) followed by the
        /// seed, keeping only as many bytes of the last block as are still needed. The HMAC object
        /// is disposed when the using block ends.
        /// </summary>
        private static byte[] CalculatePSHA1(byte[] secret, byte[] seed, int sizeBits)
        {
            var sizeBytes = sizeBits/8;

            using (var hmac = new HMACSHA1() { Key = secret })
            {
                // a1 holds A(i) followed by the seed. Its length takes each A(i) to be one
                // HMAC-SHA1 output, 20 bytes (HashSize 160 / 8), so A(i) fills offsets 0 to 19 and
                // the seed starts at offset 20.
                var a1Length = hmac.HashSize/8 + seed.Length;
                var count = 0;
                var a = seed;
                var a1 = new byte[a1Length];
                byte[] key = null;
                var generateSource = new byte[sizeBytes];

                // Each round yields 20 bytes; for example, 64 bytes take four rounds, reaching 20,
                // 40 and 60, and then 4 bytes of the fourth block. A zero size skips the loop and
                // returns an empty array.
                while (count < sizeBytes)
                {
                    // Resets the HMAC state so that each ComputeHash starts fresh with the same
                    // key.
                    hmac.Initialize();
                    // a starts as the seed array itself and is then replaced by each new A(i); the
                    // seed array is only read, never written.
                    a = hmac.ComputeHash(a);
                    a.CopyTo(a1, 0);
                    seed.CopyTo(a1, hmac.HashSize/8);
                    key = hmac.ComputeHash(a1);

                    // Bytes are copied until sizeBytes is reached; the break ends the copying, and
                    // the while condition then ends the rounds.
                    for (int ix = 0; ix < key.Length; ix++)
                    {
                        if (count < sizeBytes)
                        {
                            generateSource[count] = key[ix];
                            count++;
                        }
                        else
                        {
                            break;
                        }
                    }
                }

                return generateSource;
            }
        }
    }
}
