/*
 * Drives a running identity provider site over HTTP through SiteClient, acting as a relying
 * party's browser and SOAP back channel. Private helpers write SAML 2.0 protocol messages as
 * strings with fresh IDs. They deflate and encode these messages for the HTTP-Redirect binding, or
 * base64 them for POST, and decode the site's answers. SamlSite posts SOAP envelopes and signs and
 * checks XML signatures against the site's signing certificate. Each test starts its own
 * SiteClient, and the logout test depends on the order of its calls, since each step uses the
 * session state the earlier steps left on the site.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Web;
using System.Xml;
using Xunit;

namespace Solmeren.Tests.IdentityModel
{
    /// <summary>
    /// SAML 2.0 single sign-on, artifact resolution and single logout through the running identity
    /// provider site (examples/IdentityProviderSite/start.sh), as a relying party's browser and
    /// back channel would use them.
    /// </summary>
    public class Saml2SiteTests
    {
        /// <summary>
        /// Namespace URIs bound to the samlp and saml prefixes, both in the built messages and in
        /// XPath queries through Names.
        /// </summary>
        private const string Protocol = "urn:oasis:names:tc:SAML:2.0:protocol";
        private const string Assertion = "urn:oasis:names:tc:SAML:2.0:assertion";
        /// <summary>
        /// Issuers the site must know as relying parties; the first gets its Response in a posted
        /// form, the second by artifact.
        /// </summary>
        private const string RelyingParty = "https://127.0.0.1/rp/";
        private const string ArtifactRelyingParty = "https://127.0.0.1/rp-artifact/";

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void AuthnRequestGivesASignedResponseForTheSignedInUser(bool post)
        {
            // With post true the request goes as plain base64 without compression, as the POST
            // binding sends it; otherwise RedirectQuery deflates it into the query.
            var site = new SiteClient();
            string id;
            var request = AuthnRequest(RelyingParty, out id);
            var form = post
                ? site.Post("sts/saml2", new Dictionary<string, string> { { "SAMLRequest", Convert.ToBase64String(Encoding.UTF8.GetBytes(request)) }, { "RelayState", "state-1" } })
                : site.Get("sts/saml2?" + RedirectQuery("SAMLRequest", request, "state-1"));
            // SignIn submits the sign-in form as the named user; the fields of the reply's form
            // carry SAMLResponse and the echoed RelayState.
            var reply = site.SignIn(form, "alice");

            var fields = reply.Fields;
            Assert.Equal("state-1", fields["RelayState"]);
            var response = Load(Encoding.UTF8.GetString(Convert.FromBase64String(fields["SAMLResponse"])));
            var names = Names(response);
            var assertion = (XmlElement)response.SelectSingleNode("/samlp:Response/saml:Assertion", names);
            // The Response and the assertion inside it each need their own verifying signature;
            // Verifies copies each element into a separate document, so each signature is checked
            // over its element alone.
            Assert.True(SamlSite.Verifies(response.DocumentElement), "the Response signature does not verify");
            Assert.True(SamlSite.Verifies(assertion), "the assertion signature does not verify");
            // InResponseTo on the Response and on the bearer confirmation data both tie the answer
            // to this request's generated id.
            Assert.Equal(id, response.DocumentElement.GetAttribute("InResponseTo"));
            Assert.Equal("urn:oasis:names:tc:SAML:2.0:status:Success", response.SelectSingleNode("//samlp:StatusCode/@Value", names).Value);
            Assert.Equal("alice", assertion.SelectSingleNode("saml:Subject/saml:NameID", names).InnerText);
            Assert.Equal(id, assertion.SelectSingleNode("saml:Subject/saml:SubjectConfirmation[@Method='urn:oasis:names:tc:SAML:2.0:cm:bearer']/saml:SubjectConfirmationData/@InResponseTo", names).Value);
            Assert.NotNull(assertion.SelectSingleNode("saml:AuthnStatement/@SessionIndex", names));
        }

        [Fact]
        public void AuthnRequestOfAnUnknownIssuerIsRefusedWithItsMessage()
        {
            var site = new SiteClient();
            string id;
            var form = site.Get("sts/saml2?" + RedirectQuery("SAMLRequest", AuthnRequest("https://unknown.example/", out id), null));
            var reply = site.SignIn(form, "alice");

            // An issuer the site has no relying party for is refused with status 400, and the body
            // names that issuer.
            Assert.Equal(HttpStatusCode.BadRequest, reply.Status);
            Assert.Contains("The request Scope 'https://unknown.example/' is not valid or is unsupported.", reply.Body);
        }

        [Fact]
        public void ArtifactResolveReturnsTheResponseOnlyWhenSigned()
        {
            var site = new SiteClient();
            string id;
            var form = site.Get("sts/saml2?" + RedirectQuery("SAMLRequest", AuthnRequest(ArtifactRelyingParty, out id), "state-2"));
            var reply = site.SignIn(form, "alice");
            // For the artifact relying party the site answers with a 302 redirect to that party's
            // saml2 address, whose query holds only SAMLart and RelayState instead of the
            // Response.
            Assert.Equal(HttpStatusCode.Found, reply.Status);
            var query = HttpUtility.ParseQueryString(reply.Location.Query);
            Assert.StartsWith(ArtifactRelyingParty + "saml2", reply.Location.AbsoluteUri);
            Assert.Equal("state-2", query["RelayState"]);

            // Unsigned, the request is refused; signed with the relying party's certificate, it gets the Response.
            var unsigned = ResolveArtifact(query["SAMLart"], null);
            // The refusal still arrives in a SOAP reply with HTTP 200, as Soap asserts, and shows
            // only as Requester status in the ArtifactResponse.
            Assert.Equal("urn:oasis:names:tc:SAML:2.0:status:Requester", unsigned.SelectSingleNode("//samlp:ArtifactResponse/samlp:Status/samlp:StatusCode/@Value", Names(unsigned)).Value);

            // The same artifact resolves after the refused attempt, so the refusal did not use it
            // up.
            var resolved = ResolveArtifact(query["SAMLart"], SiteClient.Certificate("rp-artifact"));
            var names = Names(resolved);
            Assert.Equal("urn:oasis:names:tc:SAML:2.0:status:Success", resolved.SelectSingleNode("//samlp:ArtifactResponse/samlp:Status/samlp:StatusCode/@Value", names).Value);
            var response = (XmlElement)resolved.SelectSingleNode("//samlp:ArtifactResponse/samlp:Response", names);
            Assert.Equal(id, response.GetAttribute("InResponseTo"));
            Assert.Equal("alice", response.SelectSingleNode("saml:Assertion/saml:Subject/saml:NameID", names).InnerText);
            // The assertion's signature still verifies after it travels inside the
            // ArtifactResponse.
            Assert.True(SamlSite.Verifies((XmlElement)response.SelectSingleNode("saml:Assertion", names)), "the assertion signature does not verify");
        }

        [Fact]
        public void SingleLogoutAnswersSuccessAndEndsTheSession()
        {
            var site = new SiteClient();
            string id;
            var form = site.Get("sts/saml2?" + RedirectQuery("SAMLRequest", AuthnRequest(RelyingParty, out id), null));
            // Signing in for the first relying party creates the session the later steps share.
            site.SignIn(form, "alice");
            // By single sign-on, the artifact relying party's assertion carries its session index.
            var artifact = site.Get("sts/saml2?" + RedirectQuery("SAMLRequest", AuthnRequest(ArtifactRelyingParty, out id), null));
            var resolved = ResolveArtifact(HttpUtility.ParseQueryString(artifact.Location.Query)["SAMLart"], SiteClient.Certificate("rp-artifact"));
            var sessionIndex = resolved.SelectSingleNode("//saml:AuthnStatement/@SessionIndex", Names(resolved)).Value;

            // The LogoutRequest for the artifact relying party's session goes to its own logout address.
            string logoutId;
            // The logout comes from the first relying party for alice; the site passes its own
            // LogoutRequest on to the other party in the session, not back to the initiator.
            var reply = site.Get("sts/saml2?" + RedirectQuery("SAMLRequest", LogoutRequest(out logoutId), "state-3"));
            Assert.Equal(HttpStatusCode.Found, reply.Status);
            Assert.StartsWith(ArtifactRelyingParty + "saml2?", reply.Location.AbsoluteUri);
            var request = Load(Inflate(HttpUtility.ParseQueryString(reply.Location.Query)["SAMLRequest"]));
            Assert.Equal(sessionIndex, request.SelectSingleNode("//samlp:SessionIndex", Names(request)).InnerText);

            // Its Success brings the LogoutResponse to the initiator's logout address.
            reply = site.Get("sts/saml2?" + RedirectQuery("SAMLResponse", LogoutResponse(request.DocumentElement.GetAttribute("ID")), "state-3"));
            // Only after the other party answers with Success, quoting the ID of the site's
            // request, does the site finish the logout toward the initiator.
            Assert.StartsWith(RelyingParty + "saml2/logout?", reply.Location.AbsoluteUri);
            var query = HttpUtility.ParseQueryString(reply.Location.Query);
            Assert.Equal("state-3", query["RelayState"]);
            // The LogoutResponse is signed in the query string, not inside its XML, as the
            // Redirect binding signs.
            Assert.True(QuerySignatureVerifies(reply.Location.Query), "the LogoutResponse's query signature does not verify");
            var response = Load(Inflate(query["SAMLResponse"]));
            Assert.Equal(logoutId, response.DocumentElement.GetAttribute("InResponseTo"));
            Assert.Equal("urn:oasis:names:tc:SAML:2.0:status:Success", response.SelectSingleNode("//samlp:StatusCode/@Value", Names(response)).Value);

            // The session is gone: a second logout finds no session to end, and a new AuthnRequest shows the sign-in form.
            reply = site.Get("sts/saml2?" + RedirectQuery("SAMLRequest", LogoutRequest(out logoutId), null));
            response = Load(Inflate(HttpUtility.ParseQueryString(reply.Location.Query)["SAMLResponse"]));
            Assert.Equal("urn:oasis:names:tc:SAML:2.0:status:Requester", response.SelectSingleNode("//samlp:StatusCode/@Value", Names(response)).Value);
            // A LogoutResponse with no logout in progress is answered to its issuer.
            reply = site.Get("sts/saml2?" + RedirectQuery("SAMLResponse", LogoutResponse(logoutId), null));
            // The stray LogoutResponse names the artifact relying party as issuer, so the
            // Requester answer goes to that party's saml2 address.
            Assert.StartsWith(ArtifactRelyingParty + "saml2?", reply.Location.AbsoluteUri);
            response = Load(Inflate(HttpUtility.ParseQueryString(reply.Location.Query)["SAMLResponse"]));
            Assert.Equal("urn:oasis:names:tc:SAML:2.0:status:Requester", response.SelectSingleNode("//samlp:StatusCode/@Value", Names(response)).Value);
            form = site.Get("sts/saml2?" + RedirectQuery("SAMLRequest", AuthnRequest(RelyingParty, out id), null));
            Assert.Contains("UserName", form.Fields.Keys);
        }

        private static string AuthnRequest(string issuer, out string id)
        {
            // IDs start with an underscore because an XML ID may not begin with a digit, which a
            // GUID in N format can; the id is handed back to compare with InResponseTo.
            id = "_" + Guid.NewGuid().ToString("N");
            return "<samlp:AuthnRequest xmlns:samlp=\"" + Protocol + "\" xmlns:saml=\"" + Assertion + "\" ID=\"" + id + "\" Version=\"2.0\" IssueInstant=\""
                + XmlConvert.ToString(DateTime.UtcNow, XmlDateTimeSerializationMode.Utc) + "\"><saml:Issuer>" + issuer + "</saml:Issuer></samlp:AuthnRequest>";
        }

        /// <summary>
        /// Always a logout from the first relying party for alice, the user every test signs in.
        /// </summary>
        private static string LogoutRequest(out string id)
        {
            id = "_" + Guid.NewGuid().ToString("N");
            return "<samlp:LogoutRequest xmlns:samlp=\"" + Protocol + "\" xmlns:saml=\"" + Assertion + "\" ID=\"" + id + "\" Version=\"2.0\" IssueInstant=\""
                + XmlConvert.ToString(DateTime.UtcNow, XmlDateTimeSerializationMode.Utc) + "\"><saml:Issuer>" + RelyingParty + "</saml:Issuer><saml:NameID Format=\"urn:oasis:names:tc:SAML:1.1:nameid-format:unspecified\">alice</saml:NameID></samlp:LogoutRequest>";
        }

        private static string LogoutResponse(string inResponseTo)
        {
            // Always a Success answer from the artifact relying party, quoting the given request
            // ID.
            return "<samlp:LogoutResponse xmlns:samlp=\"" + Protocol + "\" xmlns:saml=\"" + Assertion + "\" ID=\"_" + Guid.NewGuid().ToString("N") + "\" Version=\"2.0\" IssueInstant=\""
                + XmlConvert.ToString(DateTime.UtcNow, XmlDateTimeSerializationMode.Utc) + "\" InResponseTo=\"" + inResponseTo + "\"><saml:Issuer>" + ArtifactRelyingParty
                + "</saml:Issuer><samlp:Status><samlp:StatusCode Value=\"urn:oasis:names:tc:SAML:2.0:status:Success\" /></samlp:Status></samlp:LogoutResponse>";
        }

        /// <summary>The HTTP-Redirect binding: DEFLATE, base64, URL encoding.</summary>
        private static string RedirectQuery(string name, string message, string relayState)
        {
            var buffer = new MemoryStream();
            // DeflateStream writes raw DEFLATE with no zlib header, as the Redirect binding
            // expects; only disposing it flushes the last block, so ToArray runs after the using
            // block and still works on the MemoryStream the deflater closed.
            using (var deflate = new DeflateStream(buffer, CompressionMode.Compress))
            {
                var bytes = Encoding.UTF8.GetBytes(message);
                deflate.Write(bytes, 0, bytes.Length);
            }

            // A null RelayState leaves the parameter out instead of sending it empty.
            return name + "=" + HttpUtility.UrlEncode(Convert.ToBase64String(buffer.ToArray())) + (relayState == null ? "" : "&RelayState=" + HttpUtility.UrlEncode(relayState));
        }

        private static string Inflate(string value)
        {
            // Meant for values taken from ParseQueryString, which has already undone the URL
            // encoding, so only base64 and DEFLATE remain to reverse.
            using (var inflate = new DeflateStream(new MemoryStream(Convert.FromBase64String(value)), CompressionMode.Decompress))
            using (var reader = new StreamReader(inflate, Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }

        /// <summary>The Redirect binding's signature over "SAMLResponse=..&amp;RelayState=..&amp;SigAlg=.." as sent.</summary>
        private static bool QuerySignatureVerifies(string query)
        {
            // Values stay URL-encoded because the signature covers the query text as sent; a
            // parameter without '=' makes Substring throw, and a repeated name makes ToDictionary
            // throw.
            var parts = query.TrimStart('?').Split('&').ToDictionary(p => p.Substring(0, p.IndexOf('=')), p => p.Substring(p.IndexOf('=') + 1));
            // The signed text is rebuilt in the binding's fixed order, with RelayState only when
            // present, whatever order the site used in the query.
            var signed = "SAMLResponse=" + parts["SAMLResponse"] + (parts.ContainsKey("RelayState") ? "&RelayState=" + parts["RelayState"] : "") + "&SigAlg=" + parts["SigAlg"];
            // A SigAlg ending in sha256, such as an rsa-sha256 algorithm URI, selects SHA256; any
            // other value selects SHA1.
            var algorithm = HttpUtility.UrlDecode(parts["SigAlg"]).EndsWith("sha256", StringComparison.Ordinal) ? "SHA256" : "SHA1";
            // Verification uses the site's public signing key; the Signature value is URL-decoded
            // here because the split above left it encoded.
            var key = (RSACryptoServiceProvider)SiteClient.Certificate("signing").PublicKey.Key;
            return key.VerifyData(Encoding.UTF8.GetBytes(signed), algorithm, Convert.FromBase64String(HttpUtility.UrlDecode(parts["Signature"])));
        }

        /// <summary>A SOAP 1.1 ArtifactResolve to the artifact resolution service, signed with the certificate when one is given.</summary>
        private static XmlDocument ResolveArtifact(string artifact, X509Certificate2 signer)
        {
            // The artifact goes in unchanged, since ParseQueryString has already URL-decoded it.
            var document = Load("<samlp:ArtifactResolve xmlns:samlp=\"" + Protocol + "\" xmlns:saml=\"" + Assertion + "\" ID=\"_" + Guid.NewGuid().ToString("N")
                + "\" Version=\"2.0\" IssueInstant=\"" + XmlConvert.ToString(DateTime.UtcNow, XmlDateTimeSerializationMode.Utc) + "\"><saml:Issuer>" + ArtifactRelyingParty
                + "</saml:Issuer><samlp:Artifact>" + artifact + "</samlp:Artifact></samlp:ArtifactResolve>");
            if (signer != null)
            {
                // The signature is placed after the first child, Issuer, the position the SAML
                // schema gives a protocol message's Signature.
                SamlSite.Sign(document.DocumentElement, signer, document.DocumentElement.FirstChild);
            }

            return SamlSite.Soap("Services/Saml2ArtifactResolution.svc", document.DocumentElement.OuterXml);
        }

        private static XmlDocument Load(string xml)
        {
            // Whitespace is kept so signed content is canonicalized exactly as it was signed;
            // dropping it could change the digest and fail verification.
            var document = new XmlDocument { PreserveWhitespace = true };
            document.LoadXml(xml);
            return document;
        }

        private static XmlNamespaceManager Names(XmlDocument document)
        {
            var names = new XmlNamespaceManager(document.NameTable);
            names.AddNamespace("samlp", Protocol);
            names.AddNamespace("saml", Assertion);
            return names;
        }
    }

    /// <summary>A SOAP client of the running site, and the SAML signature checks.</summary>
    internal static class SamlSite
    {
        /// <summary>Posts a SOAP 1.1 envelope holding the message and returns the reply envelope.</summary>
        public static XmlDocument Soap(string address, string message)
        {
            // Every reply must be HTTP 200, including a refused artifact request, whose refusal
            // shows only in its SAML status.
            var reply = new SiteClient().Post(address, "text/xml; charset=utf-8",
                "<s:Envelope xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\"><s:Body>" + message + "</s:Body></s:Envelope>");
            Assert.Equal(HttpStatusCode.OK, reply.Status);
            var document = new XmlDocument { PreserveWhitespace = true };
            document.LoadXml(reply.Body);
            return document;
        }

        /// <summary>Whether the element's enveloped signature verifies with the site's signing certificate.</summary>
        public static bool Verifies(XmlElement element)
        {
            var document = new XmlDocument { PreserveWhitespace = true };
            // Copying the element into a new document makes it the root, so the reference to its
            // ID resolves there and the enveloped transform removes only this element's signature.
            document.LoadXml(element.OuterXml);
            // An element without a direct Signature child makes First throw instead of returning
            // false.
            var signature = document.DocumentElement.ChildNodes.OfType<XmlElement>().First(e => e.LocalName == "Signature" && e.NamespaceURI == SignedXml.XmlDsigNamespaceUrl);
            var signedXml = new SamlSignedXml(document);
            signedXml.LoadXml(signature);
            // The true argument checks only the signature value, without building or validating a
            // chain for the certificate.
            return signedXml.CheckSignature(SiteClient.Certificate("signing"), true);
        }

        /// <summary>SAML 1.1 names its ids ResponseID and AssertionID.</summary>
        internal sealed class SamlSignedXml : SignedXml
        {
            public SamlSignedXml(XmlDocument document)
                : base(document)
            {
            }

            /// <summary>
            /// When the base lookup finds nothing, this falls back to elements whose ResponseID or
            /// AssertionID attribute holds the value, so such references resolve too.
            /// </summary>
            public override XmlElement GetIdElement(XmlDocument document, string idValue)
            {
                return base.GetIdElement(document, idValue)
                    ?? (XmlElement)document.SelectSingleNode("//*[@ResponseID='" + idValue + "' or @AssertionID='" + idValue + "']");
            }
        }

        /// <summary>Signs the element (enveloped, exclusive c14n, the certificate in KeyInfo), the signature after the given child.</summary>
        public static void Sign(XmlElement element, X509Certificate2 certificate, XmlNode after)
        {
            // The certificate must hold a private key; the tests pass the relying party's
            // certificate from SiteClient.
            var signedXml = new SignedXml(element) { SigningKey = certificate.PrivateKey };
            signedXml.SignedInfo.CanonicalizationMethod = SignedXml.XmlDsigExcC14NTransformUrl;
            // The reference points to the element by its ID attribute; the enveloped transform
            // leaves the signature out of the digest, and exclusive canonicalization keeps
            // namespaces declared outside the element out of it.
            var reference = new Reference("#" + element.GetAttribute("ID"));
            reference.AddTransform(new XmlDsigEnvelopedSignatureTransform());
            reference.AddTransform(new XmlDsigExcC14NTransform());
            signedXml.AddReference(reference);
            signedXml.KeyInfo = new KeyInfo();
            signedXml.KeyInfo.AddClause(new KeyInfoX509Data(certificate));
            signedXml.ComputeSignature();
            // GetXml builds the Signature in a document of its own, so it is imported into the
            // element's document before being inserted after the given node.
            element.InsertAfter(element.OwnerDocument.ImportNode(signedXml.GetXml(), true), after);
        }
    }
}
