// Stand-in for Windows Identity Foundation 3.5 (Microsoft.IdentityModel): Claim, ClaimCollection.
namespace Microsoft.IdentityModel.Claims
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;

    public class Claim
    {
        private readonly Dictionary<string, string> properties = new Dictionary<string, string>();

        public Claim(string claimType, string value)
            : this(claimType, value, ClaimValueTypes.String)
        {
        }

        public Claim(string claimType, string value, string valueType)
            : this(claimType, value, valueType, ClaimsIdentity.DefaultIssuer)
        {
        }

        public Claim(string claimType, string value, string valueType, string issuer)
            : this(claimType, value, valueType, issuer, issuer)
        {
        }

        public Claim(string claimType, string value, string valueType, string issuer, string originalIssuer)
        {
            if (claimType == null) throw new ArgumentNullException("claimType");
            if (value == null) throw new ArgumentNullException("value");
            this.ClaimType = claimType;
            this.Value = value;
            this.ValueType = string.IsNullOrEmpty(valueType) ? ClaimValueTypes.String : valueType;
            this.Issuer = string.IsNullOrEmpty(issuer) ? ClaimsIdentity.DefaultIssuer : issuer;
            this.OriginalIssuer = string.IsNullOrEmpty(originalIssuer) ? this.Issuer : originalIssuer;
        }

        public string ClaimType { get; private set; }
        public string Value { get; private set; }
        public string ValueType { get; private set; }
        public string Issuer { get; private set; }
        public string OriginalIssuer { get; private set; }
        public IDictionary<string, string> Properties { get { return this.properties; } }
        public IClaimsIdentity Subject { get; private set; }

        public virtual Claim Copy()
        {
            var c = new Claim(this.ClaimType, this.Value, this.ValueType, this.Issuer, this.OriginalIssuer);
            foreach (var p in this.properties) c.properties.Add(p.Key, p.Value);
            return c;
        }

        internal void SetSubject(IClaimsIdentity subject)
        {
            this.Subject = subject;
        }

        public override string ToString()
        {
            return this.ClaimType + ": " + this.Value;
        }
    }

    public class ClaimCollection : Collection<Claim>
    {
        private readonly IClaimsIdentity subject;

        public ClaimCollection(IClaimsIdentity subject)
        {
            this.subject = subject;
        }

        public void AddRange(IEnumerable<Claim> claims)
        {
            if (claims == null) throw new ArgumentNullException("claims");
            foreach (var c in claims) this.Add(c);
        }

        protected override void InsertItem(int index, Claim item)
        {
            if (item == null) throw new ArgumentNullException("item");
            // A claim belongs to one identity: one already owned elsewhere is copied.
            if (item.Subject != null && !ReferenceEquals(item.Subject, this.subject)) item = item.Copy();
            item.SetSubject(this.subject);
            base.InsertItem(index, item);
        }

        protected override void SetItem(int index, Claim item)
        {
            if (item == null) throw new ArgumentNullException("item");
            if (item.Subject != null && !ReferenceEquals(item.Subject, this.subject)) item = item.Copy();
            item.SetSubject(this.subject);
            base.SetItem(index, item);
        }
    }
}
