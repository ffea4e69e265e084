namespace Solmeren.IdentityModel.Configuration {
	using System;
	using System.CodeDom.Compiler;
	using System.Configuration;
	using System.ComponentModel;
	using System.Diagnostics;
	using System.Diagnostics.CodeAnalysis;
	
	/// <summary>
	/// Represents the schema for "endpoint" 
	/// under the custom configuration  element.
	/// </summary>
	[ConfigurationCollection(typeof(TrustEndpointElement), CollectionType=ConfigurationElementCollectionType.BasicMapAlternate, AddItemName=TrustEndpointCollection.TrustEndpointElementPropertyName)]
	public partial class TrustEndpointCollection : ConfigurationElementCollection {
		
		/// <summary>
		/// Specifies the type of configuration collection.
		/// </summary>
		[GeneratedCodeAttribute("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
		public override ConfigurationElementCollectionType CollectionType {
			get {
				return ConfigurationElementCollectionType.BasicMapAlternate;
			}
		}
		
		/// <summary>
		/// Gets the name used to identify this 
		/// colllection of elements in the configuration file when overridden in a derived class.
		/// </summary>
		[GeneratedCodeAttribute("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
		protected override string ElementName {
			get {
				return TrustEndpointCollection.TrustEndpointElementPropertyName;
			}
		}

		/// <summary>
		/// Indicates whether the specified ConfigurationElement exists in the ConfigurationElementCollection.
		/// </summary>
		[GeneratedCodeAttribute("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
		protected override bool IsElementName(string elementName) {
			return (elementName == TrustEndpointCollection.TrustEndpointElementPropertyName);
		}
		
		/// <summary>
		/// Gets the element key for a specified configuration element.
		/// </summary>
		[GeneratedCodeAttribute("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
		protected override object GetElementKey(ConfigurationElement element) {
			Debug.Assert(element != null, "element != null");
			return ((TrustEndpointElement)(element)).Address;
		}
		
		/// <summary>
		/// Creates a new TrustEndpointElement.
		/// </summary>
		[GeneratedCodeAttribute("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
		protected override ConfigurationElement CreateNewElement() {
			return new TrustEndpointElement();
		}
		
		/// <summary>
		/// Adds a ConfigurationElement to the ConfigurationElementCollection.
		/// </summary>
		[GeneratedCodeAttribute("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
		public void Add(TrustEndpointElement endpoint) {
			this.BaseAdd(endpoint);
		}
		
		/// <summary>
		/// Indicates whether the ConfigurationElement is read-only.
		/// </summary>
		[GeneratedCodeAttribute("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
		public override bool IsReadOnly() {
			return false;
		}
		
		/// <summary>
		/// Represents the "endpoint" collection property path.
		/// </summary>
		[GeneratedCodeAttribute("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
		internal const string TrustEndpointElementPropertyName = "endpoint";

		/// <summary>
		/// Gets or sets the BaseAddress.
		/// </summary>
		[GeneratedCodeAttribute("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
		[ConfigurationPropertyAttribute(BaseAddressPropertyName, IsRequired=false, IsKey=false, IsDefaultCollection=false)]
		[DescriptionAttribute("The BaseAddress.")]
		public virtual Uri BaseAddress {
			get {
				return ((Uri)(this[BaseAddressPropertyName]));
			}
			set {
				this[BaseAddressPropertyName] = value;
			}
		}
		
		/// <summary>
		/// Represents the "baseAddress" property name.
		/// </summary>
		[GeneratedCodeAttribute("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
		internal const string BaseAddressPropertyName = "baseAddress";
	}
}
