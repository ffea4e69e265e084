using System.CodeDom.Compiler;

namespace Solmeren.IdentityModel.Configuration
{
    using System;
    using System.Configuration;
    using System.Diagnostics.Contracts;
    using System.Web.Security;
    using System.Xml.Schema;

    public class RelyingPartyElement : TrustRelationshipElement
    {
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        internal const string TokenLifeTimePropertyName = "tokenLifeTime";

        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        internal const string TokenTypePropertyName = "tokenType";

        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        internal const string FeaturesPropertyName = "features";

        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        internal const string ClaimTypeRequiredPropertyName = "claimTypeRequired";

        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        public override bool IsReadOnly()
        {
            return false;
        }

        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        [ConfigurationProperty(TokenLifeTimePropertyName, IsRequired = false, IsKey = false, IsDefaultCollection = false, DefaultValue = "00.00:00:00")]
        [System.ComponentModel.Description("The TokenLifeTime.")]
        public virtual TimeSpan TokenLifeTime
        {
            get
            {
                return ((TimeSpan)(base[TokenLifeTimePropertyName]));
            }

            set
            {
                base[TokenLifeTimePropertyName] = value;
            }
        }

        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        [ConfigurationProperty(TokenTypePropertyName, IsRequired = false, IsKey = false, IsDefaultCollection = false)]
        [System.ComponentModel.Description("The TokenType.")]
        public virtual string TokenType
        {
            get
            {
                return ((string)(base[TokenTypePropertyName]));
            }

            set
            {
                base[TokenTypePropertyName] = value;
            }
        }

        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        [ConfigurationProperty(FeaturesPropertyName, IsRequired = false, IsKey = false, IsDefaultCollection = false)]
        [System.ComponentModel.TypeConverter(typeof(System.Configuration.CommaDelimitedStringCollectionConverter))]
        [System.ComponentModel.Description("The Features.")]
        public virtual CommaDelimitedStringCollection Features
        {
            get
            {
                return ((CommaDelimitedStringCollection)(base[FeaturesPropertyName]));
            }

            set
            {
                base[FeaturesPropertyName] = value;
            }
        }

        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        [ConfigurationProperty(ClaimTypeRequiredPropertyName, IsRequired = false, IsKey = false, IsDefaultCollection = false)]
        [System.ComponentModel.Description("The ClaimTypeRequired.")]
        public virtual ClaimTypeRequiredCollection ClaimTypeRequired
        {
            get
            {
                return ((ClaimTypeRequiredCollection)(base[ClaimTypeRequiredPropertyName]));
            }

            set
            {
                base[ClaimTypeRequiredPropertyName] = value;
            }
        }
    }
}
