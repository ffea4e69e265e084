using System;
using System.Diagnostics.Contracts;
using System.CodeDom.Compiler;
using System.Configuration;
using System.ComponentModel;

namespace Solmeren.IdentityModel.Configuration
{
    /// <summary>
    /// An element that represents the ArtifactResolutionService endpoint.
    /// </summary>
    public class ArtifactResolutionServiceElement : ConfigurationElement
    {
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        internal const string LocationPropertyName = "location";

        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        public override bool IsReadOnly()
        {
            return false;
        }
    
        /// <summary>
        /// The Location.
        /// </summary>
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        [ConfigurationProperty(ArtifactResolutionServiceElement.LocationPropertyName, IsRequired=true, IsKey=false, IsDefaultCollection=false)]
        [Description("The Location.")]
        public virtual System.Uri Location
        {
            get {
                return ((System.Uri)(base[ArtifactResolutionServiceElement.LocationPropertyName]));
            }
            set {
                base[ArtifactResolutionServiceElement.LocationPropertyName] = value;
            }
        }
    }
}
