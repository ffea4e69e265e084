using Microsoft.IdentityModel.Protocols.WSFederation;
using Microsoft.IdentityModel.Protocols.WSFederation.Metadata;

namespace Solmeren.IdentityModel.Service.FederationMetadata
{
    /// <summary>
    /// Provides an interface for building sections of the ws-federation metadata file.
    /// </summary>
    /// <remarks>
    /// The federation metadata model is a highly nested, object oriented model that unfortunately prevents much 
    /// extensibility.  This model instead provides a tiny layer of abstraction by specifying the actual type 
    /// that the SecurityTokenService requires when the final federation metadata document is built.  Without
    /// this interface type, the token service would need a lot more code to handle the special cases where
    /// the settings a user wanted to provide didn't match the actual expected type.
    /// </remarks>
    internal interface IMetadataBuilder
    {
        /// <summary>
        /// Indicates if this builder can generate a valid ws-federation metadata document for the token service.
        /// </summary>
        bool CanGenerate { get; }

        /// <summary>
        /// Performs the build operation.
        /// </summary>
        EntityDescriptor Generate();
    }
}
