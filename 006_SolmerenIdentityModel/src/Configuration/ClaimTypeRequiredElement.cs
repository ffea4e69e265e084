using System.CodeDom.Compiler;

namespace Solmeren.IdentityModel.Configuration
{
    using System;
    using System.Configuration;
    using System.Diagnostics.Contracts;
    using System.Web.Security;
    using System.Xml.Schema;

    public class ClaimTypeRequiredElement : ConfigurationElement
    {
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        internal const string ClaimTypePropertyName = "type";

        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        public override bool IsReadOnly()
        {
            return false;
        }

        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        [ConfigurationProperty(ClaimTypePropertyName, IsRequired = true, IsKey = true, IsDefaultCollection = false)]
        [System.ComponentModel.Description("The ClaimType.")]
        public virtual Uri ClaimType
        {
            get
            {
                return ((Uri)(base[ClaimTypePropertyName]));
            }

            set
            {
                base[ClaimTypePropertyName] = value;
            }
        }
    }
}
