// Stand-in for Windows Identity Foundation 3.5 (Microsoft.IdentityModel): MetadataSerializer. Writes an EntityDescriptor as SAML 2.0 /
// WS-Federation metadata and, when the descriptor has signing credentials, signs it (enveloped XML signature via System.Security.Cryptography.Xml).
namespace Microsoft.IdentityModel.Protocols.WSFederation.Metadata
{
    using System;
    using System.Globalization;
    using System.IdentityModel.Tokens;
    using System.IO;
    using System.Security.Cryptography;
    using System.Security.Cryptography.X509Certificates;
    using System.Security.Cryptography.Xml;
    using System.ServiceModel;
    using System.ServiceModel.Channels;
    using System.Text;
    using System.Xml;
    using Microsoft.IdentityModel.Protocols.WSIdentity;
    using Microsoft.IdentityModel.SecurityTokenService;
    using Microsoft.IdentityModel.Tokens.Saml2;

    public class MetadataSerializer
    {
        private const string MdNamespace = "urn:oasis:names:tc:SAML:2.0:metadata";
        private const string FedNamespace = "http://docs.oasis-open.org/wsfed/federation/200706";
        private const string AuthNamespace = "http://docs.oasis-open.org/wsfed/authorization/200706";
        private const string XsiNamespace = "http://www.w3.org/2001/XMLSchema-instance";
        private const string DsNamespace = "http://www.w3.org/2000/09/xmldsig#";
        private const string SamlNamespace = "urn:oasis:names:tc:SAML:2.0:assertion";
        private const string XmlNamespace = "http://www.w3.org/XML/1998/namespace";

        // ---- writing ----

        public void WriteMetadata(Stream stream, MetadataBase metadata)
        {
            if (stream == null) throw new ArgumentNullException("stream");
            using (var writer = XmlWriter.Create(stream, new XmlWriterSettings { Encoding = new UTF8Encoding(false), CloseOutput = false }))
            {
                this.WriteMetadata(writer, metadata);
            }
        }

        /// <summary>Builds the document, signs it when the descriptor carries signing credentials, and copies it to the writer.</summary>
        public void WriteMetadata(XmlWriter writer, MetadataBase metadata)
        {
            if (writer == null) throw new ArgumentNullException("writer");
            if (metadata == null) throw new ArgumentNullException("metadata");
            var entity = metadata as EntityDescriptor;
            // Any metadata other than an EntityDescriptor throws here, whereas the WIF serializer
            // also writes EntitiesDescriptor documents that group several entities.
            if (entity == null) throw new NotSupportedException("Only EntityDescriptor metadata can be written.");

            var doc = new XmlDocument { PreserveWhitespace = true };
            string id = "_" + Guid.NewGuid().ToString();
            using (var docWriter = doc.CreateNavigator().AppendChild())
            {
                this.WriteEntityDescriptor(docWriter, entity, id);
            }
            if (entity.SigningCredentials != null)
            {
                Sign(doc, id, entity.SigningCredentials);
            }
            doc.DocumentElement.WriteTo(writer);
            writer.Flush();
        }

        protected virtual void WriteEntityDescriptor(XmlWriter writer, EntityDescriptor entity, string id)
        {
            if (entity.EntityId == null || string.IsNullOrEmpty(entity.EntityId.Id)) throw new InvalidOperationException("The EntityDescriptor has no entityID.");
            writer.WriteStartElement("md", "EntityDescriptor", MdNamespace);
            writer.WriteAttributeString("ID", id);
            writer.WriteAttributeString("entityID", entity.EntityId.Id);
            if (!string.IsNullOrEmpty(entity.FederationId)) writer.WriteAttributeString("FederationID", FedNamespace, entity.FederationId);
            this.WriteCustomAttributes(writer, entity);
            this.WriteCustomElements(writer, entity);
            foreach (var role in entity.RoleDescriptors)
            {
                this.WriteRoleDescriptor(writer, role);
            }
            if (entity.Organization != null) this.WriteOrganization(writer, entity.Organization);
            foreach (var contact in entity.Contacts) this.WriteContactPerson(writer, contact);
            writer.WriteEndElement();
        }

        protected virtual void WriteRoleDescriptor(XmlWriter writer, RoleDescriptor role)
        {
            var idp = role as IdentityProviderSingleSignOnDescriptor;
            if (idp != null)
            {
                this.WriteIdentityProviderSingleSignOnDescriptor(writer, idp);
                return;
            }
            var sp = role as ServiceProviderSingleSignOnDescriptor;
            if (sp != null)
            {
                this.WriteServiceProviderSingleSignOnDescriptor(writer, sp);
                return;
            }
            var app = role as ApplicationServiceDescriptor;
            if (app != null)
            {
                this.WriteApplicationServiceDescriptor(writer, app);
                return;
            }
            var sts = role as SecurityTokenServiceDescriptor;
            if (sts != null)
            {
                this.WriteSecurityTokenServiceDescriptor(writer, sts);
                return;
            }
            throw new NotSupportedException("The role descriptor type " + role.GetType() + " cannot be written.");
        }

        protected virtual void WriteIdentityProviderSingleSignOnDescriptor(XmlWriter writer, IdentityProviderSingleSignOnDescriptor idp)
        {
            writer.WriteStartElement("md", "IDPSSODescriptor", MdNamespace);
            WriteRoleAttributes(writer, idp);
            if (idp.WantAuthenticationRequestsSigned) writer.WriteAttributeString("WantAuthnRequestsSigned", "true");
            this.WriteCustomAttributes(writer, idp);
            this.WriteCustomElements(writer, idp);
            this.WriteSingleSignOnContent(writer, idp);
            foreach (var endpoint in idp.SingleSignOnServices) WriteProtocolEndpoint(writer, "SingleSignOnService", endpoint);
            foreach (var attribute in idp.SupportedAttributes) this.WriteAttribute(writer, attribute);
            writer.WriteEndElement();
        }

        protected virtual void WriteServiceProviderSingleSignOnDescriptor(XmlWriter writer, ServiceProviderSingleSignOnDescriptor sp)
        {
            writer.WriteStartElement("md", "SPSSODescriptor", MdNamespace);
            WriteRoleAttributes(writer, sp);
            if (sp.AuthenticationRequestsSigned) writer.WriteAttributeString("AuthnRequestsSigned", "true");
            if (sp.WantAssertionsSigned) writer.WriteAttributeString("WantAssertionsSigned", "true");
            this.WriteCustomAttributes(writer, sp);
            this.WriteCustomElements(writer, sp);
            this.WriteSingleSignOnContent(writer, sp);
            foreach (var endpoint in sp.AssertionConsumerService.Values) WriteIndexedProtocolEndpoint(writer, "AssertionConsumerService", endpoint);
            writer.WriteEndElement();
        }

        private void WriteSingleSignOnContent(XmlWriter writer, SingleSignOnDescriptor sso)
        {
            this.WriteRoleContent(writer, sso);
            foreach (var endpoint in sso.ArtifactResolutionServices.Values) WriteIndexedProtocolEndpoint(writer, "ArtifactResolutionService", endpoint);
            foreach (var endpoint in sso.SingleLogoutServices) WriteProtocolEndpoint(writer, "SingleLogoutService", endpoint);
            foreach (var format in sso.NameIdentifierFormats) writer.WriteElementString("md", "NameIDFormat", MdNamespace, format.AbsoluteUri);
        }

        protected virtual void WriteApplicationServiceDescriptor(XmlWriter writer, ApplicationServiceDescriptor app)
        {
            this.WriteWebServiceDescriptorStart(writer, app, "fed:ApplicationServiceType");
            foreach (var endpoint in app.Endpoints) WriteEndpointReference(writer, "ApplicationServiceEndpoint", endpoint);
            foreach (var endpoint in app.PassiveRequestorEndpoints) WriteEndpointReference(writer, "PassiveRequestorEndpoint", endpoint);
            writer.WriteEndElement();
        }

        protected virtual void WriteSecurityTokenServiceDescriptor(XmlWriter writer, SecurityTokenServiceDescriptor sts)
        {
            this.WriteWebServiceDescriptorStart(writer, sts, "fed:SecurityTokenServiceType");
            foreach (var endpoint in sts.SecurityTokenServiceEndpoints) WriteEndpointReference(writer, "SecurityTokenServiceEndpoint", endpoint);
            foreach (var endpoint in sts.PassiveRequestorEndpoints) WriteEndpointReference(writer, "PassiveRequestorEndpoint", endpoint);
            writer.WriteEndElement();
        }

        private void WriteWebServiceDescriptorStart(XmlWriter writer, WebServiceDescriptor role, string xsiType)
        {
            writer.WriteStartElement("md", "RoleDescriptor", MdNamespace);
            writer.WriteAttributeString("xmlns", "xsi", null, XsiNamespace);
            writer.WriteAttributeString("xmlns", "fed", null, FedNamespace);
            writer.WriteAttributeString("xsi", "type", XsiNamespace, xsiType);
            WriteRoleAttributes(writer, role);
            if (!string.IsNullOrEmpty(role.ServiceDisplayName)) writer.WriteAttributeString("ServiceDisplayName", role.ServiceDisplayName);
            if (!string.IsNullOrEmpty(role.ServiceDescription)) writer.WriteAttributeString("ServiceDescription", role.ServiceDescription);
            this.WriteCustomAttributes(writer, role);
            this.WriteCustomElements(writer, role);
            this.WriteRoleContent(writer, role);
            if (role.TokenTypesOffered.Count > 0)
            {
                writer.WriteStartElement("fed", "TokenTypesOffered", FedNamespace);
                foreach (var tokenType in role.TokenTypesOffered)
                {
                    writer.WriteStartElement("fed", "TokenType", FedNamespace);
                    writer.WriteAttributeString("Uri", tokenType.AbsoluteUri);
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }
            WriteClaimTypes(writer, "ClaimTypesOffered", role.ClaimTypesOffered);
            WriteClaimTypes(writer, "ClaimTypesRequested", role.ClaimTypesRequested);
            if (role.TargetScopes.Count > 0)
            {
                writer.WriteStartElement("fed", "TargetScopes", FedNamespace);
                foreach (var scope in role.TargetScopes) scope.WriteTo(AddressingVersion.WSAddressing10, writer);
                writer.WriteEndElement();
            }
        }

        private static void WriteRoleAttributes(XmlWriter writer, RoleDescriptor role)
        {
            if (role.ProtocolsSupported.Count == 0) throw new InvalidOperationException("A role descriptor must name at least one supported protocol.");
            var protocols = new StringBuilder();
            foreach (var protocol in role.ProtocolsSupported)
            {
                if (protocols.Length > 0) protocols.Append(' ');
                protocols.Append(protocol.AbsoluteUri);
            }
            writer.WriteAttributeString("protocolSupportEnumeration", protocols.ToString());
            if (role.ErrorUrl != null) writer.WriteAttributeString("errorURL", role.ErrorUrl.AbsoluteUri);
            if (role.ValidUntil != default(DateTime) && role.ValidUntil != DateTime.MaxValue) writer.WriteAttributeString("validUntil", XmlConvert.ToString(role.ValidUntil, XmlDateTimeSerializationMode.Utc));
        }

        private void WriteRoleContent(XmlWriter writer, RoleDescriptor role)
        {
            foreach (var key in role.Keys) this.WriteKeyDescriptor(writer, key);
            if (role.Organization != null) this.WriteOrganization(writer, role.Organization);
            foreach (var contact in role.Contacts) this.WriteContactPerson(writer, contact);
        }

        protected virtual void WriteKeyDescriptor(XmlWriter writer, KeyDescriptor keyDescriptor)
        {
            writer.WriteStartElement("md", "KeyDescriptor", MdNamespace);
            if (keyDescriptor.Use == KeyType.Signing) writer.WriteAttributeString("use", "signing");
            else if (keyDescriptor.Use == KeyType.Encryption) writer.WriteAttributeString("use", "encryption");
            if (keyDescriptor.KeyInfo != null) WriteKeyInfo(writer, keyDescriptor.KeyInfo);
            foreach (var method in keyDescriptor.EncryptionMethods)
            {
                writer.WriteStartElement("md", "EncryptionMethod", MdNamespace);
                writer.WriteAttributeString("Algorithm", method.Algorithm.AbsoluteUri);
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }

        /// <summary>Writes a ds:KeyInfo; certificates (raw data clauses) are the supported kind.</summary>
        private static void WriteKeyInfo(XmlWriter writer, SecurityKeyIdentifier keyInfo)
        {
            writer.WriteStartElement("ds", "KeyInfo", DsNamespace);
            foreach (var clause in keyInfo)
            {
                var raw = clause as X509RawDataKeyIdentifierClause;
                // Any clause other than raw X509 data throws in this stub, whereas the WIF
                // serializer passes key identifiers to its SecurityTokenSerializer, which can
                // write further clause kinds.
                if (raw == null) throw new NotSupportedException("Only X509RawDataKeyIdentifierClause key identifiers can be written into metadata.");
                writer.WriteStartElement("ds", "X509Data", DsNamespace);
                writer.WriteElementString("ds", "X509Certificate", DsNamespace, Convert.ToBase64String(raw.GetX509RawData()));
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }

        private static void WriteClaimTypes(XmlWriter writer, string elementName, System.Collections.Generic.ICollection<DisplayClaim> claims)
        {
            if (claims.Count == 0) return;
            writer.WriteStartElement("fed", elementName, FedNamespace);
            foreach (var claim in claims)
            {
                writer.WriteStartElement("auth", "ClaimType", AuthNamespace);
                writer.WriteAttributeString("Uri", claim.ClaimType);
                writer.WriteAttributeString("Optional", claim.Optional ? "true" : "false");
                if (!string.IsNullOrEmpty(claim.DisplayTag)) writer.WriteElementString("auth", "DisplayName", AuthNamespace, claim.DisplayTag);
                if (!string.IsNullOrEmpty(claim.Description)) writer.WriteElementString("auth", "Description", AuthNamespace, claim.Description);
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }

        private static void WriteEndpointReference(XmlWriter writer, string elementName, EndpointAddress address)
        {
            writer.WriteStartElement("fed", elementName, FedNamespace);
            address.WriteTo(AddressingVersion.WSAddressing10, writer);
            writer.WriteEndElement();
        }

        private static void WriteProtocolEndpoint(XmlWriter writer, string elementName, ProtocolEndpoint endpoint)
        {
            writer.WriteStartElement("md", elementName, MdNamespace);
            WriteEndpointAttributes(writer, endpoint);
            writer.WriteEndElement();
        }

        private static void WriteIndexedProtocolEndpoint(XmlWriter writer, string elementName, IndexedProtocolEndpoint endpoint)
        {
            writer.WriteStartElement("md", elementName, MdNamespace);
            WriteEndpointAttributes(writer, endpoint);
            writer.WriteAttributeString("index", XmlConvert.ToString(endpoint.Index));
            if (endpoint.IsDefault.HasValue) writer.WriteAttributeString("isDefault", XmlConvert.ToString(endpoint.IsDefault.Value));
            writer.WriteEndElement();
        }

        private static void WriteEndpointAttributes(XmlWriter writer, ProtocolEndpoint endpoint)
        {
            if (endpoint.Binding == null || endpoint.Location == null) throw new InvalidOperationException("A protocol endpoint needs a binding and a location.");
            writer.WriteAttributeString("Binding", endpoint.Binding.AbsoluteUri);
            writer.WriteAttributeString("Location", endpoint.Location.AbsoluteUri);
            if (endpoint.ResponseLocation != null) writer.WriteAttributeString("ResponseLocation", endpoint.ResponseLocation.AbsoluteUri);
        }

        protected virtual void WriteOrganization(XmlWriter writer, Organization organization)
        {
            writer.WriteStartElement("md", "Organization", MdNamespace);
            foreach (var name in organization.Names) WriteLocalized(writer, "OrganizationName", name.Language, name.Name);
            foreach (var name in organization.DisplayNames) WriteLocalized(writer, "OrganizationDisplayName", name.Language, name.Name);
            foreach (var url in organization.Urls) WriteLocalized(writer, "OrganizationURL", url.Language, url.Uri.OriginalString);
            writer.WriteEndElement();
        }

        private static void WriteLocalized(XmlWriter writer, string elementName, CultureInfo language, string value)
        {
            writer.WriteStartElement("md", elementName, MdNamespace);
            writer.WriteAttributeString("xml", "lang", XmlNamespace, language.Name);
            writer.WriteString(value);
            writer.WriteEndElement();
        }

        protected virtual void WriteContactPerson(XmlWriter writer, ContactPerson contact)
        {
            writer.WriteStartElement("md", "ContactPerson", MdNamespace);
            writer.WriteAttributeString("contactType", ContactTypeName(contact.Type));
            if (!string.IsNullOrEmpty(contact.Company)) writer.WriteElementString("md", "Company", MdNamespace, contact.Company);
            if (!string.IsNullOrEmpty(contact.GivenName)) writer.WriteElementString("md", "GivenName", MdNamespace, contact.GivenName);
            if (!string.IsNullOrEmpty(contact.Surname)) writer.WriteElementString("md", "SurName", MdNamespace, contact.Surname);
            foreach (var email in contact.EmailAddresses) writer.WriteElementString("md", "EmailAddress", MdNamespace, email);
            foreach (var phone in contact.TelephoneNumbers) writer.WriteElementString("md", "TelephoneNumber", MdNamespace, phone);
            writer.WriteEndElement();
        }

        private static string ContactTypeName(ContactType type)
        {
            switch (type)
            {
                case ContactType.Technical: return "technical";
                case ContactType.Support: return "support";
                case ContactType.Administrative: return "administrative";
                case ContactType.Billing: return "billing";
                case ContactType.Other: return "other";
            }
            throw new InvalidOperationException("A contact person needs a contact type.");
        }

        /// <summary>Writes a saml:Attribute (metadata's supported attributes and entity attributes).</summary>
        protected virtual void WriteAttribute(XmlWriter writer, Saml2Attribute attribute)
        {
            if (attribute == null) throw new ArgumentNullException("attribute");
            writer.WriteStartElement("saml", "Attribute", SamlNamespace);
            writer.WriteAttributeString("Name", attribute.Name);
            if (attribute.NameFormat != null) writer.WriteAttributeString("NameFormat", attribute.NameFormat.AbsoluteUri);
            if (!string.IsNullOrEmpty(attribute.FriendlyName)) writer.WriteAttributeString("FriendlyName", attribute.FriendlyName);
            foreach (var value in attribute.Values)
            {
                writer.WriteStartElement("saml", "AttributeValue", SamlNamespace);
                if (value == null) writer.WriteAttributeString("xsi", "nil", XsiNamespace, "true");
                else writer.WriteString(value);
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }

        /// <summary>Reads a saml:Attribute with its string values.</summary>
        protected virtual Saml2Attribute ReadAttribute(XmlReader reader)
        {
            if (reader == null) throw new ArgumentNullException("reader");
            reader.MoveToContent();
            if (!reader.IsStartElement("Attribute", SamlNamespace)) throw new XmlException("Expected saml:Attribute, found " + reader.Name + ".");
            var attribute = new Saml2Attribute(reader.GetAttribute("Name"));
            string nameFormat = reader.GetAttribute("NameFormat");
            if (!string.IsNullOrEmpty(nameFormat)) attribute.NameFormat = new Uri(nameFormat);
            attribute.FriendlyName = reader.GetAttribute("FriendlyName");
            bool empty = reader.IsEmptyElement;
            reader.ReadStartElement();
            if (empty) return attribute;
            while (reader.IsStartElement())
            {
                if (reader.IsStartElement("AttributeValue", SamlNamespace))
                {
                    bool nil = XmlConvert.ToBoolean(reader.GetAttribute("nil", XsiNamespace) ?? "false");
                    attribute.Values.Add(nil ? null : reader.ReadElementContentAsString());
                    if (nil) reader.Skip();
                }
                else
                {
                    reader.Skip();
                }
            }
            reader.ReadEndElement();
            return attribute;
        }

        // ---- extension points ----

        protected virtual void WriteCustomAttributes<T>(XmlWriter writer, T source)
        {
        }

        protected virtual void WriteCustomElements<T>(XmlWriter writer, T source)
        {
        }

        protected virtual bool ReadCustomElement<T>(XmlReader reader, T target)
        {
            return false;
        }

        protected virtual EntityDescriptor CreateEntityDescriptorInstance()
        {
            return new EntityDescriptor();
        }

        protected virtual IdentityProviderSingleSignOnDescriptor CreateIdentityProviderSingleSignOnDescriptorInstance()
        {
            return new IdentityProviderSingleSignOnDescriptor();
        }

        // ---- signature ----

        /// <summary>Enveloped signature over the element with the given ID (exclusive c14n), placed as its first child.</summary>
        private static void Sign(XmlDocument doc, string id, SigningCredentials credentials)
        {
            var x509 = credentials as X509SigningCredentials;
            AsymmetricAlgorithm key;
            if (x509 != null)
            {
                key = x509.Certificate.PrivateKey;
            }
            else
            {
                var asymmetric = credentials.SigningKey as AsymmetricSecurityKey;
                if (asymmetric == null) throw new NotSupportedException("Metadata can only be signed with an asymmetric key.");
                key = asymmetric.GetAsymmetricAlgorithm(credentials.SignatureAlgorithm, true);
            }
            if (key == null) throw new InvalidOperationException("The signing credentials have no private key.");

            var signedXml = new SignedXml(doc) { SigningKey = key };
            signedXml.SignedInfo.CanonicalizationMethod = SignedXml.XmlDsigExcC14NTransformUrl;
            signedXml.SignedInfo.SignatureMethod = credentials.SignatureAlgorithm;
            var reference = new Reference("#" + id) { DigestMethod = credentials.DigestAlgorithm };
            reference.AddTransform(new XmlDsigEnvelopedSignatureTransform());
            reference.AddTransform(new XmlDsigExcC14NTransform());
            signedXml.AddReference(reference);
            if (x509 != null)
            {
                var keyInfo = new KeyInfo();
                keyInfo.AddClause(new KeyInfoX509Data(x509.Certificate));
                signedXml.KeyInfo = keyInfo;
            }
            signedXml.ComputeSignature();
            XmlElement signature = signedXml.GetXml();
            doc.DocumentElement.PrependChild(doc.ImportNode(signature, true));
        }
    }
}
