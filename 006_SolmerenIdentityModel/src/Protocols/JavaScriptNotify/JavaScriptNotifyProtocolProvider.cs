using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.Contracts;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Security.Cryptography.X509Certificates;
using System.Web;
using Solmeren.IdentityModel;
using Solmeren.IdentityModel.Configuration;
using Solmeren.IdentityModel.Diagnostics;
using Solmeren.IdentityModel.Extensions;
using Solmeren.IdentityModel.Http;
using Solmeren.IdentityModel.Messaging;
using Solmeren.IdentityModel.Protocols;
using Solmeren.IdentityModel.Service.SecurityTokenService;
using Microsoft.IdentityModel.Protocols.WSTrust;
using Microsoft.IdentityModel.Tokens;
using System.Security.Cryptography;

namespace Solmeren.IdentityModel.Protocols.JavaScriptNotify
{
    /// <summary>
    /// An <see cref="IProtocolProvider"/> implementation
    /// for the JavaScript Notify protocol.
    /// </summary>
    /// <remarks>
    /// This protocol is not an official protocol like WS-Federation.
    /// A brief description of the protocol online message
    /// structure:
    /// <para>1) RP sends a HTML page that sends a message
    /// to the hosting browser via the JS Notify API.
    /// </para>
    /// <para>2) This notify message is unblockable and
    /// is handled by a web proxy.
    /// </para>
    /// <para>3) The web proxy looks up the destination
    /// URL from the state parameter (ensure state
    /// cannot be crafted).
    /// </para>
    /// <para>4) The web proxy redirects the page to
    /// the destination (which has the token from the
    /// message included along with the state).
    /// </para>
    /// </remarks>
    /// <example>
    /// <para><see cref="HttpJavaScriptNotifyResponse"/> sent
    /// by STS to the RP or web proxy.
    /// </para>
    /// <para><code>
    /// &lt;html xmlns="http://www.w3.org/1999/xhtml"&gt;
    /// &lt;head&gt;
    ///    &lt;script type="text/javascript"&gt;
    ///    window.external.notify('{
    ///    &#8221;security_token&#8221;=&gt;&#8221;&lt;security_token_encoded&gt;&#8221;,
    ///    &#8221;token_type&#8221;=&gt;&#8221;token_type&#8221;,
    ///    &#8221;expires&#8221;=&gt;&lt;expire_time&gt;,
    ///    &#8221;created&#8221;=&gt;&lt;create_time&gt;,
    ///    &#8221;context&#8221;=&gt;&#8221;&lt;context&gt;&#8221;
    ///    }');
    ///      &lt;/script&gt;
    ///   &lt;/head&gt;
    ///   &lt;body&gt;&lt;/body&gt;
    /// &lt;/html&gt;
    /// </code></para>
    /// </example>
    internal class JavaScriptNotifyProtocolProvider
        : IProtocolProvider
    {
        /// <summary>
        /// The serializer and the STS client are required. The challenge provider may be null,
        /// which only matters when the STS asks for an interactive challenge.
        /// </summary>
        private readonly HttpMessageSerializer messageSerializer;
        private readonly IInteractiveChallengeProvider interactiveChallengeProvider;
        private readonly ISecurityTokenServiceClient stsClient;

        /// <summary>
        /// Intializes a new instance of the <see cref="JavaScriptNotifyProtocolProvider"/>.
        /// </summary>
        /// <param name="messageSerializer">The <see cref="HttpMessageSerializer"/>.</param>
        /// <param name="stsClient">An instance of <see cref="ISecurityTokenServiceClient"/>.</param>
        /// <param name="interactiveChallengeProvider">An instance of the
        /// <see cref="IInteractiveChallengeProvider"/> or null if not available
        /// in current context.</param>
        public JavaScriptNotifyProtocolProvider(
            HttpMessageSerializer messageSerializer,
            ISecurityTokenServiceClient stsClient,
            IInteractiveChallengeProvider interactiveChallengeProvider)
        {
            // Only these two arguments are checked; interactiveChallengeProvider may be null.
            Contract.Requires<ArgumentNullException>(
                messageSerializer != null,
                "messageSerializer");
            Contract.Requires<ArgumentNullException>(
                stsClient != null,
                "stsClient");

            this.messageSerializer = messageSerializer;
            this.stsClient = stsClient;
            this.interactiveChallengeProvider = interactiveChallengeProvider;
        }

        /// <summary>
        /// Gets the <see cref="HttpMessageSerializer"/> for
        /// this protocol.
        /// </summary>
        /// <value>The message serializer used for this protocol.</value>
        public HttpMessageSerializer MessageSerializer
        {
            get
            {
#pragma warning disable 162
                Contract.Ensures(Contract.Result<HttpMessageSerializer>() != null);
                return this.messageSerializer;
#pragma warning restore 162
            }
        }

        /// <summary>
        /// Gets the <see cref="EndpointType"/> for this instance.
        /// </summary>
        /// <value>The end point type, <see cref="EndpointType"/>
        /// for the provider.</value>
        public EndpointType EndpointType
        {
            get
            {
                return EndpointType.JsNotify;
            }
        }

        /// <summary>
        /// Gets the metadata for the current protocol.
        /// </summary>
        /// <value>An instance of <see cref="IProtocolMetadata"/> with the
        /// supported metadata.</value>
        public IProtocolMetadata Metadata
        {
            get
            {
                // A new metadata object is built on every read, and all of its lists share one
                // empty array.
                var result = new JavaScriptNotifyProtocolMetadata();
#pragma warning disable 162
                Contract.Ensures(Contract.Result<IProtocolMetadata>() != null);
                return result;
#pragma warning restore 162
            }
        }

        /// <summary>
        /// Gets the <see cref="ISecurityTokenServiceClient"/> set for
        /// this protocol to issue security tokens.
        /// </summary>
        /// <value>The security token service client used to issue
        /// tokens while the request is being processed.</value>
        public ISecurityTokenServiceClient SecurityTokenServiceClient
        {
            get
            {
#pragma warning disable 162
                Contract.Ensures(Contract.Result<ISecurityTokenServiceClient>() != null);
                return this.stsClient;
#pragma warning restore 162
            }
        }

        #region IProtocolProvider Members

        [ContractVerification(false)]
        public string MessageContext(IHttpProtocolMessage incomingResponse)
        {
            Contract.Requires(incomingResponse != null);

            // This provider reads no responses, so it has no response context to return.
            return null;
        }

        public bool IsResponse(IHttpProtocolMessage incomingResponse)
        {
            Contract.Requires<ArgumentNullException>(incomingResponse != null);

            return false;
        }

        public bool IsRequest(IHttpProtocolMessage incomingResponse)
        {
            Contract.Requires<ArgumentNullException>(incomingResponse != null);
            // Only HttpJavaScriptNotifyRequest counts as a request. IsResponse and IsSignOut
            // always return false, so this protocol only ever starts a sign-in.
            return incomingResponse is HttpJavaScriptNotifyRequest;
        }

        public bool IsSignOut(IHttpProtocolMessage incomingResponse)
        {
            Contract.Requires<ArgumentNullException>(incomingResponse != null);

            return false;
        }

        public SignOnRequestContext RequestInfo(IHttpProtocolMessage incomingResponse)
        {
            Contract.Requires(incomingResponse != null);
            Contract.Ensures(Contract.Result<SignOnRequestContext>() != null);
            // Callers must pass a message that IsRequest accepted. For any other type the as-cast
            // yields null, and reading IssuerUri then throws.
            Contract.Assume(incomingResponse is HttpJavaScriptNotifyRequest);

            var request = incomingResponse as HttpJavaScriptNotifyRequest;

            // Only the issuer URI is known for this protocol, so the other three context values
            // stay null.
            return new SignOnRequestContext(
                request.IssuerUri,
                null,
                null,
                null);
        }

        [ContractVerification(false)]
        public IHttpProtocolMessage BuildAuthenticationRequest(
            IdentityProviderEndpoint endpoint,
            Uri issuerUri,
            Uri replyUrl,
            string context)
        {
            Contract.Requires(endpoint != null);
            Contract.Requires(issuerUri != null);
            Contract.Requires(replyUrl != null);
            Contract.Requires(replyUrl.IsAbsoluteUri);
            Contract.Ensures(Contract.Result<IHttpProtocolMessage>() != null);

            IHttpProtocolMessage result =
                new HttpJavaScriptNotifyRequest(issuerUri, replyUrl, context);

            return result;
        }

        public IHttpProtocolMessage BuildErrorResponse(
            Exception exception,
            Uri replyUrl,
            string context)
        {
            Contract.Requires(replyUrl != null);
            Contract.Requires(replyUrl.IsAbsoluteUri);

            throw new NotImplementedException();
        }

        #endregion

        public SecurityTokenContainer GetSecurityTokenFromResponseMessage(
            IHttpProtocolMessage incomingResponse,
            out string context)
        {
            Contract.Requires(incomingResponse != null);
            throw new NotImplementedException();
        }

        #region IProtocolProvider Members

        /// <summary>
        /// Builds a signin response using <see cref="HttpJavaScriptNotifyResponse"/>
        /// using the following buildup:
        /// </summary>
        /// <param name="requestMessage">The <see cref="IHttpProtocolMessage"/>.</param>
        /// <param name="securityToken">The security token for the relying party
        /// service.</param>
        /// <param name="onBehalfOf">The on behalf of security token as a
        /// <see cref="SecurityTokenElement"/>.</param>
        /// <returns>An <see cref="IHttpProtocolMessage"/> with the
        /// response containing the requesting security token.</returns>
        /// <preconditions>
        /// <precondition>requestMessage != null</precondition>
        /// <precondition>onBehalfOf != null</precondition>
        /// </preconditions>
        /// <postconditions>
        /// <postcondition>Result&lt;HttpResponseContainer&gt; != null
        /// </postcondition>
        /// </postconditions>
        /// <remarks>
        /// The following sample code calls the notify JavaScript function with the
        /// corresponding data. The source message is <see cref="HttpJavaScriptNotifyResponse"/>.
        /// <code>
        /// &lt;html xmlns="http://www.w3.org/1999/xhtml"&gt;
        /// &lt;head&gt;
        ///    &lt;script type="text/javascript"&gt;
        ///    window.external.notify('{
        ///    &#8221;security_token&#8221;:&#8221;&lt;security_token_encoded&gt;&#8221;,
        ///    &#8221;token_type&#8221;:&#8221;&lt;token_type&gt;&#8221;,
        ///    &#8221;expires&#8221;:&#8221;&lt;expire_time&gt;&#8221;,
        ///    &#8221;created&#8221;:&#8221;&lt;create_time&gt;&#8221;,
        ///    &#8221;context&#8221;:&#8221;&lt;context&gt;&#8221;
        ///    }');
        ///      &lt;/script&gt;
        ///   &lt;/head&gt;
        ///   &lt;body&gt;&lt;/body&gt;
        /// &lt;/html&gt;
        /// </code></remarks>
        public HttpResponseContainer BuildSignInResponseWithOnBehalfOf(
            IHttpProtocolMessage requestMessage,
            SecurityTokenElement securityToken,
            SecurityTokenElement onBehalfOf)
        {
            Contract.Requires(
                requestMessage != null,
                "requestMessage");
            Contract.Requires(
                onBehalfOf != null,
                "onBehalfOf");
            Contract.Ensures(Contract.Result<HttpResponseContainer>() != null);
            // This has the same rule as RequestInfo: the request must be an
            // HttpJavaScriptNotifyRequest, or the as-cast below yields null.
            Contract.Assert(
                requestMessage is HttpJavaScriptNotifyRequest,
                "requestMessage");

            var request = requestMessage as HttpJavaScriptNotifyRequest;

            // This is a bearer issue request with no key material, so Entropy and KeySizeInBits
            // are cleared.
            var request_security_token =
                new RequestSecurityToken(RequestTypes.Issue, KeyTypes.Bearer);
            // AppliesTo uses the issuer URI as written (OriginalString), while the page graph
            // below uses AbsoluteUri.
            request_security_token.AppliesTo =
                new System.ServiceModel.EndpointAddress(request.IssuerUri.OriginalString);
            request_security_token.Entropy = null;
            request_security_token.KeySizeInBits = null;
            request_security_token.OnBehalfOf = onBehalfOf;
            // ReplyTo stays empty. The page's reply address comes from the STS response instead.
            request_security_token.ReplyTo = string.Empty;

            // When a challenge provider is present, it adds its data to the request before the
            // request is sent.
            if (this.interactiveChallengeProvider != null)
            {
                this.interactiveChallengeProvider.ApplyToRequest(request_security_token, securityToken);
            }

            PassiveBinding binding;

            // The STS answers either with a token or with a request for an interactive challenge,
            // which is marked by the InteractiveChallenge property.
            RequestSecurityTokenResponse rstr_wrapper =
                this.stsClient.RequestBearerToken(
                    request_security_token,
                    request_security_token.OnBehalfOf,
                    EndpointType.JsNotify,
                    out binding);

            if (rstr_wrapper.Properties.ContainsKey("InteractiveChallenge"))
            {
                // A challenge can only be answered through a challenge provider. Without one,
                // sign-in fails here rather than returning a page with no token.
                if (this.interactiveChallengeProvider == null)
                {
                    throw new InvalidOperationException("Interacive challenge provider no set.");
                }

                // The challenge response is built from a session token for the same request and
                // on-behalf-of token, plus the original STS reply. It is returned in place of the
                // token page.
                string session_noise;
                var session_token = this.stsClient.RequestSessionToken(
                    request_security_token,
                    request_security_token.OnBehalfOf,
                    out session_noise);

                return this.interactiveChallengeProvider.BuildInteractiveChallengeResponse(
                    new HttpRequestContainer(requestMessage, this),
                    session_token,
                    rstr_wrapper);
            }

            // The STS client must be a SolmerenSecurityTokenServiceClient; any other
            // ISecurityTokenServiceClient makes this cast throw InvalidCastException. Its token
            // handlers both read the issued token and write it back as text.
            var security_token_handlers = ((SolmerenSecurityTokenServiceClient)this.stsClient).Configuration.SecurityTokenHandlers;
            var token = rstr_wrapper.RequestedSecurityToken.ToSecurityTokenElement(security_token_handlers);
            // The lifetime, and either of its times, may be missing. Each time is filled in
            // independently below.
            var lifetime = rstr_wrapper.Lifetime;

            // Created falls back to now, and Expires falls back to now plus ten minutes. Example:
            // with no lifetime at 12:00, Created is 12:00 and Expires is 12:10, both passed
            // through ToEpochTime. If only Expires is given, Created still becomes now. The token
            // text is HTML-encoded here and then JSON-serialized and JavaScript-string-encoded by
            // the serializer, so the value the host receives is still HTML-encoded.
            var graph =
                new JavaScriptNotifyGraph
                {
                    AppliesTo = request.IssuerUri.AbsoluteUri,
                    Context = request.Context,
                    Created = lifetime == null || lifetime.Created == null
                        ? DateTime.Now.ToEpochTime()
                        : lifetime.Created.Value.ToEpochTime(),
                    Expires = lifetime == null || !lifetime.Expires.HasValue
                        ? DateTime.Now.AddMinutes(10).ToEpochTime()
                        : lifetime.Expires.Value.ToEpochTime(),
                    SecurityToken = HttpUtility.HtmlEncode(
                        token.WriteToString(security_token_handlers)),
                    TokenType = rstr_wrapper.TokenType
                };

            // The page is addressed to the reply-to of the STS response, not to the reply URL of
            // the request.
            var result = new HttpResponseContainer(
                new HttpJavaScriptNotifyResponse(rstr_wrapper.GetReplyTo())
                {
                    Graph = graph
                },
                this);

            return result;
        }

        #endregion

        internal class JavaScriptNotifyProtocolMetadata
            : IProtocolMetadata
        {
            /// <summary>
            /// This array is shared by every instance and every property. The protocol publishes no
            /// protocols or bindings.
            /// </summary>
            private static Uri[] Empty = new Uri[0];

            #region IProtocolMetadata Members

            public IEnumerable<Uri> IdentityProviderSupportedProtocols
            {
                get { return Empty; }
            }

            public IEnumerable<Uri> ServiceProviderSupportedProtocols
            {
                get { return Empty; }
            }

            public IEnumerable<Uri> ArtifactServiceBindings
            {
                get { return Empty; }
            }

            public IEnumerable<Uri> AssertionConsumerServiceBindings
            {
                get { return Empty; }
            }

            public IEnumerable<Uri> LogoutBindings
            {
                get { return Empty; }
            }

            public IEnumerable<Uri> SingleSignOnRequestBindings
            {
                get { return Empty; }
            }

            #endregion
        }
    }
}
