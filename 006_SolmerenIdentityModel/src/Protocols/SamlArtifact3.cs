/*
 * Represents a type 0x0003 artifact, either created from an issuer with a new handle or parsed
 * from exactly 42 bytes. Apart from the type code, it is laid out and handled like type 0x0001.
 * The getters return copies of the stored arrays.
 */
namespace Solmeren.IdentityModel.Protocols
{
    using System;
    using System.Diagnostics.Contracts;

    /// <summary>
    /// Artifact type 0x0003: type code, 20-byte source id, 20-byte message handle (same layout as type 0x0001).
    /// </summary>
    public class SamlArtifact3 : ISamlArtifact
    {
        public const int TypeCode = 0x0003;
        /// <summary>
        /// 2 + 20 + 20 = 42 bytes.
        /// </summary>
        private const int Length = 2 + SamlArtifact.SourceIdLength + SamlArtifact.HandleLength;

        private readonly byte[] sourceId;
        private readonly byte[] assertionHandle;

        /// <summary>
        /// Creates a new artifact for the given issuer with a fresh random handle.
        /// </summary>
        public SamlArtifact3(string issuer)
        {
            Contract.Requires<ArgumentNullException>(issuer != null, "issuer");

            // The issuer is kept only as its SHA-1 hash, which VerifyArtifact recomputes to
            // compare.
            this.sourceId = SamlArtifact.CreateSourceId(issuer);
            this.assertionHandle = SamlArtifact.CreateHandle();
        }

        internal SamlArtifact3(byte[] artifact)
        {
            // The exact length is checked first, so both slices stay inside the array.
            SamlArtifact.CheckLength(artifact, Length, TypeCode);
            this.sourceId = SamlArtifact.Slice(artifact, 2, SamlArtifact.SourceIdLength);
            this.assertionHandle = SamlArtifact.Slice(artifact, 2 + SamlArtifact.SourceIdLength, SamlArtifact.HandleLength);
        }

        public byte[] SourceId
        {
            get { return (byte[])this.sourceId.Clone(); }
        }

        public byte[] AssertionHandle
        {
            get { return (byte[])this.assertionHandle.Clone(); }
        }

        public byte[] ToByteArray()
        {
            byte[] result = new byte[Length];
            // The type code is written big-endian, giving bytes 0x00 and 0x03.
            result[0] = (byte)(TypeCode >> 8);
            result[1] = (byte)TypeCode;
            Buffer.BlockCopy(this.sourceId, 0, result, 2, SamlArtifact.SourceIdLength);
            Buffer.BlockCopy(this.assertionHandle, 0, result, 2 + SamlArtifact.SourceIdLength, SamlArtifact.HandleLength);
            return result;
        }

        public bool VerifyArtifact(string issuer)
        {
            // A null issuer returns false. Any other issuer is hashed and compared over all 20
            // bytes.
            return issuer != null && SamlArtifact.ArraysEqual(this.sourceId, SamlArtifact.CreateSourceId(issuer));
        }

        public override string ToString()
        {
            return Convert.ToBase64String(this.ToByteArray());
        }
    }
}
