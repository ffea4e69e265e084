/*
 * Checks the identity provider site's federation metadata over HTTPS. Each fetched document must
 * be a SAML 2.0 EntityDescriptor for the site's "sts" address. It must carry exactly one enveloped
 * XML signature over the root, which verifies with the PEM signing certificate from the run folder
 * and stops verifying once the document changes. A second test reads the per-protocol documents
 * and checks that each lists its own endpoint addresses. Fetch, SigningCertificate and Attribute
 * are the shared helpers, and every address is resolved against SiteUrl.
 */
using System;
using System.IO;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Xml;
using Xunit;

namespace Solmeren.Tests.IdentityModel
{
    /// <summary>
    /// Reads the federation metadata from the running identity provider site
    /// (examples/IdentityProviderSite/start.sh; CI starts it before the tests). IDP_SITE_URL names
    /// the site, IDP_RUN_DIR the folder holding the signing certificate that start.sh made.
    /// </summary>
    public class IdentityProviderSiteTests
    {
        /// <summary>
        /// Bound to the prefix "md" in every XPath query; the root element must also be in this
        /// namespace.
        /// </summary>
        private const string MetadataNamespace = "urn:oasis:names:tc:SAML:2.0:metadata";

        private static readonly Uri SiteUrl = new Uri(Environment.GetEnvironmentVariable("IDP_SITE_URL") ?? "https://127.0.0.1:8443/");

        /// <summary>
        /// Folder from which SigningCertificate reads signing.crt.
        /// </summary>
        private static readonly string RunDirectory = Environment.GetEnvironmentVariable("IDP_RUN_DIR") ?? "/tmp/solmeren-idp";

        /// <summary>
        /// Runs once per metadata address, so all four documents must meet the same checks.
        /// </summary>
        [Theory]
        [InlineData("FederationMetadata/2007-06/FederationMetadata.xml")]
        [InlineData("FederationMetadata/wsfed/FederationMetadata.xml")]
        [InlineData("FederationMetadata/saml/FederationMetadata.xml")]
        [InlineData("FederationMetadata/saml2/FederationMetadata.xml")]
        public void MetadataIsTheEntityDescriptorSignedWithTheSigningCertificate(string address)
        {
            var document = Fetch(address);
            var entity = document.DocumentElement;
            // Built on the document's NameTable so that the prefixes md and ds resolve in
            // SelectSingleNode.
            var names = new XmlNamespaceManager(document.NameTable);
            names.AddNamespace("md", MetadataNamespace);
            names.AddNamespace("ds", SignedXml.XmlDsigNamespaceUrl);

            Assert.Equal("EntityDescriptor", entity.LocalName);
            Assert.Equal(MetadataNamespace, entity.NamespaceURI);
            Assert.Equal(new Uri(SiteUrl, "sts").AbsoluteUri, entity.GetAttribute("entityID"));

            // One enveloped signature over the whole document, made with the signing certificate.
            var signatures = document.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl);
            // GetElementsByTagName searches the whole tree, so a second, nested signature would
            // also fail this count.
            Assert.Equal(1, signatures.Count);
            var signedXml = new SignedXml(document);
            signedXml.LoadXml((XmlElement)signatures[0]);
            // The reference must point at the root's ID attribute, so the digest covers the whole
            // EntityDescriptor, not just a part of it.
            Assert.Equal("#" + entity.GetAttribute("ID"), ((Reference)signedXml.SignedInfo.References[0]).Uri);
            var signingCertificate = SigningCertificate();
            // Passing true checks the signature with the certificate's key alone, without building
            // or validating its chain.
            Assert.True(signedXml.CheckSignature(signingCertificate, true), address + ": the signature does not verify with " + signingCertificate.Subject);

            // The signing key is published, and the organisation and contact come from the configuration.
            var signingKey = entity.SelectSingleNode("md:*/md:KeyDescriptor[@use='signing']/ds:KeyInfo/ds:X509Data/ds:X509Certificate", names);
            // md:* matches any role descriptor under the root, and the first signing KeyDescriptor
            // found is taken.
            Assert.NotNull(signingKey);
            // Compared as exact text, so the element must hold the DER bytes as one base64 run
            // with no line breaks.
            Assert.Equal(Convert.ToBase64String(signingCertificate.RawData), signingKey.InnerText);
            // A missing node makes InnerText throw NullReferenceException rather than fail an
            // assertion.
            Assert.Equal("Solmeren example", entity.SelectSingleNode("md:Organization/md:OrganizationName", names).InnerText);
            Assert.Equal("operator@example.org", entity.SelectSingleNode("md:ContactPerson/md:EmailAddress", names).InnerText);

            // A changed document no longer verifies.
            entity.SetAttribute("entityID", "https://attacker.example/");
            // The same SignedXml still points into the live document, so the digest is recomputed
            // over the changed entityID and no longer matches.
            Assert.False(signedXml.CheckSignature(signingCertificate, true));
        }

        [Fact]
        public void EachProtocolListsItsOwnEndpoints()
        {
            // A fresh NameTable is enough: XPath matches by namespace URI, so the prefixes work
            // with each fetched document.
            var names = new XmlNamespaceManager(new NameTable());
            names.AddNamespace("md", MetadataNamespace);

            var saml2 = Fetch("FederationMetadata/saml2/FederationMetadata.xml");
            Assert.Equal(new Uri(SiteUrl, "sts/saml2").AbsoluteUri, Attribute(saml2, "md:IDPSSODescriptor/md:SingleSignOnService/@Location", names));
            Assert.Equal(new Uri(SiteUrl, "Services/Saml2ArtifactResolution.svc").AbsoluteUri, Attribute(saml2, "md:IDPSSODescriptor/md:ArtifactResolutionService/@Location", names));

            var saml = Fetch("FederationMetadata/saml/FederationMetadata.xml");
            Assert.Equal(new Uri(SiteUrl, "sts/saml").AbsoluteUri, Attribute(saml, "md:IDPSSODescriptor/md:SingleSignOnService/@Location", names));

            // WS-Federation metadata has no SAML roles; its passive endpoint is the wsfed12 address.
            var wsfed = Fetch("FederationMetadata/wsfed/FederationMetadata.xml");
            Assert.Null(wsfed.DocumentElement.SelectSingleNode("md:IDPSSODescriptor", names));
            // Only a substring check: the address may appear anywhere inside the descriptor.
            Assert.Contains(new Uri(SiteUrl, "sts/wsfed").AbsoluteUri, wsfed.DocumentElement.InnerXml);
        }

        private static string Attribute(XmlDocument document, string xpath, XmlNamespaceManager names)
        {
            // The XPath is evaluated relative to the root element, not the document node.
            var node = document.DocumentElement.SelectSingleNode(xpath, names);
            // Assert.True with a message is used so that a failure names the missing path.
            Assert.True(node != null, xpath + " is missing");
            return node.Value;
        }

        private static XmlDocument Fetch(string address)
        {
            var url = new Uri(SiteUrl, address);
            var request = (HttpWebRequest)WebRequest.Create(url);
            // The site's TLS certificate is made by start.sh for this machine (curl -k).
            request.ServerCertificateValidationCallback = (sender, certificate, chain, errors) => true;
            try
            {
                using (var response = (HttpWebResponse)request.GetResponse())
                using (var stream = response.GetResponseStream())
                {
                    // A prefix match, so "text/xml; charset=utf-8" also passes.
                    Assert.StartsWith("text/xml", response.ContentType);
                    // Whitespace must be kept: dropping it changes the canonical form, and
                    // CheckSignature would then fail on a correctly signed document.
                    var document = new XmlDocument { PreserveWhitespace = true };
                    document.Load(stream);
                    return document;
                }
            }
            catch (WebException e)
            {
                // GetResponse also throws WebException on an error status, so this hint appears
                // for HTTP errors too, not only for refused connections.
                throw new InvalidOperationException(
                    url + ": " + e.Message + ". Is the identity provider site running (examples/IdentityProviderSite/start.sh)?", e);
            }
        }

        private static X509Certificate2 SigningCertificate()
        {
            // start.sh writes the certificate as PEM.
            var path = Path.Combine(RunDirectory, "signing.crt");
            var pem = File.ReadAllText(path);
            var begin = pem.IndexOf("-----BEGIN CERTIFICATE-----", StringComparison.Ordinal) + "-----BEGIN CERTIFICATE-----".Length;
            var end = pem.IndexOf("-----END CERTIFICATE-----", StringComparison.Ordinal);
            // Takes the base64 between the first BEGIN and END markers; Convert.FromBase64String
            // skips the PEM line breaks. Only the first certificate in the file is used.
            return new X509Certificate2(Convert.FromBase64String(pem.Substring(begin, end - begin)));
        }
    }
}
