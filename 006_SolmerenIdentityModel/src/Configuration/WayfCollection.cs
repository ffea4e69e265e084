namespace Solmeren.IdentityModel.Configuration
{
    using System;
    using System.CodeDom.Compiler;
    using System.Configuration;
    using System.Diagnostics.CodeAnalysis;
    using System.Diagnostics.Contracts;

    /// <summary>
    /// Configuration element collection.
    /// </summary>
    [SuppressMessage("Microsoft.Naming", "CA1716:IdentifiersShouldNotMatchKeywords", MessageId = "Security", Justification = "This namespace is determined by base namespace for Microsoft.IdentityModel.")]
    [ConfigurationCollection(typeof(WayfElement), CollectionType = ConfigurationElementCollectionType.BasicMapAlternate, AddItemName = "add")]
    internal class WayfCollection : ConfigurationElementCollection
    {
        /// <summary>
        /// Property name: Idp.
        /// </summary>
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.0")]
        internal const string WayfElementPropertyName = "add";

        /// <summary>
        /// Gets the collection type.
        /// </summary>
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.0")]
        public override ConfigurationElementCollectionType CollectionType
        {
            get
            {
                return ConfigurationElementCollectionType.BasicMapAlternate;
            }
        }

        /// <summary>
        /// Gets the element name.
        /// </summary>
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.0")]
        protected override string ElementName
        {
            get
            {
                var stringValue = WayfElementPropertyName;
                var result = stringValue;
                Contract.Ensures(result != null);
                return result;
            }
        }

        /// <summary>
        /// Determines if the element name matches.
        /// </summary>
        /// <param name="elementName">Name of element to check.</param>
        /// <returns>True if there's a match, otherwise false.</returns>
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.0")]
        protected override bool IsElementName(string elementName)
        {
            return elementName == WayfElementPropertyName;
        }

        /// <summary>
        /// Gets element key.
        /// </summary>
        /// <param name="element">Gets the key of the element.</param>
        /// <returns>Key of element.</returns>
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.0")]
        protected override object GetElementKey(ConfigurationElement element)
        {
            Contract.Requires(element != null);
            var objValue = ((WayfElement)element).Index;
            var result = objValue;
            Contract.Ensures(result != null);
            return result;
        }

        /// <summary>
        /// Creates a new element.
        /// </summary>
        /// <returns>Config element.</returns>
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.0")]
        protected override ConfigurationElement CreateNewElement()
        {
            var configEle = new WayfElement();
            var result = configEle;
            Contract.Ensures(result != null);
            return result;
        }

        /// <summary>
        /// Gets the <seealso cref="WayfElement"/> at specified location.
        /// </summary>
        /// <param name="index">Index of the object.</param>
        /// <returns>The element at the specified index.</returns>
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.0")]
        public WayfElement this[int index]
        {
            get
            {
                return (WayfElement)this.BaseGet(index);
            }           
        }

        /// <summary>
        /// Gets the <seealso cref="WayfElement"/> at specified location.
        /// </summary>
        /// <param name="index">Index of the object.</param>
        /// <returns>The element at the specified index.</returns>
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.0")]
        public WayfElement this[object index]
        {
            get
            {
                return (WayfElement)this.BaseGet(index);
            }            
        }

        /// <summary>
        /// Adds a config element.
        /// </summary>
        /// <param name="add">The element to add.</param>
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.0")]
        public void Add(WayfElement add)
        {
            this.BaseAdd(add);
        }

        /// <summary>
        /// Removes a config element.
        /// </summary>
        /// <param name="add">The element to remove.</param>
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.0")]
        public void Remove(WayfElement add)
        {
            this.BaseRemove(this.GetElementKey(add));
        }

        /// <summary>
        /// Gets the item at the initialized object.
        /// </summary>
        /// <param name="index">Object index.</param>
        /// <returns>Object at the specified index.</returns>
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.0")]
        public WayfElement GetItemAt(int index)
        {
            return (WayfElement)this.BaseGet(index);
        }

        /// <summary>
        /// Gets the item with the specified key.
        /// </summary>
        /// <param name="index">Object key.</param>
        /// <returns>Object with the specified key.</returns>
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.0")]
        public WayfElement GetItemByKey(string index)
        {
            return (WayfElement)this.BaseGet(index);
        }

        /// <summary>
        /// This is a modifiable configuration element, so always returns false.
        /// </summary>
        /// <returns>False, always.</returns>
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.0")]
        public override bool IsReadOnly()
        {
            return false;
        }
    }
}
