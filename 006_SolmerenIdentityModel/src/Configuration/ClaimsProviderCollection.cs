namespace Solmeren.IdentityModel.Configuration {
    using System;
    using System.CodeDom.Compiler;
    using System.Configuration;
    using System.Diagnostics.Contracts;
    using System.Security.Cryptography.X509Certificates;
    using Microsoft.IdentityModel.Configuration;
    using Solmeren.IdentityModel.Protocols;

    [ConfigurationCollection(typeof(ClaimsProviderElement), CollectionType = ConfigurationElementCollectionType.BasicMapAlternate, AddItemName = ClaimsProviderElementPropertyName)]
    public class ClaimsProviderCollection : ConfigurationElementCollection {
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        internal const string ClaimsProviderElementPropertyName = "claimsProvider";

        public TrustRelationshipElement GetItemByRealm(Uri realm) {
            Contract.Requires<ArgumentNullException>(realm != null, "realm");
            Contract.Requires<ArgumentException>(realm.IsAbsoluteUri, "realm");

            var item = GetItemByKey(realm);
            return (item != null && item.Enabled) ? item : null;
        }

        public TrustRelationshipElement GetItemBySourceId(byte[] sourceId) {
            Contract.Requires<ArgumentNullException>(sourceId != null, "sourceId");
            Contract.Requires<ArgumentException>(sourceId.Length == 20, "sourceId");

            foreach ( TrustRelationshipElement claimsProvider in this ) {
                if ( claimsProvider.Enabled && SamlArtifact.ArraysEqual(sourceId, SamlArtifact.CreateSourceId(claimsProvider.Realm.AbsoluteUri)) ) {
                    return claimsProvider;
                }
            }
            return null;
        }

        public TrustRelationshipElement GetItemBySigningCertificate(X509Certificate2 certificate) {
            Contract.Requires<ArgumentNullException>( certificate != null, "certificate" );

            foreach ( TrustRelationshipElement trustRelationshipElement in this ) {
                if ( trustRelationshipElement.Enabled &&
                     trustRelationshipElement.SigningCertificate != null &&
                     trustRelationshipElement.SigningCertificate.Certificate != null &&
                     CertificateUtil.IsCertificateRawDataEqual( trustRelationshipElement.SigningCertificate.Certificate, certificate )) {
                    return trustRelationshipElement;
                }
            }
            return null;
        }

        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        public override ConfigurationElementCollectionType CollectionType
        {
            get {
                return ConfigurationElementCollectionType.BasicMapAlternate;
            }
        }

        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        protected override string ElementName
        {
            get {
                Contract.Ensures(Contract.Result<string>() != null);
                string result = ClaimsProviderElementPropertyName;
                return result;
            }
        }

        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        protected override bool IsElementName(string elementName) {
            return elementName == ClaimsProviderElementPropertyName;
        }

        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        protected override object GetElementKey(ConfigurationElement element) {
            Contract.Requires(!ReferenceEquals(element, null));
            Contract.Ensures(Contract.Result<object>() != null);

            object result = ((ClaimsProviderElement)element).Realm;
            return result;
        }

        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        protected override ConfigurationElement CreateNewElement() {
            Contract.Ensures(Contract.Result<ConfigurationElement>() != null);
            ConfigurationElement result = new ClaimsProviderElement();
            return result;
        }

        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        public void Add(ClaimsProviderElement claimsProvider) {
            BaseAdd(claimsProvider);
        }

        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        public void Remove(ClaimsProviderElement claimsProvider) {
            BaseRemove(GetElementKey(claimsProvider));
        }

        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        public ClaimsProviderElement GetItemAt(int index) {
            return (ClaimsProviderElement)BaseGet(index);
        }

        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        public ClaimsProviderElement GetItemByKey(Uri realm) {
            return (ClaimsProviderElement)BaseGet(realm);
        }

        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        public override bool IsReadOnly() {
            return false;
        }
    }
}
