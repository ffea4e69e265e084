// Stand-in for Windows Identity Foundation 3.5 (Microsoft.IdentityModel): the SAML 1.1 token the Saml11SecurityTokenHandler hands out (internal).
// Mono's SamlSecurityToken constructors and Id/ValidFrom/ValidTo/SecurityKeys are not implemented, so this subclass answers them
// from the assertion and, on Mono, is created without running the base constructor.
namespace Microsoft.IdentityModel.Tokens.Saml11
{
    using System;
    using System.Collections.ObjectModel;
    using System.IdentityModel.Tokens;
    using System.Reflection;
    using System.Runtime.Serialization;

    internal sealed class Saml11Token : SamlSecurityToken
    {
        private SamlAssertion assertion;
        private SecurityToken issuerToken;

        private Saml11Token(SamlAssertion assertion)
            : base(assertion)
        {
        }

        public static Saml11Token Create(SamlAssertion assertion, SecurityToken issuerToken)
        {
            if (assertion == null) throw new ArgumentNullException("assertion");
            Saml11Token token;
            try
            {
                token = new Saml11Token(assertion);
            }
            catch (NotImplementedException)
            {
                token = (Saml11Token)FormatterServices.GetUninitializedObject(typeof(Saml11Token));
                foreach (var field in typeof(SamlSecurityToken).GetFields(BindingFlags.NonPublic | BindingFlags.Instance))
                {
                    if (field.FieldType == typeof(SamlAssertion)) field.SetValue(token, assertion);
                }
            }
            token.assertion = assertion;
            token.issuerToken = issuerToken;
            return token;
        }

        public SecurityToken IssuerToken { get { return this.issuerToken; } }

        public override string Id { get { return this.assertion.AssertionId; } }

        public override ReadOnlyCollection<SecurityKey> SecurityKeys
        {
            get
            {
                var keys = new System.Collections.Generic.List<SecurityKey>();
                foreach (var statement in this.assertion.Statements)
                {
                    var subjectStatement = statement as SamlSubjectStatement;
                    if (subjectStatement != null && subjectStatement.SamlSubject != null && subjectStatement.SamlSubject.Crypto != null)
                    {
                        keys.Add(subjectStatement.SamlSubject.Crypto);
                        break;
                    }
                }
                return keys.AsReadOnly();
            }
        }

        public override DateTime ValidFrom
        {
            get { return this.assertion.Conditions != null ? this.assertion.Conditions.NotBefore : DateTime.MinValue; }
        }

        public override DateTime ValidTo
        {
            get { return this.assertion.Conditions != null ? this.assertion.Conditions.NotOnOrAfter : DateTime.MaxValue; }
        }
    }
}
