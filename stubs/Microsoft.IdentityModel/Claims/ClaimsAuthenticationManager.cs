// Stand-in for Windows Identity Foundation 3.5 (Microsoft.IdentityModel): ClaimsAuthenticationManager, the hook that may
// change the principal a relying party builds from a validated token.
namespace Microsoft.IdentityModel.Claims
{
    public class ClaimsAuthenticationManager
    {
        /// <summary>The principal to sign in for the resource; by default the incoming one.</summary>
        public virtual IClaimsPrincipal Authenticate(string resourceName, IClaimsPrincipal incomingPrincipal)
        {
            return incomingPrincipal;
        }
    }
}
