namespace Solmeren.IdentityModel.Protocols.Saml2
{
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.Diagnostics.Contracts;
    using System.IdentityModel.Tokens;
    using System.Linq;
    using System.Web;
    using Diagnostic;
    using global::Solmeren.IdentityModel.Configuration;
    using global::Solmeren.IdentityModel.Engine.ArtifactStorage;
    using global::Solmeren.IdentityModel.Extensions;
    using global::Solmeren.IdentityModel.Http;
    using global::Solmeren.IdentityModel.Security;
    using global::Solmeren.IdentityModel.Service;
    using global::Solmeren.IdentityModel.Service.ArtifactResolutionService;
    using global::Solmeren.IdentityModel.Service.SecurityTokenService;
    using global::Solmeren.IdentityModel.Web.Session;
    using Microsoft.IdentityModel.Configuration;
    using Microsoft.IdentityModel.Protocols.WSTrust;
    using Microsoft.IdentityModel.Protocols.WSTrust.Bindings;
    using Microsoft.IdentityModel.SecurityTokenService;
    using Microsoft.IdentityModel.Tokens;
    using Microsoft.IdentityModel.Tokens.Saml2;

    /// <summary>
    /// Implementation IProtocolProvider for SAML2 protocol
    /// </summary>
    internal class Saml2ProtocolProvider : IProtocolProvider
    {
        /// <summary>
        /// Used for three things: it is exposed through MessageSerializer, receives the extra query
        /// data in BuildAuthenticationRequest, and supplies the payload binding whose protocol
        /// serializer is wrapped for SOAP artifact resolution.
        /// </summary>
        private readonly HttpMessageSerializer messageSerializer;
        private readonly ISecurityTokenServiceClient stsClient;
        /// <summary>
        /// Turns a parsed artifact into the absolute URI of the artifact resolution service used by
        /// the artifact branch of response handling.
        /// </summary>
        private readonly IResolutionEndpoint resolutionEndpoint;
        /// <summary>
        /// May be null, as the single-argument constructor passes null. When null, requests are not
        /// adjusted, and a token service reply that asks for an interactive challenge throws
        /// InvalidOperationException.
        /// </summary>
        private readonly IInteractiveChallengeProvider interactiveChallengeProvider;

        /// <summary>
        /// Initializes a new instance of the <see cref="Saml2ProtocolProvider"/> class.
        /// </summary>
        /// <param name="stsClient">Security token service client.</param>
        public Saml2ProtocolProvider(ISecurityTokenServiceClient stsClient)
            : this(new HttpSaml2MessageSerializer(), stsClient, SamlUtil.CreateDefaultResoulutionEndppoint(), null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Saml2ProtocolProvider"/> class.
        /// </summary>
        /// <param name="messageSerializer">HTTP message serializer.</param>
        /// <param name="stsClient">Security token service client.</param>
        /// <param name="resolutionEndpoint">Resolution endpoint. Used for artifact resolution.</param>
        /// <param name="interactiveChallengeProvider">Interactive challenge provider.</param>
        public Saml2ProtocolProvider(HttpSaml2MessageSerializer messageSerializer, ISecurityTokenServiceClient stsClient, IResolutionEndpoint resolutionEndpoint, IInteractiveChallengeProvider interactiveChallengeProvider)
        {
            // Only the serializer and resolution endpoint are checked here; the challenge provider
            // is allowed to be null.
            Contract.Requires<ArgumentNullException>(messageSerializer != null, "messageSerializer");
            Contract.Requires<ArgumentNullException>(resolutionEndpoint != null, "resolutionEndpoint");
            this.messageSerializer = messageSerializer;
            this.stsClient = stsClient;
            this.resolutionEndpoint = resolutionEndpoint;
            this.interactiveChallengeProvider = interactiveChallengeProvider;
        }

        /// <summary>
        /// Returns the stored serializer typed as the base HttpMessageSerializer, which is enough
        /// for AddExtraData and IncomingBidnings.
        /// </summary>
        public HttpMessageSerializer MessageSerializer
        {
            get
            {
                Contract.Ensures(Contract.Result<HttpMessageSerializer>() != null);
                HttpMessageSerializer ms = messageSerializer;
                return ms;
            }
        }

        /// <summary>
        /// Passed to RequestBearerToken so the token service knows the reply must be a SAML 2.0
        /// bearer token.
        /// </summary>
        public virtual EndpointType EndpointType
        {
            get { return global::Solmeren.IdentityModel.Protocols.EndpointType.Saml2; }
        }

        /// <summary>
        /// Builds a new metadata object on each read, but every instance hands back the same static
        /// binding arrays.
        /// </summary>
        public virtual IProtocolMetadata Metadata
        {
            get
            {
                Contract.Ensures(Contract.Result<IProtocolMetadata>() != null);
                var result = new Saml2ProtocolMetadata();
                return result;
            }
        }

        public ISecurityTokenServiceClient SecurityTokenServiceClient
        {
            get
            {
                Contract.Ensures(Contract.Result<ISecurityTokenServiceClient>() != null);
                ISecurityTokenServiceClient s = stsClient;
                return s;
            }
        }

        /// <summary>
        /// Returns the RelayState that travelled with the message, which is the opaque context the
        /// service provider sent along. The message is expected to be an HttpSaml2Message2.
        /// </summary>
        public string MessageContext(IHttpProtocolMessage incomingResponse)
        {
            Contract.Requires(incomingResponse != null);
            Contract.Assume(incomingResponse is HttpSaml2Message2);
            var saml2Response = incomingResponse as HttpSaml2Message2;
            string context = saml2Response.RelayState;
            return context;
        }

        /// <summary>
        /// Turns an incoming AuthnRequest into a SignOnRequestContext of realm, flags, issuer and
        /// authentication context. The message must be a request message whose payload is a
        /// Saml2AuthenticationRequest.
        /// </summary>
        public SignOnRequestContext RequestInfo(IHttpProtocolMessage incomingResponse)
        {
            Contract.Requires(incomingResponse != null);
            Contract.Ensures(Contract.Result<SignOnRequestContext>() != null);
            Contract.Assume(incomingResponse is HttpSaml2RequestMessage2);
            var signInMessage = incomingResponse as HttpSaml2RequestMessage2;
            Contract.Assume(signInMessage.Saml2Request is Saml2AuthenticationRequest);
            var authenticationRequest = signInMessage.Saml2Request as Saml2AuthenticationRequest;
            Contract.Assert(authenticationRequest != null);
            // ForceAuthn="true" gives flags 0; otherwise flags stay null.
            int? flags = authenticationRequest.ForceAuthentication ? (int?)0 : null;
            Uri realm = null;
            // A missing Issuer leaves realm null. Because RelativeOrAbsolute is accepted, an
            // issuer such as "sp1" parses as a relative Uri; only strings that cannot be a Uri at
            // all raise FormatException.
            if (authenticationRequest.Issuer != null && !Uri.TryCreate(authenticationRequest.Issuer.Value, UriKind.RelativeOrAbsolute, out realm))
            {
                throw new FormatException("Realm must be Uri.");
            }

            // The issuer slot of the context is always null here; the service provider's identity
            // travels as the realm instead.
            Uri issuer = null;
            Uri authnContext = null;
            // Only class references are used, and only the first of them; declaration references
            // or extra class references do not affect the result.
            if (authenticationRequest.RequestedAuthenticationContext != null && 
                authenticationRequest.RequestedAuthenticationContext.ReferenceType == Saml2AuthenticationContextReferenceType.Class)
            {
                Contract.Assert(authenticationRequest.RequestedAuthenticationContext.References.Count > 0);
                // The reference is normalised through the SAML2 authentication type mapping before
                // being wrapped in a Uri, so the context carries the mapped form rather than the
                // raw SAML class reference.
                authnContext = new Uri(AuthenticationTypeMapper.Normalize(authenticationRequest.RequestedAuthenticationContext.References[0], AuthenticationTypeMapper.Saml2));
            } 
            var result = new SignOnRequestContext(realm, flags, issuer, authnContext);
            return result;
        }

        /// <summary>
        /// Determines whether authentication request.
        /// </summary>
        /// <param name="incomingResponse">The incoming HTTP-request.</param>
        public bool IsRequest(IHttpProtocolMessage incomingResponse)
        {
            Contract.Requires<ArgumentNullException>(incomingResponse != null);
            // Any request message counts unless its payload is a LogoutRequest, so for request
            // messages IsRequest and IsSignOut never agree.
            var signOnRequestMessage = incomingResponse as HttpSaml2RequestMessage2;
            bool result = signOnRequestMessage != null && !(signOnRequestMessage.Saml2Request is Saml2LogoutRequest);
            return result;
        }

        /// <summary>
        /// Determines whether authentication response.
        /// </summary>
        /// <param name="incomingResponse">The incoming HTTP-response.</param>
        public bool IsResponse(IHttpProtocolMessage incomingResponse)
        {
            Contract.Requires<ArgumentNullException>(incomingResponse != null);
            var signOnResponseMessage = incomingResponse as HttpSaml2ResponseMessage2;
            // An artifact message counts as a response without being looked inside, because it
            // only carries a reference that is resolved later in
            // GetSecurityTokenFromResponseMessage. Response messages count unless they carry a
            // LogoutResponse.
            bool result = incomingResponse is HttpSaml2ArtifactMessage2 || (signOnResponseMessage != null && !(signOnResponseMessage.Saml2Response is Saml2LogoutResponse) );
            return result;
        }

        public bool IsSignOut(IHttpProtocolMessage incomingResponse)
        {
            Contract.Requires<ArgumentNullException>(incomingResponse != null);
            var signOutRequestMessage = incomingResponse as HttpSaml2RequestMessage2;
            var signOutResponseMessage = incomingResponse as HttpSaml2ResponseMessage2;
            // && binds tighter than ||, so this reads as (logout request) or (logout response);
            // the two `as` casts cannot both succeed for a single message.
            bool result = signOutRequestMessage != null && signOutRequestMessage.Saml2Request is Saml2LogoutRequest ||
                signOutResponseMessage != null && signOutResponseMessage.Saml2Response is Saml2LogoutResponse;
            return result;
        }

        /// <summary>
        /// Response message with error information.
        /// </summary>
        /// <param name="exception">The exception.</param>
        /// <param name="replyUrl">Url for response.</param>
        /// <param name="context">Parameter returned service provider.</param>
        /// <returns>Serialized error description</returns>
        public virtual IHttpProtocolMessage BuildErrorResponse(Exception exception, Uri replyUrl, string context)
        {
            // Builds a signed SAML error response that is POSTed back to the reply URL, with the
            // context echoed as RelayState.
            Contract.Requires(replyUrl != null);
            Contract.Requires(replyUrl.IsAbsoluteUri);
            Contract.Ensures(Contract.Result<IHttpProtocolMessage>() != null);
            TokenIssuerSection current = TokenIssuerSection.Current;
            string description = null;
            Saml2StatusCode errorCode;
            // A non-null exception is mapped to a status; a null exception is taken as the user
            // cancelling sign-in.
            if (exception != null)
            {
                var mapper = new Saml2ExceptionMapper();
                errorCode = mapper.FromException(exception);
                if (errorCode == null)
                {
                    // Exceptions with no mapping become a bare top-level Responder status with no
                    // sub status and no message.
                    errorCode = Saml2StatusCode.Responder;
                }
            }
            else
            {
                // Responder with sub status RequestDenied is the same pair that
                // Saml2ExceptionMapper.HandleStatus turns back into a
                // FailedAuthenticationException, so a cancellation round-trips between two
                // instances of this provider.
                errorCode = new Saml2StatusCode(Saml2Constants.StatusCodes.Responder, new Saml2StatusCode(Saml2Constants.StatusCodes.RequestDenied));
                description = "Sign-in was cancelled by the user.";
            }

            var response = new Saml2Response(new Saml2Status(errorCode) { StatusMessage = description });
            // Signed with RSA-SHA256 using the configured issuer certificate, with the key
            // identified by the raw certificate data.
            response.SigningCredentials = CryptoUtil.Create<X509RawDataKeyIdentifierClause>(SecurityAlgorithms.RsaSha256Signature, current.IssuerCertificate);
            // The reply URL goes through HttpUtil.GetBaseUrl before being used as the target.
            var result = new HttpSaml2ResponseMessage2(HttpUtil.GetBaseUrl(replyUrl), response, HttpDeliveryMethods.PostRequest) { RelayState = context };
            return result;
        }

        /// <summary>
        /// Create SAML2 authentication request.
        /// </summary>
        /// <param name="endpoint">Target idenity provider endpoint.</param>
        /// <param name="issuerUri">Issuer URI.</param>
        /// <param name="replyUrl">Uri for reply response.</param>
        /// <param name="context">Parameter returned service provider.</param>
        /// <returns>Serialized HTTP message.</returns>
        public virtual IHttpProtocolMessage BuildAuthenticationRequest(IdentityProviderEndpoint endpoint, Uri issuerUri, Uri replyUrl, string context)
        {
            Contract.Requires(endpoint != null);
            Contract.Requires(issuerUri != null);
            Contract.Requires(replyUrl != null);
            Contract.Requires(replyUrl.IsAbsoluteUri);
            Contract.Ensures(Contract.Result<IHttpProtocolMessage>() != null);
            var samlResponseEndpointUri = endpoint.Binding == PassiveBinding.Post ? Saml2Constants.ProtocolBindings.HttpPost : Saml2Constants.ProtocolBindings.HttpRedirect;
            // The POST binding gives a POST request; every other binding, including Artifact,
            // gives a GET (redirect) request.
            HttpDeliveryMethods deliveryMethods = endpoint.Binding == PassiveBinding.Post ? HttpDeliveryMethods.PostRequest : HttpDeliveryMethods.GetRequest;
            TokenIssuerSection current = TokenIssuerSection.Current;
            // The local "saml20" token service endpoint must be configured and enabled, because
            // its absolute URI is written into the request as the AssertionConsumerServiceUrl
            // where the identity provider will send its answer.
            EndpointElement samlResponseEndpoint = current.Services.GetService("SecurityTokenService", "saml20");
            if (samlResponseEndpoint == null || !samlResponseEndpoint.Enabled)
            {
                throw new ConfigurationErrorsException("Must be enabled SAML2.0 security token service.");
            }

            // AllowCreate lets the identity provider create a new name identifier for the user;
            // the Issuer is the absolute form of issuerUri.
            var authenticationRequest = new Saml2AuthenticationRequest { Issuer = new Saml2NameIdentifier(issuerUri.AbsoluteUri), Destination = endpoint.Location, AssertionConsumerServiceUrl = samlResponseEndpoint.AbsoluteUri, NameIdentifierPolicy = new Saml2NameIdentifierPolicy { AllowCreate = true } };
            var result = new HttpSaml2RequestMessage2(HttpUtil.GetBaseUrl(endpoint.Location), authenticationRequest, deliveryMethods) { RelayState = context };
            // The query string of the endpoint location is handed to the serializer separately
            // from the base URL used as the target, so parameters configured on the endpoint reach
            // the outgoing message.
            this.MessageSerializer.AddExtraData(result, endpoint.Location.Query);
            IHttpProtocolMessage result2 = result;
            return result2;
        }

        /// <summary>
        /// Entry point through the interface. Messages that are not HttpSaml2RequestMessage2 become
        /// null in the cast and are rejected by the protected overload's null precondition.
        /// </summary>
        public virtual HttpResponseContainer BuildSignInResponseWithOnBehalfOf(IHttpProtocolMessage requestMessage, SecurityTokenElement securityToken, SecurityTokenElement onBehalfOf)
        {
            Contract.Requires(requestMessage != null, "requestMessage");
            Contract.Requires(onBehalfOf != null, "onBehalfOf");
            Contract.Ensures(Contract.Result<HttpResponseContainer>() != null);
            // The cast makes the compiler pick the more specific protected overload; without it
            // this call would resolve back to this method.
            HttpResponseContainer container = BuildSignInResponseWithOnBehalfOf(requestMessage as HttpSaml2RequestMessage2, securityToken, onBehalfOf);

            return container;
        }

        /// <summary>
        /// Get result from input HTTP message-response.
        /// </summary>
        /// <param name="incomingResponse">Incomming message.</param>
        /// <param name="context">Out parameter returned service provider.</param>
        /// <returns>Security token container</returns>
        public virtual SecurityTokenContainer GetSecurityTokenFromResponseMessage(IHttpProtocolMessage incomingResponse, out string context)
        {
            Contract.Requires(incomingResponse != null);
            Contract.Ensures(Contract.Result<SecurityTokenContainer>() != null);
            // Dispatch compares exact runtime types, not `is`, so subclasses of either message
            // type fall through to NotSupportedException.
            Type type = incomingResponse.GetType();
            SecurityTokenContainer container;
            if (type == typeof(HttpSaml2ArtifactMessage2))
            {
                container = this.GetSecurityTokenFromResponseMessage(incomingResponse as HttpSaml2ArtifactMessage2, out context);
            }
            else if (type == typeof(HttpSaml2ResponseMessage2))
            {
                container = this.GetSecurityTokenFromResponseMessage(incomingResponse as HttpSaml2ResponseMessage2, out context);
            }
            else
            {
                throw new NotSupportedException();
            }

            return container;
        }

        /// <summary>
        /// Turns a checked AuthnRequest into the outgoing response container, which holds either an
        /// interactive challenge or a SAML response, plus any session participant and SSO token.
        /// </summary>
        protected virtual HttpResponseContainer BuildSignInResponseWithOnBehalfOf(HttpSaml2RequestMessage2 requestMessage, SecurityTokenElement securityToken, SecurityTokenElement onBehalfOf)
        {
            Contract.Requires<ArgumentNullException>(requestMessage != null, "requestMessage");
            Contract.Requires<ArgumentNullException>(onBehalfOf != null, "onBehalfOf");
            Contract.Ensures(Contract.Result<HttpResponseContainer>() != null);
            Contract.Ensures(Contract.Result<HttpResponseContainer>().ResponseMessage != null);

            // Only AuthnRequest payloads are accepted; any other request type raises a
            // serialization error naming the actual type.
            var authenticationRequest = requestMessage.Saml2Request as Saml2AuthenticationRequest;
            if (authenticationRequest == null)
            {
                throw DiagnosticTools.ExceptionUtil.ThrowHelper(new Saml2SerializationException(SR.ID2024Format(requestMessage.Saml2Request.GetType(), typeof(Saml2Request).Name)), System.Diagnostics.TraceEventType.Error);
            }

            // Requests with Scoping (proxying hints) are refused outright.
            if (authenticationRequest.Scoping != null)
            {
                throw DiagnosticTools.ExceptionUtil.ThrowHelperInvalidOperation(SR.ID4003Format("Scoping"));
            }

            // An Issuer is required because its value becomes AppliesTo of the token request and
            // the URI of the session participant.
            var componentNameIdentifier = authenticationRequest.Issuer;
            if (componentNameIdentifier == null)
            {
                throw DiagnosticTools.ExceptionUtil.ThrowHelperInvalidOperation(SR.ID4004);
            }

            // The issuer may omit Format or use the entity format; any other format is refused.
            if (componentNameIdentifier.Format != null && componentNameIdentifier.Format != Saml2Constants.NameIdentifierFormats.Entity)
            {
                throw DiagnosticTools.ExceptionUtil.ThrowHelperInvalidOperation(SR.ID4005Format(Saml2Constants.NameIdentifierFormats.Entity, componentNameIdentifier.Format));
            }

            // The issuer must be a bare entity id, with no name qualifiers and no SP-provided id.
            if (componentNameIdentifier.NameQualifier != null || componentNameIdentifier.SPNameQualifier != null || componentNameIdentifier.SPProvidedId != null)
            {
                throw DiagnosticTools.ExceptionUtil.ThrowHelperInvalidOperation(SR.ID4006);
            }

            // Subject confirmations supplied by the requester are refused, because the issued
            // assertion gets its own single bearer confirmation further down.
            if (authenticationRequest.Subject != null &&
                authenticationRequest.Subject.SubjectConfirmations != null &&
                authenticationRequest.Subject.SubjectConfirmations.Count > 0)
            {
                throw DiagnosticTools.ExceptionUtil.ThrowHelperInvalidOperation(SR.ID4007);
            }

            string returnContext = requestMessage.RelayState;
            string issuerUri = authenticationRequest.Issuer.Value;
            RequestSecurityToken request = this.CreateRequestSecurityToken(authenticationRequest);
            // OnBehalfOf is set after CreateRequestSecurityToken, so overrides of that method
            // cannot see it.
            request.OnBehalfOf = onBehalfOf;
            if (this.interactiveChallengeProvider != null)
            {
                // Lets the challenge provider adjust the token request using the caller's security
                // token before anything is issued.
                this.interactiveChallengeProvider.ApplyToRequest(request, securityToken);
            }

            string issuedToken = null;
            PassiveBinding binding;
            // With SSO enabled, a session token is requested first and its serialized form comes
            // back in issuedToken for SingleSignOnToken. Without SSO, the on-behalf-of element
            // itself serves as the session reference and issuedToken stays null.
            SecurityTokenElement sessionTokenReference = TokenIssuerSection.Current.SSOEnable ? this.stsClient.RequestSessionToken(request, request.OnBehalfOf, out issuedToken) : request.OnBehalfOf;
            // Besides the token response, the token service decides the binding (Artifact,
            // Redirect or POST) used to deliver it.
            RequestSecurityTokenResponse response = this.stsClient.RequestBearerToken(request, sessionTokenReference, this.EndpointType, out binding);
            // The reply address chosen by the token service becomes the Recipient, the response
            // Destination and the HTTP target.
            Uri responseUri = response.GetReplyTo();
            HttpSaml2Message2 result;
            Saml2SessionParticipant sessionParticipant;
            HttpResponseContainer result1;
            // A token service reply marked for interactive challenge skips token delivery and
            // returns the challenge provider's response instead.
            if (response.Properties.ContainsKey("InteractiveChallenge"))
            {
                if (this.interactiveChallengeProvider == null)
                {
                    throw new InvalidOperationException("Interacive challenge provider no set.");
                }

                // The challenge response needs a session reference; if none is held yet, one is
                // requested now, which also fills issuedToken.
                if (sessionTokenReference == null)
                {
                    sessionTokenReference = this.stsClient.RequestSessionToken(request, request.OnBehalfOf, out issuedToken);
                }

                result1 = this.interactiveChallengeProvider.BuildInteractiveChallengeResponse(new HttpRequestContainer(requestMessage, this), sessionTokenReference, response);
            }
            else
            {
                // The requested token is converted using the token handlers of the client's
                // configuration, which requires stsClient to be the concrete token service client
                // class; any other implementation fails the cast.
                SecurityTokenElement securityTokenElement = response.RequestedSecurityToken.ToSecurityTokenElement(((SolmerenSecurityTokenServiceClient)this.stsClient).Configuration.SecurityTokenHandlers);
                var token = securityTokenElement.GetSecurityToken() as Saml2SecurityToken;
                Contract.Assert(token != null, "For SAML2 response MUST be present SAML2 token");
                Saml2Assertion assertion = token.Assertion;
                Contract.Assert(assertion != null, "SAML2 assertion MUST be present in SAML2 token");
                Contract.Assert(assertion.Subject != null, "Subject must be present in SAML2 assertion");
                // Exactly one bearer subject confirmation is expected in the issued assertion; its
                // data is then replaced below.
                Contract.Assert(assertion.Subject.SubjectConfirmations.Count == 1, "SubjectConfirmation MUST be present in SAML2 assertion subject");
                Contract.Assert(assertion.Subject.SubjectConfirmations[0].Method == Saml2Constants.ConfirmationMethods.Bearer, "SubjectConfirmation MUST be Bearer token");
                // Binds the bearer confirmation to this exchange: reply URI, request ID and client
                // IP address. Its validity ends five minutes after creation in UTC, so an
                // assertion built at time T is refused from T plus five minutes on.
                token.Assertion.Subject.SubjectConfirmations[0].SubjectConfirmationData = new Saml2SubjectConfirmationData
                {
                    Recipient = responseUri,
                    InResponseTo = authenticationRequest.Id,
                    Address = GetIpAddress(),
                    NotBefore = null,
                    NotOnOrAfter = DateTime.UtcNow.AddMinutes(5)
                };

                // The response reuses the assertion's issuer and signing credentials, so response
                // and assertion are signed with the same key.
                var samlResponse = new Saml2Response(new Saml2Status(Saml2StatusCode.Success));
                samlResponse.Issuer = token.Assertion.Issuer;
                samlResponse.InResponseTo = authenticationRequest.Id;
                samlResponse.Destination = responseUri;
                // The token element is added rather than the token object, so the response carries
                // the assertion as it came from the token service, including the confirmation data
                // set above.
                samlResponse.Assertions.Add(securityTokenElement);
                samlResponse.SigningCredentials = token.Assertion.SigningCredentials;

                sessionParticipant = null;
                // A session participant is recorded only when the assertion has both a NameID and
                // an authentication statement. The statement's SessionIndex is set to the
                // assertion ID, and the same value goes on the participant.
                if (token.Assertion.Subject.NameId != null)
                {
                    Saml2AuthenticationStatement authenticationStatement = token.Assertion.Statements.OfType<Saml2AuthenticationStatement>().FirstOrDefault();
                    if (authenticationStatement != null)
                    {
                        authenticationStatement.SessionIndex = token.Assertion.Id.Value;
                        sessionParticipant = new Saml2SessionParticipant(new Uri(issuerUri), token.Assertion.Subject.NameId, authenticationStatement.SessionIndex);
                    }
                }

                result = null;
                if (binding == PassiveBinding.Artifact)
                {
                    // Artifact delivery: a type-4 artifact built from the configured issuer URI
                    // (the constructor is passed 1 as its first argument). The full response is
                    // stored under the artifact's handle so the artifact resolution service can
                    // later return it.
                    ISamlArtifact artifact = new SamlArtifact4(1, TokenIssuerSection.Current.IssuerUri.OriginalString);
                    var data = new ArtifactStorageData(artifact.AssertionHandle, ArtifactKind.SamlMessage, DateTime.MinValue, samlResponse);
                    ArtifactStorage.Current.Add(data);
                    // Only the artifact and RelayState travel to the reply URI; the response
                    // itself stays in storage.
                    result = new HttpSaml2ArtifactMessage2(responseUri, artifact) { RelayState = returnContext };
                }
                else
                {
                    // Redirect gives GET; POST, and any binding other than Redirect or Artifact,
                    // gives POST.
                    HttpDeliveryMethods dm = binding == PassiveBinding.Redirect ? HttpDeliveryMethods.GetRequest : HttpDeliveryMethods.PostRequest;
                    result = new HttpSaml2ResponseMessage2(responseUri, samlResponse, dm) { RelayState = returnContext };
                }

                // SingleSignOnToken is null when SSO is disabled.
                result1 = new HttpResponseContainer(result, this) { SingleSignOnToken = issuedToken };
                if (sessionParticipant != null)
                {
                    // Participants are keyed by session type, so at most one SAML2 participant is
                    // added per container.
                    result1.SessionParticipants.Add(typeof(Saml2Session), sessionParticipant);
                }
            }

            return result1;
        }

        /// <summary>
        /// Maps AuthnRequest fields onto a WS-Trust issue request for a bearer SAML 2.0 assertion
        /// signed with RSA-SHA256.
        /// </summary>
        protected virtual RequestSecurityToken CreateRequestSecurityToken(Saml2AuthenticationRequest saml2AuthnRequest)
        {
            Contract.Requires<ArgumentNullException>(saml2AuthnRequest != null);
            var token = new RequestSecurityToken("http://schemas.microsoft.com/idfx/requesttype/issue", "http://schemas.microsoft.com/idfx/keytype/bearer");
            // The requesting service provider's entity id becomes the audience of the issued
            // token.
            token.AppliesTo = new global::System.ServiceModel.EndpointAddress(saml2AuthnRequest.Issuer.Value);
            token.Entropy = null;
            token.KeySizeInBits = null;
            token.TokenType = "urn:oasis:names:tc:SAML:2.0:assertion";
            token.SignatureAlgorithm = SecurityAlgorithms.RsaSha256Signature;
            // A request without AssertionConsumerServiceURL sends an empty ReplyTo rather than
            // null.
            token.ReplyTo = saml2AuthnRequest.AssertionConsumerServiceUrl != null ? saml2AuthnRequest.AssertionConsumerServiceUrl.AbsoluteUri : string.Empty; 
            // The AuthnRequest ID travels as the WS-Trust context.
            token.Context = saml2AuthnRequest.Id.Value;
            if (saml2AuthnRequest.RequestedAuthenticationContext != null && 
                saml2AuthnRequest.RequestedAuthenticationContext.ReferenceType == Saml2AuthenticationContextReferenceType.Class)
            {
                Contract.Assert(saml2AuthnRequest.RequestedAuthenticationContext.References.Count > 0);
                // Unlike RequestInfo, the first class reference is passed on as its raw string,
                // without AuthenticationTypeMapper normalisation.
                token.AuthenticationType = saml2AuthnRequest.RequestedAuthenticationContext.References[0].ToString();
            }

            DateTime? validFrom = null;
            DateTime? validTo = null; 
            // Only the request's own Conditions bound the lifetime. For example, a NotOnOrAfter
            // without a NotBefore gives Lifetime(null, that time); Conditions with neither value
            // leave Lifetime unset.
            if (saml2AuthnRequest.Conditions != null)
            {
                if (saml2AuthnRequest.Conditions.NotBefore.HasValue)
                {
                    validFrom = saml2AuthnRequest.Conditions.NotBefore;
                }

                if (saml2AuthnRequest.Conditions.NotOnOrAfter.HasValue)
                {
                    validTo = saml2AuthnRequest.Conditions.NotOnOrAfter;
                }

                if (validFrom.HasValue || validTo.HasValue)
                {
                    token.Lifetime = new Lifetime(validFrom, validTo);
                }
            }

            return token;
        }

        /// <summary>
        /// Resolves an artifact into the full SAML response: parse the artifact, find the
        /// resolution service, send a SOAP ArtifactResolve, then unwrap the returned Saml2Response.
        /// </summary>
        protected virtual SecurityTokenContainer GetSecurityTokenFromResponseMessage(HttpSaml2ArtifactMessage2 incomingResponse, out string context)
        {
            Contract.Requires<ArgumentNullException>(incomingResponse != null, "incomingResponse");
            Contract.Assume(!string.IsNullOrEmpty(incomingResponse.Artifact));
            // RelayState comes from the front-channel message, since the resolved response does
            // not carry it.
            context = incomingResponse.RelayState;
            ISamlArtifact samlArtifact = SamlArtifact.LoadSamlArtifactFromString(incomingResponse.Artifact);
            string artifactResolutionServiceUri = this.resolutionEndpoint.Find(samlArtifact, global::Solmeren.IdentityModel.Protocols.EndpointType.Saml2).AbsoluteUri;
            TokenIssuerSection current = TokenIssuerSection.Current;
            // The serializer must have an incoming HttpSaml2PayloadMessageBinding registered; if
            // none is found, httpBinding is null and the next line throws.
            var httpBinding = this.messageSerializer.IncomingBidnings.OfType<HttpSaml2PayloadMessageBinding>().FirstOrDefault();
            var client = new Saml2ArtifactResolutionClient(artifactResolutionServiceUri, new SoapSaml2BindingSerializer(httpBinding.ProtocolSerializer));
            // The resolve request is signed with RSA-SHA1 and the configured issuer certificate,
            // whereas the responses built here use RSA-SHA256.
            X509SigningCredentials signingCredentials = CryptoUtil.Create<X509RawDataKeyIdentifierClause>(SecurityAlgorithms.RsaSha1Signature, current.IssuerCertificate);
            Saml2ArtifactResponse artifactResponse = client.ResolveArtifact(samlArtifact, signingCredentials);
            // A resolved message that is not a Saml2Response becomes null and is rejected by
            // GetSecurityTokenFromResponse's precondition.
            var samlResponse = artifactResponse.Response.SamlMessage as Saml2Response;
            SecurityTokenContainer container = this.GetSecurityTokenFromResponse(samlResponse);
            return container;
        }

        protected virtual SecurityTokenContainer GetSecurityTokenFromResponseMessage(HttpSaml2ResponseMessage2 incomingResponse, out string context)
        {
            Contract.Requires<ArgumentNullException>(incomingResponse != null, "incomingResponse");
            context = incomingResponse.RelayState;
            // Non-response payloads become null here and are rejected the same way.
            var samlResponse = incomingResponse.Saml2Response as Saml2Response;
            SecurityTokenContainer container = this.GetSecurityTokenFromResponse(samlResponse);
            return container;
        }

        /// <summary>
        /// Checks the responding identity provider the same way the AuthnRequest issuer is checked,
        /// then turns the status into either an error container or an assertion container.
        /// </summary>
        protected virtual SecurityTokenContainer GetSecurityTokenFromResponse(Saml2Response saml2Response)
        {
            Contract.Requires<ArgumentNullException>(saml2Response != null);
            var issuer = saml2Response.Issuer;
            if (issuer == null)
            {
                throw DiagnosticTools.ExceptionUtil.ThrowHelperInvalidOperation(SR.ID4004);
            }

            if (issuer.Format != null && issuer.Format != Saml2Constants.NameIdentifierFormats.Entity)
            {
                throw DiagnosticTools.ExceptionUtil.ThrowHelperInvalidOperation(SR.ID4005Format(Saml2Constants.NameIdentifierFormats.Entity, issuer.Format));
            }

            if (issuer.NameQualifier != null || issuer.SPNameQualifier != null || issuer.SPProvidedId != null)
            {
                throw DiagnosticTools.ExceptionUtil.ThrowHelperInvalidOperation(SR.ID4006);
            }

            // A Requester or Responder status with sub status RequestDenied comes back as an
            // exception stored in the container rather than thrown, so the caller can report it,
            // for example as a cancelled sign-in.
            Exception exception = new Saml2ExceptionMapper().HandleStatus(saml2Response.Status);
            SecurityTokenContainer container;
            if (exception != null)
            {
                container = new SecurityTokenContainer(exception);
            }
            else
            {
                // Any other non-success status, such as Requester with no sub status, throws.
                if (saml2Response.Status.StatusCode.Value != Saml2StatusCode.Success.Value)
                {
                    throw new HttpMessageException("XX");
                }

                // A successful response must carry an assertion; only the first one is used.
                if (saml2Response.Assertions.Count == 0)
                {
                    throw new HttpMessageException("XX");
                }

                // The issuer value must form an absolute URI for new Uri to accept it. The
                // participant's name identifier is the fixed value shown, not taken from the
                // assertion.
                container = new SecurityTokenContainer(saml2Response.Assertions[0], new Saml2SessionParticipant(new Uri(issuer.Value), new Saml2NameIdentifier("http://Idp")));
            }

            return container;
        }

        /// <summary>
        /// Takes the first entry of X-Forwarded-For when that header is present, otherwise
        /// REMOTE_ADDR. A header of "a, b" gives "a". Needs a current HttpContext.
        /// </summary>
        private static string GetIpAddress()
        {
            HttpContext context = HttpContext.Current;
            string ipAddress = context.Request.ServerVariables["HTTP_X_FORWARDED_FOR"];
            if (!string.IsNullOrEmpty(ipAddress))
            {
                string[] addresses = ipAddress.Split(',');
                if (addresses.Length != 0)
                {
                    return addresses[0];
                }
            }

            return context.Request.ServerVariables["REMOTE_ADDR"];
        }

        /// <summary>
        /// Describes the SAML 2.0 protocol support; all arrays are static, so every instance
        /// returns the same array objects.
        /// </summary>
        internal class Saml2ProtocolMetadata : IProtocolMetadata
        {
            private static Uri[] IdentityProviderSupportedProtocols_ = new[] { new Uri("urn:oasis:names:tc:SAML:2.0:protocol") };

            private static Uri[] ServiceProviderSupportedProtocols_ = new[] { new Uri("urn:oasis:names:tc:SAML:2.0:protocol") };

            /// <summary>
            /// Artifact resolution runs over SOAP, matching the SoapSaml2BindingSerializer used to
            /// resolve artifacts.
            /// </summary>
            private static Uri[] ArtifactServiceBindings_ = new[] { Saml2Constants.ProtocolBindings.Soap };

            /// <summary>
            /// These three bindings match the three delivery branches of the sign-in response:
            /// POST, redirect and artifact.
            /// </summary>
            private static Uri[] AssertionConsumerServiceBindings_ = new[] { Saml2Constants.ProtocolBindings.HttpPost, Saml2Constants.ProtocolBindings.HttpRedirect, Saml2Constants.ProtocolBindings.HttpArtifact };

            private static Uri[] LogoutBindings_ = new[] { Saml2Constants.ProtocolBindings.HttpRedirect, Saml2Constants.ProtocolBindings.HttpPost };

            /// <summary>
            /// Matches the two delivery methods BuildAuthenticationRequest can produce.
            /// </summary>
            private static Uri[] SingleSignOnRequestBindings_ = new[] { Saml2Constants.ProtocolBindings.HttpRedirect, Saml2Constants.ProtocolBindings.HttpPost };

            public IEnumerable<Uri> IdentityProviderSupportedProtocols
            {
                get { return IdentityProviderSupportedProtocols_; }
            }

            public IEnumerable<Uri> ServiceProviderSupportedProtocols
            {
                get { return ServiceProviderSupportedProtocols_; }
            }

            public IEnumerable<Uri> ArtifactServiceBindings
            {
                get { return ArtifactServiceBindings_; }
            }

            public IEnumerable<Uri> AssertionConsumerServiceBindings
            {
                get { return AssertionConsumerServiceBindings_; }
            }

            public IEnumerable<Uri> LogoutBindings
            {
                get { return LogoutBindings_; }
            }

            public IEnumerable<Uri> SingleSignOnRequestBindings
            {
                get { return SingleSignOnRequestBindings_; }
            }
        }

        /// <summary>
        /// Maps exception types to SAML status codes for outgoing errors, and maps incoming
        /// statuses back to exceptions.
        /// </summary>
        internal class Saml2ExceptionMapper
        {
            private readonly Dictionary<Type, Saml2StatusCode> exceptionMap;

            public Saml2ExceptionMapper()
            {
                this.exceptionMap = new Dictionary<Type, Saml2StatusCode>();
                // Authentication failures map to Responder/RequestDenied, the pair HandleStatus
                // recognises; failed requests map to Responder/TooManyResponses, which
                // HandleStatus does not turn back into an exception.
                this.exceptionMap.Add(
                    typeof(FailedAuthenticationException), 
                    new Saml2StatusCode(Saml2Constants.StatusCodes.Responder, new Saml2StatusCode(Saml2Constants.StatusCodes.RequestDenied)));
                this.exceptionMap.Add(
                    typeof(RequestFailedException), 
                    new Saml2StatusCode(Saml2Constants.StatusCodes.Responder, new Saml2StatusCode(Saml2Constants.StatusCodes.TooManyResponses)));
            }

            /// <summary>
            /// Exposes the live dictionary, so added mappings affect only this instance;
            /// BuildErrorResponse creates a fresh mapper on each call.
            /// </summary>
            public Dictionary<Type, Saml2StatusCode> ExceptionMap
            {
                get { return this.exceptionMap; }
            }

            /// <summary>
            /// Returns the code of the first registered type the exception is an instance of,
            /// subclasses included; null means no mapping. The exception must not be null.
            /// </summary>
            public Saml2StatusCode FromException(Exception ex)
            {
                foreach (Type type in this.exceptionMap.Keys)
                {
                    if (type.IsAssignableFrom(ex.GetType()))
                    {
                        return this.exceptionMap[type];
                    }
                }

                return null;
            }

            /// <summary>
            /// Only Requester or Responder with sub status RequestDenied becomes a
            /// FailedAuthenticationException; Success and every other status give null. For
            /// example, Responder/RequestDenied with no message yields the exception with the
            /// default cancellation text.
            /// </summary>
            public Exception HandleStatus(Saml2Status status)
            {
                string message = status.StatusMessage;
                if (string.IsNullOrEmpty(message))
                {
                    message = "Sign-in was cancelled by the user.";
                }

                if ((status.StatusCode.Value == Saml2StatusCode.Requester.Value ||
                     status.StatusCode.Value == Saml2StatusCode.Responder.Value) &&
                    status.StatusCode.SubStatus != null &&
                    status.StatusCode.SubStatus.Value == Saml2Constants.StatusCodes.RequestDenied)
                {
                    return new FailedAuthenticationException(message);
                }

                return null;
            }
        }
    }
}
