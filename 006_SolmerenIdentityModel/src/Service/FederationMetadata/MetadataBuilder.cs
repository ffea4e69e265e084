/*
 * Builds a federation metadata entity descriptor from the token issuer configuration. Generate
 * sets the entity id, optional signing credentials and the signing and digest algorithms, then
 * adds role descriptors in a fixed order: WS-Federation application service, security token
 * service, SAML service provider and SAML identity provider, followed by organization and
 * contacts. Each role comes from a virtual Generate method, and several of these share helpers for
 * keys, claims and endpoints. Subclasses supply CanGenerate and GetBindingLocation, which maps a
 * protocol binding to the address where it is served. The configuration and its metadata section
 * are captured in the constructor and read throughout, and Generate needs IssuerUri to be set.
 */
namespace Solmeren.IdentityModel.Service.FederationMetadata
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.Contracts;
    using System.Globalization;
    using System.IdentityModel.Tokens;
    using System.Linq;
    using System.Security.Cryptography.X509Certificates;
    using System.ServiceModel;
    using System.ServiceModel.Description;
    using System.Xml;
    using Solmeren.IdentityModel.Configuration;
    using Solmeren.IdentityModel.Protocols;
    using Solmeren.IdentityModel.Protocols.Metadata;
    using Solmeren.IdentityModel.Protocols.Saml11;
    using Solmeren.IdentityModel.Protocols.Saml2;
    using Solmeren.IdentityModel.Protocols.WSFederation;
    using Microsoft.IdentityModel.Protocols.WSIdentity;
    using Microsoft.IdentityModel.Protocols.WSFederation.Metadata;
    using Microsoft.IdentityModel.SecurityTokenService;
    using Microsoft.IdentityModel.Tokens;
    using Microsoft.IdentityModel.Tokens.Saml2;

    /// <summary>
    /// Base for metadata builders. Derived classes decide whether generation applies and where each
    /// binding is hosted, and can replace any role section through the virtual methods.
    /// </summary>
    internal abstract class MetadataBuilder : IMetadataBuilder
    {
        /// <summary>
        /// Trust endpoint modes that count as issued-token endpoints. GetTargetScopes only checks
        /// membership. GetApplicationEndpoints also treats list order as preference, so an earlier
        /// entry beats a later one.
        /// </summary>
        private static readonly List<string> issuedTokenEndpoints = new List<string>
        { 
                "IssuedTokenMixedAsymmetricBasic256", 
                "IssuedTokenMixedAsymmetricBasic256Sha256",
                "IssuedTokenAsymmetricBasic256", 
                "IssuedTokenAsymmetricBasic256Sha256",
                "IssuedTokenMixedSymmetricTripleDes", 
                "IssuedTokenMixedSymmetricTripleDesSha256",
                "IssuedTokenMixedSymmetricBasic256", 
                "IssuedTokenMixedSymmetricBasic256Sha256",
                "IssuedTokenSymmetricTripleDes", 
                "IssuedTokenSymmetricTripleDesSha256",
                "IssuedTokenSymmetricBasic256", 
                "IssuedTokenSymmetricBasic256Sha256",                
                "IssuedTokenSymmetricBasic256Wse3",
                "IssuedTokenMixedSymmetricBasic256Wse3"
        };

        /// <summary>
        /// Preference order used by GetServiceEndpoints to choose the single advertised WS-Trust
        /// endpoint. The enabled endpoint whose mode has the smallest index here wins, for example
        /// "UsernameMixed" (index 1) over "Windows" (index 22).
        /// </summary>
        private static readonly List<string> trustEndpoints = new List<string>
        {
                 "CertificateMixed",
                 "UsernameMixed",

                 "CertificateTransport",
                 "UsernameDigestTransport",
                 "UsernameBasicTransport",
                 
                 "Certificate",
                 "Username",

                 "IssuedTokenMixedAsymmetricBasic256Sha256",
                 "IssuedTokenMixedAsymmetricBasic256",

                 "IssuedTokenMixedSymmetricTripleDesSha256",
                 "IssuedTokenMixedSymmetricTripleDes",

                 "IssuedTokenMixedSymmetricBasic256Sha256",
                 "IssuedTokenMixedSymmetricBasic256",

                 "IssuedTokenAsymmetricBasic256Sha256",
                 "IssuedTokenAsymmetricBasic256",

                 "IssuedTokenSymmetricTripleDesSha256",
                 "IssuedTokenSymmetricTripleDes",
                 "IssuedTokenSymmetricBasic256Sha256",
                 "IssuedTokenSymmetricBasic256",

                 "KerberosMixed",
                 "WindowsMixed",
                 "WindowsTransport",
                 "Windows",

                 "UsernameWse3",
                 "UsernameMixedWse3",
 
                 "IssuedTokenSymmetricBasic256Wse3",
                 "IssuedTokenMixedSymmetricBasic256Wse3"
        };

        /// <summary>
        /// Token types that GenerateServiceData never advertises. A handler reporting any of these
        /// identifiers is skipped entirely.
        /// </summary>
        private static readonly List<string> securityTokenTypes = new List<string>
        {
            "http://schemas.microsoft.com/ws/2006/05/identitymodel/tokens/Kerberos", 
            "http://schemas.microsoft.com/ws/2006/05/identitymodel/tokens/Rsa",
            "http://schemas.microsoft.com/ws/2006/05/identitymodel/tokens/UserName",
            "http://schemas.microsoft.com/ws/2006/05/identitymodel/tokens/X509Certificate",
            System.ServiceModel.Security.Tokens.ServiceModelSecurityTokenTypes.SecureConversation
        };

        /// <summary>
        /// Added to the entity descriptor in this order, each with a minimum key size of 1024 and
        /// no maximum.
        /// </summary>
        private static readonly Uri[] supportedSigningMethods = new[] 
        {
            new Uri("http://www.w3.org/2000/09/xmldsig#rsa-sha1"),
            new Uri("http://www.w3.org/2001/04/xmldsig-more#rsa-sha256")
        };

        private static readonly Uri[] supportedDigestMethods = new[] 
        {
            new Uri("http://www.w3.org/2000/09/xmldsig#sha1"),
            new Uri("http://www.w3.org/2001/04/xmlenc#sha256")
        };

        /// <summary>
        /// Attached to every encryption KeyDescriptor built by GetEncryptionKeyDescriptor.
        /// </summary>
        private static readonly Uri[] supportedEncryptionMethods = new[] 
        {
            new Uri("http://www.w3.org/2001/04/xmlenc#aes256-cbc"),
        };

        /// <summary>
        /// Source of every value the builder publishes. It is fixed at construction.
        /// </summary>
        protected readonly TokenIssuerSection issuerConfig;
        /// <summary>
        /// Protocol metadata section (binding and protocol URI lists) cached from issuerConfig. The
        /// SAML descriptors enumerate it.
        /// </summary>
        protected IProtocolMetadata metadata;

        protected MetadataBuilder(TokenIssuerSection issuerConfig)
        {
            // The constructor requires a non-null section because the next statements dereference
            // it.
            Contract.Requires<ArgumentNullException>(issuerConfig != null);

            this.issuerConfig = issuerConfig;

            metadata = issuerConfig.Protocols.Metadata;
        }

        public abstract bool CanGenerate { get; }

        /// <summary>
        /// Calls CreateClaimsProvider on every read. The four claim helpers below therefore each
        /// obtain their own provider rather than sharing one.
        /// </summary>
        protected virtual Solmeren.IdentityModel.Service.SecurityTokenService.ClaimsProviderBase ClaimsProvider
        {
            get { return issuerConfig.SecurityTokenService.SecurityTokenServiceConfiguration.CreateClaimsProvider(); }
        }

        /// <summary>
        /// Returns the address for a binding URI. Callers that check the WS-Federation binding
        /// treat null as "not served here" and then skip the passive endpoint. SAML endpoint loops
        /// pass the result straight into ProtocolEndpoint.
        /// </summary>
        protected abstract Uri GetBindingLocation(Uri binding);

        /// <summary>
        /// Assembles the full descriptor. A null return from a role method simply omits that role.
        /// The base GenerateSamlIdpData never returns null, so an identity provider role is always
        /// present unless overridden.
        /// </summary>
        public virtual EntityDescriptor Generate()
        {
            // Guard for the issuer URI. It becomes the entity id here, and GenerateServiceData and
            // GetTargetScopes also read it.
            if (issuerConfig.IssuerUri == null)
            {
                throw Diagnostic.DiagnosticTools.ExceptionUtil.ThrowHelperInvalidOperation("Issuer Uri not set.");
            }

            var descriptor = new SolmerenEntityDescriptor();

            descriptor.EntityId = new EntityId(issuerConfig.IssuerUri.AbsoluteUri);
            // Signing credentials are set only when an issuer certificate is configured. Otherwise
            // the descriptor carries none.
            if (issuerConfig.IssuerCertificate != null)
            {
                descriptor.SigningCredentials = new X509SigningCredentials(issuerConfig.IssuerCertificate);
            }

            foreach (var uri in supportedSigningMethods)
            {
                // 1024 is the minimum key size. The null argument leaves the maximum unset.
                descriptor.SigningMethods.Add(new SigningMethod(uri, 1024, null));
            }

            foreach (var uri in supportedDigestMethods)
            {
                descriptor.DigestMethods.Add(new DigestMethod(uri));
            }

            ApplicationServiceDescriptor appSDescriptor = GenerateApplicationData();
            if (appSDescriptor != null)
            {
                descriptor.RoleDescriptors.Add(appSDescriptor);
            }

            SecurityTokenServiceDescriptor stsDescriptor = GenerateServiceData();
            if (stsDescriptor != null)
            {
                descriptor.RoleDescriptors.Add(stsDescriptor);
            }

            ServiceProviderSingleSignOnDescriptor spDescriptor = GenerateSamlSpData();
            if (spDescriptor != null)
            {
                descriptor.RoleDescriptors.Add(spDescriptor);
            }

            IdentityProviderSingleSignOnDescriptor idpDescriptor = GenerateSamlIdpData();
            if (idpDescriptor != null)
            {
                descriptor.RoleDescriptors.Add(idpDescriptor);
            }

            Organization org = GenerateOrganization();
            if (org != null)
            {
                descriptor.Organization = org;
            }

            // GenerateContactPersons returns an empty list rather than null when no contacts are
            // configured, so this loop needs no null check.
            IEnumerable<ContactPerson> contacts = GenerateContactPersons();
            foreach (ContactPerson cp in contacts)
            {
                descriptor.Contacts.Add(cp);
            }

            return descriptor;
        }

        /// <summary>
        /// Produces an organization only when the element exists and names a language. That
        /// language becomes the culture for the name, display name and URL alike, and the
        /// CultureInfo constructor throws for a name it does not recognize.
        /// </summary>
        protected virtual Organization GenerateOrganization()
        {
            OrganisationElement orgEl = this.issuerConfig.Organisation;
            if (orgEl != null && !String.IsNullOrEmpty(orgEl.Language))
            {
                var lcid = new CultureInfo(orgEl.Language);

                var org = new Organization();
                org.Names.Add(new LocalizedName(orgEl.Name, lcid));
                org.DisplayNames.Add(new LocalizedName(orgEl.DisaplayName, lcid));
                org.Urls.Add(new LocalizedUri(orgEl.Url, lcid));
                return org;
            }

            return null;
        }

        /// <summary>
        /// Converts each configured contact into a ContactPerson, keeping configuration order.
        /// </summary>
        protected virtual IEnumerable<ContactPerson> GenerateContactPersons()
        {
            var list = new List<ContactPerson>();
            var contacts = this.issuerConfig.Contacts;
            if (contacts == null || contacts.Count == 0)
            {
                return list;
            }

            foreach (ContactElement contact in contacts)
            {
                Microsoft.IdentityModel.Protocols.WSFederation.Metadata.ContactType type;
                // Maps the configuration enum onto the metadata enum. Any value not listed falls
                // through to Other.
                switch (contact.Type)
                {
                    case Solmeren.IdentityModel.Configuration.ContactType.Technical:
                        type = Microsoft.IdentityModel.Protocols.WSFederation.Metadata.ContactType.Technical;
                        break;
                    case Solmeren.IdentityModel.Configuration.ContactType.Support:
                        type = Microsoft.IdentityModel.Protocols.WSFederation.Metadata.ContactType.Support;
                        break;
                    case Solmeren.IdentityModel.Configuration.ContactType.Billing:
                        type = Microsoft.IdentityModel.Protocols.WSFederation.Metadata.ContactType.Billing;
                        break;
                    case Solmeren.IdentityModel.Configuration.ContactType.Administrative:
                        type = Microsoft.IdentityModel.Protocols.WSFederation.Metadata.ContactType.Administrative;
                        break;
                    default:
                        type = Microsoft.IdentityModel.Protocols.WSFederation.Metadata.ContactType.Other;
                        break;
                }

                // The name is split on single spaces, and only the first two parts are kept.
                // "first second third" gives GivenName "first" and Surname "second", dropping
                // "third". A single word leaves Surname null. Split always returns at least one
                // element, so names[0] is always available.
                var names = contact.PersonName.Split(' ');
                var cp = new ContactPerson()
                {
                    Type = type,
                    Company = contact.Company,
                    GivenName = names.Length > 0 ? names[0] : null,
                    Surname = names.Length > 1 ? names[1] : null,
                };

                if (contact.Emails != null)
                {
                    foreach (string email in contact.Emails)
                    {
                        cp.EmailAddresses.Add(email);
                    }
                }

                if (contact.Phones != null)
                {
                    foreach (string phone in contact.Phones)
                    {
                        cp.TelephoneNumbers.Add(phone);
                    }
                }

                list.Add(cp);
            }

            return list;
        }

        /// <summary>
        /// Emits a service provider role only when at least one claims provider trust has passive
        /// endpoints. Otherwise returns null and Generate omits the role.
        /// </summary>
        protected virtual ServiceProviderSingleSignOnDescriptor GenerateSamlSpData()
        {
            if (!issuerConfig.ClaimsProviderTrusts.Cast<ClaimsProviderElement>().Any(cp => cp.PassiveEndpoints.Count > 0))
            {
                return null;
            }

            ServiceProviderSingleSignOnDescriptor descriptor = new ServiceProviderSingleSignOnDescriptor();

            foreach (Uri uri in metadata.ServiceProviderSupportedProtocols)
            {
                descriptor.ProtocolsSupported.Add(uri);
            }

            // The encryption key (from the SSL certificate) is added before the signing key (from
            // the issuer certificate). Either may be absent.
            KeyDescriptor encKey = GetEncryptionKeyDescriptor();
            if (encKey != null)
            {
                descriptor.Keys.Add(encKey);
            }

            KeyDescriptor sigKey = GetSigningKeyDescriptor();
            if (sigKey != null)
            {
                descriptor.Keys.Add(sigKey);
            }

            GetSupportedNameIdentifiers(descriptor);

            // Always advertises that assertions sent to this service provider must be signed.
            descriptor.WantAssertionsSigned = true;

            // Assertion consumer endpoints are indexed in binding order from 0, and index 0 is
            // marked default. With two bindings, the first gets index 0 and is default, and the
            // second gets index 1.
            int i = 0;
            foreach (Uri uri in metadata.AssertionConsumerServiceBindings)
            {
                var endpoint = new IndexedProtocolEndpoint(i, uri, GetBindingLocation(uri));
                if (i == 0)
                {
                    endpoint.IsDefault = true;
                }
                descriptor.AssertionConsumerService.Add(i, endpoint);
                i++;
            }

            foreach (Uri uri in metadata.LogoutBindings)
            {
                descriptor.SingleLogoutServices.Add(new ProtocolEndpoint(uri, GetBindingLocation(uri)));
            }

            return descriptor;
        }

        /// <summary>
        /// Unlike the service provider role, this is built unconditionally and returned even if
        /// every list in it is empty.
        /// </summary>
        protected virtual IdentityProviderSingleSignOnDescriptor GenerateSamlIdpData()
        {
            var descriptor = new IdentityProviderSingleSignOnDescriptor();

            foreach (Uri uri in metadata.IdentityProviderSupportedProtocols)
            {
                descriptor.ProtocolsSupported.Add(uri);
            }

            KeyDescriptor encKey = GetEncryptionKeyDescriptor();
            if (encKey != null)
            {
                descriptor.Keys.Add(encKey);
            }

            KeyDescriptor sigKey = GetSigningKeyDescriptor();
            if (sigKey != null)
            {
                descriptor.Keys.Add(sigKey);
            }

            GetSupportedNameIdentifiers(descriptor);

            foreach (Uri uri in metadata.SingleSignOnRequestBindings)
            {
                descriptor.SingleSignOnServices.Add(new ProtocolEndpoint(uri, GetBindingLocation(uri)));
            }

            foreach (Uri uri in metadata.LogoutBindings)
            {
                descriptor.SingleLogoutServices.Add(new ProtocolEndpoint(uri, GetBindingLocation(uri)));
            }

            // Publishes each display claim as a SAML attribute the identity provider can supply.
            GetSupportedAttributes(descriptor);

            // Same indexing as the assertion consumer services: artifact resolution endpoints get
            // 0, 1, … in binding order, with index 0 as default.
            int i = 0;
            foreach (Uri uri in metadata.ArtifactServiceBindings)
            {
                var endpoint = new IndexedProtocolEndpoint(i, uri, GetBindingLocation(uri));
                if (i == 0)
                {
                    endpoint.IsDefault = true;
                }
                descriptor.ArtifactResolutionServices.Add(i, endpoint);
                i++;
            }

            return descriptor;
        }

        /// <summary>
        /// Copies the claims provider's name identifier formats onto the descriptor, leaving out
        /// the SAML 1.1 Unspecified format. Comparison uses Uri equality.
        /// </summary>
        protected virtual void GetSupportedNameIdentifiers(SingleSignOnDescriptor descriptor)
        {
            foreach (Uri uri in ClaimsProvider.GetNameIdentifiers())
            {
                if (uri != Solmeren.IdentityModel.Protocols.Saml11.SamlConstants.NameIdentifierFormats.Unspecified)
                {
                    descriptor.NameIdentifierFormats.Add(uri);
                }
            }
        }

        protected virtual void GetSupportedAttributes(IdentityProviderSingleSignOnDescriptor identityProviderSsoDescreiptor)
        {
            foreach (var claim in ClaimsProvider.GetDisplayClaims(false))
            {
                Saml2Attribute attribute = new Saml2Attribute(claim.ClaimType);
                // A claim type that is a well-formed absolute URI, such as an http claim URI, gets
                // the URI name format. Anything else, such as "email", gets the basic name format.
                attribute.NameFormat = Uri.IsWellFormedUriString(claim.ClaimType, UriKind.Absolute) ? Saml2Constants.AttributeNameFormats.Uri : Saml2Constants.AttributeNameFormats.Basic;
                attribute.FriendlyName = claim.Description;
                identityProviderSsoDescreiptor.SupportedAttributes.Add(attribute);
            }
        }

        /// <summary>
        /// Builds the WS-Federation application service role. The encryption key comes from the SSL
        /// certificate. Endpoints, target scopes and requested claims are filled in by the helpers,
        /// and the descriptor is kept only if it ends up complete.
        /// </summary>
        protected virtual ApplicationServiceDescriptor GenerateApplicationData()
        {
            var appDescriptor = new ApplicationServiceDescriptor();

            if (!string.IsNullOrEmpty(issuerConfig.SiteName))
            {
                appDescriptor.ServiceDisplayName = issuerConfig.SiteName;
            }

            KeyDescriptor encKey = GetEncryptionKeyDescriptor();
            if (encKey != null)
            {
                appDescriptor.Keys.Add(encKey);
            }

            GetApplicationEndpoints(appDescriptor);
            GetTargetScopes(appDescriptor);
            GetRequestedAttributes(appDescriptor);

            // The passive requestor endpoint and the WS-Federation protocol are advertised only
            // when the subclass hosts the WS-Federation binding.
            Uri federationUri = GetBindingLocation(WSFederation12Constants.ProtocolBindings.WsFederation);
            if (federationUri != null)
            {
                appDescriptor.PassiveRequestorEndpoints.Add(new EndpointAddress(federationUri.OriginalString));
                appDescriptor.ProtocolsSupported.Add(new Uri(WSFederation12Constants.Namespace));
            }

            // All three lists must be non-empty. Target scopes always get the issuer URI when it
            // is set, so in practice this depends on an issued-token trust endpoint or
            // WS-Federation location supplying the endpoint, and on a WS-Trust version or
            // WS-Federation supplying the protocol.
            if (appDescriptor.Endpoints.Count > 0 && appDescriptor.ProtocolsSupported.Count > 0 && appDescriptor.TargetScopes.Count > 0)
            {
                return appDescriptor;
            }

            return null;
        }

        /// <summary>
        /// Builds the security token service role, signed with the issuer certificate key, and
        /// returns it only when at least one protocol ends up supported.
        /// </summary>
        protected virtual SecurityTokenServiceDescriptor GenerateServiceData()
        {
            var stsDescriptor = new SecurityTokenServiceDescriptor();

            if (!string.IsNullOrEmpty(issuerConfig.SiteName))
            {
                stsDescriptor.ServiceDisplayName = issuerConfig.SiteName;
            }

            // Dereferences IssuerUri without a check, relying on the guard in Generate.
            stsDescriptor.ServiceDescription = issuerConfig.IssuerUri.AbsoluteUri;

            KeyDescriptor sigKey = GetSigningKeyDescriptor();
            if (sigKey != null)
            {
                stsDescriptor.Keys.Add(sigKey);
            }

            GetOfferedAttributes(stsDescriptor);
            // Runs before the WS-Federation block so that the fallback below fires only when no
            // enabled trust endpoint matched trustEndpoints.
            GetServiceEndpoints(stsDescriptor);
            Uri federationUri = GetBindingLocation(WSFederation12Constants.ProtocolBindings.WsFederation);
            if (federationUri != null)
            {
                var address = new EndpointAddress(federationUri.OriginalString);
                stsDescriptor.PassiveRequestorEndpoints.Add(address);
                stsDescriptor.ProtocolsSupported.Add(new Uri(WSFederation12Constants.Namespace));
                // With no WS-Trust endpoint chosen, the passive WS-Federation address doubles as
                // the token service endpoint.
                if (stsDescriptor.SecurityTokenServiceEndpoints.Count == 0)
                {
                    stsDescriptor.SecurityTokenServiceEndpoints.Add(address);
                }
            }

            // Add supported security token types.

            foreach (var handler in issuerConfig.SecurityTokenService.SecurityTokenServiceConfiguration.SecurityTokenHandlers)
            {
                var tokenTypes = handler.GetTokenTypeIdentifiers();
                // A handler is advertised only if it reports at least one identifier, none of them
                // empty and none in securityTokenTypes. Only its first identifier is published. A
                // handler listing a SAML token URI plus an alias adds just the SAML URI, and a
                // handler that includes the X509Certificate type adds nothing.
                if (tokenTypes.Length > 0 && !tokenTypes.Any(i => string.IsNullOrEmpty(i) || securityTokenTypes.Contains(i)))
                {
                    stsDescriptor.TokenTypesOffered.Add(new Uri(tokenTypes[0]));
                }
            }

            // Supported protocols come from enabled WS-Trust versions or from WS-Federation. With
            // neither, the role is dropped.
            if (stsDescriptor.ProtocolsSupported.Count > 0)
            {
                return stsDescriptor;
            }

            return null;
        }

        /// <summary>
        /// Collects the addresses relying parties may target, in this order: enabled issued-token
        /// trust endpoints in configuration order, then the WS-Federation location, then the issuer
        /// URI. The uris list records what has been added so repeated addresses are skipped.
        /// </summary>
        protected virtual void GetTargetScopes(ApplicationServiceDescriptor appService)
        {
            var uris = new List<string>();
            foreach (var endpoint in issuerConfig.SecurityTokenService.TrustEndpoints)
            {
                if (endpoint.Enabled && issuedTokenEndpoints.Contains(endpoint.Mode) && !uris.Contains(endpoint.Address.OriginalString))
                {
                    uris.Add(endpoint.Address.OriginalString);
                    appService.TargetScopes.Add(new EndpointAddress(endpoint.AbsoluteUri.OriginalString));
                }
            }

            Uri federationUri = GetBindingLocation(WSFederation12Constants.ProtocolBindings.WsFederation);
            if (federationUri != null && !uris.Contains(federationUri.OriginalString))
            {
                uris.Add(federationUri.OriginalString);
                appService.TargetScopes.Add(new EndpointAddress(federationUri.OriginalString));
            }

            if (issuerConfig.IssuerUri != null &&  !uris.Contains(issuerConfig.IssuerUri.OriginalString))
            {
                uris.Add(issuerConfig.IssuerUri.OriginalString);
                appService.TargetScopes.Add(new EndpointAddress(issuerConfig.IssuerUri.OriginalString));
            }
        }

        /// <summary>
        /// Offers every display claim reported by the provider with the argument false.
        /// </summary>
        protected virtual void GetOfferedAttributes(SecurityTokenServiceDescriptor stsService)
        {
            foreach (var claim in ClaimsProvider.GetDisplayClaims(false))
            {
                stsService.ClaimTypesOffered.Add(claim);
            }
        }

        /// <summary>
        /// Requests the display claims reported by the provider with the argument true.
        /// </summary>
        protected virtual void GetRequestedAttributes(ApplicationServiceDescriptor appService)
        {
            foreach (var claim in ClaimsProvider.GetDisplayClaims(true))
            {
                appService.ClaimTypesRequested.Add(claim);
            }
        }

        /// <summary>
        /// Chooses one issued-token endpoint to advertise and records which WS-Trust versions the
        /// enabled endpoints use. Only the WS-Federation location is added when no issued-token
        /// endpoint is enabled.
        /// </summary>
        protected virtual void GetApplicationEndpoints(ApplicationServiceDescriptor appService)
        {
            bool usesWstrust13 = false;
            bool usesWstrust05 = false;

            EndpointAddress endpointAddress = null;
            // count starts past the end of the list, so the first matching endpoint always
            // qualifies. After that, only a strictly smaller index replaces it, and ties keep the
            // earlier configured endpoint. Enabled modes "IssuedTokenSymmetricBasic256" (index 10)
            // then "IssuedTokenMixedAsymmetricBasic256" (index 0) end with the second.
            int count = issuedTokenEndpoints.Count;

            foreach (var endpoint in issuerConfig.SecurityTokenService.TrustEndpoints)
            {
                if (endpoint.Enabled)
                {
                    int index = issuedTokenEndpoints.IndexOf(endpoint.Mode);
                    if (index >= 0 && index < count)
                    {
                        count = index;
                        endpointAddress = new EndpointAddress(endpoint.AbsoluteUri.OriginalString);
                    }

                    // Version flags are taken from every enabled endpoint, whatever its mode. The
                    // culture-invariant comparison is case-sensitive, so only the exact strings
                    // "wstrust2005" and "wstrust13" count.
                    if (!usesWstrust05 && StringComparer.InvariantCulture.Equals(endpoint.Version, "wstrust2005"))
                    {
                        usesWstrust05 = true;
                    }

                    if (!usesWstrust13 && StringComparer.InvariantCulture.Equals(endpoint.Version, "wstrust13"))
                    {
                        usesWstrust13 = true;
                    }
                }
            }

            if (usesWstrust05)
            {
                appService.ProtocolsSupported.Add(new Uri("http://schemas.xmlsoap.org/ws/2005/02/trust"));
            }

            if (usesWstrust13)
            {
                appService.ProtocolsSupported.Add(new Uri(Microsoft.IdentityModel.Protocols.WSTrust.WSTrust13Constants.Namespace));
            }

            if (endpointAddress != null)
            {
                appService.Endpoints.Add(endpointAddress);
            }
            else
            {
                Uri federationUri = GetBindingLocation(WSFederation12Constants.ProtocolBindings.WsFederation);
                if (federationUri != null)
                {
                    appService.Endpoints.Add(new EndpointAddress(federationUri.OriginalString));
                }
            }
        }

        /// <summary>
        /// Same selection as GetApplicationEndpoints but over trustEndpoints. The winner goes
        /// through CreateMetadataEndpoint, and there is no WS-Federation fallback here;
        /// GenerateServiceData supplies that instead.
        /// </summary>
        protected virtual void GetServiceEndpoints(SecurityTokenServiceDescriptor stsService)
        {
            bool usesWstrust13 = false;
            bool usesWstrust05 = false;

            EndpointAddress endpointAddress = null;
            int count = trustEndpoints.Count;

            foreach (var endpoint in issuerConfig.SecurityTokenService.TrustEndpoints)
            {
                if (endpoint.Enabled)
                {
                    int index = trustEndpoints.IndexOf(endpoint.Mode);
                    if (index >= 0 && index < count)
                    {
                        count = index;
                        // CreateMetadataEndpoint runs for each endpoint that improves on the
                        // current best, not just the final one. Only the last result is kept.
                        endpointAddress = CreateMetadataEndpoint(endpoint);
                    }

                    if (!usesWstrust05 && StringComparer.InvariantCulture.Equals(endpoint.Version, "wstrust2005"))
                    {
                        usesWstrust05 = true;
                    }

                    if (!usesWstrust13 && StringComparer.InvariantCulture.Equals(endpoint.Version, "wstrust13"))
                    {
                        usesWstrust13 = true;
                    }
                }
            }

            if (usesWstrust05)
            {
                stsService.ProtocolsSupported.Add(new Uri("http://schemas.xmlsoap.org/ws/2005/02/trust"));
            }

            if (usesWstrust13)
            {
                stsService.ProtocolsSupported.Add(new Uri(Microsoft.IdentityModel.Protocols.WSTrust.WSTrust13Constants.Namespace));
            }

            if (endpointAddress != null)
            {
                stsService.SecurityTokenServiceEndpoints.Add(endpointAddress);
            }
        }

        /// <summary>
        /// Publishes the SSL certificate, as raw certificate data, as the encryption key with the
        /// AES-256-CBC method. Returns null without a certificate, and callers then skip the key.
        /// </summary>
        protected virtual KeyDescriptor GetEncryptionKeyDescriptor()
        {
            X509Certificate2 certificate = issuerConfig.SslCertificate;
            if (certificate != null)
            {
                X509RawDataKeyIdentifierClause identifier = new X509SecurityToken(certificate).CreateKeyIdentifierClause<X509RawDataKeyIdentifierClause>();
                KeyDescriptor descriptor = new KeyDescriptor(new SecurityKeyIdentifier(identifier));
                descriptor.Use = KeyType.Encryption;
                foreach (var uri in supportedEncryptionMethods)
                {
                    descriptor.EncryptionMethods.Add(new EncryptionMethod(uri));
                }

                return descriptor;
            }

            return null;
        }

        /// <summary>
        /// Publishes the issuer certificate, as raw certificate data, as the signing key, or null
        /// when none is configured.
        /// </summary>
        protected virtual KeyDescriptor GetSigningKeyDescriptor()
        {
            X509Certificate2 certificate = issuerConfig.IssuerCertificate;
            if (certificate == null)
            {
                return null;
            }

            X509RawDataKeyIdentifierClause identifier = new X509SecurityToken(certificate).CreateKeyIdentifierClause<X509RawDataKeyIdentifierClause>();
            KeyDescriptor descriptor = new KeyDescriptor(new SecurityKeyIdentifier(identifier));
            descriptor.Use = KeyType.Signing;

            return descriptor;
        }

        /// <summary>
        /// When the metadata exchange endpoint is disabled, returns a plain address. Otherwise it
        /// embeds a WS-MetadataExchange reference to that endpoint (WS-Addressing 1.0) in the
        /// address's metadata, so clients can locate the service's policy from the address alone.
        /// </summary>
        protected virtual EndpointAddress CreateMetadataEndpoint(EndpointElement endpoint)
        {
            Contract.Requires(endpoint != null);

            if (!issuerConfig.SecurityTokenService.MexEndpoint.Enabled)
            {
                return new EndpointAddress(endpoint.AbsoluteUri.OriginalString);
            }

            var set = new MetadataSet();
            var reference = new MetadataReference(new EndpointAddress(issuerConfig.SecurityTokenService.MexEndpoint.AbsoluteUri), System.ServiceModel.Channels.AddressingVersion.WSAddressing10);
            var section = new MetadataSection(MetadataSection.MetadataExchangeDialect, null, reference);
            set.MetadataSections.Add(section);

            var doc = new XmlDocument();
            // The writer appends into doc. Flushing and disposing it before the document is read
            // back ensures the full metadata set is present.
            using (XmlWriter w = doc.CreateNavigator().AppendChild())
            {
                set.WriteTo(w);
                w.Flush();
            }

            using (var reader = new XmlNodeReader(doc))
            {
                using (var dict = XmlDictionaryReader.CreateDictionaryReader(reader))
                {
                    // Arguments are: address, no identity, no headers, the metadata reader and no
                    // extensions. It is built inside the using blocks, while the readers are still
                    // open.
                    return new EndpointAddress(endpoint.AbsoluteUri, null, null, dict, null);
                }
            }
        }
    }
}
