// Stand-in for Windows Identity Foundation 3.5 (Microsoft.IdentityModel): Saml11SecurityTokenHandler over the SAML 1.1 classes of System.IdentityModel.
// Tokens are created, read and written (signed via System.Security.Cryptography.Xml), turned into claims and validated here.
namespace Microsoft.IdentityModel.Tokens.Saml11
{
    using System;
    using System.Collections.Generic;
    using System.IdentityModel.Selectors;
    using System.IdentityModel.Tokens;
    using System.ServiceModel.Security;
    using System.Xml;
    using Microsoft.IdentityModel.Claims;
    using Microsoft.IdentityModel.Protocols.WSTrust;

    public class Saml11SecurityTokenHandler : SamlTokenHandlerBase
    {
        internal const string Namespace = "urn:oasis:names:tc:SAML:1.0:assertion";
        private const string BearerMethod = "urn:oasis:names:tc:SAML:1.0:cm:bearer";
        private const string HolderOfKeyMethod = "urn:oasis:names:tc:SAML:1.0:cm:holder-of-key";

        public Saml11SecurityTokenHandler()
            : this(new SamlSecurityTokenRequirement())
        {
        }

        public Saml11SecurityTokenHandler(SamlSecurityTokenRequirement samlSecurityTokenRequirement)
            : base(samlSecurityTokenRequirement)
        {
        }

        public Saml11SecurityTokenHandler(XmlNodeList customConfigElements)
            : base(customConfigElements)
        {
        }

        public override Type TokenType { get { return typeof(SamlSecurityToken); } }

        public override string[] GetTokenTypeIdentifiers()
        {
            return new[] { "urn:oasis:names:tc:SAML:1.0:assertion", "http://docs.oasis-open.org/wss/oasis-wss-saml-token-profile-1.1#SAMLV1.1" };
        }

        public override bool CanReadToken(XmlReader reader)
        {
            if (reader == null) throw new ArgumentNullException("reader");
            return reader.IsStartElement("Assertion", Namespace);
        }

        public override bool CanWriteToken { get { return true; } }

        public override bool CanValidateToken { get { return true; } }

        // ---- token creation ----

        public override SecurityToken CreateToken(SecurityTokenDescriptor tokenDescriptor)
        {
            if (tokenDescriptor == null) throw new ArgumentNullException("tokenDescriptor");
            if (string.IsNullOrEmpty(tokenDescriptor.TokenIssuerName)) throw new InvalidOperationException("The token descriptor names no issuer.");
            SamlConditions conditions = this.CreateConditions(tokenDescriptor.Lifetime, tokenDescriptor.AppliesToAddress, tokenDescriptor);
            var statements = this.CreateStatements(tokenDescriptor);
            var assertion = new Saml11Assertion("_" + Guid.NewGuid().ToString(), tokenDescriptor.TokenIssuerName, DateTime.UtcNow, conditions, null, statements);
            assertion.SigningCredentials = tokenDescriptor.SigningCredentials;
            SecurityToken token = Saml11Token.Create(assertion, null);
            if (tokenDescriptor.EncryptingCredentials != null) token = new EncryptedSecurityToken(token, tokenDescriptor.EncryptingCredentials);
            return token;
        }

        /// <summary>The subject is the name identifier claim; bearer confirmation without a proof key, holder-of-key with one.</summary>
        protected virtual SamlSubject CreateSamlSubject(SecurityTokenDescriptor tokenDescriptor)
        {
            if (tokenDescriptor == null) throw new ArgumentNullException("tokenDescriptor");
            string name = null, format = null, qualifier = null;
            if (tokenDescriptor.Subject != null)
            {
                foreach (var claim in tokenDescriptor.Subject.Claims)
                {
                    if (claim.ClaimType != ClaimTypes.NameIdentifier) continue;
                    name = claim.Value;
                    claim.Properties.TryGetValue(ClaimProperties.SamlNameIdentifierFormat, out format);
                    claim.Properties.TryGetValue(ClaimProperties.SamlNameIdentifierNameQualifier, out qualifier);
                    break;
                }
            }
            var subject = tokenDescriptor.Proof == null
                ? new SamlSubject(format, qualifier, name, new[] { BearerMethod }, null, null)
                : new SamlSubject(format, qualifier, name, new[] { HolderOfKeyMethod }, null, tokenDescriptor.Proof.KeyIdentifier);
            return subject;
        }

        protected virtual SamlConditions CreateConditions(Lifetime tokenLifetime, string relyingPartyAddress, SecurityTokenDescriptor tokenDescriptor)
        {
            DateTime notBefore = tokenLifetime != null && tokenLifetime.Created.HasValue ? tokenLifetime.Created.Value : DateTime.UtcNow;
            DateTime notOnOrAfter = tokenLifetime != null && tokenLifetime.Expires.HasValue ? tokenLifetime.Expires.Value : DateTime.MaxValue;
            var conditions = new SamlConditions(notBefore, notOnOrAfter);
            if (!string.IsNullOrEmpty(relyingPartyAddress))
            {
                conditions.Conditions.Add(new SamlAudienceRestrictionCondition(new[] { new Uri(relyingPartyAddress) }));
            }
            return conditions;
        }

        /// <summary>An attribute statement for the subject's claims, and an authentication statement when the subject names its method.</summary>
        protected virtual IList<SamlStatement> CreateStatements(SecurityTokenDescriptor tokenDescriptor)
        {
            var statements = new List<SamlStatement>();
            var attributes = new List<SamlAttribute>();
            string method = null;
            string instant = null;
            if (tokenDescriptor.Subject != null)
            {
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
                    int slash = claim.ClaimType.LastIndexOf('/');
                    if (slash <= 0 || slash == claim.ClaimType.Length - 1) throw new InvalidOperationException("The claim type '" + claim.ClaimType + "' cannot be split into a SAML 1.1 attribute namespace and name.");
                    // Each claim becomes its own attribute with a single value. The WIF handler
                    // gathers the values of claims that share a type into one attribute.
                    attributes.Add(new SamlAttribute(claim.ClaimType.Substring(0, slash), claim.ClaimType.Substring(slash + 1), new[] { claim.Value }));
                }
            }
            if (attributes.Count > 0) statements.Add(new SamlAttributeStatement(this.CreateSamlSubject(tokenDescriptor), attributes));
            if (method != null)
            {
                DateTime when = instant == null ? DateTime.UtcNow : XmlConvert.ToDateTime(instant, XmlDateTimeSerializationMode.Utc);
                var info = tokenDescriptor.AuthenticationInfo;
                // The authentication method claim value is written unchanged. The WIF handler
                // first maps its own authentication method URIs to the SAML 1.1 ones.
                statements.Add(new SamlAuthenticationStatement(this.CreateSamlSubject(tokenDescriptor), method, when, info == null ? null : info.DnsName, info == null ? null : info.Address, null));
            }
            if (statements.Count == 0) statements.Add(new SamlAttributeStatement(this.CreateSamlSubject(tokenDescriptor), attributes));
            return statements;
        }

        public override SecurityKeyIdentifierClause CreateSecurityTokenReference(SecurityToken token, bool attached)
        {
            if (token == null) throw new ArgumentNullException("token");
            var samlToken = token as SamlSecurityToken;
            return new SamlAssertionKeyIdentifierClause(samlToken != null ? samlToken.Assertion.AssertionId : token.Id);
        }

        // ---- claims and validation ----

        protected virtual IClaimsIdentity CreateClaims(SamlSecurityToken samlSecurityToken)
        {
            if (samlSecurityToken == null) throw new ArgumentNullException("samlSecurityToken");
            var assertion = samlSecurityToken.Assertion;
            var registry = this.Configuration == null ? null : this.Configuration.IssuerNameRegistry;
            if (registry == null) throw new InvalidOperationException("No issuer name registry is configured.");
            var issuerToken = samlSecurityToken is Saml11Token ? ((Saml11Token)samlSecurityToken).IssuerToken : samlSecurityToken;
            string issuer = registry.GetIssuerName(issuerToken, assertion.Issuer);
            if (string.IsNullOrEmpty(issuer)) throw new SecurityTokenException("The issuer of the token is not trusted.");
            var identity = new ClaimsIdentity("Federation") { NameClaimType = this.SamlSecurityTokenRequirement.NameClaimType, RoleClaimType = this.SamlSecurityTokenRequirement.RoleClaimType };
            bool subjectDone = false;
            foreach (var statement in assertion.Statements)
            {
                var subjectStatement = statement as SamlSubjectStatement;
                if (subjectStatement != null && !subjectDone && subjectStatement.SamlSubject != null && !string.IsNullOrEmpty(subjectStatement.SamlSubject.Name))
                {
                    var claim = new Claim(ClaimTypes.NameIdentifier, subjectStatement.SamlSubject.Name, ClaimValueTypes.String, issuer);
                    if (subjectStatement.SamlSubject.NameFormat != null) claim.Properties[ClaimProperties.SamlNameIdentifierFormat] = subjectStatement.SamlSubject.NameFormat;
                    if (subjectStatement.SamlSubject.NameQualifier != null) claim.Properties[ClaimProperties.SamlNameIdentifierNameQualifier] = subjectStatement.SamlSubject.NameQualifier;
                    identity.Claims.Add(claim);
                    subjectDone = true;
                }
                var attributes = statement as SamlAttributeStatement;
                if (attributes != null)
                {
                    foreach (var attribute in attributes.Attributes)
                    {
                        foreach (var value in attribute.AttributeValues)
                        {
                            identity.Claims.Add(new Claim(attribute.Namespace + "/" + attribute.Name, value, ClaimValueTypes.String, issuer));
                        }
                    }
                }
                var authn = statement as SamlAuthenticationStatement;
                if (authn != null)
                {
                    // The SAML authentication method is taken over as it stands. The WIF handler
                    // maps known SAML 1.1 method URIs back to its own authentication method
                    // values.
                    identity.Claims.Add(new Claim(ClaimTypes.AuthenticationMethod, authn.AuthenticationMethod, ClaimValueTypes.String, issuer));
                    identity.Claims.Add(new Claim(ClaimTypes.AuthenticationInstant, XmlConvert.ToString(authn.AuthenticationInstant.ToUniversalTime(), "yyyy-MM-ddTHH:mm:ss.fffZ"), ClaimValueTypes.DateTime, issuer));
                }
            }
            return identity;
        }

        public override ClaimsIdentityCollection ValidateToken(SecurityToken token)
        {
            var samlToken = token as SamlSecurityToken;
            if (samlToken == null) throw new ArgumentException("The token is not a SamlSecurityToken.", "token");
            if (this.Configuration == null) throw new InvalidOperationException("The handler has no configuration.");
            // This stub does not itself reject an assertion that carries no signature. The WIF
            // handler throws when the assertion has no signing token.
            this.ValidateConditions(samlToken.Assertion.Conditions, this.SamlSecurityTokenRequirement.ShouldEnforceAudienceRestriction(this.Configuration.AudienceRestriction.AudienceMode, samlToken));
            IClaimsIdentity identity = this.CreateClaims(samlToken);
            if (this.Configuration.DetectReplayedTokens) this.DetectReplayedTokens(samlToken);
            if (this.Configuration.SaveBootstrapTokens) identity.BootstrapToken = token;
            return new ClaimsIdentityCollection(new IClaimsIdentity[] { identity });
        }

        protected virtual void ValidateConditions(SamlConditions conditions, bool enforceAudienceRestriction)
        {
            TimeSpan skew = this.Configuration == null ? SecurityTokenHandlerConfiguration.DefaultMaxClockSkew : this.Configuration.MaxClockSkew;
            DateTime now = DateTime.UtcNow;
            var audiences = new List<Uri>();
            if (conditions != null)
            {
                if (conditions.NotBefore != DateTime.MinValue && conditions.NotBefore - skew > now) throw new SecurityTokenNotYetValidException("The token is not yet valid.");
                if (conditions.NotOnOrAfter != DateTime.MaxValue && conditions.NotOnOrAfter + skew <= now) throw new SecurityTokenExpiredException("The token has expired.");
                foreach (var condition in conditions.Conditions)
                {
                    var audience = condition as SamlAudienceRestrictionCondition;
                    if (audience != null) audiences.AddRange(audience.Audiences);
                }
            }
            if (enforceAudienceRestriction)
            {
                this.SamlSecurityTokenRequirement.ValidateAudienceRestriction(this.Configuration.AudienceRestriction.AllowedAudienceUris, audiences);
            }
        }

        // ---- XML ----

        public override SecurityToken ReadToken(XmlReader reader)
        {
            SecurityToken issuerToken;
            SamlAssertion assertion = this.ReadAssertion(reader, out issuerToken);
            return Saml11Token.Create(assertion, issuerToken);
        }

        public override void WriteToken(XmlWriter writer, SecurityToken token)
        {
            if (writer == null) throw new ArgumentNullException("writer");
            var samlToken = token as SamlSecurityToken;
            if (samlToken == null) throw new ArgumentException("The token is not a SamlSecurityToken.", "token");
            this.WriteAssertion(writer, samlToken.Assertion);
        }

        /// <summary>Reads an assertion and checks its signature, if it has one, against the key its KeyInfo names.</summary>
        private SamlAssertion ReadAssertion(XmlReader reader, out SecurityToken issuerToken)
        {
            issuerToken = null;
            if (reader == null) throw new ArgumentNullException("reader");
            reader.MoveToContent();
            if (!reader.IsStartElement("Assertion", Namespace)) throw new XmlException("Expected saml:Assertion, found " + reader.Name + ".");
            var doc = new XmlDocument { PreserveWhitespace = true };
            var element = (XmlElement)doc.ReadNode(reader);
            doc.AppendChild(element);
            if (element.GetAttribute("MajorVersion") != "1" || element.GetAttribute("MinorVersion") != "1") throw new XmlException("Only SAML 1.1 assertions are read.");

            SamlConditions conditions = null;
            SamlAdvice advice = null;
            var statements = new List<SamlStatement>();
            XmlElement signature = null;
            foreach (XmlNode node in element.ChildNodes)
            {
                var child = node as XmlElement;
                if (child == null) continue;
                if (child.LocalName == "Signature" && child.NamespaceURI == Saml2.Saml2Xml.DsNamespace)
                {
                    signature = child;
                    continue;
                }
                if (child.NamespaceURI != Namespace) continue;
                switch (child.LocalName)
                {
                    case "Conditions": conditions = ReadConditions(child); break;
                    case "Advice": advice = this.ReadAdvice(child); break;
                    default: statements.Add(this.ReadStatement(Saml2.Saml2Xml.ReaderAt(child))); break;
                }
            }
            var assertion = new Saml11Assertion(element.GetAttribute("AssertionID"), element.GetAttribute("Issuer"), Saml2.Saml2Xml.ToDateTime(element.GetAttribute("IssueInstant")), conditions, advice, statements);
            if (signature != null)
            {
                issuerToken = this.VerifySignature(doc, signature, assertion);
                assertion.IssuerToken = issuerToken;
            }
            return assertion;
        }

        private SecurityToken VerifySignature(XmlDocument doc, XmlElement signature, SamlAssertion assertion)
        {
            XmlElement keyInfo = Saml2.Saml2Xml.Child(signature, "KeyInfo", Saml2.Saml2Xml.DsNamespace);
            SecurityKeyIdentifier ski = this.ReadSigningKeyInfo(keyInfo != null ? Saml2.Saml2Xml.ReaderAt(keyInfo) : Saml2.Saml2Xml.ReaderAt(signature), assertion);
            SecurityToken issuerToken = null;
            SecurityKey key = null;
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
                if (resolver != null && resolver.TryResolveToken(clause, out issuerToken) && issuerToken.SecurityKeys.Count > 0)
                {
                    key = issuerToken.SecurityKeys[0];
                    break;
                }
                if (resolver != null && resolver.TryResolveSecurityKey(clause, out key)) break;
            }
            var asymmetric = key as AsymmetricSecurityKey;
            if (asymmetric == null) throw new SecurityTokenException("The key that signed the assertion cannot be resolved.");
            var signedXml = new Saml2.Saml2SignedXml(doc);
            signedXml.LoadXml(signature);
            if (signedXml.SignedInfo.References.Count != 1 || ((System.Security.Cryptography.Xml.Reference)signedXml.SignedInfo.References[0]).Uri != "#" + assertion.AssertionId)
            {
                throw new Microsoft.IdentityModel.Protocols.XmlSignature.SignatureVerificationFailedException("The signature does not cover the assertion.");
            }
            if (!signedXml.CheckSignature(asymmetric.GetAsymmetricAlgorithm(signedXml.SignedInfo.SignatureMethod, false)))
            {
                throw new Microsoft.IdentityModel.Protocols.XmlSignature.SignatureVerificationFailedException("The signature of the assertion is not valid.");
            }
            string digest = ((System.Security.Cryptography.Xml.Reference)signedXml.SignedInfo.References[0]).DigestMethod;
            assertion.SigningCredentials = new SigningCredentials(key, signedXml.SignedInfo.SignatureMethod, digest, ski);
            return issuerToken;
        }

        private static SamlConditions ReadConditions(XmlElement element)
        {
            DateTime notBefore = element.HasAttribute("NotBefore") ? Saml2.Saml2Xml.ToDateTime(element.GetAttribute("NotBefore")) : DateTime.MinValue;
            DateTime notOnOrAfter = element.HasAttribute("NotOnOrAfter") ? Saml2.Saml2Xml.ToDateTime(element.GetAttribute("NotOnOrAfter")) : DateTime.MaxValue;
            var conditions = new List<SamlCondition>();
            foreach (XmlNode node in element.ChildNodes)
            {
                var child = node as XmlElement;
                if (child == null || child.NamespaceURI != Namespace) continue;
                if (child.LocalName == "AudienceRestrictionCondition")
                {
                    var audiences = new List<Uri>();
                    foreach (XmlNode a in child.ChildNodes)
                    {
                        var audience = a as XmlElement;
                        if (audience != null && audience.LocalName == "Audience") audiences.Add(new Uri(audience.InnerText.Trim(), UriKind.RelativeOrAbsolute));
                    }
                    conditions.Add(new SamlAudienceRestrictionCondition(audiences));
                }
                else if (child.LocalName == "DoNotCacheCondition")
                {
                    conditions.Add(new SamlDoNotCacheCondition());
                }
            }
            return new SamlConditions(notBefore, notOnOrAfter, conditions);
        }

        private SamlAdvice ReadAdvice(XmlElement element)
        {
            var references = new List<string>();
            var assertions = new List<SamlAssertion>();
            foreach (XmlNode node in element.ChildNodes)
            {
                var child = node as XmlElement;
                if (child == null || child.NamespaceURI != Namespace) continue;
                if (child.LocalName == "AssertionIDReference") references.Add(child.InnerText.Trim());
                else if (child.LocalName == "Assertion")
                {
                    SecurityToken ignored;
                    assertions.Add(this.ReadAssertion(Saml2.Saml2Xml.ReaderAt(child), out ignored));
                }
            }
            return new SamlAdvice(references, assertions);
        }

        protected virtual SamlStatement ReadStatement(XmlReader reader)
        {
            if (reader == null) throw new ArgumentNullException("reader");
            reader.MoveToContent();
            if (reader.IsStartElement("AttributeStatement", Namespace))
            {
                var element = Saml2.Saml2Xml.Element(reader, "AttributeStatement", Namespace);
                SamlSubject subject = null;
                var attributes = new List<SamlAttribute>();
                foreach (XmlNode node in element.ChildNodes)
                {
                    var child = node as XmlElement;
                    if (child == null || child.NamespaceURI != Namespace) continue;
                    if (child.LocalName == "Subject") subject = this.ReadSubject(Saml2.Saml2Xml.ReaderAt(child));
                    else if (child.LocalName == "Attribute") attributes.Add(this.ReadAttribute(Saml2.Saml2Xml.ReaderAt(child)));
                }
                return new SamlAttributeStatement(subject, attributes);
            }
            if (reader.IsStartElement("AuthenticationStatement", Namespace))
            {
                var element = Saml2.Saml2Xml.Element(reader, "AuthenticationStatement", Namespace);
                SamlSubject subject = null;
                string ip = null;
                string dns = null;
                foreach (XmlNode node in element.ChildNodes)
                {
                    var child = node as XmlElement;
                    if (child == null || child.NamespaceURI != Namespace) continue;
                    if (child.LocalName == "Subject") subject = this.ReadSubject(Saml2.Saml2Xml.ReaderAt(child));
                    else if (child.LocalName == "SubjectLocality")
                    {
                        if (child.HasAttribute("IPAddress")) ip = child.GetAttribute("IPAddress");
                        if (child.HasAttribute("DNSAddress")) dns = child.GetAttribute("DNSAddress");
                    }
                }
                return new SamlAuthenticationStatement(subject, element.GetAttribute("AuthenticationMethod"), Saml2.Saml2Xml.ToDateTime(element.GetAttribute("AuthenticationInstant")), dns, ip, null);
            }
            if (reader.IsStartElement("AuthorizationDecisionStatement", Namespace))
            {
                var element = Saml2.Saml2Xml.Element(reader, "AuthorizationDecisionStatement", Namespace);
                SamlSubject subject = null;
                SamlEvidence evidence = null;
                var actions = new List<SamlAction>();
                foreach (XmlNode node in element.ChildNodes)
                {
                    var child = node as XmlElement;
                    if (child == null || child.NamespaceURI != Namespace) continue;
                    if (child.LocalName == "Subject") subject = this.ReadSubject(Saml2.Saml2Xml.ReaderAt(child));
                    else if (child.LocalName == "Action") actions.Add(this.ReadAction(Saml2.Saml2Xml.ReaderAt(child)));
                    else if (child.LocalName == "Evidence") evidence = this.ReadEvidence(Saml2.Saml2Xml.ReaderAt(child));
                }
                var decision = (SamlAccessDecision)Enum.Parse(typeof(SamlAccessDecision), element.GetAttribute("Decision"));
                return new SamlAuthorizationDecisionStatement(subject, element.GetAttribute("Resource"), decision, actions, evidence);
            }
            throw new XmlException("The SAML 1.1 statement '" + reader.Name + "' is not known.");
        }

        protected virtual SamlSubject ReadSubject(XmlReader reader)
        {
            var element = Saml2.Saml2Xml.Element(reader, "Subject", Namespace);
            string name = null, format = null, qualifier = null, confirmationData = null;
            var methods = new List<string>();
            SecurityKeyIdentifier keyIdentifier = null;
            foreach (XmlNode node in element.ChildNodes)
            {
                var child = node as XmlElement;
                if (child == null || child.NamespaceURI != Namespace) continue;
                if (child.LocalName == "NameIdentifier")
                {
                    if (child.HasAttribute("Format")) format = child.GetAttribute("Format");
                    if (child.HasAttribute("NameQualifier")) qualifier = child.GetAttribute("NameQualifier");
                    name = child.InnerText.Trim();
                }
                else if (child.LocalName == "SubjectConfirmation")
                {
                    foreach (XmlNode n in child.ChildNodes)
                    {
                        var c = n as XmlElement;
                        if (c == null) continue;
                        if (c.LocalName == "ConfirmationMethod" && c.NamespaceURI == Namespace) methods.Add(c.InnerText.Trim());
                        else if (c.LocalName == "SubjectConfirmationData" && c.NamespaceURI == Namespace) confirmationData = c.InnerText;
                        else if (c.LocalName == "KeyInfo" && c.NamespaceURI == Saml2.Saml2Xml.DsNamespace)
                        {
                            keyIdentifier = this.KeyInfoSerializer.ReadKeyIdentifier(XmlDictionaryReader.CreateDictionaryReader(Saml2.Saml2Xml.ReaderAt(c)));
                        }
                    }
                }
            }
            return methods.Count > 0 ? new SamlSubject(format, qualifier, name, methods, confirmationData, keyIdentifier) : new SamlSubject(format, qualifier, name);
        }

        protected virtual SamlAttribute ReadAttribute(XmlReader reader)
        {
            var element = Saml2.Saml2Xml.Element(reader, "Attribute", Namespace);
            var attribute = new SamlAttribute { Namespace = element.GetAttribute("AttributeNamespace"), Name = element.GetAttribute("AttributeName") };
            foreach (XmlNode node in element.ChildNodes)
            {
                var child = node as XmlElement;
                if (child != null && child.NamespaceURI == Namespace && child.LocalName == "AttributeValue") attribute.AttributeValues.Add(this.ReadAttributeValue(Saml2.Saml2Xml.ReaderAt(child), attribute));
            }
            return attribute;
        }

        protected virtual string ReadAttributeValue(XmlReader reader, SamlAttribute attribute)
        {
            reader.MoveToContent();
            return reader.ReadElementContentAsString();
        }

        protected virtual SamlAction ReadAction(XmlReader reader)
        {
            var element = Saml2.Saml2Xml.Element(reader, "Action", Namespace);
            return element.HasAttribute("Namespace") ? new SamlAction(element.InnerText.Trim(), element.GetAttribute("Namespace")) : new SamlAction(element.InnerText.Trim());
        }

        protected virtual SamlEvidence ReadEvidence(XmlReader reader)
        {
            var element = Saml2.Saml2Xml.Element(reader, "Evidence", Namespace);
            var references = new List<string>();
            var assertions = new List<SamlAssertion>();
            foreach (XmlNode node in element.ChildNodes)
            {
                var child = node as XmlElement;
                if (child == null || child.NamespaceURI != Namespace) continue;
                if (child.LocalName == "AssertionIDReference") references.Add(child.InnerText.Trim());
                else if (child.LocalName == "Assertion")
                {
                    SecurityToken ignored;
                    assertions.Add(this.ReadAssertion(Saml2.Saml2Xml.ReaderAt(child), out ignored));
                }
            }
            return new SamlEvidence(references, assertions);
        }

        /// <summary>The key identifier of the signature's ds:KeyInfo (certificates read directly), or, without one, a clause naming the assertion.</summary>
        protected virtual SecurityKeyIdentifier ReadSigningKeyInfo(XmlReader reader, SamlAssertion assertion)
        {
            if (reader == null) throw new ArgumentNullException("reader");
            reader.MoveToContent();
            if (!reader.IsStartElement("KeyInfo", Saml2.Saml2Xml.DsNamespace)) return new SecurityKeyIdentifier(new Saml11SecurityKeyIdentifierClause(assertion));
            var element = Saml2.Saml2Xml.Element(reader, "KeyInfo", Saml2.Saml2Xml.DsNamespace);
            var ski = new SecurityKeyIdentifier();
            foreach (XmlElement data in element.GetElementsByTagName("X509Certificate", Saml2.Saml2Xml.DsNamespace))
            {
                ski.Add(new X509RawDataKeyIdentifierClause(Convert.FromBase64String(data.InnerText.Trim())));
            }
            if (ski.Count > 0) return ski;
            return this.KeyInfoSerializer.ReadKeyIdentifier(XmlDictionaryReader.CreateDictionaryReader(Saml2.Saml2Xml.ReaderAt(element)));
        }

        /// <summary>Writes the assertion; with signing credentials it is signed (enveloped, exclusive c14n), the signature last.</summary>
        protected virtual void WriteAssertion(XmlWriter writer, SamlAssertion assertion)
        {
            if (writer == null) throw new ArgumentNullException("writer");
            if (assertion == null) throw new ArgumentNullException("assertion");
            var doc = new XmlDocument { PreserveWhitespace = true };
            using (var w = doc.CreateNavigator().AppendChild())
            {
                w.WriteStartElement("saml", "Assertion", Namespace);
                w.WriteAttributeString("MajorVersion", "1");
                w.WriteAttributeString("MinorVersion", "1");
                w.WriteAttributeString("AssertionID", assertion.AssertionId);
                w.WriteAttributeString("Issuer", assertion.Issuer);
                w.WriteAttributeString("IssueInstant", Saml2.Saml2Xml.ToString(assertion.IssueInstant));
                if (assertion.Conditions != null) WriteConditions(w, assertion.Conditions);
                if (assertion.Advice != null)
                {
                    w.WriteStartElement("saml", "Advice", Namespace);
                    foreach (var reference in assertion.Advice.AssertionIdReferences) w.WriteElementString("saml", "AssertionIDReference", Namespace, reference);
                    foreach (var inner in assertion.Advice.Assertions) this.WriteAssertion(w, inner);
                    w.WriteEndElement();
                }
                foreach (var statement in assertion.Statements) this.WriteStatement(w, statement);
                w.WriteEndElement();
            }
            if (assertion.SigningCredentials != null)
            {
                doc.DocumentElement.AppendChild(Saml2.Saml2Xml.Sign(doc, assertion.AssertionId, assertion.SigningCredentials));
            }
            doc.DocumentElement.WriteTo(writer);
        }

        private static void WriteConditions(XmlWriter writer, SamlConditions conditions)
        {
            writer.WriteStartElement("saml", "Conditions", Namespace);
            if (conditions.NotBefore != DateTime.MinValue) writer.WriteAttributeString("NotBefore", Saml2.Saml2Xml.ToString(conditions.NotBefore));
            if (conditions.NotOnOrAfter != DateTime.MaxValue) writer.WriteAttributeString("NotOnOrAfter", Saml2.Saml2Xml.ToString(conditions.NotOnOrAfter));
            foreach (var condition in conditions.Conditions)
            {
                var audience = condition as SamlAudienceRestrictionCondition;
                if (audience != null)
                {
                    writer.WriteStartElement("saml", "AudienceRestrictionCondition", Namespace);
                    foreach (var uri in audience.Audiences) writer.WriteElementString("saml", "Audience", Namespace, uri.OriginalString);
                    writer.WriteEndElement();
                }
                else if (condition is SamlDoNotCacheCondition)
                {
                    writer.WriteStartElement("saml", "DoNotCacheCondition", Namespace);
                    writer.WriteEndElement();
                }
            }
            writer.WriteEndElement();
        }

        protected virtual void WriteStatement(XmlWriter writer, SamlStatement statement)
        {
            if (writer == null) throw new ArgumentNullException("writer");
            var attributes = statement as SamlAttributeStatement;
            if (attributes != null)
            {
                writer.WriteStartElement("saml", "AttributeStatement", Namespace);
                this.WriteSubject(writer, attributes.SamlSubject);
                foreach (var attribute in attributes.Attributes) this.WriteAttribute(writer, attribute);
                writer.WriteEndElement();
                return;
            }
            var authn = statement as SamlAuthenticationStatement;
            if (authn != null)
            {
                writer.WriteStartElement("saml", "AuthenticationStatement", Namespace);
                writer.WriteAttributeString("AuthenticationMethod", authn.AuthenticationMethod);
                writer.WriteAttributeString("AuthenticationInstant", Saml2.Saml2Xml.ToString(authn.AuthenticationInstant));
                this.WriteSubject(writer, authn.SamlSubject);
                if (authn.IPAddress != null || authn.DnsAddress != null)
                {
                    writer.WriteStartElement("saml", "SubjectLocality", Namespace);
                    if (authn.IPAddress != null) writer.WriteAttributeString("IPAddress", authn.IPAddress);
                    if (authn.DnsAddress != null) writer.WriteAttributeString("DNSAddress", authn.DnsAddress);
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
                return;
            }
            var authz = statement as SamlAuthorizationDecisionStatement;
            if (authz != null)
            {
                writer.WriteStartElement("saml", "AuthorizationDecisionStatement", Namespace);
                writer.WriteAttributeString("Decision", authz.AccessDecision.ToString());
                writer.WriteAttributeString("Resource", authz.Resource);
                this.WriteSubject(writer, authz.SamlSubject);
                foreach (var action in authz.SamlActions) this.WriteAction(writer, action);
                if (authz.Evidence != null) this.WriteEvidence(writer, authz.Evidence);
                writer.WriteEndElement();
                return;
            }
            throw new NotSupportedException("The statement type " + statement.GetType() + " cannot be written.");
        }

        protected virtual void WriteSubject(XmlWriter writer, SamlSubject subject)
        {
            if (subject == null) throw new ArgumentNullException("subject");
            writer.WriteStartElement("saml", "Subject", Namespace);
            if (!string.IsNullOrEmpty(subject.Name))
            {
                writer.WriteStartElement("saml", "NameIdentifier", Namespace);
                if (!string.IsNullOrEmpty(subject.NameFormat)) writer.WriteAttributeString("Format", subject.NameFormat);
                if (!string.IsNullOrEmpty(subject.NameQualifier)) writer.WriteAttributeString("NameQualifier", subject.NameQualifier);
                writer.WriteString(subject.Name);
                writer.WriteEndElement();
            }
            if (subject.ConfirmationMethods.Count > 0)
            {
                writer.WriteStartElement("saml", "SubjectConfirmation", Namespace);
                foreach (var method in subject.ConfirmationMethods) writer.WriteElementString("saml", "ConfirmationMethod", Namespace, method);
                if (!string.IsNullOrEmpty(subject.SubjectConfirmationData)) writer.WriteElementString("saml", "SubjectConfirmationData", Namespace, subject.SubjectConfirmationData);
                if (subject.KeyIdentifier != null) this.KeyInfoSerializer.WriteKeyIdentifier(writer, subject.KeyIdentifier);
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }

        protected virtual void WriteAttribute(XmlWriter writer, SamlAttribute attribute)
        {
            writer.WriteStartElement("saml", "Attribute", Namespace);
            writer.WriteAttributeString("AttributeName", attribute.Name);
            writer.WriteAttributeString("AttributeNamespace", attribute.Namespace);
            foreach (var value in attribute.AttributeValues) writer.WriteElementString("saml", "AttributeValue", Namespace, value);
            writer.WriteEndElement();
        }

        protected virtual void WriteAction(XmlWriter writer, SamlAction action)
        {
            writer.WriteStartElement("saml", "Action", Namespace);
            if (!string.IsNullOrEmpty(action.Namespace)) writer.WriteAttributeString("Namespace", action.Namespace);
            writer.WriteString(action.Action);
            writer.WriteEndElement();
        }

        protected virtual void WriteEvidence(XmlWriter writer, SamlEvidence evidence)
        {
            writer.WriteStartElement("saml", "Evidence", Namespace);
            foreach (var reference in evidence.AssertionIdReferences) writer.WriteElementString("saml", "AssertionIDReference", Namespace, reference);
            foreach (var assertion in evidence.Assertions) this.WriteAssertion(writer, assertion);
            writer.WriteEndElement();
        }
    }
}
