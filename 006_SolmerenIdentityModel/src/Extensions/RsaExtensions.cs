/*
 * Derives a SHA-256 fingerprint of an RSA public key, optionally mixed with a caller-supplied
 * entropy string, and returns it as raw bytes or as Base64 text. All four methods end in the
 * two-argument GetKeyHash, and the overloads without entropy pass an empty string, so they hash
 * only the modulus followed by the exponent. Only public parameters are exported, so a key pair's
 * public and private halves give the same hash.
 */
namespace Solmeren.IdentityModel.Extensions {
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Diagnostics.Contracts;
    using System.Security.Cryptography;
    using System.Text;

    [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId="Rsa", Justification="Just name.")]
    public static class RsaExtensions {
        public static byte[] GetKeyHash(this RSA key) {
            Contract.Requires(key != null);
            Contract.Ensures(Contract.Result<byte[]>() != null);
            Contract.Ensures(Contract.Result<byte[]>().Length > 0);

            return GetKeyHash(key, String.Empty);
        }

        public static byte[] GetKeyHash(this RSA key, String entropy) {
            Contract.Requires(key != null);
            Contract.Requires(entropy != null);
            Contract.Ensures(Contract.Result<byte[]>() != null);
            Contract.Ensures(Contract.Result<byte[]>().Length > 0);

            byte[] data;
            int entropyLength = Encoding.UTF8.GetByteCount(entropy);
            // Passing false exports only the modulus and exponent, so a key that holds no private
            // part still works.
            RSAParameters rsaParams = key.ExportParameters(false);
            // The buffer holds the modulus, then the exponent, then the UTF-8 entropy. For
            // example, a 256-byte modulus, a 3-byte exponent and "solmeren" give 262 bytes.
            byte[] combo = new byte[rsaParams.Modulus.Length + rsaParams.Exponent.Length + entropyLength];
            int offset = 0;

            rsaParams.Modulus.CopyTo(combo, offset);
            offset += rsaParams.Modulus.Length;

            rsaParams.Exponent.CopyTo(combo, offset);
            offset += rsaParams.Exponent.Length;

            // GetBytes returns the number of bytes written, which equals entropyLength, so the
            // buffer ends exactly full.
            offset += Encoding.UTF8.GetBytes(entropy, 0, entropy.Length, combo, offset);

            using ( SHA256 sha = SHA256.Create() ) {
                // SHA-256 always yields 32 bytes, which meets the non-empty postcondition.
                data = sha.ComputeHash(combo);
            }

            Contract.Assume(data != null);

            return data;
        }

        public static string GetKeyHashString(this RSA key) {
            Contract.Requires(key != null);
            Contract.Ensures(!String.IsNullOrEmpty(Contract.Result<string>()));

            // A 32-byte hash encodes to 44 Base64 characters, so the string is never empty.
            string hash = Convert.ToBase64String(GetKeyHash(key, String.Empty));
            Contract.Assume(!String.IsNullOrEmpty(hash));
            return hash;
        }

        public static string GetKeyHashString(this RSA key, string entropy) {
            Contract.Requires(key != null);
            Contract.Requires(entropy != null);
            Contract.Ensures(!String.IsNullOrEmpty(Contract.Result<string>()));

            string hash = Convert.ToBase64String(GetKeyHash(key, entropy));
            Contract.Assume(!String.IsNullOrEmpty(hash));
            return hash;
        }
    }
}
