/*
 * Sends hand-built SOAP 1.2 WS-Trust Issue requests to the site's Basic endpoint and checks the
 * replies. Post builds the envelope with the realm in AppliesTo, sends it through SiteClient with
 * the given Basic credentials, and returns the parsed body along with the HTTP status. Names
 * supplies the prefixes that every XPath query in the tests relies on. The cases are a signed
 * bearer assertion, refused credentials, and the fault returned for an unknown realm.
 */
using System;
using System.Net;
using System.Security.Cryptography.Xml;
using System.Xml;
using Xunit;

namespace Solmeren.Tests.IdentityModel
{
    /// <summary>
    /// Asks the active token service of the running identity provider site (Services/Trust.svc/basic, WS-Trust 1.3,
    /// HTTP Basic sign-in) for tokens (see <see cref="SiteClient"/> for the site and its certificates).
    /// </summary>
    public class WSTrustSiteTests
    {
        /// <summary>
        /// The realm the site issues for. It must come back exactly as the assertion's Audience.
        /// </summary>
        private const string RelyingParty = "https://127.0.0.1/rp/";

        [Fact]
        public void IssueAnswersWithATokenSignedWithTheSigningCertificateNamingTheUser()
        {
            HttpStatusCode status;
            // Credentials are in user:password form.
            var reply = Post(RelyingParty, "alice:alice-password", out status);
            var names = Names(reply);

            Assert.Equal(HttpStatusCode.OK, status);
            // The XPath uses the prefixes from Names. A missing assertion makes this null, which
            // the next assertion catches.
            var assertion = (XmlElement)reply.SelectSingleNode("//trust:RequestSecurityTokenResponse/trust:RequestedSecurityToken/saml:Assertion", names);
            Assert.NotNull(assertion);
            Assert.Equal(RelyingParty, assertion.SelectSingleNode("saml:Conditions/saml:AudienceRestriction/saml:Audience", names).InnerText);
            Assert.Equal("alice", assertion.SelectSingleNode("saml:AttributeStatement/saml:Attribute[@Name='http://schemas.xmlsoap.org/ws/2005/05/identity/claims/name']/saml:AttributeValue", names).InnerText);

            // The assertion is copied into a document of its own, whitespace kept, so the "#ID"
            // reference resolves within it and the digest is computed over the same bytes.
            var token = new XmlDocument { PreserveWhitespace = true };
            token.AppendChild(token.ImportNode(assertion, true));
            var signedXml = new SignedXml(token);
            signedXml.LoadXml((XmlElement)token.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl)[0]);
            // The first reference must target this assertion's own ID, so an ID "_a" gives "#_a".
            // That ties the signature to the assertion and not to some other element.
            Assert.Equal("#" + assertion.GetAttribute("ID"), ((Reference)signedXml.SignedInfo.References[0]).Uri);
            // The true argument checks only the signature value against the certificate's key,
            // without building a certificate chain.
            Assert.True(signedXml.CheckSignature(SiteClient.Certificate("signing"), true));
        }

        /// <summary>
        /// Covers a known user with another user's password, an unknown user with a valid password,
        /// and no credentials at all.
        /// </summary>
        [Theory]
        [InlineData("alice:bob-password")]
        [InlineData("mallory:alice-password")]
        [InlineData(null)]
        public void WrongCredentialsAreRefused(string credentials)
        {
            HttpStatusCode status;
            // Only the status matters here, so the returned document is ignored.
            Post(RelyingParty, credentials, out status);

            Assert.Equal(HttpStatusCode.Unauthorized, status);
        }

        [Fact]
        public void AnUnknownRelyingPartyGetsTheInvalidScopeFault()
        {
            HttpStatusCode status;
            // A realm the site has no relying party for.
            var reply = Post("https://unknown.example/", "alice:alice-password", out status);
            var names = Names(reply);

            // SOAP 1.2 faults arrive with HTTP 500, not 400.
            Assert.Equal(HttpStatusCode.InternalServerError, status);
            Assert.Equal("http://www.w3.org/2005/08/addressing/soap/fault", reply.SelectSingleNode("//s:Header/a:Action", names).InnerText);
            Assert.Equal("s:Sender", reply.SelectSingleNode("//s:Fault/s:Code/s:Value", names).InnerText);
            var subcode = (XmlElement)reply.SelectSingleNode("//s:Fault/s:Code/s:Subcode/s:Value", names);
            // The subcode is a QName such as "trust:InvalidScope". The local name is whatever
            // follows the first colon.
            Assert.Equal("InvalidScope", subcode.InnerText.Substring(subcode.InnerText.IndexOf(':') + 1));
            // The prefix is resolved on the subcode element itself, because the reply chooses its
            // own prefix and only the namespace is fixed.
            Assert.Equal("http://docs.oasis-open.org/ws-sx/ws-trust/200512", subcode.GetNamespaceOfPrefix(subcode.InnerText.Split(':')[0]));
        }

        /// <summary>Posts a WS-Trust 1.3 Issue request for a bearer SAML 2.0 token for the realm, signed in with HTTP Basic.</summary>
        private static XmlDocument Post(string realm, string credentials, out HttpStatusCode status)
        {
            // The relative service path is resolved against the site's base address.
            var url = new Uri(SiteClient.SiteUrl, "Services/Trust.svc/basic");
            // A new MessageID is used on each call. The To header repeats the endpoint, and both
            // Action and To are marked mustUnderstand. The Bearer key type asks for a token
            // without a proof key.
            var body = "<s:Envelope xmlns:s='http://www.w3.org/2003/05/soap-envelope' xmlns:a='http://www.w3.org/2005/08/addressing'><s:Header>"
                + "<a:Action s:mustUnderstand='1'>http://docs.oasis-open.org/ws-sx/ws-trust/200512/RST/Issue</a:Action>"
                + "<a:MessageID>urn:uuid:" + Guid.NewGuid() + "</a:MessageID><a:To s:mustUnderstand='1'>" + url + "</a:To></s:Header><s:Body>"
                + "<trust:RequestSecurityToken xmlns:trust='http://docs.oasis-open.org/ws-sx/ws-trust/200512'>"
                + "<wsp:AppliesTo xmlns:wsp='http://schemas.xmlsoap.org/ws/2004/09/policy'><a:EndpointReference><a:Address>" + realm + "</a:Address></a:EndpointReference></wsp:AppliesTo>"
                + "<trust:KeyType>http://docs.oasis-open.org/ws-sx/ws-trust/200512/Bearer</trust:KeyType>"
                + "<trust:RequestType>http://docs.oasis-open.org/ws-sx/ws-trust/200512/Issue</trust:RequestType>"
                + "<trust:TokenType>urn:oasis:names:tc:SAML:2.0:assertion</trust:TokenType>"
                + "</trust:RequestSecurityToken></s:Body></s:Envelope>";

            // SOAP 1.2 requires the application/soap+xml content type.
            var reply = new SiteClient { BasicCredentials = credentials }.Post(url.AbsoluteUri, "application/soap+xml; charset=utf-8", body);
            status = reply.Status;
            var document = new XmlDocument { PreserveWhitespace = true };
            // An empty body, as on a refused sign-in, leaves an empty document instead of making
            // LoadXml throw.
            if (reply.Body.Length > 0)
            {
                document.LoadXml(reply.Body);
            }

            return document;
        }

        private static XmlNamespaceManager Names(XmlDocument document)
        {
            // Prefixes are bound on the document's NameTable. They are the test's own and need not
            // match the prefixes used in the reply.
            var names = new XmlNamespaceManager(document.NameTable);
            names.AddNamespace("s", "http://www.w3.org/2003/05/soap-envelope");
            names.AddNamespace("a", "http://www.w3.org/2005/08/addressing");
            names.AddNamespace("trust", "http://docs.oasis-open.org/ws-sx/ws-trust/200512");
            names.AddNamespace("saml", "urn:oasis:names:tc:SAML:2.0:assertion");
            return names;
        }
    }
}
