namespace Solmeren.IdentityModel.Service
{
    using System;
    using System.IdentityModel.Selectors;
    using System.IdentityModel.Tokens;
    using Solmeren.IdentityModel.Configuration;
    using Solmeren.IdentityModel.Security;

    /// <summary>
    /// Custom SAML service configuration, for use with proxies SAML service contract.
    /// </summary>
    public class SoapSamlServiceConfiguration
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SoapSamlServiceConfiguration"/> class.
        /// </summary>
        public SoapSamlServiceConfiguration() : this(true) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="SoapSamlServiceConfiguration"/> class.
        /// </summary>
        /// <param name="loadConfig">If set to <c>true</c> loads config].</param>
        public SoapSamlServiceConfiguration(bool loadConfig)
            : this(null, null, loadConfig)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SoapSamlServiceConfiguration"/> class.
        /// </summary>
        /// <param name="isssuerName">Issuer name value.</param>
        /// <param name="signingCredentials">Signing credentials value.</param>
        /// <param name="loadConfig">If set to <c>true</c> loads config].</param>
        public SoapSamlServiceConfiguration(Uri isssuerName, SigningCredentials signingCredentials, bool loadConfig)
        {
            this.IssuerName = isssuerName;
            this.SigningCredentials = signingCredentials;

            // Values passed in take priority; configuration only fills the ones still null, and
            // with loadConfig false any null stays null.
            if (loadConfig)
            {
                var state = TokenIssuerSection.Current;
                if (IssuerName == null)
                {
                    this.IssuerName = state.IssuerUri;
                }

                if (SigningCredentials == null)
                {
                    // The default signing key is the configured issuer certificate with RSA-SHA1,
                    // referenced by its raw certificate data.
                    this.SigningCredentials =
                        CryptoUtil.Create<X509RawDataKeyIdentifierClause>(
                        SecurityAlgorithms.RsaSha1Signature,
                        state.IssuerCertificate);
                }

                // Nothing earlier in this constructor sets the resolver, so when configuration is
                // loaded it always gets the relying-party certificate lookup from configuration.
                if (this.SignatureTokenResolver == null)
                {
                    // set to cert resolver from conifugration by default
                    this.SignatureTokenResolver = new ConfigurationSecurityTokenResolver(
                        state,
                        LookupType.RealyingParty);
                }
            }
        }

        /// <summary>
        /// Gets or sets the issuer name.
        /// </summary>
        public Uri IssuerName { get; set; }

        /// <summary>
        /// Gets or sets the signing credentials.
        /// </summary>
        public SigningCredentials SigningCredentials { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to disable public WSDL.
        /// </summary>
        /// <value><c>true</c> if public WSDL should be disabled; otherwise, <c>false</c>.</value>
        public bool DisableWsdl { get; set; }

        /// <summary>
        /// Gets or sets the signature token resolver.
        /// </summary>
        public SecurityTokenResolver SignatureTokenResolver { get; set; }
    }
}
