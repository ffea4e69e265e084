namespace Solmeren.IdentityModel.Service.FederationMetadata
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Diagnostics.Contracts;
    using System.Linq;
    using System.Text;
    using System.Web;
    using Solmeren.IdentityModel.Configuration;
    using Solmeren.IdentityModel.Protocols;
    using Solmeren.IdentityModel.Protocols.Metadata;
    using Microsoft.IdentityModel.Protocols.WSFederation.Metadata;

    /// <summary>
    /// Builds metadata for saml1 requests
    /// </summary>
    public class SamlFederationMetadataHandler : FederationMetadataHandler
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SamlFederationMetadataHandler"/> class.
        /// </summary>
        public SamlFederationMetadataHandler()
            : base(new SolmerenMetadataSerializer(), new SamlMetadataBuilder(TokenIssuerSection.Current))
        {
        }

        /// <summary>
        /// Builder that will write only saml1 metadata
        /// Construct a new builder with issuer configuration object
        /// </summary>
        private class SamlMetadataBuilder : MetadataBuilder
        {
            #region constructors

            /// <summary>
            /// Initializes a new instance of the <see cref="SamlMetadataBuilder"/> class.
            /// </summary>
            /// <param name="issuerConfig">The issuer config.</param>
            public SamlMetadataBuilder(TokenIssuerSection issuerConfig)
                : base(issuerConfig)
            {
                // The check runs after the base constructor has already received issuerConfig, so
                // a null config reaches the base before this guard can reject it.
                RuntimeFailureMethods.Requires<ArgumentNullException>(issuerConfig != null, null, "issuerConfig != null");

                // Only the SAML 1.1 protocol's bindings are consulted, so endpoints of other
                // protocols never appear in this document.
                metadata = issuerConfig.Protocols[EndpointType.Saml].Metadata;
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
                // metadata allowed is defined on the saml11 service element named FederationMetadata
                get
                {
                    // A missing saml11 FederationMetadata element counts the same as a disabled
                    // one, and ProcessRequest then answers 404.
                    EndpointElement element = issuerConfig.Services.GetService("FederationMetadata", "saml11");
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

                // A binding listed both as an artifact binding and as a token service binding ends
                // up as SecurityTokenService, because the second test overwrites this value.
                if (metadata.ArtifactServiceBindings.Contains(binding))
                {
                    serviceType = "ArtifactResolution";
                }

                if (metadata.AssertionConsumerServiceBindings.Contains(binding) || metadata.LogoutBindings.Contains(binding) || metadata.SingleSignOnRequestBindings.Contains(binding))
                {
                    serviceType = "SecurityTokenService";
                }

                // A binding that no list names yields a null location rather than an exception.
                if (serviceType == null)
                {
                    return null;
                }

                // Get the service element associated with this endpoint
                EndpointElement element = issuerConfig.Services.GetService(serviceType, "saml11");
                // A configured service element with no matching saml11 entry also yields null.
                return element != null ? element.AbsoluteUri : null;
            }

            #endregion

            /// <summary>
            /// Transform to serializable sts descriptor.
            /// </summary>
            /// <returns>The sts descriptor.</returns>
            protected override ApplicationServiceDescriptor GenerateApplicationData()
            {
                // not use for saml11
                return null;
            }

            /// <summary>
            /// Transform to serializable sts descriptor.
            /// </summary>
            /// <returns>The sts descriptor.</returns>
            protected override SecurityTokenServiceDescriptor GenerateServiceData()
            {
                // Saml 1x doesn't generate federation metadata
                return null;
            }

            /// <summary>
            /// Gets the metadata encryption key descriptor.
            /// </summary>
            /// <returns></returns>
            protected override KeyDescriptor GetEncryptionKeyDescriptor()
            {
                // Saml 1x doesn't generate federation metadata
                return null;
            }
        }
    }

    /// <summary>
    /// Handler to manage a ws-fed metadata request
    /// </summary>
    public class WsFedFederationMetadataHandler : FederationMetadataHandler
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="WsFedFederationMetadataHandler"/> class.
        /// </summary>
        public WsFedFederationMetadataHandler()
            : base(new SolmerenMetadataSerializer(), new WsFedMetadataBuilder(TokenIssuerSection.Current))
        {
        }

        /// <summary>
        /// Builder that generates only wsfed metadata
        /// </summary>
        private class WsFedMetadataBuilder : MetadataBuilder
        {
            /// <summary>
            /// Initializes a new instance of the <see cref="WsFedMetadataBuilder"/> class.
            /// </summary>
            /// <param name="issuerConfig">The issuer config.</param>
            public WsFedMetadataBuilder(TokenIssuerSection issuerConfig)
                : base(issuerConfig)
            {
                // As in the other builders, this guard runs after the base constructor has already
                // used issuerConfig.
                RuntimeFailureMethods.Requires<ArgumentNullException>(issuerConfig != null, null, "issuerConfig != null");

                // Only the WS-Federation protocol's bindings feed this builder.
                metadata = issuerConfig.Protocols[EndpointType.WsFed].Metadata;
            }

            /// <summary>
            /// Gets a value indicating whether this instance can generate.
            /// </summary>
            /// <value>
            /// 	<c>true</c> if this instance can generate; otherwise, <c>false</c>.
            /// </value>
            public override bool CanGenerate
            {
                // metadata allowed is defined on the wsfed12 service element named FederationMetadata
                get
                {
                    // Generation is gated on the wsfed12 FederationMetadata element, not on the
                    // default one.
                    EndpointElement element = issuerConfig.Services.GetService("FederationMetadata", "wsfed12");
                    return element != null && element.Enabled;
                }
            }

            /// <summary>
            /// Gets the binding location.
            /// </summary>
            /// <param name="binding">The binding.</param>
            /// <returns>Binding location uri</returns>
            protected override Uri GetBindingLocation(Uri binding)
            {
                string serviceType = null;

                // When a binding appears in both groups, the later SecurityTokenService test wins.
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
                EndpointElement element = issuerConfig.Services.GetService(serviceType, "wsfed12");
                // The location comes from the wsfed12 service element, so a binding shared with
                // SAML still points at the WS-Federation endpoint here.
                return element != null ? element.AbsoluteUri : null;
            }

            /// <summary>
            /// Generates the SAML IDP data.
            /// </summary>
            /// <returns>The idp data</returns>
            protected override IdentityProviderSingleSignOnDescriptor GenerateSamlIdpData()
            {
                //idp and sp metadata are not serialize through wsfed
                return null;
            }

            /// <summary>
            /// Generates the SAML SP data.
            /// </summary>
            /// <returns>The sp data</returns>
            protected override ServiceProviderSingleSignOnDescriptor GenerateSamlSpData()
            {
                //idp and sp metadata are not serialize through wsfed
                return null;
            }
        }
    }

    /// <summary>
    /// Http handler that writes the federation metadata document
    /// </summary>
    public class FederationMetadataHandler : IHttpHandler
    {
        /// <summary>
        /// Uri scheme used for metadata exchange
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Mex", Justification = "MEX")]
        public static readonly string MexUriScheme = Uri.UriSchemeHttps;

        /// <summary>
        /// Guards the one-time build of the entity, since one instance serves concurrent requests
        /// (IsReusable is true).
        /// </summary>
        private readonly object criticalSection;

        private readonly SolmerenMetadataSerializer metadataSerializer;

        private readonly IMetadataBuilder metadataBuilder;

        /// <summary>
        /// Volatile so the unlocked first check in EnsureInitialized sees a fully published
        /// descriptor. Once set, it is never rebuilt for the life of the handler, so configuration
        /// changes need a new instance.
        /// </summary>
        private volatile EntityDescriptor entity;

        /// <summary>
        /// Initializes a new instance of the <see cref="FederationMetadataHandler"/> class.
        /// </summary>
        public FederationMetadataHandler()
            : this(new SolmerenMetadataSerializer(), new DefaultMetadataBuilder(TokenIssuerSection.Current))
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FederationMetadataHandler"/> class.
        /// </summary>
        /// <param name="metadataSerializer">The metadata serializer.</param>
        /// <param name="metadataBuilder">The metadata builder.</param>
        internal FederationMetadataHandler(SolmerenMetadataSerializer metadataSerializer, IMetadataBuilder metadataBuilder)
        {
            RuntimeFailureMethods.Requires<ArgumentNullException>(metadataSerializer != null, null, "metadataSerializer != null");
            RuntimeFailureMethods.Requires<ArgumentNullException>(metadataBuilder != null, null, "metadataBuilder != null");

            this.criticalSection = new object();
            this.metadataSerializer = metadataSerializer;
            this.metadataBuilder = metadataBuilder;
        }

        /// <summary>
        /// Gets a value indicating whether another request can use this instance.
        /// </summary>
        public bool IsReusable
        {
            // Reuse is what lets the cached entity serve many requests; per-request state is held
            // only in Context.
            get { return true; }
        }

        /// <summary>
        /// Gets the context of the current request.
        /// </summary>
        protected HttpContextBase Context { get; private set; }

        /// <summary>
        /// Writes the metadata document to the response.
        /// </summary>
        /// <param name="context">The http context.</param>
        public void ProcessRequest(HttpContext context)
        {
            Contract.Assume(context != null);

            // Context is overwritten on every request, so on a reused instance it reflects
            // whichever request ran last.
            this.Context = new HttpContextWrapper(context);

            // This is checked on every request, so disabling the service element takes effect even
            // after the entity has been cached.
            if (!this.metadataBuilder.CanGenerate)
            {
                throw new HttpException(404, "Metadata not Allowed.");
            }

            // Generation happens lazily, so configuration errors surface on the first allowed
            // request rather than at construction.
            this.EnsureInitialized();

            context.Response.ContentEncoding = Encoding.UTF8;
            context.Response.ContentType = "text/xml";
            // The cached entity is serialized again on each request; only the descriptor is
            // shared.
            this.metadataSerializer.WriteMetadata(context.Response.OutputStream, this.entity);
            context.Response.Flush();
        }

        /// <summary>
        /// Called once the metadata has been generated.
        /// </summary>
        /// <param name="entity">The entity descriptor.</param>
        protected virtual void ExportMetadata(EntityDescriptor entity)
        {
            // The base hook only validates; derived handlers override it to act once on the
            // freshly generated descriptor.
            RuntimeFailureMethods.Requires<ArgumentNullException>(entity != null, null, "entity != null");
        }

        /// <summary>
        /// Generates the metadata on first use.
        /// </summary>
        private void EnsureInitialized()
        {
            // Double-checked locking: the outer test avoids taking the lock once the entity
            // exists.
            if (this.entity == null)
            {
                lock (this.criticalSection)
                {
                    // Rechecked under the lock so that racing first requests generate only once.
                    if (this.entity == null)
                    {
                        this.entity = this.metadataBuilder.Generate();
                        // This runs inside the lock, so an exception here leaves the entity set
                        // but not exported, and export is not retried.
                        this.ExportMetadata(this.entity);
                    }
                }
            }
        }

        /// <summary>
        /// Builder that covers the saml11, saml20 and wsfed12 protocols
        /// </summary>
        private class DefaultMetadataBuilder : MetadataBuilder
        {
            /// <summary>
            /// Initializes a new instance of the <see cref="DefaultMetadataBuilder"/> class.
            /// </summary>
            /// <param name="issuerConfig">The issuer config.</param>
            public DefaultMetadataBuilder(TokenIssuerSection issuerConfig)
                : base(issuerConfig)
            {
                RuntimeFailureMethods.Requires<ArgumentNullException>(issuerConfig != null, null, "issuerConfig != null");
            }

            /// <summary>
            /// Gets a value indicating whether this instance can generate.
            /// </summary>
            public override bool CanGenerate
            {
                // metadata allowed is defined on the default service element named FederationMetadata
                get
                {
                    EndpointElement element = issuerConfig.Services.GetService("FederationMetadata", "default");
                    return element != null && element.Enabled;
                }
            }

            /// <summary>
            /// Gets the binding location for a specific url.
            /// </summary>
            /// <param name="binding">The binding.</param>
            /// <returns>The binding location.</returns>
            protected override Uri GetBindingLocation(Uri binding)
            {
                string serviceType = null;
                string protocolName = null;

                // Providers are scanned in configuration order, and the first one that knows the
                // binding decides both the service type and the protocol name.
                foreach (IProtocolProvider provider in issuerConfig.Protocols.Where(p => p.EndpointType == EndpointType.Saml || p.EndpointType == EndpointType.Saml2 || p.EndpointType == EndpointType.WsFed))
                {
                    IProtocolMetadata protocolMetadata = provider.Metadata;

                    if (protocolMetadata.ArtifactServiceBindings.Contains(binding))
                    {
                        serviceType = "ArtifactResolution";
                    }

                    // Within one provider, a binding found in both groups becomes
                    // SecurityTokenService.
                    if (protocolMetadata.AssertionConsumerServiceBindings.Contains(binding) || protocolMetadata.LogoutBindings.Contains(binding) || protocolMetadata.SingleSignOnRequestBindings.Contains(binding))
                    {
                        serviceType = "SecurityTokenService";
                    }

                    // serviceType is never reset between providers, so once set the loop stops at
                    // this provider.
                    if (serviceType != null)
                    {
                        switch (provider.EndpointType)
                        {
                            case EndpointType.Saml:
                                protocolName = "saml11";
                                break;
                            case EndpointType.Saml2:
                                protocolName = "saml20";
                                break;
                            case EndpointType.WsFed:
                                protocolName = "wsfed12";
                                break;
                        }

                        // This break leaves the foreach, not only the switch.
                        break;
                    }
                }

                // protocolName stays null only for an endpoint type the switch does not map; the
                // filter above admits only mapped types.
                if (serviceType == null || protocolName == null)
                {
                    return null;
                }

                // Get the service element associated with this endpoint
                EndpointElement element = issuerConfig.Services.GetService(serviceType, protocolName);
                return element != null ? element.AbsoluteUri : null;
            }
        }
    }
}
