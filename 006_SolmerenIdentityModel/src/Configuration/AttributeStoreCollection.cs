using System;
using System.Diagnostics.Contracts;
using System.CodeDom.Compiler;
using System.Configuration;

namespace Solmeren.IdentityModel.Configuration
{
    /// <summary>
    /// A store to obtain attribute values from. Could be a directory service, database, etc.
    /// </summary>
    [ConfigurationCollection(typeof(AttributeStoreElement), CollectionType=ConfigurationElementCollectionType.BasicMapAlternate, AddItemName="add")]
    public class AttributeStoreCollection : ConfigurationElementCollection
    {
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        internal const string AttributeStoreElementPropertyName = "add";

        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        public override ConfigurationElementCollectionType CollectionType
        {
            get {
                return ConfigurationElementCollectionType.BasicMapAlternate;
            }
        }
    
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        protected override string ElementName
        {
            get {
                System.Diagnostics.Contracts.Contract.Ensures(System.Diagnostics.Contracts.Contract.Result<string>() != null);
                return AttributeStoreCollection.AttributeStoreElementPropertyName;
            }
        }
    
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        protected override bool IsElementName(string elementName)
        {
            return (elementName == AttributeStoreCollection.AttributeStoreElementPropertyName);
        }
    
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        protected override object GetElementKey(ConfigurationElement element)
        {
            System.Diagnostics.Contracts.Contract.Requires((element != null));
            System.Diagnostics.Contracts.Contract.Ensures(System.Diagnostics.Contracts.Contract.Result<object>() != null);
            return ((AttributeStoreElement)(element)).TypeName;
        }

        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        protected override ConfigurationElement CreateNewElement()
        {
            System.Diagnostics.Contracts.Contract.Ensures(System.Diagnostics.Contracts.Contract.Result<ConfigurationElement>() != null);
            return new AttributeStoreElement();
        }
    
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        public AttributeStoreElement this[int index]
        {
            get {
                return (AttributeStoreElement)(BaseGet(index));
            }
        }
    
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        public AttributeStoreElement this[object typeName]
        {
            get {
                return (AttributeStoreElement)(BaseGet(typeName));
            }
        }

        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        public void Add(AttributeStoreElement add)
        {
            base.BaseAdd(add);
        }
    
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        public AttributeStoreElement GetItemAt(int index)
        {
            return ((AttributeStoreElement)(BaseGet(index)));
        }
    
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        public AttributeStoreElement GetItemByKey(Type typeName)
        {
            return ((AttributeStoreElement)(BaseGet(typeName)));
        }
    
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        public override bool IsReadOnly()
        {
            return false;
        }
    }
}
