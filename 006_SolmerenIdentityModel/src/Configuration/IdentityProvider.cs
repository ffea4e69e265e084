namespace Solmeren.IdentityModel.Configuration
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.Contracts;
    using Solmeren.IdentityModel.Protocols;
    using Diagnostic;

    /// <summary>
    /// A <see cref="IdentityProvider"/> represents identity
    /// provider metadata.
    /// </summary>
    public class IdentityProvider
    {
        private readonly string displayName;
        private readonly Uri realm;
        private readonly IDictionary<EndpointType, IdentityProviderEndpoint> endpoints;

        /// <summary>
        /// Initialize an instance of <see cref="IdentityProvider"/>.
        /// </summary>
        /// <param name="displayName">Identity provider's name.</param>
        /// <param name="realm">Identity provider's realm.</param>
        /// <param name="endponts">Identity provider's endponits.</param>
        public IdentityProvider(string displayName, Uri realm, IDictionary<EndpointType, IdentityProviderEndpoint> endponts)
        {
            //// CodeContracts.
            Contract.Requires<ArgumentNullException>(!string.IsNullOrEmpty(displayName), "displayName");
            // Realm and the endpoint map must be non-null; an empty display name is also rejected.
            Contract.Requires<ArgumentNullException>(realm != null, "realm");
            Contract.Requires<ArgumentNullException>(endponts != null, "endponts");
            
            this.displayName = displayName;
            this.realm = realm;
            // The map is copied, so later changes to the caller's dictionary do not reach this
            // provider. Endpoints still hands out this copy, and callers can change it.
            this.endpoints = new Dictionary<EndpointType, IdentityProviderEndpoint>(endponts);
        }

        /// <summary>
        /// Gets identity provider's name.
        /// </summary>
        public string DisplayName
        {
            get
            {
                return this.displayName;
            }
        }

        /// <summary>
        /// Gets identity provider's realm.
        /// </summary>
        public Uri Realm
        {
            get
            {
                return this.realm;
            }
        }

        /// <summary>
        /// Gets identity provider's endpoints.
        /// </summary>
        public IDictionary<EndpointType, IdentityProviderEndpoint> Endpoints
        {
            get
            {
                return this.endpoints;
            }
        }

        /// <summary>
        /// Null when never set; ImageUrl masks this for readers.
        /// </summary>
        string imageUrl;

        /// <summary>
        /// Gets or sets the URL of the image displayed in the Identity Selector.
        /// </summary>
        /// <value>The image URL.</value>
        public string ImageUrl
        {
            get
            {
                string stringResult;
                // Callers never see null: a null or unset value reads back as an empty string.
                if (this.imageUrl != null)
                {
                    stringResult = this.imageUrl;
                }
                else
                {
                    stringResult = string.Empty;
                }

                var result = stringResult;
                Contract.Ensures(result != null);

                return result;
            }

            set 
            { 
                // Null is accepted here and later read back as an empty string.
                this.imageUrl = value; 
            }
        }
    }
}
