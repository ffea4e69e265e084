/*
 * Represents a SAML 2.0 type 0x0004 artifact, which adds a two-byte endpoint index before the
 * source id and handle. It is either created from an index and issuer with a new handle or parsed
 * from exactly 44 bytes. ToByteArray writes the same layout back, and ToString returns it as
 * base64. The array getters return copies.
 */
namespace Solmeren.IdentityModel.Protocols
{
    using System;
    using System.Diagnostics.Contracts;

    /// <summary>
    /// SAML 2.0 artifact type 0x0004: type code, 2-byte endpoint index, 20-byte source id,
    /// 20-byte message handle.
    /// </summary>
    public class SamlArtifact4 : ISamlArtifact
    {
        public const int TypeCode = 0x0004;
        /// <summary>
        /// 4 + 20 + 20 = 44 bytes: the type code, the endpoint index, the source id and the handle.
        /// </summary>
        private const int Length = 4 + SamlArtifact.SourceIdLength + SamlArtifact.HandleLength;

        private readonly int endpointIndex;
        private readonly byte[] sourceId;
        private readonly byte[] messageHandle;

        /// <summary>
        /// Creates a new artifact for the given issuer entity id with a fresh random handle.
        /// </summary>
        public SamlArtifact4(int endpointIndex, string issuer)
        {
            // The index must fit in the two bytes that ToByteArray writes, so its range is 0 to
            // 65535.
            Contract.Requires<ArgumentOutOfRangeException>(endpointIndex >= 0 && endpointIndex <= 0xFFFF, "endpointIndex");
            Contract.Requires<ArgumentNullException>(issuer != null, "issuer");

            this.endpointIndex = endpointIndex;
            this.sourceId = SamlArtifact.CreateSourceId(issuer);
            this.messageHandle = SamlArtifact.CreateHandle();
        }

        internal SamlArtifact4(byte[] artifact)
        {
            SamlArtifact.CheckLength(artifact, Length, TypeCode);
            // The index is read big-endian, so bytes 0x01 0x02 give 258. Any parsed value is
            // therefore between 0 and 65535.
            this.endpointIndex = (artifact[2] << 8) | artifact[3];
            this.sourceId = SamlArtifact.Slice(artifact, 4, SamlArtifact.SourceIdLength);
            this.messageHandle = SamlArtifact.Slice(artifact, 4 + SamlArtifact.SourceIdLength, SamlArtifact.HandleLength);
        }

        public int EndpointIndex
        {
            get { return this.endpointIndex; }
        }

        public byte[] SourceId
        {
            get { return (byte[])this.sourceId.Clone(); }
        }

        /// <summary>
        /// This returns a copy of the message handle, so changing the copy does not change the
        /// artifact.
        /// </summary>
        public byte[] AssertionHandle
        {
            get { return (byte[])this.messageHandle.Clone(); }
        }

        public byte[] ToByteArray()
        {
            byte[] result = new byte[Length];
            result[0] = (byte)(TypeCode >> 8);
            result[1] = (byte)TypeCode;
            // The high byte is written first, so 258 becomes 0x01 followed by 0x02, matching the
            // parser.
            result[2] = (byte)(this.endpointIndex >> 8);
            result[3] = (byte)this.endpointIndex;
            Buffer.BlockCopy(this.sourceId, 0, result, 4, SamlArtifact.SourceIdLength);
            Buffer.BlockCopy(this.messageHandle, 0, result, 4 + SamlArtifact.SourceIdLength, SamlArtifact.HandleLength);
            return result;
        }

        public bool VerifyArtifact(string issuer)
        {
            // A null issuer returns false. Any other issuer is hashed and compared with the stored
            // source id.
            return issuer != null && SamlArtifact.ArraysEqual(this.sourceId, SamlArtifact.CreateSourceId(issuer));
        }

        public override string ToString()
        {
            return Convert.ToBase64String(this.ToByteArray());
        }
    }
}
