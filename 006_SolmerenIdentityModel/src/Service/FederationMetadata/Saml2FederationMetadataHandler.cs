namespace Solmeren.IdentityModel.Service.FederationMetadata
{
    using System;
    using System.Linq;
    using Solmeren.IdentityModel.Configuration;
    using Solmeren.IdentityModel.Protocols;
    using Solmeren.IdentityModel.Protocols.Metadata;
    using Microsoft.IdentityModel.Protocols.WSFederation.Metadata;

    /// <summary>
    /// Builds saml20 meteadata
    /// </summary>
    public class Saml2FederationMetadataHandler : FederationMetadataHandler
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Saml2FederationMetadataHandler"/> class.
        /// </summary>
        public Saml2FederationMetadataHandler()
            : base(new SolmerenMetadataSerializer(), new Saml2MetadataBuilder(TokenIssuerSection.Current))
        {
        }

        /// <summary>
        /// Builder specific to saml2
        /// </summary>
        private class Saml2MetadataBuilder : MetadataBuilder
        {
            #region constructors

            /// <summary>
            /// Initializes a new instance of the <see cref="Saml2MetadataBuilder"/> class.
            /// </summary>
            /// <param name="issuerConfig">The issuer config.</param>
            public Saml2MetadataBuilder(TokenIssuerSection issuerConfig)
                : base(issuerConfig)
            {
                // The guard follows the base call, so the base constructor has already seen
                // issuerConfig.
                RuntimeFailureMethods.Requires<ArgumentNullException>(issuerConfig != null, null, "issuerConfig != null");

                // Only SAML 2.0 bindings are consulted, and the indexer must return a provider for
                // Saml2.
                metadata = issuerConfig.Protocols[EndpointType.Saml2].Metadata;
            }

            #endregion

            /// <summary>
            /// Gets a value indicating whether this instance can generate.
            /// </summary>
            /// <value>
            /// 	<c>true</c> if this instance can generate; otherwise, <c>false</c>.
            /// </value>
            public override bool CanGenerate
            {
                // metadata allowed is defined on the saml20 service element named FederationMetadata
                get
                {
                    // Missing and disabled saml20 elements both make ProcessRequest answer 404.
                    EndpointElement element = issuerConfig.Services.GetService("FederationMetadata", "saml20");
                    return element != null && element.Enabled;
                }
            }

            #region methods

            /// <summary>
            /// Gets the binding location for a specific url.
            /// </summary>
            /// <param name="binding">The binding.</param>
            /// <returns>The s location.</returns>
            protected override Uri GetBindingLocation(Uri binding)
            {
                string serviceType = null;

                // An artifact binding that is also an SSO, ACS or logout binding resolves to
                // SecurityTokenService.
                if (metadata.ArtifactServiceBindings.Contains(binding))
                {
                    serviceType = "ArtifactResolution";
                }

                if (metadata.AssertionConsumerServiceBindings.Contains(binding) || metadata.LogoutBindings.Contains(binding) || metadata.SingleSignOnRequestBindings.Contains(binding))
                {
                    serviceType = "SecurityTokenService";
                }

                if (serviceType == null)
                {
                    return null;
                }

                // Get the service element associated with this endpoint
                EndpointElement element = issuerConfig.Services.GetService(serviceType, "saml20");
                // The location is looked up under saml20, so each binding maps to that protocol's
                // service element.
                return element != null ? element.AbsoluteUri : null;
            }

            #endregion

            /// <summary>
            /// Transform to serializable sts descriptor.
            /// </summary>
            /// <returns>The sts descriptor.</returns>
            protected override ApplicationServiceDescriptor GenerateApplicationData()
            {
                // No application descriptor is emitted for SAML 2.0 metadata.
                return null;
            }

            /// <summary>
            /// Transform to serializable sts descriptor.
            /// </summary>
            /// <returns>The sts descriptor.</returns>
            protected override SecurityTokenServiceDescriptor GenerateServiceData()
            {
                // Saml20 doesn't generate federation metadata
                return null;
            }
        }
    }
}
