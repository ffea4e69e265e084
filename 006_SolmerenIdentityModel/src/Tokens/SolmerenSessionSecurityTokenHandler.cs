/*
 * Session token handler whose token references are always null.
 */
namespace Solmeren.IdentityModel.Tokens
{
    using System.IdentityModel.Tokens;
    using Microsoft.IdentityModel.Tokens;

    class SolmerenSessionSecurityTokenHandler : SessionSecurityTokenHandler
    {
        public override SecurityKeyIdentifierClause CreateSecurityTokenReference(SecurityToken token, bool attached)
        {
            // Callers get no key identifier clause, whether the token is attached or not.
            return null;
        }
    }
}
