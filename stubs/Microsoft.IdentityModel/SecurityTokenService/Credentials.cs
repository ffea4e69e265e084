// Stand-in for Windows Identity Foundation 3.5 (Microsoft.IdentityModel): EncryptingCredentials, EncryptedKeyEncryptingCredentials, X509EncryptingCredentials, X509SigningCredentials.
namespace Microsoft.IdentityModel.SecurityTokenService
{
    using System;
    using System.IdentityModel.Tokens;
    using System.Security.Cryptography;
    using System.Security.Cryptography.X509Certificates;

    public class EncryptingCredentials
    {
        public EncryptingCredentials()
        {
        }

        public EncryptingCredentials(SecurityKey key, SecurityKeyIdentifier keyIdentifier, string algorithm)
        {
            if (key == null) throw new ArgumentNullException("key");
            if (keyIdentifier == null) throw new ArgumentNullException("keyIdentifier");
            if (string.IsNullOrEmpty(algorithm)) throw new ArgumentNullException("algorithm");
            this.SecurityKey = key;
            this.SecurityKeyIdentifier = keyIdentifier;
            this.Algorithm = algorithm;
        }

        public string Algorithm { get; set; }
        public SecurityKey SecurityKey { get; set; }
        public SecurityKeyIdentifier SecurityKeyIdentifier { get; set; }
    }

    /// <summary>A fresh random symmetric key that encrypts the data, itself wrapped with the given credentials.</summary>
    public class EncryptedKeyEncryptingCredentials : EncryptingCredentials
    {
        public EncryptedKeyEncryptingCredentials(EncryptingCredentials wrappingCredentials, int keySizeInBits, string encryptionAlgorithm)
        {
            if (wrappingCredentials == null) throw new ArgumentNullException("wrappingCredentials");
            if (keySizeInBits <= 0 || keySizeInBits % 8 != 0) throw new ArgumentOutOfRangeException("keySizeInBits");
            var key = new byte[keySizeInBits / 8];
            using (var rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(key);
            }
            this.WrappingCredentials = wrappingCredentials;
            this.SecurityKey = new InMemorySymmetricSecurityKey(key);
            this.Algorithm = encryptionAlgorithm;
            byte[] wrappedKey = wrappingCredentials.SecurityKey.EncryptKey(wrappingCredentials.Algorithm, key);
            this.SecurityKeyIdentifier = new SecurityKeyIdentifier(new EncryptedKeyIdentifierClause(wrappedKey, wrappingCredentials.Algorithm, wrappingCredentials.SecurityKeyIdentifier));
        }

        public EncryptingCredentials WrappingCredentials { get; private set; }
    }

    public class X509EncryptingCredentials : EncryptingCredentials
    {
        public X509EncryptingCredentials(X509Certificate2 certificate)
            : this(certificate, new SecurityKeyIdentifier(new X509RawDataKeyIdentifierClause(certificate)))
        {
        }

        public X509EncryptingCredentials(X509Certificate2 certificate, SecurityKeyIdentifier keyIdentifier)
            : this(certificate, keyIdentifier, SecurityAlgorithms.RsaOaepKeyWrap)
        {
        }

        public X509EncryptingCredentials(X509Certificate2 certificate, SecurityKeyIdentifier keyIdentifier, string keyWrappingAlgorithm)
            : base(new X509AsymmetricSecurityKey(certificate), keyIdentifier, string.IsNullOrEmpty(keyWrappingAlgorithm) ? SecurityAlgorithms.RsaOaepKeyWrap : keyWrappingAlgorithm)
        {
            this.Certificate = certificate;
        }

        public X509Certificate2 Certificate { get; private set; }
    }

    public class X509SigningCredentials : SigningCredentials
    {
        public X509SigningCredentials(X509Certificate2 certificate)
            : this(certificate, new SecurityKeyIdentifier(new X509RawDataKeyIdentifierClause(certificate)))
        {
        }

        public X509SigningCredentials(X509Certificate2 certificate, SecurityKeyIdentifier signingKeyIdentifier)
            : this(certificate, signingKeyIdentifier, SecurityAlgorithms.RsaSha256Signature, SecurityAlgorithms.Sha256Digest)
        {
        }

        public X509SigningCredentials(X509Certificate2 certificate, string signatureAlgorithm, string digestAlgorithm)
            : this(certificate, new SecurityKeyIdentifier(new X509RawDataKeyIdentifierClause(certificate)), signatureAlgorithm, digestAlgorithm)
        {
        }

        public X509SigningCredentials(X509Certificate2 certificate, SecurityKeyIdentifier signingKeyIdentifier, string signatureAlgorithm, string digestAlgorithm)
            : base(new X509AsymmetricSecurityKey(certificate), signatureAlgorithm, digestAlgorithm, signingKeyIdentifier)
        {
            this.Certificate = certificate;
        }

        public X509Certificate2 Certificate { get; private set; }
    }
}
