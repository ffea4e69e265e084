namespace Solmeren.IdentityModel.Configuration
{
    using System;
    using System.CodeDom.Compiler;
    using System.Configuration;
    using System.Diagnostics.CodeAnalysis;
    using System.Diagnostics.Contracts;
    using Solmeren.IdentityModel.Protocols;

    [ConfigurationCollection(typeof(RelyingPartyElement), AddItemName = RelyingPartyElementPropertyName, CollectionType = ConfigurationElementCollectionType.BasicMapAlternate)]
    public class RelyingPartyCollection : ConfigurationElementCollection
    {
        /// <summary>
        /// Gets the <see cref="RelyingPartyElement"/> with a matching
        /// realm.
        /// </summary>
        /// <param name="realm">Realm of the relying party</param>
        /// <returns>Returns a matching <see cref="RelyingPartyElement"/>. If none are found,
        /// a null reference is returned.</returns>
        public RelyingPartyElement GetItemByRealm( Uri realm )
        {
            RuntimeFailureMethods.Requires<ArgumentNullException>( realm != null, "realm", "realm != null" );
            RuntimeFailureMethods.Requires<ArgumentException>( realm.IsAbsoluteUri, "realm", "realm.IsAbsoluteUri" );

            RelyingPartyElement r = this.GetItemByKey( realm );
            return ( r != null && r.Enabled ) ? r : null;
        }

        /// <summary>
        /// Gets a matching <see cref="RelyingPartyElement"/> given the relying party source identifier.
        /// </summary>
        /// <param name="sourceId">The relying party source identifier.</param>
        /// <returns>Returns a matching <see cref="RelyingPartyElement"/>. If none are found,
        /// a null reference is returned.</returns>
        public RelyingPartyElement GetItemBySourceId( byte[] sourceId )
        {
            RuntimeFailureMethods.Requires<ArgumentNullException>( sourceId != null, "sourceId", "sourceId != null" );
            RuntimeFailureMethods.Requires<ArgumentException>( sourceId.Length == 20, "sourceId", "sourceId.Length == 20" );

            foreach ( RelyingPartyElement relyingParty in this )
            {
                if ( relyingParty.Enabled )
                {
                    if ( SamlArtifact.ArraysEqual( sourceId, SamlArtifact.CreateSourceId( relyingParty.Realm.AbsoluteUri ) ) )
                    {
                        return relyingParty;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Gets a matching <see cref="RelyingPartyElement"/> given the relying party certificate.
        /// </summary>
        /// <param name="certificate">The relying party certificate.</param>
        /// <returns>Returns a matching <see cref="RelyingPartyElement"/>. If none are found,
        /// a null reference is returned.</returns>
        public RelyingPartyElement GetItemBySigningCertificate( System.Security.Cryptography.X509Certificates.X509Certificate2 certificate )
        {
            RuntimeFailureMethods.Requires<ArgumentNullException>( certificate != null, "certificate", "certificate != null" );

            foreach ( RelyingPartyElement relyingParty in this )
            {
                if ( relyingParty.Enabled
                     && relyingParty.SigningCertificate != null
                     && relyingParty.SigningCertificate.Certificate != null )
                {
                    if ( CertificateUtil.IsCertificateRawDataEqual( relyingParty.SigningCertificate.Certificate, certificate ) )
                    {
                        return relyingParty;
                    }
                }
            }

            return null;
        }

        #region Generated Code

        [GeneratedCode( "ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801" )]
        internal const string RelyingPartyElementPropertyName = "relyingParty";

        [GeneratedCode( "ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801" )]
        public override ConfigurationElementCollectionType CollectionType
        {
            get
            {
                return ConfigurationElementCollectionType.BasicMapAlternate;
            }
        }

        [GeneratedCode( "ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801" )]
        protected override string ElementName
        {
            get
            {
                string result = RelyingPartyElementPropertyName;
                Contract.Ensures( !ReferenceEquals( result, null ), "Contract.Result<string>() != null" );
                return result;
            }
        }

        [GeneratedCode( "ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801" )]
        protected override bool IsElementName( string elementName )
        {
            return elementName == RelyingPartyElementPropertyName;
        }

        [GeneratedCode( "ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801" )]
        protected override object GetElementKey( ConfigurationElement element )
        {
            Contract.Requires( !ReferenceEquals( element, null ), "element != null" );
            object result = ( (RelyingPartyElement)element ).Realm;
            Contract.Ensures( !ReferenceEquals( result, null ), "Contract.Result<object>() != null" );
            return result;
        }

        [GeneratedCode( "ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801" )]
        protected override ConfigurationElement CreateNewElement()
        {
            ConfigurationElement result = new RelyingPartyElement();
            Contract.Ensures( !ReferenceEquals( result, null ), "Contract.Result<ConfigurationElement>() != null" );
            return result;
        }

        [GeneratedCode( "ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801" )]
        public void Add( RelyingPartyElement relyingParty )
        {
            BaseAdd( relyingParty );
        }

        [GeneratedCode( "ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801" )]
        public void Remove( RelyingPartyElement relyingParty )
        {
            BaseRemove( this.GetElementKey( relyingParty ) );
        }

        [GeneratedCode( "ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801" )]
        public RelyingPartyElement GetItemAt( int index )
        {
            return (RelyingPartyElement)BaseGet( index );
        }

        [GeneratedCode( "ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801" )]
        public RelyingPartyElement GetItemByKey( Uri realm )
        {
            return (RelyingPartyElement)BaseGet( realm );
        }

        [GeneratedCode( "ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801" )]
        public override bool IsReadOnly()
        {
            return false;
        }

        #endregion
    }

}
