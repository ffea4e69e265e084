/*
 * Reads and builds the binary forms of SAML artifacts. A string is base64-decoded and passed to
 * the byte parser. That parser reads a two-byte big-endian type code and hands the whole array to
 * the matching artifact class, and each class checks its own length. The artifact constructors
 * also use the shared helpers here: a source id made by hashing the issuer, a random handle,
 * slicing, exact-length checks and a full-length byte comparison.
 */
namespace Solmeren.IdentityModel.Protocols
{
    using System;
    using System.Diagnostics.Contracts;
    using System.Security.Cryptography;
    using System.Text;

    /// <summary>
    /// Helpers shared by the SAML artifact types: parsing, source id and handle creation.
    /// </summary>
    public static class SamlArtifact
    {
        /// <summary>
        /// 20 bytes is the SHA-1 output size, which is what CreateSourceId returns.
        /// </summary>
        internal const int SourceIdLength = 20;
        internal const int HandleLength = 20;

        /// <summary>
        /// Reads an artifact from its base64 form.
        /// </summary>
        public static ISamlArtifact LoadSamlArtifactFromString(string artifact)
        {
            Contract.Requires<ArgumentNullException>(artifact != null, "artifact");

            byte[] data;
            try
            {
                data = Convert.FromBase64String(artifact);
            }
            catch (FormatException ex)
            {
                // The decode failure is reported as an argument error, with the original exception
                // kept as the inner exception.
                throw new ArgumentException("SAML artifact is not base64 encoded.", "artifact", ex);
            }

            return LoadSamlArtifactFromByteArray(data);
        }

        /// <summary>
        /// Reads an artifact from its binary form; the first two bytes are the type code.
        /// </summary>
        public static ISamlArtifact LoadSamlArtifactFromByteArray(byte[] artifact)
        {
            Contract.Requires<ArgumentNullException>(artifact != null, "artifact");

            // This checks only the two type-code bytes. Each artifact constructor checks the full
            // length.
            if (artifact.Length < 2)
            {
                throw new ArgumentException("SAML artifact is too short.", "artifact");
            }

            // The code is read big-endian, so the bytes 0x00 0x04 give 4 and select SamlArtifact4.
            int typeCode = (artifact[0] << 8) | artifact[1];
            switch (typeCode)
            {
                case SamlArtifact1.TypeCode:
                    return new SamlArtifact1(artifact);
                case SamlArtifact2.TypeCode:
                    return new SamlArtifact2(artifact);
                case SamlArtifact3.TypeCode:
                    return new SamlArtifact3(artifact);
                case SamlArtifact4.TypeCode:
                    return new SamlArtifact4(artifact);
                default:
                    // Any other code is rejected, including 0x0000. For example, bytes 0x00 0x05
                    // produce the message "0x0005".
                    throw new NotSupportedException(String.Format("SAML artifact type code 0x{0:X4} is not supported.", typeCode));
            }
        }

        /// <summary>
        /// The source id of an issuer: SHA-1 of its entity id (UTF-8).
        /// </summary>
        public static byte[] CreateSourceId(string issuer)
        {
            Contract.Requires<ArgumentNullException>(issuer != null, "issuer");

            using (SHA1 sha1 = SHA1.Create())
            {
                // The same issuer string always gives the same 20 bytes, so VerifyArtifact can
                // recompute the hash and compare. The comparison is case-sensitive because the
                // string is hashed as given.
                return sha1.ComputeHash(Encoding.UTF8.GetBytes(issuer));
            }
        }

        /// <summary>
        /// A new random message handle.
        /// </summary>
        public static byte[] CreateHandle()
        {
            byte[] handle = new byte[HandleLength];
            // The bytes come from the cryptographic generator rather than from System.Random.
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(handle);
            }

            return handle;
        }

        /// <summary>
        /// Returns true for the same reference, including both null. Returns false when only one is
        /// null or the lengths differ.
        /// </summary>
        public static bool ArraysEqual(byte[] a, byte[] b)
        {
            if (ReferenceEquals(a, b))
            {
                return true;
            }

            if (a == null || b == null || a.Length != b.Length)
            {
                return false;
            }

            // The XOR differences are gathered over every byte with no early exit, so the loop
            // count depends only on the length, not on where the bytes differ.
            int diff = 0;
            for (int i = 0; i < a.Length; i++)
            {
                diff |= a[i] ^ b[i];
            }

            return diff == 0;
        }

        /// <summary>
        /// Buffer.BlockCopy throws if offset plus length runs past the end of data. The callers
        /// check the length first.
        /// </summary>
        internal static byte[] Slice(byte[] data, int offset, int length)
        {
            byte[] result = new byte[length];
            Buffer.BlockCopy(data, offset, result, 0, length);
            return result;
        }

        /// <summary>
        /// The length must match exactly. For example, type 0x0001 expects 42 bytes, so a 43-byte
        /// input fails with "must be 42 bytes long".
        /// </summary>
        internal static void CheckLength(byte[] data, int length, int typeCode)
        {
            if (data.Length != length)
            {
                throw new ArgumentException(String.Format("SAML artifact of type 0x{0:X4} must be {1} bytes long.", typeCode, length), "artifact");
            }
        }
    }
}
