/*
 * Holds an identity provider endpoint as an absolute location plus its binding, both fixed once
 * the constructor has checked them.
 */
namespace Solmeren.IdentityModel.Configuration
{
    using System;

    /// <summary>
    /// Represents an identity provider service endpoint.
    /// </summary>
    public class IdentityProviderEndpoint
    {
        public IdentityProviderEndpoint( Uri location, PassiveBinding binding )
        {
            // Rejects a null or relative location; the checks report endpointUri as the parameter
            // name, and binding is not checked at all.
            RuntimeFailureMethods.Requires<ArgumentNullException>( location != null, "endpointUri", "location != null" );
            RuntimeFailureMethods.Requires<ArgumentException>( location.IsAbsoluteUri, "endpointUri", "location.IsAbsoluteUri" );

            this.Location = location;
            this.Binding = binding;
        }

        public PassiveBinding Binding { get; private set; }
        public Uri Location { get; private set; }
    }
}
