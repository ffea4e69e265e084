/*
 * Rewrites the current request toward a SAML endpoint when the query string carries both ID and
 * TARGET. ID is looked up in the WAYF mapping configuration to get a realm, the realm selects a
 * relying party trust, and the first passive endpoint of type Saml supplies the location used to
 * build an HttpShibbolethRequestMessage2. The SAML protocol's serializer turns that message into a
 * URL, and the request path is rewritten to it.
 */
namespace Solmeren.IdentityModel.Web
{
    using System;

    using Solmeren.IdentityModel.Configuration;
    using Solmeren.IdentityModel.Http;
    using Solmeren.IdentityModel.Protocols;
    using Solmeren.IdentityModel.Protocols.Saml11;
    using Microsoft.IdentityModel.Protocols.WSFederation;
    using System.Web;

    /// <summary>
    /// Wayf manager
    /// </summary>
    public static class WayfUtility
    {
        /// <summary>
        /// Rewrites the path.
        /// </summary>
        public static void RewritePath()
        {
            var httpContext = HttpContext.Current;

            var requestKey = httpContext.Request.QueryString["ID"];
            var requestTarget = httpContext.Request.QueryString["TARGET"];

            // A missing ID or TARGET leaves the request untouched, as do an unknown key, an
            // unknown realm, or a relying party without a Saml endpoint.
            if (string.IsNullOrEmpty(requestKey) || string.IsNullOrEmpty(requestTarget))
            {
                // intentional pass through
            }
            else
            {
                // mapping provide request key ?
                var wayfElement = WayfSection.Current.Mapping.GetItemByKey(requestKey);
                if (wayfElement == null)
                {
                    return;
                }

                var realm = wayfElement.Realm;

                var serviceState = TokenIssuerSection.Current;

                // rp provided realm ?
                var relyingPartyTrustElement = serviceState.RelyingPartyTrusts.GetItemByRealm(realm);
                if (relyingPartyTrustElement != null)
                {
                    foreach (PassiveEndpointElement passiveEndpoint in relyingPartyTrustElement.PassiveEndpoints)
                    {
                        // saml endpoint ?
                        if (passiveEndpoint.EndpointType == EndpointType.Saml)
                        {
                            // communication to shibboleth
                            var requestMessage = new HttpShibbolethRequestMessage2(WSFederationMessage.GetBaseUrl(httpContext.Request.Url), requestTarget, realm, passiveEndpoint.Location) { };
                            var destinationUrl =
                                new Uri(serviceState.Protocols[EndpointType.Saml].MessageSerializer.GetRequestUrl(
                                            requestMessage));

                            // Only the path and query of the generated URL are used, so its scheme
                            // and host are dropped. Passing false leaves the client path used for
                            // resolving relative URLs unchanged.
                            httpContext.RewritePath(destinationUrl.PathAndQuery, false);

                            break;
                        }
                    }
                }
            }
        }
    }
}
