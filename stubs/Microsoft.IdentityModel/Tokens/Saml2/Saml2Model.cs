// Stand-in for Windows Identity Foundation 3.5 (Microsoft.IdentityModel): the SAML 2.0 assertion object model (Microsoft.IdentityModel.Tokens.Saml2).
namespace Microsoft.IdentityModel.Tokens.Saml2
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.IdentityModel.Tokens;
    using System.Xml;
    using Microsoft.IdentityModel.SecurityTokenService;

    public class Saml2Id
    {
        public Saml2Id()
            : this("_" + Guid.NewGuid().ToString())
        {
        }

        public Saml2Id(string value)
        {
            if (string.IsNullOrEmpty(value)) throw new ArgumentNullException("value");
            // A value that is not an NCName leaves as the XmlException from VerifyNCName in this
            // stub, unlike WIF, which catches it and throws an ArgumentException instead.
            XmlConvert.VerifyNCName(value);
            this.Value = value;
        }

        public string Value { get; private set; }

        public override bool Equals(object obj)
        {
            var other = obj as Saml2Id;
            return other != null && StringComparer.Ordinal.Equals(this.Value, other.Value);
        }

        public override int GetHashCode()
        {
            return this.Value.GetHashCode();
        }

        public override string ToString()
        {
            return this.Value;
        }
    }

    public class Saml2NameIdentifier
    {
        private readonly Collection<EncryptedKeyIdentifierClause> externalEncryptedKeys = new Collection<EncryptedKeyIdentifierClause>();

        public Saml2NameIdentifier(string name)
            : this(name, null)
        {
        }

        public Saml2NameIdentifier(string name, Uri format)
        {
            if (string.IsNullOrEmpty(name)) throw new ArgumentNullException("name");
            this.Value = name;
            this.Format = format;
        }

        public EncryptingCredentials EncryptingCredentials { get; set; }
        public Collection<EncryptedKeyIdentifierClause> ExternalEncryptedKeys { get { return this.externalEncryptedKeys; } }
        /// <summary>
        /// Any Uri is accepted here, relative ones included, unlike WIF, whose setter throws
        /// ArgumentException unless the Uri is absolute.
        /// </summary>
        public Uri Format { get; set; }
        public string NameQualifier { get; set; }
        public string SPNameQualifier { get; set; }
        public string SPProvidedId { get; set; }
        /// <summary>
        /// This setter takes null or an empty string in this stub, unlike WIF, whose setter throws
        /// ArgumentNullException just as the constructor does.
        /// </summary>
        public string Value { get; set; }
    }

    public class Saml2Assertion
    {
        private readonly Collection<EncryptedKeyIdentifierClause> externalEncryptedKeys = new Collection<EncryptedKeyIdentifierClause>();
        private readonly Collection<Saml2Statement> statements = new Collection<Saml2Statement>();

        public Saml2Assertion(Saml2NameIdentifier issuer)
        {
            if (issuer == null) throw new ArgumentNullException("issuer");
            this.Issuer = issuer;
            this.Id = new Saml2Id();
            this.IssueInstant = DateTime.UtcNow;
        }

        public Saml2Conditions Conditions { get; set; }
        public EncryptingCredentials EncryptingCredentials { get; set; }
        public Collection<EncryptedKeyIdentifierClause> ExternalEncryptedKeys { get { return this.externalEncryptedKeys; } }
        /// <summary>
        /// Id and Issuer take null through their setters in this stub, unlike WIF, whose setters
        /// throw ArgumentNullException.
        /// </summary>
        public Saml2Id Id { get; set; }
        /// <summary>
        /// The instant is stored as given in this stub, unlike WIF, whose setter converts it to
        /// UTC.
        /// </summary>
        public DateTime IssueInstant { get; set; }
        public Saml2NameIdentifier Issuer { get; set; }
        public SigningCredentials SigningCredentials { get; set; }
        public Collection<Saml2Statement> Statements { get { return this.statements; } }
        public Saml2Subject Subject { get; set; }
        public string Version { get { return "2.0"; } }

        /// <summary>The token whose key verified the signature, when the assertion was read.</summary>
        internal SecurityToken SigningToken { get; set; }
    }

    public class Saml2Subject
    {
        private readonly Collection<Saml2SubjectConfirmation> confirmations = new Collection<Saml2SubjectConfirmation>();

        public Saml2Subject()
        {
        }

        public Saml2Subject(Saml2NameIdentifier nameId)
        {
            this.NameId = nameId;
        }

        public Saml2Subject(Saml2SubjectConfirmation subjectConfirmation)
        {
            this.confirmations.Add(subjectConfirmation);
        }

        public Saml2NameIdentifier NameId { get; set; }
        public Collection<Saml2SubjectConfirmation> SubjectConfirmations { get { return this.confirmations; } }
    }

    public class Saml2SubjectConfirmation
    {
        public Saml2SubjectConfirmation(Uri method)
            : this(method, null)
        {
        }

        public Saml2SubjectConfirmation(Uri method, Saml2SubjectConfirmationData data)
        {
            if (method == null) throw new ArgumentNullException("method");
            this.Method = method;
            this.SubjectConfirmationData = data;
        }

        public Uri Method { get; set; }
        public Saml2NameIdentifier NameIdentifier { get; set; }
        public Saml2SubjectConfirmationData SubjectConfirmationData { get; set; }
    }

    public class Saml2SubjectConfirmationData
    {
        private readonly Collection<SecurityKeyIdentifier> keyIdentifiers = new Collection<SecurityKeyIdentifier>();

        public string Address { get; set; }
        public Saml2Id InResponseTo { get; set; }
        public Collection<SecurityKeyIdentifier> KeyIdentifiers { get { return this.keyIdentifiers; } }
        public DateTime? NotBefore { get; set; }
        public DateTime? NotOnOrAfter { get; set; }
        public Uri Recipient { get; set; }
    }

    public class Saml2Conditions
    {
        private readonly Collection<Saml2AudienceRestriction> audienceRestrictions = new Collection<Saml2AudienceRestriction>();

        public Collection<Saml2AudienceRestriction> AudienceRestrictions { get { return this.audienceRestrictions; } }
        /// <summary>
        /// Both times are stored as given in this stub, with no UTC conversion and no check that
        /// NotBefore comes before NotOnOrAfter, unlike WIF, whose setters convert to UTC and throw
        /// ArgumentException when the order is wrong.
        /// </summary>
        public DateTime? NotBefore { get; set; }
        public DateTime? NotOnOrAfter { get; set; }
        public bool OneTimeUse { get; set; }
        public Saml2ProxyRestriction ProxyRestriction { get; set; }
    }

    public class Saml2AudienceRestriction
    {
        private readonly Collection<Uri> audiences = new Collection<Uri>();

        public Saml2AudienceRestriction()
        {
        }

        public Saml2AudienceRestriction(Uri audience)
        {
            this.audiences.Add(audience);
        }

        public Saml2AudienceRestriction(IEnumerable<Uri> audiences)
        {
            if (audiences == null) throw new ArgumentNullException("audiences");
            foreach (var a in audiences) this.audiences.Add(a);
        }

        public Collection<Uri> Audiences { get { return this.audiences; } }
    }

    public class Saml2ProxyRestriction
    {
        private readonly Collection<Uri> audiences = new Collection<Uri>();

        public Collection<Uri> Audiences { get { return this.audiences; } }
        /// <summary>
        /// A negative Count is accepted in this stub, unlike WIF, whose setter throws
        /// ArgumentOutOfRangeException for it.
        /// </summary>
        public int? Count { get; set; }
    }

    public abstract class Saml2Statement
    {
    }

    public class Saml2AttributeStatement : Saml2Statement
    {
        private readonly Collection<Saml2Attribute> attributes = new Collection<Saml2Attribute>();

        public Saml2AttributeStatement()
        {
        }

        public Saml2AttributeStatement(Saml2Attribute attribute)
        {
            this.attributes.Add(attribute);
        }

        public Saml2AttributeStatement(IEnumerable<Saml2Attribute> attributes)
        {
            foreach (var a in attributes) this.attributes.Add(a);
        }

        public Collection<Saml2Attribute> Attributes { get { return this.attributes; } }
    }

    public class Saml2Attribute
    {
        private readonly Collection<string> values = new Collection<string>();

        public Saml2Attribute(string name)
        {
            if (string.IsNullOrEmpty(name)) throw new ArgumentNullException("name");
            this.Name = name;
        }

        public Saml2Attribute(string name, string value)
            : this(name)
        {
            this.values.Add(value);
        }

        public Saml2Attribute(string name, IEnumerable<string> values)
            : this(name)
        {
            foreach (var v in values) this.values.Add(v);
        }

        public string FriendlyName { get; set; }
        /// <summary>
        /// The setter accepts null or an empty name in this stub, unlike WIF, which throws
        /// ArgumentNullException.
        /// </summary>
        public string Name { get; set; }
        public Uri NameFormat { get; set; }
        public string OriginalIssuer { get; set; }
        public Collection<string> Values { get { return this.values; } }
    }

    public class Saml2AuthenticationStatement : Saml2Statement
    {
        public Saml2AuthenticationStatement(Saml2AuthenticationContext authenticationContext)
            : this(authenticationContext, DateTime.UtcNow)
        {
        }

        public Saml2AuthenticationStatement(Saml2AuthenticationContext authenticationContext, DateTime authenticationInstant)
        {
            if (authenticationContext == null) throw new ArgumentNullException("authenticationContext");
            this.AuthenticationContext = authenticationContext;
            this.AuthenticationInstant = authenticationInstant.ToUniversalTime();
        }

        public Saml2AuthenticationContext AuthenticationContext { get; set; }
        /// <summary>
        /// Only the constructor converts this time to UTC in this stub, unlike WIF, whose setter
        /// converts it as well.
        /// </summary>
        public DateTime AuthenticationInstant { get; set; }
        public string SessionIndex { get; set; }
        public DateTime? SessionNotOnOrAfter { get; set; }
        public Saml2SubjectLocality SubjectLocality { get; set; }
    }

    public class Saml2AuthenticationContext
    {
        private readonly Collection<Uri> authenticatingAuthorities = new Collection<Uri>();

        public Saml2AuthenticationContext()
        {
        }

        public Saml2AuthenticationContext(Uri classReference)
            : this(classReference, null)
        {
        }

        public Saml2AuthenticationContext(Uri classReference, Uri declarationReference)
        {
            this.ClassReference = classReference;
            this.DeclarationReference = declarationReference;
        }

        public Collection<Uri> AuthenticatingAuthorities { get { return this.authenticatingAuthorities; } }
        public Uri ClassReference { get; set; }
        public Uri DeclarationReference { get; set; }
    }

    public class Saml2SubjectLocality
    {
        public Saml2SubjectLocality()
        {
        }

        public Saml2SubjectLocality(string address, string dnsName)
        {
            this.Address = address;
            this.DnsName = dnsName;
        }

        public string Address { get; set; }
        public string DnsName { get; set; }
    }

    public class Saml2AuthorizationDecisionStatement : Saml2Statement
    {
        private readonly Collection<Saml2Action> actions = new Collection<Saml2Action>();

        public Saml2AuthorizationDecisionStatement(Uri resource, string decision)
        {
            this.Resource = resource;
            this.Decision = decision;
        }

        public Collection<Saml2Action> Actions { get { return this.actions; } }
        public string Decision { get; set; }
        public Saml2Evidence Evidence { get; set; }
        public Uri Resource { get; set; }
    }

    public class Saml2Action
    {
        public Saml2Action(string value, Uri actionNamespace)
        {
            if (string.IsNullOrEmpty(value)) throw new ArgumentNullException("value");
            this.Value = value;
            this.Namespace = actionNamespace;
        }

        public Uri Namespace { get; set; }
        public string Value { get; set; }
    }

    public class Saml2Evidence
    {
        private readonly Collection<Saml2Id> assertionIdReferences = new Collection<Saml2Id>();
        private readonly Collection<Saml2Assertion> assertions = new Collection<Saml2Assertion>();
        private readonly Collection<Uri> assertionUriReferences = new Collection<Uri>();

        public Saml2Evidence()
        {
        }

        public Saml2Evidence(Saml2Assertion assertion)
        {
            this.assertions.Add(assertion);
        }

        public Collection<Saml2Id> AssertionIdReferences { get { return this.assertionIdReferences; } }
        public Collection<Saml2Assertion> Assertions { get { return this.assertions; } }
        public Collection<Uri> AssertionUriReferences { get { return this.assertionUriReferences; } }
    }

    /// <summary>A SAML 2.0 assertion as a security token; its keys are those of the subject confirmation.</summary>
    public class Saml2SecurityToken : SecurityToken
    {
        private readonly Saml2Assertion assertion;
        private readonly ReadOnlyCollection<SecurityKey> keys;

        public Saml2SecurityToken(Saml2Assertion assertion)
            : this(assertion, new ReadOnlyCollection<SecurityKey>(new List<SecurityKey>()), null)
        {
        }

        public Saml2SecurityToken(Saml2Assertion assertion, ReadOnlyCollection<SecurityKey> keys, SecurityToken issuerToken)
        {
            if (assertion == null) throw new ArgumentNullException("assertion");
            if (keys == null) throw new ArgumentNullException("keys");
            this.assertion = assertion;
            this.keys = keys;
            this.IssuerToken = issuerToken;
        }

        public Saml2Assertion Assertion { get { return this.assertion; } }
        public SecurityToken IssuerToken { get; private set; }
        public override string Id { get { return this.assertion.Id.Value; } }
        public override ReadOnlyCollection<SecurityKey> SecurityKeys { get { return this.keys; } }

        public override DateTime ValidFrom
        {
            get { return this.assertion.Conditions != null && this.assertion.Conditions.NotBefore.HasValue ? this.assertion.Conditions.NotBefore.Value : DateTime.MinValue; }
        }

        public override DateTime ValidTo
        {
            get { return this.assertion.Conditions != null && this.assertion.Conditions.NotOnOrAfter.HasValue ? this.assertion.Conditions.NotOnOrAfter.Value : DateTime.MaxValue; }
        }

        public override bool MatchesKeyIdentifierClause(SecurityKeyIdentifierClause keyIdentifierClause)
        {
            var c = keyIdentifierClause as Saml2AssertionKeyIdentifierClause;
            if (c != null) return StringComparer.Ordinal.Equals(c.Id, this.Id);
            return base.MatchesKeyIdentifierClause(keyIdentifierClause);
        }
    }

    /// <summary>A reference to an assertion by its ID.</summary>
    public class Saml2AssertionKeyIdentifierClause : SecurityKeyIdentifierClause
    {
        public Saml2AssertionKeyIdentifierClause(string id)
            : base(null)
        {
            if (string.IsNullOrEmpty(id)) throw new ArgumentNullException("id");
            this.Id = id;
        }

        public new string Id { get; private set; }

        public override bool Matches(SecurityKeyIdentifierClause keyIdentifierClause)
        {
            var c = keyIdentifierClause as Saml2AssertionKeyIdentifierClause;
            return c != null && StringComparer.Ordinal.Equals(c.Id, this.Id);
        }
    }

    /// <summary>A key named by the issuer of an assertion, used where the signature's KeyInfo is absent.</summary>
    public class Saml2SecurityKeyIdentifierClause : SecurityKeyIdentifierClause
    {
        public Saml2SecurityKeyIdentifierClause(Saml2Assertion assertion)
            : base(typeof(Saml2SecurityKeyIdentifierClause).ToString())
        {
            if (assertion == null) throw new ArgumentNullException("assertion");
            this.Assertion = assertion;
        }

        public Saml2Assertion Assertion { get; private set; }
    }
}
