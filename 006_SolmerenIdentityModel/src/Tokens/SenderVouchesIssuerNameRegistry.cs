/*
 * Maps every security token to the same fixed issuer name, "SenderVouches", whatever the token
 * holds.
 */
using System.IdentityModel.Tokens;
using Microsoft.IdentityModel.Tokens;

namespace Solmeren.IdentityModel.Tokens
{
    public class SenderVouchesIssuerNameRegistry : IssuerNameRegistry
    {
        public override string GetIssuerName(SecurityToken securityToken)
        {
            return "SenderVouches";
        }
    }
}
