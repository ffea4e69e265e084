/*
 * Binds the federation base module to a SAML protocol. It builds the SAML serializer and provider
 * from the service configuration, and copies issuer, realm, https and redirect settings from the
 * matching WS-Federation configuration element.
 */
using System;
using System.Web;
using Microsoft.IdentityModel.Web;
using Microsoft.IdentityModel.Configuration;
using Solmeren.IdentityModel.Protocols.Saml11;
using System.IdentityModel.Selectors;
using Solmeren.IdentityModel.Protocols;
using Solmeren.IdentityModel.Service.SecurityTokenService;
using Microsoft.IdentityModel.Web.Configuration;

namespace Solmeren.IdentityModel.Service.Module
{
    public class SamlAuthenticationModule : AuthenticationModuleBase
    {
        /// <summary>
        /// Scans the current application's modules and returns the first SamlAuthenticationModule,
        /// or null if none is registered; it needs an active HttpContext.
        /// </summary>
        public static SamlAuthenticationModule Current
        {
            get
            {
                HttpContext httpContext = HttpContext.Current;
                HttpApplication httpApplication = httpContext.ApplicationInstance;

                foreach (String moduleName in httpApplication.Modules)
                {
                    SamlAuthenticationModule module = httpApplication.Modules[moduleName] as SamlAuthenticationModule;
                    if (module != null)
                    {
                        return module;
                    }
                }
                return null;
            }
        }

        protected override IProtocolProvider InitializeAuthenticationModule()
        {
            ServiceConfiguration serviceConfiguration = this.ServiceConfiguration;
            // The serializer resolves issuer keys with the configuration's IssuerTokenResolver and
            // reads tokens with its handlers.
            HttpSamlMessageSerializer httpSerializer = new HttpSamlMessageSerializer(new SamlProtocolSerializer(serviceConfiguration.IssuerTokenResolver, SamlUtil.CreateDefaultX509KeyInfoSerializer(null), serviceConfiguration.SecurityTokenHandlers));
            return new SamlProtocolProvider(httpSerializer, this.CreateDefaultSecurityTokenServiceClient(), SamlUtil.CreateDefaultResoulutionEndppoint(), null);
        }

        protected override void InitializePropertiesFromConfiguration()
        {
            // Without a service element of this name, every property keeps its default and SignIn
            // will fail VerifyProperties.
            ServiceElement sharedConfiguration = MicrosoftIdentityModelSection.Current.ServiceElements.GetElement(this.ServiceConfiguration.Name);
            if (sharedConfiguration == null)
            {
                // no shared configuration.
                return;
            }

            WSFederationAuthenticationElement stse = sharedConfiguration.FederatedAuthentication.WSFederation;
            // new Uri throws if the configured issuer or realm is not an absolute URI.
            this.Issuer = new Uri(stse.Issuer);
            this.RequireHttps = stse.RequireHttps;
            this.Realm = new Uri(stse.Realm);
            this.SignInContext = "bogus";
            this.SignInQueryString = stse.SignInQueryString;
            this.SignOutQueryString = stse.SignOutQueryString;
            this.PassiveRedirectEnabled = stse.PassiveRedirectEnabled;
        }
    }
}
