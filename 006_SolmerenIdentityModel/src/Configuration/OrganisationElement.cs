using System.CodeDom.Compiler;

namespace Solmeren.IdentityModel.Configuration
{
    using System;
    using System.Configuration;
    using System.Diagnostics.Contracts;
    using System.Web.Security;
    using System.Xml.Schema;

    public class OrganisationElement : ConfigurationElement
    {
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        internal const string LanguagePropertyName = "language";

        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        internal const string NamePropertyName = "name";

        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        internal const string UrlPropertyName = "url";

        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        internal const string DisaplayNamePropertyName = "disaplayName";

        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        public override bool IsReadOnly()
        {
            return false;
        }

        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        [ConfigurationProperty(LanguagePropertyName, IsRequired = true, IsKey = true, IsDefaultCollection = false, DefaultValue = "en")]
        [System.ComponentModel.Description("The Language.")]
        public virtual string Language
        {
            get
            {
                return ((string)(base[LanguagePropertyName]));
            }

            set
            {
                base[LanguagePropertyName] = value;
            }
        }

        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        [ConfigurationProperty(NamePropertyName, IsRequired = true, IsKey = false, IsDefaultCollection = false)]
        [System.ComponentModel.Description("The Name.")]
        public virtual string Name
        {
            get
            {
                return ((string)(base[NamePropertyName]));
            }

            set
            {
                base[NamePropertyName] = value;
            }
        }

        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        [ConfigurationProperty(UrlPropertyName, IsRequired = true, IsKey = false, IsDefaultCollection = false)]
        [System.ComponentModel.Description("The Url.")]
        public virtual Uri Url
        {
            get
            {
                return ((Uri)(base[UrlPropertyName]));
            }

            set
            {
                base[UrlPropertyName] = value;
            }
        }

        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        [ConfigurationProperty(DisaplayNamePropertyName, IsRequired = true, IsKey = false, IsDefaultCollection = false)]
        [System.ComponentModel.Description("The DisaplayName.")]
        public virtual string DisaplayName
        {
            get
            {
                return ((string)(base[DisaplayNamePropertyName]));
            }

            set
            {
                base[DisaplayNamePropertyName] = value;
            }
        }
    }
}
