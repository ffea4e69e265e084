/*
 * HttpRequestContainer pairs a protocol message with the provider that handles it and round-trips
 * the pair through one string. EncodeMessage writes the endpoint type, a '|' and the provider's
 * encoded context. DecodeMessage uses that prefix to pick the provider from a collection, or tries
 * every provider when no prefix is present. SignOnRequestContext only holds sign-on request
 * parameters.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Solmeren.IdentityModel.Http;

namespace Solmeren.IdentityModel.Protocols
{
    public class HttpRequestContainer
    {
        public HttpRequestContainer(IHttpProtocolMessage requestMessage, IProtocolProvider protocolProvider)
        {
            System.Diagnostics.Contracts.Contract.Requires(requestMessage != null);
            System.Diagnostics.Contracts.Contract.Requires(protocolProvider != null);

            this.RequestMessage = requestMessage;
            this.ProtocolProvider = protocolProvider;
        }

        public IHttpProtocolMessage RequestMessage { get; private set; }
        public IProtocolProvider ProtocolProvider { get; private set; }

        internal string EncodeMessage()
        {
            var protocol = this.ProtocolProvider;
            // Example: endpoint type Saml2 with encoded context "abc" gives "Saml2|abc". Decoding
            // depends on the context itself containing no '|'.
            return String.Concat(protocol.EndpointType.ToString(), '|', protocol.MessageSerializer.EncodeContext(RequestMessage));
        }

        internal static HttpRequestContainer DecodeMessage(string encodedValue, ProtocolProviderCollection protocols)
        {
            System.Diagnostics.Contracts.Contract.Requires<ArgumentNullException>(encodedValue != null, "encodedValue");

            IProtocolProvider protocol = null;
            var values = encodedValue.Split('|');
            // Exactly two parts are treated as the prefixed form; a prefix that is not an
            // EndpointType name throws.
            if (values.Length == 2)
            {
                if (!Enum.TryParse(values[0], out EndpointType type))
                {
                    throw new InvalidOperationException("Not supported message type.");
                }

                protocol = protocols[type];
                var message = protocol.MessageSerializer.DecodeContext(values[1]);
                return new HttpRequestContainer(message, protocol);
            }

            // With one part, or more than two, each provider in turn tries to decode values[0].
            // The first non-null message wins, and null is returned if no provider accepts it.
            foreach (IProtocolProvider p in protocols)
            {
                var message = p.MessageSerializer.DecodeContext(values[0]);
                if (message != null)
                {
                    return new HttpRequestContainer(message, p);
                }
            }

            return null;
        }
    }

    public class SignOnRequestContext
    {
        public SignOnRequestContext(Uri realm, int? freshness, Uri hr, Uri auth)
        {
            // The values are stored exactly as given; none are checked for null.
            this.Realm = realm;
            this.RequiresFreshAuthentication = freshness;
            this.HomeRealm = hr;
            this.AuthenticationType = auth;
        }

        public int? RequiresFreshAuthentication { get; private set; }
        public Uri HomeRealm { get; private set; }
        public Uri Realm { get; private set; }
        public Uri AuthenticationType { get; private set; }
    }
}
