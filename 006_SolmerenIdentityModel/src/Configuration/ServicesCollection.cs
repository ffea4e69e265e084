using System;
using System.CodeDom.Compiler;
using System.Configuration;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;
using System.Linq;

namespace Solmeren.IdentityModel.Configuration
{
    using Protocols;

    [ConfigurationCollection(typeof(EndpointElement), AddItemName = EndpointElementPropertyName, CollectionType = ConfigurationElementCollectionType.BasicMapAlternate)]
    public class ServicesCollection : ConfigurationElementCollection
    {

        [GeneratedCode( "ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801" )]
        internal const string EndpointElementPropertyName = "endpoint";

        /// <summary>
        /// Gets the service corresponding to the given mode and version.
        /// </summary>
        public EndpointElement GetService( string mode, string version )
        {
            return this.Cast<EndpointElement>()
                .FirstOrDefault( e =>    StringComparer.InvariantCultureIgnoreCase.Equals( e.Mode, mode )
                                      && StringComparer.InvariantCultureIgnoreCase.Equals( e.Version, version ) );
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
                string result = EndpointElementPropertyName;
                Contract.Ensures(!ReferenceEquals(result, null), "Contract.Result<string>() != null");
                return result;
            }
        }

        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        protected override bool IsElementName(string elementName)
        {
            return(elementName == EndpointElementPropertyName);
        }

        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        protected override object GetElementKey(ConfigurationElement element)
        {
            Contract.Requires(!ReferenceEquals(element, null), "element != null");
            object result = ((EndpointElement)element).Address;
            Contract.Ensures(!ReferenceEquals(result, null), "Contract.Result<object>() != null");
            return result;
        }

        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        protected override ConfigurationElement CreateNewElement()
        {
            ConfigurationElement result = new EndpointElement();
            Contract.Ensures(!ReferenceEquals(result, null), "Contract.Result<ConfigurationElement>() != null");
            return result;
        }

        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        public void Add(EndpointElement endpoint)
        {
            BaseAdd(endpoint);
        }

        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        public override bool IsReadOnly()
        {
            return false;
        }
    }

}
