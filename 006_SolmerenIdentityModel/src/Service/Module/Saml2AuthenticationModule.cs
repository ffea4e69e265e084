/*
 * An ASP.NET HTTP module that signs users in with SAML 2.0 against the first claims provider trust
 * in the token issuer configuration section. InitializePropertiesFromConfiguration reads that
 * section to set the issuer address, realm and HTTPS requirement. InitializeAuthenticationModule
 * builds a Saml2ProtocolProvider from the same section. That provider gets a message serializer
 * whose tokens go through the "OnBehalfOf" handler set and whose keys are resolved from claims
 * provider trusts, plus an STS client and an endpoint resolver. Current finds the registered
 * instance of this module in the running application.
 */
namespace Solmeren.IdentityModel.Service.Module
{
    using System;
    using System.Configuration;
    using System.Linq;
    using System.ServiceModel.Security;
    using System.Web;
    using Solmeren.IdentityModel.Configuration;
    using Solmeren.IdentityModel.Protocols;
    using Solmeren.IdentityModel.Protocols.Saml2;
    using Solmeren.IdentityModel.Service.SecurityTokenService;
    using Microsoft.IdentityModel.SecurityTokenService;

    public class Saml2AuthenticationModule : AuthenticationModuleBase
    {
        /// <summary>
        /// Walks the current application's module collection and returns the first module of this
        /// type, or null when none is registered. It reads HttpContext.Current, so it needs a
        /// request in progress.
        /// </summary>
        public static Saml2AuthenticationModule Current
        {
            get
            {
                foreach (String moduleKey in HttpContext.Current.ApplicationInstance.Modules)
                {
                    Saml2AuthenticationModule module = HttpContext.Current.ApplicationInstance.Modules[moduleKey] as Saml2AuthenticationModule;
                    if (module != null)
                    {
                        return module;
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// Message reading, including key lookup and endpoint resolution, is bound to claims
        /// provider trusts, the parties that issue tokens to this module.
        /// </summary>
        protected override IProtocolProvider InitializeAuthenticationModule()
        {
            var section = TokenIssuerSection.Current;
            SolmerenSecurityTokenServiceConfiguration config = section.SecurityTokenService.SecurityTokenServiceConfiguration;
            
            // Incoming SAML2 messages are deserialized with the issuer token resolver and the
            // "OnBehalfOf" token handler collection from the STS configuration, and keys are
            // looked up per claims provider.
            var httpSerializer = new HttpSaml2MessageSerializer(
                new Saml2ProtocolSerializer(
                    config.IssuerTokenResolver,
                    SamlUtil.CreateDefaultX509KeyInfoSerializer(),
                    config.SecurityTokenHandlerCollectionManager["OnBehalfOf"]),
                        new Saml2KeyResolver(section, LookupType.ClaimsProvider)
                    );

            return new Saml2ProtocolProvider(
                httpSerializer,
                this.CreateDefaultSecurityTokenServiceClient(),
                new ConfigurationResolutionEndpoint(section, LookupType.ClaimsProvider),
                null);
        }

        protected override void InitializePropertiesFromConfiguration()
        {
            TokenIssuerSection section = TokenIssuerSection.Current;

            SolmerenSecurityTokenServiceConfiguration config = section.SecurityTokenService.SecurityTokenServiceConfiguration;
            // An empty trust list fails at startup instead of on the first sign-in.
            if (section.ClaimsProviderTrusts.Count == 0)
            {
                throw new ConfigurationErrorsException("Must be defined at least one ClaimsProvider");
            }

            // Only the first claims provider trust is used; any further trusts are ignored here.
            ClaimsProviderElement claimsProvider = section.ClaimsProviderTrusts.GetItemAt(0);
            // The first passive endpoint of Saml2 type is taken, and its Location becomes the
            // module's Issuer.
            PassiveEndpointElement samlPassiveEndpoint = claimsProvider.PassiveEndpoints.Cast<PassiveEndpointElement>().FirstOrDefault(pe => pe.EndpointType == EndpointType.Saml2);
            if (samlPassiveEndpoint == null)
            {
                throw new ConfigurationErrorsException("Must be defined SAML2 type passive endpoint");
            }

            this.Issuer = samlPassiveEndpoint.Location;
            this.RequireHttps = section.RequireSSL;
            this.Realm = claimsProvider.Realm;
            // Passive redirection is switched on regardless of configuration.
            this.PassiveRedirectEnabled = true;
        }
    }
}
