/*
 * Builds a token service configuration from the token issuer configuration section, then lets
 * callers attach a claims provider type that is created on demand. The bool constructor does all
 * loading: issuer name, lifetime, certificates, signing keys, the main token handlers, audience
 * rules, and separate ActAs and OnBehalfOf handler collections. The other three constructors chain
 * into it with true, then set ClaimsProvider either from a Type or from one claimsProvider XML
 * element whose type attribute is resolved by name. Loading also appends a local-issuer relying
 * party to the shared section under a lock. CreateClaimsProvider builds one instance and caches it
 * until ClaimsProvider is assigned again.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.IdentityModel.Selectors;
using System.IdentityModel.Tokens;
using System.ServiceModel;
using System.ServiceModel.Configuration;
using System.ServiceModel.Description;
using System.ServiceModel.Channels;
using System.Web.Compilation;
using Diagnostic;
using Solmeren.IdentityModel.Configuration;
using Solmeren.IdentityModel.Security;
using Microsoft.IdentityModel.Configuration;
using Microsoft.IdentityModel.Tokens;
using Solmeren.IdentityModel.Extensions;
using Solmeren.IdentityModel.Tokens;
using Solmeren.IdentityModel.Protocols.WSTrust;
using Solmeren.IdentityModel.Selectors;

namespace Solmeren.IdentityModel.Service.SecurityTokenService
{
    /// <summary>
    /// Represents the config for a given instance of a ClaimsBasedSecurityTokenService
    /// </summary>
    public class SolmerenSecurityTokenServiceConfiguration : SecurityTokenServiceConfiguration, IClaimsProviderFactory, ISecurityTokenServiceFactory
    {
        /// <summary>
        /// Only assigned through the ClaimsProvider setter, so any non-null value derives from
        /// ClaimsProviderBase.
        /// </summary>
        private Type claimsProviderType;
        /// <summary>
        /// Cached instance returned by CreateClaimsProvider; the setter resets it to null so the
        /// next call builds the newly chosen type.
        /// </summary>
        private ClaimsProviderBase claimsProvider;

		/// <summary>
		/// Stays null unless the section reports a configured signing symmetric key.
		/// </summary>
		public SymmetricSecurityKey SymmetricSecurityKey { get; set; }

        public SolmerenSecurityTokenServiceConfiguration()
            : this(true)
        {
        }

        /// <summary>
        /// The full configuration loads first; a null or unsuitable type then throws from the
        /// ClaimsProvider setter.
        /// </summary>
        public SolmerenSecurityTokenServiceConfiguration(Type claimsProviderType)
            : this(true)
        {
            ClaimsProvider = claimsProviderType;
        }
        public SolmerenSecurityTokenServiceConfiguration(XmlNodeList nodeList)
            : this(true)
        {
            if (nodeList == null)
            {
                throw DiagnosticTools.ExceptionUtil.ThrowHelperArgumentNull("nodeList");
            }

            // Exactly one configuration node is expected; two or more throw before any node is
            // read.
            if (nodeList.Count > 1)
            {
                throw DiagnosticTools.ExceptionUtil.ThrowHelperInvalidOperation(SR.ID1006Format("securityTokenServceConfiguration"));
            }

            XmlElement element = nodeList[0] as XmlElement;
            // The ordinal comparison is case-sensitive, so an element named ClaimsProvider is
            // rejected.
            if (!StringComparer.Ordinal.Equals(element.LocalName, "claimsProvider"))
            {
                throw DiagnosticTools.ExceptionUtil.ThrowHelperInvalidOperation(SR.ID1007Format(element.LocalName, "claimsProvider"));
            }

            string value = element.GetAttribute("type");
            if (string.IsNullOrEmpty(value))
            {
                throw DiagnosticTools.ExceptionUtil.ThrowHelperInvalidOperation(SR.ID1008Format(element.LocalName, "type"));
            }

            // BuildManager resolves the name across the web application's assemblies; with
            // throwOnError true a name it cannot find raises its own exception.
            Type type = BuildManager.GetType(value, true);
            if (type == null)
            {
                throw DiagnosticTools.ExceptionUtil.ThrowHelperInvalidOperation(SR.ID1009Format(value));
            }

            ClaimsProvider = type;
        }

        /// <summary>
        /// 使用获取的<c>TokenIssuerSection</c>配置节信息构造一个实例
        /// </summary>
        /// <param name="loadConfig">true to load config from the configuration file, false otherwise </param>
        public SolmerenSecurityTokenServiceConfiguration(bool loadConfig)
        {
            // With false nothing is read from configuration and every base default stays as it
            // was.
            if (loadConfig)
            {
                // Populate ourselves from the token issuer configuration section
                TokenIssuerSection config = TokenIssuerSection.Current;

                // OriginalString keeps the issuer URI exactly as written in the section rather
                // than in normalized form.
                this.TokenIssuerName = config.IssuerUri.OriginalString;
                this.DefaultTokenLifetime = config.SecurityTokenService.TokenLifeTime;
                this.ServiceCertificate = config.ServiceCertificate.Certificate;
                this.ExceptionMapper = new SolmerenExceptionMapper();

                // setup the service token resolver.
                List<SecurityToken> serviceTokens = new List<SecurityToken> { new X509SecurityToken(config.ServiceCertificate.Certificate) };
                // The service certificate is the only token in the resolver, so only material tied
                // to that certificate, such as tokens encrypted to it, can be resolved; false
                // turns off matching by local id.
                this.ServiceTokenResolver = SecurityTokenResolver.CreateDefaultSecurityTokenResolver(serviceTokens.AsReadOnly(), false);

                // Register the token handlers which can serialize and deserialize our issued tokens
                SecurityTokenHandlerCollection coll = this.SecurityTokenHandlers;
                // AddOrReplace swaps out any handler already registered for the same token type,
                // so these handlers override the base defaults.
                coll.AddOrReplace(new SolmerenSaml11SecurityTokenHandler());
                // The key info serializer writes the certificate and encrypted key of an encrypted
                // assertion, as the SAML protocol serializers set it.
                coll.AddOrReplace(new SolmerenSaml2SecurityTokenHandler() { KeyInfoSerializer = Protocols.SamlUtil.CreateDefaultX509KeyInfoSerializer() });
                coll.AddOrReplace(new SolmerenSessionSecurityTokenHandler());
                coll.AddOrReplace(new Solmeren.IdentityModel.Tokens.SimpleWebToken.SimpleWebTokenHandler());
                coll.AddOrReplace(new SolmerenEncryptedSecurityTokenHandler());
                // The handler is looked up by token type and removed when found, leaving the main
                // collection with no handler for username tokens.
                SecurityTokenHandler currentUsernameHandler = coll[typeof(UserNameSecurityToken)];
                if (currentUsernameHandler != null)
                    coll.Remove(currentUsernameHandler);

                // Intentionally do not setup any SecurityTokenSerializer here

                // The service will only issue tokens to relying parties we trust
                this.AudienceRestriction.AudienceMode = AudienceUriMode.Always;
                // In Always mode every token must name an allowed audience, so the issuer URI and
                // each relying party realm are listed.
                this.AudienceRestriction.AllowedAudienceUris.Add(config.IssuerUri);

                // The section object is shared, so adding the local entry and enumerating the
                // trusts run under its lock and another thread cannot change the collection
                // mid-loop.
                lock (config)
                {
                    // The service itself is registered as a relying party whose realm is the
                    // issuer URI and whose encryption certificate is the service certificate,
                    // stored as base64 of its raw bytes.
                    config.RelyingPartyTrusts.Add(new RelyingPartyElement()
                    {
                        Name = "__LOCAL_ISSUER__",
                        Enabled = true,
                        Realm = config.IssuerUri,
                        EncryptionCertificate = new Solmeren.IdentityModel.Configuration.CertificateReferenceElement() { RawCertificate = Convert.ToBase64String(this.ServiceCertificate.RawData) },
                    });

                    // The enumeration includes the entry just added, so the issuer URI appears
                    // among the allowed audiences a second time.
                    foreach (TrustRelationshipElement party in config.RelyingPartyTrusts)
                    {
                        this.AudienceRestriction.AllowedAudienceUris.Add(party.Realm);
                    }
                }

                this.IssuerNameRegistry = new SolmerenIssuerNameRegistry();

                // Use SolmerenSecurityTokenService as the token service type
                this.SecurityTokenService = typeof(SolmerenSecurityTokenService);

                // Tokens are signed with the issuer certificate, which is a separate setting from
                // the service certificate, using RSA-SHA1; the key identifier clause carries the
                // certificate's raw data.
                this.SigningCredentials = CryptoUtil.Create<X509RawDataKeyIdentifierClause>(SecurityAlgorithms.RsaSha1Signature, config.IssuerCertificate);

				if (config.SigningSymmetricKey != null 
					&& config.SigningSymmetricKey.IsConfigured)
				{
					this.SymmetricSecurityKey = new InMemorySymmetricSecurityKey(config.SigningSymmetricKey.SymmetricKey, true);
				}

                // Whether the ActAs collection already existed or is created here, it ends up
                // holding only the four handlers added below.
                if (this.SecurityTokenHandlerCollectionManager.ContainsKey("ActAs"))
                {
                    var actAsHandlers1 = this.SecurityTokenHandlerCollectionManager["ActAs"];
                    actAsHandlers1.Clear();
                }
                else
                {
                    var actAsHandlers1 = new SecurityTokenHandlerCollection();
                    this.SecurityTokenHandlerCollectionManager["ActAs"] = actAsHandlers1;
                }

                // Reading the collection back by key lets both branches continue along one path.
                var actAsHandlers = this.SecurityTokenHandlerCollectionManager["ActAs"];

                actAsHandlers.Add(new X509SecurityTokenHandler());
                // Both SAML handlers validate signing certificates with the usage-time validator
                // rather than the default one.
                actAsHandlers.Add(new SolmerenSaml11SecurityTokenHandler() { CertificateValidator = UsageTimeX509CertificateValidator.Instance });
                actAsHandlers.Add(new SolmerenSaml2SecurityTokenHandler() { CertificateValidator = UsageTimeX509CertificateValidator.Instance });
                actAsHandlers.Add(new SolmerenEncryptedSecurityTokenHandler());

                // ActAs tokens skip audience checks but share the main issuer name registry.
                actAsHandlers.Configuration.AudienceRestriction.AudienceMode = AudienceUriMode.Never;
                actAsHandlers.Configuration.IssuerNameRegistry = this.IssuerNameRegistry;

                // As with ActAs, an existing OnBehalfOf collection is cleared and reused,
                // otherwise a new one is stored under the key.
                if (this.SecurityTokenHandlerCollectionManager.ContainsKey("OnBehalfOf"))
                {
                    var onBehalfOfHandlers1 = this.SecurityTokenHandlerCollectionManager["OnBehalfOf"];
                    onBehalfOfHandlers1.Clear();
                }
                else
                {
                    var onBehalfOfHandlers1 = new SecurityTokenHandlerCollection();
                    this.SecurityTokenHandlerCollectionManager["OnBehalfOf"] = onBehalfOfHandlers1;
                }
                var onBehalfOfHandlers = this.SecurityTokenHandlerCollectionManager["OnBehalfOf"];
                onBehalfOfHandlers.Add(new X509SecurityTokenHandler());
                onBehalfOfHandlers.Add(new SolmerenSaml11SecurityTokenHandler());
                // PassiveAuthentication.SignIn also issues with this handler (SAML 2.0 sign-ins put it in
                // SecurityTokenHandlers), so it writes encrypted assertions as the one registered there.
                onBehalfOfHandlers.Add(new SolmerenSaml2SecurityTokenHandler() { KeyInfoSerializer = Protocols.SamlUtil.CreateDefaultX509KeyInfoSerializer() });
                onBehalfOfHandlers.Add(new SolmerenSessionSecurityTokenHandler());
                onBehalfOfHandlers.Add(new SolmerenEncryptedSecurityTokenHandler());

                // OnBehalfOf handlers share this configuration's registry and resolvers; the
                // issuer token resolver copied is whatever the base holds at this point, since
                // loading does not set it.
                onBehalfOfHandlers.Configuration.IssuerNameRegistry = this.IssuerNameRegistry;
                onBehalfOfHandlers.Configuration.IssuerTokenResolver = this.IssuerTokenResolver;
                onBehalfOfHandlers.Configuration.ServiceTokenResolver = this.ServiceTokenResolver;
                // BearerKeyOnly applies the audience check only to bearer-key tokens; the allowed
                // list mirrors the main one, including the local issuer entry added above.
                onBehalfOfHandlers.Configuration.AudienceRestriction.AudienceMode = AudienceUriMode.BearerKeyOnly;
                onBehalfOfHandlers.Configuration.AudienceRestriction.AllowedAudienceUris.Add(config.IssuerUri);
                foreach (TrustRelationshipElement party in config.RelyingPartyTrusts)
                {
                    onBehalfOfHandlers.Configuration.AudienceRestriction.AllowedAudienceUris.Add(party.Realm);
                }

                // Feb 2005 WS-Trust requests and responses use these serializers in place of the
                // base ones.
                this.WSTrustFeb2005RequestSerializer = new Wse3RequestSerializer();
                this.WSTrustFeb2005ResponseSerializer = new Wse3ResponseSerializer();
            }
        }

        /// <summary>
        /// Gets or sets the claims provider type
        /// </summary>
        public Type ClaimsProvider
        {
            get
            {
                return claimsProviderType;
            }
            set
            {
                if (value == null)
                {
                    throw DiagnosticTools.ExceptionUtil.ThrowHelperArgumentNull("value");
                }
                // Only types deriving from ClaimsProviderBase are accepted, so
                // CreateClaimsProvider can cast the new instance.
                if (!typeof(ClaimsProviderBase).IsAssignableFrom(value))
                {
                    throw DiagnosticTools.ExceptionUtil.ThrowHelperArgument("value", SR.ID0001);
                }
                claimsProviderType = value;
                // Dropping the cached instance keeps CreateClaimsProvider from returning a
                // provider of the previous type.
                claimsProvider = null;
            }
        }

        /// <summary>
        /// Creates an instance of the claims provider based on the configuration supplied with the service
        /// </summary>
        public virtual ClaimsProviderBase CreateClaimsProvider()
        {
            // After the first successful call the same instance is returned until ClaimsProvider
            // is assigned again.
            if (claimsProvider != null)
            {
                return claimsProvider;
            }

            // Neither the parameterless nor the bool constructor sets a type, so calling this
            // before assigning ClaimsProvider throws.
            if (claimsProviderType == null)
            {
                throw DiagnosticTools.ExceptionUtil.ThrowHelperInvalidOperation(SR.ID0002);
            }
            if (!typeof(ClaimsProviderBase).IsAssignableFrom(claimsProviderType))
            {
                throw DiagnosticTools.ExceptionUtil.ThrowHelperInvalidOperation(SR.ID0003Format(claimsProviderType, typeof(ClaimsProviderBase)));
            }

            // Activator needs a public parameterless constructor on the chosen type; the created
            // instance is cached for later calls.
            claimsProvider = Activator.CreateInstance(claimsProviderType) as ClaimsProviderBase;
            return claimsProvider;
        }
    }
}
