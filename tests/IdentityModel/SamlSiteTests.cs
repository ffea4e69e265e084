/*
 * Exercises the identity provider site's SAML 1.1 endpoints: Shibboleth and WAYF requests, an
 * unmapped WAYF ID, and artifact resolution. Shibboleth (providerId, shire, target, time) and WAYF
 * (ID, TARGET) requests, once alice signs in, must give a form posting to the shire with TARGET
 * and a signed base64 Response. An unmapped WAYF ID gets 400 with the handler's message. For the
 * artifact provider the sign-in gives a 302 with SAMLart, which a SOAP samlp:Request resolves to
 * the signed assertion. Names supplies the samlp and saml prefixes for every XPath query.
 */
using System;
using System.Net;
using System.Text;
using System.Web;
using System.Xml;
using Xunit;

namespace Solmeren.Tests.IdentityModel
{
    /// <summary>
    /// SAML 1.1 (Shibboleth) single sign-on, WAYF and SAML 1.1 artifact resolution through the
    /// running identity provider site (examples/IdentityProviderSite/start.sh).
    /// </summary>
    public class SamlSiteTests
    {
        /// <summary>
        /// SAML 1.1 reuses these 1.0 namespace URNs.
        /// </summary>
        private const string Protocol = "urn:oasis:names:tc:SAML:1.0:protocol";
        private const string Assertion = "urn:oasis:names:tc:SAML:1.0:assertion";

        /// <summary>
        /// The {0} placeholder takes the current Unix time; the second row has none, so
        /// string.Format leaves it unchanged.
        /// </summary>
        [Theory]
        [InlineData("sts/saml?providerId=https%3A%2F%2F127.0.0.1%2Frp%2F&shire=https%3A%2F%2F127.0.0.1%2Frp%2Fsaml&target=target-1&time={0}")]
        [InlineData("sts/saml?ID=example&TARGET=target-1")]
        public void ShibbolethAndWayfRequestsGiveASignedResponseForTheSignedInUser(string address)
        {
            var site = new SiteClient();
            // Seconds since 1970-01-01, truncated by the cast to long.
            var form = site.Get(string.Format(address, (long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds));
            var reply = site.SignIn(form, "alice");

            // Both request forms must post to the same shire address.
            Assert.Contains("action=\"https://127.0.0.1/rp/saml\"", reply.Body);
            var fields = reply.Fields;
            Assert.Equal("target-1", fields["TARGET"]);
            var response = new XmlDocument { PreserveWhitespace = true };
            // Whitespace is kept so that the signature check below sees the signed text.
            response.LoadXml(Encoding.UTF8.GetString(Convert.FromBase64String(fields["SAMLResponse"])));
            AssertSignedAssertionForAlice(response);
        }

        [Fact]
        public void WayfRequestWithAnUnmappedIdGetsTheHandlersError()
        {
            var reply = new SiteClient().Get("sts/saml?ID=unmapped&TARGET=target-1");

            // SiteClient turns error replies into pages, so the 400 status is readable here.
            Assert.Equal(HttpStatusCode.BadRequest, reply.Status);
            Assert.Contains("Cannot get protocol message from HTTP query", reply.Body);
        }

        [Fact]
        public void ArtifactIsResolvedToTheResponse()
        {
            var site = new SiteClient();
            var form = site.Get("sts/saml?providerId=https%3A%2F%2F127.0.0.1%2Frp-artifact%2F&shire=https%3A%2F%2F127.0.0.1%2Frp-artifact%2Fsaml&target=target-2&time="
                + (long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds);
            var reply = site.SignIn(form, "alice");
            // The artifact provider gets a redirect, not an auto-post form.
            Assert.Equal(HttpStatusCode.Found, reply.Status);
            var query = HttpUtility.ParseQueryString(reply.Location.Query);
            Assert.Equal("target-2", query["TARGET"]);

            // RequestID "_r1" must come back as InResponseTo, and IssueInstant is the current UTC
            // time.
            var request = "<samlp:Request xmlns:samlp=\"" + Protocol + "\" RequestID=\"_r1\" MajorVersion=\"1\" MinorVersion=\"1\" IssueInstant=\""
                + XmlConvert.ToString(DateTime.UtcNow, XmlDateTimeSerializationMode.Utc) + "\"><samlp:AssertionArtifact>" + query["SAMLart"] + "</samlp:AssertionArtifact></samlp:Request>";
            var response = SamlSite.Soap("Services/SamlArtifactResolution.svc", request);
            var names = Names(response);
            // The // form finds the Response anywhere inside the SOAP envelope.
            Assert.Equal("_r1", ((XmlElement)response.SelectSingleNode("//samlp:Response", names)).GetAttribute("InResponseTo"));
            Assert.Equal("samlp:Success", response.SelectSingleNode("//samlp:Response/samlp:Status/samlp:StatusCode/@Value", names).Value);
            var assertion = (XmlElement)response.SelectSingleNode("//samlp:Response/saml:Assertion", names);
            // Only the assertion's own signature is checked here.
            Assert.True(SamlSite.Verifies(assertion), "the assertion signature does not verify");
            Assert.Equal("alice", assertion.SelectSingleNode("saml:AuthenticationStatement/saml:Subject/saml:NameIdentifier", names).InnerText);
        }

        private static void AssertSignedAssertionForAlice(XmlDocument response)
        {
            var names = Names(response);
            // The signature on the root Response is checked first.
            Assert.True(SamlSite.Verifies(response.DocumentElement), "the Response signature does not verify");
            Assert.Equal("samlp:Success", response.SelectSingleNode("/samlp:Response/samlp:Status/samlp:StatusCode/@Value", names).Value);
            var assertion = (XmlElement)response.SelectSingleNode("/samlp:Response/saml:Assertion", names);
            var authentication = assertion.SelectSingleNode("saml:AuthenticationStatement", names);
            Assert.NotNull(authentication);
            Assert.Equal("alice", authentication.SelectSingleNode("saml:Subject/saml:NameIdentifier", names).InnerText);
        }

        private static XmlNamespaceManager Names(XmlDocument document)
        {
            // Built on the document's NameTable so the prefixes resolve in its queries.
            var names = new XmlNamespaceManager(document.NameTable);
            names.AddNamespace("samlp", Protocol);
            names.AddNamespace("saml", Assertion);
            return names;
        }
    }
}
