using System;
using System.Collections.Generic;

namespace Solmeren.IdentityModel.Protocols
{
    /// <summary>
    /// Contract that defines a protocol metadata object.
    /// </summary>
    public interface IProtocolMetadata
    {
        /// <summary>
        /// Gets the identity provider supported protocols.
        /// </summary>
        IEnumerable<Uri> IdentityProviderSupportedProtocols { get; }

        /// <summary>
        /// Gets the service provider supported protocols.
        /// </summary>
        IEnumerable<Uri> ServiceProviderSupportedProtocols { get; }

        /// <summary>
        /// Gets the artifact service bindings.
        /// </summary>
        IEnumerable<Uri> ArtifactServiceBindings { get; }

        /// <summary>
        /// Gets the assertion consumer service bindings.
        /// </summary>
        IEnumerable<Uri> AssertionConsumerServiceBindings { get; }

        /// <summary>
        /// Gets the logout bindings.
        /// </summary>
        IEnumerable<Uri> LogoutBindings { get; }

        /// <summary>
        /// Gets the single sign on request bindings.
        /// </summary>
        IEnumerable<Uri> SingleSignOnRequestBindings { get; }
    }
}
