/*
 * Represents a type 0x0002 artifact. It carries the issuer location as UTF-8 text rather than a
 * hash, so its length varies. It is either created from a location with a new handle or parsed
 * from bytes. ToByteArray rebuilds the layout, and ToString encodes it as base64.
 */
namespace Solmeren.IdentityModel.Protocols
{
    using System;
    using System.Diagnostics.Contracts;
    using System.Text;

    /// <summary>
    /// SAML 1.1 artifact type 0x0002: type code, 20-byte assertion handle, source location
    /// (the issuer URI, UTF-8).
    /// </summary>
    public class SamlArtifact2 : ISamlArtifact
    {
        public const int TypeCode = 0x0002;
        /// <summary>
        /// 2 + 20 = 22 fixed bytes come before the location text.
        /// </summary>
        private const int HeaderLength = 2 + SamlArtifact.HandleLength;

        private readonly byte[] assertionHandle;
        private readonly string sourceLocation;

        /// <summary>
        /// Creates a new artifact for the given source location with a fresh random handle.
        /// </summary>
        public SamlArtifact2(string sourceLocation)
        {
            Contract.Requires<ArgumentNullException>(sourceLocation != null, "sourceLocation");
            // An empty location is refused because the byte parser needs at least one location
            // byte.
            Contract.Requires<ArgumentException>(sourceLocation.Length > 0, "sourceLocation");

            this.sourceLocation = sourceLocation;
            this.assertionHandle = SamlArtifact.CreateHandle();
        }

        internal SamlArtifact2(byte[] artifact)
        {
            // The input needs more than 22 bytes, since exactly 22 would leave an empty location.
            // A 30-byte input gives an 8-byte location.
            if (artifact.Length <= HeaderLength)
            {
                throw new ArgumentException("SAML artifact of type 0x0002 has no source location.", "artifact");
            }

            this.assertionHandle = SamlArtifact.Slice(artifact, 2, SamlArtifact.HandleLength);
            // Encoding.UTF8 turns invalid byte sequences into replacement characters, so the bytes
            // rebuilt from such a location can differ from the input.
            this.sourceLocation = Encoding.UTF8.GetString(artifact, HeaderLength, artifact.Length - HeaderLength);
        }

        public string SourceLocation
        {
            get { return this.sourceLocation; }
        }

        public byte[] AssertionHandle
        {
            get { return (byte[])this.assertionHandle.Clone(); }
        }

        public byte[] ToByteArray()
        {
            byte[] location = Encoding.UTF8.GetBytes(this.sourceLocation);
            // A 19-character ASCII location gives 22 + 19 = 41 bytes. Non-ASCII characters take
            // more than one byte each.
            byte[] result = new byte[HeaderLength + location.Length];
            result[0] = (byte)(TypeCode >> 8);
            result[1] = (byte)TypeCode;
            Buffer.BlockCopy(this.assertionHandle, 0, result, 2, SamlArtifact.HandleLength);
            Buffer.BlockCopy(location, 0, result, HeaderLength, location.Length);
            return result;
        }

        public bool VerifyArtifact(string issuer)
        {
            // The match is exact, ordinal and case-sensitive. Because the location is never null,
            // a null issuer returns false.
            return String.Equals(this.sourceLocation, issuer, StringComparison.Ordinal);
        }

        public override string ToString()
        {
            return Convert.ToBase64String(this.ToByteArray());
        }
    }
}
