/*
 * Adapts WS-Federation passive sign-in to the generic protocol provider contract: it classifies
 * incoming messages, extracts sign-on parameters, and builds sign-in requests, error responses and
 * token responses. A response is issued by passing the WS-Trust request inside the sign-in message
 * to the STS client, which returns either a bearer token (posted directly or stored behind an
 * artifact pointer) or an interactive challenge. A challenge carries the session token and the
 * encoded request as context data, which ApplyToRequest and GetSecurityTokenFromResponseMessage
 * read back when the challenge response returns.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.Contracts;
using System.IdentityModel.Selectors;
using System.IdentityModel.Tokens;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Security;
using Solmeren.IdentityModel.Configuration;
using Solmeren.IdentityModel.Engine.ArtifactStorage;
using Solmeren.IdentityModel.Extensions;
using Solmeren.IdentityModel.Http;
using Solmeren.IdentityModel.Http.Bindings;
using Solmeren.IdentityModel.Http.Channels;
using Solmeren.IdentityModel.Protocols.WSTrust;
using Solmeren.IdentityModel.Protocols.WSTrust.Bindings;
using Solmeren.IdentityModel.Service.SecurityTokenService;
using Solmeren.IdentityModel.Web.Session;
using Diagnostic;
using Microsoft.IdentityModel;
using Microsoft.IdentityModel.Protocols.WSTrust;
using Microsoft.IdentityModel.Protocols.WSFederation;
using Microsoft.IdentityModel.Tokens;

namespace Solmeren.IdentityModel.Protocols.WSFederation
{
    /// <summary>
    /// One instance serves both provider interfaces. The serializer and STS client passed to the
    /// constructor are its only instance state and are never reassigned.
    /// </summary>
    internal class WsFedProtocolProvider : IProtocolProvider, IInteractiveChallengeProvider
    {
        public WsFedProtocolProvider(HttpWsFedMessageSerializer messageSerializer, ISecurityTokenServiceClient stsClient)
        {
            // Both dependencies are required because the response-building paths use the
            // serializer's bindings and call the STS client.
            Contract.Requires<ArgumentNullException>(messageSerializer != null, "messageSerializer");
            Contract.Requires<ArgumentNullException>(stsClient != null, "stsClient");

            this.messageSerializer = messageSerializer;
            this.stsClient = stsClient;
        }

        /// <summary>
        /// Exposes the field under the base serializer type. Callers get the same WS-Federation
        /// serializer instance that was given to the constructor.
        /// </summary>
        public HttpMessageSerializer MessageSerializer
        {
            get
            {
                var result = this.messageSerializer;
                Contract.Ensures(Contract.Result<HttpMessageSerializer>() != null);
                return result;
            }
        }

        public EndpointType EndpointType
        {
            get
            {
                return EndpointType.WsFed;
            }
        }

        /// <summary>
        /// A new metadata object is built on every read, but all such objects return the same
        /// static arrays declared near the end of the class.
        /// </summary>
        public IProtocolMetadata Metadata
        {
            get
            {
                IProtocolMetadata result = new WsFedProtocolMetadata();
                Contract.Ensures(Contract.Result<IProtocolMetadata>() != null);
                return result;
            }
        }

        public ISecurityTokenServiceClient SecurityTokenServiceClient
        {
            get
            {
                var result = this.stsClient;
                Contract.Ensures(Contract.Result<ISecurityTokenServiceClient>() != null);
                return result;
            }
        }

        public string MessageContext(IHttpProtocolMessage incomingResponse)
        {
            Contract.Requires(incomingResponse != null);
            // The cast below relies on this assumption. Only the Context value is read from the
            // message.
            Contract.Assume(incomingResponse is HttpWsFedMessage);

            var message = incomingResponse as HttpWsFedMessage;
            var context = message.Context;

            return context;
        }

        public SignOnRequestContext RequestInfo(IHttpProtocolMessage incomingResponse)
        {
            Contract.Requires(incomingResponse != null);
            Contract.Assume(incomingResponse is HttpWsFedSignInRequestMessage);

            var message = incomingResponse as HttpWsFedSignInRequestMessage;

            // Freshness from the embedded WS-Trust message wins over the sign-in message's own
            // value. If the Freshness property exists but is not a Freshness object, the result is
            // null rather than falling back to the message value.
            int? desiredConfirmationMethod;
            if (message.WsTrustMessage != null && message.WsTrustMessage.Properties.ContainsKey("Freshness"))
            {
                var freshness = message.WsTrustMessage.Properties["Freshness"] as Freshness;
                desiredConfirmationMethod = freshness != null ? (int?)freshness.Value : null;
            }
            else
            {
                desiredConfirmationMethod = message.Freshness;
            }
            var requestorAddress = message.Realm;
            Uri homeRealm = null;
            // HomeRealm is optional. A value that cannot be parsed as a relative or absolute URI
            // aborts the whole request with a FormatException.
            if (message.HomeRealm != null)
                if (!Uri.TryCreate(message.HomeRealm, UriKind.RelativeOrAbsolute, out homeRealm))
                {
                    throw new FormatException("HomeRealm must be Uri.");
                }
            // A non-empty AuthenticationType on the embedded WS-Trust message takes precedence
            // over the sign-in message's own value, and it must parse as a URI.
            Uri authenticationMethod = null;
            if (message.WsTrustMessage != null && !string.IsNullOrEmpty(message.WsTrustMessage.AuthenticationType))
            {
                if (!Uri.TryCreate(message.WsTrustMessage.AuthenticationType, UriKind.RelativeOrAbsolute, out authenticationMethod))
                {
                    throw new FormatException("AuthenticationType must be Uri.");
                }
            }
            else
            {
                authenticationMethod = message.AuthenticationType;
            }
            // Whichever source supplied the method, it is rewritten to a canonical URI by looking
            // it up in the union of the WS-Trust and SAML 1.1 mapping tables, so both naming
            // schemes yield the same value downstream.
            if (authenticationMethod != null)
                authenticationMethod = new Uri(AuthenticationTypeMapper.Normalize(authenticationMethod,
                    AuthenticationTypeMapper.WsTrust.Union(AuthenticationTypeMapper.Saml11)));

            var result = new SignOnRequestContext(requestorAddress, desiredConfirmationMethod, homeRealm, authenticationMethod);
            Contract.Ensures(Contract.Result<SignOnRequestContext>() != null);
            return result;
        }

        public bool IsRequest(IHttpProtocolMessage incomingResponse)
        {
            Contract.Requires<ArgumentNullException>(incomingResponse != null);

            // Classification depends only on the concrete message type produced by the serializer.
            var result = incomingResponse is HttpWsFedSignInRequestMessage;
            return result;
        }

        public bool IsResponse(IHttpProtocolMessage incomingResponse)
        {
            Contract.Requires<ArgumentNullException>(incomingResponse != null);

            var result = incomingResponse is HttpWsFedSignInResponseMessage;
            return result;
        }

        public bool IsSignOut(IHttpProtocolMessage incomingResponse)
        {
            Contract.Requires<ArgumentNullException>(incomingResponse != null);

            // A sign-out request and a sign-out cleanup request both count as sign-out.
            var result = incomingResponse is HttpWsFedSignOutRequestMessage || incomingResponse is HttpWsFedSignOutCleanupRequestMessage;
            return result;
        }

        public IHttpProtocolMessage BuildErrorResponse(Exception exception, Uri replyUrl, string context)
        {
            Contract.Requires(replyUrl != null);
            Contract.Requires(replyUrl.IsAbsoluteUri);

            // A null exception is treated as the user cancelling sign-in. Otherwise the exception
            // is mapped to a fault using the "none" envelope action and the February 2005 WS-Trust
            // namespace. When the mapper returns null, the original exception is wrapped in a
            // generic fault instead.
            var wsFedexception = exception != null
                ? new Microsoft.IdentityModel.ExceptionMapper().FromException(exception, "http://schemas.microsoft.com/ws/2005/05/envelope/none", TrustVersion.WSTrustFeb2005.Namespace.Value) ?? new FaultException<Exception>(exception)
                : new FaultException("Sign-in was cancelled by the user.");

            // The error is posted to the reply URL as reduced by GetBaseUrl, and it carries the
            // caller's context so the receiver can correlate it.
            IHttpProtocolMessage result = new HttpWsFedSignInResponseMessage(replyUrl.GetBaseUrl(), wsFedexception, HttpDeliveryMethods.PostRequest)
            {
                Context = context
            };
            Contract.Ensures(Contract.Result<IHttpProtocolMessage>() != null);
            return result;
        }

        public IHttpProtocolMessage BuildAuthenticationRequest(IdentityProviderEndpoint endpoint, Uri issuerUri, Uri replyUrl, string context)
        {
            Contract.Requires(endpoint != null);
            Contract.Requires(issuerUri != null);
            Contract.Requires(replyUrl != null);
            Contract.Requires(replyUrl.IsAbsoluteUri);

            // The request is addressed to the endpoint location reduced by GetBaseUrl and is
            // delivered by GET.
            var request = new HttpWsFedSignInRequestMessage(endpoint.Location.GetBaseUrl(), issuerUri, HttpDeliveryMethods.GetRequest)
            {
                Context = context,
                Reply = replyUrl
            };

            // The endpoint's own query string is handed to the serializer. This keeps parameters
            // configured on the endpoint URL on the request, even though only the base URL was
            // used above.
            MessageSerializer.AddExtraData(request, endpoint.Location.Query);

            IHttpProtocolMessage result = request;
            Contract.Ensures(Contract.Result<IHttpProtocolMessage>() != null);
            return result;
        }

        public HttpResponseContainer BuildSignInResponseWithOnBehalfOf(IHttpProtocolMessage requestMessage, SecurityTokenElement securityToken, SecurityTokenElement onBehalfOf)
        {
            Contract.Requires(requestMessage != null, "requestMessage");
            Contract.Requires(onBehalfOf != null, "onBehalfOf");

            // The "as" cast selects the protected overload that takes a sign-in request. A message
            // of any other type reaches that overload as null and fails its precondition.
            var result = this.BuildSignInResponseWithOnBehalfOf(requestMessage as HttpWsFedSignInRequestMessage, securityToken, onBehalfOf);
            Contract.Ensures(Contract.Result<HttpResponseContainer>() != null);
            return result;
        }

        public SecurityTokenContainer GetSecurityTokenFromResponseMessage(IHttpProtocolMessage incomingResponse, out string context)
        {
            Contract.Requires(incomingResponse != null);

            // Delegates to the protected virtual overload, so subclasses can change how tokens are
            // extracted. A message that is not a sign-in response reaches it as null.
            var result = this.GetSecurityTokenFromResponseMessage(incomingResponse as HttpWsFedSignInResponseMessage, out context);
            Contract.Ensures(Contract.Result<SecurityTokenContainer>() != null);
            return result;
        }

        /// <summary>
        /// Asks the STS for a bearer token on behalf of the supplied token and turns a
        /// WS-Federation sign-in request into one of three results: an interactive challenge
        /// response, an artifact pointer sent by GET, or a full token response sent by POST.
        /// </summary>
        protected HttpResponseContainer BuildSignInResponseWithOnBehalfOf(HttpWsFedSignInRequestMessage requestMessage, SecurityTokenElement securityToken, SecurityTokenElement onBehalfOf)
        {
            Contract.Requires<ArgumentNullException>(requestMessage != null, "requestMessage");
            Contract.Requires<ArgumentNullException>(onBehalfOf != null, "onBehalfOf");

            // If the embedded WS-Trust message has not been parsed yet, the first incoming payload
            // binding for WSTrustMessage is run on the request to populate it. Without such a
            // binding the method cannot continue.
            if (requestMessage.WsTrustMessage == null)
            {
                // Deserialize request message.
                var payloadBinding = messageSerializer.IncomingBidnings.OfType<HttpPayloadMessageBinding<WSTrustMessage>>().FirstOrDefault();
                if (payloadBinding == null) throw new InvalidOperationException("Message Serializer do not contain payload binding.");

                payloadBinding.ProcessIncomingMessage(requestMessage);
            }

            var request = requestMessage.WsTrustMessage;

            // Only issue requests with a bearer key type are accepted. Any other request type or
            // key type is rejected as a bad WS-Federation request.
            if (request.RequestType != "http://schemas.microsoft.com/idfx/requesttype/issue" || request.KeyType != "http://schemas.microsoft.com/idfx/keytype/bearer")
            {
                throw DiagnosticTools.ExceptionUtil.ThrowHelperError(new WSFederationMessageException("The bad Ws-Federation request."));
            }

            // Bearer tokens carry no proof key, so entropy and key size from the incoming request
            // are cleared. ReplyTo is made non-null, falling back to an empty string when none was
            // given.
            request.Entropy = null;
            request.KeySizeInBits = null;
            request.OnBehalfOf = onBehalfOf;
            request.ReplyTo = request.ReplyTo ?? string.Empty;

            // This runs after OnBehalfOf is set. When securityToken wraps an interactive challenge
            // response, ApplyToRequest can then replace OnBehalfOf with the session token restored
            // from the challenge context.
            ApplyToRequest(request, securityToken);

            SecurityTokenElement sessionToken;

            string reason = null;
            var configuration = TokenIssuerSection.Current;
            // With single sign-on enabled, the STS issues a session token and reports the SSO
            // token value through reason. Otherwise the on-behalf-of token itself serves as the
            // session token and reason stays null.
            sessionToken = configuration.SSOEnable
                ? stsClient.RequestSessionToken(request, request.OnBehalfOf, out reason)
                : request.OnBehalfOf;

            PassiveBinding requestedPassiveBinding;
            // The STS also chooses the passive binding that is used below to deliver the bearer
            // token.
            var response = this.stsClient.RequestBearerToken(request, sessionToken, EndpointType.WsFed, out requestedPassiveBinding);

            var replyTo = response.GetReplyTo();

            Contract.Assume(request.Context == response.Context, "Context values must be equal.");

            HttpResponseContainer result;
            #region Interactive challenge response.

            // An interactive challenge must embed a session token. When SSO was disabled and none
            // was requested above, one is requested here.
            if (response.Properties.ContainsKey("InteractiveChallenge"))
            {
                // Issue interactive challenge response.
                if (reason == null) sessionToken = stsClient.RequestSessionToken(request, request.OnBehalfOf, out reason);
                result = this.BuildInteractiveChallengeResponse(new HttpRequestContainer(requestMessage, this), sessionToken, response);
            }
            #endregion

            #region Bearer response.

            else
            {
                // The response inherits the request's TrustVersion only when it has none of its
                // own and the request carries one.
                if (!response.Properties.ContainsKey("TrustVersion"))
                {
                    object trustVersion;
                    if (request.Properties.TryGetValue("TrustVersion", out trustVersion))
                        response.Properties.Add("TrustVersion", trustVersion);
                }

                HttpWsFedMessage responseMessage;

                #region Artifact binding.

                if (requestedPassiveBinding == PassiveBinding.Artifact)
                {
                    #region Store security token response.

                    // The whole token response is stored in artifact storage, keyed by the new
                    // artifact's assertion handle. Only a pointer URL is sent to the browser.
                    ISamlArtifact artifact = new SamlArtifact2(configuration.IssuerUri.OriginalString);
                    var artifactData = new ArtifactStorageData(
                        artifact.AssertionHandle, //artifactBase64
                        ArtifactKind.SamlMessage, //artifactKind
                        DateTime.MinValue, //startCacheTime
                        response //Any data
                    );

                    ArtifactStorage.Current.Add(artifactData);

                    #endregion

                    // The pointer URL is built on the "Reference" service for "wsfed12". If that
                    // service is missing or disabled, artifact delivery fails.
                    var endpont = configuration.Services.GetService("Reference", "wsfed12");
                    if (endpont == null || !endpont.Enabled) throw new InvalidOperationException("Reference service not enabled.");
                    var endpointBaseAddressBuilder = new UriBuilder(endpont.AbsoluteUri);
                    if (!endpointBaseAddressBuilder.Path.EndsWith("/"))
                        endpointBaseAddressBuilder.Path += "/";

                    var pointerSamlMessage = new HttpWsFedPointerMessage(endpointBaseAddressBuilder.Uri, artifact);
                    var pointerSamlMessageUrl = pointerSamlMessage.GetRequestUrl();
                    // In the artifact case, the sign-in response carries only the pointer URL and
                    // is delivered by GET.
                    responseMessage = new HttpWsFedSignInResponseMessage(replyTo, pointerSamlMessageUrl, HttpDeliveryMethods.GetRequest)
                    {
                        Context = response.Context
                    };
                }
                #endregion
                else
                {
                    // Without artifact binding, the full token response is posted to the reply
                    // address.
                    responseMessage = new HttpWsFedSignInResponseMessage(replyTo, response, HttpDeliveryMethods.PostRequest)
                    {
                        Context = response.Context
                    };
                }
                // The relying party is recorded as a WS-Federation session participant under its
                // realm and reply address. The SSO token value, which is null when SSO is
                // disabled, is attached to the container.
                var sessionParticipant = new WSFederationSessionParticipant(requestMessage.Realm, null, replyTo, null);
                result = new HttpResponseContainer(responseMessage, this)
                {
                    SingleSignOnToken = reason
                };
                result.SessionParticipants.Add(typeof(WSFederationSession), sessionParticipant);
            }
            #endregion
            Contract.Ensures(Contract.Result<HttpResponseContainer>() != null);
            Contract.Ensures(Contract.Result<HttpResponseContainer>().ResponseMessage != null);
            return result;
        }

        /// <summary>
        /// Reads a fault, an interactive challenge response or a security token out of a returned
        /// sign-in response.
        /// </summary>
        protected virtual SecurityTokenContainer GetSecurityTokenFromResponseMessage(HttpWsFedSignInResponseMessage incomingResponse, out string context)
        {
            Contract.Requires<ArgumentNullException>(incomingResponse != null);
            Contract.Assume(incomingResponse.WsTrustMessage != null);

            context = incomingResponse.Context;
            var response = incomingResponse.WsTrustMessage;
            // The message-level context wins. The WS-Trust response context is used only when the
            // message context is null or empty.
            if (string.IsNullOrEmpty(context)) context = response.Context;
            var requestedToken = response.RequestedSecurityToken;

            SecurityTokenContainer result;
            SecurityTokenElement securityToken;

            // A fault stored in the response yields a container holding the exception instead of a
            // token.
            if (response.Properties.ContainsKey("FaultException"))
            {
                var fex = response.Properties["FaultException"] as Exception;
                result = new SecurityTokenContainer(fex);
            }
            else
            {
                // A response with no requested token but with an interactive challenge response is
                // wrapped as a pseudo token, so it can travel like any other token. ApplyToRequest
                // unwraps it later.
                if (requestedToken == null && response.Properties.ContainsKey("InteractiveChallengeResponse"))
                {
                    #region Build session security token.

                    var ice = response.Properties["InteractiveChallengeResponse"] as InteractiveChallengeResponse;
                    securityToken = new SecurityTokenElement(new InteractiveChallengeResponseSecurityToken(ice));

                    var contextData = ice.ContextData.FirstOrDefault(cd => cd.RefId == WSTrust14Constants.ContextDataReferences.Context.AbsoluteUri);
                    // The Context entry holds what BuildInteractiveChallengeResponse wrote under
                    // that reference, the HTML-encoded encoded request. Decoding it here makes
                    // that request the context and replaces the message context.
                    if (contextData != null && contextData.Content != null) context = contextData.Content.Context.HtmlDecode();
                    #endregion
                }
                else if (requestedToken.SecurityTokenXml != null)
                    securityToken = new SecurityTokenElement(requestedToken.SecurityTokenXml, GetSecurityTokenHandlerCollection());
                else
                    securityToken = new SecurityTokenElement(requestedToken.SecurityToken);

                result = new SecurityTokenContainer(securityToken, new WSFederationSessionParticipant(new Uri("http://Idp"), null, incomingResponse.BaseUri, null));
            }

            return result;
        }

        /// <summary>
        /// Wraps an interactive challenge response as a SecurityToken so it fits into a
        /// SecurityTokenElement. It has no keys and no XML form.
        /// </summary>
        internal class InteractiveChallengeResponseSecurityToken : SecurityToken
        {
            private readonly DateTime from;
            private readonly string id;

            public InteractiveChallengeResponseSecurityToken(InteractiveChallengeResponse interactiveChallenge)
            {
                Contract.Requires<ArgumentNullException>(interactiveChallenge != null, "interactiveChallenge != null");

                // Each instance gets a fresh 32-hex-digit identifier (GUID "N" format, no hyphens)
                // and becomes valid at construction time, in UTC.
                this.id = Guid.NewGuid().ToString("N");
                this.from = DateTime.UtcNow;
                InteractiveChallengeResponse = interactiveChallenge;
            }

            public InteractiveChallengeResponse InteractiveChallengeResponse { get; private set; }

            public override string Id
            {
                get
                {
                    return id;
                }
            }

            public override ReadOnlyCollection<SecurityKey> SecurityKeys
            {
                get
                {
                    // The token carries no keys, and null is returned rather than an empty
                    // collection.
                    return null;
                }
            }

            public override DateTime ValidFrom
            {
                get
                {
                    return from;
                }
            }

            public override DateTime ValidTo
            {
                get
                {
                    // The wrapper never expires on its own.
                    return DateTime.MaxValue;
                }
            }
        }

        /// <summary>
        /// Acts only when securityToken is held as an object rather than XML and is an
        /// InteractiveChallengeResponseSecurityToken. Otherwise the request is left unchanged.
        /// </summary>
        public void ApplyToRequest(RequestSecurityToken request, SecurityTokenElement securityToken)
        {
            Contract.Requires<ArgumentNullException>(request != null);
            if (securityToken != null && securityToken.SecurityTokenXml == null)
            {
                var response = securityToken.GetSecurityToken() as InteractiveChallengeResponseSecurityToken;
                if (response != null)
                {
                    var ice = response.InteractiveChallengeResponse;
                    // The challenge response is attached to the request properties for the STS.
                    // The Session context entry must hold at least one element. Its first element,
                    // the session token XML written by BuildInteractiveChallengeResponse, becomes
                    // the new OnBehalfOf.
                    request.Properties.Add("InteractiveChallengeResponse", ice);

                    var context = ice.ContextData.FirstOrDefault(cd => cd.RefId == WSTrust14Constants.ContextDataReferences.Session.AbsoluteUri);
                    if (context == null || context.Content == null || context.Content.Elements.Count == 0) 
                        throw DiagnosticTools.ExceptionUtil.ThrowHelperError(
                            new WSFederationMessageException("The bad Ws-Federation request with Interactive challenge response."));
                    request.OnBehalfOf = new SecurityTokenElement(context.Content.Elements[0], GetSecurityTokenHandlerCollection());
                }
            }
        }

        /// <summary>
        /// Builds the challenge response that is posted back. The two context entries added here
        /// are what the return trip reads.
        /// </summary>
        public HttpResponseContainer BuildInteractiveChallengeResponse(HttpRequestContainer requestContainer, SecurityTokenElement sessionToken, RequestSecurityTokenResponse response)
        {
            Contract.Requires<ArgumentNullException>(requestContainer != null);
            Contract.Requires<ArgumentNullException>(sessionToken != null);
            Contract.Requires<ArgumentNullException>(response != null);
            Contract.Requires<ArgumentException>(response.ReplyTo != null);

            // The response must carry an InteractiveChallenge under this key.
            var ic = response.Properties["InteractiveChallenge"] as InteractiveChallenge;
            Contract.Assert(ic != null);

            // The session token is serialized to XML with the shared handler collection and stored
            // under the Session reference.
            var sessionTokenXml = sessionToken.WriteToXmlElement(GetSecurityTokenHandlerCollection());

            ic.ContextData.Add(new ContextData(WSTrust14Constants.ContextDataReferences.Session.AbsoluteUri, new ContextDataContent(new[] { sessionTokenXml })));
            // The request container is encoded, HTML-encoded and stored under the Context
            // reference. GetSecurityTokenFromResponseMessage HTML-decodes it on return.
            var encodedRequest = requestContainer.EncodeMessage().HtmlEncode();
            ic.ContextData.Add(new ContextData(WSTrust14Constants.ContextDataReferences.Context.AbsoluteUri, new ContextDataContent(encodedRequest)));

            // This path always marks the response as WS-Trust 1.3. The bearer branch's
            // TrustVersion copy does not run here.
            response.Properties.Add("TrustVersion", TrustVersion.WSTrust13);

             // The response is posted to the response's reply address, carrying the response's
             // context.
             var responseMessage = new HttpWsFedSignInResponseMessage(response.GetReplyTo(), response, HttpDeliveryMethods.PostRequest)
                {
                    Context = response.Context
                };

            var result = new HttpResponseContainer(responseMessage, this);
            return result;
        }

        /// <summary>
        /// Picks the handlers used both for reading and for writing tokens in this provider. It
        /// prefers the "OnBehalfOf" collection on the first WS-Federation payload binding when that
        /// collection exists and has at least one handler; otherwise it uses the serialization
        /// context's default handlers.
        /// </summary>
        private SecurityTokenHandlerCollection GetSecurityTokenHandlerCollection()
        {
            var binding = messageSerializer.IncomingBidnings.OfType<HttpWsFedPayloadMessageBinding>().FirstOrDefault();
            Contract.Assert(binding != null, "Message serializer must contains Payload Binding");

            var context = binding.ProtocolSerializer.SerializationContext;
            if (context.SecurityTokenHandlerCollectionManager.ContainsKey("OnBehalfOf"))
            {
                if (context.SecurityTokenHandlerCollectionManager["OnBehalfOf"] != null && context.SecurityTokenHandlerCollectionManager["OnBehalfOf"].Count > 0)
                    return binding.ProtocolSerializer.SerializationContext.SecurityTokenHandlerCollectionManager["OnBehalfOf"];
            }
            return context.SecurityTokenHandlers;
        }

        /// <summary>
        /// WS-Federation is advertised for identity provider, service provider, logout and single
        /// sign-on request bindings. Artifact service and assertion consumer bindings are empty
        /// arrays.
        /// </summary>
        private static readonly Uri[] IdentityProviderSupportedProtocols_ = new[] { WSFederation12Constants.ProtocolBindings.WsFederation };
        private static readonly Uri[] ServiceProviderSupportedProtocols_ = new[] { WSFederation12Constants.ProtocolBindings.WsFederation };
        private static readonly Uri[] ArtifactServiceBindings_ = new Uri[0];
        private static readonly Uri[] AssertionConsumerServiceBindings_ = new Uri[0];
        private static readonly Uri[] LogoutBindings_ = new[] { WSFederation12Constants.ProtocolBindings.WsFederation };
        private static readonly Uri[] SingleSignOnRequestBindings_ = new[] { WSFederation12Constants.ProtocolBindings.WsFederation };

        /// <summary>
        /// Only exposes the static arrays above and holds no state of its own.
        /// </summary>
        internal class WsFedProtocolMetadata : IProtocolMetadata
        {
            public IEnumerable<Uri> IdentityProviderSupportedProtocols { get { return IdentityProviderSupportedProtocols_; } }
            public IEnumerable<Uri> ServiceProviderSupportedProtocols { get { return ServiceProviderSupportedProtocols_; } }
            public IEnumerable<Uri> ArtifactServiceBindings { get { return ArtifactServiceBindings_; } }
            public IEnumerable<Uri> AssertionConsumerServiceBindings { get { return AssertionConsumerServiceBindings_; } }
            public IEnumerable<Uri> LogoutBindings { get { return LogoutBindings_; } }
            public IEnumerable<Uri> SingleSignOnRequestBindings { get { return SingleSignOnRequestBindings_; } }
        }

        /// <summary>
        /// Shared by all methods: the serializer supplies the payload bindings used for parsing and
        /// token handling, and the client issues session and bearer tokens.
        /// </summary>
        private readonly HttpMessageSerializer messageSerializer;
        private readonly ISecurityTokenServiceClient stsClient;
    }
}
