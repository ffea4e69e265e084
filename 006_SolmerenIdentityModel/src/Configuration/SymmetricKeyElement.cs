namespace Solmeren.IdentityModel.Configuration
{
    using System;
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Configuration;
    using System.Diagnostics.CodeAnalysis;
    using System.Diagnostics.Contracts;

    public class SymmetricKeyElement : ConfigurationElement
    {
        /// <summary>
        /// Gets the base 64 decoded value.
        /// </summary>
        public byte[] SymmetricKey
        {
            get
            {
                if ( this.IsConfigured )
                {
                    return Convert.FromBase64String( this.Value );
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether the symmetric key is configured.
        /// </summary>
        /// <value><c>true</c> if this instance is configured; otherwise, <c>false</c>.</value>
        public bool IsConfigured
        {
            get
            {
                return !string.IsNullOrEmpty( this.Value );
            }
        }

        #region Property Definitions
        [GeneratedCode( "ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801" )]
        internal const string ValuePropertyName = "value";
        [GeneratedCode( "ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801" )]
        internal const string EffectiveDatePropertyName = "effectiveDate";
        [GeneratedCode( "ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801" )]
        internal const string ExpirationDatePropertyName = "expirationDate";
        #endregion

        [GeneratedCode( "ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801" )]
        public override bool IsReadOnly()
        {
            return false;
        }

        /// <summary>
        /// The Value.
        /// </summary>
        [ConfigurationProperty( ValuePropertyName, IsKey = false, IsDefaultCollection = false, IsRequired = true )]
        [Description( "The Value." )]
        [GeneratedCode( "ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801" )]
        public virtual string Value
        {
            get
            {
                return (string)this[ValuePropertyName];
            }
            set
            {
                this[ValuePropertyName] = value;
            }
        }

        /// <summary>
        /// The EffectiveDate.
        /// </summary>
        [ConfigurationProperty( EffectiveDatePropertyName, IsKey = false, IsDefaultCollection = false, IsRequired = true )]
        [Description( "The EffectiveDate." )]
        [GeneratedCode( "ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801" )]
        public virtual DateTime EffectiveDate
        {
            get
            {
                return (DateTime)this[EffectiveDatePropertyName];
            }
            set
            {
                this[EffectiveDatePropertyName] = value;
            }
        }

        /// <summary>
        /// The ExpirationDate.
        /// </summary>
        [ConfigurationProperty( ExpirationDatePropertyName, IsKey = false, IsDefaultCollection = false, IsRequired = true )]
        [Description( "The ExpirationDate." )]
        [GeneratedCode( "ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801" )]
        public virtual DateTime ExpirationDate
        {
            get
            {
                return (DateTime)this[ExpirationDatePropertyName];
            }
            set
            {
                this[ExpirationDatePropertyName] = value;
            }
        }
    }

}
