using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Xml;
using Xunit;

namespace Solmeren.Tests.IdentityModel
{
    /// <summary>
    /// Signs a user of the identity provider site in to the relying-party site (examples/RelyingPartySite, started with
    /// the identity provider by examples/IdentityProviderSite/start.sh) as a browser does: redirects and form posts.
    /// RP_SITE_URL names the relying-party site (default: the port of IDP_SITE_URL + 10).
    /// </summary>
    public class RelyingPartySiteTests
    {
        private static readonly Uri IdpUrl = new Uri(Environment.GetEnvironmentVariable("IDP_SITE_URL") ?? "https://127.0.0.1:8443/");

        private static readonly Uri RpUrl = new Uri(Environment.GetEnvironmentVariable("RP_SITE_URL") ?? new UriBuilder(IdpUrl) { Port = IdpUrl.Port + 10 }.Uri.AbsoluteUri);

        private static readonly string RunDirectory = Environment.GetEnvironmentVariable("IDP_RUN_DIR") ?? "/tmp/solmeren-idp";

        [Fact]
        public void Saml2ModuleSignsTheUserInAndOut()
        {
            var browser = new Browser();
            var page = browser.Get(new Uri(RpUrl, "Default.aspx"));
            var request = ReadForm(page);
            Assert.Equal(new Uri(IdpUrl, "sts/saml2"), request.Action);
            var authnRequest = new XmlDocument();
            authnRequest.LoadXml(Encoding.UTF8.GetString(Convert.FromBase64String(request.Fields["SAMLRequest"])));
            Assert.Equal("AuthnRequest", authnRequest.DocumentElement.LocalName);

            SignInAndSignOut(browser, page, "Default.aspx", "SAMLResponse");
        }

        [Fact]
        public void Saml11ModuleSignsTheUserInAndOut()
        {
            var browser = new Browser();
            var page = browser.Get(new Uri(RpUrl, "saml11/Default.aspx"));
            Assert.StartsWith(new Uri(IdpUrl, "sts/saml?providerId=").AbsoluteUri, page.Url.AbsoluteUri);

            SignInAndSignOut(browser, page, "saml11/Default.aspx", "SAMLResponse");
        }

        [Fact]
        public void SignInControlSignsTheUserIn()
        {
            var browser = new Browser();
            var page = browser.Get(new Uri(RpUrl, "SignIn.aspx"));
            Assert.Equal(new Uri(IdpUrl, "sts/wsfed").AbsoluteUri, page.Url.GetLeftPart(UriPartial.Path));
            Assert.Equal("wsignin1.0", HttpUtility.ParseQueryString(page.Url.Query)["wa"]);

            page = browser.Post(SignInAtIdentityProvider(browser, page, "wresult"));
            Assert.Contains("Signed in as <span id=\"user\">alice</span>", page.Text);
            // The control wrote the session: the site's protected page shows the user too.
            Assert.Contains("Signed in as <span id=\"user\">alice</span>", browser.Get(new Uri(RpUrl, "Default.aspx")).Text);
        }

        [Theory]
        [InlineData("Default.aspx")]
        [InlineData("saml11/Default.aspx")]
        public void ResponseSignedByAnotherKeyIsRefused(string protectedPage)
        {
            var browser = new Browser();
            var response = SignInAtIdentityProvider(browser, browser.Get(new Uri(RpUrl, protectedPage)), "SAMLResponse");
            response.Fields["SAMLResponse"] = Convert.ToBase64String(Encoding.UTF8.GetBytes(ResignWithServiceKey(Encoding.UTF8.GetString(Convert.FromBase64String(response.Fields["SAMLResponse"])))));

            var page = browser.Post(response);
            Assert.DoesNotContain("Signed in as", page.Text);
            Assert.DoesNotContain("Signed in as", browser.Get(new Uri(RpUrl, protectedPage)).Text);
        }

        private static void SignInAndSignOut(Browser browser, Page page, string protectedPage, string responseField)
        {
            page = browser.Post(SignInAtIdentityProvider(browser, page, responseField));
            Assert.Contains("Signed in as <span id=\"user\">alice</span>", page.Text);
            Assert.Contains("nameidentifier: alice", page.Text);
            Assert.Contains("Signed in as <span id=\"user\">alice</span>", browser.Get(new Uri(RpUrl, protectedPage)).Text);

            browser.Get(new Uri(new Uri(RpUrl, protectedPage), "SignOut.aspx"));
            page = browser.Get(new Uri(RpUrl, protectedPage));
            Assert.DoesNotContain("Signed in as", page.Text);
            Assert.StartsWith(IdpUrl.AbsoluteUri, (page.Url.Host == RpUrl.Host && page.Url.Port == RpUrl.Port ? ReadForm(page).Action : page.Url).AbsoluteUri);
        }

        /// <summary>From the relying party's first answer to the form the identity provider posts back with the user's token.</summary>
        private static Form SignInAtIdentityProvider(Browser browser, Page page, string responseField)
        {
            if (page.Url.Port == RpUrl.Port)
            {
                page = browser.Post(ReadForm(page));
            }

            var signIn = ReadForm(page);
            Assert.True(signIn.Fields.ContainsKey("UserName"), page.Url + ": " + page.Text);
            signIn.Fields["UserName"] = "alice";
            signIn.Fields["Password"] = "alice-password";
            var response = ReadForm(browser.Post(signIn));
            Assert.True(response.Fields.ContainsKey(responseField), response.Action + ": " + string.Join(", ", response.Fields.Keys));
            Assert.Equal(RpUrl.Port, response.Action.Port);
            return response;
        }

        /// <summary>Replaces every signature of the SAML response by one made with the identity provider's service (TLS) key.</summary>
        private static string ResignWithServiceKey(string xml)
        {
            var certificate = new X509Certificate2(Path.Combine(RunDirectory, "service.pfx"), string.Empty, X509KeyStorageFlags.Exportable);
            var document = new XmlDocument { PreserveWhitespace = true };
            document.LoadXml(xml);
            var signatures = document.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl).Cast<XmlElement>().Reverse().ToList();
            Assert.NotEmpty(signatures);
            foreach (var signature in signatures)
            {
                var signed = (XmlElement)signature.ParentNode;
                var id = new[] { "ID", "ResponseID", "AssertionID" }.Select(signed.GetAttribute).First(v => v.Length > 0);
                var next = signature.NextSibling;
                string method = signature.GetElementsByTagName("SignatureMethod", SignedXml.XmlDsigNamespaceUrl)[0].Attributes["Algorithm"].Value;
                signed.RemoveChild(signature);
                var signedXml = new IdSignedXml(signed) { SigningKey = certificate.PrivateKey };
                signedXml.SignedInfo.SignatureMethod = method;
                signedXml.SignedInfo.CanonicalizationMethod = SignedXml.XmlDsigExcC14NTransformUrl;
                var reference = new Reference("#" + id);
                reference.AddTransform(new XmlDsigEnvelopedSignatureTransform());
                reference.AddTransform(new XmlDsigExcC14NTransform());
                signedXml.AddReference(reference);
                signedXml.KeyInfo.AddClause(new KeyInfoX509Data(certificate));
                signedXml.ComputeSignature();
                signed.InsertBefore(document.ImportNode(signedXml.GetXml(), true), next);
            }
            return document.OuterXml;
        }

        private static Form ReadForm(Page page)
        {
            var form = Regex.Match(page.Text, "<form[^>]*action=\"([^\"]*)\"", RegexOptions.IgnoreCase);
            Assert.True(form.Success, page.Url + " holds no form: " + page.Text);
            var fields = new Dictionary<string, string>();
            foreach (Match input in Regex.Matches(page.Text, "<input\\b(?:[^>\"]|\"[^\"]*\")*>", RegexOptions.IgnoreCase))
            {
                var name = Regex.Match(input.Value, "name=\"([^\"]*)\"");
                var value = Regex.Match(input.Value, "value=\"([^\"]*)\"");
                if (name.Success) fields[HttpUtility.HtmlDecode(name.Groups[1].Value)] = value.Success ? HttpUtility.HtmlDecode(value.Groups[1].Value) : string.Empty;
            }
            return new Form(new Uri(page.Url, HttpUtility.HtmlDecode(form.Groups[1].Value)), fields);
        }

        private sealed class Form
        {
            public Form(Uri action, Dictionary<string, string> fields)
            {
                this.Action = action;
                this.Fields = fields;
            }

            public Uri Action { get; }

            public Dictionary<string, string> Fields { get; }
        }

        private sealed class Page
        {
            public Uri Url;
            public string Text;
        }

        /// <summary>Keeps cookies and follows redirects; the sites' TLS certificate is made by start.sh (curl -k).</summary>
        private sealed class Browser
        {
            private readonly CookieContainer cookies = new CookieContainer();

            public Page Get(Uri url)
            {
                return this.Send(url, null);
            }

            public Page Post(Form form)
            {
                return this.Send(form.Action, string.Join("&", form.Fields.Select(f => HttpUtility.UrlEncode(f.Key) + "=" + HttpUtility.UrlEncode(f.Value))));
            }

            private Page Send(Uri url, string body)
            {
                for (int i = 0; i < 10; i++)
                {
                    var request = (HttpWebRequest)WebRequest.Create(url);
                    request.ServerCertificateValidationCallback = (sender, certificate, chain, errors) => true;
                    request.CookieContainer = this.cookies;
                    request.AllowAutoRedirect = false;
                    if (body != null)
                    {
                        request.Method = "POST";
                        request.ContentType = "application/x-www-form-urlencoded";
                        var bytes = Encoding.UTF8.GetBytes(body);
                        using (var stream = request.GetRequestStream()) stream.Write(bytes, 0, bytes.Length);
                    }

                    HttpWebResponse response;
                    try
                    {
                        response = (HttpWebResponse)request.GetResponse();
                    }
                    catch (WebException e) when (e.Response != null)
                    {
                        response = (HttpWebResponse)e.Response;
                    }

                    using (response)
                    using (var reader = new StreamReader(response.GetResponseStream()))
                    {
                        string text = reader.ReadToEnd();
                        if ((int)response.StatusCode / 100 != 3) return new Page { Url = url, Text = text };
                        url = new Uri(url, response.Headers["Location"]);
                        body = null;
                    }
                }
                throw new InvalidOperationException("Too many redirects at " + url);
            }
        }

        private sealed class IdSignedXml : SignedXml
        {
            public IdSignedXml(XmlElement element) : base(element) { }

            public override XmlElement GetIdElement(XmlDocument document, string idValue)
            {
                return base.GetIdElement(document, idValue)
                    ?? (XmlElement)document.SelectSingleNode("//*[@ResponseID='" + idValue + "' or @AssertionID='" + idValue + "']");
            }
        }
    }
}
