/*
 * Lets callers treat an IPrincipal as an IClaimsPrincipal through one extension method.
 */
namespace Solmeren.IdentityModel.Extensions {
    using Microsoft.IdentityModel.Claims;
    using System.Diagnostics.Contracts;
    using System.Security.Principal;

    public static class IPrincipalExtensions {
        public static IClaimsPrincipal AsClaimsPrincipal(this IPrincipal principal) {
            Contract.Requires(principal != null);
            Contract.Requires(principal is IClaimsPrincipal);
            Contract.Ensures(Contract.Result<IClaimsPrincipal>() != null);

            // If the preconditions are not enforced at runtime, a principal of another type makes
            // this cast return null instead of throwing.
            return principal as IClaimsPrincipal;
        }
    }
}
