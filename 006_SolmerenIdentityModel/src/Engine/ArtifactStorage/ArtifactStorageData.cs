/*
 * Holds one stored artifact: its id bytes, its kind, a payload object and an absolute expiry time.
 * The id is cloned when it is stored and cloned again when it is read, so no caller can change the
 * key held inside the object. The payload is kept by reference and is not copied.
 */
namespace Solmeren.IdentityModel.Engine.ArtifactStorage
{
    using System;
    using System.Diagnostics.Contracts;

    public class ArtifactStorageData
    {
        byte[] artifactId;
        object data;
        ArtifactKind artifactKind;
        DateTime expiration;

        public ArtifactStorageData(byte[] artifactId, ArtifactKind artifactKind)
        {
            Contract.Requires<ArgumentNullException>(artifactId != null, "artifactId");
            Contract.Requires<ArgumentNullException>(artifactId.Length != 0, "artifactId");

            // DateTime.MinValue marks that no expiry is set, and ArtifactStorage.BeginAdd replaces
            // it with the default lifetime.
            expiration = DateTime.MinValue;
            this.artifactId     = (byte[]) artifactId.Clone();
            this.artifactKind     = artifactKind;
        }

        public ArtifactStorageData(byte[] artifactId, ArtifactKind artifactKind, DateTime expiration, object data)
        {
            Contract.Requires<ArgumentNullException>(artifactId != null, "artifactId");
            Contract.Requires<ArgumentNullException>(artifactId.Length != 0, "artifactId");

            this.expiration = DateTime.MinValue;
            this.artifactId     = (byte[]) artifactId.Clone();
            this.artifactKind     = artifactKind;
            this.data     = data;
            // This assignment overwrites the MinValue set above, so the expiration passed in is
            // the one kept.
            this.expiration = expiration;
        }

        public byte[] Id
        {
            get
            {
                // A copy is returned, so changing the returned array leaves the stored id as it
                // was.
                return (artifactId != null ? (byte[]) artifactId.Clone() : null);
            }

            set
            {
                Contract.Requires<ArgumentNullException>(value != null, "value");
                Contract.Requires<ArgumentNullException>(value.Length != 0, "value");
                // The id is cloned for the same reason as in the constructors, and empty or null
                // ids are refused.
                artifactId = (byte[]) value.Clone();
            }
        }

        /// <summary>
        /// Stored by reference, so changes that callers make to the object show up in any copy held
        /// by the cache.
        /// </summary>
        public object Data
        {
            get
            {
                return data;
            }

            set
            {
                data     = value;
            }
        }

        public ArtifactKind Kind
        {
            get
            {
                return artifactKind;
            }

            set
            {
                artifactKind = value;
            }
        }

        /// <summary>
        /// Treated as an absolute time. MemCacheArtifactStorage passes it to MemoryCache as the
        /// entry's absolute expiration.
        /// </summary>
        public DateTime Expire
        {
            get
            {
                return expiration;
            }

            set
            {
                expiration = value;
            }
        }
    }
}
