/*
 * Serves the issuer's passive HTTP endpoint: each request is parsed by the protocol provider's
 * serializer and then either sent on to the sign-out page, answered directly, or sent on to the
 * interactive sign-in page. ProcessRequest stores the wrapped context and parsed message in
 * properties that SignIn, BuildSignInRequest and BuildErrorMessage later read, so those methods
 * depend on ProcessRequest having run first in the same request. SignIn covers three routes:
 * redirecting to a home-realm identity provider, reusing a single sign-on cookie, and turning an
 * identity provider's response back into a reply to the original relying-party request. The issuer
 * configuration is held in a static field read once per application domain.
 */
using System;
using System.Diagnostics.Contracts;
using System.Web;
using System.IdentityModel.Tokens;
using System.Linq;
using Solmeren.IdentityModel.Configuration;
using Diagnostic;
using Solmeren.IdentityModel.Http;
using Solmeren.IdentityModel.Protocols;
using Microsoft.IdentityModel.Claims;
using Microsoft.IdentityModel.Protocols.WSFederation;
using Microsoft.IdentityModel.SecurityTokenService;
using Solmeren.IdentityModel.Web;
using Solmeren.IdentityModel.Web.Session;
using Microsoft.IdentityModel.Tokens;

namespace Solmeren.IdentityModel.Service
{
    /// <summary>
    /// Handles HTTP requests for Token Issuer endpoints.
    /// </summary>
    public class ProtocolHttpHandler : IHttpHandler
    {
        /// <summary>
        /// Value of cookie to represent one Token Issuer.
        /// </summary>
        private const string PassiveContextItemName = "__ABCREQ";

        /// <summary>
        /// Token issuer configuration.
        /// </summary>
        private static TokenIssuerSection issuerConfig = TokenIssuerSection.Current;

        /// <summary>
        /// Initializes a new instance of the <see cref="ProtocolHttpHandler"/> class.
        /// </summary>
        /// <param name="protocolProvider">The protocol provider.</param>
        public ProtocolHttpHandler(IProtocolProvider protocolProvider)
        {
            Contract.Requires<ArgumentNullException>(protocolProvider != null);
            this.ProtocolProvider = protocolProvider;
        }

        #region IHttpHandler members
        /// <summary>
        /// Gets a value indicating whether another request can use the <see cref="T:System.Web.IHttpHandler"/> instance.
        /// </summary>
        /// <returns>
        /// <c>true</c> if the <see cref="T:System.Web.IHttpHandler"/> instance is reusable; otherwise, <c>false</c>.
        /// </returns>
        public bool IsReusable
        {
            // Returns false because Context and IncomingMessage hold per-request state, so one
            // instance must not serve a second request.
            get { return false; }
        }

        #endregion

        #region Context and properties need to use in the inherit classes.
        /// <summary>
        /// Gets the current <see cref="HttpContext"/>.
        /// </summary>
        /// <value>The current http context.</value>
        public HttpContextWrapper Context 
        { 
            // Null until ProcessRequest wraps the current HttpContext; the other methods here read
            // it without checking.
            get; 
            internal set; 
        }

        /// <summary>
        /// Gets the current <see cref="IncomingMessage"/>.
        /// </summary>
        /// <value>The current http context.</value>
        public IHttpProtocolMessage IncomingMessage 
        { 
            // Set by ProcessRequest, and replaced by SignIn with the original relying-party
            // request when an identity provider's response carries no token, so that
            // BuildErrorMessage reads that request.
            get; 
            internal set; 
        }

        /// <summary>
        /// Gets the protocol provider.
        /// </summary>
        /// <value>The protocol provider.</value>
        public IProtocolProvider ProtocolProvider
        {
            get;
            private set;
        }

        #endregion

        #region public methods

        /// <summary>
        /// Processes the HTTP request. 
        /// </summary>
        /// <param name="context">The context.</param>
        public virtual void ProcessRequest(HttpContext context)
        {
            Contract.Assume(context != null);
            // Context must be set before ReadIncomingMessage runs, because its HTTPS check reads
            // this.Context rather than its argument.
            this.Context = new HttpContextWrapper(context);
            this.IncomingMessage = ReadIncomingMessage(this.Context.Request);

            if (this.ProtocolProvider.IsSignOut(IncomingMessage))
            {
                // Sign-out is delegated to a page, so SignIn is never tried for a sign-out
                // message.
                this.Context.Server.Transfer("~/STS/SignOut.aspx");
            }
            else if (!SignIn(null))
            {
                // SignIn returned false, meaning no automatic sign-in was possible, so the request
                // falls back to the interactive page.
                string messageEncoded;
                messageEncoded = new HttpRequestContainer(IncomingMessage, ProtocolProvider).EncodeMessage();
                // The encoded message is added to the request's cookie collection rather than the
                // response's, so the page run by Server.Transfer, which shares this request, can
                // read it.
                Context.Request.Cookies.Add(new HttpCookie(PassiveContextItemName, 
                    HttpUtil.HtmlEncode(messageEncoded)));
                Context.Server.Transfer("~/STS/SignIn.aspx");
            }
        }
        #endregion

        #region protected methods
        /// <summary>
        /// Signins the specified token as OnBehalfOf.
        /// </summary>
        /// <param name="token">The token for OBO.</param>
        /// <returns>If sign in successs return <c>true</c> else return <c>false</c>.</returns>
        public virtual bool SignIn(SecurityToken token)
        {
            HttpResponseContainer outgoingMessage = null;
            SecurityTokenContainer tokenContainer = null;
            SessionCollection participants;
            if (this.ProtocolProvider.IsRequest(this.IncomingMessage))
            {
                SignOnRequestContext requestContext = this.ProtocolProvider.RequestInfo(this.IncomingMessage);
                SecurityTokenElement securityToken = null;
                SecurityTokenElement securityTokenOBO = null;
                // A null token means the caller is ProcessRequest, so the user is resolved from
                // home realm discovery or the single sign-on cookie; a non-null token is signed in
                // directly.
                if (token == null)
                {
                    //for home realm discovery
                    var homeRealm = requestContext.HomeRealm;
                    if (homeRealm != null)
                    {
                        // Only identity providers listed for the requesting realm are candidates,
                        // and the first whose Realm equals the requested home realm is chosen.
                        var passiveIdentityProviders = PassiveAuthentication.GetPassiveIdentityProviders(requestContext.Realm);
                        var identityProvider = passiveIdentityProviders.FirstOrDefault(p => p.Realm == homeRealm);

                        if (identityProvider != null)
                        {
                            HttpRequestContainer request = this.BuildSignInRequest(identityProvider);
                            request.ProtocolProvider.MessageSerializer.SendMessage(Context.Response, request.RequestMessage);
                            // True tells ProcessRequest that a redirect is already under way, so
                            // it must not transfer to the sign-in page.
                            return true;
                        }
                    }

                    if (!issuerConfig.SSOEnable)
                        return false;

                    string ssoCookies = PassiveAuthentication.ReadSingleSignOnCookies();
                    int? requireAuthentication = requestContext.RequiresFreshAuthentication;
                    // An empty cookie means no earlier sign-on; a fresh-authentication value of
                    // exactly 0 forbids reuse, so both cases return false and the user signs in
                    // interactively.
                    if (string.IsNullOrEmpty(ssoCookies) || (requireAuthentication.HasValue && requireAuthentication.Value == 0))
                    {
                        return false;
                    }

                    try
                    {
                        securityTokenOBO = this.ProtocolProvider.SecurityTokenServiceClient.ReadTokenFromString(ssoCookies);
                        // A positive value is a window in minutes from the cookie token's
                        // ValidFrom: created 10:00 with a value of 30, the limit is 10:30, so at
                        // 10:45 the cookie is rejected and false is returned.
                        if (requireAuthentication.HasValue && requireAuthentication.Value > 0)
                        {
                            var cookieCreationTime = securityTokenOBO.GetSecurityToken().ValidFrom;
                            //if the time span between coolie creation and now is greater than requireAuthentication,
                            //not use SSO
                            var creationExpiredTime = cookieCreationTime.AddMinutes(requireAuthentication.Value);
                            if (creationExpiredTime < DateTime.UtcNow)
                                return false;
                        }
                    }
                    catch (Exception ex)
                    {
                        // A cookie token that is not yet valid or has expired leads to interactive
                        // sign-in instead of an error; any other exception propagates.
                        if (ex is SecurityTokenNotYetValidException || ex is SecurityTokenExpiredException)
                        {
                            //for revoke case , wihtout the cookies for other audience.
                            return false;
                        }
                        
                        throw ex;
                    }
                }
                else
                {
                    // The supplied token is passed both as the subject token and as the
                    // on-behalf-of token, while the cookie route passes only the on-behalf-of
                    // token and leaves the subject null.
                    securityToken = new SecurityTokenElement(token);
                    securityTokenOBO = securityToken;
                }

                outgoingMessage = this.ProtocolProvider.BuildSignInResponseWithOnBehalfOf(this.IncomingMessage,
                                    securityToken, securityTokenOBO);
            }
            else if (this.ProtocolProvider.IsResponse(this.IncomingMessage))
            {
                string context;
                tokenContainer = this.ProtocolProvider.GetSecurityTokenFromResponseMessage(this.IncomingMessage, out context);
                // The context value is what links this response to the relying-party request
                // stored when the sign-in request was built, so without it there is nothing to
                // reply to.
                if (string.IsNullOrEmpty(context))
                {
                    throw DiagnosticTools.ExceptionUtil.ThrowHelperInvalidOperation(
                          "Response do not contains context value.");
                }

                string originalResponse = null;
                HttpRequestContainer requestContainer = PassiveAuthentication.GetRequestFromResponseContext(context,
                    true, out originalResponse);

                if (requestContainer == null)
                {
                    throw DiagnosticTools.ExceptionUtil.ThrowHelperInvalidOperation("Missing original request");
                }

                // Three outcomes: a token yields a sign-in response to the original request, an
                // original response string yields a container built from the original request, and
                // otherwise an error response is built.
                SecurityTokenElement securityTokenElement = tokenContainer.SecurityTokenElement;
                if (securityTokenElement != null)
                {
                    outgoingMessage = requestContainer.ProtocolProvider.BuildSignInResponseWithOnBehalfOf(
                                      requestContainer.RequestMessage, securityTokenElement, securityTokenElement);
                }
                else if (originalResponse != null)
                {
                    outgoingMessage = new HttpResponseContainer(requestContainer.RequestMessage,
                        requestContainer.ProtocolProvider);
                }
                else
                {
                    // Replaced before BuildErrorMessage runs, because that method reads the realm
                    // and context from IncomingMessage and must see the relying party's request,
                    // not the identity provider's response.
                    this.IncomingMessage = requestContainer.RequestMessage;
                    outgoingMessage = this.BuildErrorMessage(tokenContainer.Exception, requestContainer.ProtocolProvider);
                }
            }

            participants = PassiveAuthentication.ReadSessionCookies();
            if (tokenContainer != null)
            {
                // A WS-Federation participant only updates the sign-out target of the session
                // already read from the cookies; a SAML 2 participant is added as a new entry.
                if (tokenContainer.SessionParticipant is WSFederationSessionParticipant)
                {
                    WSFederationSession session = participants.Get<WSFederationSession>();
                    session.SignOutTarget = (tokenContainer.SessionParticipant as WSFederationSessionParticipant).SignOutCleanup;
                }
                else if (tokenContainer.SessionParticipant is Saml2SessionParticipant)
                {
                    participants.AddParticipant(typeof(Saml2Session), tokenContainer.SessionParticipant);
                }
            }

            // A null outgoing message, as when the message is neither a request nor a response,
            // sends nothing, yet SignIn still returns true.
            if (outgoingMessage != null)
            {
                //Keep cookie for sso.
                if (issuerConfig.SSOEnable && !string.IsNullOrEmpty(outgoingMessage.SingleSignOnToken))
                {
                    // Written only when single sign-on is enabled and the response carries a
                    // token, so a later request can take the cookie route above.
                    PassiveAuthentication.WriteSingleSignOnCookies(outgoingMessage.SingleSignOnToken);
                }

                //Keep cookie for sign out.
                foreach (var participant in outgoingMessage.SessionParticipants)
                {
                    // Participants from the response are merged into those read from the cookie,
                    // so sign-out can reach every party signed in during the session.
                    participants.AddParticipant(participant.Key, participant.Value);
                }

                // The cookies are written before the message is sent so that they belong to this
                // same response.
                PassiveAuthentication.WriteSessionCookie(participants);
                if (issuerConfig.LoopDetectionEnable)
                {
                    PassiveAuthentication.UpdateLoopDetectionCookie();
                }

                outgoingMessage.ProtocolProvider.MessageSerializer.SendMessage(Context.Response, outgoingMessage.ResponseMessage);
            }


            return true;
        }

        /// <summary>
        /// Builds the sign in request.
        /// </summary>
        /// <param name="identityProvider">The identity provider.</param>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException"><paramref name="identityProvider"/> is <c>null</c>.</exception>
        /// <exception cref="ArgumentException"><paramref name="identityProvider"/> is not a valid identity provider.</exception>
        public virtual HttpRequestContainer BuildSignInRequest(IdentityProvider identityProvider)
        {
            Contract.Requires<ArgumentNullException>(identityProvider != null, "identityProvider");
            Contract.Requires<ArgumentException>(identityProvider.Endpoints.Count > 0, "identityProvider");

            Uri localRealm = issuerConfig.IssuerUri;
            EndpointType endpointType = this.ProtocolProvider.EndpointType;
            // The current request is encoded into the outgoing message so that the identity
            // provider's reply can be matched back to it through the context value read in SignIn.
            string messageToken = new HttpRequestContainer(this.IncomingMessage,
                                      this.ProtocolProvider).EncodeMessage();
            if (issuerConfig.ContextHidden)
            {
                // With hidden context, the value returned by WriteContextCookies travels with the
                // request in place of the encoded message.
                messageToken = PassiveAuthentication.WriteContextCookies(messageToken);
            }
            //Get current request url.
            Uri requestUrl = Context.Request.Url;
            // The configured protocols build the request for the current endpoint type, naming
            // this issuer as the local realm and the current URL.
            HttpRequestContainer request = issuerConfig.Protocols.BuildSignInRequest(endpointType, 
                identityProvider, localRealm, requestUrl, messageToken);

            return request;
        }

        /// <summary>
        /// Reads the incoming message.
        /// </summary>
        /// <param name="httpRequest"></param>
        /// <returns></returns>
        /// <exception cref="HttpMessageException">No valid message paramter found in HTTP query.</exception>
        protected virtual IHttpProtocolMessage ReadIncomingMessage(HttpRequestBase httpRequest)
        {
            Contract.Ensures(Contract.Result<IHttpProtocolMessage>() != null);

            //Check messages request URI for SSL protection.
            if (issuerConfig.RequireSSL)
            {
                Contract.Assume(this.Context.Request.Url.IsAbsoluteUri);
                // The scheme is compared without regard to case, and any scheme other than https
                // is rejected before the body is parsed.
                if (!string.Equals(this.Context.Request.Url.Scheme,
                                   Uri.UriSchemeHttps, StringComparison.OrdinalIgnoreCase))
                {
                    throw DiagnosticTools.ExceptionUtil.ThrowHelperError(
                        new InvalidOperationException("The requires https. Access the page over an https connection."));
                }
            }

            IHttpProtocolMessage incomingMessage;
            try
            {
                incomingMessage = this.ProtocolProvider.MessageSerializer.ReadMessage(httpRequest);
            }
            catch (HttpMessageException ex)
            {
                // A parse failure is rethrown through the diagnostic helper so that every failure
                // leaves this method the same way.
                throw DiagnosticTools.ExceptionUtil.ThrowHelperError(ex);
            }

            // A null result from the serializer means no protocol message was found and is turned
            // into an HttpMessageException, so callers never get null.
            if (incomingMessage == null)
            {
                string message = "Cannot get protocol message from HTTP query. The following errors occured when trying to parse incoming HTTP request";
                throw DiagnosticTools.ExceptionUtil.ThrowHelperError(new HttpMessageException(message));
            }

            return incomingMessage;
        }

        /// <summary>
        /// Builds the error response.
        /// </summary>
        /// <param name="exception">The exception.</param>
        /// <returns>The <see cref="HttpResponseContainer"/>.</returns>
        protected HttpResponseContainer BuildErrorMessage(Exception exception, IProtocolProvider protocolProvider)
        {
            TokenIssuerSection config = TokenIssuerSection.Current;

            // The realm comes from IncomingMessage, so the caller must first point it at the
            // relying party's request.
            Uri returnToRealm = protocolProvider.RequestInfo(this.IncomingMessage).Realm;
            RelyingPartyElement returnToRelyingParty =
                config.RelyingPartyTrusts.GetItemByRealm(returnToRealm);
            // An error can only be returned to a configured relying party; an unknown realm raises
            // an invalid scope error instead.
            if (returnToRelyingParty == null)
            {
                throw DiagnosticTools.ExceptionUtil.ThrowHelperError(
                    new SecurityTokenService.InvalidScopeException(returnToRealm.AbsoluteUri));
            }

            EndpointType endpointType = protocolProvider.EndpointType;
            PassiveBinding responseBinding = PassiveBinding.Post;
            Uri returnToEndpointUrl = null;

            if (returnToRelyingParty.PassiveEndpoints != null)
            {
                // The first passive endpoint whose endpoint type matches the provider's is used,
                // and later matches are ignored.
                foreach (PassiveEndpointElement passiveEndpoint in returnToRelyingParty.PassiveEndpoints)
                {
                    //Compare endpoint type...
                    if (passiveEndpoint.EndpointType == endpointType)
                    {
                        returnToEndpointUrl = passiveEndpoint.Location;
                        responseBinding = passiveEndpoint.Binding;
                        break;
                    }
                }
            }

            // No endpoint of the matching type means the error cannot be delivered, so an
            // exception is thrown.
            if (returnToEndpointUrl == null)
            {
                throw DiagnosticTools.ExceptionUtil.ThrowHelperError(
                    new InvalidOperationException("Not found Endpoint Type."));
            }

            // The relying party's context value is echoed in the error response so it can link the
            // reply to its own request.
            string requestContext = protocolProvider.MessageContext(this.IncomingMessage);
            return new HttpResponseContainer(protocolProvider.BuildErrorResponse(exception, 
                returnToEndpointUrl, requestContext), protocolProvider);
        }
        #endregion
    }
}
