/*
 * Identifies a key by a realm URI; the SAML2 handler builds one from an assertion's issuer in
 * place of SAML2 key clauses.
 */
namespace Solmeren.IdentityModel.Tokens
{
    using System;
    using System.Diagnostics.Contracts;
    using System.IdentityModel.Tokens;

    public class SolmerenSecurityKeyIdentifierClause : SecurityKeyIdentifierClause
    {
        public SolmerenSecurityKeyIdentifierClause(Uri realm)
            : base("SolmerenSecurityKeyIdentifierClause")
        {
            // A null realm is rejected with ArgumentNullException.
            Contract.Requires<ArgumentNullException>(realm != null);
            this.Realm = realm;
        }

        public Uri Realm { get; private set; }
    }
}
