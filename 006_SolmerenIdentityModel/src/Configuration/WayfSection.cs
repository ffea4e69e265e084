namespace Solmeren.IdentityModel.Configuration
{
    using System.CodeDom.Compiler;
    using System.Configuration;
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;

    /// <summary>
    /// WayfSection.
    /// </summary>
    [SuppressMessage("Microsoft.Naming", "CA1716:IdentifiersShouldNotMatchKeywords", MessageId = "Security", Justification = "This namespace is determined by base namespace for Microsoft.IdentityModel.")]
    internal class WayfSection : ConfigurationSection
    {
        /// <summary>
        /// Property name: Mapping.
        /// </summary>
         [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.0")]
        internal const string MappingPropertyName = "mapping";

        /// <summary>
        /// This is a modifiable configuration element, so always returns false.
        /// </summary>
        /// <returns>False, always.</returns>
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.0")]
        public override bool IsReadOnly()
        {
            return false;
        }

        /// <summary>
        /// Gets or sets the Mapping.
        /// </summary>
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.0")]
        [Description("The Mapping.")]
        [ConfigurationProperty(MappingPropertyName, IsRequired = false, IsKey = false, IsDefaultCollection = false)]
        public virtual WayfCollection Mapping
        {
            get { return (WayfCollection)this[MappingPropertyName]; }
            set { this[MappingPropertyName] = value; }
        }

        /// <summary>
        /// Name of the WAYF section.
        /// </summary>
        private const string WayfSectionName = "solmeren.identityModel/wayf";

        /// <summary>
        /// Gets the WayfSection from the configuration file.
        /// </summary>
        /// <value>
        /// The WayfSection found within current context config failes. 
        /// </value>
        public static WayfSection Current
        {
            get
            {
                WayfSection result = ConfigurationManager.GetSection(WayfSectionName) as WayfSection;
                if (result == null)
                {
                    result = new WayfSection();
                }

                return result;
            }            
        }
    }
}
