namespace Solmeren.IdentityModel.Protocols.HomeRealmDiscovery
{
    using System;

    /// <summary>
    /// Maps the protocol names of home realm discovery requests ("wsfederation", "saml11p",
    /// "saml2p") to endpoint types.
    /// </summary>
    public static class HomeRealmDiscoveryUtil
    {
        /// <summary>
        /// Returns the endpoint type for a protocol name (case-insensitive).
        /// </summary>
        /// <exception cref="ArgumentException">The protocol name is unknown.</exception>
        public static EndpointType ProtocolToEndpointType(string protocol)
        {
            if (string.Equals(protocol, "wsfederation", StringComparison.OrdinalIgnoreCase))
            {
                return EndpointType.WsFed;
            }

            if (string.Equals(protocol, "saml11p", StringComparison.OrdinalIgnoreCase))
            {
                return EndpointType.Saml;
            }

            if (string.Equals(protocol, "saml2p", StringComparison.OrdinalIgnoreCase))
            {
                return EndpointType.Saml2;
            }

            throw new ArgumentException(String.Format("Unknown protocol '{0}'.", protocol), "protocol");
        }
    }
}
