using System;
using Solmeren.IdentityModel.Configuration;
using Microsoft.IdentityModel.Protocols.WSTrust;
using Microsoft.IdentityModel.Tokens;
using Solmeren.IdentityModel.Protocols;

namespace Solmeren.IdentityModel.Service.SecurityTokenService
{
    /// <summary>
    /// Provides the interface for Security Token Service clients.
    /// </summary>
    public interface ISecurityTokenServiceClient
    {
        /// <summary>
        /// Performs a token transformation for the session token - cookies are supported in the return value.
        /// </summary>
        /// <param name="request">Requested token.</param>
        /// <param name="securityToken">Token to be transformed.</param>
        /// <param name="singleSignOnToken">Token received as a response to the WS Trust call. This token is the
        /// same as the onBehalfOf token to check with comparison if the token failed on Single Sign On (wfresh = 0)</param>
        SecurityTokenElement RequestSessionToken(RequestSecurityToken request, SecurityTokenElement securityToken, out string singleSignOnToken);

        /// <summary>
        /// Performs a token return, and cookies are not supported in the return value.
        /// </summary>
        /// <param name="request">Requested token</param>
        /// <param name="signOnSecurityToken">Token received during sign on.</param>
        /// <param name="endpointType">End point type as configured in the service provider configuration section.</param>
        /// <param name="passiveBidning">Binding type as configured in the service provider configuration section.</param>
        RequestSecurityTokenResponse RequestBearerToken(RequestSecurityToken request, SecurityTokenElement signOnSecurityToken, EndpointType endpointType, out PassiveBinding passiveBidning);

        /// <summary>
        /// Returns a SecurityTokenElement instance from a string (RST or RSTR message)
        /// </summary>
        /// <param name="xmlToken">xml representation of token.</param>
        SecurityTokenElement ReadTokenFromString(string xmlToken);
    }
}
