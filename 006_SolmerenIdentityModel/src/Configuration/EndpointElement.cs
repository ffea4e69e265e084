namespace Solmeren.IdentityModel.Configuration
{
    using System;
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Configuration;
    using System.Diagnostics.CodeAnalysis;
    using System.Diagnostics.Contracts;

    public class EndpointElement : ConfigurationElement
    {
        public virtual Uri AbsoluteUri
        {
            get
            {
                return TokenIssuerSection.Current.GetAbsoluteUri( this.Mode, this.Address );
            }
        }

        #region Property Definitions
        [GeneratedCode( "ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801" )]
        internal const string AddressPropertyName = "address";
        [GeneratedCode( "ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801" )]
        internal const string EnabledPropertyName = "enabled";
        [GeneratedCode( "ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801" )]
        internal const string ModePropertyName = "mode";
        [GeneratedCode( "ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801" )]
        internal const string VersionPropertyName = "version";
        #endregion

        [GeneratedCode( "ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801" )]
        public override bool IsReadOnly()
        {
            return false;
        }

        /// <summary>
        /// The Address.
        /// </summary>
        [ConfigurationProperty( AddressPropertyName, IsKey = true, IsDefaultCollection = false, IsRequired = true )]
        [Description( "The Address." )]
        [GeneratedCode( "ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801" )]
        public virtual Uri Address
        {
            get
            {
                return (Uri)this[AddressPropertyName];
            }
            set
            {
                this[AddressPropertyName] = value;
            }
        }

        /// <summary>
        /// The Enabled.
        /// </summary>
        [ConfigurationProperty( EnabledPropertyName, IsKey = false, IsDefaultCollection = false, IsRequired = false, DefaultValue = false )]
        [Description( "The Enabled." )]
        [GeneratedCode( "ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801" )]
        public virtual bool Enabled
        {
            get
            {
                return (bool)this[EnabledPropertyName];
            }
            set
            {
                this[EnabledPropertyName] = value;
            }
        }

        /// <summary>
        /// The Mode.
        /// </summary>
        [ConfigurationProperty( ModePropertyName, IsKey = false, IsDefaultCollection = false, IsRequired = true )]
        [Description( "The Mode." )]
        [GeneratedCode( "ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801" )]
        public virtual string Mode
        {
            get
            {
                return (string)this[ModePropertyName];
            }
            set
            {
                this[ModePropertyName] = value;
            }
        }

        /// <summary>
        /// The Version.
        /// </summary>
        [ConfigurationProperty( VersionPropertyName, IsKey = false, IsDefaultCollection = false, IsRequired = true )]
        [Description( "The Version." )]
        [GeneratedCode( "ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801" )]
        public virtual string Version
        {
            get
            {
                return (string)this[VersionPropertyName];
            }
            set
            {
                this[VersionPropertyName] = value;
            }
        }
    }

}
