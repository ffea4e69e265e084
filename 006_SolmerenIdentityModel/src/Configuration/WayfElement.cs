namespace Solmeren.IdentityModel.Configuration
{
    using System;
    using System.CodeDom.Compiler;
    using System.Configuration;
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Security.Cryptography.X509Certificates;

    /// <summary>
    /// Idp Element.
    /// </summary>
    [SuppressMessage("Microsoft.Naming", "CA1716:IdentifiersShouldNotMatchKeywords", MessageId = "Security", Justification = "This namespace is determined by base namespace for Microsoft.IdentityModel.")]
    internal class WayfElement : ConfigurationElement
    {
        /// <summary>
        /// Property name: Index.
        /// </summary>
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.0")]
        internal const string IndexPropertyName = "index";

        /// <summary>
        /// Property name: Realm.
        /// </summary>
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.0")]
        internal const string RealmPropertyName = "realm";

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
        /// Gets or sets the Index.
        /// </summary>
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.0")]
        [Description("The Index.")]
        [ConfigurationProperty(IndexPropertyName, IsRequired = true, IsKey = true, IsDefaultCollection = false)]
        public virtual string Index
        {
            get { return (string)this[IndexPropertyName]; }
            set { this[IndexPropertyName] = value; }
        }

        /// <summary>
        /// Gets or sets the Realm.
        /// </summary>
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.0")]
        [Description("The Realm.")]
        [ConfigurationProperty(RealmPropertyName, IsRequired = true, IsKey = false, IsDefaultCollection = false)]
        public virtual Uri Realm
        {
            get { return (Uri)this[RealmPropertyName]; }
            set { this[RealmPropertyName] = value; }
        }
    }
}
