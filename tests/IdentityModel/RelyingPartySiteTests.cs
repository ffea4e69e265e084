/*
 * Drives the relying-party site as a browser would, through three sign-in paths: the SAML 2.0
 * module's posted AuthnRequest, the SAML 1.1 module's redirect to sts/saml, and the WS-Federation
 * sign-in control's wsignin1.0 redirect. Each path ends with alice signing in on the identity
 * provider through ResponseForm. One SiteClient per test carries the cookies of both sites, so
 * later requests show whether a session was written or removed. Another test re-signs the posted
 * SAMLResponse with the service key and expects no session. Rp resolves addresses against RpUrl
 * and is internal so that other tests can share it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Web;
using System.Xml;
using Xunit;

namespace Solmeren.Tests.IdentityModel
{
    /// <summary>
    /// Signs a user of the identity provider site in to the relying-party site (examples/RelyingPartySite, started with
    /// the identity provider by examples/IdentityProviderSite/start.sh) as a browser does.
    /// RP_SITE_URL names the relying-party site (default: the port of IDP_SITE_URL + 10).
    /// </summary>
    public class RelyingPartySiteTests
    {
        /// <summary>
        /// Exact markup the page prints for alice. Checks for refusal look only for "Signed in as",
        /// so a session for any user fails them.
        /// </summary>
        private const string SignedInAsAlice = "Signed in as <span id=\"user\">alice</span>";

        private static readonly Uri IdpUrl = SiteClient.SiteUrl;

        private static readonly Uri RpUrl = new Uri(Environment.GetEnvironmentVariable("RP_SITE_URL") ?? new UriBuilder(IdpUrl) { Port = IdpUrl.Port + 10 }.Uri.AbsoluteUri);

        [Fact]
        public void Saml2ModuleSignsTheUserInAndOut()
        {
            var site = new SiteClient();
            // The refused request is answered with a page that posts the AuthnRequest to the identity provider.
            var page = site.Get(Rp("Default.aspx"));
            // The SAML 2.0 module answers with a form posting to sts/saml2, not with a redirect.
            Assert.Equal(new Uri(IdpUrl, "sts/saml2"), page.FormAction);
            var authnRequest = new XmlDocument();
            // The SAMLRequest field holds the base64 of UTF-8 XML.
            authnRequest.LoadXml(Encoding.UTF8.GetString(Convert.FromBase64String(page.Fields["SAMLRequest"])));
            Assert.Equal("AuthnRequest", authnRequest.DocumentElement.LocalName);

            // Posting that form returns the identity provider's sign-in page.
            SignInAndOut(site, site.Submit(page), "Default.aspx");
        }

        [Fact]
        public void Saml11ModuleSignsTheUserInAndOut()
        {
            var site = new SiteClient();
            var page = site.Get(Rp("saml11/Default.aspx"));
            // StartsWith is used because more query parameters follow providerId.
            Assert.StartsWith(new Uri(IdpUrl, "sts/saml?providerId=").AbsoluteUri, page.Location.AbsoluteUri);

            SignInAndOut(site, site.Get(page.Location.AbsoluteUri), "saml11/Default.aspx");
        }

        [Fact]
        public void SignInControlSignsTheUserIn()
        {
            var site = new SiteClient();
            var page = site.Get(Rp("SignIn.aspx"));
            // GetLeftPart(Path) drops the query, so only scheme, host and path are compared.
            Assert.Equal(new Uri(IdpUrl, "sts/wsfed").AbsoluteUri, page.Location.GetLeftPart(UriPartial.Path));
            Assert.Equal("wsignin1.0", HttpUtility.ParseQueryString(page.Location.Query)["wa"]);

            // Posting the token form to the relying party must show alice on the returned page.
            Assert.Contains(SignedInAsAlice, site.Submit(ResponseForm(site, site.Get(page.Location.AbsoluteUri))).Body);
            // The control wrote the session: the site's protected page shows the user too.
            Assert.Contains(SignedInAsAlice, site.Get(Rp("Default.aspx")).Body);
        }

        [Theory]
        [InlineData("Default.aspx")]
        [InlineData("saml11/Default.aspx")]
        public void ResponseSignedByAnotherKeyIsRefused(string protectedPage)
        {
            var site = new SiteClient();
            var page = site.Get(Rp(protectedPage));
            // The SAML 2.0 page has no Location and its form is posted; the SAML 1.1 page is a
            // redirect and is followed.
            var response = ResponseForm(site, page.Location == null ? site.Submit(page) : site.Get(page.Location.AbsoluteUri));

            // Only SAMLResponse is replaced; Submit keeps the form's other fields as they were.
            var resigned = new Dictionary<string, string> { { "SAMLResponse", ResignWithServiceKey(response.Fields["SAMLResponse"]) } };
            Assert.DoesNotContain("Signed in as", site.Submit(response, resigned).Body);
            // A later GET shows that no session cookie was written either.
            Assert.DoesNotContain("Signed in as", site.Get(Rp(protectedPage)).Body);
        }

        private static void SignInAndOut(SiteClient site, SiteClient.Page signInPage, string protectedPage)
        {
            var page = site.Submit(ResponseForm(site, signInPage));
            Assert.Contains(SignedInAsAlice, page.Body);
            Assert.Contains("nameidentifier: alice", page.Body);
            Assert.Contains(SignedInAsAlice, site.Get(Rp(protectedPage)).Body);

            // "saml11/Default.aspx" becomes "saml11/SignOut.aspx". The reply is ignored; only the
            // cookies it changes matter.
            site.Get(Rp(protectedPage.Replace("Default.aspx", "SignOut.aspx")));
            page = site.Get(Rp(protectedPage));
            Assert.DoesNotContain("Signed in as", page.Body);
            // After sign-out the page either redirects or posts to the identity provider, and
            // whichever of the two is set must start with its base. If neither is set, this throws
            // NullReferenceException.
            Assert.StartsWith(IdpUrl.AbsoluteUri, (page.Location ?? page.FormAction).AbsoluteUri);
        }

        /// <summary>Signs alice in on the identity provider's sign-in page; its answer is the form that posts her token to the relying party.</summary>
        private static SiteClient.Page ResponseForm(SiteClient site, SiteClient.Page signInPage)
        {
            var page = site.SignIn(signInPage, "alice");
            // Compared by port only, since both sites share the host.
            Assert.Equal(RpUrl.Port, page.FormAction.Port);
            return page;
        }

        internal static string Rp(string address)
        {
            // An absolute address passes through new Uri unchanged.
            return new Uri(RpUrl, address).AbsoluteUri;
        }

        /// <summary>The base64 SAML response with every signature replaced by one made with the identity provider's service (TLS) key.</summary>
        private static string ResignWithServiceKey(string samlResponse)
        {
            var certificate = SiteClient.Certificate("service");
            // Whitespace is kept so that the parts left unsigned here keep their exact text.
            var document = new XmlDocument { PreserveWhitespace = true };
            document.LoadXml(Encoding.UTF8.GetString(Convert.FromBase64String(samlResponse)));
            // The list is taken in reverse document order, so the Assertion's signature is
            // replaced before the Response's. The outer digest then covers the new inner
            // signature. ToList snapshots the live node list, which the removals and insertions
            // below would otherwise change.
            var signatures = document.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl).Cast<XmlElement>().Reverse().ToList();
            Assert.NotEmpty(signatures);
            foreach (var signature in signatures)
            {
                var signed = (XmlElement)signature.ParentNode;
                // The signature's old position is remembered so the new one goes back into the
                // same place.
                var next = signature.NextSibling;
                // The original signature algorithm is kept.
                string method = signature.GetElementsByTagName("SignatureMethod", SignedXml.XmlDsigNamespaceUrl)[0].Attributes["Algorithm"].Value;
                signed.RemoveChild(signature);
                var signedXml = new SamlSite.SamlSignedXml(document) { SigningKey = certificate.PrivateKey };
                signedXml.SignedInfo.SignatureMethod = method;
                signedXml.SignedInfo.CanonicalizationMethod = SignedXml.XmlDsigExcC14NTransformUrl;
                // Takes the first non-empty one of ID, ResponseID and AssertionID, since
                // GetAttribute returns "" when an attribute is absent. First throws if the element
                // has none of them.
                var reference = new Reference("#" + new[] { "ID", "ResponseID", "AssertionID" }.Select(signed.GetAttribute).First(v => v.Length > 0));
                reference.AddTransform(new XmlDsigEnvelopedSignatureTransform());
                reference.AddTransform(new XmlDsigExcC14NTransform());
                signedXml.AddReference(reference);
                // KeyInfo carries the service certificate, so the signature verifies with the key
                // in the message but not with the provider's signing key.
                signedXml.KeyInfo.AddClause(new KeyInfoX509Data(certificate));
                signedXml.ComputeSignature();
                // The new element is imported into this document first; when next is null,
                // InsertBefore appends it at the end.
                signed.InsertBefore(document.ImportNode(signedXml.GetXml(), true), next);
            }
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(document.OuterXml));
        }
    }
}
