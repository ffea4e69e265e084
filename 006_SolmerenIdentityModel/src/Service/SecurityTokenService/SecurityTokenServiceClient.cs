using System;
using System.Diagnostics.Contracts;
using System.IdentityModel.Tokens;
using System.IO;
using System.ServiceModel;
using System.Web;
using System.Xml;
using Solmeren.IdentityModel.Configuration;
using Solmeren.IdentityModel.Extensions;
using Solmeren.IdentityModel.Protocols;
using Solmeren.IdentityModel.Protocols.WSSecureConversation;
using Microsoft.IdentityModel.Configuration;
using Microsoft.IdentityModel.Protocols.WSTrust;
using Microsoft.IdentityModel.SecurityTokenService;
using Microsoft.IdentityModel.Tokens;
using SecurityTokenHandlerCollectionManager = Microsoft.IdentityModel.Tokens.SecurityTokenHandlerCollectionManager;

namespace Solmeren.IdentityModel.Service.SecurityTokenService
{
    /// <summary>
    /// This class helps create client channels to interface with a security token service.
    /// </summary>
    public abstract class SecurityTokenServiceClient : ISecurityTokenServiceClient
    {
        private readonly SecurityTokenServiceConfiguration config;

        /// <summary>
        /// Sends a WS-Trust request to retrieve a session cookie for the targeted endpoint.
        /// </summary>
        /// <param name="request">The WS-Trust request</param>
        /// <param name="securityToken">The Indigo sign on token on behalf of which the session cookie is requested.</param>
        /// <param name="singleSignOnToken">When this method concludes, contains the retrieved single sign on token.</param>
        /// <returns>The sign on token to be used for subsequent token request or session requests.</returns>
        public SecurityTokenElement RequestSessionToken(RequestSecurityToken request, SecurityTokenElement securityToken, out string singleSignOnToken)
        {
            Contract.Requires<ArgumentNullException>(request != null, "request");

            // The out value stays null unless a session token is actually requested.
            singleSignOnToken = null;

            SecurityTokenElement toBeReturned;
            if (securityToken != null)
            {
                WindowsSecurityToken windowsSecurityToken = null;
                // A token without XML may be a Windows token. Such a token is sent as the
                // request's own token rather than as OnBehalfOf.
                if (securityToken.SecurityTokenXml == null)
                {
                    windowsSecurityToken = securityToken.GetSecurityToken() as WindowsSecurityToken;
                }

                // The session token is requested for this issuer's own name, not for the relying
                // party.
                RequestSecurityToken sessionRequest = new RequestSecurityToken
                {
                    TokenType = SessionConstants.TokenType,
                    AppliesTo = new EndpointAddress(this.config.TokenIssuerName),
                    AdditionalContext = request.AdditionalContext,
                    OnBehalfOf = windowsSecurityToken == null ? securityToken : null
                };

                // An answer to an interactive challenge has to travel with the session request.
                if (request.Properties.ContainsKey("InteractiveChallengeResponse"))
                {
                    sessionRequest.Properties.Add("InteractiveChallengeResponse", request.Properties["InteractiveChallengeResponse"]);
                }

                RequestSecurityTokenResponse response = this.RequestToken(sessionRequest, windowsSecurityToken != null ? securityToken : null);
                Contract.Assert(response != null);
                Contract.Assert(response.RequestedSecurityToken != null);

                toBeReturned = response.RequestedSecurityToken.ToSecurityTokenElement(this.Configuration.SecurityTokenHandlerCollectionManager[SecurityTokenHandlerCollectionManager.Usage.OnBehalfOf]);
                // The element and its string form are both produced with the OnBehalfOf handler
                // collection. ReadTokenFromString reads the string back with the same collection.
                singleSignOnToken = toBeReturned.WriteToString(this.Configuration.SecurityTokenHandlerCollectionManager[SecurityTokenHandlerCollectionManager.Usage.OnBehalfOf]);
            }
            else
            {
                // Without a sign-on token, the request's OnBehalfOf is passed back unchanged.
                toBeReturned = request.OnBehalfOf;
            }

            return toBeReturned;
        }

        /// <summary>
        /// Sends a WS-Trust request.
        /// </summary>
        /// <param name="request">The WS-Trust request</param>
        /// <param name="signOnSecurityToken">The Indigo sign on token on behalf of which the request token is requested.</param>
        /// <returns>The RSTR returned from the issuer or this STS.</returns>
        public RequestSecurityTokenResponse RequestBearerToken(RequestSecurityToken request, SecurityTokenElement signOnSecurityToken, EndpointType endpointType, out PassiveBinding passiveBidning)
        {
            Contract.Requires<ArgumentNullException>(request != null);
            Contract.Ensures(Contract.Result<RequestSecurityTokenResponse>() != null);
            Contract.Ensures(Contract.Result<RequestSecurityTokenResponse>().ReplyTo != null);
            // Post is used unless the response carries a PassiveBinding property.
            passiveBidning = PassiveBinding.Post;

            WindowsSecurityToken windowsSecurityToken = null;
            if (signOnSecurityToken != null && signOnSecurityToken.SecurityTokenXml == null)
            {
                windowsSecurityToken = signOnSecurityToken.GetSecurityToken() as WindowsSecurityToken;
            }

            // The caller's request is modified in place: endpoint type, OnBehalfOf and remote
            // address are set on it.
            request.Properties.Add("PassiveEndpointType", endpointType);
            request.OnBehalfOf = windowsSecurityToken == null ? signOnSecurityToken : null;

            request.Properties.Add("RemoteAddress", GetIPAddress());
            RequestSecurityTokenResponse response = this.RequestToken(request, windowsSecurityToken != null ? signOnSecurityToken : null);

            Contract.Assert(response != null, "RSTR MUST be present");
            Contract.Assert(response.RequestedSecurityToken != null || response.Properties.ContainsKey("InteractiveChallenge"), "RequestedSecurityToken or InteractiveChallenge MUST be present in RSTR");
            if (response.Properties.ContainsKey("PassiveBinding"))
            {
                passiveBidning = (PassiveBinding)response.Properties["PassiveBinding"];
                // The binding is taken out of the response properties once it has been copied to
                // the out parameter.
                response.Properties.Remove("PassiveBinding");
            }

            return response;
        }

        /// <summary>
        /// Reads an XML string and converts it in a SecurityTokenElement.
        /// </summary>
        /// <param name="xmlToken">The XML to be deserialized.</param>
        /// <returns>The SecurityTokenElement object.</returns>
        public SecurityTokenElement ReadTokenFromString(string xmlToken)
        {
            SecurityTokenElement token = null;
            // A null or empty string gives a null token without validation.
            if (!String.IsNullOrEmpty(xmlToken))
            {
                SecurityTokenHandlerCollection shc = this.Configuration.SecurityTokenHandlerCollectionManager[SecurityTokenHandlerCollectionManager.Usage.OnBehalfOf];
                using (StringReader reader = new StringReader(xmlToken))
                {
                    using (XmlReader xmlReader = XmlReader.Create(reader))
                    {
                        XmlDocument doc = new XmlDocument();
                        // Whitespace is kept so that the token XML, and any signature over it, is
                        // read exactly as received.
                        doc.PreserveWhitespace = true;
                        doc.Load(xmlReader);
                        token = new SecurityTokenElement(doc.DocumentElement, shc);
                    }
                }

                // The token is validated before it is returned. A validation failure surfaces as
                // an exception from this method.
                shc.ValidateToken(token.GetSecurityToken());
            }

            return token;
        }

        /// <summary>
        /// Sends a WS-Trust request.
        /// </summary>
        /// <param name="request">The WS-Trust request</param>
        /// <param name="token">The token on behalf of which the request is sent.</param>
        /// <returns>The RSTR returned from the issuer or this STS.</returns>
        public abstract RequestSecurityTokenResponse RequestToken(RequestSecurityToken request, SecurityTokenElement token);

        /// <summary>
        /// Gets the configuration object for the issuer STS.
        /// </summary>
        /// <value>The configuration object.</value>
        public SecurityTokenServiceConfiguration Configuration
        {
            get
            {
                return this.config;
            }
        }
        
        /// <summary>
        /// Creates an instance of the WSTrustChannel class.
        /// </summary>
        /// <param name="configuration">The issuer configuration object.</param>
        protected SecurityTokenServiceClient(SecurityTokenServiceConfiguration configuration)
        {
            Contract.Requires<ArgumentNullException>(configuration != null, "configuration");
            // The configuration is fixed for the client's lifetime.
            this.config = configuration;
        }
        
        private static string GetIPAddress()
        {
            // This needs a current HTTP request. Outside ASP.NET, HttpContext.Current is null.
            HttpContext context = HttpContext.Current;
            string ipAddress = context.Request.ServerVariables["HTTP_X_FORWARDED_FOR"];

            if (!string.IsNullOrEmpty(ipAddress))
            {
                string[] addresses = ipAddress.Split(',');
                if (addresses.Length != 0)
                {
                    // The first X-Forwarded-For entry is used. A header of "client, proxy" gives
                    // "client", without trimming.
                    return addresses[0];
                }
            }

            // REMOTE_ADDR is used only when X-Forwarded-For is absent or empty.
            return context.Request.ServerVariables["REMOTE_ADDR"];
        }
    }
}
