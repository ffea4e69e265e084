using System;
using Solmeren.IdentityModel.Configuration;
using Microsoft.IdentityModel.Tokens;
using Solmeren.IdentityModel.Http;
using Solmeren.IdentityModel.Service.SecurityTokenService;

namespace Solmeren.IdentityModel.Protocols
{
    /// <summary>
    /// Provides the interface for protocol-specific coordinators.
    /// </summary>
    public interface IProtocolProvider
    {
        /// <summary>
        /// Gets the type of endpoint that this instance of an IProtocolProvider is responsible for.
        /// </summary>
        EndpointType EndpointType { get; }

        /// <summary>
        /// Gets an <see cref="HttpMessageSerializer"/>.
        /// </summary>
        HttpMessageSerializer MessageSerializer { get; }
        
        /// <summary>
        /// Gets the protocol metadata for the protocol provider.
        /// </summary>
        IProtocolMetadata Metadata { get; }

        /// <summary>
        /// Gets the ISecurityTokenServiceClient to use in the certificate validation process.
        /// </summary>
        ISecurityTokenServiceClient SecurityTokenServiceClient { get; }

        /// <summary>
        /// Gets if the message is a protocol response message.
        /// </summary>
        /// <param name="incomingResponse">IHttpProtocolMessage response message responded for a user request.</param>
        bool IsResponse(IHttpProtocolMessage incomingResponse);

        /// <summary>
        /// Gets if the message is a protocol request message.
        /// </summary>
        /// <param name="incomingResponse">IHttpProtocolMessage response message responded for a user request.</param>
        bool IsRequest(IHttpProtocolMessage incomingResponse);

        /// <summary>
        /// Gets if the message is a logout message.
        /// </summary>
        /// <param name="incomingResponse">IHttpProtocolMessage response message responded for a user request.</param>
        bool IsSignOut(IHttpProtocolMessage incomingResponse);


        /// <summary>
        /// Gets the SignOnRequestContext in the incoming response message
        /// </summary>
        /// <param name="incomingResponse">IHttpProtocolMessage response message responded for a user request.</param>
        /// <returns>The sign on request context of the message.</returns>
        SignOnRequestContext RequestInfo(IHttpProtocolMessage incomingResponse);

        /// <summary>
        /// Looks at the incoming protocol message and returns the RelayState (Saml11/Saml2/JsNotify protocols) or wctx (WsFed protocol) of the incoming message.
        /// </summary>
        /// <param name="incomingResponse">IHttpProtocolMessage response message responded for a user request.</param>
        string MessageContext(IHttpProtocolMessage incomingResponse);
        
        /// <summary>
        /// Builds an error message from the original http request and exception.
        /// </summary>
        /// <param name="exception">Exception to be handled.</param>
        /// <param name="replyUrl">Response Url to write to the http response.</param>
        /// <param name="context">Message context from which the session Id will be extracted from.</param>
        IHttpProtocolMessage BuildErrorResponse(Exception exception, Uri replyUrl, string context);

        /// <summary>
        /// Builds the authentication request message to be sent to the IdP.
        /// </summary>
        /// <param name="endpoint">Identity provider endpoint containing information about the protocol and binding to use.</param>
        /// <param name="issuerUri">Issuer Uri of the request.</param>
        /// <param name="replyUrl">The URI that tells the identity provider where to send the resultant sign-in token.</param>
        /// <param name="context">Message context from which the session Id will be extracted from.</param>
        IHttpProtocolMessage BuildAuthenticationRequest(IdentityProviderEndpoint endpoint, Uri issuerUri, Uri replyUrl, string context);
  
        /// <summary>
        /// Examines a protocol message for transportable security tokens and (if found) returns it inside of a container object.
        /// </summary>
        /// <param name="incomingResponse">IHttpProtocolMessage response message responded for a user request.</param>
        /// <param name="context">Message context from which the session Id will be extracted from.</param>
        /// <returns>An <see cref="SecurityTokenContainer"/></returns>
        SecurityTokenContainer GetSecurityTokenFromResponseMessage(IHttpProtocolMessage incomingResponse, out string context);
       
        /// <summary>
        /// Builds a response to a sign in request.  This response may be to protocol-specific 
        /// request or may indicate a client interaction is needed.
        /// </summary>
        /// <param name="requestMessage">Original request message that indicates the sign on is being made by the relying party (as opposed to, say, an end user.)</param>
        /// <param name="securityToken">A security token, including WS-Federation or SAML</param>
        /// <param name="onBehalfOf">The transformed security token that is going to be the token after the token transformation takes place.</param>
        HttpResponseContainer BuildSignInResponseWithOnBehalfOf(IHttpProtocolMessage requestMessage, SecurityTokenElement securityToken, SecurityTokenElement onBehalfOf);
    }
}
