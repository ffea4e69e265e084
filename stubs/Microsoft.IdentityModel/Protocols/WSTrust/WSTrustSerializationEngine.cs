// Stand-in for Windows Identity Foundation 3.5 (Microsoft.IdentityModel): the element reading and writing shared by the
// WS-Trust Feb2005 and 1.3 serializers (one instance per version; names and values mapped to the WIF "idfx" URIs).
namespace Microsoft.IdentityModel.Protocols.WSTrust
{
    using System;
    using System.Globalization;
    using System.IdentityModel.Tokens;
    using System.ServiceModel;
    using System.ServiceModel.Channels;
    using System.Xml;
    using Microsoft.IdentityModel.Tokens;

    internal sealed class WSTrustSerializationEngine
    {
        public const string RequestElement = "RequestSecurityToken";
        public const string ResponseElement = "RequestSecurityTokenResponse";
        public const string ResponseCollectionElement = "RequestSecurityTokenResponseCollection";
        public const string SecondaryParametersElement = "SecondaryParameters";

        private const string WsuNamespace = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd";
        private const string WspNamespace = "http://schemas.xmlsoap.org/ws/2004/09/policy";
        private const string AuthNamespace = "http://docs.oasis-open.org/wsfed/authorization/200706";
        private const string IdentityNamespace = "http://schemas.xmlsoap.org/ws/2005/05/identity";
        private const string Trust14Namespace = "http://docs.oasis-open.org/ws-sx/ws-trust/200802";
        private const string NoProofKey = "http://schemas.xmlsoap.org/ws/2005/05/identity/NoProofKey";
        private const string RequestTypePrefix = "http://schemas.microsoft.com/idfx/requesttype/";

        public static readonly WSTrustSerializationEngine Feb2005 = new WSTrustSerializationEngine(WSTrustFeb2005Constants.NamespaceURI, WSTrustFeb2005Constants.Prefix, AddressingVersion.WSAddressingAugust2004, NoProofKey);
        public static readonly WSTrustSerializationEngine Trust13 = new WSTrustSerializationEngine(WSTrust13Constants.NamespaceURI, WSTrust13Constants.Prefix, AddressingVersion.WSAddressing10, WSTrust13Constants.NamespaceURI + "/Bearer");

        private readonly string bearerKeyType;

        private WSTrustSerializationEngine(string trustNamespace, string prefix, AddressingVersion addressing, string bearerKeyType)
        {
            this.TrustNamespace = trustNamespace;
            this.Prefix = prefix;
            this.Addressing = addressing;
            this.bearerKeyType = bearerKeyType;
        }

        public string TrustNamespace { get; private set; }
        public string Prefix { get; private set; }
        public AddressingVersion Addressing { get; private set; }

        public bool CanRead(XmlReader reader, string elementName)
        {
            if (reader == null) throw new ArgumentNullException("reader");
            reader.MoveToContent();
            return reader.IsStartElement(elementName, this.TrustNamespace);
        }

        // ---- message frames ----

        public RequestSecurityToken ReadRequest(XmlReader reader, RequestSecurityToken rst, Action<XmlReader, RequestSecurityToken> readElement, Action<RequestSecurityToken> validate, string elementName = RequestElement)
        {
            this.ReadFrame(reader, elementName, rst, () => readElement(reader, rst));
            if (validate != null) validate(rst);
            return rst;
        }

        public RequestSecurityTokenResponse ReadResponse(XmlReader reader, RequestSecurityTokenResponse rstr, Action<XmlReader, RequestSecurityTokenResponse> readElement, Action<RequestSecurityTokenResponse> validate)
        {
            this.ReadFrame(reader, ResponseElement, rstr, () => readElement(reader, rstr));
            if (validate != null) validate(rstr);
            return rstr;
        }

        private void ReadFrame(XmlReader reader, string elementName, WSTrustMessage message, Action readElement)
        {
            if (reader == null) throw new ArgumentNullException("reader");
            reader.MoveToContent();
            if (!reader.IsStartElement(elementName, this.TrustNamespace))
            {
                throw new WSTrustSerializationException(string.Format(CultureInfo.InvariantCulture, "Expected element '{0}' in '{1}', found '{2}' in '{3}'.", elementName, this.TrustNamespace, reader.LocalName, reader.NamespaceURI));
            }
            string context = reader.GetAttribute("Context");
            if (!string.IsNullOrEmpty(context)) message.Context = context;
            bool empty = reader.IsEmptyElement;
            reader.ReadStartElement();
            if (empty) return;
            while (reader.IsStartElement()) readElement();
            reader.ReadEndElement();
        }

        public void WriteRequest(RequestSecurityToken rst, XmlWriter writer, Action writeKnown, string elementName = RequestElement)
        {
            if (rst == null) throw new ArgumentNullException("rst");
            if (writer == null) throw new ArgumentNullException("writer");
            writer.WriteStartElement(this.Prefix, elementName, this.TrustNamespace);
            if (elementName == RequestElement && !string.IsNullOrEmpty(rst.Context)) writer.WriteAttributeString("Context", rst.Context);
            writeKnown();
            writer.WriteEndElement();
        }

        /// <summary>The known elements, then, as WIF does, each property by the serializer's WriteXmlElement under its name.</summary>
        public void WriteResponse(RequestSecurityTokenResponse rstr, XmlWriter writer, Action writeKnown, Action<string, object> writeElement)
        {
            if (rstr == null) throw new ArgumentNullException("rstr");
            if (writer == null) throw new ArgumentNullException("writer");
            writer.WriteStartElement(this.Prefix, ResponseElement, this.TrustNamespace);
            if (!string.IsNullOrEmpty(rstr.Context)) writer.WriteAttributeString("Context", rstr.Context);
            writeKnown();
            foreach (var property in rstr.Properties) writeElement(property.Key, property.Value);
            writer.WriteEndElement();
        }

        // ---- element lists ----

        private static void WriteCommon(WSTrustMessage m, Action<string, object> write)
        {
            if (m.TokenType != null) write("TokenType", m.TokenType);
            if (m.RequestType != null) write("RequestType", m.RequestType);
            if (m.AppliesTo != null) write("AppliesTo", m.AppliesTo);
            if (m.Lifetime != null) write("Lifetime", m.Lifetime);
            if (m.KeyType != null) write("KeyType", m.KeyType);
            if (m.KeySizeInBits != null) write("KeySize", m.KeySizeInBits.Value);
            if (m.Entropy != null) write("Entropy", m.Entropy);
            if (m.BinaryExchange != null) write("BinaryExchange", m.BinaryExchange);
            if (m.AuthenticationType != null) write("AuthenticationType", m.AuthenticationType);
            if (m.ComputedKeyAlgorithm != null) write("ComputedKeyAlgorithm", m.ComputedKeyAlgorithm);
            if (m.SignatureAlgorithm != null) write("SignatureAlgorithm", m.SignatureAlgorithm);
            if (m.EncryptionAlgorithm != null) write("EncryptionAlgorithm", m.EncryptionAlgorithm);
            if (m.CanonicalizationAlgorithm != null) write("CanonicalizationAlgorithm", m.CanonicalizationAlgorithm);
            if (m.KeyWrapAlgorithm != null) write("KeyWrapAlgorithm", m.KeyWrapAlgorithm);
            if (m.EncryptWith != null) write("EncryptWith", m.EncryptWith);
            if (m.SignWith != null) write("SignWith", m.SignWith);
            if (m.AllowPostdating) write("AllowPostdating", true);
        }

        public void WriteKnownRequestElements(RequestSecurityToken rst, Action<string, object> write)
        {
            WriteCommon(rst, write);
            if (rst.Claims.Count > 0) write("Claims", rst.Claims);
            if (rst.OnBehalfOf != null) write("OnBehalfOf", rst.OnBehalfOf);
            if (rst.ActAs != null) write("ActAs", rst.ActAs);
            if (rst.Encryption != null) write("Encryption", rst.Encryption);
            if (rst.ProofEncryption != null) write("ProofEncryption", rst.ProofEncryption);
            if (rst.CancelTarget != null) write("CancelTarget", rst.CancelTarget);
            if (rst.RenewTarget != null) write("RenewTarget", rst.RenewTarget);
            if (rst.ValidateTarget != null) write("ValidateTarget", rst.ValidateTarget);
            if (rst.DelegateTo != null) write("DelegateTo", rst.DelegateTo);
            if (rst.Forwardable != null) write("Forwardable", rst.Forwardable.Value);
            if (rst.Delegatable != null) write("Delegatable", rst.Delegatable.Value);
            if (rst.Renewing != null) write("Renewing", rst.Renewing);
            if (rst.Participants != null) write("Participants", rst.Participants);
            if (rst.Issuer != null) write("Issuer", rst.Issuer);
            if (rst.AdditionalContext != null) write("AdditionalContext", rst.AdditionalContext);
            if (rst.SecondaryParameters != null) write("SecondaryParameters", rst.SecondaryParameters);
        }

        public void WriteKnownResponseElements(RequestSecurityTokenResponse rstr, Action<string, object> write)
        {
            WriteCommon(rstr, write);
            if (rstr.RequestedSecurityToken != null) write("RequestedSecurityToken", rstr.RequestedSecurityToken);
            if (rstr.RequestedAttachedReference != null) write("RequestedAttachedReference", rstr.RequestedAttachedReference);
            if (rstr.RequestedUnattachedReference != null) write("RequestedUnattachedReference", rstr.RequestedUnattachedReference);
            if (rstr.RequestedProofToken != null) write("RequestedProofToken", rstr.RequestedProofToken);
            if (rstr.RequestedTokenCancelled) write("RequestedTokenCancelled", true);
            if (rstr.Status != null) write("Status", rstr.Status);
        }

        // ---- reading ----

        private bool ReadCommon(XmlReader reader, WSTrustMessage m, WSTrustSerializationContext context)
        {
            if (reader.IsStartElement("AppliesTo", WspNamespace))
            {
                m.AppliesTo = this.ReadWrappedAddress(reader);
                return true;
            }
            if (reader.NamespaceURI != this.TrustNamespace) return false;
            switch (reader.LocalName)
            {
                case "TokenType": m.TokenType = ReadText(reader); return true;
                case "RequestType": m.RequestType = this.RequestTypeFromWire(ReadText(reader)); return true;
                case "KeyType": m.KeyType = this.KeyTypeFromWire(ReadText(reader)); return true;
                case "KeySize": m.KeySizeInBits = XmlConvert.ToInt32(ReadText(reader)); return true;
                case "Lifetime": m.Lifetime = ReadLifetime(reader); return true;
                case "Entropy": m.Entropy = new Entropy(this.ReadBinarySecret(reader)); return true;
                case "BinaryExchange":
                    {
                        string valueType = reader.GetAttribute("ValueType");
                        string encodingType = reader.GetAttribute("EncodingType");
                        byte[] data = Convert.FromBase64String(ReadText(reader));
                        m.BinaryExchange = encodingType == null ? new BinaryExchange(data, new Uri(valueType)) : new BinaryExchange(data, new Uri(valueType), new Uri(encodingType));
                        return true;
                    }
                case "AuthenticationType": m.AuthenticationType = ReadText(reader); return true;
                case "ComputedKeyAlgorithm": m.ComputedKeyAlgorithm = ReadText(reader); return true;
                case "SignatureAlgorithm": m.SignatureAlgorithm = ReadText(reader); return true;
                case "EncryptionAlgorithm": m.EncryptionAlgorithm = ReadText(reader); return true;
                case "CanonicalizationAlgorithm": m.CanonicalizationAlgorithm = ReadText(reader); return true;
                case "KeyWrapAlgorithm": m.KeyWrapAlgorithm = ReadText(reader); return true;
                case "EncryptWith": m.EncryptWith = ReadText(reader); return true;
                case "SignWith": m.SignWith = ReadText(reader); return true;
                case "AllowPostdating": m.AllowPostdating = true; reader.Skip(); return true;
            }
            return false;
        }

        public void ReadRequestElement(XmlReader reader, RequestSecurityToken rst, WSTrustSerializationContext context, Func<XmlReader, WSTrustSerializationContext, RequestSecurityToken> readSecondary)
        {
            if (this.ReadCommon(reader, rst, context)) return;
            string ns = reader.NamespaceURI;
            string name = reader.LocalName;
            if (ns == AuthNamespace && name == "AdditionalContext")
            {
                rst.AdditionalContext = ReadAdditionalContext(reader);
                return;
            }
            if (ns == Trust14Namespace && name == "ActAs")
            {
                rst.ActAs = ReadTokenElement(reader, context, SecurityTokenHandlerCollectionManager.Usage.ActAs);
                return;
            }
            if (ns != this.TrustNamespace)
            {
                reader.Skip();
                return;
            }
            switch (name)
            {
                case "Claims": ReadClaims(reader, rst.Claims); break;
                case "OnBehalfOf": rst.OnBehalfOf = ReadTokenElement(reader, context, SecurityTokenHandlerCollectionManager.Usage.OnBehalfOf); break;
                case "ActAs": rst.ActAs = ReadTokenElement(reader, context, SecurityTokenHandlerCollectionManager.Usage.ActAs); break;
                case "Encryption": rst.Encryption = ReadTokenElement(reader, context, null); break;
                case "ProofEncryption": rst.ProofEncryption = ReadTokenElement(reader, context, null); break;
                case "CancelTarget": rst.CancelTarget = ReadTokenElement(reader, context, null); break;
                case "RenewTarget": rst.RenewTarget = ReadTokenElement(reader, context, null); break;
                case "ValidateTarget": rst.ValidateTarget = ReadTokenElement(reader, context, null); break;
                case "DelegateTo": rst.DelegateTo = this.ReadWrappedAddress(reader); break;
                case "Issuer": rst.Issuer = this.ReadWrappedAddress(reader); break;
                case "Forwardable": rst.Forwardable = XmlConvert.ToBoolean(ReadText(reader)); break;
                case "Delegatable": rst.Delegatable = XmlConvert.ToBoolean(ReadText(reader)); break;
                case "Renewing":
                    {
                        string allow = reader.GetAttribute("Allow");
                        string ok = reader.GetAttribute("OK");
                        rst.Renewing = new Renewing { AllowRenewal = allow == null || XmlConvert.ToBoolean(allow), OkForRenewalAfterExpiration = ok != null && XmlConvert.ToBoolean(ok) };
                        reader.Skip();
                        break;
                    }
                case "Participants": rst.Participants = this.ReadParticipants(reader); break;
                case SecondaryParametersElement:
                    if (readSecondary == null) reader.Skip();
                    else rst.SecondaryParameters = readSecondary(reader, context);
                    break;
                default: reader.Skip(); break;
            }
        }

        public void ReadResponseElement(XmlReader reader, RequestSecurityTokenResponse rstr, WSTrustSerializationContext context)
        {
            if (this.ReadCommon(reader, rstr, context)) return;
            if (reader.NamespaceURI != this.TrustNamespace)
            {
                reader.Skip();
                return;
            }
            switch (reader.LocalName)
            {
                case "RequestedSecurityToken":
                    {
                        var element = ReadInnerElement(reader);
                        if (element != null) rstr.RequestedSecurityToken = new RequestedSecurityToken(element);
                        break;
                    }
                case "RequestedProofToken":
                    {
                        reader.ReadStartElement();
                        // Only ComputedKey and a plain BinarySecret are read. An encrypted key is
                        // skipped and leaves RequestedProofToken null, where WIF decrypts it.
                        if (reader.IsStartElement("ComputedKey", this.TrustNamespace)) rstr.RequestedProofToken = new RequestedProofToken(ReadText(reader));
                        else if (reader.IsStartElement("BinarySecret", this.TrustNamespace)) rstr.RequestedProofToken = new RequestedProofToken(Convert.FromBase64String(ReadText(reader)));
                        else reader.Skip();
                        reader.ReadEndElement();
                        break;
                    }
                case "RequestedAttachedReference":
                    rstr.RequestedAttachedReference = ReadKeyIdentifierClause(reader, context);
                    break;
                case "RequestedUnattachedReference":
                    rstr.RequestedUnattachedReference = ReadKeyIdentifierClause(reader, context);
                    break;
                case "RequestedTokenCancelled":
                    rstr.RequestedTokenCancelled = true;
                    reader.Skip();
                    break;
                case "Status":
                    {
                        reader.ReadStartElement();
                        string code = reader.IsStartElement("Code", this.TrustNamespace) ? ReadText(reader) : null;
                        string reason = reader.IsStartElement("Reason", this.TrustNamespace) ? ReadText(reader) : null;
                        reader.ReadEndElement();
                        rstr.Status = new Status(code, reason);
                        break;
                    }
                default: reader.Skip(); break;
            }
        }

        private static string ReadText(XmlReader reader)
        {
            return reader.ReadElementContentAsString().Trim();
        }

        private EndpointAddress ReadWrappedAddress(XmlReader reader)
        {
            if (reader.IsEmptyElement)
            {
                reader.Skip();
                return null;
            }
            reader.ReadStartElement();
            reader.MoveToContent();
            EndpointAddress address = EndpointAddress.ReadFrom(XmlDictionaryReader.CreateDictionaryReader(reader));
            while (reader.IsStartElement()) reader.Skip();
            reader.ReadEndElement();
            return address;
        }

        private static Lifetime ReadLifetime(XmlReader reader)
        {
            DateTime? created = null;
            DateTime? expires = null;
            bool empty = reader.IsEmptyElement;
            reader.ReadStartElement();
            if (!empty)
            {
                while (reader.IsStartElement())
                {
                    if (reader.IsStartElement("Created", WsuNamespace)) created = XmlConvert.ToDateTime(ReadText(reader), XmlDateTimeSerializationMode.Utc);
                    else if (reader.IsStartElement("Expires", WsuNamespace)) expires = XmlConvert.ToDateTime(ReadText(reader), XmlDateTimeSerializationMode.Utc);
                    else reader.Skip();
                }
                reader.ReadEndElement();
            }
            return new Lifetime(created, expires);
        }

        private byte[] ReadBinarySecret(XmlReader reader)
        {
            byte[] secret = null;
            bool empty = reader.IsEmptyElement;
            reader.ReadStartElement();
            if (empty) return null;
            while (reader.IsStartElement())
            {
                // Only a BinarySecret child is read. An encrypted key inside Entropy is skipped
                // and leaves the secret null, where WIF decrypts it.
                if (reader.IsStartElement("BinarySecret", this.TrustNamespace)) secret = Convert.FromBase64String(ReadText(reader));
                else reader.Skip();
            }
            reader.ReadEndElement();
            return secret;
        }

        private static void ReadClaims(XmlReader reader, RequestClaimCollection claims)
        {
            claims.Dialect = reader.GetAttribute("Dialect");
            bool empty = reader.IsEmptyElement;
            reader.ReadStartElement();
            if (empty) return;
            while (reader.IsStartElement())
            {
                if (reader.LocalName == "ClaimType" && (reader.NamespaceURI == IdentityNamespace || reader.NamespaceURI == AuthNamespace))
                {
                    string uri = reader.GetAttribute("Uri");
                    string optional = reader.GetAttribute("Optional");
                    string value = null;
                    if (!reader.IsEmptyElement)
                    {
                        reader.ReadStartElement();
                        while (reader.IsStartElement())
                        {
                            if (reader.LocalName == "Value") value = ReadText(reader);
                            else reader.Skip();
                        }
                        reader.ReadEndElement();
                    }
                    else
                    {
                        reader.Skip();
                    }
                    claims.Add(new RequestClaim(uri, optional != null && XmlConvert.ToBoolean(optional), value));
                }
                else
                {
                    reader.Skip();
                }
            }
            reader.ReadEndElement();
        }

        private static AdditionalContext ReadAdditionalContext(XmlReader reader)
        {
            var result = new AdditionalContext();
            bool empty = reader.IsEmptyElement;
            reader.ReadStartElement();
            if (empty) return result;
            while (reader.IsStartElement())
            {
                if (reader.IsStartElement("ContextItem", AuthNamespace))
                {
                    var name = new Uri(reader.GetAttribute("Name"));
                    string scopeText = reader.GetAttribute("Scope");
                    string value = null;
                    if (!reader.IsEmptyElement)
                    {
                        reader.ReadStartElement();
                        while (reader.IsStartElement())
                        {
                            if (reader.IsStartElement("Value", AuthNamespace)) value = reader.ReadElementContentAsString();
                            else reader.Skip();
                        }
                        reader.ReadEndElement();
                    }
                    else
                    {
                        reader.Skip();
                    }
                    result.Items.Add(new ContextItem(name, value, scopeText == null ? null : new Uri(scopeText)));
                }
                else
                {
                    reader.Skip();
                }
            }
            reader.ReadEndElement();
            return result;
        }

        private Participants ReadParticipants(XmlReader reader)
        {
            var result = new Participants();
            bool empty = reader.IsEmptyElement;
            reader.ReadStartElement();
            if (empty) return result;
            while (reader.IsStartElement())
            {
                if (reader.IsStartElement("Primary", this.TrustNamespace)) result.Primary = this.ReadWrappedAddress(reader);
                else if (reader.IsStartElement("Participant", this.TrustNamespace)) result.Participant.Add(this.ReadWrappedAddress(reader));
                else reader.Skip();
            }
            reader.ReadEndElement();
            return result;
        }

        private static XmlElement ReadInnerElement(XmlReader reader)
        {
            if (reader.IsEmptyElement)
            {
                reader.Skip();
                return null;
            }
            reader.ReadStartElement();
            reader.MoveToContent();
            var doc = new XmlDocument { PreserveWhitespace = true };
            var element = doc.ReadNode(reader) as XmlElement;
            reader.MoveToContent();
            while (reader.IsStartElement()) reader.Skip();
            reader.ReadEndElement();
            return element;
        }

        private static SecurityTokenElement ReadTokenElement(XmlReader reader, WSTrustSerializationContext context, string usage)
        {
            var element = ReadInnerElement(reader);
            if (element == null) return null;
            SecurityTokenHandlerCollection handlers = null;
            if (context != null)
            {
                if (usage == null || !context.SecurityTokenHandlerCollectionManager.TryGetValue(usage, out handlers)) handlers = context.SecurityTokenHandlers;
            }
            if (handlers == null) handlers = new SecurityTokenHandlerCollection();
            return new SecurityTokenElement(element, handlers);
        }

        private static SecurityKeyIdentifierClause ReadKeyIdentifierClause(XmlReader reader, WSTrustSerializationContext context)
        {
            var element = ReadInnerElement(reader);
            if (element == null) return null;
            if (element.LocalName == "SecurityTokenReference" && element.NamespaceURI == WsseNamespace)
            {
                foreach (XmlNode node in element.ChildNodes)
                {
                    var keyIdentifier = node as XmlElement;
                    if (keyIdentifier == null || keyIdentifier.LocalName != "KeyIdentifier") continue;
                    string valueType = keyIdentifier.GetAttribute("ValueType");
                    if (valueType == Saml2ValueType) return new Microsoft.IdentityModel.Tokens.Saml2.Saml2AssertionKeyIdentifierClause(keyIdentifier.InnerText.Trim());
                    if (valueType == Saml11ValueType) return new SamlAssertionKeyIdentifierClause(keyIdentifier.InnerText.Trim());
                }
            }
            if (context == null) return null;
            var serializer = context.SecurityTokenSerializer;
            using (var inner = new XmlNodeReader(element))
            {
                inner.MoveToContent();
                var dictionaryReader = XmlDictionaryReader.CreateDictionaryReader(inner);
                return serializer.CanReadKeyIdentifierClause(dictionaryReader) ? serializer.ReadKeyIdentifierClause(dictionaryReader) : null;
            }
        }

        // ---- writing ----

        public void WriteElement(XmlWriter writer, string elementName, object elementValue, WSTrustSerializationContext context, Action<RequestSecurityToken, XmlWriter> writeSecondary)
        {
            if (writer == null) throw new ArgumentNullException("writer");
            switch (elementName)
            {
                case "TokenType":
                case "AuthenticationType":
                case "ComputedKeyAlgorithm":
                case "SignatureAlgorithm":
                case "EncryptionAlgorithm":
                case "CanonicalizationAlgorithm":
                case "KeyWrapAlgorithm":
                case "EncryptWith":
                case "SignWith":
                    writer.WriteElementString(this.Prefix, elementName, this.TrustNamespace, (string)elementValue);
                    return;
                case "RequestType":
                    writer.WriteElementString(this.Prefix, elementName, this.TrustNamespace, this.RequestTypeToWire((string)elementValue));
                    return;
                case "KeyType":
                    writer.WriteElementString(this.Prefix, elementName, this.TrustNamespace, this.KeyTypeToWire((string)elementValue));
                    return;
                case "KeySize":
                    writer.WriteElementString(this.Prefix, elementName, this.TrustNamespace, XmlConvert.ToString((int)elementValue));
                    return;
                case "Forwardable":
                case "Delegatable":
                    writer.WriteElementString(this.Prefix, elementName, this.TrustNamespace, XmlConvert.ToString((bool)elementValue));
                    return;
                case "AllowPostdating":
                case "RequestedTokenCancelled":
                    writer.WriteStartElement(this.Prefix, elementName, this.TrustNamespace);
                    writer.WriteEndElement();
                    return;
                case "AppliesTo":
                    writer.WriteStartElement("wsp", "AppliesTo", WspNamespace);
                    ((EndpointAddress)elementValue).WriteTo(this.Addressing, writer);
                    writer.WriteEndElement();
                    return;
                case "DelegateTo":
                case "Issuer":
                    writer.WriteStartElement(this.Prefix, elementName, this.TrustNamespace);
                    ((EndpointAddress)elementValue).WriteTo(this.Addressing, writer);
                    writer.WriteEndElement();
                    return;
                case "Lifetime":
                    this.WriteLifetime(writer, (Lifetime)elementValue);
                    return;
                case "Entropy":
                    writer.WriteStartElement(this.Prefix, elementName, this.TrustNamespace);
                    // The entropy's wrapping credentials are ignored: the secret always goes out
                    // as a plain BinarySecret, where WIF writes an encrypted key when wrapping
                    // credentials are set.
                    this.WriteBinarySecret(writer, ((Entropy)elementValue).GetKeyBytes());
                    writer.WriteEndElement();
                    return;
                case "BinaryExchange":
                    {
                        var be = (BinaryExchange)elementValue;
                        writer.WriteStartElement(this.Prefix, elementName, this.TrustNamespace);
                        writer.WriteAttributeString("ValueType", be.ValueType.AbsoluteUri);
                        if (be.EncodingType != null) writer.WriteAttributeString("EncodingType", be.EncodingType.AbsoluteUri);
                        writer.WriteString(Convert.ToBase64String(be.BinaryData));
                        writer.WriteEndElement();
                        return;
                    }
                case "Claims":
                    this.WriteClaims(writer, (RequestClaimCollection)elementValue);
                    return;
                case "OnBehalfOf":
                case "Encryption":
                case "ProofEncryption":
                case "CancelTarget":
                case "RenewTarget":
                case "ValidateTarget":
                    writer.WriteStartElement(this.Prefix, elementName, this.TrustNamespace);
                    WriteTokenElement(writer, (SecurityTokenElement)elementValue, context);
                    writer.WriteEndElement();
                    return;
                case "ActAs":
                    writer.WriteStartElement("tr", elementName, Trust14Namespace);
                    WriteTokenElement(writer, (SecurityTokenElement)elementValue, context);
                    writer.WriteEndElement();
                    return;
                case "Renewing":
                    {
                        var renewing = (Renewing)elementValue;
                        writer.WriteStartElement(this.Prefix, elementName, this.TrustNamespace);
                        writer.WriteAttributeString("Allow", XmlConvert.ToString(renewing.AllowRenewal));
                        writer.WriteAttributeString("OK", XmlConvert.ToString(renewing.OkForRenewalAfterExpiration));
                        writer.WriteEndElement();
                        return;
                    }
                case "Participants":
                    {
                        var participants = (Participants)elementValue;
                        writer.WriteStartElement(this.Prefix, elementName, this.TrustNamespace);
                        if (participants.Primary != null)
                        {
                            writer.WriteStartElement(this.Prefix, "Primary", this.TrustNamespace);
                            participants.Primary.WriteTo(this.Addressing, writer);
                            writer.WriteEndElement();
                        }
                        foreach (var p in participants.Participant)
                        {
                            writer.WriteStartElement(this.Prefix, "Participant", this.TrustNamespace);
                            p.WriteTo(this.Addressing, writer);
                            writer.WriteEndElement();
                        }
                        writer.WriteEndElement();
                        return;
                    }
                case "AdditionalContext":
                    {
                        writer.WriteStartElement("auth", "AdditionalContext", AuthNamespace);
                        foreach (var item in ((AdditionalContext)elementValue).Items)
                        {
                            writer.WriteStartElement("auth", "ContextItem", AuthNamespace);
                            writer.WriteAttributeString("Name", item.Name.AbsoluteUri);
                            if (item.Scope != null) writer.WriteAttributeString("Scope", item.Scope.AbsoluteUri);
                            if (item.Value != null) writer.WriteElementString("auth", "Value", AuthNamespace, item.Value);
                            writer.WriteEndElement();
                        }
                        writer.WriteEndElement();
                        return;
                    }
                case SecondaryParametersElement:
                    if (writeSecondary == null) throw new WSTrustSerializationException("SecondaryParameters are not part of this WS-Trust version.");
                    writeSecondary((RequestSecurityToken)elementValue, writer);
                    return;
                case "RequestedSecurityToken":
                    {
                        var rst = (RequestedSecurityToken)elementValue;
                        writer.WriteStartElement(this.Prefix, elementName, this.TrustNamespace);
                        if (rst.SecurityTokenXml != null) rst.SecurityTokenXml.WriteTo(writer);
                        else WriteToken(writer, rst.SecurityToken, context);
                        writer.WriteEndElement();
                        return;
                    }
                case "RequestedProofToken":
                    {
                        // As with Entropy, a protected key that has wrapping credentials is still
                        // written as a plain BinarySecret in this stub, where WIF encrypts it
                        // under those credentials.
                        var proof = (RequestedProofToken)elementValue;
                        writer.WriteStartElement(this.Prefix, elementName, this.TrustNamespace);
                        if (proof.ComputedKeyAlgorithm != null) writer.WriteElementString(this.Prefix, "ComputedKey", this.TrustNamespace, proof.ComputedKeyAlgorithm);
                        else if (proof.ProtectedKey != null) this.WriteBinarySecret(writer, proof.ProtectedKey.GetKeyBytes());
                        writer.WriteEndElement();
                        return;
                    }
                case "RequestedAttachedReference":
                case "RequestedUnattachedReference":
                    writer.WriteStartElement(this.Prefix, elementName, this.TrustNamespace);
                    WriteKeyIdentifierClause(writer, (SecurityKeyIdentifierClause)elementValue, context);
                    writer.WriteEndElement();
                    return;
                case "Status":
                    {
                        var status = (Status)elementValue;
                        writer.WriteStartElement(this.Prefix, elementName, this.TrustNamespace);
                        writer.WriteElementString(this.Prefix, "Code", this.TrustNamespace, status.Code);
                        if (status.Reason != null) writer.WriteElementString(this.Prefix, "Reason", this.TrustNamespace, status.Reason);
                        writer.WriteEndElement();
                        return;
                    }
            }
            throw new WSTrustSerializationException("The element '" + elementName + "' is not known to the WS-Trust serializer.");
        }

        private void WriteLifetime(XmlWriter writer, Lifetime lifetime)
        {
            writer.WriteStartElement(this.Prefix, "Lifetime", this.TrustNamespace);
            if (lifetime.Created != null) writer.WriteElementString("wsu", "Created", WsuNamespace, lifetime.Created.Value.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fffZ", CultureInfo.InvariantCulture));
            if (lifetime.Expires != null) writer.WriteElementString("wsu", "Expires", WsuNamespace, lifetime.Expires.Value.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fffZ", CultureInfo.InvariantCulture));
            writer.WriteEndElement();
        }

        private void WriteBinarySecret(XmlWriter writer, byte[] secret)
        {
            writer.WriteStartElement(this.Prefix, "BinarySecret", this.TrustNamespace);
            writer.WriteString(Convert.ToBase64String(secret));
            writer.WriteEndElement();
        }

        private void WriteClaims(XmlWriter writer, RequestClaimCollection claims)
        {
            writer.WriteStartElement(this.Prefix, "Claims", this.TrustNamespace);
            if (claims.Dialect != null) writer.WriteAttributeString("Dialect", claims.Dialect);
            foreach (var claim in claims)
            {
                writer.WriteStartElement("i", "ClaimType", IdentityNamespace);
                writer.WriteAttributeString("Uri", claim.ClaimType);
                if (claim.IsOptional) writer.WriteAttributeString("Optional", "true");
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }

        private const string WsseNamespace = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd";
        private const string Wsse11Namespace = "http://docs.oasis-open.org/wss/oasis-wss-wssecurity-secext-1.1.xsd";
        private const string Saml2ValueType = "http://docs.oasis-open.org/wss/oasis-wss-saml-token-profile-1.1#SAMLID";
        private const string Saml11ValueType = "http://docs.oasis-open.org/wss/oasis-wss-saml-token-profile-1.0#SAMLAssertionID";

        /// <summary>SAML assertion references are written as SecurityTokenReference/KeyIdentifier here; other clauses by the token serializer.</summary>
        private static void WriteKeyIdentifierClause(XmlWriter writer, SecurityKeyIdentifierClause clause, WSTrustSerializationContext context)
        {
            string valueType = null;
            string tokenType = null;
            string id = null;
            var saml2 = clause as Microsoft.IdentityModel.Tokens.Saml2.Saml2AssertionKeyIdentifierClause;
            var saml11 = clause as SamlAssertionKeyIdentifierClause;
            if (saml2 != null)
            {
                valueType = Saml2ValueType;
                tokenType = "http://docs.oasis-open.org/wss/oasis-wss-saml-token-profile-1.1#SAMLV2.0";
                id = saml2.Id;
            }
            else if (saml11 != null)
            {
                valueType = Saml11ValueType;
                tokenType = "http://docs.oasis-open.org/wss/oasis-wss-saml-token-profile-1.1#SAMLV1.1";
                id = saml11.AssertionId;
            }
            if (valueType == null)
            {
                if (context == null) throw new WSTrustSerializationException("No token serializer is known to write the key identifier.");
                context.SecurityTokenSerializer.WriteKeyIdentifierClause(writer, clause);
                return;
            }
            writer.WriteStartElement("o", "SecurityTokenReference", WsseNamespace);
            writer.WriteAttributeString("k", "TokenType", Wsse11Namespace, tokenType);
            writer.WriteStartElement("o", "KeyIdentifier", WsseNamespace);
            writer.WriteAttributeString("ValueType", valueType);
            writer.WriteString(id);
            writer.WriteEndElement();
            writer.WriteEndElement();
        }

        private static void WriteTokenElement(XmlWriter writer, SecurityTokenElement element, WSTrustSerializationContext context)
        {
            if (element.SecurityTokenXml != null) element.SecurityTokenXml.WriteTo(writer);
            else WriteToken(writer, element.GetSecurityToken(), context);
        }

        private static void WriteToken(XmlWriter writer, SecurityToken token, WSTrustSerializationContext context)
        {
            var generic = token as GenericXmlSecurityToken;
            if (generic != null)
            {
                generic.TokenXml.WriteTo(writer);
                return;
            }
            var handlers = context == null ? null : context.SecurityTokenHandlers;
            if (handlers == null) throw new WSTrustSerializationException("No token handlers are known to write the token.");
            handlers.WriteToken(writer, token);
        }

        // ---- value mapping ----

        private string RequestTypeToWire(string value)
        {
            if (value != null && value.StartsWith(RequestTypePrefix, StringComparison.Ordinal))
            {
                string op = value.Substring(RequestTypePrefix.Length);
                return this.TrustNamespace + "/" + char.ToUpperInvariant(op[0]) + op.Substring(1);
            }
            return value;
        }

        private string RequestTypeFromWire(string value)
        {
            if (value != null && value.StartsWith(this.TrustNamespace + "/", StringComparison.Ordinal))
            {
                return RequestTypePrefix + value.Substring(this.TrustNamespace.Length + 1).ToLowerInvariant();
            }
            return value;
        }

        private string KeyTypeToWire(string value)
        {
            switch (value)
            {
                case KeyTypes.Symmetric: return this.TrustNamespace + "/SymmetricKey";
                case KeyTypes.Asymmetric: return this.TrustNamespace + "/PublicKey";
                case KeyTypes.Bearer: return this.bearerKeyType;
            }
            return value;
        }

        private string KeyTypeFromWire(string value)
        {
            if (value == this.TrustNamespace + "/SymmetricKey") return KeyTypes.Symmetric;
            if (value == this.TrustNamespace + "/PublicKey") return KeyTypes.Asymmetric;
            if (value == this.bearerKeyType || value == NoProofKey || value == WSTrust13Constants.NamespaceURI + "/Bearer") return KeyTypes.Bearer;
            return value;
        }
    }
}
