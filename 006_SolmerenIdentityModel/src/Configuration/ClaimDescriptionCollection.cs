using System;
using System.Diagnostics.Contracts;
using System.CodeDom.Compiler;
using System.Configuration;
using System.ComponentModel;

namespace Solmeren.IdentityModel.Configuration
{
    /// <summary>
    /// A collection of claim descriptions.
    /// </summary>
    [ConfigurationCollection(typeof(ClaimDescriptionElement), CollectionType=ConfigurationElementCollectionType.BasicMapAlternate, AddItemName="add")]
    public class ClaimDescriptionCollection : ConfigurationElementCollection
    {
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        internal const string ClaimDescriptionElementPropertyName = "add";

        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        internal const string NameIdentifierTypePropertyName = "nameIdentifierType";

        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        internal const string NameIdentifierFormatPropertyName = "nameIdentifierFormat";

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
                return ClaimDescriptionCollection.ClaimDescriptionElementPropertyName;
            }
        }
    
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        protected override bool IsElementName(string elementName)
        {
            return (elementName == ClaimDescriptionCollection.ClaimDescriptionElementPropertyName);
        }
    
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        protected override object GetElementKey(ConfigurationElement element)
        {
            System.Diagnostics.Contracts.Contract.Requires((element != null));
            System.Diagnostics.Contracts.Contract.Ensures(System.Diagnostics.Contracts.Contract.Result<object>() != null);
            return ((ClaimDescriptionElement)(element)).Type;
        }

        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        protected override ConfigurationElement CreateNewElement()
        {
            System.Diagnostics.Contracts.Contract.Ensures(System.Diagnostics.Contracts.Contract.Result<ConfigurationElement>() != null);
            return new ClaimDescriptionElement();
        }
    
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        public ClaimDescriptionElement this[int index]
        {
            get {
                return (ClaimDescriptionElement)(BaseGet(index));
            }
        }
    
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        public ClaimDescriptionElement this[object type]
        {
            get {
                return (ClaimDescriptionElement)(BaseGet(type));
            }
        }

        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        public void Add(ClaimDescriptionElement add)
        {
            base.BaseAdd(add);
        }

        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        public void Remove(ClaimDescriptionElement add)
        {
            BaseRemove(GetElementKey(add));
        }
    
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        public ClaimDescriptionElement GetItemAt(int index)
        {
            return ((ClaimDescriptionElement)(BaseGet(index)));
        }
    
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        public ClaimDescriptionElement GetItemByKey(string type)
        {
            return ((ClaimDescriptionElement)(BaseGet(type)));
        }
    
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        public override bool IsReadOnly()
        {
            return false;
        }
    
        /// <summary>
        /// The NameIdentifierType.
        /// </summary>
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        [ConfigurationProperty(ClaimDescriptionCollection.NameIdentifierTypePropertyName, IsRequired=false, IsKey=false, IsDefaultCollection=false)]
        [Description("The NameIdentifierType.")]
        public virtual System.Uri NameIdentifierType
        {
            get {
                return ((System.Uri)(base[ClaimDescriptionCollection.NameIdentifierTypePropertyName]));
            }
            set {
                base[ClaimDescriptionCollection.NameIdentifierTypePropertyName] = value;
            }
        }
    
        /// <summary>
        /// The NameIdentifierFormat.
        /// </summary>
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        [ConfigurationProperty(ClaimDescriptionCollection.NameIdentifierFormatPropertyName, IsRequired=false, IsKey=false, IsDefaultCollection=false, DefaultValue="urn:oasis:names:tc:SAML:1.1:nameid-format:unspecified")]
        [Description("The NameIdentifierFormat.")]
        public virtual System.Uri NameIdentifierFormat
        {
            get {
                return ((System.Uri)(base[ClaimDescriptionCollection.NameIdentifierFormatPropertyName]));
            }
            set {
                base[ClaimDescriptionCollection.NameIdentifierFormatPropertyName] = value;
            }
        }
    }
}
