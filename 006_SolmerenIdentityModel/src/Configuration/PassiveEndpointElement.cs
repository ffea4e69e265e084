using System;
using System.Diagnostics.Contracts;
using System.CodeDom.Compiler;
using System.Configuration;
using System.ComponentModel;

namespace Solmeren.IdentityModel.Configuration
{
    /// <summary>
    /// An element that represents an endpoint in an identity provider.
    /// </summary>
    public class PassiveEndpointElement : ConfigurationElement
    {
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        internal const string LocationPropertyName = "location";

        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        internal const string BindingPropertyName = "binding";

        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        internal const string EndpointTypePropertyName = "endpointType";

        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        internal const string ArtifactResolutionServicePropertyName = "artifactResolutionService";

        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        internal const string LogoutServicePropertyName = "logoutService";

        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        public override bool IsReadOnly()
        {
            return false;
        }
    
        /// <summary>
        /// The Location.
        /// </summary>
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        [ConfigurationProperty(PassiveEndpointElement.LocationPropertyName, IsRequired=true, IsKey=false, IsDefaultCollection=false)]
        [Description("The Location.")]
        public virtual System.Uri Location
        {
            get {
                return ((System.Uri)(base[PassiveEndpointElement.LocationPropertyName]));
            }
            set {
                base[PassiveEndpointElement.LocationPropertyName] = value;
            }
        }
    
        /// <summary>
        /// The Binding.
        /// </summary>
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        [ConfigurationProperty(PassiveEndpointElement.BindingPropertyName, IsRequired=false, IsKey=false, IsDefaultCollection=false)]
        [Description("The Binding.")]
        public virtual PassiveBinding Binding
        {
            get {
                return ((PassiveBinding)(base[PassiveEndpointElement.BindingPropertyName]));
            }
            set {
                base[PassiveEndpointElement.BindingPropertyName] = value;
            }
        }
    
        /// <summary>
        /// The EndpointType.
        /// </summary>
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        [ConfigurationProperty(PassiveEndpointElement.EndpointTypePropertyName, IsRequired=true, IsKey=true, IsDefaultCollection=false)]
        [Description("The EndpointType.")]
        public virtual Solmeren.IdentityModel.Protocols.EndpointType EndpointType
        {
            get {
                return ((Solmeren.IdentityModel.Protocols.EndpointType)(base[PassiveEndpointElement.EndpointTypePropertyName]));
            }
            set {
                base[PassiveEndpointElement.EndpointTypePropertyName] = value;
            }
        }

        /// <summary>
        /// The ArtifactResolutionService.
        /// </summary>
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        [ConfigurationProperty(PassiveEndpointElement.ArtifactResolutionServicePropertyName, IsRequired=false, IsKey=false, IsDefaultCollection=false)]
        [Description("The ArtifactResolutionService.")]
        public virtual ArtifactResolutionServiceElement ArtifactResolutionService
        {
            get {
                return ((ArtifactResolutionServiceElement)(base[PassiveEndpointElement.ArtifactResolutionServicePropertyName]));
            }
            set {
                base[PassiveEndpointElement.ArtifactResolutionServicePropertyName] = value;
            }
        }

        /// <summary>
        /// The LogoutService.
        /// </summary>
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        [ConfigurationProperty(PassiveEndpointElement.LogoutServicePropertyName, IsRequired = false, IsKey = false, IsDefaultCollection = false)]
        [Description("The LogoutService.")]
        public virtual LogoutServiceElement LogoutService
        {
            get
            {
                return ((LogoutServiceElement)(base[PassiveEndpointElement.LogoutServicePropertyName]));
            }
            set
            {
                base[PassiveEndpointElement.LogoutServicePropertyName] = value;
            }
        }
    }
}
