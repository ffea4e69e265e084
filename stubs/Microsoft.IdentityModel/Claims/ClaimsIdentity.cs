// Stand-in for Windows Identity Foundation 3.5 (Microsoft.IdentityModel): IClaimsIdentity, ClaimsIdentity, ClaimsIdentityCollection.
namespace Microsoft.IdentityModel.Claims
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.IdentityModel.Tokens;
    using System.Security.Principal;

    public interface IClaimsIdentity : IIdentity
    {
        ClaimCollection Claims { get; }
        IClaimsIdentity Actor { get; set; }
        SecurityToken BootstrapToken { get; set; }
        string Label { get; set; }
        string NameClaimType { get; set; }
        string RoleClaimType { get; set; }
        IClaimsIdentity Copy();

        void AddClaim(Claim claim);
    }

    public class ClaimsIdentity : IClaimsIdentity
    {
        public const string DefaultIssuer = "LOCAL AUTHORITY";
        public const string DefaultNameClaimType = ClaimTypes.Name;
        public const string DefaultRoleClaimType = ClaimTypes.Role;

        private readonly ClaimCollection claims;
        private string authenticationType;

        public ClaimsIdentity()
            : this((IEnumerable<Claim>)null, null)
        {
        }

        public ClaimsIdentity(string authenticationType)
            : this((IEnumerable<Claim>)null, authenticationType)
        {
        }

        public ClaimsIdentity(IEnumerable<Claim> claims)
            : this(claims, null)
        {
        }

        public ClaimsIdentity(IEnumerable<Claim> claims, string authenticationType)
        {
            this.claims = new ClaimCollection(this);
            this.authenticationType = authenticationType;
            this.NameClaimType = DefaultNameClaimType;
            this.RoleClaimType = DefaultRoleClaimType;
            if (claims != null) this.claims.AddRange(claims);
        }

        /// <summary>Copies the name and authentication type of a plain identity, or the whole of a claims identity.</summary>
        public ClaimsIdentity(IIdentity identity)
            : this((IEnumerable<Claim>)null, identity == null ? null : identity.AuthenticationType)
        {
            if (identity == null) throw new ArgumentNullException("identity");
            var ci = identity as IClaimsIdentity;
            if (ci != null)
            {
                foreach (var c in ci.Claims) this.claims.Add(c.Copy());
                this.Actor = ci.Actor;
                this.BootstrapToken = ci.BootstrapToken;
                this.Label = ci.Label;
                this.NameClaimType = ci.NameClaimType;
                this.RoleClaimType = ci.RoleClaimType;
            }
            else if (identity.IsAuthenticated && !string.IsNullOrEmpty(identity.Name))
            {
                this.claims.Add(new Claim(this.NameClaimType, identity.Name));
            }
        }

        public string AuthenticationType { get { return this.authenticationType; } }

        public bool IsAuthenticated { get { return !string.IsNullOrEmpty(this.authenticationType); } }

        public string Name
        {
            get
            {
                foreach (var c in this.claims)
                {
                    if (string.Equals(c.ClaimType, this.NameClaimType, StringComparison.Ordinal)) return c.Value;
                }
                return null;
            }
        }

        public ClaimCollection Claims { get { return this.claims; } }
        public IClaimsIdentity Actor { get; set; }
        public SecurityToken BootstrapToken { get; set; }
        public string Label { get; set; }
        public string NameClaimType { get; set; }
        public string RoleClaimType { get; set; }

        public virtual IClaimsIdentity Copy()
        {
            return new ClaimsIdentity((IIdentity)this);
        }

        public void AddClaim(Claim claim)
        {
            this.claims.Add(claim);
        }
    }

    public class ClaimsIdentityCollection : Collection<IClaimsIdentity>
    {
        public ClaimsIdentityCollection()
        {
        }

        public ClaimsIdentityCollection(IEnumerable<IClaimsIdentity> identities)
        {
            if (identities == null) throw new ArgumentNullException("identities");
            foreach (var i in identities) this.Add(i);
        }

        public void AddRange(IEnumerable<IClaimsIdentity> identities)
        {
            foreach (var i in identities) this.Add(i);
        }

        public ClaimsIdentityCollection Copy()
        {
            var c = new ClaimsIdentityCollection();
            foreach (var i in this) c.Add(i.Copy());
            return c;
        }
    }
}
