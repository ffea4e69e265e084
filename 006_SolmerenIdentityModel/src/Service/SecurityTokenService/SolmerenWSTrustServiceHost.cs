/*
 * Hosts a WS-Trust security token service whose contract is built from the supplied configuration.
 * When the host is configured, the base settings are applied first, then a protocol generator
 * driven by the current token issuer section. Metadata exchange is set up from that section's mex
 * endpoint settings, and only when it is enabled and has an address.
 */
namespace Solmeren.IdentityModel.Service.SecurityTokenService
{
    using System;
    using System.Diagnostics.Contracts;
    using System.ServiceModel;
    using System.ServiceModel.Channels;
    using System.ServiceModel.Description;
    using Solmeren.IdentityModel.Configuration;
    using Solmeren.IdentityModel.Service.FederationMetadata;
    using global::Diagnostic;
    using Microsoft.IdentityModel.Configuration;
    using Microsoft.IdentityModel.Protocols.WSTrust;

    public class SolmerenWSTrustServiceHost : WSTrustServiceHost
    {
        /// <summary>
        /// Any number of base addresses may be passed, but with none, ConfigureMetadata throws when
        /// a mex endpoint is enabled and addressed.
        /// </summary>
        public SolmerenWSTrustServiceHost( SecurityTokenServiceConfiguration securityTokenServiceConfiguration, params Uri[] baseAddresses )
            : base( new SolmerenWSTrustServiceContract( securityTokenServiceConfiguration ), baseAddresses )
        {
        }

        protected override void ApplyConfiguration()
        {
            base.ApplyConfiguration();
            // Runs after the base call, so the generator acts on a host that the base
            // configuration has already set up.
            new ProtocolGenerator().ApplyConfiguration( this, TokenIssuerSection.Current );
        }

        protected override void ConfigureMetadata()
        {
            SecurityTokenServiceElement securityTokenServiceElement = TokenIssuerSection.Current.SecurityTokenService;
            // A disabled endpoint or a missing address skips metadata silently, with no error.
            if ( !securityTokenServiceElement.MexEndpoint.Enabled )
            {
                return;
            }

            Uri mexAddress = securityTokenServiceElement.MexEndpoint.Address;
            if ( mexAddress == null )
            {
                return;
            }

            Contract.Assert( this.BaseAddresses != null, "this.BaseAddresses != null" );
            // Metadata needs a base address, so this case fails loudly instead of being skipped.
            if ( this.BaseAddresses.Count == 0 )
            {
                throw DiagnosticTools.ExceptionUtil.ThrowHelperInvalidOperation( "Specify one or more BaseAddresses to enable metadata or set DisableWsdl to true in the SecurityTokenServiceConfiguration." );
            }

            // Reuses a behavior that is already registered, because the behaviors collection
            // allows only one instance per type.
            ServiceMetadataBehavior serviceMetadataBehavior = this.Description.Behaviors.Find<ServiceMetadataBehavior>();
            if ( serviceMetadataBehavior == null )
            {
                serviceMetadataBehavior = new ServiceMetadataBehavior();
                this.Description.Behaviors.Add( serviceMetadataBehavior );
            }

            bool exisitingMexEndpoint = ( this.Description.Endpoints.Find( typeof( IMetadataExchange ) ) != null );

            // Only the first base address whose scheme matches the mex scheme, compared
            // case-insensitively, is used. If none matches, the behavior stays added but no
            // endpoint or HTTPS GET is set.
            foreach ( Uri baseAddress in this.BaseAddresses )
            {
                if ( FederationMetadataHandler.MexUriScheme.Equals( baseAddress.Scheme, StringComparison.OrdinalIgnoreCase ) )
                {
                    serviceMetadataBehavior.HttpsGetEnabled = true;

                    Binding binding = MetadataExchangeBindings.CreateMexHttpsBinding();
                    Contract.Assert( binding != null, "binding != null" );

                    // An existing metadata endpoint is kept, but HTTPS GET is still enabled above.
                    if ( !exisitingMexEndpoint )
                    {
                        this.AddServiceEndpoint( typeof( IMetadataExchange ), binding, mexAddress );
                    }

                    break;
                }
            }
        }
    }
}
