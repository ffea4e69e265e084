/*
 * Serves browser-based (passive) sign-in, sign-out and error replies for a token issuer, with its
 * state kept in cookies between round trips. SignIn builds a response to a relying party's request
 * from a freshly issued token or a stored single sign-on token. When an identity provider answers,
 * SignIn maps that answer back to the original request through a context value, which is either an
 * encoded request or a Guid naming a context cookie. Per-request state comes from
 * HttpContext.Current, PassiveContext.Current and TokenIssuerSection.Current. The static cookie
 * managers and the SessionNames map are created once when the type is initialized and are shared
 * by all requests.
 */
namespace Solmeren.IdentityModel.Web
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.Diagnostics.CodeAnalysis;
    using System.IdentityModel.Tokens;
    using System.Linq;
    using System.Reflection;
    using System.Security;
    using System.ServiceModel.Security;
    using System.Text;
    using System.Web;
    using System.Web.Routing;
    using Solmeren.IdentityModel.Configuration;
    using Solmeren.IdentityModel.Http;
    using Solmeren.IdentityModel.Properties;
    using Solmeren.IdentityModel.Protocols;
    using Solmeren.IdentityModel.Protocols.HomeRealmDiscovery;
    using Solmeren.IdentityModel.Protocols.Saml2;
    using Solmeren.IdentityModel.Protocols.WSFederation;
    using Solmeren.IdentityModel.Service.SecurityTokenService;
    using Solmeren.IdentityModel.Service.SingleLogoutService;
    using Solmeren.IdentityModel.Utilities;
    using Solmeren.IdentityModel.Web.Http;
    using Solmeren.IdentityModel.Web.Session;
    using Diagnostic;
    using Microsoft.IdentityModel.Claims;
    using Microsoft.IdentityModel.Configuration;
    using Microsoft.IdentityModel.SecurityTokenService;
    using Microsoft.IdentityModel.Tokens;
    using WS = System.ServiceModel;
    using System.Diagnostics.Contracts;

    [SuppressMessage("Microsoft.StyleCop.CSharp.OrderingRules", "SA1202:ElementsMustBeOrderedByAccess", Justification = "Grouped By types.")]
    public static class PassiveAuthentication
    {
        /// <summary>
        /// Holds the single sign-on token under one fixed cookie name; Read, Write and
        /// DeleteSingleSignOnCookies all go through this manager.
        /// </summary>
        private static readonly NamedCookieManager SsoCookieManager = new NamedCookieManager("ABCSTSSSO");

        /// <summary>
        /// Stores each session object in its own cookie, keyed by the names held in SessionNames.
        /// </summary>
        private static readonly SessionCookieManager SessionCookieManager = new SessionCookieManager();

        /// <summary>
        /// Stores encoded request messages under a Guid; WriteContextCookies and GetContextCookies
        /// use it to carry a request across a trip to an identity provider.
        /// </summary>
        private static readonly ContextCookieManager ContextCookieManager = new ContextCookieManager();

        private static readonly RequestCookieManager OriginalRequestCookieManager = new RequestCookieManager();

        /// <summary>
        /// Persists the first-issue time and token count that UpdateLoopDetectionCookie checks.
        /// </summary>
        private static readonly LoopDetectionCookieManager LoopDetectionCookieManager = new LoopDetectionCookieManager();

        /// <summary>
        /// Built by reflection when the type is initialized. WriteSessionCookie indexes this map by
        /// a session's runtime type, so a session type that is missing from it makes that lookup
        /// throw KeyNotFoundException.
        /// </summary>
        private static readonly IDictionary<Type, string> SessionNames = InitializeSessionNames();

        /// <summary>
        /// Returns true only when the Authorization header starts with "Basic" (in any case) and
        /// its decoded text contains a colon. Otherwise it returns false and leaves both outputs
        /// null. Text that is not valid Base64 makes Convert.FromBase64String throw
        /// FormatException.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1021:AvoidOutParameters", Justification = "Getting two parameters.")]
        public static bool ExtractCredentialsFromHttpAuthorizationHeader(HttpContext context, out string userName, out string password)
        {
            Contract.Requires<ArgumentNullException>(context != null, "context");
            userName = null;
            password = null;

            string authHeader = context.Request.Headers["Authorization"];
            if (authHeader != null && authHeader.StartsWith("Basic", StringComparison.OrdinalIgnoreCase))
            {
                // Skips the six characters of "Basic " and trims what follows, leaving only the
                // Base64 payload.
                string encodedUserNamePasswordString = authHeader.Substring(6).Trim();

                // Splits at the first colon only, so a password may contain colons: "alice:pa:ss"
                // gives user "alice" and password "pa:ss".
                string[] splittedUserNamePassword =
                    Encoding.GetEncoding("Windows-1252").GetString(Convert.FromBase64String(encodedUserNamePasswordString))
                        .Split(new[] { ':' }, 2);

                // When the decoded text has no colon, Split returns a single element and the
                // method returns false.
                if (splittedUserNamePassword.Length == 2)
                {
                    userName = splittedUserNamePassword[0];
                    password = splittedUserNamePassword[1];
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Sends a 401 challenge asking the browser for Basic credentials; the realm is inserted
        /// between the quotes exactly as given.
        /// </summary>
        public static void RequestCredentialsViaHttpAuthorizationHeader(HttpContext context, string realm)
        {
            Contract.Requires<ArgumentNullException>(context != null, "context");
            Contract.Requires<ArgumentNullException>(!string.IsNullOrEmpty(realm), "realm");

            // Clear discards any buffered output so only the challenge reaches the client.
            // Response.End then stops further processing of the request.
            context.Response.Clear();
            context.Response.StatusCode = 401;
            context.Response.AddHeader("WWW-Authenticate", "Basic realm=\"" + realm + "\"");
            context.Response.End();
        }

        /// <summary>
        /// Registras defailt routes for global.asax.
        /// </summary>
        /// <param name="routes">Destination Route collection.</param>
        public static void RegisterRoutes(RouteCollection routes)
        {
            Contract.Requires<ArgumentNullException>(routes != null);

            var section = TokenIssuerSection.Current;

            RoutesGenerator.RegisterRoutes(routes, section);
        }

        /// <summary>
        /// It invokes when skip authorization targeting resource is STS.
        /// </summary>
        /// <param name="routes">The STS Route collection.</param>
        /// <param name="httpContext">Current HttpContextBase</param>
        public static void SkipRoutesAuthorization(RouteCollection routes, HttpContextBase httpContext)
        {
            // Marks the request to skip authorization when any route in the collection matches it.
            // GetRouteData returns null when none matches, and the flag is then left unchanged.
            Contract.Requires<ArgumentNullException>(routes != null);

            var routeData = routes.GetRouteData(httpContext);

            if (routeData != null)
            {
                httpContext.SkipAuthorization = true;
            }
        }

        /// <summary>
        /// Occurs when an unhandled exception is thrown during the processing of a passive request.
        /// </summary>
        [SuppressMessage(
            "Microsoft.Design",
            "CA1009:DeclareEventHandlersCorrectly",
            Justification = "This is an event.")]
        public static event EventHandler<RequestProcessingErrorEventArgs> RequestFailed;

        /// <summary>
        /// Occurs when the WS-Trust response is carried by the HTTP reply.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1009:DeclareEventHandlersCorrectly", Justification = "This is an event.")]
        public static event EventHandler<RequestProcessingEventArgs> ResponseCreated;

        /// <summary>
        /// Occurs when requested list of IdentityProviders.
        /// This can be used for filter list and multiple identity provider.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1009:DeclareEventHandlersCorrectly", Justification = "This is an event.")]
        public static event EventHandler<IdentityProvidersEventArgs> GetIdentityProviders;

        /// <summary>
        /// Gets the message realm.
        /// </summary>
        /// <param name="incomingMessage">The incoming message.</param>
        public static Uri GetMessageRealm(IHttpProtocolMessage incomingMessage)
        {
            var section = TokenIssuerSection.Current;

            // The realm comes from the request information that the configured protocols extract
            // from the message.
            var info = section.Protocols.RequestInfo(incomingMessage);
            return info.Realm;
        }

        /// <summary>
        /// Generates a response to an incoming WS-Federation sign-in or Saml2p authenticaton request. 
        /// </summary>
        /// <param name="token">
        /// The token to be returned to the RP.
        /// </param>
        /// <returns><code>true</code> when sign-in successed or not raise event for interrupt default handler.</returns>
        /// <exception cref="RequestFailedException"></exception>
        public static bool SignIn(SecurityToken token)
        {
            // SignIn returns false when the user still has to authenticate: no SSO token, fresh
            // authentication demanded with zero minutes, an SSO token older than the allowed age,
            // or an expired or not-yet-valid token. In every other case it returns true, including
            // when it redirects to a home realm or a ResponseCreated handler cancels.
            HttpResponseContainer container = null;
            SecurityTokenContainer securityTokenContainer = null;
            var context = HttpContext.Current;
            var passiveContext = PassiveContext.Current;
            var section = TokenIssuerSection.Current;

            try
            {
                var protocolProvider = passiveContext.IncomingContainer.ProtocolProvider;

                var config = section.SecurityTokenService.SecurityTokenServiceConfiguration;

                // add on behalf of security token handler
                var saml2bidning =
                    protocolProvider.MessageSerializer.IncomingBidnings.OfType<HttpSaml2PayloadMessageBinding>()
                        .FirstOrDefault();
                // Only for a SAML2 payload binding: its handler collection is registered under
                // "OnBehalfOf", and its SAML2 assertion handler replaces the matching handler in
                // the STS configuration.
                if (saml2bidning != null)
                {
                    config.SecurityTokenHandlerCollectionManager["OnBehalfOf"] =
                        saml2bidning.ProtocolSerializer.SecurityTokenHandlers;

                    var saml2handler =
                        saml2bidning.ProtocolSerializer.SecurityTokenHandlers[
                            "urn:oasis:names:tc:SAML:2.0:assertion"];

                    config.SecurityTokenHandlers.AddOrReplace(saml2handler);
                }

                // The client is created after the handler changes above, so it is built from the
                // updated configuration.
                var tokenService = new SolmerenSecurityTokenServiceClient(config);

                // There are two cases: the incoming message is a relying party's request, or a
                // response coming back from an identity provider.
                if (protocolProvider.IsRequest(passiveContext.IncomingMessage))
                {
                    var rst = protocolProvider.RequestInfo(passiveContext.IncomingMessage);

                    SecurityTokenElement sktokenServiceToken = null;
                    SecurityTokenElement sktokenOnBehalfOf = null;

                    if (token == null)
                    {
                        var homeRealm = rst.HomeRealm;
                        // A home realm only redirects when it equals the realm of a listed
                        // provider, and that list may be filtered by GetIdentityProviders
                        // handlers. An unknown home realm falls through to single sign-on.
                        if (homeRealm != null)
                        {
                            // Check to see if this is a valid identity provider
                            var idp = PassiveAuthentication.GetPassiveIdentityProviders(rst.Realm)
                                .FirstOrDefault(p => p.Realm == homeRealm);

                            if (idp != null)
                            {
                                PassiveAuthentication.RedirectToIdentityProvider(idp);
                                return true;
                            }
                        }

                        // The value is read as minutes: null places no limit, 0 forces a fresh
                        // login, and a positive value accepts the SSO token only if it was issued
                        // within that many minutes.
                        var maxFreshTokenAge = rst.RequiresFreshAuthentication;
                        if (string.IsNullOrEmpty(passiveContext.SingleSignOnToken) ||
                            (maxFreshTokenAge.HasValue && maxFreshTokenAge.Value == 0))
                        {
                            return false;
                        }

                        try
                        {
                            sktokenOnBehalfOf = tokenService.ReadTokenFromString(passiveContext.SingleSignOnToken);

                            if (maxFreshTokenAge.HasValue && maxFreshTokenAge.Value > 0)
                            {
                                // Example: ValidFrom 10:00 with a limit of 30 gives 10:30, so at
                                // 10:31 UTC the method returns false and the user must sign in
                                // again.
                                var freshTokenAge = sktokenOnBehalfOf.GetSecurityToken().ValidFrom;
                                var freshTokenUntil = freshTokenAge.AddMinutes(maxFreshTokenAge.Value);

                                if (freshTokenUntil < DateTime.UtcNow)
                                {
                                    return false;
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // Only expiry and not-yet-valid errors mean "authenticate again". Any
                            // other read failure is rethrown and reaches the outer catch.
                            if (ex is SecurityTokenNotYetValidException || ex is SecurityTokenExpiredException)
                            {
                                return false;
                            }

                            throw;
                        }
                    }
                    else
                    {
                        // Use issued token from STS
                        sktokenServiceToken = new SecurityTokenElement(token);
                        // The same token serves as both the issued token and the on-behalf-of
                        // token.
                        sktokenOnBehalfOf = sktokenServiceToken;
                    }

                    container = passiveContext.IncomingContainer.ProtocolProvider.BuildSignInResponseWithOnBehalfOf(
                        passiveContext.IncomingMessage,
                        sktokenServiceToken,
                        sktokenOnBehalfOf);
                }
                else if (passiveContext.IsResponse)
                {
                    string responseContext;
                    // The response must carry a context value, because only that value leads back
                    // to the original request.
                    securityTokenContainer = section.Protocols.GetSecurityTokenFromResponseMessage(
                        passiveContext.IncomingMessage,
                        out responseContext);

                    if (string.IsNullOrEmpty(responseContext))
                    {
                        throw DiagnosticTools.ExceptionUtil.ThrowHelperInvalidOperation(
                            "Response do not contains context value.");
                    }

                    string deleteCookie;
                    // Passing true deletes the context cookie once it has been read. The out value
                    // is an empty string when the request was decoded from stored data, and null
                    // when it was built for an unsolicited response or nothing was found.
                    var requestContainer = PassiveAuthentication.GetRequestFromResponseContext(
                        responseContext,
                        true,
                        out deleteCookie);

                    // Null here means the context held no data, or decoding failed and the
                    // unsolicited-response fallback was disabled.
                    if (requestContainer == null)
                    {
                        throw DiagnosticTools.ExceptionUtil.ThrowHelperInvalidOperation("Missing original request");
                    }

                    var skissued = securityTokenContainer.SecurityTokenElement;
                    if (skissued != null)
                    {
                        // Answers the original relying-party request with the token from the
                        // identity provider, used for both token arguments.
                        container =
                            requestContainer.ProtocolProvider.BuildSignInResponseWithOnBehalfOf(
                                requestContainer.RequestMessage,
                                skissued,
                                skissued);
                    }
                    else if (deleteCookie != null)
                    {
                        // EnableUseContextForIdpInitiatedSignOn && preserveRequest
                        container =
                            new HttpResponseContainer(
                                requestContainer.RequestMessage,
                                requestContainer.ProtocolProvider);
                    }
                    else
                    {
                        // ReturnError reads the realm and protocol from PassiveContext, so the
                        // original request must be made current first. The container stays null,
                        // so nothing further is sent from this method.
                        passiveContext.IncomingContainer = requestContainer;

                        PassiveAuthentication.ReturnError(securityTokenContainer.Exception);
                    }
                }
            }
            catch (Exception ex)
            {
                DiagnosticTools.ExceptionUtil.ThrowHelperError(ex);

                // Handle exceptions
                var eventArgs = new RequestProcessingErrorEventArgs(ex);
                // A handler can set Cancel to suppress RequestFailedException. SignIn then goes
                // on, usually with a null container, and returns true without sending anything.
                if (RequestFailed != null)
                {
                    RequestFailed.Invoke(null, eventArgs);
                }

                if (!eventArgs.Cancel)
                {
                    throw new RequestFailedException("SignIn", ex);
                }
            }

            if (securityTokenContainer != null)
            {
                if (securityTokenContainer.SessionParticipant != null)
                {
                    // Exact type comparisons are used here, so a subclass of either participant
                    // type matches neither branch. A WS-Federation participant only sets the
                    // sign-out target, while a SAML2 participant is added to the SAML2 session.
                    if (securityTokenContainer.SessionParticipant.GetType() ==
                        typeof(WSFederationSessionParticipant))
                    {
                        var wsFederationSession = passiveContext.Session.Get<WSFederationSession>();
                        wsFederationSession.SignOutTarget =
                            (securityTokenContainer.SessionParticipant as WSFederationSessionParticipant)
                                .SignOutCleanup;
                    }
                    else if (securityTokenContainer.SessionParticipant.GetType() ==
                             typeof(Saml2SessionParticipant))
                    {
                        passiveContext.Session.AddParticipant(
                            typeof(Saml2Session),
                            securityTokenContainer.SessionParticipant);
                    }
                }
            }

            if (container != null)
            {
                // A handler that sets Cancel takes over the response: no cookies are written and
                // no message is sent.
                if (ResponseCreated != null)
                {
                    var responseCreatedEventArgs = new RequestProcessingEventArgs(container.ResponseMessage);
                    ResponseCreated(null, responseCreatedEventArgs);
                    if (responseCreatedEventArgs.Cancel)
                    {
                        return true;
                    }
                }

                // The SSO cookie is written only when SSO is enabled and the response carries a
                // token.
                if (section.SSOEnable && !string.IsNullOrEmpty(container.SingleSignOnToken))
                {
                    WriteSingleSignOnCookies(container.SingleSignOnToken);
                }

                // Participants are added before the session cookie is written, so the cookie
                // includes them.
                foreach (var kv in container.SessionParticipants)
                {
                    passiveContext.Session.AddParticipant(kv.Key, kv.Value);
                }

                WriteSessionCookie(passiveContext.Session);

                // This call is outside the try block, so its InvalidRequestException propagates
                // directly and does not raise RequestFailed.
                if (section.LoopDetectionEnable)
                {
                    PassiveAuthentication.UpdateLoopDetectionCookie();
                }

                // The message is sent last, so all cookies above are added to the response before
                // the message is written.
                container.ProtocolProvider.MessageSerializer.SendMessage(
                    new HttpResponseWrapper(context.Response),
                    container.ResponseMessage);
            }

            return true;
        }

        /// <summary>
        /// Handles an incoming SAML2 logout message through SingleLogoutService. If the message is
        /// not an HttpSaml2Message2 with a payload, nothing is sent.
        /// </summary>
        [Obsolete]
        public static void SamlSignOut()
        {
            var context = HttpContext.Current;
            var passiveContext = PassiveContext.Current;
            var section = TokenIssuerSection.Current;

            IHttpProtocolMessage response = null;

            try
            {
                var incomingRequest = passiveContext.IncomingMessage as HttpSaml2Message2;
                if (incomingRequest != null)
                {
                    var payload = incomingRequest as IHttpPayloadMessage<Saml2Message>;
                    if (payload != null && payload.Payload != null)
                    {
                        var session = passiveContext.Session.Get<Saml2Session>();
                        var slo = new SingleLogoutService(session);

                        response = slo.Logout(payload.Payload, incomingRequest.RelayState);
                        // The session cookies are rewritten after logout so they reflect the
                        // sessions the logout changed.
                        PassiveAuthentication.WriteSessionCookie(passiveContext.Session);
                    }
                }
            }
            catch (Exception ex)
            {
                DiagnosticTools.ExceptionUtil.ThrowHelperError(ex);

                // Unlike SignIn, handlers here cannot cancel: the wrapped exception is thrown
                // after they run.
                if (RequestFailed != null)
                {
                    RequestFailed(null, new RequestProcessingErrorEventArgs(ex));
                }

                throw new RequestFailedException("SamlSignOut", ex);
            }

            if (response != null)
            {
                section.Protocols.SendMessage(response, new HttpResponseWrapper(context.Response));
            }
        }

        /// <summary>
        /// Returns the reply address of a WS-Federation sign-out message, but only when it belongs
        /// to a trusted relying party; otherwise it returns null.
        /// </summary>
        [Obsolete]
        public static Uri GetSignOutReplyUrl()
        {
            var context = HttpContext.Current;
            var passiveContext = PassiveContext.Current;

            if (passiveContext.IsSignOut)
            {
                Uri replyToUrl = null;

                var get = passiveContext.IncomingMessage as HttpWsFedSignOutRequestMessage;
                if (get != null)
                {
                    if (get.Reply != null)
                    {
                        replyToUrl = get.Reply;
                    }
                }

                var post = passiveContext.IncomingMessage as HttpWsFedSignOutCleanupRequestMessage;
                if (post != null)
                {
                    if (post.Reply != null)
                    {
                        replyToUrl = post.Reply;
                    }
                }

                if (replyToUrl != null)
                {
                    var section = TokenIssuerSection.Current;
                    // Only scheme, host and port are compared, case-insensitively, against the
                    // WS-Federation endpoints of all relying-party trusts. Two URLs that differ
                    // only in their path therefore match.
                    var found = section.RelyingPartyTrusts.Cast<TrustRelationshipElement>().Any(
                        t =>
                        t.PassiveEndpoints.Cast<PassiveEndpointElement>().Any(
                            e =>
                            e.EndpointType == EndpointType.WsFed &&
                            Uri.Compare(e.Location, replyToUrl, UriComponents.SchemeAndServer, UriFormat.SafeUnescaped, StringComparison.OrdinalIgnoreCase) == 0));

                    if (found)
                    {
                        return replyToUrl;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Builds the URL of a WS-Federation sign-out cleanup request for the given address using
        /// the WS-Federation message serializer.
        /// </summary>
        [Obsolete]
        public static Uri GetSignOutCleanupUrl(Uri uri)
        {
            try
            {
                var request = new HttpWsFedSignOutCleanupRequestMessage(uri, HttpDeliveryMethods.VerbMask);
                var section = TokenIssuerSection.Current;
                var protocol = section.Protocols[EndpointType.WsFed];
                return new Uri(protocol.MessageSerializer.GetRequestUrl(request));
            }
            catch (Exception exception)
            {
                // Fatal exceptions pass through unchanged; any other failure is wrapped in
                // RequestFailedException.
                if (ExceptionUtility.IsFatal(exception))
                {
                    throw;
                }

                throw new RequestFailedException("An error occurred while processing the request. Contact your administrator for details.", exception);
            }
        }

        /// <summary>
        /// Sends an error response for the current incoming message to the relying party's endpoint
        /// for the same protocol.
        /// </summary>
        public static void ReturnError(Exception exception)
        {
            HttpContext context = HttpContext.Current;
            PassiveContext passiveContext = PassiveContext.Current;
            TokenIssuerSection section = TokenIssuerSection.Current;

            Uri realm = section.Protocols.RequestInfo(passiveContext.IncomingMessage).Realm;
            RelyingPartyElement relyingParty = section.RelyingPartyTrusts.GetItemByRealm(realm);
            // An unknown realm throws InvalidScopeException before any response is built.
            if (relyingParty == null)
            {
                throw DiagnosticTools.ExceptionUtil.ThrowHelperError(new InvalidScopeException(realm.AbsoluteUri));
            }

            var protocolProvider = passiveContext.IncomingContainer.ProtocolProvider;
            var endpointType = protocolProvider.EndpointType;
            var defaultPassiveBinding = PassiveBinding.Post;
            Uri replyTo = null;
            if (relyingParty.PassiveEndpoints != null)
            {
                // The first endpoint whose type matches the incoming protocol is used; later ones
                // are ignored.
                foreach (PassiveEndpointElement item in relyingParty.PassiveEndpoints)
                {
                    if (item.EndpointType == endpointType)
                    {
                        replyTo = item.Location;
                        defaultPassiveBinding = item.Binding;
                        break;
                    }
                }
            }

            if (replyTo == null)
            {
                throw DiagnosticTools.ExceptionUtil.ThrowHelperError(new InvalidOperationException("Not found Endpoint Type."));
            }

            // The incoming message's context value goes into the error response along with the
            // exception and reply address.
            var requestRawString = section.Protocols.MessageContext(passiveContext.IncomingMessage);

            IHttpProtocolMessage response = protocolProvider.BuildErrorResponse(exception, replyTo, requestRawString);

            // Send outgoing message
            protocolProvider.MessageSerializer.SendMessage(new HttpResponseWrapper(context.Response), response);
        }

        /// <summary>
        /// For POST it re-posts the current form fields to the URL through an auto-submitting HTML
        /// form. For GET it issues a redirect carrying the current query string. Any other method
        /// writes nothing.
        /// </summary>
        public static void Redirect(string url)
        {
            HttpContext context = HttpContext.Current;

            if (context.Request.HttpMethod == "POST")
            {
                var html = HttpUtil.CreatePostForm(
                    new Uri(url, UriKind.RelativeOrAbsolute),
                    HttpUtil.ToDictionary(context.Request.Form));

                context.Response.Clear();
                // Caching is turned off so the browser does not keep the form that holds the
                // posted fields.
                context.Response.Cache.SetNoStore();
                context.Response.Cache.SetCacheability(HttpCacheability.NoCache);
                context.Response.Write(html);
                context.Response.End();
            }
            else if (context.Request.HttpMethod == "GET")
            {
                // Url.Query already includes its leading '?', so "/login" with "?a=1" becomes
                // "/login?a=1".
                context.Response.Redirect(url + context.Request.Url.Query);
            }
        }

        public static IHttpProtocolMessage GetOriginalRequest(bool deleteCookie)
        {
            string unused;
            return GetOriginalRequest(deleteCookie, out unused);
        }

        /// <summary>
        /// For a request it returns the incoming message itself. For a response it returns the
        /// request decoded from the context value. Otherwise it returns null. requestId is an empty
        /// string only when the request was decoded from stored context data.
        /// </summary>
        public static IHttpProtocolMessage GetOriginalRequest(bool deleteCookie, out string requestId)
        {
            requestId = null;

            PassiveContext passiveContext = PassiveContext.Current;
            IHttpProtocolMessage original = passiveContext.IncomingMessage;

            if (passiveContext.IsRequest)
            {
                return original;
            }

            if (passiveContext.IsResponse)
            {
                var section = TokenIssuerSection.Current;
                var context = section.Protocols.MessageContext(original);
                if (context != null)
                {
                    var requestContainer = GetRequestFromResponseContext(context, deleteCookie, out requestId);
                    if (requestContainer != null)
                    {
                        return requestContainer.RequestMessage;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Encodes the current incoming message, stores it in a context cookie and returns the Guid
        /// string naming that cookie, or null when there is no message. RestorePassiveContext
        /// reverses this.
        /// </summary>
        public static string SavePassiveContext()
        {
            var message = PassiveContext.Current.IncomingMessage;
            if (message != null)
            {
                var section = TokenIssuerSection.Current;
                var ctx = section.Protocols.EncodeMessage(message);
                return WriteContextCookies(ctx);
            }

            return null;
        }

        public static void RestorePassiveContext(string ctx, bool deleteCookie)
        {
            string unused = null;
            // IncomingContainer becomes null when the context cannot be resolved.
            PassiveContext.Current.IncomingContainer = GetRequestFromResponseContext(ctx, deleteCookie, out unused);
        }

        /// <summary>
        /// Starts sign-in at an identity provider. It sends a request using the same protocol as
        /// the incoming message, with this issuer's URI as the realm and the STS passive endpoint
        /// as the reply address.
        /// </summary>
        public static void RedirectToIdentityProvider(IdentityProvider identityProvider)
        {
            Contract.Requires<ArgumentNullException>(identityProvider != null, "identityProvider");
            Contract.Requires<ArgumentException>(identityProvider.Endpoints.Count > 0, "identityProvider");

            var passiveContext = PassiveContext.Current;
            var section = TokenIssuerSection.Current;

            var realm = section.IssuerUri;
            Uri replyTo = section.SecurityTokenService.PassiveEndpoint.AbsoluteUri;
            var protocolType = passiveContext.IncomingContainer.ProtocolProvider.EndpointType;

            var requestMessage = passiveContext.IncomingContainer.EncodeMessage();
            // When the context is hidden, only the Guid of a context cookie travels to the
            // identity provider. GetContextCookies turns it back into the encoded request when the
            // response returns.
            if (section.ContextHidden)
            {
                requestMessage = WriteContextCookies(requestMessage);
            }

            var requestContainer = section.Protocols.BuildSignInRequest(
                protocolType,
                identityProvider,
                realm,
                replyTo,
                requestMessage);

            requestContainer.ProtocolProvider.MessageSerializer.SendMessage(
                new HttpResponseWrapper(HttpContext.Current.Response),
                requestContainer.RequestMessage);
        }

        [Obsolete("GetIdindenProviders only now instead.")]
        public static Collection<IdentityProvider> GetPassiveIdentityProviders()
        {
            return PassiveAuthentication.GetPassiveIdentityProviders(null);
        }

        /// <summary>
        /// Lists the enabled claims-provider trusts that have at least one passive endpoint, naming
        /// each by its Name or, if that is empty, by its realm.
        /// </summary>
        public static Collection<IdentityProvider> GetPassiveIdentityProviders(Uri relayingPartyRealm)
        {
            var providers = new Collection<IdentityProvider>();

            foreach (ClaimsProviderElement element in TokenIssuerSection.Current.ClaimsProviderTrusts)
            {
                if (element.Enabled && element.PassiveEndpoints.Count > 0)
                {
                    string name = element.Name;
                    if (string.IsNullOrEmpty(name))
                    {
                        name = element.Realm.ToString();
                    }

                    var realm = element.Realm;
                    var imageUrl = element.ImageUrl;
                    var endpoints = new Dictionary<EndpointType, IdentityProviderEndpoint>();
                    foreach (PassiveEndpointElement endpoint in element.PassiveEndpoints)
                    {
                        // Dictionary.Add throws ArgumentException if one trust has two passive
                        // endpoints of the same type.
                        endpoints.Add(endpoint.EndpointType, new IdentityProviderEndpoint(endpoint.Location, endpoint.Binding));
                    }

                    providers.Add(new IdentityProvider(name, realm, endpoints) { ImageUrl = imageUrl });
                }
            }

            // A handler may replace or filter the list; whatever it leaves in eventArgs.Providers
            // is returned.
            if (GetIdentityProviders != null)
            {
                var eventArgs = new IdentityProvidersEventArgs(relayingPartyRealm, providers);

                GetIdentityProviders(null, eventArgs);

                return eventArgs.Providers;
            }
            else
            {
                return providers;
            }
        }

        internal static HttpRequestContainer GetRequestFromResponseContext(string ctx, bool deleteCookie, out string requestId)
        {
            var section = TokenIssuerSection.Current;
            requestId = null;

            HttpRequestContainer result = null;

            // ctx is either a Guid naming a context cookie or the encoded request itself;
            // GetContextCookies handles both.
            var data = GetContextCookies(ctx, deleteCookie);
            if (!string.IsNullOrWhiteSpace(data))
            {
                try
                {
                    result = HttpRequestContainer.DecodeMessage(data, section.Protocols);
                    requestId = string.Empty;
                }
                catch (InvalidOperationException)
                {
                    // A context that cannot be decoded is treated as parameters of an unsolicited
                    // response only when the setting allows it. Otherwise the result stays null.
                    if (section.UseContextForIdpInitiatedSignOn)
                    {
                        result = BuildRequestForUnsolicitedResponse(ctx);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// This creates a request container for sending response to RP via show-box.
        /// </summary>
        /// <param name="context">The original context.</param>
        /// <returns>The request container.</returns>
        private static HttpRequestContainer BuildRequestForUnsolicitedResponse(string context)
        {
            Contract.Requires<ArgumentNullException>(!string.IsNullOrEmpty(context), "context");
            Contract.Ensures(Contract.Result<HttpRequestContainer>() != null);

            // The context is read as a query string, for example
            // "rm=urn:x&pr=wsfederation&cx=abc".
            var ctx = HttpUtility.ParseQueryString(context);

            // AD FS 2.0
            AdfsToAds(ctx);

            var requestContainer = PassiveAuthentication.BuildRequestForUnsolicitedResponse(ctx);
            return requestContainer;
        }

        /// <summary>
        /// Rewrites an RPID-style parameter set into rm, cx and pr. Example:
        /// "RPID=urn:x&amp;wctx=abc" becomes rm=urn:x, cx=abc, pr=wsfederation. wctx is checked
        /// before TARGET, and TARGET before RelayState, and the first one present wins. Without
        /// RPID the values are left unchanged.
        /// </summary>
        private static void AdfsToAds(NameValueCollection values)
        {
            Contract.Requires<ArgumentNullException>(values != null);

            // AD FS 2.0 support
            var rpid = values.Get("RPID");
            if (string.IsNullOrEmpty(rpid))
            {
                return;
            }

            Uri rpidUri;
            // RPID must be an absolute URI, because it becomes the required rm value.
            if (!Uri.TryCreate(rpid, UriKind.Absolute, out rpidUri))
            {
                throw new InvalidOperationException("'RPID' is not URI.");
            }

            values.Remove("RPID");
            values.Add("rm", rpid);

            var wctx = values.Get("wctx");
            if (!string.IsNullOrEmpty(wctx))
            {
                values.Remove("wctx");
                values.Add("cx", wctx);
                values.Add("pr", "wsfederation");
                return;
            }

            var target = values.Get("TARGET");
            if (!string.IsNullOrEmpty(target))
            {
                values.Remove("TARGET");
                values.Add("cx", target);
                values.Add("pr", "saml11p");
                return;
            }

            var relayState = values.Get("RelayState");
            if (!string.IsNullOrEmpty(relayState))
            {
                values.Remove("RelayState");
                values.Add("cx", relayState);
                values.Add("pr", "saml2p");
            }
        }

        /// <summary>
        /// Builds an authentication request as if the relying party had sent one, so an unsolicited
        /// response can reuse the normal SignIn path. It requires rm to be an absolute URI of a
        /// trusted relying party. pr selects the protocol, cx is passed through as context, and ry
        /// is an optional reply address.
        /// </summary>
        private static HttpRequestContainer BuildRequestForUnsolicitedResponse(NameValueCollection values)
        {
            Contract.Requires<ArgumentNullException>(values != null);
            Contract.Ensures(Contract.Result<HttpRequestContainer>() != null);

            // required
            var rm = values.Get("rm");
            if (string.IsNullOrEmpty(rm))
            {
                throw new InvalidOperationException("'rm' parameter not set.");
            }

            Uri rmUri;
            if (!Uri.TryCreate(rm, UriKind.Absolute, out rmUri))
            {
                throw new InvalidOperationException("'rm' is not URI.");
            }

            var section = TokenIssuerSection.Current;

            // Scope
            var relyingParty = section.RelyingPartyTrusts.GetItemByRealm(rmUri);
            if (relyingParty == null)
            {
                throw new InvalidOperationException("'rm' is not in Scope.");
            }

            // If protocol parameter not set.
            var protocol = values.Get("pr");

            // context or request id.
            var cx = values.Get("cx");

            Uri ry = null;
            var ryString = values.Get("ry");
            // ry is optional; when it is present it must be absolute and is checked against the
            // relying party's endpoints below.
            if (ryString != null)
            {
                if (!Uri.TryCreate(ryString, UriKind.Absolute, out ry))
                {
                    throw new InvalidOperationException("'ry' is not URI.");
                }
            }

            EndpointType endpointType;
            try
            {
                // The mapping's ArgumentException is turned into InvalidOperationException, so
                // every validation failure in this method has the same type.
                endpointType = HomeRealmDiscoveryUtil.ProtocolToEndpointType(protocol);
            }
            catch (ArgumentException)
            {
                throw new InvalidOperationException("Not supported 'protocol'.");
            }

            var destinationEndpoint =
                relyingParty.PassiveEndpoints
                    .Cast<PassiveEndpointElement>()
                    .FirstOrDefault(x => x.EndpointType == endpointType);

            if (destinationEndpoint == null)
            {
                throw new InvalidOperationException("Not found endpoind.");
            }

            if (ry != null)
            {
                // Only scheme, host and port are compared, so any path on a trusted endpoint's
                // host is accepted as a reply address.
                var replyInScope = relyingParty.PassiveEndpoints
                    .Cast<PassiveEndpointElement>()
                    .Any(
                        e =>
                        e.EndpointType == endpointType &&
                        Uri.Compare(e.Location, ry, UriComponents.SchemeAndServer, UriFormat.SafeUnescaped, StringComparison.OrdinalIgnoreCase) == 0);

                if (!replyInScope)
                {
                    throw new InvalidOperationException("'ry' is not in Scope.");
                }
            }

            // The request names this server's base URL with Redirect binding as its origin. The
            // reply goes to ry when given, and otherwise to the relying party's endpoint.
            Uri responseUri = HttpUtil.GetBaseUrl(HttpContext.Current.Request.Url);

            var protocolProvider = section.Protocols[endpointType];
            var requestMessage = protocolProvider.BuildAuthenticationRequest(
                new IdentityProviderEndpoint(responseUri, PassiveBinding.Redirect),
                rmUri,
                ry != null ? ry : destinationEndpoint.Location,
                cx);

            var requestContainer = new HttpRequestContainer(requestMessage, protocolProvider);
            return requestContainer;
        }

        /// <summary>
        /// Maps every non-interface ISession type in this assembly, abstract ones included, to the
        /// name from its SessionSerizlizableAttribute or else to its type name. Session types from
        /// other assemblies get no entry.
        /// </summary>
        private static IDictionary<Type, string> InitializeSessionNames()
        {
            var assembly = typeof(PassiveAuthentication).Assembly;

            return assembly.GetTypes().Where(type => typeof(ISession).IsAssignableFrom(type) && !type.IsInterface)
                .Select(
                    type =>
                    new
                        {
                            type,
                            a =
                        (SessionSerizlizableAttribute)
                        Attribute.GetCustomAttribute(type, typeof(SessionSerizlizableAttribute))
                        })
                        .Select(
                    a => new { a.type, name = a.a != null ? a.a.Name : a.type.Name })
                        .ToDictionary(t => t.type, t => t.name);
        }

        /// <summary>
        /// Non-fatal failures are wrapped in RequestFailedException; fatal ones pass through
        /// unchanged.
        /// </summary>
        public static void DeleteSingleSignOnCookies()
        {
            try
            {
                PassiveAuthentication.SsoCookieManager.Delete();
            }
            catch (Exception ex)
            {
                if (ExceptionUtility.IsFatal(ex))
                {
                    throw;
                }

                throw new RequestFailedException(SR.ID4002, ex);
            }
        }

        public static string ReadSingleSignOnCookies()
        {
            string result;

            try
            {
                // Whatever the manager returns is passed on unchanged; non-fatal failures are
                // wrapped as in the delete method.
                result = PassiveAuthentication.SsoCookieManager.Load();
            }
            catch (Exception ex)
            {
                if (ExceptionUtility.IsFatal(ex))
                {
                    throw;
                }

                throw new RequestFailedException(SR.ID4002, ex);
            }

            return result;
        }

        /// <summary>
        /// A null or empty value deletes the SSO cookie instead of saving it.
        /// </summary>
        internal static void WriteSingleSignOnCookies(string value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                PassiveAuthentication.SsoCookieManager.Save(value);
            }
            else
            {
                PassiveAuthentication.SsoCookieManager.Delete();
            }
        }

        [Obsolete]
        public static void DeleteSignOutCookies()
        {
            PassiveAuthentication.DeleteSessionCookies();
        }

        /// <summary>
        /// Deletes the cookie under every known session name, whether or not it exists.
        /// </summary>
        internal static void DeleteSessionCookies()
        {
            try
            {
                foreach (string key in SessionNames.Values)
                {
                    SessionCookieManager.Delete(key);
                }
            }
            catch (Exception ex)
            {
                if (ExceptionUtility.IsFatal(ex))
                {
                    throw;
                }

                throw new RequestFailedException(SR.ID4002, ex);
            }
        }

        /// <summary>
        /// Saves each non-empty session and deletes the cookie of each empty one, so a cleared
        /// session does not leave a stale cookie.
        /// </summary>
        internal static void WriteSessionCookie(SessionCollection sessions)
        {
            Contract.Requires<ArgumentNullException>(sessions != null);

            foreach (var session in sessions)
            {
                var type = session.GetType();
                var name = SessionNames[type];

                if (!session.IsEmpty)
                {
                    SessionCookieManager.Save(name, session);
                }
                else
                {
                    SessionCookieManager.Delete(name);
                }
            }
        }

        /// <summary>
        /// Tries every known session name; names with no cookie are skipped, so the collection may
        /// be empty.
        /// </summary>
        internal static SessionCollection ReadSessionCookies()
        {
            try
            {
                var sessions = new SessionCollection();

                foreach (var name in SessionNames.Values)
                {
                    var session = SessionCookieManager.Load(name);
                    if (session != null)
                    {
                        sessions.Add(session);
                    }
                }

                return sessions;
            }
            catch (Exception ex)
            {
                if (ExceptionUtility.IsFatal(ex))
                {
                    throw;
                }

                throw new RequestFailedException(SR.ID4002, ex);
            }
        }

        /// <summary>
        /// Stores the context under a new Guid and returns that Guid as a string, which
        /// GetContextCookies later recognizes.
        /// </summary>
        internal static string WriteContextCookies(string context)
        {
            Contract.Requires<ArgumentNullException>(!string.IsNullOrEmpty(context), "context");

            Guid requestId = ContextCookieManager.Save(context);
            var result = requestId.ToString();
            return result;
        }

        private static string GetContextCookies(string wctx, bool deleteCookie)
        {
            Guid requestId;
            // A value that is not a Guid is treated as the encoded request itself and returned
            // unchanged.
            if (!Guid.TryParse(wctx, out requestId))
            {
                return wctx;
            }

            // The cookie is deleted after it is read only when the caller asks, as SignIn does
            // when handling a response.
            var result = ContextCookieManager.Load(requestId);
            if (deleteCookie)
            {
                ContextCookieManager.Delete(requestId);
            }

            return result;
        }

        internal static void WriteOriginalRequestCookies(HttpRequestContainer requestContainer)
        {
            Contract.Requires<ArgumentNullException>(requestContainer != null, "requestContainer");
            OriginalRequestCookieManager.Save(requestContainer);
        }

        private static void DeleteOriginalRequestCookies()
        {
            OriginalRequestCookieManager.Delete();
        }

        /// <summary>
        /// Unlike the other readers, this one ignores non-fatal load errors and returns null.
        /// </summary>
        internal static HttpRequestContainer ReadOriginalRequestCookies()
        {
            HttpRequestContainer container = null;
            try
            {
                container = OriginalRequestCookieManager.Load();
            }
            catch (Exception ex)
            {
                if (ExceptionUtility.IsFatal(ex))
                {
                    throw;
                }
            }

            return container;
        }

        /// <summary>
        /// Counts tokens issued to one browser within a time window. Example with an interval of 20
        /// seconds and a limit of 5: the first call stores count 1, and each call within 20 seconds
        /// raises it by one. A call that finds the count already at 6 throws, which is the seventh
        /// call in the window. An entry older than the interval starts a new window at count 1.
        /// </summary>
        internal static void UpdateLoopDetectionCookie()
        {
            var section = TokenIssuerSection.Current;

            if (section.LoopDetectionEnable)
            {
                LoopDetectionCookieManager.LoopEntry entry = LoopDetectionCookieManager.Load();

                if (entry == null)
                {
                    entry = new LoopDetectionCookieManager.LoopEntry(DateTime.UtcNow, 1);
                }
                else
                {
                    // A first-issue time in the future cannot belong to the current window, so the
                    // cookie is deleted and counting restarts at 1.
                    if (entry.FirstIssuedTokenTime > DateTime.UtcNow)
                    {
                        LoopDetectionCookieManager.Delete();
                        entry = new LoopDetectionCookieManager.LoopEntry(DateTime.UtcNow, 1);
                    }
                    else if (entry.FirstIssuedTokenTime.AddSeconds(section.LoopDetectionInterval) < DateTime.UtcNow)
                    {
                        entry = new LoopDetectionCookieManager.LoopEntry(DateTime.UtcNow, 1);
                    }
                    else if (entry.TokensIssuedInInterval > section.LoopTokensIssuedInInterval)
                    {
                        var timeElapsed = DateTime.UtcNow - entry.FirstIssuedTokenTime;
                        throw new InvalidRequestException(
                            string.Format(
                                "The same client browser session has made '{0}' requests in the last '{1}' seconds.",
                                entry.TokensIssuedInInterval,
                                timeElapsed.Seconds));
                    }
                    else
                    {
                        entry.IncrementIssuedTokens();
                    }
                }

                // The entry is saved after every call that does not throw, including resets, so
                // the next request sees the updated count.
                LoopDetectionCookieManager.Save(entry);
            }
        }
    }
}
