// Stand-in for Windows Identity Foundation 3.5 (Microsoft.IdentityModel): the federation metadata object model (Microsoft.IdentityModel.Protocols.WSFederation.Metadata).
namespace Microsoft.IdentityModel.Protocols.WSFederation.Metadata
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Globalization;
    using System.IdentityModel.Tokens;
    using System.ServiceModel;
    using Microsoft.IdentityModel.Protocols.WSIdentity;
    using Microsoft.IdentityModel.Tokens.Saml2;

    public abstract class MetadataBase
    {
        public SigningCredentials SigningCredentials { get; set; }
    }

    public class EntityId
    {
        public EntityId()
        {
        }

        public EntityId(string id)
        {
            this.Id = id;
        }

        public string Id { get; set; }
    }

    public class EntityDescriptor : MetadataBase
    {
        private readonly Collection<ContactPerson> contacts = new Collection<ContactPerson>();
        private readonly Collection<RoleDescriptor> roleDescriptors = new Collection<RoleDescriptor>();

        public EntityDescriptor()
            : this(null)
        {
        }

        public EntityDescriptor(EntityId entityId)
        {
            this.EntityId = entityId;
        }

        public ICollection<ContactPerson> Contacts { get { return this.contacts; } }
        public EntityId EntityId { get; set; }
        public string FederationId { get; set; }
        public Organization Organization { get; set; }
        public ICollection<RoleDescriptor> RoleDescriptors { get { return this.roleDescriptors; } }
    }

    public abstract class RoleDescriptor
    {
        private readonly Collection<ContactPerson> contacts = new Collection<ContactPerson>();
        private readonly Collection<KeyDescriptor> keys = new Collection<KeyDescriptor>();
        private readonly Collection<Uri> protocolsSupported = new Collection<Uri>();

        public ICollection<ContactPerson> Contacts { get { return this.contacts; } }
        public Uri ErrorUrl { get; set; }
        public ICollection<KeyDescriptor> Keys { get { return this.keys; } }
        public Organization Organization { get; set; }
        public ICollection<Uri> ProtocolsSupported { get { return this.protocolsSupported; } }
        public DateTime ValidUntil { get; set; }
    }

    public abstract class WebServiceDescriptor : RoleDescriptor
    {
        private readonly Collection<DisplayClaim> claimTypesOffered = new Collection<DisplayClaim>();
        private readonly Collection<DisplayClaim> claimTypesRequested = new Collection<DisplayClaim>();
        private readonly Collection<EndpointAddress> targetScopes = new Collection<EndpointAddress>();
        private readonly Collection<Uri> tokenTypesOffered = new Collection<Uri>();

        public ICollection<DisplayClaim> ClaimTypesOffered { get { return this.claimTypesOffered; } }
        public ICollection<DisplayClaim> ClaimTypesRequested { get { return this.claimTypesRequested; } }
        public string ServiceDescription { get; set; }
        public string ServiceDisplayName { get; set; }
        public ICollection<EndpointAddress> TargetScopes { get { return this.targetScopes; } }
        public ICollection<Uri> TokenTypesOffered { get { return this.tokenTypesOffered; } }
    }

    public class ApplicationServiceDescriptor : WebServiceDescriptor
    {
        private readonly Collection<EndpointAddress> endpoints = new Collection<EndpointAddress>();
        private readonly Collection<EndpointAddress> passiveRequestorEndpoints = new Collection<EndpointAddress>();

        public ICollection<EndpointAddress> Endpoints { get { return this.endpoints; } }
        public ICollection<EndpointAddress> PassiveRequestorEndpoints { get { return this.passiveRequestorEndpoints; } }
    }

    public class SecurityTokenServiceDescriptor : WebServiceDescriptor
    {
        private readonly Collection<EndpointAddress> passiveRequestorEndpoints = new Collection<EndpointAddress>();
        private readonly Collection<EndpointAddress> securityTokenServiceEndpoints = new Collection<EndpointAddress>();

        public ICollection<EndpointAddress> PassiveRequestorEndpoints { get { return this.passiveRequestorEndpoints; } }
        public ICollection<EndpointAddress> SecurityTokenServiceEndpoints { get { return this.securityTokenServiceEndpoints; } }
    }

    public abstract class SingleSignOnDescriptor : RoleDescriptor
    {
        private readonly IndexedProtocolEndpointDictionary artifactResolutionServices = new IndexedProtocolEndpointDictionary();
        private readonly Collection<Uri> nameIdentifierFormats = new Collection<Uri>();
        private readonly Collection<ProtocolEndpoint> singleLogoutServices = new Collection<ProtocolEndpoint>();

        public IndexedProtocolEndpointDictionary ArtifactResolutionServices { get { return this.artifactResolutionServices; } }
        public ICollection<Uri> NameIdentifierFormats { get { return this.nameIdentifierFormats; } }
        public ICollection<ProtocolEndpoint> SingleLogoutServices { get { return this.singleLogoutServices; } }
    }

    public class IdentityProviderSingleSignOnDescriptor : SingleSignOnDescriptor
    {
        private readonly Collection<ProtocolEndpoint> singleSignOnServices = new Collection<ProtocolEndpoint>();
        private readonly Collection<Saml2Attribute> supportedAttributes = new Collection<Saml2Attribute>();

        public ICollection<ProtocolEndpoint> SingleSignOnServices { get { return this.singleSignOnServices; } }
        public ICollection<Saml2Attribute> SupportedAttributes { get { return this.supportedAttributes; } }
        public bool WantAuthenticationRequestsSigned { get; set; }
    }

    public class ServiceProviderSingleSignOnDescriptor : SingleSignOnDescriptor
    {
        private readonly IndexedProtocolEndpointDictionary assertionConsumerServices = new IndexedProtocolEndpointDictionary();

        public IndexedProtocolEndpointDictionary AssertionConsumerService { get { return this.assertionConsumerServices; } }
        public bool AuthenticationRequestsSigned { get; set; }
        public bool WantAssertionsSigned { get; set; }
    }

    public class ProtocolEndpoint
    {
        public ProtocolEndpoint()
        {
        }

        public ProtocolEndpoint(Uri binding, Uri location)
        {
            this.Binding = binding;
            this.Location = location;
        }

        public Uri Binding { get; set; }
        public Uri Location { get; set; }
        public Uri ResponseLocation { get; set; }
    }

    public class IndexedProtocolEndpoint : ProtocolEndpoint
    {
        public IndexedProtocolEndpoint()
        {
        }

        public IndexedProtocolEndpoint(int index, Uri binding, Uri location)
            : base(binding, location)
        {
            this.Index = index;
        }

        public int Index { get; set; }
        public bool? IsDefault { get; set; }
    }

    public class IndexedProtocolEndpointDictionary : SortedList<int, IndexedProtocolEndpoint>
    {
    }

    public enum KeyType
    {
        Unspecified,
        Signing,
        Encryption,
    }

    public class EncryptionMethod
    {
        public EncryptionMethod(Uri algorithm)
        {
            if (algorithm == null) throw new ArgumentNullException("algorithm");
            this.Algorithm = algorithm;
        }

        public Uri Algorithm { get; set; }
    }

    public class KeyDescriptor
    {
        private readonly Collection<EncryptionMethod> encryptionMethods = new Collection<EncryptionMethod>();

        public KeyDescriptor()
        {
        }

        public KeyDescriptor(SecurityKeyIdentifier ski)
        {
            this.KeyInfo = ski;
        }

        public ICollection<EncryptionMethod> EncryptionMethods { get { return this.encryptionMethods; } }
        public SecurityKeyIdentifier KeyInfo { get; set; }
        public KeyType Use { get; set; }
    }

    public abstract class LocalizedEntry
    {
        protected LocalizedEntry()
        {
        }

        protected LocalizedEntry(CultureInfo language)
        {
            if (language == null) throw new ArgumentNullException("language");
            this.Language = language;
        }

        public CultureInfo Language { get; set; }
    }

    public class LocalizedName : LocalizedEntry
    {
        public LocalizedName(string name, CultureInfo language)
            : base(language)
        {
            if (string.IsNullOrEmpty(name)) throw new ArgumentNullException("name");
            this.Name = name;
        }

        public string Name { get; set; }
    }

    public class LocalizedUri : LocalizedEntry
    {
        public LocalizedUri(Uri uri, CultureInfo language)
            : base(language)
        {
            if (uri == null) throw new ArgumentNullException("uri");
            this.Uri = uri;
        }

        public Uri Uri { get; set; }
    }

    public class LocalizedEntryCollection<T> : KeyedCollection<CultureInfo, T>
        where T : LocalizedEntry
    {
        protected override CultureInfo GetKeyForItem(T item)
        {
            return item.Language;
        }
    }

    public class Organization
    {
        private readonly LocalizedEntryCollection<LocalizedName> displayNames = new LocalizedEntryCollection<LocalizedName>();
        private readonly LocalizedEntryCollection<LocalizedName> names = new LocalizedEntryCollection<LocalizedName>();
        private readonly LocalizedEntryCollection<LocalizedUri> urls = new LocalizedEntryCollection<LocalizedUri>();

        public LocalizedEntryCollection<LocalizedName> DisplayNames { get { return this.displayNames; } }
        public LocalizedEntryCollection<LocalizedName> Names { get { return this.names; } }
        public LocalizedEntryCollection<LocalizedUri> Urls { get { return this.urls; } }
    }

    public enum ContactType
    {
        Unspecified,
        Technical,
        Support,
        Administrative,
        Billing,
        Other,
    }

    public class ContactPerson
    {
        private readonly Collection<string> emailAddresses = new Collection<string>();
        private readonly Collection<string> telephoneNumbers = new Collection<string>();

        public ContactPerson()
        {
        }

        public ContactPerson(ContactType contactType)
        {
            this.Type = contactType;
        }

        public string Company { get; set; }
        public ICollection<string> EmailAddresses { get { return this.emailAddresses; } }
        public string GivenName { get; set; }
        public string Surname { get; set; }
        public ICollection<string> TelephoneNumbers { get { return this.telephoneNumbers; } }
        public ContactType Type { get; set; }
    }
}
