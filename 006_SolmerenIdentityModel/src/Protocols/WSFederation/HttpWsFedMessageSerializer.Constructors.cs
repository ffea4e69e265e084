namespace Solmeren.IdentityModel.Protocols.WSFederation
{
    using Solmeren.IdentityModel.Http;
    using Solmeren.IdentityModel.Protocols.WSTrust;

    public partial class HttpWsFedMessageSerializer
    {
        /// <summary>
        /// Incoming messages are decoded (wencoding) before their wreq/wresult is read as WS-Trust;
        /// outgoing ones go the other way. The payload binding also follows wreqptr/wresultptr,
        /// checked against the resolution endpoint.
        /// </summary>
        internal HttpWsFedMessageSerializer(WSTrustProtocolSerializer protocolSerializer, IResolutionEndpoint resolutionEndpoint)
            : base(MessageTypes, new IHttpBinding[] { new HttpWsFedEncodingBinding(), new HttpWsFedPayloadMessageBinding(protocolSerializer, resolutionEndpoint) })
        {
        }
    }
}
