// Stand-in for Windows Identity Foundation 3.5 (Microsoft.IdentityModel): Saml11Assertion (a SAML 1.1 assertion that remembers the token that signed it)
// and Saml11SecurityKeyIdentifierClause (a key named by an assertion's issuer).
namespace Microsoft.IdentityModel.Tokens.Saml11
{
    using System;
    using System.Collections.Generic;
    using System.IdentityModel.Tokens;

    public class Saml11Assertion : SamlAssertion
    {
        public Saml11Assertion(string assertionId, string issuer, DateTime issueInstant, SamlConditions samlConditions, SamlAdvice samlAdvice, IEnumerable<SamlStatement> samlStatements)
            : base(assertionId, issuer, issueInstant, samlConditions, samlAdvice, samlStatements)
        {
        }

        public SecurityToken IssuerToken { get; set; }
    }

    public class Saml11SecurityKeyIdentifierClause : SecurityKeyIdentifierClause
    {
        public Saml11SecurityKeyIdentifierClause(SamlAssertion assertion)
            : base(typeof(Saml11SecurityKeyIdentifierClause).ToString())
        {
            if (assertion == null) throw new ArgumentNullException("assertion");
            this.Assertion = assertion;
        }

        public SamlAssertion Assertion { get; private set; }
    }
}
