/*
 * Defines a serializable exception type for artifact storage configuration errors, with the usual
 * four exception constructors.
 */
namespace Solmeren.IdentityModel.Engine.ArtifactStorage
{
    using System;
    using System.Runtime.Serialization;

    [Serializable]
    public class ArtifactStorageConfigurationException : Exception
    {
        public ArtifactStorageConfigurationException()
        {
        }

        public ArtifactStorageConfigurationException(string message) : base(message)
        {
        }

        public ArtifactStorageConfigurationException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// Serialization constructor that restores the state written by the base Exception.
        /// </summary>
        protected ArtifactStorageConfigurationException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
