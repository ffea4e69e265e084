/*
 * Issues tokens in process, by calling a token service directly. RequestToken works out the
 * caller's principal, SubmitRequest prepares the request and hands it to a token service created
 * from the configuration, and RequestToken then strips the token references from the result. The
 * principal comes from the passed token, else from the request's OnBehalfOf token, else from the
 * current Windows identity. An OnBehalfOf element that holds only a token object and no XML is
 * serialized and rebuilt as XML before the token is issued.
 */
using System;
using System.IO;
using System.Security.Principal;
using System.Xml;
using Microsoft.IdentityModel.Claims;
using Microsoft.IdentityModel.Protocols.WSTrust;
using Microsoft.IdentityModel.Tokens;

namespace Solmeren.IdentityModel.Service.SecurityTokenService
{
    class SolmerenSecurityTokenServiceClient: SecurityTokenServiceClient
    {
        public SolmerenSecurityTokenServiceClient(SolmerenSecurityTokenServiceConfiguration configuration)
            : base(configuration)
        {
            // The base constructor has already received the argument before this check runs.
            if (configuration == null)
                throw new ArgumentNullException("configuration");
        }

        /// <summary>
        /// Sends out a security token request on behalf of the specified principal.
        /// </summary>
        /// <param name="principal">The principal on whose behalf the token is to be requested.</param>
        /// <param name="request">The <see cref="T:RequestSecurityToken"/> message containing the request.</param>
        /// <returns>A <see cref="T:RequestSecurityTokenResponse"/> message associated with the response.</returns>
        internal RequestSecurityTokenResponse SubmitRequest(IClaimsPrincipal principal, RequestSecurityToken request)
        {
            if (request == null)
                throw new ArgumentNullException("request");
            
            // Only an OnBehalfOf with no XML form is rewritten; one that already has XML is passed
            // on unchanged.
            if (request.OnBehalfOf != null && request.OnBehalfOf.SecurityTokenXml == null)
            {
                XmlDocument doc = new XmlDocument();
                StringWriter sw = new StringWriter();
                SecurityTokenHandlerCollection securityTokenHandlerCollection = Configuration.SecurityTokenHandlerCollectionManager["OnBehalfOf"];
                using (XmlWriter xw = XmlWriter.Create(sw))
                {
                    securityTokenHandlerCollection.WriteToken(xw, request.OnBehalfOf.GetSecurityToken());
                }
                doc.LoadXml(sw.ToString());
                // The rebuilt element keeps the same handler collection that wrote the XML, so it
                // can read the token back.
                request.OnBehalfOf = new SecurityTokenElement(doc.DocumentElement, securityTokenHandlerCollection);
            }

            // Each call creates a new token service instance from the configuration.
            var response = Configuration.CreateSecurityTokenService().Issue(principal, request);
            return response;
        }

        public override RequestSecurityTokenResponse RequestToken(RequestSecurityToken request, SecurityTokenElement token)
        {
            if (request == null)
                throw new ArgumentNullException("request");
            IClaimsPrincipal callerPrincipal;
            // A non-Windows sign-on token comes as OnBehalfOf: its user is the caller.
            token = token ?? request.OnBehalfOf;
            if (token == null)
            {
                // With no token at all, the caller is whoever the current thread or process runs
                // as.
                WindowsIdentity identity = WindowsIdentity.GetCurrent();
                callerPrincipal = WindowsClaimsPrincipal.CreateFromWindowsIdentity(identity);
            }
            else
            {
                System.IdentityModel.Tokens.SecurityToken securityToken = token.GetSecurityToken();
                System.IdentityModel.Tokens.WindowsSecurityToken winToken = securityToken as System.IdentityModel.Tokens.WindowsSecurityToken;
                if (winToken != null)
                {
                    callerPrincipal = WindowsClaimsPrincipal.CreateFromWindowsIdentity(winToken.WindowsIdentity);
                }
                else
                {
                    // Any other token is validated by the configured handlers, and the identities
                    // they return form the principal.
                    ClaimsIdentityCollection claimsIdentities = Configuration.SecurityTokenHandlers.ValidateToken(securityToken);
                    callerPrincipal = new ClaimsPrincipal(claimsIdentities);
                }
            }

            var response = SubmitRequest(callerPrincipal, request);
            // Both the attached and the unattached references are removed from the response before
            // it is returned.
            response.RequestedAttachedReference = null;
            response.RequestedUnattachedReference = null;
            return response;

        }

    }
}
