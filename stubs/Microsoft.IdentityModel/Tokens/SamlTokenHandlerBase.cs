// Stand-in for Windows Identity Foundation 3.5 (Microsoft.IdentityModel): the members that the SAML 1.1 and
// SAML 2.0 token handlers share (token requirement from configuration, certificate validator, key info serializer).
namespace Microsoft.IdentityModel.Tokens
{
    using System;
    using System.IdentityModel.Selectors;
    using System.IdentityModel.Tokens;
    using System.ServiceModel.Security;
    using System.Xml;

    public abstract class SamlTokenHandlerBase : SecurityTokenHandler
    {
        private SamlSecurityTokenRequirement requirement;
        private SecurityTokenSerializer keyInfoSerializer;

        internal SamlTokenHandlerBase(SamlSecurityTokenRequirement samlSecurityTokenRequirement)
        {
            if (samlSecurityTokenRequirement == null) throw new ArgumentNullException("samlSecurityTokenRequirement");
            this.requirement = samlSecurityTokenRequirement;
        }

        /// <summary>Reads an optional &lt;samlSecurityTokenRequirement&gt; element from the handler's configuration.</summary>
        internal SamlTokenHandlerBase(XmlNodeList customConfigElements)
            : this(new SamlSecurityTokenRequirement())
        {
            if (customConfigElements == null) throw new ArgumentNullException("customConfigElements");
            foreach (XmlNode node in customConfigElements)
            {
                var element = node as XmlElement;
                if (element != null && element.LocalName == "samlSecurityTokenRequirement") this.requirement = new SamlSecurityTokenRequirement(element);
            }
        }

        public SamlSecurityTokenRequirement SamlSecurityTokenRequirement
        {
            get { return this.requirement; }
            set { this.requirement = value ?? throw new ArgumentNullException("value"); }
        }

        public X509CertificateValidator CertificateValidator
        {
            get
            {
                if (this.requirement.CertificateValidator != null) return this.requirement.CertificateValidator;
                return this.Configuration != null ? this.Configuration.CertificateValidator : X509CertificateValidator.PeerOrChainTrust;
            }
            set { this.requirement.CertificateValidator = value; }
        }

        public SecurityTokenSerializer KeyInfoSerializer
        {
            get { return this.keyInfoSerializer ?? (this.keyInfoSerializer = WSSecurityTokenSerializer.DefaultInstance); }
            set { this.keyInfoSerializer = value; }
        }
    }
}
