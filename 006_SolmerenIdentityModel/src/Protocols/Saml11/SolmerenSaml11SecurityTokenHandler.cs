/*
 * Extends the SAML 1.1 token handler in four ways: it reads and writes SAP subject statements,
 * adds an identity-provider claim to each identity built from a token, adds artifact confirmation
 * and participant audience restrictions to issued tokens, and keys signing key clauses to the
 * issuer. The explicit ISamlTokenToSerializerAdaptor members forward to the protected read and
 * write methods of the handler. Outside serializer code can then reuse the handler's element logic
 * once IntitializeAdaptor has set up its configuration and key info serializer.
 * WriteSapSubjectStatement writes the exact element shape that ReadSapSubjectStatement checks for,
 * so a change on one side needs the same change on the other.
 */
namespace Solmeren.IdentityModel.Tokens
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.Contracts;
    using System.Xml;
    using Solmeren.IdentityModel.Extensions;
    using Solmeren.IdentityModel.Protocols.Saml11;
    using Microsoft.IdentityModel.Claims;
    using Microsoft.IdentityModel.Protocols.WSTrust;
    using System.IdentityModel.Selectors;
    using System.IdentityModel.Tokens;
    using Microsoft.IdentityModel.Tokens;
    using Microsoft.IdentityModel.Tokens.Saml11;

    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "Obsolete class in one file.")]
    public class SolmerenSaml11SecurityTokenHandler : Saml11SecurityTokenHandler, ISamlTokenToSerializerAdaptor
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SolmerenSaml11SecurityTokenHandler" /> class
        /// using default values.
        /// </summary>
        public SolmerenSaml11SecurityTokenHandler()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SolmerenSaml11SecurityTokenHandler"/> class
        /// with a <see cref="SamlSecurityTokenRequirement"/>.
        /// </summary>
        /// <param name="samlSecurityTokenRequirement">A SamlSecurityTokenRequirement.</param>
        public SolmerenSaml11SecurityTokenHandler(SamlSecurityTokenRequirement samlSecurityTokenRequirement)
            : base(samlSecurityTokenRequirement)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SolmerenSaml11SecurityTokenHandler"/> class
        /// with <see cref="XmlNodeList"/> containing the Microsoft.IdentityModel.Selectors.SecurityTokenHandlerConfiguration element.
        /// </summary>
        /// <param name="customConfigElements">XmlNodeList containing the Microsoft.IdentityModel.Selectors.SecurityTokenHandlerConfiguration element</param>
        /// <exception cref="ArgumentNullException">The input argument 'customConfigElements' is null.</exception> 
        public SolmerenSaml11SecurityTokenHandler(XmlNodeList customConfigElements)
            : base(customConfigElements)
        {
        }

        /// <summary>
        /// Replaces Configuration with a new instance on every call, so settings from the
        /// constructor or an earlier call are dropped. One resolver serves both issuer and service
        /// token lookups, and a null argument leaves that setting at its default. It returns the
        /// handler itself, so callers can use it through the adaptor interface at once.
        /// </summary>
        public ISamlTokenToSerializerAdaptor IntitializeAdaptor(SecurityTokenResolver tokenResolver, SecurityTokenSerializer keyInfoSerializer)
        {
            this.Configuration = new SecurityTokenHandlerConfiguration();
            if (tokenResolver != null)
            {
                this.Configuration.IssuerTokenResolver = tokenResolver;
                this.Configuration.ServiceTokenResolver = tokenResolver;
            }

            if (keyInfoSerializer != null)
            {
                KeyInfoSerializer = keyInfoSerializer;
            }

            return this;
        }

        /// <summary>
        /// Each explicit adaptor member forwards unchanged to the matching protected handler
        /// method, which exposes those otherwise protected methods to code outside the class
        /// hierarchy.
        /// </summary>
        System.IdentityModel.Tokens.SamlAttribute ISamlTokenToSerializerAdaptor.ReadAttributeFromReader(XmlReader reader)
        {
            return ReadAttribute(reader);
        }

        System.IdentityModel.Tokens.SamlSubject ISamlTokenToSerializerAdaptor.ReadSubjectFromReader(XmlReader reader)
        {
            return ReadSubject(reader);
        }

        void ISamlTokenToSerializerAdaptor.WriteAssertionToWriter(XmlWriter writer, System.IdentityModel.Tokens.SamlAssertion assertion)
        {
            WriteAssertion(writer, assertion);
        }

        void ISamlTokenToSerializerAdaptor.WriteAttributeToWriter(XmlWriter writer, System.IdentityModel.Tokens.SamlAttribute attribute)
        {
            WriteAttribute(writer, attribute);
        }

        void ISamlTokenToSerializerAdaptor.WriteSubjectToWriter(XmlWriter writer, System.IdentityModel.Tokens.SamlSubject subject)
        {
            WriteSubject(writer, subject);
        }

        System.IdentityModel.Tokens.SamlAction ISamlTokenToSerializerAdaptor.ReadActionFromReader(XmlReader reader)
        {
            return this.ReadAction(reader);
        }

        void ISamlTokenToSerializerAdaptor.WriteActionToWriter(XmlWriter writer, System.IdentityModel.Tokens.SamlAction action)
        {
            WriteAction(writer, action);
        }

        System.IdentityModel.Tokens.SamlEvidence ISamlTokenToSerializerAdaptor.ReadEvidenceFromReader(XmlReader reader)
        {
            return this.ReadEvidence(reader);
        }

        void ISamlTokenToSerializerAdaptor.WriteEvidenceToWriter(XmlWriter writer, System.IdentityModel.Tokens.SamlEvidence action)
        {
            WriteEvidence(writer, action);
        }

        /// <summary>
        /// Builds the identity with the base handler, then adds one claim naming the assertion
        /// issuer; that claim's own issuer is the identity's issuer name from GetIssuerName.
        /// </summary>
        protected override IClaimsIdentity CreateClaims(SamlSecurityToken samlSecurityToken)
        {
            Contract.Assume(samlSecurityToken != null);

            IClaimsIdentity identity = base.CreateClaims(samlSecurityToken);
            Contract.Assume(identity != null);

            // Add issuer as a claim explicitly.
            string issuer;
            // When the assertion is a Saml11Assertion, Issuer is read through that static type, so
            // a member it declares under that name is used; any other assertion falls back to the
            // SamlAssertion property.
            Saml11Assertion saml11Assertion = samlSecurityToken.Assertion as Saml11Assertion;

            if (saml11Assertion != null)
            {
                issuer = saml11Assertion.Issuer;
            }
            else
            {
                issuer = samlSecurityToken.Assertion.Issuer;
            }

            identity.AddClaim(new Claim("http://schemas.microsoft.com/identity/claims/identityprovider", issuer, ClaimValueTypes.String, identity.GetIssuerName()));
         
            return identity;
        }

        /// <summary>
        /// For tokens issued with no proof token and with an "Artifact" property, the bearer
        /// confirmation method is swapped for artifact. If bearer was absent, Remove does nothing
        /// and artifact is still added; tokens with a proof token keep the base methods.
        /// </summary>
        protected override SamlSubject CreateSamlSubject(SecurityTokenDescriptor tokenDescriptor)
        {
            Contract.Assume(tokenDescriptor != null);
            SamlSubject subject = base.CreateSamlSubject(tokenDescriptor);

            // Change confirmation method to artifact if an artifact was issued.
            if (tokenDescriptor.Proof == null &&
                tokenDescriptor.Properties.ContainsKey("Artifact"))
            {
                subject.ConfirmationMethods.Remove("urn:oasis:names:tc:SAML:1.0:cm:bearer");
                subject.ConfirmationMethods.Add("urn:oasis:names:tc:SAML:1.0:cm:artifact");
            }

            return subject;
        }

        /// <summary>
        /// Adds an audience restriction listing the URIs in the "Participants" property on top of
        /// the base conditions. A value of any other type makes the as-cast yield null and is
        /// ignored without error, and a null descriptor or a missing key leaves the base conditions
        /// unchanged.
        /// </summary>
        protected override SamlConditions CreateConditions(Lifetime tokenLifetime, string relyingPartyAddress, SecurityTokenDescriptor tokenDescriptor)
        {
            SamlConditions conditions = base.CreateConditions(tokenLifetime, relyingPartyAddress, tokenDescriptor);

            if (tokenDescriptor != null && tokenDescriptor.Properties.ContainsKey("Participants"))
            {
                IEnumerable<Uri> audienceRestriction = tokenDescriptor.Properties["Participants"] as IEnumerable<Uri>;
                if (audienceRestriction != null)
                {
                    conditions.Conditions.Add(new SamlAudienceRestrictionCondition(audienceRestriction));
                }
            }
            return conditions;
        }

        /// <summary>
        /// Routes SAP subject statements to WriteSapSubjectStatement; every other statement type
        /// goes to the base writer.
        /// </summary>
        protected override void WriteStatement(System.Xml.XmlWriter writer, System.IdentityModel.Tokens.SamlStatement statement)
        {
            Contract.Assume(writer != null);
            Contract.Assume(statement != null);

            SamlSapSubjectStatement sapStatement = statement as SamlSapSubjectStatement;
            if (sapStatement != null)
            {
                this.WriteSapSubjectStatement(writer, sapStatement);
            }
            else
            {
                base.WriteStatement(writer, statement);
            }
        }

        /// <summary>
        /// Writes a saml:SubjectStatement element that holds only the subject. The samlsap
        /// namespace is declared on that same element, so the xsi:type value
        /// samlsap:SubjectStatementType resolves when ReadSapSubjectStatement validates it.
        /// </summary>
        protected virtual void WriteSapSubjectStatement(XmlWriter writer, SamlSapSubjectStatement statement)
        {
            Contract.Requires(writer != null);
            Contract.Requires(statement != null);

            // <saml:SubjectStatement>
            writer.WriteStartElement("saml", "SubjectStatement", "urn:oasis:names:tc:SAML:1.0:assertion");
            writer.WriteAttributeString("xsi", "type", "http://www.w3.org/2001/XMLSchema-instance", "samlsap:SubjectStatementType");
            writer.WriteAttributeString("xmlns", "samlsap", null, "urn:oasis:names:tc:SAML:1.1:profiles:assertion:subject");
            
            // <Subject>
            this.WriteSubject(writer, statement.SamlSubject);

            writer.WriteEndElement();
        }

        /// <summary>
        /// Rebuilds the key identifier from the base result and keeps the clause order. Each
        /// Saml11SecurityKeyIdentifierClause is replaced by a SolmerenSecurityKeyIdentifierClause
        /// for the assertion issuer, and other clauses are copied, so base clauses [X509 clause,
        /// SAML clause] become [X509 clause, issuer clause].
        /// </summary>
        protected override System.IdentityModel.Tokens.SecurityKeyIdentifier ReadSigningKeyInfo(System.Xml.XmlReader reader, System.IdentityModel.Tokens.SamlAssertion assertion)
        {
            Contract.Assume(reader != null);
            Contract.Assume(assertion != null);

            var keyIdentifier = base.ReadSigningKeyInfo(reader, assertion);
            // Issuer must be an absolute URI here: the Uri constructor throws on a null issuer and
            // on a relative or malformed one, even when no clause needs it.
            var issuerKey = new Uri(assertion.Issuer);
            var result = new SecurityKeyIdentifier();
            foreach (var clause in keyIdentifier)
            {
                if (clause is Saml11SecurityKeyIdentifierClause)
                {
                    result.Add(new SolmerenSecurityKeyIdentifierClause(issuerKey));
                }
                else
                {
                    result.Add(clause);
                }
            }

            return result;
        }

        /// <summary>
        /// Returns either the outer XML of an element child or the text content, as a string:
        /// &lt;AttributeValue&gt;&lt;a&gt;1&lt;/a&gt;&lt;/AttributeValue&gt; gives
        /// "&lt;a&gt;1&lt;/a&gt;", and &lt;AttributeValue&gt;abc&lt;/AttributeValue&gt; gives
        /// "abc". After that one value the reader must reach the AttributeValue end tag, or
        /// ReadEndElement throws.
        /// </summary>
        protected override string ReadAttributeValue(XmlReader reader, SamlAttribute attribute)
        {
            Contract.Assume(reader != null);
            reader.ReadStartElement("AttributeValue", "urn:oasis:names:tc:SAML:1.0:assertion");
            // MoveToContent skips whitespace and comments, so the node-type check sees the first
            // real child.
            reader.MoveToContent();

            string stringValue;
            if (reader.NodeType == XmlNodeType.Element)
            {
                stringValue = reader.ReadOuterXml();
            }
            else
            {
                stringValue = reader.ReadContentAsString();
            }
            reader.ReadEndElement();

            return stringValue;
        }

        /// <summary>
        /// A saml:SubjectStatement start tag goes to the SAP reader; anything else, including other
        /// statement kinds, is left to the base reader.
        /// </summary>
        protected override System.IdentityModel.Tokens.SamlStatement ReadStatement(System.Xml.XmlReader reader)
        {
            Contract.Assume(reader != null);
            if (reader.IsStartElement("SubjectStatement", "urn:oasis:names:tc:SAML:1.0:assertion"))
            {
                return this.ReadSapSubjectStatement(reader);
            }

            return base.ReadStatement(reader);
        }

        /// <summary>
        /// Reads a SubjectStatement with xsi:type samlsap:SubjectStatementType and exactly one
        /// Subject child. The name check throws when the method is called on any other element.
        /// </summary>
        protected virtual SamlSapSubjectStatement ReadSapSubjectStatement(XmlReader reader)
        {
            Contract.Requires<ArgumentNullException>(reader != null, "reader");
            if (!reader.IsStartElement("SubjectStatement", "urn:oasis:names:tc:SAML:1.0:assertion"))
            {
                throw Diagnostic.DiagnosticTools.ExceptionUtil.ThrowHelperXml(reader, SR.ID2008Format("SubjectStatement", "urn:oasis:names:tc:SAML:1.0:assertion", reader.LocalName, reader.NamespaceURI));
            }

            // Make sure we have a valid type.  Throws an exception on error.
            XmlUtil.ValidateXsiType(reader, "SubjectStatementType", "urn:oasis:names:tc:SAML:1.1:profiles:assertion:subject", true);

            SamlSapSubjectStatement sapStatement = new SamlSapSubjectStatement();

            // Consumes the SubjectStatement start tag, so the reader sits on its first child,
            // which must be saml:Subject.
            reader.ReadStartElement();

            if (!reader.IsStartElement("Subject", "urn:oasis:names:tc:SAML:1.0:assertion"))
            {
                throw Diagnostic.DiagnosticTools.ExceptionUtil.ThrowHelperXml(reader, SR.ID2021Format("Subject"));
            }

            sapStatement.SamlSubject = this.ReadSubject(reader);
            // Skips whitespace after Subject, so ReadEndElement sees the closing SubjectStatement
            // tag; any other element after Subject makes it throw.
            reader.MoveToContent();

            reader.ReadEndElement();

            return sapStatement;
        }
    }
}
