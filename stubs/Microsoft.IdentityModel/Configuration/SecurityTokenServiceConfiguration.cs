// Stand-in for Windows Identity Foundation 3.5 (Microsoft.IdentityModel): ServiceConfiguration, SecurityTokenServiceConfiguration.
namespace Microsoft.IdentityModel.Configuration
{
    using System;
    using System.IdentityModel.Selectors;
    using System.IdentityModel.Tokens;
    using System.Security.Cryptography.X509Certificates;
    using Microsoft.IdentityModel.Claims;
    using Microsoft.IdentityModel.Protocols.WSTrust;
    using Microsoft.IdentityModel.Tokens;

    public partial class ServiceConfiguration
    {
        private readonly SecurityTokenHandlerCollectionManager manager;

        /// <summary>
        /// This stub reads no configuration file. WIF's parameterless constructor loads the default
        /// service element of the microsoft.identityModel section, but here the settings come only
        /// from an explicit LoadConfiguration call.
        /// </summary>
        public ServiceConfiguration()
        {
            this.Name = string.Empty;
            this.ExceptionMapper = new ExceptionMapper();
            this.manager = SecurityTokenHandlerCollectionManager.CreateDefaultSecurityTokenHandlerCollectionManager();
        }

        public string Name { get; set; }

        public ClaimsAuthenticationManager ClaimsAuthenticationManager { get; set; } = new ClaimsAuthenticationManager();

        /// <summary>Turns the exceptions of the token service into the faults it answers with.</summary>
        public ExceptionMapper ExceptionMapper { get; set; }

        public bool IsInitialized { get; protected set; }

        /// <summary>Checks the configuration is usable and marks it initialized.</summary>
        public virtual void Initialize()
        {
            if (this.IsInitialized) throw new InvalidOperationException("The configuration is already initialized.");
            this.IsInitialized = true;
        }
        public X509Certificate2 ServiceCertificate { get; set; }
        public SecurityTokenHandlerCollectionManager SecurityTokenHandlerCollectionManager { get { return this.manager; } }

        /// <summary>The default-usage handlers.</summary>
        public SecurityTokenHandlerCollection SecurityTokenHandlers
        {
            get { return this.manager[SecurityTokenHandlerCollectionManager.Usage.Default]; }
        }

        private SecurityTokenHandlerConfiguration HandlerConfiguration { get { return this.SecurityTokenHandlers.Configuration; } }

        public AudienceRestriction AudienceRestriction { get { return this.HandlerConfiguration.AudienceRestriction; } set { this.HandlerConfiguration.AudienceRestriction = value; } }
        public X509CertificateValidator CertificateValidator { get { return this.HandlerConfiguration.CertificateValidator; } set { this.HandlerConfiguration.CertificateValidator = value; } }
        public bool DetectReplayedTokens { get { return this.HandlerConfiguration.DetectReplayedTokens; } set { this.HandlerConfiguration.DetectReplayedTokens = value; } }
        public IssuerNameRegistry IssuerNameRegistry { get { return this.HandlerConfiguration.IssuerNameRegistry; } set { this.HandlerConfiguration.IssuerNameRegistry = value; } }
        public SecurityTokenResolver IssuerTokenResolver { get { return this.HandlerConfiguration.IssuerTokenResolver; } set { this.HandlerConfiguration.IssuerTokenResolver = value; } }
        public TimeSpan MaxClockSkew { get { return this.HandlerConfiguration.MaxClockSkew; } set { this.HandlerConfiguration.MaxClockSkew = value; } }
        public bool SaveBootstrapTokens { get { return this.HandlerConfiguration.SaveBootstrapTokens; } set { this.HandlerConfiguration.SaveBootstrapTokens = value; } }
        public SecurityTokenResolver ServiceTokenResolver { get { return this.HandlerConfiguration.ServiceTokenResolver; } set { this.HandlerConfiguration.ServiceTokenResolver = value; } }
    }

    public class SecurityTokenServiceConfiguration : ServiceConfiguration
    {
        public const int DefaultKeySizeInBits = 256;

        public SecurityTokenServiceConfiguration()
            : this(null, null)
        {
        }

        public SecurityTokenServiceConfiguration(string issuerName)
            : this(issuerName, null)
        {
        }

        public SecurityTokenServiceConfiguration(string issuerName, SigningCredentials signingCredentials)
        {
            this.TokenIssuerName = issuerName;
            this.SigningCredentials = signingCredentials;
            this.DefaultTokenLifetime = TimeSpan.FromHours(1);
            this.MaximumTokenLifetime = TimeSpan.FromDays(1);
            this.DefaultTokenType = "urn:oasis:names:tc:SAML:1.0:assertion";
            this.DefaultSymmetricKeySizeInBits = DefaultKeySizeInBits;
            this.SecurityTokenService = typeof(Microsoft.IdentityModel.SecurityTokenService.SecurityTokenService);
            this.WSTrust13RequestSerializer = new WSTrust13RequestSerializer();
            this.WSTrust13ResponseSerializer = new WSTrust13ResponseSerializer();
            this.WSTrustFeb2005RequestSerializer = new WSTrustFeb2005RequestSerializer();
            this.WSTrustFeb2005ResponseSerializer = new WSTrustFeb2005ResponseSerializer();
        }

        public int DefaultSymmetricKeySizeInBits { get; set; }
        public TimeSpan DefaultTokenLifetime { get; set; }
        public string DefaultTokenType { get; set; }
        public TimeSpan MaximumTokenLifetime { get; set; }
        public SigningCredentials SigningCredentials { get; set; }
        public string TokenIssuerName { get; set; }

        private Type securityTokenService;

        /// <summary>The service type CreateSecurityTokenService instantiates with this configuration.</summary>
        public Type SecurityTokenService
        {
            get { return this.securityTokenService; }
            set
            {
                if (value == null) throw new ArgumentNullException("value");
                if (!typeof(Microsoft.IdentityModel.SecurityTokenService.SecurityTokenService).IsAssignableFrom(value)) throw new ArgumentException("The type must derive from SecurityTokenService.", "value");
                this.securityTokenService = value;
            }
        }

        public WSTrust13RequestSerializer WSTrust13RequestSerializer { get; set; }
        public WSTrust13ResponseSerializer WSTrust13ResponseSerializer { get; set; }
        public WSTrustFeb2005RequestSerializer WSTrustFeb2005RequestSerializer { get; set; }
        public WSTrustFeb2005ResponseSerializer WSTrustFeb2005ResponseSerializer { get; set; }

        public virtual Microsoft.IdentityModel.SecurityTokenService.SecurityTokenService CreateSecurityTokenService()
        {
            return (Microsoft.IdentityModel.SecurityTokenService.SecurityTokenService)Activator.CreateInstance(this.securityTokenService, this);
        }
    }
}
