// Stand-in for Windows Identity Foundation 3.5 (Microsoft.IdentityModel): Saml2SecurityTokenHandler. Tokens are created from a descriptor,
// read and written (signed via System.Security.Cryptography.Xml), turned into claims and validated here.
namespace Microsoft.IdentityModel.Tokens.Saml2
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IdentityModel.Selectors;
    using System.IdentityModel.Tokens;
    using System.ServiceModel.Security;
    using System.Xml;
    using Microsoft.IdentityModel.Claims;
    using Microsoft.IdentityModel.Protocols.WSTrust;
    using Microsoft.IdentityModel.SecurityTokenService;

    public class Saml2SecurityTokenHandler : SamlTokenHandlerBase
    {
        internal const string Namespace = "urn:oasis:names:tc:SAML:2.0:assertion";
        private const string BearerMethod = "urn:oasis:names:tc:SAML:2.0:cm:bearer";
        private const string HolderOfKeyMethod = "urn:oasis:names:tc:SAML:2.0:cm:holder-of-key";

        public Saml2SecurityTokenHandler()
            : this(new SamlSecurityTokenRequirement())
        {
        }

        public Saml2SecurityTokenHandler(SamlSecurityTokenRequirement samlSecurityTokenRequirement)
            : base(samlSecurityTokenRequirement)
        {
        }

        public Saml2SecurityTokenHandler(XmlNodeList customConfigElements)
            : base(customConfigElements)
        {
        }

        public override Type TokenType { get { return typeof(Saml2SecurityToken); } }

        public override string[] GetTokenTypeIdentifiers()
        {
            return new[] { "urn:oasis:names:tc:SAML:2.0:assertion", "http://docs.oasis-open.org/wss/oasis-wss-saml-token-profile-1.1#SAMLV2.0" };
        }

        public override bool CanReadToken(XmlReader reader)
        {
            if (reader == null) throw new ArgumentNullException("reader");
            return reader.IsStartElement("Assertion", Namespace) || reader.IsStartElement("EncryptedAssertion", Namespace);
        }

        public override bool CanWriteToken { get { return true; } }

        public override bool CanValidateToken { get { return true; } }

        // ---- token creation ----

        public override SecurityToken CreateToken(SecurityTokenDescriptor tokenDescriptor)
        {
            if (tokenDescriptor == null) throw new ArgumentNullException("tokenDescriptor");
            var assertion = new Saml2Assertion(this.CreateIssuerNameIdentifier(tokenDescriptor));
            assertion.Subject = this.CreateSamlSubject(tokenDescriptor);
            assertion.SigningCredentials = tokenDescriptor.SigningCredentials;
            assertion.Conditions = this.CreateConditions(tokenDescriptor.Lifetime, tokenDescriptor.AppliesToAddress, tokenDescriptor);
            foreach (var statement in this.CreateStatements(tokenDescriptor)) assertion.Statements.Add(statement);
            assertion.EncryptingCredentials = tokenDescriptor.EncryptingCredentials;
            return new Saml2SecurityToken(assertion);
        }

        protected virtual Saml2NameIdentifier CreateIssuerNameIdentifier(SecurityTokenDescriptor tokenDescriptor)
        {
            if (string.IsNullOrEmpty(tokenDescriptor.TokenIssuerName)) throw new InvalidOperationException("The token descriptor names no issuer.");
            return new Saml2NameIdentifier(tokenDescriptor.TokenIssuerName);
        }

        /// <summary>The subject is the name identifier claim; bearer confirmation without a proof key, holder-of-key with one.</summary>
        protected virtual Saml2Subject CreateSamlSubject(SecurityTokenDescriptor tokenDescriptor)
        {
            if (tokenDescriptor == null) throw new ArgumentNullException("tokenDescriptor");
            var subject = new Saml2Subject();
            if (tokenDescriptor.Subject != null)
            {
                foreach (var claim in tokenDescriptor.Subject.Claims)
                {
                    if (claim.ClaimType != ClaimTypes.NameIdentifier) continue;
                    var nameId = new Saml2NameIdentifier(claim.Value);
                    string format;
                    if (claim.Properties.TryGetValue(ClaimProperties.SamlNameIdentifierFormat, out format) && !string.IsNullOrEmpty(format)) nameId.Format = new Uri(format);
                    string nameQualifier;
                    if (claim.Properties.TryGetValue(ClaimProperties.SamlNameIdentifierNameQualifier, out nameQualifier)) nameId.NameQualifier = nameQualifier;
                    subject.NameId = nameId;
                    break;
                }
            }
            if (tokenDescriptor.Proof == null)
            {
                subject.SubjectConfirmations.Add(new Saml2SubjectConfirmation(new Uri(BearerMethod)));
            }
            else
            {
                var data = new Saml2SubjectConfirmationData();
                data.KeyIdentifiers.Add(tokenDescriptor.Proof.KeyIdentifier);
                subject.SubjectConfirmations.Add(new Saml2SubjectConfirmation(new Uri(HolderOfKeyMethod), data));
            }
            return subject;
        }

        protected virtual Saml2Conditions CreateConditions(Lifetime tokenLifetime, string relyingPartyAddress, SecurityTokenDescriptor tokenDescriptor)
        {
            var conditions = new Saml2Conditions();
            if (tokenLifetime != null)
            {
                conditions.NotBefore = tokenLifetime.Created;
                conditions.NotOnOrAfter = tokenLifetime.Expires;
            }
            if (!string.IsNullOrEmpty(relyingPartyAddress))
            {
                conditions.AudienceRestrictions.Add(new Saml2AudienceRestriction(new Uri(relyingPartyAddress)));
            }
            return conditions;
        }

        /// <summary>An attribute statement for the subject's claims, and an authentication statement when the subject names its method.</summary>
        protected virtual IEnumerable<Saml2Statement> CreateStatements(SecurityTokenDescriptor tokenDescriptor)
        {
            var statements = new List<Saml2Statement>();
            if (tokenDescriptor.Subject == null) return statements;
            var attributes = new Dictionary<string, Saml2Attribute>(StringComparer.Ordinal);
            var attributeStatement = new Saml2AttributeStatement();
            string method = null;
            string instant = null;
            foreach (var claim in tokenDescriptor.Subject.Claims)
            {
                switch (claim.ClaimType)
                {
                    case ClaimTypes.NameIdentifier:
                        continue;
                    case ClaimTypes.AuthenticationMethod:
                        method = claim.Value;
                        continue;
                    case ClaimTypes.AuthenticationInstant:
                        instant = claim.Value;
                        continue;
                }
                string key = claim.ClaimType + "\n" + claim.OriginalIssuer;
                Saml2Attribute attribute;
                if (!attributes.TryGetValue(key, out attribute))
                {
                    attribute = new Saml2Attribute(claim.ClaimType);
                    if (claim.OriginalIssuer != claim.Issuer) attribute.OriginalIssuer = claim.OriginalIssuer;
                    attributes.Add(key, attribute);
                    attributeStatement.Attributes.Add(attribute);
                }
                attribute.Values.Add(claim.Value);
            }
            if (attributeStatement.Attributes.Count > 0) statements.Add(attributeStatement);
            if (method != null)
            {
                DateTime when = instant == null ? DateTime.UtcNow : XmlConvert.ToDateTime(instant, XmlDateTimeSerializationMode.Utc);
                var authn = new Saml2AuthenticationStatement(new Saml2AuthenticationContext(new Uri(method)), when);
                if (tokenDescriptor.AuthenticationInfo != null && (tokenDescriptor.AuthenticationInfo.Address != null || tokenDescriptor.AuthenticationInfo.DnsName != null))
                {
                    authn.SubjectLocality = new Saml2SubjectLocality(tokenDescriptor.AuthenticationInfo.Address, tokenDescriptor.AuthenticationInfo.DnsName);
                }
                if (tokenDescriptor.AuthenticationInfo != null) authn.SessionIndex = tokenDescriptor.AuthenticationInfo.Session;
                statements.Add(authn);
            }
            return statements;
        }

        public override SecurityKeyIdentifierClause CreateSecurityTokenReference(SecurityToken token, bool attached)
        {
            if (token == null) throw new ArgumentNullException("token");
            return new Saml2AssertionKeyIdentifierClause(token.Id);
        }

        // ---- claims and validation ----

        /// <summary>Claims for the name identifier, the attributes and the authentication statement, issued by the registry's name for the assertion issuer.</summary>
        protected virtual IClaimsIdentity CreateClaims(Saml2SecurityToken samlToken)
        {
            if (samlToken == null) throw new ArgumentNullException("samlToken");
            var assertion = samlToken.Assertion;
            string issuer = this.GetIssuerName(samlToken);
            var identity = new ClaimsIdentity("Federation") { NameClaimType = this.SamlSecurityTokenRequirement.NameClaimType, RoleClaimType = this.SamlSecurityTokenRequirement.RoleClaimType };
            if (assertion.Subject != null && assertion.Subject.NameId != null)
            {
                var claim = new Claim(ClaimTypes.NameIdentifier, assertion.Subject.NameId.Value, ClaimValueTypes.String, issuer);
                if (assertion.Subject.NameId.Format != null) claim.Properties[ClaimProperties.SamlNameIdentifierFormat] = assertion.Subject.NameId.Format.AbsoluteUri;
                if (assertion.Subject.NameId.NameQualifier != null) claim.Properties[ClaimProperties.SamlNameIdentifierNameQualifier] = assertion.Subject.NameId.NameQualifier;
                identity.Claims.Add(claim);
            }
            foreach (var statement in assertion.Statements)
            {
                var attributes = statement as Saml2AttributeStatement;
                if (attributes != null)
                {
                    foreach (var attribute in attributes.Attributes)
                    {
                        foreach (var value in attribute.Values)
                        {
                            if (value != null) identity.Claims.Add(new Claim(attribute.Name, value, ClaimValueTypes.String, issuer, attribute.OriginalIssuer ?? issuer));
                        }
                    }
                    continue;
                }
                var authn = statement as Saml2AuthenticationStatement;
                if (authn != null)
                {
                    if (authn.AuthenticationContext.ClassReference != null)
                    {
                        identity.Claims.Add(new Claim(ClaimTypes.AuthenticationMethod, authn.AuthenticationContext.ClassReference.OriginalString, ClaimValueTypes.String, issuer));
                    }
                    identity.Claims.Add(new Claim(ClaimTypes.AuthenticationInstant, XmlConvert.ToString(authn.AuthenticationInstant.ToUniversalTime(), "yyyy-MM-ddTHH:mm:ss.fffZ"), ClaimValueTypes.DateTime, issuer));
                }
            }
            return identity;
        }

        private string GetIssuerName(Saml2SecurityToken samlToken)
        {
            var registry = this.Configuration == null ? null : this.Configuration.IssuerNameRegistry;
            if (registry == null) throw new InvalidOperationException("No issuer name registry is configured.");
            string issuer = registry.GetIssuerName(samlToken.IssuerToken, samlToken.Assertion.Issuer.Value);
            if (string.IsNullOrEmpty(issuer)) throw new SecurityTokenException("The issuer of the token is not trusted.");
            return issuer;
        }

        public override ClaimsIdentityCollection ValidateToken(SecurityToken token)
        {
            var samlToken = token as Saml2SecurityToken;
            if (samlToken == null) throw new ArgumentException("The token is not a Saml2SecurityToken.", "token");
            if (this.Configuration == null) throw new InvalidOperationException("The handler has no configuration.");
            this.ValidateConditions(samlToken.Assertion.Conditions, this.SamlSecurityTokenRequirement.ShouldEnforceAudienceRestriction(this.Configuration.AudienceRestriction.AudienceMode, samlToken));
            if (samlToken.Assertion.Subject != null)
            {
                foreach (var confirmation in samlToken.Assertion.Subject.SubjectConfirmations)
                {
                    if (confirmation.SubjectConfirmationData != null) this.ValidateConfirmationData(confirmation.SubjectConfirmationData);
                }
            }
            IClaimsIdentity identity = this.CreateClaims(samlToken);
            if (this.Configuration.DetectReplayedTokens) this.DetectReplayedTokens(samlToken);
            if (this.Configuration.SaveBootstrapTokens) identity.BootstrapToken = token;
            return new ClaimsIdentityCollection(new IClaimsIdentity[] { identity });
        }

        protected virtual void ValidateConditions(Saml2Conditions conditions, bool enforceAudienceRestriction)
        {
            TimeSpan skew = this.Configuration == null ? SecurityTokenHandlerConfiguration.DefaultMaxClockSkew : this.Configuration.MaxClockSkew;
            DateTime now = DateTime.UtcNow;
            if (conditions != null)
            {
                if (conditions.NotBefore.HasValue && conditions.NotBefore.Value - skew > now) throw new SecurityTokenNotYetValidException("The token is not yet valid.");
                if (conditions.NotOnOrAfter.HasValue && conditions.NotOnOrAfter.Value + skew <= now) throw new SecurityTokenExpiredException("The token has expired.");
                if (conditions.OneTimeUse) throw new SecurityTokenValidationException("OneTimeUse tokens are not accepted.");
                if (conditions.ProxyRestriction != null) throw new SecurityTokenValidationException("ProxyRestriction tokens are not accepted.");
            }
            if (enforceAudienceRestriction)
            {
                if (conditions == null || conditions.AudienceRestrictions.Count == 0) throw new AudienceUriValidationFailedException("The token has no audience restriction.");
                foreach (var restriction in conditions.AudienceRestrictions)
                {
                    this.SamlSecurityTokenRequirement.ValidateAudienceRestriction(this.Configuration.AudienceRestriction.AllowedAudienceUris, restriction.Audiences);
                }
            }
        }

        /// <summary>Only the time window is checked here; an address, recipient or InResponseTo needs the caller's own check and is refused.</summary>
        protected virtual void ValidateConfirmationData(Saml2SubjectConfirmationData confirmationData)
        {
            if (confirmationData == null) throw new ArgumentNullException("confirmationData");
            if (confirmationData.Address != null) throw new SecurityTokenValidationException("SubjectConfirmationData Address cannot be checked here.");
            if (confirmationData.InResponseTo != null) throw new SecurityTokenValidationException("SubjectConfirmationData InResponseTo cannot be checked here.");
            if (confirmationData.Recipient != null) throw new SecurityTokenValidationException("SubjectConfirmationData Recipient cannot be checked here.");
            TimeSpan skew = this.Configuration == null ? SecurityTokenHandlerConfiguration.DefaultMaxClockSkew : this.Configuration.MaxClockSkew;
            DateTime now = DateTime.UtcNow;
            if (confirmationData.NotBefore.HasValue && confirmationData.NotBefore.Value - skew > now) throw new SecurityTokenNotYetValidException("The subject confirmation is not yet valid.");
            if (confirmationData.NotOnOrAfter.HasValue && confirmationData.NotOnOrAfter.Value + skew <= now) throw new SecurityTokenExpiredException("The subject confirmation has expired.");
        }

        // ---- XML ----

        public override SecurityToken ReadToken(XmlReader reader)
        {
            Saml2Assertion assertion = this.ReadAssertion(reader);
            // The token always gets an empty key list in this stub, so a holder-of-key assertion
            // yields no proof key, unlike WIF, whose ReadToken resolves the subject confirmation
            // keys through the service token resolver.
            return new Saml2SecurityToken(assertion, new System.Collections.ObjectModel.ReadOnlyCollection<SecurityKey>(new List<SecurityKey>()), assertion.SigningToken);
        }

        public override void WriteToken(XmlWriter writer, SecurityToken token)
        {
            if (writer == null) throw new ArgumentNullException("writer");
            var samlToken = token as Saml2SecurityToken;
            if (samlToken == null) throw new ArgumentException("The token is not a Saml2SecurityToken.", "token");
            this.WriteAssertion(writer, samlToken.Assertion);
        }

        /// <summary>Reads an assertion and checks its signature, if it has one, against the key its KeyInfo names.</summary>
        protected virtual Saml2Assertion ReadAssertion(XmlReader reader)
        {
            if (reader == null) throw new ArgumentNullException("reader");
            reader.MoveToContent();
            // CanReadToken accepts an EncryptedAssertion, but this stub fails on it here with an
            // XmlException, unlike WIF, which decrypts it with the configured service token
            // resolver and reads the inner assertion.
            if (!reader.IsStartElement("Assertion", Namespace)) throw new XmlException("Expected saml:Assertion, found " + reader.Name + ".");
            var doc = new XmlDocument { PreserveWhitespace = true };
            var element = (XmlElement)doc.ReadNode(reader);
            doc.AppendChild(element);

            string id = element.GetAttribute("ID");
            string version = element.GetAttribute("Version");
            if (version != "2.0") throw new XmlException("Unsupported SAML version '" + version + "'.");
            XmlElement issuerElement = Saml2Xml.Child(element, "Issuer", Namespace);
            if (issuerElement == null) throw new XmlException("The assertion has no Issuer.");
            var assertion = new Saml2Assertion(this.ReadIssuer(Saml2Xml.ReaderAt(issuerElement)));
            assertion.Id = new Saml2Id(id);
            assertion.IssueInstant = Saml2Xml.ToDateTime(element.GetAttribute("IssueInstant"));

            XmlElement signature = null;
            foreach (XmlNode node in element.ChildNodes)
            {
                var child = node as XmlElement;
                if (child == null) continue;
                if (child.NamespaceURI == Saml2Xml.DsNamespace && child.LocalName == "Signature")
                {
                    signature = child;
                    continue;
                }
                if (child.NamespaceURI != Namespace) continue;
                switch (child.LocalName)
                {
                    case "Subject": assertion.Subject = this.ReadSubject(Saml2Xml.ReaderAt(child)); break;
                    case "Conditions": assertion.Conditions = this.ReadConditions(Saml2Xml.ReaderAt(child)); break;
                    case "AttributeStatement": assertion.Statements.Add(this.ReadAttributeStatement(child)); break;
                    case "AuthnStatement": assertion.Statements.Add(ReadAuthenticationStatement(child)); break;
                    case "AuthzDecisionStatement": assertion.Statements.Add(this.ReadAuthorizationDecisionStatement(child)); break;
                }
            }
            if (signature != null) this.VerifySignature(doc, signature, assertion);
            return assertion;
        }

        private void VerifySignature(XmlDocument doc, XmlElement signature, Saml2Assertion assertion)
        {
            XmlElement keyInfo = Saml2Xml.Child(signature, "KeyInfo", Saml2Xml.DsNamespace);
            XmlReader keyReader = keyInfo != null ? Saml2Xml.ReaderAt(keyInfo) : Saml2Xml.ReaderAt(signature);
            SecurityKeyIdentifier ski = this.ReadSigningKeyInfo(keyReader, assertion);
            SecurityKey key = null;
            SecurityToken issuerToken = null;
            var resolver = this.Configuration == null ? null : this.Configuration.IssuerTokenResolver;
            foreach (var clause in ski)
            {
                var raw = clause as X509RawDataKeyIdentifierClause;
                if (raw != null)
                {
                    issuerToken = new X509SecurityToken(new System.Security.Cryptography.X509Certificates.X509Certificate2(raw.GetX509RawData()));
                    key = issuerToken.SecurityKeys[0];
                    break;
                }
                if (resolver != null && resolver.TryResolveToken(clause, out issuerToken))
                {
                    key = issuerToken.SecurityKeys.Count > 0 ? issuerToken.SecurityKeys[0] : null;
                    if (key != null) break;
                }
                if (resolver != null && resolver.TryResolveSecurityKey(clause, out key)) break;
            }
            if (key == null) throw new SecurityTokenException("The key that signed the assertion cannot be resolved.");
            var asymmetric = key as AsymmetricSecurityKey;
            if (asymmetric == null) throw new SecurityTokenException("Only asymmetric keys are accepted for assertion signatures.");

            var signedXml = new Saml2SignedXml(doc);
            signedXml.LoadXml(signature);
            if (signedXml.SignedInfo.References.Count != 1 || ((System.Security.Cryptography.Xml.Reference)signedXml.SignedInfo.References[0]).Uri != "#" + assertion.Id.Value)
            {
                throw new Microsoft.IdentityModel.Protocols.XmlSignature.SignatureVerificationFailedException("The signature does not cover the assertion.");
            }
            var algorithm = asymmetric.GetAsymmetricAlgorithm(signedXml.SignedInfo.SignatureMethod, false);
            if (!signedXml.CheckSignature(algorithm))
            {
                throw new Microsoft.IdentityModel.Protocols.XmlSignature.SignatureVerificationFailedException("The signature of the assertion is not valid.");
            }
            string digest = ((System.Security.Cryptography.Xml.Reference)signedXml.SignedInfo.References[0]).DigestMethod;
            assertion.SigningCredentials = new SigningCredentials(key, signedXml.SignedInfo.SignatureMethod, digest, ski);
            assertion.SigningToken = issuerToken;
        }

        protected virtual Saml2NameIdentifier ReadIssuer(XmlReader reader)
        {
            return this.ReadNameIDType(reader);
        }

        /// <summary>Reads any element of the NameIDType (Issuer, NameID, ...): attributes and text.</summary>
        protected virtual Saml2NameIdentifier ReadNameIDType(XmlReader reader)
        {
            if (reader == null) throw new ArgumentNullException("reader");
            reader.MoveToContent();
            string format = reader.GetAttribute("Format");
            var nameId = new Saml2NameIdentifier("_") { NameQualifier = reader.GetAttribute("NameQualifier"), SPNameQualifier = reader.GetAttribute("SPNameQualifier"), SPProvidedId = reader.GetAttribute("SPProvidedID") };
            if (!string.IsNullOrEmpty(format)) nameId.Format = new Uri(format);
            nameId.Value = reader.ReadElementContentAsString();
            if (string.IsNullOrEmpty(nameId.Value)) throw new XmlException("A name identifier has no value.");
            return nameId;
        }

        protected virtual Saml2NameIdentifier ReadEncryptedId(XmlReader reader)
        {
            // Every encrypted name identifier throws in this stub, unlike WIF, which decrypts it
            // using the service token resolver.
            throw new NotSupportedException("Encrypted name identifiers need a handler that knows the decryption keys.");
        }

        /// <summary>Reads the NameID or EncryptedID child of the given parent element.</summary>
        protected virtual Saml2NameIdentifier ReadSubjectID(XmlReader reader, string parentElement)
        {
            if (reader == null) throw new ArgumentNullException("reader");
            reader.MoveToContent();
            if (reader.IsStartElement("NameID", Namespace)) return this.ReadNameIDType(reader);
            if (reader.IsStartElement("EncryptedID", Namespace)) return this.ReadEncryptedId(reader);
            throw new XmlException("Expected a NameID or EncryptedID in " + parentElement + ", found " + reader.Name + ".");
        }

        protected virtual Saml2Subject ReadSubject(XmlReader reader)
        {
            var element = Saml2Xml.Element(reader, "Subject", Namespace);
            var subject = new Saml2Subject();
            foreach (XmlNode node in element.ChildNodes)
            {
                var child = node as XmlElement;
                if (child == null || child.NamespaceURI != Namespace) continue;
                if (child.LocalName == "NameID" || child.LocalName == "EncryptedID")
                {
                    subject.NameId = this.ReadSubjectID(Saml2Xml.ReaderAt(child), "Subject");
                }
                else if (child.LocalName == "SubjectConfirmation")
                {
                    subject.SubjectConfirmations.Add(this.ReadSubjectConfirmation(child));
                }
            }
            return subject;
        }

        private Saml2SubjectConfirmation ReadSubjectConfirmation(XmlElement element)
        {
            var confirmation = new Saml2SubjectConfirmation(new Uri(element.GetAttribute("Method")));
            foreach (XmlNode node in element.ChildNodes)
            {
                var child = node as XmlElement;
                if (child == null || child.NamespaceURI != Namespace) continue;
                if (child.LocalName == "NameID" || child.LocalName == "EncryptedID")
                {
                    confirmation.NameIdentifier = this.ReadSubjectID(Saml2Xml.ReaderAt(child), "SubjectConfirmation");
                }
                else if (child.LocalName == "SubjectConfirmationData")
                {
                    var data = new Saml2SubjectConfirmationData();
                    if (child.HasAttribute("NotBefore")) data.NotBefore = Saml2Xml.ToDateTime(child.GetAttribute("NotBefore"));
                    if (child.HasAttribute("NotOnOrAfter")) data.NotOnOrAfter = Saml2Xml.ToDateTime(child.GetAttribute("NotOnOrAfter"));
                    if (child.HasAttribute("Recipient")) data.Recipient = new Uri(child.GetAttribute("Recipient"));
                    if (child.HasAttribute("InResponseTo")) data.InResponseTo = new Saml2Id(child.GetAttribute("InResponseTo"));
                    if (child.HasAttribute("Address")) data.Address = child.GetAttribute("Address");
                    foreach (XmlNode keyNode in child.ChildNodes)
                    {
                        var keyInfo = keyNode as XmlElement;
                        if (keyInfo != null && keyInfo.LocalName == "KeyInfo" && keyInfo.NamespaceURI == Saml2Xml.DsNamespace)
                        {
                            data.KeyIdentifiers.Add(this.ReadKeyInfo(keyInfo));
                        }
                    }
                    confirmation.SubjectConfirmationData = data;
                }
            }
            return confirmation;
        }

        protected virtual Saml2Conditions ReadConditions(XmlReader reader)
        {
            var element = Saml2Xml.Element(reader, "Conditions", Namespace);
            var conditions = new Saml2Conditions();
            if (element.HasAttribute("NotBefore")) conditions.NotBefore = Saml2Xml.ToDateTime(element.GetAttribute("NotBefore"));
            if (element.HasAttribute("NotOnOrAfter")) conditions.NotOnOrAfter = Saml2Xml.ToDateTime(element.GetAttribute("NotOnOrAfter"));
            foreach (XmlNode node in element.ChildNodes)
            {
                var child = node as XmlElement;
                if (child == null || child.NamespaceURI != Namespace) continue;
                switch (child.LocalName)
                {
                    case "AudienceRestriction":
                        {
                            var restriction = new Saml2AudienceRestriction();
                            foreach (XmlNode a in child.ChildNodes)
                            {
                                var audience = a as XmlElement;
                                if (audience != null && audience.LocalName == "Audience") restriction.Audiences.Add(new Uri(audience.InnerText.Trim(), UriKind.RelativeOrAbsolute));
                            }
                            conditions.AudienceRestrictions.Add(restriction);
                            break;
                        }
                    case "OneTimeUse":
                        conditions.OneTimeUse = true;
                        break;
                    case "ProxyRestriction":
                        {
                            var proxy = new Saml2ProxyRestriction();
                            if (child.HasAttribute("Count")) proxy.Count = XmlConvert.ToInt32(child.GetAttribute("Count"));
                            foreach (XmlNode a in child.ChildNodes)
                            {
                                var audience = a as XmlElement;
                                if (audience != null && audience.LocalName == "Audience") proxy.Audiences.Add(new Uri(audience.InnerText.Trim(), UriKind.RelativeOrAbsolute));
                            }
                            conditions.ProxyRestriction = proxy;
                            break;
                        }
                }
            }
            return conditions;
        }

        private Saml2AttributeStatement ReadAttributeStatement(XmlElement element)
        {
            var statement = new Saml2AttributeStatement();
            foreach (XmlNode node in element.ChildNodes)
            {
                var child = node as XmlElement;
                if (child != null && child.NamespaceURI == Namespace && child.LocalName == "Attribute") statement.Attributes.Add(this.ReadAttribute(Saml2Xml.ReaderAt(child)));
            }
            return statement;
        }

        protected virtual Saml2Attribute ReadAttribute(XmlReader reader)
        {
            var element = Saml2Xml.Element(reader, "Attribute", Namespace);
            var attribute = new Saml2Attribute(element.GetAttribute("Name"));
            if (element.HasAttribute("NameFormat")) attribute.NameFormat = new Uri(element.GetAttribute("NameFormat"));
            if (element.HasAttribute("FriendlyName")) attribute.FriendlyName = element.GetAttribute("FriendlyName");
            string originalIssuer = element.GetAttribute("OriginalIssuer", Saml2Xml.ClaimsNamespace);
            if (!string.IsNullOrEmpty(originalIssuer)) attribute.OriginalIssuer = originalIssuer;
            foreach (XmlNode node in element.ChildNodes)
            {
                var child = node as XmlElement;
                if (child == null || child.NamespaceURI != Namespace || child.LocalName != "AttributeValue") continue;
                if (child.GetAttribute("nil", Saml2Xml.XsiNamespace) == "true") attribute.Values.Add(null);
                else attribute.Values.Add(this.ReadAttributeValue(Saml2Xml.ReaderAt(child), attribute));
            }
            return attribute;
        }

        protected virtual string ReadAttributeValue(XmlReader reader, Saml2Attribute attribute)
        {
            reader.MoveToContent();
            return reader.ReadElementContentAsString();
        }

        private static Saml2AuthenticationStatement ReadAuthenticationStatement(XmlElement element)
        {
            var context = new Saml2AuthenticationContext();
            Saml2SubjectLocality locality = null;
            foreach (XmlNode node in element.ChildNodes)
            {
                var child = node as XmlElement;
                if (child == null || child.NamespaceURI != Namespace) continue;
                if (child.LocalName == "SubjectLocality")
                {
                    locality = new Saml2SubjectLocality(child.HasAttribute("Address") ? child.GetAttribute("Address") : null, child.HasAttribute("DNSName") ? child.GetAttribute("DNSName") : null);
                }
                else if (child.LocalName == "AuthnContext")
                {
                    foreach (XmlNode n in child.ChildNodes)
                    {
                        var c = n as XmlElement;
                        if (c == null) continue;
                        if (c.LocalName == "AuthnContextClassRef") context.ClassReference = new Uri(c.InnerText.Trim(), UriKind.RelativeOrAbsolute);
                        else if (c.LocalName == "AuthnContextDeclRef") context.DeclarationReference = new Uri(c.InnerText.Trim(), UriKind.RelativeOrAbsolute);
                        else if (c.LocalName == "AuthenticatingAuthority") context.AuthenticatingAuthorities.Add(new Uri(c.InnerText.Trim(), UriKind.RelativeOrAbsolute));
                    }
                }
            }
            var statement = new Saml2AuthenticationStatement(context, Saml2Xml.ToDateTime(element.GetAttribute("AuthnInstant")));
            if (element.HasAttribute("SessionIndex")) statement.SessionIndex = element.GetAttribute("SessionIndex");
            if (element.HasAttribute("SessionNotOnOrAfter")) statement.SessionNotOnOrAfter = Saml2Xml.ToDateTime(element.GetAttribute("SessionNotOnOrAfter"));
            statement.SubjectLocality = locality;
            return statement;
        }

        private Saml2AuthorizationDecisionStatement ReadAuthorizationDecisionStatement(XmlElement element)
        {
            var statement = new Saml2AuthorizationDecisionStatement(new Uri(element.GetAttribute("Resource"), UriKind.RelativeOrAbsolute), element.GetAttribute("Decision"));
            foreach (XmlNode node in element.ChildNodes)
            {
                var child = node as XmlElement;
                if (child == null || child.NamespaceURI != Namespace) continue;
                if (child.LocalName == "Action") statement.Actions.Add(this.ReadAction(Saml2Xml.ReaderAt(child)));
                else if (child.LocalName == "Evidence") statement.Evidence = this.ReadEvidence(Saml2Xml.ReaderAt(child));
            }
            return statement;
        }

        protected virtual Saml2Action ReadAction(XmlReader reader)
        {
            var element = Saml2Xml.Element(reader, "Action", Namespace);
            return new Saml2Action(element.InnerText.Trim(), new Uri(element.GetAttribute("Namespace"), UriKind.RelativeOrAbsolute));
        }

        protected virtual Saml2Evidence ReadEvidence(XmlReader reader)
        {
            var element = Saml2Xml.Element(reader, "Evidence", Namespace);
            var evidence = new Saml2Evidence();
            foreach (XmlNode node in element.ChildNodes)
            {
                var child = node as XmlElement;
                if (child == null || child.NamespaceURI != Namespace) continue;
                switch (child.LocalName)
                {
                    case "AssertionIDRef": evidence.AssertionIdReferences.Add(new Saml2Id(child.InnerText.Trim())); break;
                    case "AssertionURIRef": evidence.AssertionUriReferences.Add(new Uri(child.InnerText.Trim(), UriKind.RelativeOrAbsolute)); break;
                    case "Assertion": evidence.Assertions.Add(this.ReadAssertion(Saml2Xml.ReaderAt(child))); break;
                }
            }
            return evidence;
        }

        /// <summary>
        /// The key identifier of a signature's ds:KeyInfo: certificates are read directly, other content by the KeyInfo serializer;
        /// without a KeyInfo the key is named by the assertion (its issuer).
        /// </summary>
        protected virtual SecurityKeyIdentifier ReadSigningKeyInfo(XmlReader reader, Saml2Assertion assertion)
        {
            if (reader == null) throw new ArgumentNullException("reader");
            reader.MoveToContent();
            if (!reader.IsStartElement("KeyInfo", Saml2Xml.DsNamespace))
            {
                return new SecurityKeyIdentifier(new Saml2SecurityKeyIdentifierClause(assertion));
            }
            var doc = new XmlDocument { PreserveWhitespace = true };
            return this.ReadKeyInfo((XmlElement)doc.ReadNode(reader));
        }

        private SecurityKeyIdentifier ReadKeyInfo(XmlElement keyInfo)
        {
            var ski = new SecurityKeyIdentifier();
            foreach (XmlElement data in keyInfo.GetElementsByTagName("X509Certificate", Saml2Xml.DsNamespace))
            {
                ski.Add(new X509RawDataKeyIdentifierClause(Convert.FromBase64String(data.InnerText.Trim())));
            }
            if (ski.Count == 0)
            {
                var dictionaryReader = XmlDictionaryReader.CreateDictionaryReader(Saml2Xml.ReaderAt(keyInfo));
                if (this.KeyInfoSerializer.CanReadKeyIdentifier(dictionaryReader)) return this.KeyInfoSerializer.ReadKeyIdentifier(dictionaryReader);
                throw new XmlException("The KeyInfo names no key this handler can read.");
            }
            return ski;
        }

        /// <summary>Writes the assertion; with signing credentials it is signed (enveloped, exclusive c14n) and the signature put after the Issuer.</summary>
        protected virtual void WriteAssertion(XmlWriter writer, Saml2Assertion data)
        {
            if (writer == null) throw new ArgumentNullException("writer");
            if (data == null) throw new ArgumentNullException("data");
            var doc = new XmlDocument { PreserveWhitespace = true };
            using (var w = doc.CreateNavigator().AppendChild())
            {
                w.WriteStartElement("saml", "Assertion", Namespace);
                w.WriteAttributeString("ID", data.Id.Value);
                w.WriteAttributeString("IssueInstant", Saml2Xml.ToString(data.IssueInstant));
                w.WriteAttributeString("Version", data.Version);
                this.WriteIssuer(w, data.Issuer);
                if (data.Subject != null) this.WriteSubject(w, data.Subject);
                if (data.Conditions != null) this.WriteConditions(w, data.Conditions);
                foreach (var statement in data.Statements) this.WriteStatement(w, statement);
                w.WriteEndElement();
            }
            // EncryptingCredentials on the assertion or on its name identifiers are never used in
            // this stub, so the assertion is always written unencrypted, unlike WIF, which writes
            // an EncryptedAssertion or EncryptedID when they are set.
            if (data.SigningCredentials != null)
            {
                XmlElement issuer = Saml2Xml.Child(doc.DocumentElement, "Issuer", Namespace);
                XmlElement signature = Saml2Xml.Sign(doc, data.Id.Value, data.SigningCredentials);
                doc.DocumentElement.InsertAfter(signature, issuer);
            }
            doc.DocumentElement.WriteTo(writer);
        }

        protected virtual void WriteIssuer(XmlWriter writer, Saml2NameIdentifier data)
        {
            writer.WriteStartElement("saml", "Issuer", Namespace);
            WriteNameIDType(writer, data);
            writer.WriteEndElement();
        }

        protected virtual void WriteNameID(XmlWriter writer, Saml2NameIdentifier data)
        {
            writer.WriteStartElement("saml", "NameID", Namespace);
            WriteNameIDType(writer, data);
            writer.WriteEndElement();
        }

        private static void WriteNameIDType(XmlWriter writer, Saml2NameIdentifier data)
        {
            if (data.Format != null) writer.WriteAttributeString("Format", data.Format.AbsoluteUri);
            if (data.NameQualifier != null) writer.WriteAttributeString("NameQualifier", data.NameQualifier);
            if (data.SPNameQualifier != null) writer.WriteAttributeString("SPNameQualifier", data.SPNameQualifier);
            if (data.SPProvidedId != null) writer.WriteAttributeString("SPProvidedID", data.SPProvidedId);
            writer.WriteString(data.Value);
        }

        protected virtual void WriteSubject(XmlWriter writer, Saml2Subject data)
        {
            writer.WriteStartElement("saml", "Subject", Namespace);
            if (data.NameId != null) this.WriteNameID(writer, data.NameId);
            foreach (var confirmation in data.SubjectConfirmations)
            {
                writer.WriteStartElement("saml", "SubjectConfirmation", Namespace);
                writer.WriteAttributeString("Method", confirmation.Method.OriginalString);
                if (confirmation.NameIdentifier != null) this.WriteNameID(writer, confirmation.NameIdentifier);
                var d = confirmation.SubjectConfirmationData;
                if (d != null)
                {
                    writer.WriteStartElement("saml", "SubjectConfirmationData", Namespace);
                    if (d.Address != null) writer.WriteAttributeString("Address", d.Address);
                    if (d.InResponseTo != null) writer.WriteAttributeString("InResponseTo", d.InResponseTo.Value);
                    if (d.NotBefore.HasValue) writer.WriteAttributeString("NotBefore", Saml2Xml.ToString(d.NotBefore.Value));
                    if (d.NotOnOrAfter.HasValue) writer.WriteAttributeString("NotOnOrAfter", Saml2Xml.ToString(d.NotOnOrAfter.Value));
                    if (d.Recipient != null) writer.WriteAttributeString("Recipient", d.Recipient.OriginalString);
                    if (d.KeyIdentifiers.Count > 0) writer.WriteAttributeString("xsi", "type", Saml2Xml.XsiNamespace, "saml:KeyInfoConfirmationDataType");
                    foreach (var ski in d.KeyIdentifiers) this.KeyInfoSerializer.WriteKeyIdentifier(writer, ski);
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }

        protected virtual void WriteConditions(XmlWriter writer, Saml2Conditions data)
        {
            writer.WriteStartElement("saml", "Conditions", Namespace);
            if (data.NotBefore.HasValue) writer.WriteAttributeString("NotBefore", Saml2Xml.ToString(data.NotBefore.Value));
            if (data.NotOnOrAfter.HasValue) writer.WriteAttributeString("NotOnOrAfter", Saml2Xml.ToString(data.NotOnOrAfter.Value));
            foreach (var restriction in data.AudienceRestrictions)
            {
                writer.WriteStartElement("saml", "AudienceRestriction", Namespace);
                foreach (var audience in restriction.Audiences) writer.WriteElementString("saml", "Audience", Namespace, audience.OriginalString);
                writer.WriteEndElement();
            }
            if (data.OneTimeUse)
            {
                writer.WriteStartElement("saml", "OneTimeUse", Namespace);
                writer.WriteEndElement();
            }
            if (data.ProxyRestriction != null)
            {
                writer.WriteStartElement("saml", "ProxyRestriction", Namespace);
                if (data.ProxyRestriction.Count.HasValue) writer.WriteAttributeString("Count", XmlConvert.ToString(data.ProxyRestriction.Count.Value));
                foreach (var audience in data.ProxyRestriction.Audiences) writer.WriteElementString("saml", "Audience", Namespace, audience.OriginalString);
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }

        private void WriteStatement(XmlWriter writer, Saml2Statement statement)
        {
            var attributes = statement as Saml2AttributeStatement;
            if (attributes != null)
            {
                writer.WriteStartElement("saml", "AttributeStatement", Namespace);
                foreach (var attribute in attributes.Attributes) this.WriteAttribute(writer, attribute);
                writer.WriteEndElement();
                return;
            }
            var authn = statement as Saml2AuthenticationStatement;
            if (authn != null)
            {
                writer.WriteStartElement("saml", "AuthnStatement", Namespace);
                writer.WriteAttributeString("AuthnInstant", Saml2Xml.ToString(authn.AuthenticationInstant));
                if (authn.SessionIndex != null) writer.WriteAttributeString("SessionIndex", authn.SessionIndex);
                if (authn.SessionNotOnOrAfter.HasValue) writer.WriteAttributeString("SessionNotOnOrAfter", Saml2Xml.ToString(authn.SessionNotOnOrAfter.Value));
                if (authn.SubjectLocality != null)
                {
                    writer.WriteStartElement("saml", "SubjectLocality", Namespace);
                    if (authn.SubjectLocality.Address != null) writer.WriteAttributeString("Address", authn.SubjectLocality.Address);
                    if (authn.SubjectLocality.DnsName != null) writer.WriteAttributeString("DNSName", authn.SubjectLocality.DnsName);
                    writer.WriteEndElement();
                }
                writer.WriteStartElement("saml", "AuthnContext", Namespace);
                if (authn.AuthenticationContext.ClassReference != null) writer.WriteElementString("saml", "AuthnContextClassRef", Namespace, authn.AuthenticationContext.ClassReference.OriginalString);
                if (authn.AuthenticationContext.DeclarationReference != null) writer.WriteElementString("saml", "AuthnContextDeclRef", Namespace, authn.AuthenticationContext.DeclarationReference.OriginalString);
                foreach (var authority in authn.AuthenticationContext.AuthenticatingAuthorities) writer.WriteElementString("saml", "AuthenticatingAuthority", Namespace, authority.OriginalString);
                writer.WriteEndElement();
                writer.WriteEndElement();
                return;
            }
            var authz = statement as Saml2AuthorizationDecisionStatement;
            if (authz != null)
            {
                writer.WriteStartElement("saml", "AuthzDecisionStatement", Namespace);
                writer.WriteAttributeString("Decision", authz.Decision);
                writer.WriteAttributeString("Resource", authz.Resource.OriginalString);
                foreach (var action in authz.Actions) this.WriteAction(writer, action);
                if (authz.Evidence != null) this.WriteEvidence(writer, authz.Evidence);
                writer.WriteEndElement();
                return;
            }
            throw new NotSupportedException("The statement type " + statement.GetType() + " cannot be written.");
        }

        protected virtual void WriteAttribute(XmlWriter writer, Saml2Attribute data)
        {
            writer.WriteStartElement("saml", "Attribute", Namespace);
            writer.WriteAttributeString("Name", data.Name);
            if (data.NameFormat != null) writer.WriteAttributeString("NameFormat", data.NameFormat.AbsoluteUri);
            if (data.FriendlyName != null) writer.WriteAttributeString("FriendlyName", data.FriendlyName);
            if (data.OriginalIssuer != null) writer.WriteAttributeString("a", "OriginalIssuer", Saml2Xml.ClaimsNamespace, data.OriginalIssuer);
            foreach (var value in data.Values)
            {
                writer.WriteStartElement("saml", "AttributeValue", Namespace);
                if (value == null) writer.WriteAttributeString("xsi", "nil", Saml2Xml.XsiNamespace, "true");
                else writer.WriteString(value);
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }

        protected virtual void WriteAction(XmlWriter writer, Saml2Action data)
        {
            writer.WriteStartElement("saml", "Action", Namespace);
            writer.WriteAttributeString("Namespace", data.Namespace.OriginalString);
            writer.WriteString(data.Value);
            writer.WriteEndElement();
        }

        protected virtual void WriteEvidence(XmlWriter writer, Saml2Evidence data)
        {
            writer.WriteStartElement("saml", "Evidence", Namespace);
            foreach (var id in data.AssertionIdReferences) writer.WriteElementString("saml", "AssertionIDRef", Namespace, id.Value);
            foreach (var uri in data.AssertionUriReferences) writer.WriteElementString("saml", "AssertionURIRef", Namespace, uri.OriginalString);
            foreach (var assertion in data.Assertions) this.WriteAssertion(writer, assertion);
            writer.WriteEndElement();
        }
    }
}
