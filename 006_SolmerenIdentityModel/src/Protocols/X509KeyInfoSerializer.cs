/*
 * Reads and writes ds:KeyInfo for SAML messages. It handles X.509 certificates and
 * xenc:EncryptedKey itself and passes every other token, key identifier and clause to the wrapped
 * serializer. Reading a KeyInfo walks its children in turn: each X509Data yields one raw-data
 * clause per certificate, an EncryptedKey is parsed through the EncryptedKey type with this
 * serializer handed in, and anything else goes to the inner serializer or is skipped. Writing
 * mirrors this, and an EncryptedKey clause that carries its own key identifier writes a nested
 * KeyInfo by recursing into the same methods. Apart from the two name constants, the only state is
 * the inner serializer, fixed at construction.
 */
namespace Solmeren.IdentityModel.Protocols
{
    using System;
    using System.Collections.Generic;
    using System.IdentityModel.Selectors;
    using System.IdentityModel.Tokens;
    using System.Xml;
    using Solmeren.IdentityModel.Protocols.XmlEncryption;

    /// <summary>
    /// Key info serializer for SAML messages: ds:KeyInfo with ds:X509Data/ds:X509Certificate and
    /// xenc:EncryptedKey are handled here, the rest by the inner serializer.
    /// </summary>
    internal class X509KeyInfoSerializer : SecurityTokenSerializer
    {
        private const string DSigNamespace = "http://www.w3.org/2000/09/xmldsig#";
        private const string DSigPrefix = "ds";

        /// <summary>
        /// Fallback for everything this class does not recognise. It also serves all token reading
        /// and writing, since the four token methods below only forward to it.
        /// </summary>
        private readonly SecurityTokenSerializer innerSerializer;

        public X509KeyInfoSerializer(SecurityTokenSerializer innerSerializer)
        {
            if (innerSerializer == null)
            {
                throw new ArgumentNullException("innerSerializer");
            }

            this.innerSerializer = innerSerializer;
        }

        protected override bool CanReadTokenCore(XmlReader reader)
        {
            return this.innerSerializer.CanReadToken(reader);
        }

        protected override bool CanWriteTokenCore(SecurityToken token)
        {
            return this.innerSerializer.CanWriteToken(token);
        }

        protected override SecurityToken ReadTokenCore(XmlReader reader, SecurityTokenResolver tokenResolver)
        {
            return this.innerSerializer.ReadToken(reader, tokenResolver);
        }

        protected override void WriteTokenCore(XmlWriter writer, SecurityToken token)
        {
            this.innerSerializer.WriteToken(writer, token);
        }

        protected override bool CanReadKeyIdentifierCore(XmlReader reader)
        {
            // Claims every ds:KeyInfo, even when its children are unknown to the inner serializer,
            // because ReadKeyIdentifierCore skips children it cannot read instead of failing.
            return reader.IsStartElement("KeyInfo", DSigNamespace) || this.innerSerializer.CanReadKeyIdentifier(reader);
        }

        protected override bool CanWriteKeyIdentifierCore(SecurityKeyIdentifier keyIdentifier)
        {
            // Accepts any identifier. The write loop below routes each clause it cannot handle to
            // the inner serializer, so whether an unusual clause can be written is decided there,
            // at write time.
            return true;
        }

        protected override bool CanReadKeyIdentifierClauseCore(XmlReader reader)
        {
            return reader.IsStartElement("X509Data", DSigNamespace) || this.innerSerializer.CanReadKeyIdentifierClause(reader);
        }

        protected override bool CanWriteKeyIdentifierClauseCore(SecurityKeyIdentifierClause keyIdentifierClause)
        {
            return keyIdentifierClause is X509RawDataKeyIdentifierClause
                || keyIdentifierClause is EncryptedKeyIdentifierClause
                || this.innerSerializer.CanWriteKeyIdentifierClause(keyIdentifierClause);
        }

        protected override SecurityKeyIdentifier ReadKeyIdentifierCore(XmlReader reader)
        {
            // Steps over whitespace, comments and the XML declaration, so that the element test
            // below sees the real start tag.
            reader.MoveToContent();
            if (!reader.IsStartElement("KeyInfo", DSigNamespace))
            {
                return this.innerSerializer.ReadKeyIdentifier(reader);
            }

            var clauses = new List<SecurityKeyIdentifierClause>();
            // The empty-element flag must be captured before ReadStartElement moves the reader.
            // For <ds:KeyInfo/> there is no end tag, and calling ReadEndElement would throw.
            bool isEmpty = reader.IsEmptyElement;
            reader.ReadStartElement();
            if (!isEmpty)
            {
                // Loops while the next content node is an element. It stops at the KeyInfo end
                // tag, which ReadEndElement then consumes.
                while (reader.MoveToContent() == XmlNodeType.Element)
                {
                    if (reader.IsStartElement("X509Data", DSigNamespace))
                    {
                        // One X509Data may hold several certificates, so all of its clauses are
                        // added, not just the first.
                        clauses.AddRange(ReadX509Data(reader));
                    }
                    else if (reader.IsStartElement(EncryptedXml.XmlEncryptionElementNames.EncryptedKey, EncryptedXml.XmlEncryptionNamespaceUri))
                    {
                        clauses.Add(this.ReadEncryptedKey(reader));
                    }
                    else if (this.innerSerializer.CanReadKeyIdentifierClause(reader))
                    {
                        clauses.Add(this.innerSerializer.ReadKeyIdentifierClause(reader));
                    }
                    else
                    {
                        // Unknown children are dropped. For example,
                        // <ds:KeyInfo><ds:KeyName>k</ds:KeyName></ds:KeyInfo> gives an identifier
                        // with zero clauses when the inner serializer cannot read KeyName.
                        reader.Skip();
                    }
                }

                reader.ReadEndElement();
            }

            // An empty KeyInfo, or one whose children were all skipped, still yields a
            // SecurityKeyIdentifier, just with no clauses.
            return new SecurityKeyIdentifier(clauses.ToArray());
        }

        protected override void WriteKeyIdentifierCore(XmlWriter writer, SecurityKeyIdentifier keyIdentifier)
        {
            // The element is written with the ds prefix, and the writer declares the namespace if
            // it is not already in scope.
            writer.WriteStartElement(DSigPrefix, "KeyInfo", DSigNamespace);
            foreach (SecurityKeyIdentifierClause clause in keyIdentifier)
            {
                // Calls the Core method directly, so certificate and EncryptedKey clauses get this
                // class's format and only the remaining clauses reach the inner serializer.
                this.WriteKeyIdentifierClauseCore(writer, clause);
            }

            writer.WriteEndElement();
        }

        protected override SecurityKeyIdentifierClause ReadKeyIdentifierClauseCore(XmlReader reader)
        {
            reader.MoveToContent();
            if (reader.IsStartElement("X509Data", DSigNamespace))
            {
                List<SecurityKeyIdentifierClause> clauses = ReadX509Data(reader);
                // A clause is required here. An X509Data holding only non-certificate children,
                // such as X509IssuerSerial, gives an empty list and is rejected.
                if (clauses.Count == 0)
                {
                    throw new XmlException("ds:X509Data holds no certificate.");
                }

                // Only the first certificate is returned, although any further X509Certificate
                // children have already been read from the stream.
                return clauses[0];
            }

            return this.innerSerializer.ReadKeyIdentifierClause(reader);
        }

        protected override void WriteKeyIdentifierClauseCore(XmlWriter writer, SecurityKeyIdentifierClause keyIdentifierClause)
        {
            var rawData = keyIdentifierClause as X509RawDataKeyIdentifierClause;
            if (rawData != null)
            {
                writer.WriteStartElement(DSigPrefix, "X509Data", DSigNamespace);
                writer.WriteStartElement(DSigPrefix, "X509Certificate", DSigNamespace);
                // The DER bytes go out as base64 text inside X509Certificate, which is the form
                // ReadX509Data decodes back.
                byte[] data = rawData.GetX509RawData();
                writer.WriteBase64(data, 0, data.Length);
                writer.WriteEndElement();
                writer.WriteEndElement();
                return;
            }

            var encryptedKeyClause = keyIdentifierClause as EncryptedKeyIdentifierClause;
            if (encryptedKeyClause != null)
            {
                // Written here rather than through EncryptedKey, which always adds a
                // ReferenceList, and an empty one is not valid (nor read back by ReferenceList).
                writer.WriteStartElement(EncryptedXml.XmlEncryptionElementNames.XmlEncPrefix, EncryptedXml.XmlEncryptionElementNames.EncryptedKey, EncryptedXml.XmlEncryptionNamespaceUri);
                // The algorithm string must be an absolute URI, because new Uri(string) throws for
                // a relative or malformed value.
                new EncryptionMethod { Algorithm = new Uri(encryptedKeyClause.EncryptionMethod) }.WriteXml(writer);
                if (encryptedKeyClause.EncryptingKeyIdentifier != null)
                {
                    // A nested KeyInfo naming the key that encrypted this key is written by
                    // recursing into this serializer, so an X.509 certificate inside it takes the
                    // X509Data form.
                    this.WriteKeyIdentifierCore(writer, encryptedKeyClause.EncryptingKeyIdentifier);
                }

                // The encrypted key bytes are written as an inline CipherValue, matching what
                // CipherData.ReadXml accepts.
                var cipherData = new CipherData { CipherValue = encryptedKeyClause.GetEncryptedKey() };
                cipherData.WriteXml(writer);
                // CarriedKeyName is written after CipherData, matching the xenc:EncryptedKey
                // element order.
                if (encryptedKeyClause.CarriedKeyName != null)
                {
                    writer.WriteElementString(EncryptedXml.XmlEncryptionElementNames.XmlEncPrefix, EncryptedXml.XmlEncryptionElementNames.CarriedKeyName, EncryptedXml.XmlEncryptionNamespaceUri, encryptedKeyClause.CarriedKeyName);
                }

                writer.WriteEndElement();
                return;
            }

            this.innerSerializer.WriteKeyIdentifierClause(writer, keyIdentifierClause);
        }

        private EncryptedKeyIdentifierClause ReadEncryptedKey(XmlReader reader)
        {
            // Hands in this serializer, the same kind of argument EncryptedType uses to read a
            // nested ds:KeyInfo, so inner X.509 data is parsed by this class.
            var encryptedKey = new EncryptedKey(this);
            encryptedKey.ReadXml(reader);
            // The clause keeps the algorithm as the absolute URI string, the same form that
            // WriteKeyIdentifierClauseCore turns back into a Uri.
            return new EncryptedKeyIdentifierClause(encryptedKey.CipherData.CipherValue, encryptedKey.EncryptionMethod.Algorithm.AbsoluteUri, encryptedKey.KeyIdentifier, encryptedKey.CarriedKeyName);
        }

        private static List<SecurityKeyIdentifierClause> ReadX509Data(XmlReader reader)
        {
            var clauses = new List<SecurityKeyIdentifierClause>();
            bool isEmpty = reader.IsEmptyElement;
            // Checks both the name and the namespace, and throws XmlException if the reader is not
            // on ds:X509Data.
            reader.ReadStartElement("X509Data", DSigNamespace);
            if (!isEmpty)
            {
                while (reader.MoveToContent() == XmlNodeType.Element)
                {
                    if (reader.IsStartElement("X509Certificate", DSigNamespace))
                    {
                        string value = reader.ReadElementContentAsString();
                        // Surrounding whitespace is trimmed. Content that is not valid base64
                        // makes Convert.FromBase64String throw FormatException.
                        clauses.Add(new X509RawDataKeyIdentifierClause(Convert.FromBase64String(value.Trim())));
                    }
                    else
                    {
                        // Other X509Data children defined by XML Signature, such as
                        // X509IssuerSerial, X509SKI or X509SubjectName, produce no clause.
                        reader.Skip();
                    }
                }

                reader.ReadEndElement();
            }

            return clauses;
        }
    }
}
