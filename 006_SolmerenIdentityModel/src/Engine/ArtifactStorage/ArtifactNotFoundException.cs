/*
 * Defines the exception that MemCacheArtifactStorage.BeginGet stores in its completed async result
 * when no cached entry matches the requested id, so the failure reaches the caller through EndGet.
 */
namespace Solmeren.IdentityModel.Engine.ArtifactStorage
{
    using System;
    using System.Runtime.Serialization;

    [Serializable]
    public class ArtifactNotFoundException : Exception
    {
        public ArtifactNotFoundException()
        {
        }

        public ArtifactNotFoundException(string message) : base(message)
        {
        }

        public ArtifactNotFoundException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// Serialization constructor, so the exception's state can be restored when it crosses a
        /// serialization boundary.
        /// </summary>
        protected ArtifactNotFoundException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
