using System.Diagnostics.Contracts;
using System.CodeDom.Compiler;
using System.Configuration;
using System.ComponentModel;

namespace Solmeren.IdentityModel.Configuration
{
    /// <summary>
    /// A Claims provider that the local party trusts.
    /// </summary>
    public class ClaimsProviderElement : TrustRelationshipElement
    {
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        internal const string ImageUrlPropertyName = "imageUrl";

        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        public override bool IsReadOnly()
        {
            return false;
        }
    
        /// <summary>
        /// The ImageUrl.
        /// </summary>
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        [ConfigurationProperty(ClaimsProviderElement.ImageUrlPropertyName, IsRequired=false, IsKey=false, IsDefaultCollection=false)]
        [Description("The ImageUrl.")]
        public virtual string ImageUrl
        {
            get {
                return ((string)(base[ClaimsProviderElement.ImageUrlPropertyName]));
            }
            set {
                base[ClaimsProviderElement.ImageUrlPropertyName] = value;
            }
        }
    }
}
