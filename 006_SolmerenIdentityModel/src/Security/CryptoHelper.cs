/*
 * Defines two signature descriptions that pair RSA keys with PKCS#1 v1.5 signing, one over SHA-384
 * and one over SHA-512 digests. Each constructor records the type names for the key, digest,
 * formatter and deformatter. CreateFormatter and CreateDeformatter wrap the given key and set the
 * matching hash name, so signing and verifying use the same digest.
 */
namespace Solmeren.IdentityModel.Security
{
    using System;
    using System.Security.Cryptography;

    public sealed class RSAPKCS1SHA384SignatureDescription : SignatureDescription
    {
        public RSAPKCS1SHA384SignatureDescription()
        {
            this.KeyAlgorithm = typeof(RSACryptoServiceProvider).FullName;
            // SignatureDescription.CreateDigest builds its hash object from this type name, so the
            // digest produced here must agree with the hash name set on the formatter and
            // deformatter below.
            this.DigestAlgorithm = typeof(SHA384Cng).FullName;
            this.FormatterAlgorithm = typeof(RSAPKCS1SignatureFormatter).FullName;
            this.DeformatterAlgorithm = typeof(RSAPKCS1SignatureDeformatter).FullName;
        }

        public override AsymmetricSignatureDeformatter CreateDeformatter(AsymmetricAlgorithm key)
        {
            if (key == null)
            {
                throw new ArgumentNullException("key");
            }

            var deformatter = new RSAPKCS1SignatureDeformatter(key);
            // The deformatter checks the signature against a SHA-384 digest; if this name differed
            // from the digest algorithm above, every verification would fail.
            deformatter.SetHashAlgorithm("SHA384");

            return deformatter;
        }

        public override AsymmetricSignatureFormatter CreateFormatter(AsymmetricAlgorithm key)
        {
            if (key == null)
            {
                throw new ArgumentNullException("key");
            }

            var formatter = new RSAPKCS1SignatureFormatter(key);
            // Signing and verifying must name the same hash, so this value matches the one set in
            // CreateDeformatter.
            formatter.SetHashAlgorithm("SHA384");

            return formatter;
        }
    }

    public sealed class RSAPKCS1SHA512SignatureDescription : SignatureDescription
    {
        public RSAPKCS1SHA512SignatureDescription()
        {
            this.KeyAlgorithm = typeof(RSACryptoServiceProvider).FullName;
            // Same layout as the SHA-384 description, with only the digest type changed to
            // SHA-512.
            this.DigestAlgorithm = typeof(SHA512Cng).FullName;
            this.FormatterAlgorithm = typeof(RSAPKCS1SignatureFormatter).FullName;
            this.DeformatterAlgorithm = typeof(RSAPKCS1SignatureDeformatter).FullName;
        }

        public override AsymmetricSignatureDeformatter CreateDeformatter(AsymmetricAlgorithm key)
        {
            if (key == null)
            {
                throw new ArgumentNullException("key");
            }

            var deformatter = new RSAPKCS1SignatureDeformatter(key);
            // Must stay "SHA512" to match the SHA512Cng digest named in the constructor.
            deformatter.SetHashAlgorithm("SHA512");

            return deformatter;
        }

        public override AsymmetricSignatureFormatter CreateFormatter(AsymmetricAlgorithm key)
        {
            if (key == null)
            {
                throw new ArgumentNullException("key");
            }

            var formatter = new RSAPKCS1SignatureFormatter(key);
            formatter.SetHashAlgorithm("SHA512");

            return formatter;
        }
    }
}
