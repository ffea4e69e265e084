using System.CodeDom.Compiler;

namespace Solmeren.IdentityModel.Configuration
{
    using System;
    using System.Configuration;
    using System.Diagnostics.Contracts;
    using System.Web.Security;
    using System.Xml.Schema;

    public class ContactElement : ConfigurationElement
    {
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        internal const string TypePropertyName = "type";

        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        internal const string CompanyPropertyName = "company";

        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        internal const string PersonNamePropertyName = "personName";

        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        internal const string EmailsPropertyName = "emails";

        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        internal const string PhonesPropertyName = "phones";

        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        public override bool IsReadOnly()
        {
            return false;
        }

        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        [ConfigurationProperty(TypePropertyName, IsRequired = true, IsKey = true, IsDefaultCollection = false)]
        [System.ComponentModel.Description("The Type.")]
        public virtual ContactType Type
        {
            get
            {
                return ((ContactType)(base[TypePropertyName]));
            }

            set
            {
                base[TypePropertyName] = value;
            }
        }

        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        [ConfigurationProperty(CompanyPropertyName, IsRequired = false, IsKey = false, IsDefaultCollection = false)]
        [System.ComponentModel.Description("The Company.")]
        public virtual string Company
        {
            get
            {
                return ((string)(base[CompanyPropertyName]));
            }

            set
            {
                base[CompanyPropertyName] = value;
            }
        }

        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        [ConfigurationProperty(PersonNamePropertyName, IsRequired = false, IsKey = false, IsDefaultCollection = false)]
        [System.ComponentModel.Description("The PersonName.")]
        public virtual string PersonName
        {
            get
            {
                return ((string)(base[PersonNamePropertyName]));
            }

            set
            {
                base[PersonNamePropertyName] = value;
            }
        }

        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        [ConfigurationProperty(EmailsPropertyName, IsRequired = false, IsKey = false, IsDefaultCollection = false)]
        [System.ComponentModel.TypeConverter(typeof(System.Configuration.CommaDelimitedStringCollectionConverter))]
        [System.ComponentModel.Description("The Emails.")]
        public virtual CommaDelimitedStringCollection Emails
        {
            get
            {
                return ((CommaDelimitedStringCollection)(base[EmailsPropertyName]));
            }

            set
            {
                base[EmailsPropertyName] = value;
            }
        }

        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        [ConfigurationProperty(PhonesPropertyName, IsRequired = false, IsKey = false, IsDefaultCollection = false)]
        [System.ComponentModel.TypeConverter(typeof(System.Configuration.CommaDelimitedStringCollectionConverter))]
        [System.ComponentModel.Description("The Phones.")]
        public virtual CommaDelimitedStringCollection Phones
        {
            get
            {
                return ((CommaDelimitedStringCollection)(base[PhonesPropertyName]));
            }

            set
            {
                base[PhonesPropertyName] = value;
            }
        }
    }
}
