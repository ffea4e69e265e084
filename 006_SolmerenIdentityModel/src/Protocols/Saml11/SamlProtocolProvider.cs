/*
 * Connects the SAML 1.1 and Shibboleth protocols to the generic protocol-provider contract.
 * Incoming messages are classified by their concrete type. A Shibboleth request becomes a sign-on
 * context and is answered by asking the security token service for a bearer token on the user's
 * behalf, then returning either an artifact or a full signed response. Incoming responses are
 * unwrapped into a token container, and artifacts are first resolved over SOAP. Error responses
 * and outgoing authentication requests are built from the token issuer configuration and the
 * caller's reply URL.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.Contracts;
using Solmeren.IdentityModel.Configuration;
using Solmeren.IdentityModel.Engine.ArtifactStorage;
using Solmeren.IdentityModel.Extensions;
using Solmeren.IdentityModel.Http;
using Solmeren.IdentityModel.Protocols;
using Solmeren.IdentityModel.Protocols.Saml11;
using Solmeren.IdentityModel.Security;
using Solmeren.IdentityModel.Service.ArtifactResolutionService;
using Solmeren.IdentityModel.Service.SecurityTokenService;
using Microsoft.IdentityModel.Protocols.WSTrust;
using Microsoft.IdentityModel.Tokens;
using Solmeren.IdentityModel.Service;
using System.Security.Cryptography.X509Certificates;
using System.IdentityModel.Selectors;
using System.IdentityModel.Tokens;
using Microsoft.IdentityModel.SecurityTokenService;

namespace Solmeren.IdentityModel.Protocols.Saml11
{
	internal class SamlProtocolProvider : IProtocolProvider
	{
		#region Public Constructors

		/// <summary>
		/// The interactive challenge provider may be null. The sign-in path checks for it before
		/// use and fails only if the STS actually asks for a challenge.
		/// </summary>
		public SamlProtocolProvider(HttpSamlMessageSerializer messageSerializer, ISecurityTokenServiceClient stsClient, IResolutionEndpoint resolutionEndpoint, IInteractiveChallengeProvider interactiveChallengeProvider)
		{
			Contract.Requires<ArgumentNullException>(messageSerializer != null, "messageSerializer");
			Contract.Requires<ArgumentNullException>(stsClient != null, "stsClient");
			Contract.Requires<ArgumentNullException>(resolutionEndpoint != null, "resolutionEndpoint");

			this.messageSerializer = messageSerializer;
			this.stsClient = stsClient;
			this.resolutionEndpoint = resolutionEndpoint;
			this.interactiveChallengeProvider = interactiveChallengeProvider;
		}

		#endregion Public Constructors

		#region Internal Classes

		/// <summary>
		/// Fixed protocol and binding URIs advertised for this provider. The arrays are static, so
		/// every instance that Metadata returns shares them.
		/// </summary>
		internal class SamlProtocolMetadata : IProtocolMetadata
		{
			#region Static Fields

			/// <summary>
			/// On the identity provider side both the SAML 1.1 protocol and the Shibboleth
			/// namespace are listed, while the service provider side lists only SAML 1.1.
			/// </summary>
			private static Uri[] IdentityProviderSupportedProtocols_ = new Uri[]
				{
					new Uri("urn:oasis:names:tc:SAML:1.1:protocol"),
					new Uri("urn:mace:shibboleth:1.0")
				};

			private static Uri[] ServiceProviderSupportedProtocols_ = new Uri[]
				{
					new Uri("urn:oasis:names:tc:SAML:1.1:protocol")
				};

			private static Uri[] ArtifactServiceBindings_ = new Uri[]
				{
					SamlConstants.ProtocolBindings.Soap
				};

			private static Uri[] AssertionConsumerServiceBindings_ = new Uri[]
				{
					SamlConstants.ProtocolBindings.HttpPost,
					SamlConstants.ProtocolBindings.HttpArtifact01,
					SamlConstants.ProtocolBindings.HttpArtifact02
				};

			/// <summary>
			/// No logout binding is supported, and the empty array means callers get an empty
			/// sequence rather than null.
			/// </summary>
			private static Uri[] LogoutBindings_ = new Uri[0];

			private static Uri[] SingleSignOnRequestBindings_ = new Uri[]
				{
					SamlConstants.ProtocolBindings.HttpShibboleth
				};

			#endregion Static Fields

			#region Public Properties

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

			#endregion Public Properties
		}

		#endregion Internal Classes

		#region Fields

		readonly HttpMessageSerializer messageSerializer;
		readonly IResolutionEndpoint resolutionEndpoint;
		readonly ISecurityTokenServiceClient stsClient;
		readonly IInteractiveChallengeProvider interactiveChallengeProvider;

		#endregion Fields

		#region Properties

		public HttpMessageSerializer MessageSerializer
		{
			get
			{
				Contract.Ensures(Contract.Result<HttpMessageSerializer>() != null);
				HttpMessageSerializer messageSerializer = this.messageSerializer;
				return messageSerializer;
			}
		}

		public EndpointType EndpointType
		{
			get { return EndpointType.Saml; }
		}

		public IProtocolMetadata Metadata
		{
			get
			{
				Contract.Ensures(Contract.Result<IProtocolMetadata>() != null);
				// A new metadata object is created on each call, which costs little because all of
				// its data is static.
				IProtocolMetadata value = new SamlProtocolProvider.SamlProtocolMetadata();
				return value;
			}
		}

		public ISecurityTokenServiceClient SecurityTokenServiceClient
		{
			get
			{
				Contract.Ensures(Contract.Result<ISecurityTokenServiceClient>() != null);
				ISecurityTokenServiceClient stsClient = this.stsClient;
				return stsClient;
			}
		}

		#endregion Properties

		#region Public Methods and Operators

		/// <summary>
		/// Returns the Target of a SAML message, the same value that
		/// GetSecurityTokenFromResponseMessage hands back as context.
		/// </summary>
		public string MessageContext(IHttpProtocolMessage incomingResponse)
		{
			Contract.Requires(incomingResponse != null);

			var message =	incomingResponse as HttpSamlMessage2;

			Contract.Assume(message is HttpSamlMessage2);

			return message.Target;
		}

		public SignOnRequestContext RequestInfo(IHttpProtocolMessage incomingResponse)
		{
			Contract.Requires(incomingResponse != null);
			Contract.Ensures(Contract.Result<SignOnRequestContext>() != null);
			Contract.Assume(incomingResponse is HttpShibbolethRequestMessage2);

			var message = incomingResponse as HttpShibbolethRequestMessage2;

			// A Shibboleth request supplies only the requesting provider id, so the other three
			// parts of the context stay null.
			var requestContext = new SignOnRequestContext(message.ProviderId, null, null, null);

			return requestContext;
		}

		/// <summary>
		/// Classification is by concrete type. Only Shibboleth requests count as requests, artifact
		/// and full response messages count as responses, and nothing counts as sign-out.
		/// </summary>
		public bool IsRequest(IHttpProtocolMessage incomingResponse)
		{
			Contract.Requires<ArgumentNullException>(incomingResponse != null);

			return incomingResponse is HttpShibbolethRequestMessage2;
		}

		public bool IsResponse(IHttpProtocolMessage incomingResponse)
		{
			Contract.Requires<ArgumentNullException>(incomingResponse != null);

			return incomingResponse is HttpSamlArtifactMessage2 || incomingResponse is HttpSamlResponseMessage2;
		}

		public bool IsSignOut(IHttpProtocolMessage incomingResponse)
		{
			Contract.Requires<ArgumentNullException>(incomingResponse != null);

			return false;
		}

		/// <summary>
		/// Builds a signed SAML error response. A non-null exception is mapped through
		/// SamlExceptionMapper, falling back to a plain Responder status when no mapping matches. A
		/// null exception is treated as user cancellation and gets Responder with a RequestDenied
		/// sub-status and a fixed message.
		/// </summary>
		public virtual IHttpProtocolMessage BuildErrorResponse(Exception exception, Uri replyUrl, string context)
		{
			Contract.Requires(replyUrl != null);
			Contract.Requires(replyUrl.IsAbsoluteUri);
			Contract.Ensures(Contract.Result<IHttpProtocolMessage>() != null);

			var configuration = TokenIssuerSection.Current;
			string statusMessage = null;
			SamlStatusCode statusCode;
			if (exception != null)
			{
				statusCode = new SamlExceptionMapper().FromException(exception);
				if (statusCode == null)
				{
					statusCode = SamlStatusCode.Responder;
				}
			}
			else
			{
				statusCode = new SamlStatusCode(SamlConstants.StatusCodes.Responder, new SamlStatusCode(SamlConstants.StatusCodes.RequestDenied));
				statusMessage = "Sign-in was cancelled by the user.";
			}

			var errorResponse = new SamlResponse(new SamlStatus(statusCode) { StatusMessage = statusMessage });
			// GetLeftPart(UriPartial.Path) drops the query and fragment, so a reply URL with a
			// query string gives a recipient made of scheme, authority and path only.
			errorResponse.Recipient = new Uri(replyUrl.GetLeftPart(UriPartial.Path));
			// The response is signed with the configured issuer certificate using RSA-SHA1.
			X509SigningCredentials signingCredentials = CryptoUtil.Create<X509RawDataKeyIdentifierClause>(SecurityAlgorithms.RsaSha1Signature, configuration.IssuerCertificate);
			errorResponse.SigningCredentials = signingCredentials;

			// The message goes to the base URL of the reply URL and carries the caller's context
			// as its target.
			IHttpProtocolMessage responseMessage = new HttpSamlResponseMessage2(HttpUtil.GetBaseUrl(replyUrl), context, errorResponse);
			return responseMessage;
		}

		/// <summary>
		/// The issuer URI becomes the Shibboleth providerId, and the reply URL becomes its shire.
		/// </summary>
		public virtual IHttpProtocolMessage BuildAuthenticationRequest(IdentityProviderEndpoint endpoint, Uri issuerUri, Uri replyUrl, string context)
		{
			Contract.Requires(endpoint != null);
			Contract.Requires(issuerUri != null);
			Contract.Requires(replyUrl != null);
			Contract.Requires(replyUrl.IsAbsoluteUri);
			Contract.Ensures(Contract.Result<IHttpProtocolMessage>() != null);

			var requestMessage = new HttpShibbolethRequestMessage2(HttpUtil.GetBaseUrl(endpoint.Location), context ?? string.Empty, issuerUri, replyUrl);
			// Query parameters already present on the configured endpoint location are added as
			// extra data, so they travel with the request.
			MessageSerializer.AddExtraData(requestMessage, endpoint.Location.Query);

			return requestMessage;
		}

		public virtual SecurityTokenContainer GetSecurityTokenFromResponseMessage(IHttpProtocolMessage incomingResponse, out string context)
		{
			Contract.Requires(incomingResponse != null);
			Contract.Ensures(Contract.Result<SecurityTokenContainer>() != null);

			// Dispatch compares exact runtime types, so a subclass of either message type also
			// falls into the NotSupportedException branch.
			Type messageType = incomingResponse.GetType();
			SecurityTokenContainer tokenContainer;
			if (messageType == typeof(HttpSamlArtifactMessage2))
			{
				tokenContainer = this.GetSecurityTokenFromResponseMessage(incomingResponse as HttpSamlArtifactMessage2, out context);
			}
			else if (messageType == typeof(HttpSamlResponseMessage2))
			{
				tokenContainer = this.GetSecurityTokenFromResponseMessage(incomingResponse as HttpSamlResponseMessage2, out context);
			}
			else
			{
				throw new NotSupportedException();
			}

			return tokenContainer;
		}

		/// <summary>
		/// Maps exception types to the SAML status codes used in error responses.
		/// </summary>
		private class SamlExceptionMapper
		{
			private readonly Dictionary<Type, SamlStatusCode> exceptionMap;

			public SamlExceptionMapper()
			{
				this.exceptionMap = new Dictionary<Type, SamlStatusCode>();
				this.exceptionMap.Add(typeof(FailedAuthenticationException), new SamlStatusCode(SamlConstants.StatusCodes.Responder, new SamlStatusCode(SamlConstants.StatusCodes.RequestDenied)));
				this.exceptionMap.Add(typeof(RequestFailedException), new SamlStatusCode(SamlConstants.StatusCodes.Responder, new SamlStatusCode(SamlConstants.StatusCodes.TooManyResponses)));
			}

			public Dictionary<Type, SamlStatusCode> ExceptionMap
			{
				get { return this.exceptionMap; }
			}

			/// <summary>
			/// Returns the code of the first mapped type that the exception is assignable to, so
			/// subclasses of a mapped exception also match. Returns null when nothing matches, and
			/// BuildErrorResponse then uses Responder.
			/// </summary>
			public SamlStatusCode FromException(Exception ex)
			{
				foreach (var exType in this.exceptionMap.Keys)
				{
					if (exType.IsAssignableFrom(ex.GetType()))
					{
						return this.exceptionMap[exType];
					}
				}

				return null;
			}
		}

		/// <summary>
		/// The as cast yields null for any message that is not a Shibboleth request, and the
		/// protected overload's precondition then rejects it.
		/// </summary>
		public virtual HttpResponseContainer BuildSignInResponseWithOnBehalfOf(IHttpProtocolMessage requestMessage, SecurityTokenElement securityToken, SecurityTokenElement onBehalfOf)
		{
			Contract.Requires(requestMessage != null, "requestMessage");
			Contract.Requires(onBehalfOf != null, "onBehalfOf");
			Contract.Ensures(Contract.Result<HttpResponseContainer>() != null);

			HttpResponseContainer hr = this.BuildSignInResponseWithOnBehalfOf(requestMessage as HttpShibbolethRequestMessage2, securityToken, onBehalfOf);

			return hr;
		}
		#endregion Public Methods and Operators

		#region Other Methods

		/// <summary>
		/// Issues the sign-in answer to a Shibboleth request. It asks the STS for a bearer SAML
		/// token that applies to the requesting provider, on behalf of the supplied token. The STS
		/// either demands an interactive challenge, which is answered through the challenge
		/// provider with a session token, or returns a token. A returned token is delivered by
		/// artifact or by full response, according to the binding the STS reports.
		/// </summary>
		protected virtual HttpResponseContainer BuildSignInResponseWithOnBehalfOf(HttpShibbolethRequestMessage2 requestMessage, SecurityTokenElement securityToken, SecurityTokenElement onBehalfOf)
		{
			Contract.Requires<ArgumentNullException>(requestMessage != null, "requestMessage");
			Contract.Requires<ArgumentNullException>(onBehalfOf != null, "onBehalfOf");
			Contract.Ensures(Contract.Result<HttpResponseContainer>() != null);
			Contract.Ensures(Contract.Result<HttpResponseContainer>().ResponseMessage != null);

			var idp = TokenIssuerSection.Current;
			var config = idp.SecurityTokenService.SecurityTokenServiceConfiguration as SolmerenSecurityTokenServiceConfiguration;
			// The request's Target is echoed back as the target of whichever response message is
			// built.
			var replyTo = requestMessage.Target;

			// ReplyTo is the shire's absolute URI, the endpoint the response must reach.
			var rst = new RequestSecurityToken(
					RequestTypes.Issue,
					KeyTypes.Bearer)
				{
					AppliesTo = new System.ServiceModel.EndpointAddress(requestMessage.ProviderId.OriginalString),
					Entropy = null,
					KeySizeInBits = null,
					TokenType = "urn:oasis:names:tc:SAML:1.0:assertion",
					SignatureAlgorithm = SecurityAlgorithms.RsaSha1Signature,
					OnBehalfOf = onBehalfOf,
					ReplyTo = requestMessage.Shire != null ? requestMessage.Shire.AbsoluteUri : string.Empty
				};

			// When a challenge provider is present, it may amend the request before it goes to the
			// STS.
			if (interactiveChallengeProvider != null)
			{
				interactiveChallengeProvider.ApplyToRequest(rst, securityToken);
			}

			PassiveBinding passiveBinding;
			RequestSecurityTokenResponse rstr = stsClient.RequestBearerToken(rst, rst.OnBehalfOf, EndpointType, out passiveBinding);
			// Both response kinds are addressed to the reply-to that the STS returns, not directly
			// to the requested shire.
			Uri claimedReplyTo = rstr.GetReplyTo();
			HttpResponseContainer hr;
			// A property named InteractiveChallenge on the STS response switches to the challenge
			// path. That path needs a challenge provider and throws InvalidOperationException
			// without one.
			if (rstr.Properties.ContainsKey("InteractiveChallenge"))
			{
				#region Set Interactive Challenge Response

				if (interactiveChallengeProvider == null)
				{
					throw new InvalidOperationException("Interacive challenge provider no set.");
				}

				string session;
				// A session token is fetched for the same request and passed, together with the
				// STS response, to the challenge provider, which builds the HTTP response.
				SecurityTokenElement sessionSecurityToken = stsClient.RequestSessionToken(rst, rst.OnBehalfOf, out session);
				hr = interactiveChallengeProvider.BuildInteractiveChallengeResponse(new HttpRequestContainer(requestMessage, this), sessionSecurityToken, rstr);

				#endregion Set Interactive Challenge Response
			}
			else
			{
				// The requested token is converted with the STS configuration's handlers. It must
				// be a SAML token that holds an assertion, and both conditions are asserted.
				SecurityTokenElement secureToken = rstr.RequestedSecurityToken.ToSecurityTokenElement(config.SecurityTokenHandlers);

				var samlSecurityToken = secureToken.GetSecurityToken() as SamlSecurityToken;
				Contract.Assert(samlSecurityToken != null, "For SAML response MUST be present SAML token");
				var samlAssertion = samlSecurityToken.Assertion;
				Contract.Assert(samlAssertion != null, "SAML assertion MUST be present in SAML token");

				HttpSamlMessage2 responseMessage;
				if (passiveBinding == PassiveBinding.Artifact)
				{
					#region Artifact Binding Response

					// Artifact binding creates an artifact from the issuer URI and stores the
					// token in the shared artifact storage under the artifact's assertion handle,
					// so it can be looked up by that handle later. Only the artifact travels in
					// the message.
					var artifact = new SamlArtifact1(idp.IssuerUri.OriginalString);
					var artifactData = new ArtifactStorageData(artifact.AssertionHandle, ArtifactKind.SecurityToken, DateTime.MinValue, secureToken);
					ArtifactStorage.Current.Add(artifactData);
					responseMessage = new HttpSamlArtifactMessage2(claimedReplyTo, replyTo, artifact);

					#endregion Artifact Binding Response
				}
				else
				{
					#region Verbose Binding Response

					// Verbose binding builds a Success response with the token as its assertion,
					// sets the recipient to the reply-to trimmed to its path, and signs it with
					// the same credentials as the assertion.
					var verboseResponse = new SamlResponse(new SamlStatus(SamlStatusCode.Success));
					verboseResponse.Recipient = new Uri(claimedReplyTo.GetLeftPart(UriPartial.Path));
					verboseResponse.Assertions.Add(secureToken);
					verboseResponse.SigningCredentials = samlAssertion.SigningCredentials;

					responseMessage = new HttpSamlResponseMessage2(claimedReplyTo, replyTo, verboseResponse);

					#endregion Verbose Binding Response
				}

				hr = new HttpResponseContainer(responseMessage, this);
			}
			return hr;
		}

		/// <summary>
		/// Resolves an artifact back into a SAML response. The artifact string is parsed and the
		/// resolution endpoint for it is located. A SOAP client then sends a resolve request signed
		/// with the issuer certificate. Its serializer resolves keys from claims-provider
		/// configuration and reads tokens with the OnBehalfOf handlers.
		/// </summary>
		protected virtual SecurityTokenContainer GetSecurityTokenFromResponseMessage(HttpSamlArtifactMessage2 incomingResponse, out string context)
		{
			Contract.Requires<ArgumentNullException>(incomingResponse != null, "incomingResponse");
			Contract.Assume(!string.IsNullOrEmpty(incomingResponse.Artifact));

			context = incomingResponse.Target;

			ISamlArtifact artifact = SamlArtifact.LoadSamlArtifactFromString(incomingResponse.Artifact);

			string assertionConsumerEndpoint = resolutionEndpoint.Find(artifact, EndpointType.Saml).AbsoluteUri;

			var configuration = TokenIssuerSection.Current;
			var config = configuration.SecurityTokenService.SecurityTokenServiceConfiguration as SolmerenSecurityTokenServiceConfiguration;
			SecurityTokenHandlerCollection onBehalfOfHandlers = config.SecurityTokenHandlerCollectionManager["OnBehalfOf"];
			ConfigurationSecurityTokenResolver tokenResolver = new ConfigurationSecurityTokenResolver(configuration, LookupType.ClaimsProvider);
			SamlProtocolSerializer samlSerializer = new SamlProtocolSerializer(tokenResolver, SamlUtil.CreateDefaultX509KeyInfoSerializer(null), onBehalfOfHandlers);

			var artifactResolutionService = new SamlArtifactResolutionClient(assertionConsumerEndpoint, new SoapSamlBindingSerializer(samlSerializer));
			X509SigningCredentials signingCredentials = CryptoUtil.Create<X509RawDataKeyIdentifierClause>(SecurityAlgorithms.RsaSha1Signature, configuration.IssuerCertificate);
			SamlResponse samlResponse = artifactResolutionService.ResolveArtifact(artifact, signingCredentials);

			SecurityTokenContainer samlAssertion = this.GetSecurityTokenFromResponse(samlResponse);

			return samlAssertion;
		}

		/// <summary>
		/// A full response message already carries the SAML response, so it is unwrapped directly.
		/// </summary>
		protected virtual SecurityTokenContainer GetSecurityTokenFromResponseMessage(HttpSamlResponseMessage2 incomingResponse, out string context)
		{
			Contract.Requires<ArgumentNullException>(incomingResponse != null, "incomingResponse");

			context = incomingResponse.Target;

			SamlResponse samlResponse = incomingResponse.SamlResponse;

			SecurityTokenContainer samlAssertionContainer = this.GetSecurityTokenFromResponse(samlResponse);

			return samlAssertionContainer;
		}

		/// <summary>
		/// Unwrapping step shared by both response kinds. A null response, or any status code other
		/// than Success, throws HttpMessageException naming the status code or &lt;unknown&gt;. A
		/// successful response with no assertions also throws, quoting the status message.
		/// </summary>
		protected virtual SecurityTokenContainer GetSecurityTokenFromResponse(SamlResponse samlResponse)
		{
			if (samlResponse == null || samlResponse.Status.StatusCode.Value != SamlStatusCode.Success.Value)
			{
				throw new HttpMessageException(string.Format(SamlSR.UnsucessfullSamlResponse, (samlResponse == null || samlResponse.Status == null) ? "<unknown>" : samlResponse.Status.StatusCode.Value.ToString()));
			}

			if (samlResponse.Assertions.Count == 0)
			{
				throw new HttpMessageException(string.Format(SamlSR.MissingSamlAssertion, (samlResponse == null || samlResponse.Status == null) ? "<unknown>" : samlResponse.Status.StatusMessage));
			}

			// Only the first assertion is used, and any further assertions are ignored.
			var assertion = new SecurityTokenContainer(samlResponse.Assertions[0], null);

			return assertion;
		}
		#endregion Other Methods
	}
}
