using System;

namespace Solmeren.IdentityModel.Protocols
{
    /// <summary>
    /// Provides the interface for a client to a resolution service such as an Artifact.
    /// </summary>
    public interface IResolutionEndpoint
    {
        /// <summary>
        /// Retrieves the SSL-terminated endpoint for a given identifier.  Useful for bindings that enforce https.  The methods used in retrieving this URL could vary across
        /// implementations.
        /// </summary>
        /// <param name="samlArtifact"><see cref="ISamlArtifact"/> instance representing the resolution request.</param>
        /// <param name="endpointType">The endpoint to lookup.</param>
        /// <remarks>
        /// The encryption implementation could potentially resolve the keys using protocol-defined mechanisms.  This overload supports
        /// configuration-based retrieval.
        /// </remarks>
        Uri Find(ISamlArtifact samlArtifact, EndpointType endpointType);
    }
}
