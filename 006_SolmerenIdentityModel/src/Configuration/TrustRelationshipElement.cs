using System;
using System.Diagnostics.Contracts;
using System.CodeDom.Compiler;
using System.Configuration;
using System.ComponentModel;

namespace Solmeren.IdentityModel.Configuration
{
    /// <summary>
    /// A return party that the local party trusts.
    /// </summary>
    public class TrustRelationshipElement : ConfigurationElement
    {
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        internal const string NamePropertyName = "name";

        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        internal const string RealmPropertyName = "realm";

        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        internal const string EnabledPropertyName = "enabled";

        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        internal const string SigningCertificatePropertyName = "signingCertificate";

        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        internal const string EncryptionCertificatePropertyName = "encryptionCertificate";

        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        internal const string PassiveEndpointsPropertyName = "passiveEndpoints";

        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        internal const string SigningSymmetricKeyPropertyName = "signingSymmetricKey";

        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        public override bool IsReadOnly()
        {
            return false;
        }
    
        /// <summary>
        /// The Name.
        /// </summary>
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        [ConfigurationProperty(TrustRelationshipElement.NamePropertyName, IsRequired=true, IsKey=false, IsDefaultCollection=false)]
        [Description("The Name.")]
        public virtual string Name
        {
            get {
                return ((string)(base[TrustRelationshipElement.NamePropertyName]));
            }
            set {
                base[TrustRelationshipElement.NamePropertyName] = value;
            }
        }
    
        /// <summary>
        /// The Realm.
        /// </summary>
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        [ConfigurationProperty(TrustRelationshipElement.RealmPropertyName, IsRequired=true, IsKey=true, IsDefaultCollection=false)]
        [Description("The Realm.")]
        public virtual System.Uri Realm
        {
            get {
                return ((System.Uri)(base[TrustRelationshipElement.RealmPropertyName]));
            }
            set {
                base[TrustRelationshipElement.RealmPropertyName] = value;
            }
        }
    
        /// <summary>
        /// The Enabled.
        /// </summary>
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        [ConfigurationProperty(TrustRelationshipElement.EnabledPropertyName, IsRequired=false, IsKey=false, IsDefaultCollection=false, DefaultValue=true)]
        [Description("The Enabled.")]
        public virtual bool Enabled
        {
            get {
                return ((bool)(base[TrustRelationshipElement.EnabledPropertyName]));
            }
            set {
                base[TrustRelationshipElement.EnabledPropertyName] = value;
            }
        }
    
        /// <summary>
        /// The SigningCertificate.
        /// </summary>
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        [ConfigurationProperty(TrustRelationshipElement.SigningCertificatePropertyName, IsRequired=false, IsKey=false, IsDefaultCollection=false)]
        [Description("The SigningCertificate.")]
        public virtual CertificateReferenceElement SigningCertificate
        {
            get {
                return ((CertificateReferenceElement)(base[TrustRelationshipElement.SigningCertificatePropertyName]));
            }
            set {
                base[TrustRelationshipElement.SigningCertificatePropertyName] = value;
            }
        }
    
        /// <summary>
        /// The EncryptionCertificate.
        /// </summary>
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        [ConfigurationProperty(TrustRelationshipElement.EncryptionCertificatePropertyName, IsRequired=false, IsKey=false, IsDefaultCollection=false)]
        [Description("The EncryptionCertificate.")]
        public virtual CertificateReferenceElement EncryptionCertificate
        {
            get {
                return ((CertificateReferenceElement)(base[TrustRelationshipElement.EncryptionCertificatePropertyName]));
            }
            set {
                base[TrustRelationshipElement.EncryptionCertificatePropertyName] = value;
            }
        }
    
        /// <summary>
        /// The PassiveEndpoints.
        /// </summary>
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        [ConfigurationProperty(TrustRelationshipElement.PassiveEndpointsPropertyName, IsRequired=false, IsKey=false, IsDefaultCollection=false)]
        [Description("The PassiveEndpoints.")]
        public virtual PassiveEndpointCollection PassiveEndpoints
        {
            get {
                return ((PassiveEndpointCollection)(base[TrustRelationshipElement.PassiveEndpointsPropertyName]));
            }
            set {
                base[TrustRelationshipElement.PassiveEndpointsPropertyName] = value;
            }
        }
    
        /// <summary>
        /// The SigningSymmetricKey.
        /// </summary>
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        [ConfigurationProperty(TrustRelationshipElement.SigningSymmetricKeyPropertyName, IsRequired=false, IsKey=false, IsDefaultCollection=false)]
        [Description("The SigningSymmetricKey.")]
        public virtual SymmetricKeyElement SigningSymmetricKey
        {
            get {
                return ((SymmetricKeyElement)(base[TrustRelationshipElement.SigningSymmetricKeyPropertyName]));
            }
            set {
                base[TrustRelationshipElement.SigningSymmetricKeyPropertyName] = value;
            }
        }
    }
}
