using System;
using System.Diagnostics.Contracts;
using System.CodeDom.Compiler;
using System.Configuration;
using System.ComponentModel;

namespace Solmeren.IdentityModel.Configuration
{
    /// <summary>
    /// A reference to a claim type description.
    /// </summary>
    public class ClaimDescriptionElement : ConfigurationElement
    {
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        internal const string NamePropertyName = "name";

        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        internal const string TypePropertyName = "type";

        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        internal const string AttributeStorePropertyName = "attributeStore";

        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        internal const string ParameterPropertyName = "parameter";

        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        internal const string PublishPropertyName = "publish";

        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        public override bool IsReadOnly()
        {
            return false;
        }
    
        /// <summary>
        /// The Name.
        /// </summary>
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        [ConfigurationProperty(ClaimDescriptionElement.NamePropertyName, IsRequired=true, IsKey=false, IsDefaultCollection=false)]
        [Description("The Name.")]
        public virtual string Name
        {
            get {
                return ((string)(base[ClaimDescriptionElement.NamePropertyName]));
            }
            set {
                base[ClaimDescriptionElement.NamePropertyName] = value;
            }
        }
    
        /// <summary>
        /// The Type.
        /// </summary>
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        [ConfigurationProperty(ClaimDescriptionElement.TypePropertyName, IsRequired=true, IsKey=true, IsDefaultCollection=false)]
        [Description("The Type.")]
        public virtual string Type
        {
            get {
                return ((string)(base[ClaimDescriptionElement.TypePropertyName]));
            }
            set {
                base[ClaimDescriptionElement.TypePropertyName] = value;
            }
        }
    
        /// <summary>
        /// The AttributeStore.
        /// </summary>
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        [ConfigurationProperty(ClaimDescriptionElement.AttributeStorePropertyName, IsRequired=true, IsKey=false, IsDefaultCollection=false)]
        [Description("The AttributeStore.")]
        public virtual string AttributeStore
        {
            get {
                return ((string)(base[ClaimDescriptionElement.AttributeStorePropertyName]));
            }
            set {
                base[ClaimDescriptionElement.AttributeStorePropertyName] = value;
            }
        }
    
        /// <summary>
        /// The Parameter.
        /// </summary>
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        [ConfigurationProperty(ClaimDescriptionElement.ParameterPropertyName, IsRequired=true, IsKey=false, IsDefaultCollection=false)]
        [Description("The Parameter.")]
        public virtual string Parameter
        {
            get {
                return ((string)(base[ClaimDescriptionElement.ParameterPropertyName]));
            }
            set {
                base[ClaimDescriptionElement.ParameterPropertyName] = value;
            }
        }
    
        /// <summary>
        /// The Publish.
        /// </summary>
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        [ConfigurationProperty(ClaimDescriptionElement.PublishPropertyName, IsRequired=false, IsKey=false, IsDefaultCollection=false, DefaultValue=true)]
        [Description("The Publish.")]
        public virtual bool Publish
        {
            get {
                return ((bool)(base[ClaimDescriptionElement.PublishPropertyName]));
            }
            set {
                base[ClaimDescriptionElement.PublishPropertyName] = value;
            }
        }
    }
}
