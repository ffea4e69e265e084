using System.CodeDom.Compiler;

namespace Solmeren.IdentityModel.Configuration
{
    using System;
    using System.Configuration;
    using System.Diagnostics.Contracts;
    using System.Web.Security;
    using System.Xml.Schema;

    [ConfigurationCollection(typeof(ContactElement), AddItemName = "add", CollectionType = ConfigurationElementCollectionType.BasicMapAlternate)]
    public class ContactCollection : ConfigurationElementCollection
    {
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        internal const string ContactElementPropertyName = "add";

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
                string result = ContactElementPropertyName;
                Contract.Ensures(!(result == null), "Contract.Result<string>() != null");
                return result;
            }
        }

        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        protected override bool IsElementName(string elementName)
        {
            return elementName == ContactElementPropertyName;
        }

        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        protected override object GetElementKey(ConfigurationElement element)
        {
            Contract.Requires(!(element == null), "element != null");
            object result = ((ContactElement)(element)).Type;
            Contract.Ensures(!(result == null), "Contract.Result<object>() != null");
            return result;
        }

        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        protected override ConfigurationElement CreateNewElement()
        {
            ConfigurationElement result = new ContactElement();
            Contract.Ensures(!(result == null), "Contract.Result<ConfigurationElement>() != null");
            return result;
        }

        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        public ContactElement this[int index]
        {
            get
            {
                return ((ContactElement)(BaseGet(index)));
            }
        }

        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        public ContactElement this[object type]
        {
            get
            {
                return ((ContactElement)(BaseGet(type)));
            }
        }

        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        public void Add(ContactElement @add)
        {
            this.BaseAdd(@add);
        }

        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        public void Remove(ContactElement @add)
        {
            base.BaseRemove(GetElementKey(@add));
        }

        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        public ContactElement GetItemAt(int index)
        {
            return ((ContactElement)(BaseGet(index)));
        }

        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        public ContactElement GetItemByKey(ContactType type)
        {
            return ((ContactElement)(BaseGet(type)));
        }

        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        public override bool IsReadOnly()
        {
            return false;
        }
    }
}
