/*
 * Subclasses the SAML 1.1 token handler without overriding anything; its only constructor passes
 * the token requirement to the base constructor unchanged.
 */
using Solmeren.IdentityModel.Tokens;
using System.IdentityModel.Configuration;
using System.IdentityModel.Selectors;
using System.IdentityModel.Tokens;
using System.Web;

namespace Solmeren.IdentityModel.Protocols.Saml11
{
    class SamlTokenToSerializerAdaptor : SolmerenSaml11SecurityTokenHandler
    {
        public SamlTokenToSerializerAdaptor(SamlSecurityTokenRequirement requirement)
            : base(requirement)
        {

        }
    }
}
