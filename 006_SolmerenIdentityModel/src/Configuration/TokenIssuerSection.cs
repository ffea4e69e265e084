namespace Solmeren.IdentityModel.Configuration {
	using System;
	using System.CodeDom.Compiler;
	using System.ComponentModel;
	using System.Configuration;
	using System.Diagnostics.CodeAnalysis;
	
	
	/// <summary>
	/// Represents the schema for the custom configuration 
	/// TokenIssuer section.
	/// </summary>
	public partial class TokenIssuerSection : System.Configuration.ConfigurationSection {
		
		/// <summary>
		/// Gets the current TokenIssuerSection instance.
		/// </summary>
		[GeneratedCodeAttribute("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
		public static TokenIssuerSection Instance {
			get {
				return ((TokenIssuerSection)(System.Configuration.ConfigurationManager.GetSection(TokenIssuerSection.TokenIssuerSectionSectionName)));
			}
		}
		
		/// <summary>
		/// Indicates whether the ConfigurationElement is read-only.
		/// </summary>
		[GeneratedCodeAttribute("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
		public override bool IsReadOnly() {
			return false;
		}
		
		/// <summary>
		/// Represents the "tokenIssuer" section path.
		/// </summary>
		[GeneratedCodeAttribute("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
		internal const string TokenIssuerSectionSectionName = "tokenIssuer";
		
		/// <summary>
		/// Represents the "tokenIssuer" section path.
		/// </summary>
		[GeneratedCodeAttribute("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
		internal const string TokenIssuerSectionSectionPath = "tokenIssuer";

		/// <summary>
		/// Gets or sets the IssuerUri.
		/// </summary>
		[GeneratedCodeAttribute("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
		[ConfigurationPropertyAttribute(IssuerUriPropertyName, IsRequired=true, IsKey=false, IsDefaultCollection=false, DefaultValue="http://issuer.example/sts/trust")]
		[System.ComponentModel.DescriptionAttribute("The IssuerUri.")]
		public virtual System.Uri IssuerUri {
			get {
				return ((System.Uri)(this[IssuerUriPropertyName]));
			}
			set {
				this[IssuerUriPropertyName] = value;
			}
		}
		
		/// <summary>
		/// Represents the "issuerUri" property name.
		/// </summary>
		[GeneratedCodeAttribute("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
		internal const string IssuerUriPropertyName = "issuerUri";

		/// <summary>
		/// Gets or sets the RequireSSL.
		/// </summary>
		[GeneratedCodeAttribute("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
		[ConfigurationPropertyAttribute(RequireSSLPropertyName, IsRequired=false, IsKey=false, IsDefaultCollection=false, DefaultValue=true)]
		[System.ComponentModel.DescriptionAttribute("The RequireSSL.")]
		public virtual bool RequireSSL {
			get {
				return ((bool)(this[RequireSSLPropertyName]));
			}
			set {
				this[RequireSSLPropertyName] = value;
			}
		}
		
		/// <summary>
		/// Represents the "requireSSL" property name.
		/// </summary>
		[GeneratedCodeAttribute("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
		internal const string RequireSSLPropertyName = "requireSSL";

		/// <summary>
		/// Gets or sets the SiteName.
		/// </summary>
		[GeneratedCodeAttribute("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
		[ConfigurationPropertyAttribute(SiteNamePropertyName, IsRequired=false, IsKey=false, IsDefaultCollection=false)]
		[System.ComponentModel.DescriptionAttribute("The SiteName.")]
		public virtual string SiteName {
			get {
				return ((string)(this[SiteNamePropertyName]));
			}
			set {
				this[SiteNamePropertyName] = value;
			}
		}
		
		/// <summary>
		/// Represents the "siteName" property name.
		/// </summary>
		[GeneratedCodeAttribute("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
		internal const string SiteNamePropertyName = "siteName";

		/// <summary>
		/// Gets or sets the SSOEnable.
		/// </summary>
		[GeneratedCodeAttribute("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
		[ConfigurationPropertyAttribute(SSOEnablePropertyName, IsRequired=false, IsKey=false, IsDefaultCollection=false, DefaultValue=false)]
		[System.ComponentModel.DescriptionAttribute("The SSOEnable.")]
		public virtual bool SSOEnable {
			get {
				return ((bool)(this[SSOEnablePropertyName]));
			}
			set {
				this[SSOEnablePropertyName] = value;
			}
		}
		
		/// <summary>
		/// Represents the "ssoEnable" property name.
		/// </summary>
		[GeneratedCodeAttribute("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
		internal const string SSOEnablePropertyName = "ssoEnable";

		/// <summary>
		/// Gets or sets the SSOLifeTime.
		/// </summary>
		[GeneratedCodeAttribute("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
		[ConfigurationPropertyAttribute(SSOLifeTimePropertyName, IsRequired=false, IsKey=false, IsDefaultCollection=false, DefaultValue="00.04:00:00")]
		[System.ComponentModel.DescriptionAttribute("The SSOLifeTime.")]
		public virtual System.TimeSpan SSOLifeTime {
			get {
				return ((System.TimeSpan)(this[SSOLifeTimePropertyName]));
			}
			set {
				this[SSOLifeTimePropertyName] = value;
			}
		}
		
		/// <summary>
		/// Represents the "ssoLifeTime" property name.
		/// </summary>
		[GeneratedCodeAttribute("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
		internal const string SSOLifeTimePropertyName = "ssoLifeTime";

		/// <summary>
		/// Gets or sets the ContextHidden.
		/// </summary>
		[GeneratedCodeAttribute("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
		[ConfigurationPropertyAttribute(ContextHiddenPropertyName, IsRequired=false, IsKey=false, IsDefaultCollection=false, DefaultValue=true)]
		[System.ComponentModel.DescriptionAttribute("The ContextHidden.")]
		public virtual bool ContextHidden {
			get {
				return ((bool)(this[ContextHiddenPropertyName]));
			}
			set {
				this[ContextHiddenPropertyName] = value;
			}
		}
		
		/// <summary>
		/// Represents the "contextHidden" property name.
		/// </summary>
		[GeneratedCodeAttribute("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
		internal const string ContextHiddenPropertyName = "contextHidden";

		/// <summary>
		/// Gets or sets the UseContextForIdpInitiatedSignOn.
		/// </summary>
		[GeneratedCodeAttribute("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
		[ConfigurationPropertyAttribute(UseContextForIdpInitiatedSignOnPropertyName, IsRequired=false, IsKey=false, IsDefaultCollection=false, DefaultValue=false)]
		[System.ComponentModel.DescriptionAttribute("The UseContextForIdpInitiatedSignOn.")]
		public virtual bool UseContextForIdpInitiatedSignOn {
			get {
				return ((bool)(this[UseContextForIdpInitiatedSignOnPropertyName]));
			}
			set {
				this[UseContextForIdpInitiatedSignOnPropertyName] = value;
			}
		}
		
		/// <summary>
		/// Represents the "useContextForIdpInitiatedSignOn" property name.
		/// </summary>
		[GeneratedCodeAttribute("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
		internal const string UseContextForIdpInitiatedSignOnPropertyName = "useContextForIdpInitiatedSignOn";

		/// <summary>
		/// Gets or sets the LoopDetectionEnable.
		/// </summary>
		[GeneratedCodeAttribute("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
		[ConfigurationPropertyAttribute(LoopDetectionEnablePropertyName, IsRequired=false, IsKey=false, IsDefaultCollection=false, DefaultValue=true)]
		[System.ComponentModel.DescriptionAttribute("The LoopDetectionEnable.")]
		public virtual bool LoopDetectionEnable {
			get {
				return ((bool)(this[LoopDetectionEnablePropertyName]));
			}
			set {
				this[LoopDetectionEnablePropertyName] = value;
			}
		}
		
		/// <summary>
		/// Represents the "loopDetectionEnable" property name.
		/// </summary>
		[GeneratedCodeAttribute("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
		internal const string LoopDetectionEnablePropertyName = "loopDetectionEnable";

		/// <summary>
		/// Gets or sets the LoopDetectionInterval.
		/// </summary>
		[GeneratedCodeAttribute("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
		[ConfigurationPropertyAttribute(LoopDetectionIntervalPropertyName, IsRequired=false, IsKey=false, IsDefaultCollection=false, DefaultValue=((int)(20)))]
		[IntegerValidatorAttribute(ExcludeRange=false, MaxValue=2147483647, MinValue=((int)(5)))]
		[System.ComponentModel.DescriptionAttribute("The LoopDetectionInterval.")]
		public virtual int LoopDetectionInterval {
			get {
				return ((int)(this[LoopDetectionIntervalPropertyName]));
			}
			set {
				this[LoopDetectionIntervalPropertyName] = value;
			}
		}
		
		/// <summary>
		/// Represents the "loopDetectionInterval" property name.
		/// </summary>
		[GeneratedCodeAttribute("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
		internal const string LoopDetectionIntervalPropertyName = "loopDetectionInterval";

		/// <summary>
		/// Gets or sets the LoopTokensIssuedInInterval.
		/// </summary>
		[GeneratedCodeAttribute("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
		[ConfigurationPropertyAttribute(LoopTokensIssuedInIntervalPropertyName, IsRequired=false, IsKey=false, IsDefaultCollection=false, DefaultValue=((int)(5)))]
		[IntegerValidatorAttribute(ExcludeRange=false, MaxValue=2147483647, MinValue=((int)(1)))]
		[System.ComponentModel.DescriptionAttribute("The LoopTokensIssuedInInterval.")]
		public virtual int LoopTokensIssuedInInterval {
			get {
				return ((int)(this[LoopTokensIssuedInIntervalPropertyName]));
			}
			set {
				this[LoopTokensIssuedInIntervalPropertyName] = value;
			}
		}
		
		/// <summary>
		/// Represents the "loopTokensIssuedInInterval" property name.
		/// </summary>
		[GeneratedCodeAttribute("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
		internal const string LoopTokensIssuedInIntervalPropertyName = "loopTokensIssuedInInterval";

		/// <summary>
		/// Gets or sets the Organisation.
		/// </summary>
		[GeneratedCodeAttribute("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
		[ConfigurationPropertyAttribute(OrganisationPropertyName, IsRequired=false, IsKey=false, IsDefaultCollection=false)]
		[System.ComponentModel.DescriptionAttribute("The Organisation.")]
		public virtual OrganisationElement Organisation {
			get {
				return ((OrganisationElement)(this[OrganisationPropertyName]));
			}
			set {
				this[OrganisationPropertyName] = value;
			}
		}
		
		/// <summary>
		/// Represents the "organisation" property name.
		/// </summary>
		[GeneratedCodeAttribute("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
		internal const string OrganisationPropertyName = "organisation";

		/// <summary>
		/// Gets or sets the Contacts.
		/// </summary>
		[GeneratedCodeAttribute("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
		[ConfigurationPropertyAttribute(ContactsPropertyName, IsRequired=false, IsKey=false, IsDefaultCollection=false)]
		[System.ComponentModel.DescriptionAttribute("The Contacts.")]
		public virtual ContactCollection Contacts {
			get {
				return ((ContactCollection)(this[ContactsPropertyName]));
			}
			set {
				this[ContactsPropertyName] = value;
			}
		}
		
		/// <summary>
		/// Represents the "contacts" property name.
		/// </summary>
		[GeneratedCodeAttribute("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
		internal const string ContactsPropertyName = "contacts";

		/// <summary>
		/// Gets or sets the RelyingPartyTrusts.
		/// </summary>
		[GeneratedCodeAttribute("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
		[ConfigurationPropertyAttribute(RelyingPartyTrustsPropertyName, IsRequired=false, IsKey=false, IsDefaultCollection=false)]
		[System.ComponentModel.DescriptionAttribute("The RelyingPartyTrusts.")]
		public virtual RelyingPartyCollection RelyingPartyTrusts {
			get {
				return ((RelyingPartyCollection)(this[RelyingPartyTrustsPropertyName]));
			}
			set {
				this[RelyingPartyTrustsPropertyName] = value;
			}
		}
		
		/// <summary>
		/// Represents the "relyingPartyTrusts" property name.
		/// </summary>
		[GeneratedCodeAttribute("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
		internal const string RelyingPartyTrustsPropertyName = "relyingPartyTrusts";

		/// <summary>
		/// Gets or sets the SecurityTokenService.
		/// </summary>
		[GeneratedCodeAttribute("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
		[ConfigurationPropertyAttribute(SecurityTokenServicePropertyName, IsRequired=false, IsKey=false, IsDefaultCollection=false)]
		[System.ComponentModel.DescriptionAttribute("The SecurityTokenService.")]
		public virtual SecurityTokenServiceElement SecurityTokenService {
			get {
				return ((SecurityTokenServiceElement)(this[SecurityTokenServicePropertyName]));
			}
			set {
				this[SecurityTokenServicePropertyName] = value;
			}
		}
		
		/// <summary>
		/// Represents the "securityTokenService" property name.
		/// </summary>
		[GeneratedCodeAttribute("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
		internal const string SecurityTokenServicePropertyName = "securityTokenService";

		/// <summary>
		/// Gets or sets the Host.
		/// </summary>
		[GeneratedCodeAttribute("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
		[ConfigurationPropertyAttribute(HostPropertyName, IsRequired=false, IsKey=false, IsDefaultCollection=false)]
		[System.ComponentModel.DescriptionAttribute("The Host.")]
		public virtual HostElement Host {
			get {
				return ((HostElement)(this[HostPropertyName]));
			}
			set {
				this[HostPropertyName] = value;
			}
		}
		
		/// <summary>
		/// Represents the "host" property name.
		/// </summary>
		[GeneratedCodeAttribute("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
		internal const string HostPropertyName = "host";

		/// <summary>
		/// Gets or sets the SigningCertificate.
		/// </summary>
		[GeneratedCodeAttribute("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
		[ConfigurationPropertyAttribute(SigningCertificatePropertyName, IsRequired=true, IsKey=false, IsDefaultCollection=false)]
		[System.ComponentModel.DescriptionAttribute("The SigningCertificate.")]
		public virtual CertificateReferenceElement SigningCertificate {
			get {
				return ((CertificateReferenceElement)(this[SigningCertificatePropertyName]));
			}
			set {
				this[SigningCertificatePropertyName] = value;
			}
		}
		
		/// <summary>
		/// Represents the "signingCertificate" property name.
		/// </summary>
		[GeneratedCodeAttribute("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
		internal const string SigningCertificatePropertyName = "signingCertificate";

		/// <summary>
		/// Gets or sets the SigningSymmetricKey.
		/// </summary>
		[GeneratedCodeAttribute("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
		[ConfigurationPropertyAttribute(SigningSymmetricKeyPropertyName, IsRequired=false, IsKey=false, IsDefaultCollection=false)]
		[System.ComponentModel.DescriptionAttribute("The SigningSymmetricKey.")]
		public virtual SymmetricKeyElement SigningSymmetricKey {
			get {
				return ((SymmetricKeyElement)(this[SigningSymmetricKeyPropertyName]));
			}
			set {
				this[SigningSymmetricKeyPropertyName] = value;
			}
		}
		
		/// <summary>
		/// Represents the "signingSymmetricKey" property name.
		/// </summary>
		[GeneratedCodeAttribute("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
		internal const string SigningSymmetricKeyPropertyName = "signingSymmetricKey";

		/// <summary>
		/// Gets or sets the EncryptionCertificate.
		/// </summary>
		[GeneratedCodeAttribute("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
		[ConfigurationPropertyAttribute(EncryptionCertificatePropertyName, IsRequired=false, IsKey=false, IsDefaultCollection=false)]
		[System.ComponentModel.DescriptionAttribute("The EncryptionCertificate.")]
		public virtual CertificateReferenceElement EncryptionCertificate {
			get {
				return ((CertificateReferenceElement)(this[EncryptionCertificatePropertyName]));
			}
			set {
				this[EncryptionCertificatePropertyName] = value;
			}
		}
		
		/// <summary>
		/// Represents the "encryptionCertificate" property name.
		/// </summary>
		[GeneratedCodeAttribute("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
		internal const string EncryptionCertificatePropertyName = "encryptionCertificate";

		/// <summary>
		/// Gets or sets the ServiceCertificate.
		/// </summary>
		[GeneratedCodeAttribute("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
		[ConfigurationPropertyAttribute(ServiceCertificatePropertyName, IsRequired=true, IsKey=false, IsDefaultCollection=false)]
		[System.ComponentModel.DescriptionAttribute("The ServiceCertificate.")]
		public virtual CertificateReferenceElement ServiceCertificate {
			get {
				return ((CertificateReferenceElement)(this[ServiceCertificatePropertyName]));
			}
			set {
				this[ServiceCertificatePropertyName] = value;
			}
		}
		
		/// <summary>
		/// Represents the "serviceCertificate" property name.
		/// </summary>
		[GeneratedCodeAttribute("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
		internal const string ServiceCertificatePropertyName = "serviceCertificate";

		/// <summary>
		/// Gets or sets the ClaimsProviderTrusts.
		/// </summary>
		[GeneratedCodeAttribute("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
		[ConfigurationPropertyAttribute(ClaimsProviderTrustsPropertyName, IsRequired=false, IsKey=false, IsDefaultCollection=false)]
		[System.ComponentModel.DescriptionAttribute("The ClaimsProviderTrusts.")]
		public virtual ClaimsProviderCollection ClaimsProviderTrusts {
			get {
				return ((ClaimsProviderCollection)(this[ClaimsProviderTrustsPropertyName]));
			}
			set {
				this[ClaimsProviderTrustsPropertyName] = value;
			}
		}
		
		/// <summary>
		/// Represents the "claimsProviderTrusts" property name.
		/// </summary>
		[GeneratedCodeAttribute("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
		internal const string ClaimsProviderTrustsPropertyName = "claimsProviderTrusts";

		/// <summary>
		/// Gets or sets the Services.
		/// </summary>
		[GeneratedCodeAttribute("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
		[ConfigurationPropertyAttribute(ServicesPropertyName, IsRequired=false, IsKey=false, IsDefaultCollection=false)]
		[System.ComponentModel.DescriptionAttribute("The Services.")]
		public virtual ServicesCollection Services {
			get {
				return ((ServicesCollection)(this[ServicesPropertyName]));
			}
			set {
				this[ServicesPropertyName] = value;
			}
		}
		
		/// <summary>
		/// Represents the "services" property name.
		/// </summary>
		[GeneratedCodeAttribute("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
		internal const string ServicesPropertyName = "services";

		/// <summary>
		/// Gets or sets the AttributeStore.
		/// </summary>
		[GeneratedCodeAttribute("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
		[ConfigurationPropertyAttribute(AttributeStorePropertyName, IsRequired=false, IsKey=false, IsDefaultCollection=false)]
		[System.ComponentModel.DescriptionAttribute("The AttributeStore.")]
		public virtual AttributeStoreConfigurationElement AttributeStore {
			get {
				return ((AttributeStoreConfigurationElement)(this[AttributeStorePropertyName]));
			}
			set {
				this[AttributeStorePropertyName] = value;
			}
		}
		
		/// <summary>
		/// Represents the "attributeStore" property name.
		/// </summary>
		[GeneratedCodeAttribute("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
		internal const string AttributeStorePropertyName = "attributeStore";

		/// <summary>
		/// Gets or sets the Caches.
		/// </summary>
		[GeneratedCodeAttribute("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
		[ConfigurationPropertyAttribute(CachesPropertyName, IsRequired=false, IsKey=false, IsDefaultCollection=false)]
		[System.ComponentModel.DescriptionAttribute("The Caches.")]
		public virtual CachesElement Caches {
			get {
				return ((CachesElement)(this[CachesPropertyName]));
			}
			set {
				this[CachesPropertyName] = value;
			}
		}
		
		/// <summary>
		/// Represents the "caches" property name.
		/// </summary>
		[GeneratedCodeAttribute("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
		internal const string CachesPropertyName = "caches";
	}
}
