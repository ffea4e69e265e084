using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;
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
        private const string Realm = "https://127.0.0.1/rp/";

        private const string ArtifactRealm = "https://127.0.0.1/rp-artifact/";

        private static readonly string RunDirectory = Environment.GetEnvironmentVariable("IDP_RUN_DIR") ?? "/tmp/solmeren-idp";

        private static readonly Uri SiteUrl = new Uri(Environment.GetEnvironmentVariable("IDP_SITE_URL") ?? "https://127.0.0.1:8443/");

        /// <summary>The SQL Server stand-in that start.sh starts (IDP_SQL_PORT) and the site's SqlArtifactStorage uses.</summary>
        private static readonly string SqlServer = "Data Source=127.0.0.1," + (Environment.GetEnvironmentVariable("IDP_SQL_PORT") ?? "14330") + ";User ID=sa;Password=stand-in";

        private static readonly string[] StoreClaims =
        {
            "http://schemas.microsoft.com/ws/2008/06/identity/claims/role=Managers",
            "http://example.org/claims/department=Research",
            "http://example.org/claims/employeenumber=E-1001",
        };

        [Fact]
        public void TheTokenHoldsAClaimFromEachAttributeStoreOfTheUser()
        {
            Assert.Subset(new HashSet<string>(Claims("alice")), new HashSet<string>(StoreClaims));
            Assert.Empty(Claims("bob").Intersect(StoreClaims));
        }

        [Fact]
        public void ASaml11ArtifactResolvesOnceFromTheSqlStorage()
        {
            var artifact = Redirect(SignIn("sts/saml?providerId=" + Encode(ArtifactRealm) + "&shire=" + Encode(ArtifactRealm + "saml") + "&target=t&time="
                + DateTimeOffset.UtcNow.ToUnixTimeSeconds(), "alice"))["SAMLart"];
            var request = "<s:Envelope xmlns:s='http://schemas.xmlsoap.org/soap/envelope/'><s:Body>"
                + "<samlp:Request xmlns:samlp='urn:oasis:names:tc:SAML:1.0:protocol' MajorVersion='1' MinorVersion='1' RequestID='_r' IssueInstant='"
                + DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ssZ") + "'><samlp:AssertionArtifact>" + artifact + "</samlp:AssertionArtifact></samlp:Request></s:Body></s:Envelope>";

            // The artifact (type code, source id, assertion handle) is kept in the SQL table until resolved.
            Assert.True(Stored(artifact, 22));
            var first = Soap("Services/SamlArtifactResolution.svc", request);
            Assert.Contains("employeenumber", first);
            Assert.Contains("samlp:Success", first);
            var second = Soap("Services/SamlArtifactResolution.svc", request);
            Assert.DoesNotContain("saml:Assertion", second);
            Assert.False(Stored(artifact, 22));
        }

        [Fact]
        public void AWsFedArtifactResolvesOnceFromTheSqlStorage()
        {
            var pointer = new Uri(Redirect(SignIn("sts/wsfed?wa=wsignin1.0&wtrealm=" + Encode(ArtifactRealm), "alice"))["wresultptr"]);
            var artifact = HttpUtility.ParseQueryString(pointer.Query)["art"];
            // The relying party signs the artifact with its key (start.sh made rp-artifact.pfx).
            var key = (RSACryptoServiceProvider)new X509Certificate2(Path.Combine(RunDirectory, "rp-artifact.pfx"), string.Empty).PrivateKey;
            var signature = key.SignData(Convert.FromBase64String(artifact), "SHA1");
            var reference = new Uri(pointer.AbsoluteUri + "&wtrealm=" + Encode(ArtifactRealm) + "&wsign=" + Encode(Convert.ToBase64String(signature)));

            // The artifact (type code, assertion handle, source location) is kept in the SQL table until resolved.
            Assert.True(Stored(artifact, 2));
            Assert.Contains("employeenumber", Read(Send(reference, new CookieContainer(), null)));
            Assert.False(Stored(artifact, 2));
        }

        /// <summary>Whether the SQL artifact storage holds the artifact whose handle starts at the offset.</summary>
        private static bool Stored(string artifact, int handleOffset)
        {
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

        /// <summary>The claims of the SAML 1.1 token the WS-Federation sign-in returns, as "type=value".</summary>
        private static IEnumerable<string> Claims(string user)
        {
            var form = Read(SignIn("sts/wsfed?wa=wsignin1.0&wtrealm=" + Encode(Realm), user));
            var result = new XmlDocument();
            result.LoadXml(HttpUtility.HtmlDecode(Regex.Match(form, "name=\"wresult\" value=\"([^\"]*)\"").Groups[1].Value));
            return result.GetElementsByTagName("Attribute", "urn:oasis:names:tc:SAML:1.0:assertion").Cast<XmlElement>()
                .SelectMany(a => a.ChildNodes.Cast<XmlNode>().Select(v => a.GetAttribute("AttributeNamespace") + "/" + a.GetAttribute("AttributeName") + "=" + v.InnerText))
                .ToList();
        }

        /// <summary>Requests the address, fills in the sign-in form the site answers with and returns the reply to it.</summary>
        private static HttpWebResponse SignIn(string address, string user)
        {
            var cookies = new CookieContainer();
            var page = Read(Send(new Uri(SiteUrl, address), cookies, null));
            var fields = Regex.Matches(page, "<input type=\"hidden\" name=\"([^\"]*)\" id=\"[^\"]*\" value=\"([^\"]*)\"").Cast<Match>()
                .Select(m => m.Groups[1].Value + "=" + Encode(HttpUtility.HtmlDecode(m.Groups[2].Value)))
                .Concat(new[] { "UserName=" + user, "Password=" + user + "-password", "ctl01=Sign+in" });
            var action = HttpUtility.HtmlDecode(Regex.Match(page, "action=\"([^\"]*)\"").Groups[1].Value);
            return Send(new Uri(SiteUrl, action), cookies, string.Join("&", fields));
        }

        /// <summary>The query of the address the response redirects to.</summary>
        private static System.Collections.Specialized.NameValueCollection Redirect(HttpWebResponse response)
        {
            using (response)
            {
                return HttpUtility.ParseQueryString(new Uri(response.Headers["Location"]).Query);
            }
        }

        private static string Soap(string address, string envelope)
        {
            var request = Request(new Uri(SiteUrl, address), new CookieContainer());
            request.Headers["SOAPAction"] = "\"http://www.oasis-open.org/committees/security\"";
            return Read(Post(request, "text/xml; charset=utf-8", envelope));
        }

        private static HttpWebResponse Send(Uri url, CookieContainer cookies, string form)
        {
            var request = Request(url, cookies);
            return form == null ? Response(request) : Post(request, "application/x-www-form-urlencoded", form);
        }

        private static HttpWebRequest Request(Uri url, CookieContainer cookies)
        {
            var request = (HttpWebRequest)WebRequest.Create(url);
            // The site's TLS certificate is made by start.sh for this machine (curl -k).
            request.ServerCertificateValidationCallback = (sender, certificate, chain, errors) => true;
            request.CookieContainer = cookies;
            request.AllowAutoRedirect = false;
            return request;
        }

        private static HttpWebResponse Post(HttpWebRequest request, string contentType, string body)
        {
            request.Method = "POST";
            request.ContentType = contentType;
            var bytes = Encoding.UTF8.GetBytes(body);
            using (var stream = request.GetRequestStream())
            {
                stream.Write(bytes, 0, bytes.Length);
            }
            return Response(request);
        }

        /// <summary>The response, also when its status is an error.</summary>
        private static HttpWebResponse Response(HttpWebRequest request)
        {
            try
            {
                return (HttpWebResponse)request.GetResponse();
            }
            catch (WebException e) when (e.Response != null)
            {
                return (HttpWebResponse)e.Response;
            }
        }

        private static string Read(HttpWebResponse response)
        {
            using (response)
            using (var reader = new StreamReader(response.GetResponseStream()))
            {
                return reader.ReadToEnd();
            }
        }

        private static string Encode(string value)
        {
            return Uri.EscapeDataString(value);
        }
    }
}
