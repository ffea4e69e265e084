using System.CodeDom.Compiler;
using System.Configuration;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;
using Solmeren.IdentityModel.Protocols;

namespace Solmeren.IdentityModel.Configuration
{
    [ConfigurationCollection(typeof(PassiveEndpointElement), AddItemName = PassiveEndpointElementPropertyName, CollectionType = ConfigurationElementCollectionType.BasicMapAlternate)]
    public class PassiveEndpointCollection : ConfigurationElementCollection
    {

        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        internal const string PassiveEndpointElementPropertyName = "endpoint";

        public void Clear()
        {
            BaseClear();
        }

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
                string result = PassiveEndpointElementPropertyName;
                Contract.Ensures(!ReferenceEquals(result, null), "Contract.Result<string>() != null");
                return result;
            }
        }

        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        protected override bool IsElementName(string elementName)
        {
            return (elementName == PassiveEndpointElementPropertyName);
        }

        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        protected override object GetElementKey(ConfigurationElement element)
        {
            Contract.Requires(!ReferenceEquals(element, null), "element != null");
            object result = ((PassiveEndpointElement)element).EndpointType;
            Contract.Ensures(!ReferenceEquals(result, null), "Contract.Result<object>() != null");
            return result;
        }

        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        protected override ConfigurationElement CreateNewElement()
        {
            ConfigurationElement result = new PassiveEndpointElement();
            Contract.Ensures(!ReferenceEquals(result, null), "Contract.Result<ConfigurationElement>() != null");
            return result;
        }

        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        public void Add(PassiveEndpointElement endpoint)
        {
            BaseAdd(endpoint);
        }

        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        public PassiveEndpointElement GetItemAt(int index)
        {
            return (PassiveEndpointElement)BaseGet(index);
        }

        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        public PassiveEndpointElement GetItemByKey( EndpointType endpointType )
        {
            return (PassiveEndpointElement)BaseGet(endpointType);
        }

        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        public override bool IsReadOnly()
        {
            return false;
        }
    }

}
