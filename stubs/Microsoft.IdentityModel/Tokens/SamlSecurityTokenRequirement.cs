// Stand-in for Windows Identity Foundation 3.5 (Microsoft.IdentityModel): SamlSecurityTokenRequirement, the SAML handlers' validation settings.
namespace Microsoft.IdentityModel.Tokens
{
    using System;
    using System.IdentityModel.Selectors;
    using System.IdentityModel.Tokens;
    using System.Xml;
    using Microsoft.IdentityModel.Claims;

    public class SamlSecurityTokenRequirement
    {
        public SamlSecurityTokenRequirement()
        {
            this.NameClaimType = ClaimTypes.Name;
            this.RoleClaimType = ClaimTypes.Role;
            this.MapToWindows = false;
        }

        /// <summary>Reads &lt;samlSecurityTokenRequirement mapToWindows="" issuerCertificateValidationMode=""&gt;&lt;nameClaimType value=""/&gt;&lt;roleClaimType value=""/&gt;.</summary>
        public SamlSecurityTokenRequirement(XmlElement element)
            : this()
        {
            if (element == null) throw new ArgumentNullException("element");
            // Among the attributes only mapToWindows is read here, so
            // issuerCertificateValidationMode and the other issuerCertificate settings are ignored
            // and CertificateValidator stays null; WIF builds the certificate validator from those
            // attributes.
            string mapToWindows = element.GetAttribute("mapToWindows");
            if (!string.IsNullOrEmpty(mapToWindows)) this.MapToWindows = XmlConvert.ToBoolean(mapToWindows);
            foreach (XmlNode node in element.ChildNodes)
            {
                var child = node as XmlElement;
                if (child == null) continue;
                if (child.LocalName == "nameClaimType") this.NameClaimType = child.GetAttribute("value");
                else if (child.LocalName == "roleClaimType") this.RoleClaimType = child.GetAttribute("value");
            }
        }

        public X509CertificateValidator CertificateValidator { get; set; }
        public bool MapToWindows { get; set; }
        public string NameClaimType { get; set; }
        public string RoleClaimType { get; set; }

        /// <summary>Audience restrictions count when the mode is Always, or for BearerKeyOnly when the token carries no proof key.</summary>
        public virtual bool ShouldEnforceAudienceRestriction(AudienceUriMode audienceUriMode, SecurityToken token)
        {
            switch (audienceUriMode)
            {
                case AudienceUriMode.Always:
                    return true;
                case AudienceUriMode.Never:
                    return false;
                case AudienceUriMode.BearerKeyOnly:
                    return token == null || token.SecurityKeys == null || token.SecurityKeys.Count == 0;
            }
            throw new InvalidOperationException("Unknown audience mode " + audienceUriMode + ".");
        }

        public virtual void ValidateAudienceRestriction(System.Collections.Generic.IList<Uri> allowedAudienceUris, System.Collections.Generic.IList<Uri> tokenAudiences)
        {
            if (allowedAudienceUris == null) throw new ArgumentNullException("allowedAudienceUris");
            if (tokenAudiences == null) throw new ArgumentNullException("tokenAudiences");
            if (tokenAudiences.Count == 0) throw new AudienceUriValidationFailedException("The token names no audience.");
            foreach (var audience in tokenAudiences)
            {
                foreach (var allowed in allowedAudienceUris)
                {
                    if (Uri.Compare(audience, allowed, UriComponents.AbsoluteUri, UriFormat.SafeUnescaped, StringComparison.OrdinalIgnoreCase) == 0) return;
                }
            }
            throw new AudienceUriValidationFailedException("None of the token's audiences is allowed.");
        }
    }
}
