using System.CodeDom.Compiler;

namespace Solmeren.IdentityModel.Configuration
{
    using System.Configuration;
    using System.Diagnostics.Contracts;
    using System.Web.Security;
    using System.Xml.Schema;

    public class AttributeStoreConfigurationElement : ConfigurationElement
    {
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        internal const string AttrbuteStoresPropertyName = "attrbuteStores";

        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        internal const string ClaimDescriptionsPropertyName = "claimDescriptions";

        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        public override bool IsReadOnly()
        {
            return false;
        }

        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        [ConfigurationProperty(AttrbuteStoresPropertyName, IsRequired = false, IsKey = false, IsDefaultCollection = false)]
        [System.ComponentModel.Description("The AttrbuteStores.")]
        public virtual AttributeStoreCollection AttrbuteStores
        {
            get
            {
                return ((AttributeStoreCollection)(base[AttrbuteStoresPropertyName]));
            }

            set
            {
                base[AttrbuteStoresPropertyName] = value;
            }
        }

        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        [ConfigurationProperty(ClaimDescriptionsPropertyName, IsRequired = false, IsKey = false, IsDefaultCollection = false)]
        [System.ComponentModel.Description("The ClaimDescriptions.")]
        public virtual ClaimDescriptionCollection ClaimDescriptions
        {
            get
            {
                return ((ClaimDescriptionCollection)(base[ClaimDescriptionsPropertyName]));
            }

            set
            {
                base[ClaimDescriptionsPropertyName] = value;
            }
        }
    }
}
