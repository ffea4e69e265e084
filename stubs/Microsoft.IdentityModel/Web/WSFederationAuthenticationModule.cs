// Stand-in for Windows Identity Foundation 3.5 (Microsoft.IdentityModel): WSFederationAuthenticationModule, as the sign-in
// control drives it (redirect to the issuer, reading the posted sign-in response, writing the session), and
// FederatedPassiveSecurityTokenServiceOperations.ProcessSignInResponse.
namespace Microsoft.IdentityModel.Web
{
    using System;
    using System.Globalization;
    using System.Web;
    using Microsoft.IdentityModel.Protocols.WSFederation;
    using Microsoft.IdentityModel.Tokens;

    public class WSFederationAuthenticationModule : HttpModuleBase
    {
        private string signInContext;

        public event EventHandler<RedirectingToIdentityProviderEventArgs> RedirectingToIdentityProvider;

        public string AuthenticationType { get; set; }
        public string Freshness { get; set; }
        public string HomeRealm { get; set; }
        public string Issuer { get; set; }
        public string Policy { get; set; }
        public string Realm { get; set; }
        public string Reply { get; set; }
        public string Request { get; set; }
        public string RequestPtr { get; set; }
        public bool RequireHttps { get; set; } = true;
        public string Resource { get; set; }
        public string SignInQueryString { get; set; }

        /// <summary>Sent in wctx as "cx"; only a non-empty value can be set.</summary>
        public string SignInContext
        {
            get { return this.signInContext; }
            set
            {
                if (string.IsNullOrEmpty(value)) throw new ArgumentNullException("value");
                this.signInContext = value;
            }
        }

        /// <summary>issuer?wa=wsignout1.0, with wreply and further query parameters when given.</summary>
        public static string GetFederationPassiveSignOutUrl(string issuer, string signOutReply, string signOutQueryString)
        {
            if (string.IsNullOrEmpty(issuer)) throw new ArgumentNullException("issuer");
            string url = issuer + (issuer.IndexOf('?') < 0 ? "?" : "&") + "wa=wsignout1.0";
            if (!string.IsNullOrEmpty(signOutReply)) url += "&wreply=" + HttpUtility.UrlEncode(signOutReply);
            if (!string.IsNullOrEmpty(signOutQueryString)) url += "&" + signOutQueryString.TrimStart('&');
            return url;
        }

        /// <summary>Throws when Issuer or Realm is missing, or when RequireHttps is set and Issuer is not https.</summary>
        public void VerifyProperties()
        {
            if (string.IsNullOrEmpty(this.Issuer)) throw new InvalidOperationException("The Issuer property is not set.");
            if (string.IsNullOrEmpty(this.Realm)) throw new InvalidOperationException("The Realm property is not set.");
            Uri issuer;
            if (this.RequireHttps && (!Uri.TryCreate(this.Issuer, UriKind.Absolute, out issuer) || issuer.Scheme != Uri.UriSchemeHttps))
            {
                throw new InvalidOperationException("RequireHttps is set but the Issuer is not an https URL.");
            }
        }

        /// <summary>A POST carrying wa=wsignin1.0 and a wresult.</summary>
        public bool CanReadSignInResponse(HttpRequest request, bool onPage)
        {
            if (request == null) throw new ArgumentNullException("request");
            return string.Equals(request.HttpMethod, "POST", StringComparison.OrdinalIgnoreCase)
                && request.Form["wa"] == "wsignin1.0"
                && !string.IsNullOrEmpty(request.Form["wresult"]);
        }

        public SignInResponseMessage GetSignInResponseMessage(HttpRequest request)
        {
            if (!this.CanReadSignInResponse(request, true)) throw new WSFederationMessageException("The request carries no sign-in response.");
            return new SignInResponseMessage(WSFederationMessage.GetBaseUrl(request.Url), request.Form["wresult"]) { Context = request.Form["wctx"] };
        }

        /// <summary>
        /// Redirects the browser to the issuer with a sign-in request for the realm; wctx carries "rm" (persistent session),
        /// "id" (the caller's id), "ru" (the return URL) and "cx" (the sign-in context).
        /// </summary>
        public void RedirectToIdentityProvider(string uniqueId, string returnUrl, bool persist)
        {
            this.VerifyProperties();
            var message = new SignInRequestMessage(new Uri(this.Issuer), this.Realm, this.Reply)
            {
                AuthenticationType = this.AuthenticationType,
                Freshness = this.Freshness,
                HomeRealm = this.HomeRealm,
                Policy = this.Policy,
                Request = this.Request,
                RequestPtr = this.RequestPtr,
                Resource = this.Resource,
                CurrentTime = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ", CultureInfo.InvariantCulture),
            };
            string context = "rm=" + (persist ? "1" : "0") + "&id=" + HttpUtility.UrlEncode(uniqueId);
            if (!string.IsNullOrEmpty(returnUrl)) context += "&ru=" + HttpUtility.UrlEncode(returnUrl);
            if (!string.IsNullOrEmpty(this.signInContext)) context += "&cx=" + HttpUtility.UrlEncode(this.signInContext);
            message.Context = context;
            if (!string.IsNullOrEmpty(this.SignInQueryString))
            {
                var extra = HttpUtility.ParseQueryString(this.SignInQueryString);
                foreach (string key in extra) message.SetParameter(key, extra[key]);
            }

            var e = new RedirectingToIdentityProviderEventArgs(message);
            if (this.RedirectingToIdentityProvider != null) this.RedirectingToIdentityProvider(this, e);
            if (!e.Cancel) HttpContext.Current.Response.Redirect(e.SignInRequestMessage.WriteQueryString(), false);
        }

        /// <summary>Hands the session token to the session module: the user is set and, for a session, the cookie written.</summary>
        public void SetPrincipalAndWriteSessionToken(SessionSecurityToken sessionToken, bool isSession)
        {
            if (sessionToken == null) throw new ArgumentNullException("sessionToken");
            SessionAuthenticationModule sessionModule = FederatedAuthentication.SessionAuthenticationModule;
            if (sessionModule == null) throw new InvalidOperationException("A SessionAuthenticationModule must be added to the ASP.NET module pipeline.");
            sessionModule.AuthenticateSessionSecurityToken(sessionToken, isSession);
        }

        /// <summary>The stand-in's module serves the sign-in control, which creates it; registered in a pipeline it does nothing.</summary>
        protected override void InitializeModule(HttpApplication context)
        {
        }
    }

    public static class FederatedPassiveSecurityTokenServiceOperations
    {
        /// <summary>Writes the response as a page that posts it to its base URL, and ends the HTTP response, as WIF's does.</summary>
        public static void ProcessSignInResponse(SignInResponseMessage signInResponseMessage, HttpResponse httpResponse)
        {
            if (signInResponseMessage == null) throw new ArgumentNullException("signInResponseMessage");
            if (httpResponse == null) throw new ArgumentNullException("httpResponse");
            httpResponse.Write(signInResponseMessage.WriteFormPost());
            httpResponse.End();
        }
    }
}
