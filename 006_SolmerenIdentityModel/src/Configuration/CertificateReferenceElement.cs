namespace Solmeren.IdentityModel.Configuration
{
    using System;
    using System.CodeDom.Compiler;
    using System.Configuration;
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Security.Cryptography.X509Certificates;

    /// <summary>
    /// A <see cref="CertificateReferenceElement"/> represents reference certificate.
    /// </summary>
    public class CertificateReferenceElement : ConfigurationElement
    {
        #region Property Name Declarations

        /// <summary>
        /// Property Name: StoreLocation
        /// </summary>
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        internal const string StoreLocationPropertyName = "storeLocation";

        /// <summary>
        /// Property Name: StoreName
        /// </summary>
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        internal const string StoreNamePropertyName = "storeName";

        /// <summary>
        /// Property Name: FindType
        /// </summary>
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        internal const string FindTypePropertyName = "x509FindType";

        /// <summary>
        /// Property Name: FindValue
        /// </summary>
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        internal const string FindValuePropertyName = "findValue";

        /// <summary>
        /// Property Name: RawCertificate
        /// </summary>
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        internal const string RawCertificatePropertyName = "rawCertificate";

        #endregion

        /// <summary>
        /// Gets the referenced certificate.
        /// </summary>
        public X509Certificate2 Certificate
        {
            get
            {
                X509Certificate2 result;
                if (this.IsConfigured)
                {
                    if (!string.IsNullOrEmpty(this.FindValue))
                    {
                        result = CertificateUtil.GetCertificate(this.StoreLocation, this.StoreName, this.FindType, this.FindValue);
                    }
                    else if (!string.IsNullOrEmpty(this.RawCertificate))
                    {
                        try
                        {
                            result = new X509Certificate2(Convert.FromBase64String(this.RawCertificate));
                        }
                        catch (Exception e)
                        {
                            throw new ConfigurationErrorsException("Error read Raw Certificate", e);
                        }
                    }
                    else
                    {
                        result = null;
                    }
                }
                else
                {
                    result = null;
                }

                return result;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the <see cref="Certificate"/> is configured correctly.
        /// </summary>
        /// <value>Returns <b>true</b> if the <see cref="Certificate"/> is configured; otherwise <b>false</b>.</value>
        public bool IsConfigured
        {
            get
            {
                return !string.IsNullOrEmpty(this.FindValue) || !string.IsNullOrEmpty(this.RawCertificate);
            }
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
        /// Gets or sets the StoreLocation.
        /// </summary>
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        [Description("The StoreLocation.")]
        [ConfigurationProperty(StoreLocationPropertyName, IsRequired = false, IsKey = false, IsDefaultCollection = false, DefaultValue = StoreLocation.LocalMachine)]
        public virtual StoreLocation StoreLocation
        {
            get { return (StoreLocation)this[StoreLocationPropertyName]; }
            set { this[StoreLocationPropertyName] = value; }
        }

        /// <summary>
        /// Gets or sets the StoreName.
        /// </summary>
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        [Description("The StoreName.")]
        [ConfigurationProperty(StoreNamePropertyName, IsRequired = false, IsKey = false, IsDefaultCollection = false, DefaultValue = StoreName.My)]
        public virtual StoreName StoreName
        {
            get { return (StoreName)this[StoreNamePropertyName]; }
            set { this[StoreNamePropertyName] = value; }
        }

        /// <summary>
        /// Gets or sets the FindType.
        /// </summary>
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        [Description("The FindType.")]
        [ConfigurationProperty(FindTypePropertyName, IsRequired = false, IsKey = false, IsDefaultCollection = false, DefaultValue = X509FindType.FindBySubjectName)]
        public virtual X509FindType FindType
        {
            get { return (X509FindType)this[FindTypePropertyName]; }
            set { this[FindTypePropertyName] = value; }
        }

        /// <summary>
        /// Gets or sets the FindValue.
        /// </summary>
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        [Description("The FindValue.")]
        [ConfigurationProperty(FindValuePropertyName, IsRequired = false, IsKey = false, IsDefaultCollection = false)]
        public virtual string FindValue
        {
            get { return (string)this[FindValuePropertyName]; }
            set { this[FindValuePropertyName] = value; }
        }

        /// <summary>
        /// Gets or sets the RawCertificate.
        /// </summary>
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        [Description("The RawCertificate.")]
        [ConfigurationProperty(RawCertificatePropertyName, IsRequired = false, IsKey = false, IsDefaultCollection = false)]
        public virtual string RawCertificate
        {
            get { return (string)this[RawCertificatePropertyName]; }
            set { this[RawCertificatePropertyName] = value; }
        }
    }
}
