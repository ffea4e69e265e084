namespace Solmeren.IdentityModel.Configuration {
    using System;
    using System.CodeDom.Compiler;
    using System.Configuration;
    using System.Diagnostics.Contracts;
    using Microsoft.IdentityModel;
    using Microsoft.IdentityModel.Configuration;
    using Microsoft.IdentityModel.Diagnostics;
    using Solmeren.IdentityModel.Engine.ArtifactStorage;
    using Diagnostic;

    public class CachesElement : ConfigurationElement {
        [ConfigurationProperty("artifactStorage", IsRequired = false)]
        CustomTypeElement ArtStorage {
            get {
                return (CustomTypeElement)this["artifactStorage"];
            }
            set {
                this["artifactStorage"] = value;
            }
        }

        IArtifactStorage artifactStorage = null;
        public IArtifactStorage ArtifactStorage {
            get {
                if ( artifactStorage == null ) {
                    if ( ArtStorage.IsConfigured ) {
                        artifactStorage = GetArtifactServiceConfiguration(ArtStorage);
                    }
                    else {
                        artifactStorage = new MemCacheArtifactStorage();
                    }
                }
                return artifactStorage;
            }
            set {
                if ( value == null ) {
                    throw DiagnosticTools.ExceptionUtil.ThrowHelperArgumentNull("value");
                }
                artifactStorage = value;
            }
        }

        static IArtifactStorage GetArtifactServiceConfiguration(CustomTypeElement element) {
            Contract.Requires(element != null);

            IArtifactStorage artStorage;
            try {
                artStorage = CustomTypeElement.Resolve<IArtifactStorage>(element, new Object[] { element.ElementAsXml.GetAttribute("initializeData") });
            }
            catch ( ArgumentException exception ) {
                throw DiagnosticTools.ExceptionUtil.ThrowHelperConfigurationError(element, "artifactStorage", exception);
            }
            return artStorage;
        }

        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        public override bool IsReadOnly() {
            return false;
        }
    }
}
