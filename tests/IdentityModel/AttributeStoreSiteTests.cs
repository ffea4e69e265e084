/*
 * Integration tests against a running identity provider site and its SQL database. Form sign-ins
 * through the site return tokens whose SAML attributes are compared with the claims the attribute
 * stores should add. Artifact sign-ins are checked by looking up the artifact handle with the
 * storage's stored procedure before and after resolution. The helpers SignIn, Claims, Stored,
 * Soap, Query and Encode share no state.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Web;
using System.Xml;
using Xunit;

namespace Solmeren.Tests.IdentityModel
{
    /// <summary>
    /// Through the running identity provider site (start.sh starts the SQL Server stand-in before it):
    /// the role, profile and SQL attribute stores add their claims to the issued token, and artifacts
    /// are kept in the SQL artifact storage until resolved.
    /// </summary>
    public class AttributeStoreSiteTests
    {
        /// <summary>
        /// The relying party whose sign-in posts the token in the wresult form field; the artifact
        /// realm receives a pointer instead.
        /// </summary>
        private const string Realm = "https://127.0.0.1/rp/";

        private const string ArtifactRealm = "https://127.0.0.1/rp-artifact/";

        /// <summary>The SQL Server stand-in that start.sh starts (IDP_SQL_PORT) and the site's SqlArtifactStorage uses.</summary>
        private static readonly string SqlServer = "Data Source=127.0.0.1," + (Environment.GetEnvironmentVariable("IDP_SQL_PORT") ?? "14330") + ";User ID=sa;Password=stand-in";

        /// <summary>
        /// Written in the "namespace/name=value" form that Claims produces, so they can be compared
        /// directly.
        /// </summary>
        private static readonly string[] StoreClaims =
        {
            "http://schemas.microsoft.com/ws/2008/06/identity/claims/role=Managers",
            "http://example.org/claims/department=Research",
            "http://example.org/claims/employeenumber=E-1001",
        };

        [Fact]
        public void TheTokenHoldsAClaimFromEachAttributeStoreOfTheUser()
        {
            // Every expected claim must appear among the first user's claims, with extra claims
            // allowed; the second user must have none of them.
            Assert.Subset(new HashSet<string>(Claims("alice")), new HashSet<string>(StoreClaims));
            Assert.Empty(Claims("bob").Intersect(StoreClaims));
        }

        [Fact]
        public void ArtifactsAreKeptInTheSqlStorageUntilResolvedOnce()
        {
            // WS-Federation pointer: the artifact is type code, assertion handle, source location;
            // the relying party signs it with its key.
            var pointer = new Uri(Query(SignIn("sts/wsfed?wa=wsignin1.0&wtrealm=" + Encode(ArtifactRealm), "alice").Location)["wresultptr"]);
            var artifact = Query(pointer)["art"];
            byte[] signature;
            using (var key = SiteClient.Certificate("rp-artifact").GetRSAPrivateKey())
            {
                // The relying party's private key signs the decoded artifact bytes with SHA-1 and
                // PKCS#1 padding, and the signature is sent along as wsign.
                signature = key.SignData(Convert.FromBase64String(artifact), HashAlgorithmName.SHA1, RSASignaturePadding.Pkcs1);
            }
            // Before resolution the artifact must be stored; after the signed reference is fetched
            // it must be gone.
            Assert.True(Stored(artifact, 2));
            var reference = pointer.AbsoluteUri + "&wtrealm=" + Encode(ArtifactRealm) + "&wsign=" + Encode(Convert.ToBase64String(signature));
            Assert.Contains("employeenumber", new SiteClient().Get(reference).Body);
            Assert.False(Stored(artifact, 2));

            // SAML 1.1: type code, source id, assertion handle; resolved by a SOAP request.
            var samlArtifact = Query(SignIn("sts/saml?providerId=" + Encode(ArtifactRealm) + "&shire=" + Encode(ArtifactRealm + "saml") + "&target=t&time="
                + DateTimeOffset.UtcNow.ToUnixTimeSeconds(), "alice").Location)["SAMLart"];
            var request = "<s:Envelope xmlns:s='http://schemas.xmlsoap.org/soap/envelope/'><s:Body>"
                + "<samlp:Request xmlns:samlp='urn:oasis:names:tc:SAML:1.0:protocol' MajorVersion='1' MinorVersion='1' RequestID='_r' IssueInstant='"
                + DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ssZ") + "'><samlp:AssertionArtifact>" + samlArtifact + "</samlp:AssertionArtifact></samlp:Request></s:Body></s:Envelope>";
            Assert.True(Stored(samlArtifact, 22));
            Assert.Contains("employeenumber", Soap("Services/SamlArtifactResolution.svc", request));
            // A second resolution of the same artifact returns no assertion, so an artifact
            // resolves only once.
            Assert.DoesNotContain("saml:Assertion", Soap("Services/SamlArtifactResolution.svc", request));
            Assert.False(Stored(samlArtifact, 22));
        }

        /// <summary>The claims of the SAML 1.1 token the WS-Federation sign-in posts, as "type=value".</summary>
        private static IEnumerable<string> Claims(string user)
        {
            var result = new XmlDocument();
            result.LoadXml(SignIn("sts/wsfed?wa=wsignin1.0&wtrealm=" + Encode(Realm), user).Fields["wresult"]);
            return result.GetElementsByTagName("Attribute", "urn:oasis:names:tc:SAML:1.0:assertion").Cast<XmlElement>()
                .SelectMany(a => a.ChildNodes.Cast<XmlNode>().Select(v => a.GetAttribute("AttributeNamespace") + "/" + a.GetAttribute("AttributeName") + "=" + v.InnerText))
                .ToList();
        }

        /// <summary>
        /// Gets the sign-in form at the address and submits it with the user name and a password
        /// derived from it; callers read either the posted fields or the redirect Location.
        /// </summary>
        private static SiteClient.Page SignIn(string address, string user)
        {
            var client = new SiteClient();
            return client.Submit(client.Get(address), new Dictionary<string, string> { { "UserName", user }, { "Password", user + "-password" } });
        }

        /// <summary>Whether the SQL artifact storage holds the artifact whose handle starts at the offset.</summary>
        private static bool Stored(string artifact, int handleOffset)
        {
            // The 20 bytes starting at the offset are the handle, looked up by their Base64 form;
            // with offset 2 these are bytes 2 to 21. HasRows tells whether the storage still holds
            // it.
            var handle = Convert.FromBase64String(artifact).Skip(handleOffset).Take(20).ToArray();
            using (var connection = new SqlConnection(SqlServer))
            using (var command = new SqlCommand("ArtifactStore.GetArtifact", connection) { CommandType = CommandType.StoredProcedure })
            {
                connection.Open();
                command.Parameters.AddWithValue("ArtifactId", Convert.ToBase64String(handle));
                using (var reader = command.ExecuteReader())
                {
                    return reader.HasRows;
                }
            }
        }

        /// <summary>
        /// Posts the envelope as UTF-8 XML with the SAML SOAPAction header and returns the response
        /// body as text.
        /// </summary>
        private static string Soap(string address, string envelope)
        {
            var request = (HttpWebRequest)WebRequest.Create(new Uri(SiteClient.SiteUrl, address));
            request.ServerCertificateValidationCallback = (sender, certificate, chain, errors) => true;
            request.Method = "POST";
            request.ContentType = "text/xml; charset=utf-8";
            request.Headers["SOAPAction"] = "\"http://www.oasis-open.org/committees/security\"";
            var body = Encoding.UTF8.GetBytes(envelope);
            using (var stream = request.GetRequestStream())
            {
                stream.Write(body, 0, body.Length);
            }
            using (var response = request.GetResponse())
            using (var reader = new StreamReader(response.GetResponseStream()))
            {
                return reader.ReadToEnd();
            }
        }

        private static NameValueCollection Query(Uri url)
        {
            // Only the query part is parsed, and the returned values are already URL-decoded.
            return HttpUtility.ParseQueryString(url.Query);
        }

        private static string Encode(string value)
        {
            // EscapeDataString encodes reserved characters such as ':' and '/', so a realm URL
            // passes as a single parameter value.
            return Uri.EscapeDataString(value);
        }
    }
}
