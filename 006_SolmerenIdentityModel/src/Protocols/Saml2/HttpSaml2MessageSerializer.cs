/*
 * Sets up the SAML 2.0 HTTP message serializer: the base HttpMessageSerializer is given the three
 * message types (request, response, artifact) and a single binding,
 * HttpSaml2PayloadMessageBinding, which decodes and encodes the payload of request and response
 * messages. The parameterless constructor supplies a default protocol serializer and a key
 * resolver built from the current token issuer configuration.
 */
namespace Solmeren.IdentityModel.Protocols.Saml2
{
    using System;
    using System.Diagnostics.Contracts;
    using Solmeren.IdentityModel.Configuration;
    using Solmeren.IdentityModel.Http;

    /// <summary>
    /// HTTP serializer of the SAML 2.0 Redirect, POST and Artifact bindings.
    /// </summary>
    internal class HttpSaml2MessageSerializer : HttpMessageSerializer
    {
        private static readonly Type[] MessageTypes = new Type[]
        {
            typeof(HttpSaml2RequestMessage2),
            typeof(HttpSaml2ResponseMessage2),
            typeof(HttpSaml2ArtifactMessage2)
        };

        public HttpSaml2MessageSerializer()
            : this(new Saml2ProtocolSerializer(), new Saml2KeyResolver(TokenIssuerSection.Current, LookupType.RealyingParty | LookupType.ClaimsProvider))
        {
        }

        /// <summary>
        /// keyResolver is not checked here; the binding accepts null, which leaves signed Redirect
        /// messages without a key to verify against.
        /// </summary>
        public HttpSaml2MessageSerializer(Saml2ProtocolSerializer protocolSerializer, Saml2KeyResolver keyResolver)
            : base(MessageTypes, new IHttpBinding[] { new HttpSaml2PayloadMessageBinding(protocolSerializer, keyResolver) })
        {
            Contract.Requires<ArgumentNullException>(protocolSerializer != null, "protocolSerializer");
        }
    }
}
