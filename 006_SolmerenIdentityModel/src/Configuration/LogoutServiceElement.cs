using System;
using System.Diagnostics.Contracts;
using System.CodeDom.Compiler;
using System.Configuration;
using System.ComponentModel;

namespace Solmeren.IdentityModel.Configuration
{
    /// <summary>
    /// An element that represents the Logout endpoint.
    /// </summary>
    public class LogoutServiceElement : ConfigurationElement
    {
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        internal const string LocationPropertyName = "location";

        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        internal const string BindingPropertyName = "binding";

        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        public override bool IsReadOnly()
        {
            return false;
        }
    
        /// <summary>
        /// The Location.
        /// </summary>
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        [ConfigurationProperty(LogoutServiceElement.LocationPropertyName, IsRequired=true, IsKey=false, IsDefaultCollection=false)]
        [Description("The Location.")]
        public virtual System.Uri Location
        {
            get {
                return ((System.Uri)(base[LogoutServiceElement.LocationPropertyName]));
            }
            set {
                base[LogoutServiceElement.LocationPropertyName] = value;
            }
        }

        /// <summary>
        /// The Binding.
        /// </summary>
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        [ConfigurationProperty(LogoutServiceElement.BindingPropertyName, IsRequired=false, IsKey=false, IsDefaultCollection=false, DefaultValue=PassiveBinding.Redirect)]
        [Description("The Binding.")]
        public virtual PassiveBinding Binding
        {
            get {
                return ((PassiveBinding)(base[LogoutServiceElement.BindingPropertyName]));
            }
            set {
                base[LogoutServiceElement.BindingPropertyName] = value;
            }
        }
    }
}
