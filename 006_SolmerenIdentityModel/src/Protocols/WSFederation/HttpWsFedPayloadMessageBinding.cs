/*
 * Converts WS-Federation sign-in messages into WS-Trust objects and writes WS-Trust payloads back
 * out as XML. ProcessIncomingMessage picks CreateRequest or CreateResponse by message type and
 * stores the result as the message's payload. Both methods parse XML from the inline parameter or,
 * when that is empty, from a document that GetReferencedMessage downloads after checking its URI
 * against a resolution endpoint. The trust version found while parsing is kept in the payload's
 * properties under a private key, and SerializeMessage takes it back out so the payload is written
 * in that version. ShouldSerailizeRequest decides whether a request's settings fit in plain
 * message fields or need the full serialized request.
 */
namespace Solmeren.IdentityModel.Protocols.WSFederation
{
    #region Namespaces

    using System;
    using System.Diagnostics.Contracts;
    using System.Globalization;
    using System.IdentityModel.Tokens;
    using System.IO;
    using System.Net;
    using System.Security.Cryptography.X509Certificates;
    using System.ServiceModel;
    using System.ServiceModel.Channels;
    using System.ServiceModel.Security;
    using System.Xml;
    using Solmeren.IdentityModel.Configuration;
    using Solmeren.IdentityModel.Http;
    using Solmeren.IdentityModel.Http.Bindings;
    using Solmeren.IdentityModel.Protocols.WSTrust;
    using Solmeren.IdentityModel.Security;
    using Diagnostic;
    using Microsoft.IdentityModel.Protocols.WSTrust;
    using Microsoft.IdentityModel.SecurityTokenService;

    #endregion

    internal class HttpWsFedPayloadMessageBinding : HttpPayloadMessageBinding<WSTrustMessage>
    {
        #region Constants and Fields

        /// <summary>
        /// Property key under which both parsing methods store the TrustVersion read from the XML;
        /// SerializeMessage reads and removes it so output uses the same version.
        /// </summary>
        private const string TrustVersionKey = "TrustVersion";
        /// <summary>
        /// Property key SerializeMessage checks for a ready System.ServiceModel Message; when one
        /// is present it is written as is, in place of the WS-Trust payload.
        /// </summary>
        private const string SoapMessageKey = "SoapMessage";
        /// <summary>
        /// Property key that holds the FaultException when a response carried a SOAP fault instead
        /// of a token response.
        /// </summary>
        private const string FaultExceptionKey = "FaultException";

        /// <summary>
        /// Parses incoming WS-Trust XML in CreateRequest and CreateResponse and writes outgoing
        /// payloads in SerializeMessage.
        /// </summary>
        private readonly WSTrustProtocolSerializer protocolSerializer;
        /// <summary>
        /// Supplies the endpoint whose scheme, host and port a pointer URI must share before
        /// anything is downloaded.
        /// </summary>
        private readonly IResolutionEndpoint resolutionEndpoint;

        #endregion

        #region Constructors and Destructors

        public HttpWsFedPayloadMessageBinding(IResolutionEndpoint resolutionEndpoint)
            : this(new WSTrustProtocolSerializer(), resolutionEndpoint)
        {
        }

        public HttpWsFedPayloadMessageBinding(WSTrustProtocolSerializer protocolSerializer, IResolutionEndpoint resolutionEndpoint)
        {
            Contract.Requires<ArgumentNullException>(protocolSerializer != null);
            Contract.Requires<ArgumentNullException>(resolutionEndpoint != null);

            this.protocolSerializer = protocolSerializer;
            this.resolutionEndpoint = resolutionEndpoint;
        }

        #endregion

        #region Explicit Interface Properties

        /// <summary>
        /// Test purposes only.
        /// </summary>
        internal WSTrustProtocolSerializer ProtocolSerializer
        {
            get { return this.protocolSerializer; }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Called by the protocol stack when processing an incoming message.
        /// </summary>
        /// <param name="message">The message.</param>
        public override void ProcessIncomingMessage(IHttpProtocolMessage message)
        {
            Contract.Requires<ArgumentNullException>(message != null, "message");

            // Messages without a WS-Trust payload pass through unchanged; among payload messages
            // only sign-in requests and responses get a new payload, and other kinds keep the
            // payload they have.
            var payloadMessage = message as IHttpPayloadMessage<WSTrustMessage>;
            if (payloadMessage != null)
            {
                var requestMessage = message as HttpWsFedSignInRequestMessage;
                var responseMessage = message as HttpWsFedSignInResponseMessage;
                if (requestMessage != null)
                {
                    payloadMessage.Payload = this.CreateRequest(requestMessage);
                }
                else if (responseMessage != null)
                {
                    payloadMessage.Payload = this.CreateResponse(responseMessage);
                }
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Create a security token request.
        /// </summary>
        /// <param name="message">The message containing the request data.</param>
        /// <returns>The WS-Trust Request Security Token.</returns>
        protected virtual RequestSecurityToken CreateRequest(HttpWsFedSignInRequestMessage message)
        {
            Contract.Requires<ArgumentNullException>(message != null);
            Contract.Ensures(Contract.Result<RequestSecurityToken>() != null);

            RequestSecurityToken rst = null;
            // The inline wreq value takes precedence; the pointer is followed only when no inline
            // request was sent.
            string requestString = message.Request;
            if (string.IsNullOrEmpty(requestString) && message.RequestPtr != null)
            {
                requestString = this.GetReferencedMessage(message.RequestPtr, message);
            }

            if (!string.IsNullOrEmpty(requestString))
            {
                try
                {
                    // The request string is encoded as UTF-8 bytes first; the Max quotas lift the
                    // reader's size and depth limits for this XML.
                    using (XmlDictionaryReader reader = XmlDictionaryReader.CreateTextReader(System.Text.Encoding.UTF8.GetBytes(requestString), XmlDictionaryReaderQuotas.Max))
                    {
                        reader.MoveToContent();
                        TrustVersion trustVersion;
                        // The version the XML was written in comes back through the out parameter
                        // and is stored on the request, so a reply can later be serialized the
                        // same way.
                        rst = this.protocolSerializer.ReadWsTrustMessage(reader, out trustVersion) as RequestSecurityToken;
                        Contract.Assert(rst != null);
                        rst.Properties.Add(TrustVersionKey, trustVersion);
                    }
                }
                catch (XmlException xmlException)
                {
                    // Malformed XML surfaces as an HttpMessageException that names both request
                    // parameters, with the original XmlException kept as the inner exception.
                    throw DiagnosticTools.ExceptionUtil.ThrowHelperError(new HttpMessageException("The 'wreq' parameter or the data retrieved by the 'wreqptr' parameter must contain valid XML for a WS-Federation Request Security Token.", xmlException));
                }
            }

            // With neither wreq nor wreqptr, or with an empty download, the request starts empty
            // and is built entirely from the message fields below.
            if (rst == null)
            {
                rst = new RequestSecurityToken();
            }

            // Defaults apply only when parsing left these empty: an issue request for a bearer
            // key, which ShouldSerailizeRequest treats as needing no serialized request.
            if (string.IsNullOrEmpty(rst.RequestType))
            {
                rst.RequestType = "http://schemas.microsoft.com/idfx/requesttype/issue";
            }

            if (string.IsNullOrEmpty(rst.KeyType))
            {
                rst.KeyType = "http://schemas.microsoft.com/idfx/keytype/bearer";
            }

            // From here on, message fields fill only gaps, so values inside a wreq document take
            // precedence over the matching query parameters; for example, the realm becomes
            // AppliesTo only if the parsed request had none.
            if (message.Realm != null && rst.AppliesTo == null)
            {
                rst.AppliesTo = new EndpointAddress(message.Realm.AbsoluteUri);
            }

            if (message.AuthenticationType != null && string.IsNullOrEmpty(rst.AuthenticationType))
            {
                rst.AuthenticationType = message.AuthenticationType.AbsoluteUri;
            }

            string context = message.Context;
            if (!string.IsNullOrEmpty(context) && string.IsNullOrEmpty(rst.Context))
            {
                rst.Context = context;
            }

            // Freshness is carried as a property keyed by the element name and is added only if
            // parsing did not supply one; a message freshness of 5 with none parsed yields a
            // Freshness(5) entry.
            if (!rst.Properties.ContainsKey(WSFederation12Constants.ElementNames.Freshness) && message.Freshness.HasValue)
            {
                rst.Properties.Add(WSFederation12Constants.ElementNames.Freshness, new Freshness(message.Freshness.Value));
            }

            // Unlike the other fields, ReplyTo always comes from the message: it is reset to empty
            // and then set to the reply URI when one is present, discarding any parsed value.
            rst.ReplyTo = string.Empty;
            if (message.Reply != null)
            {
                rst.ReplyTo = message.Reply.AbsoluteUri;
            }

            return rst;
        }

        /// <summary>
        /// Create a security token response.
        /// </summary>
        /// <param name="message">The message containing the response data.</param>
        /// <returns>The WS-Trust Request Security Token Response.</returns>
        protected virtual RequestSecurityTokenResponse CreateResponse(HttpWsFedSignInResponseMessage message)
        {
            Contract.Requires<ArgumentNullException>(message != null);
            Contract.Ensures(Contract.Result<RequestSecurityTokenResponse>() != null);

            RequestSecurityTokenResponse rstr = null;
            string resultString = message.Result;
            // As with requests, the inline wresult takes precedence and the pointer is followed
            // only when it is empty.
            if (string.IsNullOrEmpty(resultString) && message.ResultPtr != null)
            {
                resultString = this.GetReferencedMessage(message.ResultPtr, message);
            }

            try
            {
                using (XmlDictionaryReader reader = XmlDictionaryReader.CreateTextReader(System.Text.Encoding.UTF8.GetBytes(resultString), XmlDictionaryReaderQuotas.Max))
                {
                    // Moves past declarations and whitespace only when the reader is not already
                    // on an element, so the checks below see the root element.
                    if (reader.NodeType != XmlNodeType.Element)
                    {
                        reader.MoveToContent();
                    }

                    // Three shapes are accepted: a bare WS-Trust message, a SOAP 1.1 or 1.2
                    // envelope, or a fault with no envelope. Anything else throws an XmlException,
                    // which the catch below rewraps.
                    if (this.protocolSerializer.CanReadWsTrustMesage(reader))
                    {
                        TrustVersion trustVersion;
                        rstr = this.protocolSerializer.ReadWsTrustMessage(reader, out trustVersion) as RequestSecurityTokenResponse;
                        Contract.Assert(rstr != null);
                        rstr.Properties.Add(TrustVersionKey, trustVersion);
                    }
                    else if (reader.LocalName == "Envelope")
                    {
                        MessageVersion messageVersion;
                        // The envelope namespace selects the SOAP version needed to build the
                        // Message; any other namespace is rejected.
                        if (reader.NamespaceURI == "http://www.w3.org/2003/05/soap-envelope")
                        {
                            messageVersion = MessageVersion.Soap12;
                        }
                        else if (reader.NamespaceURI == "http://schemas.xmlsoap.org/soap/envelope/")
                        {
                            messageVersion = MessageVersion.Soap11;
                        }
                        else
                        {
                            throw ExceptionUtilityExtension.ThrowHelperXml(DiagnosticTools.ExceptionUtil, reader, "Unrecognized envelope version.");
                        }

                        // 20480 caps the size of the headers buffered when the Message is built
                        // from the reader.
                        Message soapMessage = Message.CreateMessage(reader, 20480, messageVersion);

                        // A fault yields an otherwise empty response whose only content is the
                        // FaultException under FaultExceptionKey, so callers must check that
                        // property rather than wait for an exception.
                        if (soapMessage.IsFault)
                        {
                            MessageFault soapFault = MessageFault.CreateFault(soapMessage, 20480);
                            FaultException fe = FaultException.CreateFault(soapFault);
                                
                            rstr = new RequestSecurityTokenResponse();
                            rstr.Properties.Add(FaultExceptionKey, fe);
                        }
                        else
                        {
                            TrustVersion trustVersion;
                            // For a non-fault envelope the WS-Trust response is read from the body
                            // contents, and its version is stored as for a bare message.
                            rstr = this.protocolSerializer.ReadWsTrustMessage(soapMessage.GetReaderAtBodyContents(), out trustVersion) as RequestSecurityTokenResponse;
                            rstr.Properties.Add(TrustVersionKey, trustVersion);
                        }
                    }
                    else if (reader.LocalName == "Fault" && reader.NamespaceURI == "http://schemas.microsoft.com/ws/2005/05/envelope/none")
                    {
                        // MessageVersion.None reads the fault with no SOAP envelope around it.
                        Message soapMessage = Message.CreateMessage(reader, 20480, MessageVersion.None);
                        MessageFault soapFault = MessageFault.CreateFault(soapMessage, 20480);
                        FaultException fe = FaultException.CreateFault(soapFault);

                        rstr = new RequestSecurityTokenResponse();
                        rstr.Properties.Add(FaultExceptionKey, fe);
                    }
                    else
                    {
                        // Thrown inside the try, so callers see it as the HttpMessageException
                        // below rather than as a bare XmlException.
                        throw new XmlException(SR.ID2010Format(reader.Value, reader.NamespaceURI));
                    }
                }
            }
            catch (XmlException xmlException)
            {
                throw DiagnosticTools.ExceptionUtil.ThrowHelperError(new HttpMessageException("The 'wresult' parameter or the data retrieved by the 'wresultptr' parameter must contain valid XML for a WS-Federation Request Security Token Response.", xmlException));
            }

            // Context from the message is copied only when the response did not carry one of its
            // own.
            string context = message.Context;
            if (!string.IsNullOrEmpty(context) && rstr != null && string.IsNullOrEmpty(rstr.Context))
            {
                rstr.Context = context;
            }

            return rstr;
        }

        /// <summary>
        /// Returns true when the token request holds something the plain message fields cannot
        /// express; otherwise it copies the request's values into those fields. Each check either
        /// agrees with or fills the message field, or flags a conflict. For example, rst.Context
        /// "a" with an empty message context sets the message context to "a", while a message
        /// context of "b" makes the result true.
        /// </summary>
        protected virtual bool ShouldSerailizeRequest(HttpWsFedSignInRequestMessage message, RequestSecurityToken rst)
        {
            Contract.Requires<ArgumentNullException>(rst != null);

            bool shouldSerializeRequest = false;
            // Any key type other than bearer, the default CreateRequest assumes, has no message
            // field and so forces serialization.
            if (!string.IsNullOrEmpty(rst.KeyType) && rst.KeyType != "http://schemas.microsoft.com/idfx/keytype/bearer")
            {
                shouldSerializeRequest = true;
            }

            if (!string.IsNullOrEmpty(rst.AuthenticationType))
            {
                // new Uri(string) throws UriFormatException if the stored authentication type is
                // not an absolute URI.
                Uri authenticationType = new Uri(rst.AuthenticationType);
                // The Uri equality operator compares values, so an equal URI counts as agreement
                // rather than conflict.
                if (message.AuthenticationType == null || message.AuthenticationType == authenticationType)
                {
                    message.AuthenticationType = authenticationType;
                }
                else
                {
                    shouldSerializeRequest = true;
                }
            }

            string context = rst.Context;
            if (!string.IsNullOrEmpty(context))
            {
                // Contexts are compared ordinally, so a difference in case alone counts as a
                // conflict.
                if (string.IsNullOrEmpty(message.Context) || context.Equals(message.Context, StringComparison.Ordinal))
                {
                    message.Context = context;
                }
                else
                {
                    shouldSerializeRequest = true;
                }
            }

            if (rst.Properties.ContainsKey(WSFederation12Constants.ElementNames.Freshness))
            {
                // The cast expects the property to have been stored as a Freshness, as
                // CreateRequest does.
                Freshness f = (Freshness)rst.Properties[WSFederation12Constants.ElementNames.Freshness];
                // Freshness values must match exactly; a missing message value is filled from the
                // request.
                if (!message.Freshness.HasValue || message.Freshness.Value == f.Value)
                {
                    message.Freshness = f.Value;
                }
                else
                {
                    shouldSerializeRequest = true;
                }
            }

            return shouldSerializeRequest;
        }

        /// <summary>
        /// Removes the TrustVersion and SoapMessage properties before writing, so they never reach
        /// the output; a second call on the same payload therefore uses TrustVersion.Default and
        /// the WS-Trust path.
        /// </summary>
        protected override string SerializeMessage(WSTrustMessage payload)
        {
            Contract.Ensures(Contract.Result<string>() != null);
            Contract.Assume(payload != null);

            // The default applies to payloads that never passed through CreateRequest or
            // CreateResponse.
            TrustVersion trustVersion = TrustVersion.Default;
            object tmp;
            if (payload.Properties.TryGetValue(TrustVersionKey, out tmp) == true)
            {
                trustVersion = (TrustVersion)tmp;
                payload.Properties.Remove(TrustVersionKey);
            }

            Message soapMessage = null;
            if (payload.Properties.TryGetValue(SoapMessageKey, out tmp) == true)
            {
                soapMessage = (Message)tmp;
                payload.Properties.Remove(SoapMessageKey);
            }

            string content;
            using (StringWriter sw = new StringWriter(CultureInfo.InvariantCulture))
            {
                using (XmlTextWriter writer = new XmlTextWriter(sw))
                {
                    if (soapMessage == null)
                    {
                        this.protocolSerializer.WriteWsTrustMessage(writer, payload, trustVersion);
                    }
                    else
                    {
                        soapMessage.WriteMessage((XmlWriter)writer);
                    }

                    // The writer is flushed before the StringWriter is read, so no buffered output
                    // is lost from the returned string.
                    writer.Flush();
                }

                content = sw.ToString();
            }

            return content;
        }

        /// <summary>
        /// Resolves a request or result pointer URI to the document it names, downloading it only
        /// after the URI's scheme, host and port match the WS-Federation endpoint the resolution
        /// endpoint returns.
        /// </summary>
        protected virtual string GetReferencedMessage(Uri ptr, HttpWsFedMessage message)
        {
            Contract.Requires<ArgumentNullException>(ptr != null, "ptr");
            Contract.Requires<ArgumentException>(ptr.IsAbsoluteUri, "ptr");

            Uri resolution;
            HttpWsFedSignInRequestMessage signInRequestMessage = message as HttpWsFedSignInRequestMessage;
            if (signInRequestMessage != null)
            {
                // For sign-in requests the artifact is built from the realm's absolute URI, so the
                // message must have a Realm, and the pointer URI is fetched as given.
                ISamlArtifact artifact = new SamlArtifact2(signInRequestMessage.Realm.AbsoluteUri);
                resolution = this.resolutionEndpoint.Find(artifact, EndpointType.WsFed);
            }
            else
            {
                // Otherwise the pointer itself carries an artifact. It is parsed, the endpoint is
                // looked up from the artifact, and the pointer is rebuilt with this issuer's URI
                // as its realm and RSA-SHA1 signing credentials from the configured issuer
                // certificate; the regenerated URL is fetched, not the one received.
                HttpWsFedPointerMessage pointerMessage = HttpWsFedPointerMessage.ReadMessage(ptr);
                ISamlArtifact artifact = SamlArtifact.LoadSamlArtifactFromByteArray(pointerMessage.Artifact);
                resolution = this.resolutionEndpoint.Find(artifact, EndpointType.WsFed);

                TokenIssuerSection section = TokenIssuerSection.Current;
                X509SigningCredentials x509SigningCredentials = CryptoUtil.Create<X509RawDataKeyIdentifierClause>("http://www.w3.org/2000/09/xmldsig#rsa-sha1", section.IssuerCertificate);
                pointerMessage.Realm = section.IssuerUri;
                pointerMessage.SignatureObject = x509SigningCredentials;
                ptr = pointerMessage.GetRequestUrl();
            }

            // Only scheme, host and port are compared, case-insensitively; path and query may
            // differ. A mismatch stops before any download with InvalidOperationException.
            if (Uri.Compare(resolution, ptr, UriComponents.SchemeAndServer, UriFormat.SafeUnescaped, StringComparison.OrdinalIgnoreCase) != 0)
            {
                throw new InvalidOperationException("Reference Uri is not safe.");
            }

            // Download the external token if not present in the message
            string payload;
            // The download is synchronous, and WebClient errors such as WebException reach the
            // caller unwrapped, since the parsing methods catch only XmlException.
            using (WebClient client = new WebClient())
            {
                payload = client.DownloadString(ptr);
            }

            return payload;
        }

        #endregion
    }
}
