using System;
using System.Diagnostics.Contracts;
using Microsoft.IdentityModel.Claims;
using Microsoft.IdentityModel.Protocols.WSTrust;
using Microsoft.IdentityModel.SecurityTokenService;

namespace Solmeren.IdentityModel.Service.SecurityTokenService
{
    /// <summary>
    /// This class can be used to implement a claims provider that pass-through claims
    /// </summary>
    public class DefaultClaimsProvider : ClaimsProviderBase
    {
        /// <summary>
        /// Gets the claims.
        /// </summary>
        public override IClaimsIdentity GetClaims(IClaimsPrincipal principal, RequestSecurityToken request, Scope scope)
        {
            Contract.Requires<ArgumentNullException>(principal != null, "principal");
            Contract.Requires(principal.Identities != null);
            Contract.Ensures(Contract.Result<IClaimsIdentity>() != null);

            // Only principal.Identity is wrapped. Other entries in principal.Identities, the
            // request and the scope do not affect the output.
            IClaimsIdentity output = new ClaimsIdentity(principal.Identity);
            return output;
        }
    }
}
