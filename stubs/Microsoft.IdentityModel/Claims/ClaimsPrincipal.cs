// Stand-in for Windows Identity Foundation 3.5 (Microsoft.IdentityModel): IClaimsPrincipal, ClaimsPrincipal, WindowsClaimsPrincipal.
namespace Microsoft.IdentityModel.Claims
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Security.Principal;

    public interface IClaimsPrincipal : IPrincipal
    {
        ClaimsIdentityCollection Identities { get; }
        IClaimsPrincipal Copy();

        IEnumerable<Claim> FindAll(Predicate<Claim> match);
    }

    public class ClaimsPrincipal : IClaimsPrincipal
    {
        private readonly ClaimsIdentityCollection identities;

        public ClaimsPrincipal()
        {
            this.identities = new ClaimsIdentityCollection();
        }

        public ClaimsPrincipal(IEnumerable<IClaimsIdentity> identities)
        {
            if (identities == null) throw new ArgumentNullException("identities");
            this.identities = new ClaimsIdentityCollection(identities);
        }

        public ClaimsPrincipal(IIdentity identity)
            : this()
        {
            if (identity == null) throw new ArgumentNullException("identity");
            this.identities.Add(identity as IClaimsIdentity ?? new ClaimsIdentity(identity));
        }

        public ClaimsPrincipal(IPrincipal principal)
            : this()
        {
            if (principal == null) throw new ArgumentNullException("principal");
            var cp = principal as IClaimsPrincipal;
            if (cp != null)
            {
                foreach (var i in cp.Identities) this.identities.Add(i);
            }
            else if (principal.Identity != null)
            {
                this.identities.Add(principal.Identity as IClaimsIdentity ?? new ClaimsIdentity(principal.Identity));
            }
        }

        public ClaimsIdentityCollection Identities { get { return this.identities; } }

        public IIdentity Identity { get { return this.identities.Count > 0 ? this.identities[0] : null; } }

        public bool IsInRole(string role)
        {
            return this.identities.Any(i => i.Claims.Any(c => string.Equals(c.ClaimType, i.RoleClaimType, StringComparison.Ordinal) && string.Equals(c.Value, role, StringComparison.Ordinal)));
        }

        public virtual IClaimsPrincipal Copy()
        {
            return new ClaimsPrincipal(this.identities.Copy());
        }

        /// <summary>The claims of all identities that match.</summary>
        public IEnumerable<Claim> FindAll(Predicate<Claim> match)
        {
            if (match == null) throw new ArgumentNullException("match");
            foreach (var identity in this.identities)
            {
                foreach (var claim in identity.Claims)
                {
                    if (match(claim)) yield return claim;
                }
            }
        }

        public static IClaimsPrincipal CreateFromIdentity(IIdentity identity)
        {
            if (identity == null) throw new ArgumentNullException("identity");
            var wi = identity as WindowsIdentity;
            if (wi != null) return WindowsClaimsPrincipal.CreateFromWindowsIdentity(wi);
            return new ClaimsPrincipal(identity);
        }

        public static IClaimsPrincipal CreateFromIdentities(ClaimsIdentityCollection identities)
        {
            return new ClaimsPrincipal(identities);
        }

    }

    public class WindowsClaimsPrincipal : ClaimsPrincipal
    {
        public WindowsClaimsPrincipal(WindowsIdentity identity)
            : base(ToClaimsIdentity(identity))
        {
        }

        public static WindowsClaimsPrincipal CreateFromWindowsIdentity(WindowsIdentity identity)
        {
            return new WindowsClaimsPrincipal(identity);
        }

        /// <summary>
        /// This stub adds only a Name claim, and only when the account has a name. WIF instead
        /// builds a WindowsClaimsIdentity from the Windows token, and that identity also carries
        /// the account's SID and group claims.
        /// </summary>
        private static IIdentity ToClaimsIdentity(WindowsIdentity identity)
        {
            if (identity == null) throw new ArgumentNullException("identity");
            var ci = new ClaimsIdentity(identity.AuthenticationType);
            if (!string.IsNullOrEmpty(identity.Name))
            {
                ci.Claims.Add(new Claim(ClaimTypes.Name, identity.Name));
            }
            return ci;
        }
    }
}
