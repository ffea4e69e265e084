using System;
using System.Collections.Generic;
using Solmeren.IdentityModel.Protocols;

namespace Solmeren.IdentityModel.Configuration
{
    /// <summary>
    /// Provides information about a identity provider's
    /// relying party.
    /// </summary>
    public class RelyingParty
    {
        private string displayName;
        private Uri realm;
        private IDictionary<EndpointType, IdentityProviderEndpoint> endpoints;

        /// <summary>
        /// A display name, realm and endpoint map are required; a null or empty display name throws
        /// ArgumentNullException.
        /// </summary>
        public RelyingParty( string displayName, Uri realm, IDictionary<EndpointType, IdentityProviderEndpoint> endponts )
        {
            RuntimeFailureMethods.Requires<ArgumentNullException>( !string.IsNullOrEmpty( displayName ), "displayName", "!string.IsNullOrEmpty(displayName)" );
            // Unlike endpoint locations, the realm is not required to be absolute.
            RuntimeFailureMethods.Requires<ArgumentNullException>( realm != null, "realm", "realm != null" );
            RuntimeFailureMethods.Requires<ArgumentNullException>( endponts != null, "endponts", "endponts != null" );

            this.displayName = displayName;
            this.realm = realm;
            // The map is copied, so later changes to the caller's dictionary do not reach this
            // instance. An empty map is accepted.
            this.endpoints = new Dictionary<EndpointType, IdentityProviderEndpoint>( endponts );
        }

        /// <summary>
        /// Gets the unique fiendly name of the relying party.
        /// </summary>
        public string DisplayName
        {
            get
            {
                return displayName;
            }
        }

        /// <summary>
        /// Gets the realm of the service in which the relying party belongs.
        /// </summary>
        public Uri Realm
        {
            get
            {
                return realm;
            }
        }

        /// <summary>
        /// Gets a collection of service endpoints that
        /// the identity provider offers to service providers.
        /// </summary>
        public IDictionary<EndpointType, IdentityProviderEndpoint> Endpoints
        {
            get
            {
                // This returns the internal copy itself, so callers can change this instance's
                // endpoints through it.
                return endpoints;
            }
        }
    }
}
