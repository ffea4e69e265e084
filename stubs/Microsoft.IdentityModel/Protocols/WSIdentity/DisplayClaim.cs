// Stand-in for Windows Identity Foundation 3.5 (Microsoft.IdentityModel): DisplayClaim and DisplayToken (claims as shown to people and in metadata).
namespace Microsoft.IdentityModel.Protocols.WSIdentity
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;

    public class DisplayClaim
    {
        public DisplayClaim(string claimType)
            : this(claimType, null, null, null)
        {
        }

        public DisplayClaim(string claimType, string displayTag, string description)
            : this(claimType, displayTag, description, null)
        {
        }

        public DisplayClaim(string claimType, string displayTag, string description, string displayValue)
            : this(claimType, displayTag, description, displayValue, true)
        {
        }

        public DisplayClaim(string claimType, string displayTag, string description, string displayValue, bool optional)
        {
            if (string.IsNullOrEmpty(claimType)) throw new ArgumentNullException("claimType");
            this.ClaimType = claimType;
            this.DisplayTag = displayTag;
            this.Description = description;
            this.DisplayValue = displayValue;
            this.Optional = optional;
        }

        public string ClaimType { get; private set; }
        public string Description { get; set; }
        public string DisplayTag { get; set; }
        public string DisplayValue { get; set; }
        public bool Optional { get; set; }

        /// <summary>A display claim whose tag and description are the last segment of the claim type URI.</summary>
        public static DisplayClaim CreateDisplayClaimFromClaimType(string claimType)
        {
            if (string.IsNullOrEmpty(claimType)) throw new ArgumentNullException("claimType");
            string tag = claimType.TrimEnd('/');
            int cut = Math.Max(tag.LastIndexOf('/'), tag.LastIndexOf(':'));
            if (cut >= 0 && cut < tag.Length - 1) tag = tag.Substring(cut + 1);
            return new DisplayClaim(claimType, tag, tag);
        }
    }

    /// <summary>Named by the claims providers' GetDisplayToken signature only; nothing in 006 builds or reads one.</summary>
    public class DisplayToken
    {
    }
}
