namespace Solmeren.IdentityModel.Web
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Diagnostics.Contracts;
    using Solmeren.IdentityModel.Configuration;

    /// <summary>
    /// Used to raise identity provider selectin events in <see cref="FederatedMasterPage.IdentityProvidersSelection"/>
    /// event.
    /// </summary>
    public class IdentityProvidersEventArgs : EventArgs
    {
        /// <summary>
        /// The collection of identity providers
        /// </summary>
        private readonly Collection<IdentityProvider> providers = new Collection<IdentityProvider>();

        /// <summary>
        /// Initializes a new instance of the <see cref="IdentityProvidersEventArgs"/> class.
        /// </summary>
        /// <param name="relayingPartyRealm">The relaying party realm.</param>
        /// <param name="providers">The providers.</param>
        public IdentityProvidersEventArgs(Uri relayingPartyRealm, ICollection<IdentityProvider> providers)
        {
            // The realm is kept as given and may be null; no check is made.
            this.RelayingPartyRealm = relayingPartyRealm;
            // A null collection leaves Providers empty instead of throwing.
            if (providers != null)
            {
                // The items are copied into this class's own collection, so later changes to the
                // caller's collection do not show up here.
                foreach (IdentityProvider provider in providers)
                {
                    this.providers.Add(provider);
                }
            }
        }

        /// <summary>
        /// Gets or sets the relaying party realm.
        /// </summary>
        /// <value>
        /// The relaying party realm.
        /// </value>
        public Uri RelayingPartyRealm
        {
            get;
            set;
        }

        /// <summary>
        /// Gets the collection with identity providers.
        /// </summary>
        /// <value>
        /// The providers.
        /// </value>
        public Collection<IdentityProvider> Providers
        {
            // Returns the live collection, so event handlers can add or remove providers and the
            // event raiser sees the change; the property itself can never be replaced.
            get
            {
                return this.providers;
            }
        }
    }
}
