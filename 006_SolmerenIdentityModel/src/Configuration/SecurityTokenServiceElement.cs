namespace Solmeren.IdentityModel.Configuration
{
    using System;
    using System.CodeDom.Compiler;
    using System.Configuration;
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Diagnostics.Contracts;
    using Solmeren.IdentityModel.Service.SecurityTokenService;
    using Diagnostic;
    using Microsoft.IdentityModel.Configuration;

    /// <summary>
    /// Custom section used to configure solmeren.identityModel.
    /// </summary>
    [SuppressMessage("Microsoft.Naming", "CA1716:IdentifiersShouldNotMatchKeywords", MessageId = "Security", Justification = "This namespace is determined by base namespace for Microsoft.IdentityModel.")]
    public class SecurityTokenServiceElement : ConfigurationElement
    {
        #region Property Name Declarations

        /// <summary>
        /// Property Name: RequireEncryption
        /// </summary>
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        internal const string RequireEncryptionPropertyName = "requireEncryption";

        /// <summary>
        /// Property Name: TokenLifeTime
        /// </summary>
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        internal const string TokenLifeTimePropertyName = "tokenLifeTime";

        /// <summary>
        /// Property Name: TrustEndpoints
        /// </summary>
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        internal const string TrustEndpointsPropertyName = "trustEndpoints";

        /// <summary>
        /// Property Name: PassiveEndpoint
        /// </summary>
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        internal const string PassiveEndpointPropertyName = "passiveEndpoint";

        /// <summary>
        /// Property Name: MexEndpoint
        /// </summary>
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        internal const string MexEndpointPropertyName = "mexEndpoint";

        #endregion

        private static Object configurationLock = new Object();
        SolmerenSecurityTokenServiceConfigurationManager serviceCofigurations = null;

        /// <summary>
        /// Gets the <see cref="SolmerenSecurityTokenServiceConfigurationManager" /> configured in this element.
        /// </summary>
        /// <value>
        /// The <see cref="SolmerenSecurityTokenServiceConfigurationManager" /> configured in this element.
        /// </value>
        public SolmerenSecurityTokenServiceConfigurationManager SecurityTokenServiceConfigurationManager
        {
            get
            {
                this.LoadConfiguration();
                return this.serviceCofigurations;
            }
        }

        /// <summary>
        /// Gets or sets the key <see cref="SolmerenSecurityTokenServiceConfiguration" /> in the configuration.
        /// </summary>
        /// <remarks>
        /// If no <see cref="SolmerenSecurityTokenServiceConfiguration" /> was created then a default SecurityTokenServiceConfiguration is returned.
        /// </remarks>
        /// <value>
        /// The key <see cref="SolmerenSecurityTokenServiceConfiguration" /> in the configuration. The value will never be null.
        /// </value>
        public SolmerenSecurityTokenServiceConfiguration SecurityTokenServiceConfiguration
        {
            get
            {
                var inst = this.SecurityTokenServiceConfigurationManager[String.Empty];
                var securityTokenServiceConfiguration = inst;
                Contract.Ensures(securityTokenServiceConfiguration != null);
                return securityTokenServiceConfiguration;
            }

            set
            {
                if (value == null)
                {
                    throw DiagnosticTools.ExceptionUtil.ThrowHelperArgumentNull("value");
                }
                
                this.SecurityTokenServiceConfigurationManager[String.Empty] = value;
            }
        }

        private void LoadConfiguration()
        {
            if (this.serviceCofigurations == null)
            {
                lock (SecurityTokenServiceElement.configurationLock)
                {
                    if (this.serviceCofigurations == null)
                    {
                        SolmerenSecurityTokenServiceConfiguration securityTokenServiceConfiguration;
                        // if no STS configuration provided, construct one with default values
                        if (this.StsConfiguration.IsConfigured)
                        {
                            securityTokenServiceConfiguration = GetSecurityTokenServiceConfiguration(this.StsConfiguration);
                        }
                        else
                        {
                            securityTokenServiceConfiguration = new SolmerenSecurityTokenServiceConfiguration(true);

                            // Set DefaultClaimsProvider
                            securityTokenServiceConfiguration.ClaimsProvider = typeof(DefaultClaimsProvider);
                        }

                        if (!securityTokenServiceConfiguration.IsInitialized)
                        {
                            securityTokenServiceConfiguration.Initialize();
                        }

                        this.serviceCofigurations = new SolmerenSecurityTokenServiceConfigurationManager();
                        this.serviceCofigurations[securityTokenServiceConfiguration.Name] = securityTokenServiceConfiguration;
                    }
                }
            }
        }

        /// <summary>
        /// Gets the STS configuration element set.
        /// </summary>
        [ConfigurationProperty("securityTokenServiceConfiguration", IsRequired = false)]
        CustomTypeElement StsConfiguration
        {
            get
            {
                return (CustomTypeElement)this["securityTokenServiceConfiguration"];
            }
                        
            set { this["securityTokenServiceConfiguration"] = value; }
        }

        static SolmerenSecurityTokenServiceConfiguration GetSecurityTokenServiceConfiguration(CustomTypeElement element)
        {
            SolmerenSecurityTokenServiceConfiguration securityTokenServiceConfiguration;

            try
            {
                securityTokenServiceConfiguration = CustomTypeElement.Resolve<SolmerenSecurityTokenServiceConfiguration>(element);
            }
            catch (ArgumentException e)
            {
                throw DiagnosticTools.ExceptionUtil.ThrowHelperConfigurationError(element, "securityTokenServiceConfiguration", e);
            }

            return securityTokenServiceConfiguration;
        }

        /// <summary>
        /// This is a modifiable configuration element, so always returns false.
        /// </summary>
        /// <returns>False, always.</returns>
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        public override bool IsReadOnly()
        {
            return false;
        }

        /// <summary>
        ///Gets or sets a value indicating whether RequireEncryption.
        /// </summary>
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        [Description("The RequireEncryption.")]
        [ConfigurationProperty(RequireEncryptionPropertyName, IsRequired = false, IsKey = false, IsDefaultCollection = false, DefaultValue = true)]
        public virtual bool RequireEncryption
        {
            get { return (bool)this[RequireEncryptionPropertyName]; }
            set { this[RequireEncryptionPropertyName] = value; }
        }

        /// <summary>
        ///Gets or sets the TokenLifeTime.
        /// </summary>
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        [Description("The TokenLifeTime.")]
        [ConfigurationProperty(TokenLifeTimePropertyName, IsRequired = false, IsKey = false, IsDefaultCollection = false, DefaultValue = "00.04:00:00")]
        public virtual TimeSpan TokenLifeTime
        {
            get { return (TimeSpan)this[TokenLifeTimePropertyName]; }
            set { this[TokenLifeTimePropertyName] = value; }
        }

        /// <summary>
        ///Gets or sets the TrustEndpoints.
        /// </summary>
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        [Description("The TrustEndpoints.")]
        [ConfigurationProperty(TrustEndpointsPropertyName, IsRequired = false, IsKey = false, IsDefaultCollection = false)]
        public virtual TrustEndpointCollection TrustEndpoints
        {
            get { return (TrustEndpointCollection)this[TrustEndpointsPropertyName]; }
            set { this[TrustEndpointsPropertyName] = value; }
        }

        /// <summary>
        ///Gets or sets the PassiveEndpoint.
        /// </summary>
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        [Description("The PassiveEndpoint.")]
        [ConfigurationProperty(PassiveEndpointPropertyName, IsRequired = false, IsKey = false, IsDefaultCollection = false)]
        public virtual EndpointElement PassiveEndpoint
        {
            get { return (EndpointElement)this[PassiveEndpointPropertyName]; }
            set { this[PassiveEndpointPropertyName] = value; }
        }

        /// <summary>
        ///Gets or sets the MexEndpoint.
        /// </summary>
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        [Description("The MexEndpoint.")]
        [ConfigurationProperty(MexEndpointPropertyName, IsRequired = false, IsKey = false, IsDefaultCollection = false)]
        public virtual TrustEndpointElement MexEndpoint
        {
            get { return (TrustEndpointElement)this[MexEndpointPropertyName]; }
            set { this[MexEndpointPropertyName] = value; }
        }
    }
}
