// Stand-in for Windows Identity Foundation 3.5 (Microsoft.IdentityModel): IssuerNameRegistry, ConfigurationBasedIssuerNameRegistry.
namespace Microsoft.IdentityModel.Tokens
{
    using System;
    using System.Collections.Generic;
    using System.IdentityModel.Tokens;
    using System.Xml;

    public abstract class IssuerNameRegistry
    {
        public abstract string GetIssuerName(SecurityToken securityToken);

        public virtual string GetIssuerName(SecurityToken securityToken, string requestedIssuerName)
        {
            return this.GetIssuerName(securityToken);
        }
    }

    /// <summary>Maps certificate thumbprints to issuer names; read from &lt;trustedIssuers&gt;&lt;add thumbprint name/&gt;.</summary>
    public class ConfigurationBasedIssuerNameRegistry : IssuerNameRegistry
    {
        private readonly Dictionary<string, string> trustedIssuers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public ConfigurationBasedIssuerNameRegistry()
        {
        }

        public ConfigurationBasedIssuerNameRegistry(XmlNodeList customConfiguration)
        {
            if (customConfiguration == null) throw new ArgumentNullException("customConfiguration");
            foreach (XmlNode node in customConfiguration)
            {
                var element = node as XmlElement;
                if (element == null) continue;
                if (element.LocalName != "trustedIssuers") throw new InvalidOperationException("Unexpected element '" + element.LocalName + "'; expected 'trustedIssuers'.");
                foreach (XmlNode child in element.ChildNodes)
                {
                    var add = child as XmlElement;
                    if (add == null) continue;
                    switch (add.LocalName)
                    {
                        case "add":
                            this.AddTrustedIssuer(add.GetAttribute("thumbprint"), add.GetAttribute("name"));
                            break;
                        case "remove":
                            this.trustedIssuers.Remove(Normalize(add.GetAttribute("thumbprint")));
                            break;
                        case "clear":
                            this.trustedIssuers.Clear();
                            break;
                        default:
                            throw new InvalidOperationException("Unexpected element '" + add.LocalName + "' in 'trustedIssuers'.");
                    }
                }
            }
        }

        public IDictionary<string, string> ConfiguredTrustedIssuers { get { return this.trustedIssuers; } }

        public void AddTrustedIssuer(string certificateThumbprint, string name)
        {
            if (string.IsNullOrEmpty(certificateThumbprint)) throw new ArgumentNullException("certificateThumbprint");
            if (string.IsNullOrEmpty(name)) throw new ArgumentNullException("name");
            this.trustedIssuers.Add(Normalize(certificateThumbprint), name);
        }

        public override string GetIssuerName(SecurityToken securityToken)
        {
            if (securityToken == null) throw new ArgumentNullException("securityToken");
            var x509 = securityToken as X509SecurityToken;
            if (x509 == null) return null;
            string name;
            return this.trustedIssuers.TryGetValue(x509.Certificate.Thumbprint, out name) ? name : null;
        }

        private static string Normalize(string thumbprint)
        {
            return thumbprint.Replace(" ", string.Empty);
        }
    }
}
