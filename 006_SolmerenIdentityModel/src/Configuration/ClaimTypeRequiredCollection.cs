using System.CodeDom.Compiler;

namespace Solmeren.IdentityModel.Configuration
{
    using System;
    using System.Configuration;
    using System.Diagnostics.Contracts;
    using System.Web.Security;
    using System.Xml.Schema;

    [ConfigurationCollection(typeof(ClaimTypeRequiredElement), AddItemName = "claimType", CollectionType = ConfigurationElementCollectionType.BasicMapAlternate)]
    public class ClaimTypeRequiredCollection : ConfigurationElementCollection
    {
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        internal const string ClaimTypeRequiredElementPropertyName = "claimType";

        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        public override ConfigurationElementCollectionType CollectionType
        {
            get
            {
                return ConfigurationElementCollectionType.BasicMapAlternate;
            }
        }

        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        protected override string ElementName
        {
            get
            {
                string result = ClaimTypeRequiredElementPropertyName;
                Contract.Ensures(!(result == null), "Contract.Result<string>() != null");
                return result;
            }
        }

        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        protected override bool IsElementName(string elementName)
        {
            return elementName == ClaimTypeRequiredElementPropertyName;
        }

        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        protected override object GetElementKey(ConfigurationElement element)
        {
            Contract.Requires(!(element == null), "element != null");
            object result = ((ClaimTypeRequiredElement)(element)).ClaimType;
            Contract.Ensures(!(result == null), "Contract.Result<object>() != null");
            return result;
        }

        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        protected override ConfigurationElement CreateNewElement()
        {
            ConfigurationElement result = new ClaimTypeRequiredElement();
            Contract.Ensures(!(result == null), "Contract.Result<ConfigurationElement>() != null");
            return result;
        }

        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        public void Add(ClaimTypeRequiredElement claimType)
        {
            this.BaseAdd(claimType);
        }

        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        public void Remove(ClaimTypeRequiredElement claimType)
        {
            base.BaseRemove(GetElementKey(claimType));
        }

        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        public ClaimTypeRequiredElement GetItemAt(int index)
        {
            return ((ClaimTypeRequiredElement)(BaseGet(index)));
        }

        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        public ClaimTypeRequiredElement GetItemByKey(Uri type)
        {
            return ((ClaimTypeRequiredElement)(BaseGet(type)));
        }

        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        public override bool IsReadOnly()
        {
            return false;
        }
    }
}
