/*
 * Converts SAML 2.0 protocol messages between XML and the Saml2Message object model. Reading loads
 * the root element into an XmlDocument with whitespace kept, picks the concrete message type from
 * its local name and reads the body. It then fills the shared header attributes and Issuer and
 * checks any signature with the signature token resolver. Writing builds the message in an
 * XmlDocument, signs the root when signing credentials are set, and copies the result to the
 * caller's writer. Subjects, conditions, attributes and encrypted IDs go through an adaptor taken
 * lazily from the handler collection; ArtifactResponse contents recurse through the public read
 * and write methods.
 */
namespace Solmeren.IdentityModel.Protocols.Saml2
{
    using System;
    using System.Globalization;
    using System.IdentityModel.Selectors;
    using System.IdentityModel.Tokens;
    using System.Linq;
    using System.Xml;
    using Microsoft.IdentityModel.Tokens;
    using Microsoft.IdentityModel.Tokens.Saml2;

    /// <summary>
    /// Reads and writes SAML 2.0 protocol messages. Assertions travel as XML inside token
    /// elements; subjects, conditions and attributes are read and written through the SAML 2.0
    /// token handler of the handler collection (<see cref="ISaml2TokenToSerializerAdaptor"/>).
    /// Signed messages carry an enveloped signature, verified on read with the signature token
    /// resolver.
    /// </summary>
    internal class Saml2ProtocolSerializer
    {
        private const string DSigNamespace = "http://www.w3.org/2000/09/xmldsig#";
        /// <summary>
        /// Protocol namespace, used for message roots and protocol-level children such as Status,
        /// NameIDPolicy and SessionIndex.
        /// </summary>
        private const string Ns = Saml2Constants.ProtocolNamespace;
        /// <summary>
        /// Assertion namespace, used for Issuer, NameID, Subject, Conditions, Attribute and
        /// assertions.
        /// </summary>
        private const string AssertionNs = Saml2Constants.Namespace;

        /// <summary>
        /// Used to check message signatures in ReadCommon, and also given to the adaptor when it is
        /// initialized.
        /// </summary>
        private readonly SecurityTokenResolver signatureTokenResolver;
        /// <summary>
        /// Only the constructor that takes an IssuerTokenResolver sets this; the other constructors
        /// leave it null. Its only use is initializing the adaptor.
        /// </summary>
        private readonly SecurityTokenResolver serviceTokenResolver;
        private readonly SecurityTokenSerializer keyInfoSerializer;
        /// <summary>
        /// May be null. In that case Response assertions are wrapped with an empty handler
        /// collection, GetAdaptor throws, and WriteAssertion can only copy stored XML.
        /// </summary>
        private readonly SecurityTokenHandlerCollection securityTokenHandlers;
        /// <summary>
        /// Set on first use by GetAdaptor and then reused for the life of this serializer.
        /// </summary>
        private ISaml2TokenToSerializerAdaptor adaptor;

        /// <summary>
        /// With no resolver and no handlers, messages whose bodies need the adaptor (subjects,
        /// conditions, attributes, encrypted IDs) cannot be read or written. Signature checking is
        /// given a null resolver.
        /// </summary>
        public Saml2ProtocolSerializer()
            : this((SecurityTokenResolver)null, null, null)
        {
        }

        /// <summary>
        /// The issuer resolver becomes the signature resolver. The service resolver is assigned
        /// after the chained constructor because only this path supplies one.
        /// </summary>
        public Saml2ProtocolSerializer(IssuerTokenResolver issuerTokenResolver, SecurityTokenResolver serviceTokenResolver)
            : this(issuerTokenResolver, null, null)
        {
            this.serviceTokenResolver = serviceTokenResolver;
        }

        public Saml2ProtocolSerializer(SecurityTokenResolver signatureTokenResolver, SecurityTokenSerializer keyInfoSerializer, SecurityTokenHandlerCollection securityTokenHandlers)
        {
            this.signatureTokenResolver = signatureTokenResolver;
            // A null key info serializer is replaced with the one from
            // SamlUtil.CreateDefaultX509KeyInfoSerializer, which is later passed to the adaptor.
            this.keyInfoSerializer = keyInfoSerializer ?? SamlUtil.CreateDefaultX509KeyInfoSerializer(null);
            this.securityTokenHandlers = securityTokenHandlers;
        }

        public SecurityTokenHandlerCollection SecurityTokenHandlers
        {
            get { return this.securityTokenHandlers; }
        }

        public SecurityTokenResolver SignatureTokenResolver
        {
            get { return this.signatureTokenResolver; }
        }

        /// <summary>
        /// Reads a protocol message; a signed message is verified and gets the verifying
        /// credentials as <see cref="Saml2Message.SigningCredentials"/>.
        /// </summary>
        public virtual Saml2Message ReadSamlMessage(XmlReader reader)
        {
            if (reader == null)
            {
                throw new ArgumentNullException("reader");
            }

            // MoveToContent skips any XML declaration, comments and whitespace, so ReadNode reads
            // the message element itself and not a prolog node.
            reader.MoveToContent();
            // Whitespace is kept because signature digests cover the exact text. A null
            // XmlResolver stops the document from resolving external resources while it loads.
            var document = new XmlDocument { PreserveWhitespace = true, XmlResolver = null };
            // ReadNode consumes the whole element subtree from the reader. Putting it into a
            // document lets later steps walk children and check the enveloped signature against
            // the loaded DOM.
            document.AppendChild(document.ReadNode(reader));
            return this.ReadMessage(document.DocumentElement);
        }

        /// <summary>
        /// Writes a protocol message, signed when it has signing credentials.
        /// </summary>
        public virtual void WriteSamlMessage(XmlWriter writer, Saml2Message message)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            if (message == null)
            {
                throw new ArgumentNullException("message");
            }

            // Building into a document first lets the signature be computed over the finished
            // element before anything reaches the caller's writer. Kept whitespace means the
            // signed text is written out unchanged.
            var document = new XmlDocument { PreserveWhitespace = true };
            // The navigator's writer must be disposed before DocumentElement is read, because the
            // appended nodes are committed to the document when that writer closes.
            using (XmlWriter documentWriter = document.CreateNavigator().AppendChild())
            {
                this.WriteMessage(documentWriter, message);
            }

            XmlElement root = document.DocumentElement;
            if (message.SigningCredentials != null)
            {
                // Only a direct Issuer child in the assertion namespace is looked for. It is
                // passed to SignElement, or null is passed when the message has no issuer.
                XmlNode issuer = root.ChildNodes.OfType<XmlElement>().FirstOrDefault(e => e.LocalName == "Issuer" && e.NamespaceURI == AssertionNs);
                // The message's ID value is passed together with the root, matching the ID
                // attribute that WriteMessage wrote on it.
                SamlUtil.SignElement(root, message.Id.Value, message.SigningCredentials, issuer);
            }

            // WriteTo copies the root element, including any signature just added; Flush pushes it
            // through the caller's writer.
            root.WriteTo(writer);
            writer.Flush();
        }

        /// <summary>
        /// Overridable way to read a Status element from a reader: the subtree is loaded into a
        /// document and handed to the static XmlElement overload. ReadMessage calls that overload
        /// directly, so overriding this method does not change how messages are read.
        /// </summary>
        protected virtual Saml2Status ReadStatus(XmlReader reader)
        {
            reader.MoveToContent();
            var document = new XmlDocument { XmlResolver = null };
            return ReadStatus((XmlElement)document.ReadNode(reader));
        }

        /// <summary>
        /// WriteMessage calls this for every status response, placing Status after Issuer.
        /// StatusMessage is left out when null, so a status read without one is written back
        /// without one.
        /// </summary>
        protected virtual void WriteStatus(XmlWriter writer, Saml2Status status)
        {
            writer.WriteStartElement(Saml2Constants.ProtocolPrefix, "Status", Ns);
            WriteStatusCode(writer, status.StatusCode);
            if (status.StatusMessage != null)
            {
                writer.WriteElementString(Saml2Constants.ProtocolPrefix, "StatusMessage", Ns, status.StatusMessage);
            }

            writer.WriteEndElement();
        }

        #region Reading

        /// <summary>
        /// First reads the body for the concrete type named by the root's local name. ReadCommon
        /// then fills the header and checks the signature. The type has to be known first because
        /// ReadCommon sets InResponseTo only on status responses.
        /// </summary>
        private Saml2Message ReadMessage(XmlElement element)
        {
            // An element with a known local name but another namespace, such as an
            // assertion-namespace element, is rejected here before the switch.
            if (element.NamespaceURI != Ns)
            {
                throw new Saml2SerializationException(String.Format("Element '{0}' in namespace '{1}' is not a SAML 2.0 protocol message.", element.LocalName, element.NamespaceURI));
            }

            Saml2Message message;
            switch (element.LocalName)
            {
                case "AuthnRequest":
                    message = this.ReadAuthenticationRequest(element);
                    break;
                case "LogoutRequest":
                    message = this.ReadLogoutRequest(element);
                    break;
                case "ArtifactResolve":
                    // The artifact text is trimmed. An empty Artifact element fails the
                    // Saml2ArtifactResolve constructor's contract; a missing one makes
                    // RequiredChild throw.
                    message = new Saml2ArtifactResolve(RequiredChild(element, "Artifact", Ns).InnerText.Trim());
                    break;
                case "AttributeQuery":
                    message = this.ReadAttributeQuery(element);
                    break;
                case "AssertionIDRequest":
                    var idRequest = new Saml2AssertionIdRequest();
                    // Each AssertionIDRef child becomes one Saml2Id, in document order; with none,
                    // the reference list stays empty.
                    foreach (XmlElement reference in Children(element, "AssertionIDRef", AssertionNs))
                    {
                        idRequest.AssertionIdReferences.Add(new Saml2Id(reference.InnerText.Trim()));
                    }

                    message = idRequest;
                    break;
                case "Response":
                    // Status is required, and the response is constructed with it because
                    // Saml2StatusResponse demands a non-null status.
                    var response = new Saml2Response(ReadStatus(RequiredChild(element, "Status", Ns)));
                    foreach (XmlElement child in element.ChildNodes.OfType<XmlElement>())
                    {
                        // Both plain and encrypted assertions are kept as raw XML elements inside
                        // SecurityTokenElement; they are not parsed or decrypted here.
                        if (child.NamespaceURI == AssertionNs && (child.LocalName == "Assertion" || child.LocalName == "EncryptedAssertion"))
                        {
                            // Without configured handlers an empty collection is supplied, so the
                            // assertion element is still kept.
                            response.Assertions.Add(new SecurityTokenElement(child, this.securityTokenHandlers ?? new SecurityTokenHandlerCollection()));
                        }
                    }

                    message = response;
                    break;
                case "LogoutResponse":
                    // A LogoutResponse carries only the shared header and Status, so there is no
                    // body to read.
                    message = new Saml2LogoutResponse(ReadStatus(RequiredChild(element, "Status", Ns)));
                    break;
                case "ArtifactResponse":
                    var artifactResponse = new Saml2ArtifactResponse(ReadStatus(RequiredChild(element, "Status", Ns)));
                    // The wrapped message is the first protocol-namespace child that is neither
                    // Status nor Extensions. Issuer is in the assertion namespace, so it cannot be
                    // picked up here either.
                    XmlElement content = element.ChildNodes.OfType<XmlElement>().FirstOrDefault(e => e.NamespaceURI == Ns && e.LocalName != "Status" && e.LocalName != "Extensions");
                    if (content != null)
                    {
                        // The inner message goes through ReadSamlMessage again, so its own ID,
                        // version and signature are checked separately from the outer
                        // ArtifactResponse.
                        artifactResponse.Response = new Saml2ArtifactResponseContent(this.ReadSamlMessage(new XmlNodeReader(content)));
                    }

                    message = artifactResponse;
                    break;
                default:
                    throw new Saml2SerializationException(String.Format("SAML 2.0 protocol message '{0}' is not supported.", element.LocalName));
            }

            // The header is read last, after the body, and the signature check inside it uses the
            // Issuer value parsed just before.
            this.ReadCommon(element, message);
            return message;
        }

        /// <summary>
        /// Reads the attributes shared by all messages and the Issuer, then checks the signature.
        /// ID and Version are required: a missing Version reads as an empty string and fails the
        /// exact comparison with "2.0".
        /// </summary>
        private void ReadCommon(XmlElement element, Saml2Message message)
        {
            string id = element.GetAttribute("ID");
            if (string.IsNullOrEmpty(id))
            {
                throw new Saml2SerializationException(String.Format("SAML 2.0 message '{0}' has no ID.", element.LocalName));
            }

            string version = element.GetAttribute("Version");
            if (version != Saml2Constants.Version)
            {
                throw new Saml2SerializationException(String.Format("SAML version '{0}' is not supported.", version));
            }

            message.Id = new Saml2Id(id);
            string issueInstant = element.GetAttribute("IssueInstant");
            // Without IssueInstant, the message keeps the UTC instant it got when it was
            // constructed.
            if (!string.IsNullOrEmpty(issueInstant))
            {
                // Utc mode converts the parsed time to UTC; text that is not a valid xs:dateTime
                // throws FormatException.
                message.IssueInstant = XmlConvert.ToDateTime(issueInstant, XmlDateTimeSerializationMode.Utc);
            }

            message.Destination = OptionalUri(element, "Destination");
            message.Consent = OptionalUri(element, "Consent");

            var statusResponse = message as Saml2StatusResponse;
            // InResponseTo is read only for status responses; on a request the attribute is
            // ignored.
            if (statusResponse != null && element.HasAttribute("InResponseTo"))
            {
                statusResponse.InResponseTo = new Saml2Id(element.GetAttribute("InResponseTo"));
            }

            // Only the first direct Issuer child in the assertion namespace is read; later
            // duplicates are ignored.
            XmlElement issuer = Child(element, "Issuer", AssertionNs);
            if (issuer != null)
            {
                message.Issuer = ReadNameIdentifier(issuer);
            }

            // The ID and the issuer value (null when there is no Issuer) go to
            // SamlUtil.VerifyElement with the signature resolver. Whatever it returns is stored as
            // SigningCredentials.
            message.SigningCredentials = SamlUtil.VerifyElement(element, id, message.Issuer == null ? null : message.Issuer.Value, this.signatureTokenResolver);
        }

        /// <summary>
        /// Copies AuthnRequest attributes and child elements onto a Saml2AuthenticationRequest.
        /// Every part is optional, and an absent child leaves its property null. Children are found
        /// by name, so their order in the input does not matter.
        /// </summary>
        private Saml2AuthenticationRequest ReadAuthenticationRequest(XmlElement element)
        {
            var request = new Saml2AuthenticationRequest();
            // An absent boolean attribute reads as false, which matches the writer: it emits these
            // attributes only when they are true.
            request.ForceAuthentication = OptionalBool(element, "ForceAuthn");
            request.IsPassive = OptionalBool(element, "IsPassive");
            request.ProtocolBinding = OptionalUri(element, "ProtocolBinding");
            request.AssertionConsumerServiceUrl = OptionalUri(element, "AssertionConsumerServiceURL");
            // The index is parsed with XmlConvert.ToInt32, so a non-integer or out-of-range value
            // throws instead of being ignored.
            if (element.HasAttribute("AssertionConsumerServiceIndex"))
            {
                request.AssertionConsumerServiceIndex = XmlConvert.ToInt32(element.GetAttribute("AssertionConsumerServiceIndex"));
            }

            // ProviderName is set only when the attribute exists, so an absent attribute leaves
            // null and not an empty string.
            if (element.HasAttribute("ProviderName"))
            {
                request.ProviderName = element.GetAttribute("ProviderName");
            }

            XmlElement subject = Child(element, "Subject", AssertionNs);
            if (subject != null)
            {
                // Reading the Subject is handed to the SAML 2.0 token handler through the adaptor.
                // This throws InvalidOperationException when no such handler is configured.
                request.Subject = this.GetAdaptor().ReadSubjectFromReader(ToReader(subject));
            }

            XmlElement policy = Child(element, "NameIDPolicy", Ns);
            if (policy != null)
            {
                // GetAttribute returns an empty string, not null, when SPNameQualifier is absent.
                request.NameIdentifierPolicy = new Saml2NameIdentifierPolicy
                {
                    Format = OptionalUri(policy, "Format"),
                    SPNameQualifier = policy.GetAttribute("SPNameQualifier"),
                    AllowCreate = OptionalBool(policy, "AllowCreate")
                };
            }

            XmlElement conditions = Child(element, "Conditions", AssertionNs);
            if (conditions != null)
            {
                request.Conditions = this.GetAdaptor().ReadConditionsFromReader(ToReader(conditions));
            }

            XmlElement requestedContext = Child(element, "RequestedAuthnContext", Ns);
            if (requestedContext != null)
            {
                var context = new Saml2RequestedAuthenticationContext();
                string comparison = requestedContext.GetAttribute("Comparison");
                if (!string.IsNullOrEmpty(comparison))
                {
                    // Comparison is parsed into the enum ignoring case, so the lower-case text the
                    // writer emits parses back; an unknown value throws ArgumentException. When
                    // the attribute is absent, Comparison keeps the enum's default.
                    context.Comparison = (Saml2AuthenticationContextComparisonType)Enum.Parse(typeof(Saml2AuthenticationContextComparisonType), comparison, true);
                }

                // Declaration references take precedence: if any AuthnContextDeclRef is present,
                // ReferenceType is Declaration and class references are ignored. For example, one
                // DeclRef and two ClassRefs give one Declaration reference, two ClassRefs alone
                // give two Class references, and neither gives an empty Class list.
                var declarations = Children(requestedContext, "AuthnContextDeclRef", AssertionNs).ToList();
                context.ReferenceType = declarations.Count > 0 ? Saml2AuthenticationContextReferenceType.Declaration : Saml2AuthenticationContextReferenceType.Class;
                foreach (XmlElement reference in declarations.Count > 0 ? declarations : Children(requestedContext, "AuthnContextClassRef", AssertionNs).ToList())
                {
                    // References are parsed as relative-or-absolute URIs, so values that are not
                    // absolute URIs are still accepted.
                    context.References.Add(new Uri(reference.InnerText.Trim(), UriKind.RelativeOrAbsolute));
                }

                request.RequestedAuthenticationContext = context;
            }

            XmlElement scoping = Child(element, "Scoping", Ns);
            if (scoping != null)
            {
                var s = new Saml2Scoping();
                if (scoping.HasAttribute("ProxyCount"))
                {
                    // A ProxyCount that is not a valid integer throws FormatException or
                    // OverflowException.
                    s.ProxyCount = XmlConvert.ToInt32(scoping.GetAttribute("ProxyCount"));
                }

                XmlElement idpList = Child(scoping, "IDPList", Ns);
                if (idpList != null)
                {
                    s.IdentityProviderList = new Saml2IdentityProviderList();
                    foreach (XmlElement entry in Children(idpList, "IDPEntry", Ns))
                    {
                        // ProviderID is read as a relative-or-absolute URI. Name stays null when
                        // the attribute is absent, and Loc is stored as Location.
                        s.IdentityProviderList.Add(new Saml2IdentityProviderEntry(new Uri(entry.GetAttribute("ProviderID"), UriKind.RelativeOrAbsolute))
                        {
                            Name = entry.HasAttribute("Name") ? entry.GetAttribute("Name") : null,
                            Location = OptionalUri(entry, "Loc")
                        });
                    }

                    XmlElement getComplete = Child(idpList, "GetComplete", Ns);
                    if (getComplete != null)
                    {
                        // GetComplete is read from the element's trimmed text, not from an
                        // attribute.
                        s.IdentityProviderList.GetComplete = new Uri(getComplete.InnerText.Trim(), UriKind.RelativeOrAbsolute);
                    }
                }

                // RequesterID values are appended in document order.
                foreach (XmlElement requesterId in Children(scoping, "RequesterID", Ns))
                {
                    s.RequesterIds.Add(new Uri(requesterId.InnerText.Trim(), UriKind.RelativeOrAbsolute));
                }

                request.Scoping = s;
            }

            return request;
        }

        /// <summary>
        /// A LogoutRequest identifies its subject either by an EncryptedID, read through the
        /// adaptor, or by a plain NameID. EncryptedID is checked first, so if both are present the
        /// NameID is ignored; if neither is present, RequiredChild throws.
        /// </summary>
        private Saml2LogoutRequest ReadLogoutRequest(XmlElement element)
        {
            Saml2NameIdentifier nameId;
            XmlElement encryptedId = Child(element, "EncryptedID", AssertionNs);
            if (encryptedId != null)
            {
                nameId = this.GetAdaptor().ReadEncryptedIdFromReader(ToReader(encryptedId));
            }
            else
            {
                nameId = ReadNameIdentifier(RequiredChild(element, "NameID", AssertionNs));
            }

            var request = new Saml2LogoutRequest(nameId);
            if (element.HasAttribute("Reason"))
            {
                request.Reason = element.GetAttribute("Reason");
            }

            if (element.HasAttribute("NotOnOrAfter"))
            {
                // NotOnOrAfter is parsed and converted to UTC, as IssueInstant is in ReadCommon.
                request.NotOnOrAfter = XmlConvert.ToDateTime(element.GetAttribute("NotOnOrAfter"), XmlDateTimeSerializationMode.Utc);
            }

            // SessionIndex values are trimmed and kept in document order, duplicates included.
            foreach (XmlElement sessionIndex in Children(element, "SessionIndex", Ns))
            {
                request.SessionIndex.Add(sessionIndex.InnerText.Trim());
            }

            return request;
        }

        /// <summary>
        /// Subject is required. Each Attribute child is read through the adaptor; with none,
        /// Attributes stays empty.
        /// </summary>
        private Saml2AttributeQuery ReadAttributeQuery(XmlElement element)
        {
            var query = new Saml2AttributeQuery();
            query.Subject = this.GetAdaptor().ReadSubjectFromReader(ToReader(RequiredChild(element, "Subject", AssertionNs)));
            foreach (XmlElement attribute in Children(element, "Attribute", AssertionNs))
            {
                query.Attributes.Add(this.GetAdaptor().ReadAttributeFromReader(ToReader(attribute)));
            }

            return query;
        }

        private static Saml2Status ReadStatus(XmlElement element)
        {
            // A Status without a StatusCode child is rejected by RequiredChild.
            var status = new Saml2Status(ReadStatusCode(RequiredChild(element, "StatusCode", Ns)));
            XmlElement message = Child(element, "StatusMessage", Ns);
            if (message != null)
            {
                // StatusMessage text is kept as it stands, without trimming, unlike most text
                // values read here.
                status.StatusMessage = message.InnerText;
            }

            return status;
        }

        /// <summary>
        /// Reads a StatusCode and, recursively, its first nested StatusCode. For example, Responder
        /// containing RequestDenied gives a code with Value Responder whose SubStatus has Value
        /// RequestDenied and no SubStatus of its own. Value must be an absolute URI, since new
        /// Uri(string) rejects relative text.
        /// </summary>
        private static Saml2StatusCode ReadStatusCode(XmlElement element)
        {
            string value = element.GetAttribute("Value");
            if (string.IsNullOrEmpty(value))
            {
                throw new Saml2SerializationException("StatusCode has no Value.");
            }

            XmlElement sub = Child(element, "StatusCode", Ns);
            return new Saml2StatusCode(new Uri(value), sub == null ? null : ReadStatusCode(sub));
        }

        /// <summary>
        /// Builds a name identifier from trimmed text and passes Format only when it is present.
        /// Each qualifier attribute is copied only if it exists, so absent ones stay null rather
        /// than becoming empty strings.
        /// </summary>
        private static Saml2NameIdentifier ReadNameIdentifier(XmlElement element)
        {
            Uri format = OptionalUri(element, "Format");
            var nameId = format == null ? new Saml2NameIdentifier(element.InnerText.Trim()) : new Saml2NameIdentifier(element.InnerText.Trim(), format);
            if (element.HasAttribute("NameQualifier"))
            {
                nameId.NameQualifier = element.GetAttribute("NameQualifier");
            }

            if (element.HasAttribute("SPNameQualifier"))
            {
                nameId.SPNameQualifier = element.GetAttribute("SPNameQualifier");
            }

            if (element.HasAttribute("SPProvidedID"))
            {
                nameId.SPProvidedId = element.GetAttribute("SPProvidedID");
            }

            return nameId;
        }

        #endregion

        #region Writing

        /// <summary>
        /// Writes the root element. The first type test that matches picks the element name. Then
        /// every attribute is written before any child element, as XmlWriter requires, followed by
        /// Issuer, Status for responses, and the type-specific body.
        /// </summary>
        private void WriteMessage(XmlWriter writer, Saml2Message message)
        {
            string name;
            if (message is Saml2AuthenticationRequest) name = "AuthnRequest";
            else if (message is Saml2LogoutRequest) name = "LogoutRequest";
            else if (message is Saml2ArtifactResolve) name = "ArtifactResolve";
            else if (message is Saml2AttributeQuery) name = "AttributeQuery";
            else if (message is Saml2AssertionIdRequest) name = "AssertionIDRequest";
            else if (message is Saml2Response) name = "Response";
            else if (message is Saml2LogoutResponse) name = "LogoutResponse";
            else if (message is Saml2ArtifactResponse) name = "ArtifactResponse";
            else throw new Saml2SerializationException(String.Format("SAML 2.0 protocol message '{0}' is not supported.", message.GetType()));

            writer.WriteStartElement(Saml2Constants.ProtocolPrefix, name, Ns);
            // Declaring the saml prefix on the root lets Issuer, NameID and other
            // assertion-namespace children reuse it instead of declaring the namespace again on
            // each element.
            writer.WriteAttributeString("xmlns", Saml2Constants.Prefix, null, AssertionNs);
            writer.WriteAttributeString("ID", message.Id.Value);
            writer.WriteAttributeString("Version", message.Version);
            // The instant is converted to UTC and written with millisecond precision and a Z
            // suffix. Finer ticks are dropped, so a written and re-read instant can differ by less
            // than a millisecond.
            writer.WriteAttributeString("IssueInstant", XmlConvert.ToString(message.IssueInstant.ToUniversalTime(), "yyyy-MM-ddTHH:mm:ss.fffZ"));
            if (message.Destination != null)
            {
                writer.WriteAttributeString("Destination", message.Destination.OriginalString);
            }

            if (message.Consent != null)
            {
                writer.WriteAttributeString("Consent", message.Consent.OriginalString);
            }

            var statusResponse = message as Saml2StatusResponse;
            // InResponseTo is written only for a status response that has one set.
            if (statusResponse != null && statusResponse.InResponseTo != null)
            {
                writer.WriteAttributeString("InResponseTo", statusResponse.InResponseTo.Value);
            }

            var authnRequest = message as Saml2AuthenticationRequest;
            if (authnRequest != null)
            {
                // Attributes specific to the request type must be written here, before Issuer
                // starts the element content.
                WriteAuthenticationRequestAttributes(writer, authnRequest);
            }

            var logoutRequest = message as Saml2LogoutRequest;
            if (logoutRequest != null)
            {
                if (logoutRequest.Reason != null)
                {
                    writer.WriteAttributeString("Reason", logoutRequest.Reason);
                }

                if (logoutRequest.NotOnOrAfter.HasValue)
                {
                    writer.WriteAttributeString("NotOnOrAfter", XmlConvert.ToString(logoutRequest.NotOnOrAfter.Value.ToUniversalTime(), "yyyy-MM-ddTHH:mm:ss.fffZ"));
                }
            }

            // Issuer is written as the first child element; WriteSamlMessage looks for it there
            // when signing.
            if (message.Issuer != null)
            {
                WriteNameIdentifier(writer, "Issuer", message.Issuer);
            }

            if (statusResponse != null)
            {
                this.WriteStatus(writer, statusResponse.Status);
            }

            if (authnRequest != null)
            {
                this.WriteAuthenticationRequestElements(writer, authnRequest);
            }
            else if (logoutRequest != null)
            {
                // A name identifier with encrypting credentials is written by the adaptor, which
                // produces its encrypted form. Otherwise it is written directly as a plain NameID.
                if (logoutRequest.NameId.EncryptingCredentials != null)
                {
                    this.GetAdaptor().WriteNameIdToWriter(writer, logoutRequest.NameId);
                }
                else
                {
                    WriteNameIdentifier(writer, "NameID", logoutRequest.NameId);
                }

                foreach (string sessionIndex in logoutRequest.SessionIndex)
                {
                    writer.WriteElementString(Saml2Constants.ProtocolPrefix, "SessionIndex", Ns, sessionIndex);
                }
            }
            else if (message is Saml2ArtifactResolve)
            {
                // The artifact string is written as the element text; its non-empty contract is
                // enforced by Saml2ArtifactResolve.
                writer.WriteElementString(Saml2Constants.ProtocolPrefix, "Artifact", Ns, ((Saml2ArtifactResolve)message).Artifact);
            }
            else if (message is Saml2AttributeQuery)
            {
                var query = (Saml2AttributeQuery)message;
                // An attribute query writes its Subject and then each Attribute through the
                // adaptor, so a handler must be configured.
                this.GetAdaptor().WriteSubjectToWriter(writer, query.Subject);
                foreach (Saml2Attribute attribute in query.Attributes)
                {
                    this.GetAdaptor().WriteAttributeToWriter(writer, attribute);
                }
            }
            else if (message is Saml2AssertionIdRequest)
            {
                foreach (Saml2Id id in ((Saml2AssertionIdRequest)message).AssertionIdReferences)
                {
                    writer.WriteElementString(Saml2Constants.Prefix, "AssertionIDRef", AssertionNs, id.Value);
                }
            }
            else if (message is Saml2Response)
            {
                foreach (SecurityTokenElement assertion in ((Saml2Response)message).Assertions)
                {
                    // Each assertion is written in list order through WriteAssertion.
                    this.WriteAssertion(writer, assertion);
                }
            }
            else if (message is Saml2ArtifactResponse)
            {
                var artifactResponse = (Saml2ArtifactResponse)message;
                if (artifactResponse.Response != null && artifactResponse.Response.SamlMessage != null)
                {
                    // The wrapped message goes through WriteSamlMessage. It is built in its own
                    // document, signed with its own credentials if it has any, and copied into
                    // this writer as a nested element.
                    this.WriteSamlMessage(writer, artifactResponse.Response.SamlMessage);
                }
            }

            writer.WriteEndElement();
        }

        /// <summary>
        /// Booleans are written only when true, because the reader treats an absent attribute as
        /// false. The other values are written only when set.
        /// </summary>
        private static void WriteAuthenticationRequestAttributes(XmlWriter writer, Saml2AuthenticationRequest request)
        {
            if (request.ForceAuthentication)
            {
                writer.WriteAttributeString("ForceAuthn", "true");
            }

            if (request.IsPassive)
            {
                writer.WriteAttributeString("IsPassive", "true");
            }

            if (request.ProtocolBinding != null)
            {
                writer.WriteAttributeString("ProtocolBinding", request.ProtocolBinding.OriginalString);
            }

            if (request.AssertionConsumerServiceIndex.HasValue)
            {
                writer.WriteAttributeString("AssertionConsumerServiceIndex", XmlConvert.ToString(request.AssertionConsumerServiceIndex.Value));
            }

            if (request.AssertionConsumerServiceUrl != null)
            {
                writer.WriteAttributeString("AssertionConsumerServiceURL", request.AssertionConsumerServiceUrl.OriginalString);
            }

            if (request.ProviderName != null)
            {
                writer.WriteAttributeString("ProviderName", request.ProviderName);
            }
        }

        /// <summary>
        /// Writes the child elements in the AuthnRequest schema sequence: Subject, NameIDPolicy,
        /// Conditions, RequestedAuthnContext, Scoping.
        /// </summary>
        private void WriteAuthenticationRequestElements(XmlWriter writer, Saml2AuthenticationRequest request)
        {
            if (request.Subject != null)
            {
                this.GetAdaptor().WriteSubjectToWriter(writer, request.Subject);
            }

            if (request.NameIdentifierPolicy != null)
            {
                writer.WriteStartElement(Saml2Constants.ProtocolPrefix, "NameIDPolicy", Ns);
                writer.WriteAttributeString("Format", request.NameIdentifierPolicy.Format.OriginalString);
                if (request.NameIdentifierPolicy.SPNameQualifier != null)
                {
                    writer.WriteAttributeString("SPNameQualifier", request.NameIdentifierPolicy.SPNameQualifier);
                }

                // AllowCreate is always written, as "true" or "false", even when false.
                writer.WriteAttributeString("AllowCreate", XmlConvert.ToString(request.NameIdentifierPolicy.AllowCreate));
                writer.WriteEndElement();
            }

            if (request.Conditions != null)
            {
                this.GetAdaptor().WriteConditionsToWriter(writer, request.Conditions);
            }

            if (request.RequestedAuthenticationContext != null)
            {
                var context = request.RequestedAuthenticationContext;
                writer.WriteStartElement(Saml2Constants.ProtocolPrefix, "RequestedAuthnContext", Ns);
                // Comparison is written as the enum name in lower case, which
                // ReadAuthenticationRequest parses back ignoring case.
                writer.WriteAttributeString("Comparison", context.Comparison.ToString().ToLowerInvariant());
                // ReferenceType picks one element name for every reference; any type other than
                // Class writes declaration references.
                string referenceName = context.ReferenceType == Saml2AuthenticationContextReferenceType.Class ? "AuthnContextClassRef" : "AuthnContextDeclRef";
                foreach (Uri reference in context.References)
                {
                    writer.WriteElementString(Saml2Constants.Prefix, referenceName, AssertionNs, reference.OriginalString);
                }

                writer.WriteEndElement();
            }

            if (request.Scoping != null)
            {
                // Inside Scoping, the IDPList comes before the RequesterID elements, and
                // ProxyCount is written only when set.
                writer.WriteStartElement(Saml2Constants.ProtocolPrefix, "Scoping", Ns);
                if (request.Scoping.ProxyCount.HasValue)
                {
                    writer.WriteAttributeString("ProxyCount", XmlConvert.ToString(request.Scoping.ProxyCount.Value));
                }

                if (request.Scoping.IdentityProviderList != null)
                {
                    writer.WriteStartElement(Saml2Constants.ProtocolPrefix, "IDPList", Ns);
                    foreach (Saml2IdentityProviderEntry entry in request.Scoping.IdentityProviderList)
                    {
                        writer.WriteStartElement(Saml2Constants.ProtocolPrefix, "IDPEntry", Ns);
                        writer.WriteAttributeString("ProviderID", entry.ProviderId.OriginalString);
                        if (entry.Name != null)
                        {
                            writer.WriteAttributeString("Name", entry.Name);
                        }

                        if (entry.Location != null)
                        {
                            writer.WriteAttributeString("Loc", entry.Location.OriginalString);
                        }

                        writer.WriteEndElement();
                    }

                    if (request.Scoping.IdentityProviderList.GetComplete != null)
                    {
                        writer.WriteElementString(Saml2Constants.ProtocolPrefix, "GetComplete", Ns, request.Scoping.IdentityProviderList.GetComplete.OriginalString);
                    }

                    writer.WriteEndElement();
                }

                foreach (Uri requesterId in request.Scoping.RequesterIds)
                {
                    writer.WriteElementString(Saml2Constants.ProtocolPrefix, "RequesterID", Ns, requesterId.OriginalString);
                }

                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Assertions read from XML are copied back verbatim, which keeps any signature inside them
        /// intact. Only tokens without stored XML are written through the handler collection, which
        /// must then be configured.
        /// </summary>
        private void WriteAssertion(XmlWriter writer, SecurityTokenElement assertion)
        {
            if (assertion.SecurityTokenXml != null)
            {
                assertion.SecurityTokenXml.WriteTo(writer);
                return;
            }

            if (this.securityTokenHandlers == null)
            {
                throw new InvalidOperationException("No security token handlers to write the assertion with.");
            }

            this.securityTokenHandlers.WriteToken(writer, assertion.GetSecurityToken());
        }

        private static void WriteStatusCode(XmlWriter writer, Saml2StatusCode code)
        {
            writer.WriteStartElement(Saml2Constants.ProtocolPrefix, "StatusCode", Ns);
            // AbsoluteUri works only on an absolute URI; a relative status code value throws
            // InvalidOperationException here.
            writer.WriteAttributeString("Value", code.Value.AbsoluteUri);
            if (code.SubStatus != null)
            {
                // A nested code is written inside its parent before the parent's end tag,
                // mirroring the recursion in ReadStatusCode.
                WriteStatusCode(writer, code.SubStatus);
            }

            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes a NameID-type element under the given name. Its optional attributes come before
        /// the text value, because attributes cannot follow content.
        /// </summary>
        private static void WriteNameIdentifier(XmlWriter writer, string name, Saml2NameIdentifier nameId)
        {
            writer.WriteStartElement(Saml2Constants.Prefix, name, AssertionNs);
            if (nameId.NameQualifier != null)
            {
                writer.WriteAttributeString("NameQualifier", nameId.NameQualifier);
            }

            if (nameId.SPNameQualifier != null)
            {
                writer.WriteAttributeString("SPNameQualifier", nameId.SPNameQualifier);
            }

            if (nameId.Format != null)
            {
                writer.WriteAttributeString("Format", nameId.Format.OriginalString);
            }

            if (nameId.SPProvidedId != null)
            {
                writer.WriteAttributeString("SPProvidedID", nameId.SPProvidedId);
            }

            writer.WriteString(nameId.Value);
            writer.WriteEndElement();
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Looks up the first ISaml2TokenToSerializerAdaptor in the handler collection and
        /// initializes it with this serializer's resolvers and key info serializer. The result is
        /// cached, so later calls reuse it even if the collection changes.
        /// </summary>
        private ISaml2TokenToSerializerAdaptor GetAdaptor()
        {
            if (this.adaptor == null)
            {
                ISaml2TokenToSerializerAdaptor found = this.securityTokenHandlers == null ? null : this.securityTokenHandlers.OfType<ISaml2TokenToSerializerAdaptor>().FirstOrDefault();
                if (found == null)
                {
                    throw new InvalidOperationException("No SAML 2.0 security token handler is configured to read or write subjects, conditions and attributes.");
                }

                // IntitializeAdaptor replaces the handler's configuration, so a fresh handler of
                // the same type is initialized rather than the shared one of the collection.
                var adaptorHandler = found.GetType().GetConstructor(Type.EmptyTypes) != null ? (ISaml2TokenToSerializerAdaptor)Activator.CreateInstance(found.GetType()) : found;
                // When the handler type has no parameterless constructor, the shared handler from
                // the collection is initialized instead of a new one.
                this.adaptor = adaptorHandler.IntitializeAdaptor(this.signatureTokenResolver, this.serviceTokenResolver, this.keyInfoSerializer);
            }

            return this.adaptor;
        }

        /// <summary>
        /// Puts the reader on the element itself, so adaptor methods start reading at its start
        /// tag.
        /// </summary>
        private static XmlReader ToReader(XmlElement element)
        {
            XmlReader reader = new XmlNodeReader(element);
            reader.MoveToContent();
            return reader;
        }

        private static XmlElement Child(XmlElement parent, string localName, string ns)
        {
            // Returns the first match, or null when there is none; later duplicates are ignored.
            return Children(parent, localName, ns).FirstOrDefault();
        }

        private static System.Collections.Generic.IEnumerable<XmlElement> Children(XmlElement parent, string localName, string ns)
        {
            // Only direct children are matched, by local name and namespace. Deeper descendants
            // are not searched, and text and comment nodes are skipped.
            return parent.ChildNodes.OfType<XmlElement>().Where(e => e.LocalName == localName && e.NamespaceURI == ns);
        }

        private static XmlElement RequiredChild(XmlElement parent, string localName, string ns)
        {
            XmlElement child = Child(parent, localName, ns);
            if (child == null)
            {
                // The error message is formatted with the invariant culture, naming the parent
                // element and the missing child.
                throw new Saml2SerializationException(String.Format(CultureInfo.InvariantCulture, "Element '{0}' must contain '{1}'.", parent.LocalName, localName));
            }

            return child;
        }

        private static Uri OptionalUri(XmlElement element, string attribute)
        {
            // An absent attribute gives null; a present but empty attribute gives an empty
            // relative URI rather than null.
            return element.HasAttribute(attribute) ? new Uri(element.GetAttribute(attribute), UriKind.RelativeOrAbsolute) : null;
        }

        private static bool OptionalBool(XmlElement element, string attribute)
        {
            // An absent attribute gives false. A present value must be xs:boolean text ("true",
            // "false", "1" or "0"), or XmlConvert throws FormatException.
            return element.HasAttribute(attribute) && XmlConvert.ToBoolean(element.GetAttribute(attribute));
        }

        #endregion
    }
}
