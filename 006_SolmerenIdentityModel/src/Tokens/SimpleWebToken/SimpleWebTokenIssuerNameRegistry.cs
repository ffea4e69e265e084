using System.Linq;
using Microsoft.IdentityModel.Tokens;
using System.IdentityModel.Tokens;
using System.Xml;

namespace Solmeren.IdentityModel.Tokens.SimpleWebToken
{
    /// <summary>
    /// Registry that resolves simple web tokens by their issuer string and hands every other token
    /// to the configuration-based lookup.
    /// </summary>
    class SimpleWebTokenIssuerNameRegistry : ConfigurationBasedIssuerNameRegistry
    {
        public SimpleWebTokenIssuerNameRegistry()
        { }

        public SimpleWebTokenIssuerNameRegistry(XmlNodeList configuration)
            : base(configuration)
        { }

        /// <summary>
        /// Returns the first trusted issuer name that matches the issuer of a Simple Web Token; other tokens are resolved by the base registry.
        /// </summary>
        /// <param name="securityToken"></param>
        /// <returns></returns>
        public override string GetIssuerName(SecurityToken securityToken)
        {
            // Tokens that are not simple web tokens go to the base registry lookup.
            SimpleWebToken swt = securityToken as SimpleWebToken;
            if (swt == null)
            {
                return base.GetIssuerName(securityToken);
            }

            // The token's issuer is compared with the configured names using ordinal,
            // case-sensitive equality. A match returns the token's own issuer string, and no match
            // gives null.
            string issuer = ConfiguredTrustedIssuers.Where(pair => (pair.Value == swt.Issuer)).Select(pair => pair.Value).FirstOrDefault();

            return issuer;
        }
    }
}
