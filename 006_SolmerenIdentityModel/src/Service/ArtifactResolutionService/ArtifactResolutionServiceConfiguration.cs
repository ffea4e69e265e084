namespace Solmeren.IdentityModel.Service.ArtifactResolutionService
{
    using System;
    using System.IdentityModel.Selectors;
    using System.IdentityModel.Tokens;
    using Solmeren.IdentityModel.Configuration;
    using Solmeren.IdentityModel.Engine.ArtifactStorage;
    using Solmeren.IdentityModel.Security;

    /// <summary>
    /// Configuration for the ArtifactResolutionService
    /// </summary>
    public class ArtifactResolutionServiceConfiguration
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ArtifactResolutionServiceConfiguration"/> class.
        /// </summary>
        public ArtifactResolutionServiceConfiguration()
            : this(true)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ArtifactResolutionServiceConfiguration"/> class.
        /// </summary>
        /// <param name="loadConfig">if set to <c>true</c> [load config].</param>
        public ArtifactResolutionServiceConfiguration(bool loadConfig)
            : this(null, null, null, loadConfig)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ArtifactResolutionServiceConfiguration"/> class.
        /// </summary>
        /// <param name="isssuerName">Name of the issuer.</param>
        /// <param name="signingCredentials">The signing credentials.</param>
        /// <param name="artifactStorage">The artifact storage.</param>
        public ArtifactResolutionServiceConfiguration(Uri isssuerName, SigningCredentials signingCredentials, IArtifactStorage artifactStorage, bool loadConfig)
        {
            // Arguments take precedence; configuration only fills values still null when
            // loadConfig is true.
            this.IssuerName = isssuerName;
            this.SigningCredentials = signingCredentials;
            this.ArtifactStorage = artifactStorage;

            // With loadConfig false, every member not passed in stays null, including
            // SignatureTokenResolver.
            if (loadConfig)
            {
                // load from config then override settings passed to constructor as necessary
                TokenIssuerSection config = TokenIssuerSection.Current;

                // set issuer name
                if (this.IssuerName == null)
                {
                    this.IssuerName = config.IssuerUri;
                }

                // set signing credentials
                if (this.SigningCredentials == null)
                {
                    // The default credential signs with RSA-SHA1 using the issuer certificate,
                    // identified by its raw data.
                    this.SigningCredentials = CryptoUtil.Create<X509RawDataKeyIdentifierClause>(SecurityAlgorithms.RsaSha1Signature, config.IssuerCertificate);
                }

                // data reference storage provider
                if (this.ArtifactStorage == null)
                {
                    this.ArtifactStorage = Solmeren.IdentityModel.Engine.ArtifactStorage.ArtifactStorage.Current;
                }

                // SignatureTokenResolver has no constructor argument, so here it is always null
                // and is always taken from configuration, looked up against relying parties.
                if (this.SignatureTokenResolver == null)
                {
                    this.SignatureTokenResolver = new ConfigurationSecurityTokenResolver(config, LookupType.RealyingParty);
                }
            }
        }

        /// <summary>
        /// Gets or sets the name of the issuer.
        /// </summary>
        /// <value>The name of the issuer.</value>
        public Uri IssuerName { get; set; }

        /// <summary>
        /// Gets or sets the signing credentials.
        /// </summary>
        /// <value>The signing credentials.</value>
        public SigningCredentials SigningCredentials { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [disable WSDL].
        /// </summary>
        /// <value><c>true</c> if [disable WSDL]; otherwise, <c>false</c>.</value>
        public bool DisableWsdl { get; set; }

        /// <summary>
        /// Gets or sets the ArtifactStorage.
        /// </summary>
        /// <value>The artifact storage.</value>
        public IArtifactStorage ArtifactStorage { get; set; }

        /// <summary>
        /// Gets or sets the SAML signaure token resolver to use when resolving the signing certificate on a request
        /// </summary>
        public SecurityTokenResolver SignatureTokenResolver { get; set; }
    }
}
