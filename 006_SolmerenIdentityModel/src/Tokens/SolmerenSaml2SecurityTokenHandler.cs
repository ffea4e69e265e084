namespace Solmeren.IdentityModel.Tokens
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Diagnostics.Contracts;
    using System.IdentityModel.Selectors;
    using System.IdentityModel.Tokens;
    using System.IO;
    using System.Security.Cryptography;
    using System.Xml;
    using Solmeren.IdentityModel.Diagnostics;
    using Solmeren.IdentityModel.Extensions;
    using Solmeren.IdentityModel.Protocols;
    using Solmeren.IdentityModel.Protocols.Saml2;
    using Solmeren.IdentityModel.Protocols.XmlEncryption;
    using Solmeren.IdentityModel.Protocols.XmlSignature;
    using Microsoft.IdentityModel.Claims;
    using Microsoft.IdentityModel.Protocols.WSTrust;
    using Microsoft.IdentityModel.SecurityTokenService;
    using Microsoft.IdentityModel.Tokens;
    using Microsoft.IdentityModel.Tokens.Saml2;

    /// <summary>
    /// This token handler has added Encryption support with proper support for IssuedSecurityTokenParameters.
    /// </summary>
    public class SolmerenSaml2SecurityTokenHandler : Saml2SecurityTokenHandler, ISaml2TokenToSerializerAdaptor
    {
        public SolmerenSaml2SecurityTokenHandler()
        {
        }

        public SolmerenSaml2SecurityTokenHandler(SamlSecurityTokenRequirement samlSecurityTokenRequirement)
            : base(samlSecurityTokenRequirement)
        {
        }

        public SolmerenSaml2SecurityTokenHandler(XmlNodeList customConfigElements)
            : base(customConfigElements)
        {
        }

        /// <summary>
        /// Configures this handler and returns it as its own adaptor. Each call discards the
        /// previous configuration. A null resolver leaves the new configuration's default, but a
        /// null serializer keeps the current KeyInfoSerializer.
        /// </summary>
        public ISaml2TokenToSerializerAdaptor IntitializeAdaptor(SecurityTokenResolver signatureTokenResolver, SecurityTokenResolver encryptionTokenResolver, SecurityTokenSerializer keyInfoSerializer)
        {
            // The configuration is replaced, not updated, so resolvers set earlier do not survive
            // this call.
            this.Configuration = new SecurityTokenHandlerConfiguration();
            if (null != signatureTokenResolver)
            {
                this.Configuration.IssuerTokenResolver = signatureTokenResolver;
            }

            if (null != encryptionTokenResolver)
            {
                this.Configuration.ServiceTokenResolver = encryptionTokenResolver;
            }
            
            if (null != keyInfoSerializer)
            {
                this.KeyInfoSerializer = keyInfoSerializer;
            }

            return this;
        }

        /// <summary>
        /// These explicit members expose the protected read and write methods through the adaptor.
        /// The calls are virtual, so the encryption-aware overrides in this class are the ones that
        /// run.
        /// </summary>
        Saml2Assertion ISaml2TokenToSerializerAdaptor.ReadAssertionFromReader(XmlReader reader)
        {
            return this.ReadAssertion(reader);
        }

        Saml2Attribute ISaml2TokenToSerializerAdaptor.ReadAttributeFromReader(XmlReader reader)
        {
            return this.ReadAttribute(reader);
        }

        string ISaml2TokenToSerializerAdaptor.ReadAttributeValueFromReader(XmlReader reader, Saml2Attribute attribute)
        {
            return this.ReadAttributeValue(reader, attribute);
        }

        Saml2Conditions ISaml2TokenToSerializerAdaptor.ReadConditionsFromReader(XmlReader reader)
        {
            return this.ReadConditions(reader);
        }

        Saml2NameIdentifier ISaml2TokenToSerializerAdaptor.ReadEncryptedIdFromReader(XmlReader reader)
        {
            return this.ReadEncryptedId(reader);
        }

        Saml2NameIdentifier ISaml2TokenToSerializerAdaptor.ReadIssuerFromReader(XmlReader reader)
        {
            return this.ReadIssuer(reader);
        }

        Saml2NameIdentifier ISaml2TokenToSerializerAdaptor.ReadNameIdFromReader(XmlReader reader, string parentElement)
        {
            // The adaptor's NameId read maps to ReadSubjectID, which also receives the parent
            // element name.
            return this.ReadSubjectID(reader, parentElement);
        }

        Saml2Subject ISaml2TokenToSerializerAdaptor.ReadSubjectFromReader(XmlReader reader)
        {
            return this.ReadSubject(reader);
        }

        Saml2Evidence ISaml2TokenToSerializerAdaptor.ReadEvidenceFromReader(XmlReader reader)
        {
            return this.ReadEvidence(reader);
        }

        Saml2Action ISaml2TokenToSerializerAdaptor.ReadActionFromReader(XmlReader reader)
        {
            return this.ReadAction(reader);
        }

        void ISaml2TokenToSerializerAdaptor.WriteAssertionToWriter(XmlWriter writer, Saml2Assertion assertion)
        {
            this.WriteAssertion(writer, assertion);
        }

        void ISaml2TokenToSerializerAdaptor.WriteAttributeToWriter(XmlWriter writer, Saml2Attribute attribute)
        {
            this.WriteAttribute(writer, attribute);
        }

        void ISaml2TokenToSerializerAdaptor.WriteConditionsToWriter(XmlWriter writer, Saml2Conditions conditions)
        {
            this.WriteConditions(writer, conditions);
        }

        void ISaml2TokenToSerializerAdaptor.WriteIssuerToWriter(XmlWriter writer, Saml2NameIdentifier issuer)
        {
            this.WriteIssuer(writer, issuer);
        }

        void ISaml2TokenToSerializerAdaptor.WriteNameIdToWriter(XmlWriter writer, Saml2NameIdentifier nameId)
        {
            this.WriteNameID(writer, nameId);
        }

        void ISaml2TokenToSerializerAdaptor.WriteSubjectToWriter(XmlWriter writer, Saml2Subject subject)
        {
            this.WriteSubject(writer, subject);
        }

        void ISaml2TokenToSerializerAdaptor.WriteEvidenceToWriter(XmlWriter writer, Saml2Evidence evidence)
        {
            this.WriteEvidence(writer, evidence);
        }

        void ISaml2TokenToSerializerAdaptor.WriteActionToWriter(XmlWriter writer, Saml2Action action)
        {
            this.WriteAction(writer, action);
        }

        /// <summary>
        /// Reads a <see cref="Saml2Assertion"/> and understanding encryption.
        /// </summary>
        /// <param name="reader">An <see cref="XmlReader"/> positioned at a 'EncryptedAssertion'.</param>
        /// <returns>A Saml2Assertion.</returns>
        protected override Saml2Assertion ReadAssertion(XmlReader reader)
        {
            Contract.Assume(reader != null);
            // ServiceTokenResolver must be set before encrypted content is read, because
            // CreateEncryptedDataReader uses it without a null check. These contract checks may be
            // compiled out.
            Contract.Assert(this.Configuration != null);
            Contract.Assert(this.Configuration.ServiceTokenResolver != null);

            if (reader.IsStartElement("EncryptedAssertion", "urn:oasis:names:tc:SAML:2.0:assertion"))
            {
                EncryptingCredentials encryptingCredentials = null;
                Collection<EncryptedKeyIdentifierClause> externalClauses = new Collection<EncryptedKeyIdentifierClause>();
                // The decrypted reader is disposed when this block ends, so the assertion must be
                // read completely before returning. EncryptedKey elements found next to the
                // EncryptedData are gathered into externalClauses.
                using (XmlReader cryptReader = this.CreateEncryptedDataReader(reader, externalClauses, out encryptingCredentials))
                {
                    Saml2Assertion assertion = base.ReadAssertion(cryptReader);
                    foreach (EncryptedKeyIdentifierClause clause in externalClauses)
                    {
                        // The keys are kept on the assertion so WriteAssertion can emit the same
                        // external keys again.
                        assertion.ExternalEncryptedKeys.Add(clause);
                    }

                    // ReceivedEncryptingCredentials marks the assertion as read from an encrypted
                    // form. WriteAssertion sends such assertions down the base path instead of
                    // encrypting them again.
                    assertion.EncryptingCredentials = encryptingCredentials;
                    return assertion;
                }
            }
            else
            {
                return base.ReadAssertion(reader);
            }
        }

        /// <summary>
        /// Writes a <see cref="Saml2Assertion"/> as an encrypted XML element if <see cref="EncryptingCredentials"/> is not null.
        /// </summary>
        /// <param name="writer">The writer to serialize to.</param>
        /// <param name="data">The assertion to serialize.</param>
        /// <remarks>
        /// Shoehorn into overriden method by creating a new XmlWriter after performing a number of actions.
        /// 1. Ensure 'data' is not null.
        /// 2. Check that 'EncryptingCredentials' is not null, if not return status quo.
        /// 3. Check that the type is not-<see cref="ReceivedEncryptingCredentials"/> return status quo.  We do not wish to encrypt a token that was already encrypted.
        /// </remarks>
        protected override void WriteAssertion(XmlWriter writer, Saml2Assertion data)
        {
            Contract.Assume(writer != null);
            Contract.Assume(data != null);
            // Only credentials supplied by the caller trigger encryption. A null value, or
            // credentials recorded while decrypting, goes to the base writer.
            if (data.EncryptingCredentials != null && !(data.EncryptingCredentials is ReceivedEncryptingCredentials))
            {
                // Remove the EncryptingCredentials from Assertion while serializing it, because we don't want it to show 
                // up in clear text.
                EncryptingCredentials encryptingCredentials = data.EncryptingCredentials;
                // The credentials are cleared so the nested base write serializes the plain
                // assertion. The finally block restores them even if encryption throws, which
                // leaves the caller's object unchanged.
                data.EncryptingCredentials = null;

                // Create an <EncryptedData> elment that exposes the serialized Assertion
                EncryptedData encryptedDataElement;
                try
                {
                    // The lambda calls the base writer directly, so this override is not entered
                    // again for the inner content.
                    encryptedDataElement = this.CreateEncryptedDataElement(encryptingCredentials, w => base.WriteAssertion(w, data));
                }
                finally
                {
                    data.EncryptingCredentials = encryptingCredentials;
                }

                // Write EncryptedAssertion to XmlWriter
                writer.WriteStartElement("EncryptedAssertion", "urn:oasis:names:tc:SAML:2.0:assertion");

                // Inside EncryptedAssertion, EncryptedData comes first and each external key
                // follows it. CreateEncryptedDataReader expects exactly this order.
                encryptedDataElement.WriteXml(writer);
                foreach (EncryptedKeyIdentifierClause clause in data.ExternalEncryptedKeys)
                {
                    this.KeyInfoSerializer.WriteKeyIdentifierClause(writer, clause);
                }

                writer.WriteEndElement();
            }
            else
            {
                base.WriteAssertion(writer, data);
            }
        }

        /// <summary>
        /// Processes an EncryptedID element.
        /// </summary>
        /// <param name="reader">Reader to read from.</param>
        /// <returns>A <see cref="Saml2NameIdentifier"/></returns>
        protected override Saml2NameIdentifier ReadEncryptedId(XmlReader reader)
        {
            Contract.Assume(reader != null);
            reader.MoveToContent();

            // When the reader is not on EncryptedID, ReadStartElement is called only to throw an
            // XmlException that names the expected element.
            if (!reader.IsStartElement("EncryptedID", "urn:oasis:names:tc:SAML:2.0:assertion"))
            {
                reader.ReadStartElement("EncryptedID", "urn:oasis:names:tc:SAML:2.0:assertion");
            }

            EncryptingCredentials encryptingCredentials = null;
            Collection<EncryptedKeyIdentifierClause> externalClauses = new Collection<EncryptedKeyIdentifierClause>();

            // read the encrypted data
            using (StringReader tStringReader = new StringReader(reader.ReadOuterXml()))
            {
                using (XmlReader cryptReader = this.CreateEncryptedDataReader(XmlReader.Create(tStringReader), externalClauses, out encryptingCredentials))
                {
                    Saml2NameIdentifier subjectConfirmationID = this.ReadNameIDType(cryptReader);
                    // The credentials set here are the received kind, as in ReadAssertion.
                    subjectConfirmationID.EncryptingCredentials = encryptingCredentials;
                    foreach (EncryptedKeyIdentifierClause externalClause in externalClauses)
                    {
                        subjectConfirmationID.ExternalEncryptedKeys.Add(externalClause);
                    }

                    return subjectConfirmationID;
                }
            }
        }

        /// <summary>
        /// Writes a <see cref="Saml2NameIdentifier"/> as an EncryptedID if 'data.EncryptingCredentials' is not null.
        /// </summary>
        /// <param name="writer">XmlWriter to use for serialization.</param>
        /// <param name="data">A <see cref="Saml2NameIdentifier"/> to serialize.</param>
        protected override void WriteNameID(XmlWriter writer, Saml2NameIdentifier data)
        {
            // Unlike WriteAssertion, this method does not exclude received credentials. A name ID
            // that was read from an EncryptedID is therefore encrypted again with the key it was
            // decrypted with.
            if (data.EncryptingCredentials != null)
            {
                // Remove the EncryptingCredentials from Assertion while serializing it, because we don't want it to show 
                // up in clear text.
                EncryptingCredentials encryptingCredentials = data.EncryptingCredentials;
                // This uses the same clear-and-restore pattern as WriteAssertion. The credentials
                // are cleared so the base writer emits a plain NameID, and the finally block
                // restores them even on failure.
                data.EncryptingCredentials = null;

                // Create an <EncryptedData> elment that exposes the serialized Assertion
                EncryptedData encryptedDataElement;
                try
                {
                    encryptedDataElement = this.CreateEncryptedDataElement(encryptingCredentials, w => base.WriteNameID(w, data));
                }
                finally
                {
                    data.EncryptingCredentials = encryptingCredentials;
                }

                // Write EncryptedAssertion to XmlWriter
                writer.WriteStartElement("EncryptedID", "urn:oasis:names:tc:SAML:2.0:assertion");
                encryptedDataElement.WriteXml(writer);
                // External keys follow the EncryptedData inside EncryptedID, which is the order
                // CreateEncryptedDataReader reads.
                foreach (EncryptedKeyIdentifierClause clause in data.ExternalEncryptedKeys)
                {
                    this.KeyInfoSerializer.WriteKeyIdentifierClause(writer, clause);
                }

                writer.WriteEndElement();
            }
            else
            {
                base.WriteNameID(writer, data);
            }
        }

        /// <summary>
        /// Creates a ClaimsIdentity when the <see cref="Saml2SecurityToken"/> is validated.
        /// </summary>
        /// <param name="samlToken">The <see cref="Saml2SecurityToken"/> to use.</param>
        /// <returns>A ClaimsIdentity representing the Saml2SecurityToken.</returns>
        protected override IClaimsIdentity CreateClaims(Saml2SecurityToken samlToken)
        {
            Contract.Assume(samlToken != null);

            IClaimsIdentity identity = base.CreateClaims(samlToken);
            Contract.Assume(identity != null);
            // Adds the assertion's Issuer value as an identity provider claim, issued under the
            // identity's own issuer name. This runs after the base has built all the other claims.
            identity.AddClaim(new Claim("http://schemas.microsoft.com/identity/claims/identityprovider", samlToken.Assertion.Issuer.Value, ClaimValueTypes.String, identity.GetIssuerName()));
            return identity;
        }

        /// <summary>
        /// Creates a <see cref="Saml2Conditions"/> when creating a token.
        /// </summary>
        /// <param name="tokenLifetime">Lifetime of the token.</param>
        /// <param name="relyingPartyAddress">Relying party address.</param>
        /// <param name="tokenDescriptor">Supplied <see cref="SecurityTokenDescriptor"/>.</param>
        /// <returns>A <see cref="Saml2Conditions"/>.</returns>
        protected override Saml2Conditions CreateConditions(Lifetime tokenLifetime, string relyingPartyAddress, SecurityTokenDescriptor tokenDescriptor)
        {
            Saml2Conditions conditions = base.CreateConditions(tokenLifetime, relyingPartyAddress, tokenDescriptor);

            // An optional "Participants" property adds one more audience restriction. A value that
            // is not an IEnumerable<Uri> is ignored without error.
            if (null != tokenDescriptor && tokenDescriptor.Properties.ContainsKey("Participants"))
            {
                IEnumerable<Uri> participants = tokenDescriptor.Properties["Participants"] as IEnumerable<Uri>;
                if (participants != null)
                {
                    // If the base returned no conditions, a new Saml2Conditions is created to hold
                    // the restriction.
                    if (conditions == null)
                    {
                        conditions = new Saml2Conditions();
                    }

                    conditions.AudienceRestrictions.Add(new Saml2AudienceRestriction(participants));
                }
            }

            return conditions;
        }

        /// <summary>
        /// Saml2SecurityTokenHandler validates the address but that is wrong for passive in some cases.
        /// </summary>
        /// <param name="confirmationData">The <see cref="Saml2SubjectConfirmationData"/> to validate.</param>
        protected override void ValidateConfirmationData(Saml2SubjectConfirmationData confirmationData)
        {
            Contract.Assume(confirmationData != null);
            Uri recipient = confirmationData.Recipient;
            Saml2Id inResponseTo = confirmationData.InResponseTo;

            // Recipient, Address and InResponseTo are cleared so the base validation does not
            // check them.
            confirmationData.Recipient = null;
            confirmationData.Address = null;
            confirmationData.InResponseTo = null;

            base.ValidateConfirmationData(confirmationData);
            // Only Recipient and InResponseTo are put back, so Address stays null after this call.
            // None of the three are restored if the base validation throws.
            confirmationData.Recipient = recipient;
            confirmationData.InResponseTo = inResponseTo;
        }

        /// <summary>
        /// Read the Signature KeyInfo inside of the Assertion.
        /// Saml2 key identifier clauses are replaced by a clause that names the issuer realm.
        /// </summary>
        /// <param name="reader">The reader to parse.</param>
        /// <param name="assertion">The assertion being read.</param>
        /// <returns>A new SecurityKeyIdentifier.</returns>
        protected override SecurityKeyIdentifier ReadSigningKeyInfo(XmlReader reader, Saml2Assertion assertion)
        {
            Contract.Assume(reader != null);
            Contract.Assume(assertion != null);
            SecurityKeyIdentifier si = base.ReadSigningKeyInfo(reader, assertion);

            // The realm is built before the loop. An Issuer value that is not an absolute URI
            // therefore throws UriFormatException even when no Saml2 clause is present.
            Uri securityRealm = new Uri(assertion.Issuer.Value);
            SecurityKeyIdentifier ski = new SecurityKeyIdentifier();
            foreach (SecurityKeyIdentifierClause clause in si)
            {
                // Saml2 clauses are swapped for a clause that names the issuer realm. All other
                // clauses keep their original order.
                if (clause is Saml2SecurityKeyIdentifierClause)
                {
                    ski.Add(new SolmerenSecurityKeyIdentifierClause(securityRealm));
                }
                else
                {
                    ski.Add(clause);
                }
            }

            return ski;
        }

        /// <summary>
        /// Reads the text contents or the inner element of an AttributeValue element.
        /// </summary>
        /// <param name="reader">Containing the text or element to be read.</param>
        /// <param name="attribute">The attribute being read.</param>
        /// <returns>A <see cref="String"/> containing the text or the outer XML of the contained element.</returns>
        protected override string ReadAttributeValue(XmlReader reader, Saml2Attribute attribute)
        {
            Contract.Assume(reader != null);

            reader.MoveToContent();
            // IsEmptyElement must be read before ReadStartElement moves past the start tag. An
            // empty AttributeValue has no end tag, so the method returns an empty string early.
            bool isEmpty = reader.IsEmptyElement;
            reader.ReadStartElement("AttributeValue", "urn:oasis:names:tc:SAML:2.0:assertion");
            if (isEmpty)
            {
                return string.Empty;
            }

            reader.MoveToContent();
            
            string outerXml;
            // A child element is returned as its outer XML, and anything else as text content.
            // Only a single child element or text alone is accepted; anything left before the end
            // tag makes ReadEndElement throw.
            if (reader.NodeType == XmlNodeType.Element)
            {
                outerXml = reader.ReadOuterXml();
            }
            else
            {
                outerXml = reader.ReadContentAsString();
            }

            reader.ReadEndElement();
            return outerXml;
        }

        /// <summary>
        /// Creates an XmlReader that is decrption aware.
        /// </summary>
        /// <param name="reader">XmlReader to obtain data from.</param>
        /// <param name="clauses">The collection of EncryptedKeyIdentifierClauses that were read.</param>
        /// <param name="encryptingCredentials">EncryptingCredentials that was found when processing.</param>
        /// <returns>XmlReader over the data in the EncryptedData.</returns>
        private XmlReader CreateEncryptedDataReader(XmlReader reader, Collection<EncryptedKeyIdentifierClause> clauses, out EncryptingCredentials encryptingCredentials)
        {
            Contract.Requires(reader != null);
            encryptingCredentials = null;
#pragma warning suppress 56506
            // There is no null check here, so a missing ServiceTokenResolver fails at the first
            // key resolution.
            SecurityTokenResolver encryptionTokenResolver = this.Configuration.ServiceTokenResolver;
            SecurityTokenSerializer keyInfoSerializer = this.KeyInfoSerializer;

            // The reader must be on the wrapper element, EncryptedAssertion or EncryptedID. An
            // empty wrapper is rejected, and its xsi:type is checked against EncryptedElementType.
            reader.MoveToContent();
            if (reader.IsEmptyElement)
            {
                throw Diagnostic.DiagnosticTools.ExceptionUtil.ThrowHelperXml(reader, SR.ID2005Format("EncryptedAssertion", "urn:oasis:names:tc:SAML:2.0:assertion"));
            }
            
            XmlUtil.ValidateXsiType(reader, "EncryptedElementType", "urn:oasis:names:tc:SAML:2.0:assertion");
            reader.ReadStartElement();

            // this will read the datatype, encryption method an keyinfo (which contains a EncryptedKey or SecurityTokenRef)
            EncryptedData encryptedData = new EncryptedData(keyInfoSerializer);
            // The EncryptedData is read first. Zero or more EncryptedKey siblings may follow, and
            // they are collected into clauses.
            encryptedData.ReadXml(reader);
            reader.MoveToContent();
            while (reader.IsStartElement("EncryptedKey", "http://www.w3.org/2001/04/xmlenc#"))
            {
                // We do not know what type of encrypted key clause we are dealing with. Could be KerberosTicket, RSA wrapped Nonce, etc.
                SecurityKeyIdentifierClause clause;
                // The serializer is tried first. An EncryptedKey it cannot read is parsed
                // generically and turned into a clause from its cipher value, algorithm and key
                // identifier.
                if (keyInfoSerializer.CanReadKeyIdentifierClause(reader))
                {
                    clause = keyInfoSerializer.ReadKeyIdentifierClause(reader);
                }
                else
                {
                    // Handle it as a generic Encrypted key
                    EncryptedKey encryptedKey = new EncryptedKey(keyInfoSerializer);
                    encryptedKey.ReadXml(reader);
                    clause = new EncryptedKeyIdentifierClause(encryptedKey.CipherData.CipherValue, encryptedKey.EncryptionMethod.Algorithm.AbsoluteUri, encryptedKey.KeyIdentifier);
                }

                EncryptedKeyIdentifierClause sce = clause as EncryptedKeyIdentifierClause;
                // Whatever the serializer returns must be an EncryptedKeyIdentifierClause; any
                // other clause type is rejected.
                if (sce == null)
                {
                    throw Diagnostic.DiagnosticTools.ExceptionUtil.ThrowHelperXml(reader, SR.ID0103);
                }

                clauses.Add(sce);
            }

            // Closes the wrapper. Any element after the EncryptedKey list makes this throw.
            reader.ReadEndElement();

            // this needs to check BOTH the key info and the clauses, the key info is checked first.
            SecurityKey key = null;
            SecurityKeyIdentifierClause identifierClause = null;
            // Keys named in the EncryptedData KeyInfo are tried before the external keys. The
            // first clause that resolves wins and is recorded.
            foreach (SecurityKeyIdentifierClause clause in encryptedData.KeyIdentifier)
            {
                if (encryptionTokenResolver.TryResolveSecurityKey(clause, out key))
                {
                    identifierClause = clause;
                    break;
                }
            }

            if (key == null)
            {
                foreach (SecurityKeyIdentifierClause clause in clauses)
                {
                    if (encryptionTokenResolver.TryResolveSecurityKey(clause, out key))
                    {
                        identifierClause = clause;
                        break;
                    }
                }
            }

            // This throws when no clause resolved, including when there were no clauses at all.
            if (key == null)
            {
                throw Diagnostic.DiagnosticTools.ExceptionUtil.ThrowHelperError(new EncryptedTokenDecryptionFailedException());
            }

            // Only symmetric keys can decrypt here, so a resolved asymmetric key is rejected.
            SymmetricSecurityKey symmetricKey = key as SymmetricSecurityKey;
            if (symmetricKey == null)
            {
                throw Diagnostic.DiagnosticTools.ExceptionUtil.ThrowHelperError(new SecurityTokenException(SR.ID0102));
            }
            
            string encryptedDataAlgorithm = encryptedData.EncryptionMethod.Algorithm.AbsoluteUri;

            SymmetricAlgorithm algorithm = symmetricKey.GetSymmetricAlgorithm(encryptedDataAlgorithm);
            byte[] plainText = encryptedData.Decrypt(algorithm);

            // Records the resolved clause and algorithm as received credentials, which keeps
            // WriteAssertion from encrypting the assertion again.
            encryptingCredentials = new ReceivedEncryptingCredentials(key, new SecurityKeyIdentifier(new SecurityKeyIdentifierClause[] { identifierClause }), encryptedDataAlgorithm);

            // Quotas.Max lifts the reader's size limits on the decrypted document.
            XmlReader decryptedReader = XmlDictionaryReader.CreateTextReader(plainText, XmlDictionaryReaderQuotas.Max);
            return decryptedReader;
        }

        /// <summary>
        /// Creates an <see cref="EncryptedData"/> whose Type is set to <see cref="XmlEncryptionConstants.EncryptedDataTypes.Element"/>.
        /// </summary>
        /// <param name="encryptingCredentials">Specifies the encrypting key etc.</param>
        /// <param name="action">represents the XmlContent that will be encrypted.</param>
        /// <returns>An <see cref="EncryptedData"/>.</returns>
        private EncryptedData CreateEncryptedDataElement(EncryptingCredentials encryptingCredentials, Action<XmlWriter> action)
        {
            // The EncryptedData that will represent the Element
            EncryptedData encryptedDataElement = new EncryptedData(this.KeyInfoSerializer)
            {
                Type = XmlEncryptionConstants.EncryptedDataTypes.Element,
                EncryptionMethod = new EncryptionMethod() { Algorithm = new Uri(encryptingCredentials.Algorithm) },
                KeyIdentifier = encryptingCredentials.SecurityKeyIdentifier,
            };

            // Only symmetric keys are accepted. The EncryptedData built above is discarded when
            // this throws.
            SymmetricSecurityKey securityKey = encryptingCredentials.SecurityKey as SymmetricSecurityKey;
            if (null == securityKey)
            {
                throw Diagnostic.DiagnosticTools.ExceptionUtil.ThrowHelperError(new CryptographicException("ID3064"));
            }

            SymmetricAlgorithm symmetricAlgorithm = securityKey.GetSymmetricAlgorithm(encryptingCredentials.Algorithm);

            using (MemoryStream ms = new MemoryStream())
            {
                // ownsStream is false, so disposing the writer flushes it without closing ms. The
                // writer must be disposed before the buffer is read, or unflushed bytes would be
                // missing.
                using (XmlDictionaryWriter writer = XmlDictionaryWriter.CreateTextWriter(ms, System.Text.Encoding.UTF8, false))
                {
                    action(writer);
                }

                // GetBuffer returns the whole internal array, which can be longer than the data,
                // so Length limits the input. For example, 300 bytes written into a 512-byte
                // buffer encrypts only those 300 bytes.
                encryptedDataElement.Encrypt(symmetricAlgorithm, ms.GetBuffer(), 0, (int)ms.Length);
            }

            return encryptedDataElement;
        }

        /// <summary>
        /// Marks encrypting credentials that were obtained while decrypting a received token,
        /// so that the token is not encrypted again when it is written.
        /// </summary>
        private class ReceivedEncryptingCredentials : EncryptingCredentials
        {
            /// <summary>
            /// This class carries no data of its own. Its type alone is what WriteAssertion checks.
            /// </summary>
            public ReceivedEncryptingCredentials(SecurityKey key, SecurityKeyIdentifier keyIdentifier, string algorithm)
                : base(key, keyIdentifier, algorithm)
            {
            }
        }
    }
}
