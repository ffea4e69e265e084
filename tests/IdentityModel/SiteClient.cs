using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;

namespace Solmeren.Tests.IdentityModel
{
    /// <summary>
    /// A browser's requests to the running identity provider site: keeps its cookies, follows no
    /// redirect, accepts the site's self-signed TLS certificate and reads and posts a page's form.
    /// IDP_SITE_URL names the site, IDP_RUN_DIR the folder of the certificates start.sh made.
    /// </summary>
    internal sealed class SiteClient
    {
        public static readonly Uri SiteUrl = new Uri(Environment.GetEnvironmentVariable("IDP_SITE_URL") ?? "https://127.0.0.1:8443/");

        public static readonly string RunDirectory = Environment.GetEnvironmentVariable("IDP_RUN_DIR") ?? "/tmp/solmeren-idp";

        private readonly CookieContainer cookies = new CookieContainer();

        /// <summary>"user:password" sent as HTTP Basic credentials with each request, when set.</summary>
        public string BasicCredentials { get; set; }

        /// <summary>A certificate start.sh made (signing, service, rp-artifact), with its private key.</summary>
        public static X509Certificate2 Certificate(string name)
        {
            return new X509Certificate2(Path.Combine(RunDirectory, name + ".pfx"), string.Empty, X509KeyStorageFlags.Exportable);
        }

        /// <summary>GET of an address relative to the site, or absolute.</summary>
        public Page Get(string address)
        {
            return this.Send(new Uri(SiteUrl, address), null, null);
        }

        /// <summary>POST of a body of the content type to an address relative to the site, or absolute.</summary>
        public Page Post(string address, string contentType, string body)
        {
            return this.Send(new Uri(SiteUrl, address), contentType, body);
        }

        /// <summary>POST of the fields as a form to an address relative to the site, or absolute.</summary>
        public Page Post(string address, IDictionary<string, string> fields)
        {
            return this.Post(address, "application/x-www-form-urlencoded", string.Join("&", fields.Select(f => Uri.EscapeDataString(f.Key) + "=" + Uri.EscapeDataString(f.Value))));
        }

        /// <summary>Posts the page's form with its fields, changed or added to by the given ones.</summary>
        public Page Submit(Page page, IDictionary<string, string> fields = null)
        {
            var values = new Dictionary<string, string>(page.Fields);
            foreach (var field in fields ?? new Dictionary<string, string>())
            {
                values[field.Key] = field.Value;
            }

            return this.Post(page.FormAction.AbsoluteUri, values);
        }

        /// <summary>Posts the sign-in page's form with the user's name and password (the name + "-password").</summary>
        public Page SignIn(Page page, string user)
        {
            return this.Submit(page, new Dictionary<string, string> { { "UserName", user }, { "Password", user + "-password" } });
        }

        private Page Send(Uri url, string contentType, string body)
        {
            var request = (HttpWebRequest)WebRequest.Create(url);
            request.ServerCertificateValidationCallback = (sender, certificate, chain, errors) => true;
            request.CookieContainer = this.cookies;
            request.AllowAutoRedirect = false;
            if (this.BasicCredentials != null)
            {
                request.Headers[HttpRequestHeader.Authorization] = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(this.BasicCredentials));
            }

            if (body != null)
            {
                request.Method = "POST";
                request.ContentType = contentType;
                using (var writer = new StreamWriter(request.GetRequestStream()))
                {
                    writer.Write(body);
                }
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
                return new Page(url, response.StatusCode, response.Headers[HttpResponseHeader.Location], reader.ReadToEnd());
            }
        }

        /// <summary>A response: status, redirect address, body and the body's form.</summary>
        internal sealed class Page
        {
            public Page(Uri url, HttpStatusCode status, string location, string body)
            {
                this.Status = status;
                this.Location = location == null ? null : new Uri(url, location);
                this.Body = body;
                var action = Regex.Match(body, "<form[^>]*action=\"([^\"]*)\"", RegexOptions.IgnoreCase);
                this.FormAction = action.Success ? new Uri(url, WebUtility.HtmlDecode(action.Groups[1].Value)) : null;
                // A value may hold an unescaped '>' (the token of an auto-post form).
                foreach (Match input in Regex.Matches(body, "<input[^>]*?\\sname=\"([^\"]*)\"(?:[^>]*?\\svalue=\"([^\"]*)\")?", RegexOptions.IgnoreCase))
                {
                    this.Fields[WebUtility.HtmlDecode(input.Groups[1].Value)] = WebUtility.HtmlDecode(input.Groups[2].Value);
                }
            }

            public HttpStatusCode Status { get; }

            public Uri Location { get; }

            public string Body { get; }

            public Uri FormAction { get; }

            public Dictionary<string, string> Fields { get; } = new Dictionary<string, string>();
        }
    }
}
