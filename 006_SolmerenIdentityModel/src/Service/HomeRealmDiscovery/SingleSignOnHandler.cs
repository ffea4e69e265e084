/*
 * Answers whether the current browser session still holds a usable single sign-on token, as a JSON
 * boolean or a JSONP call. The STS client reads the token from the passive context. Success means
 * logged in, an expired or not-yet-valid token means not logged in, and any other read failure
 * propagates. The answer is sent uncached so each poll reflects the current token.
 */
namespace Solmeren.IdentityModel.Service.HomeRealmDiscovery
{
    #region using directives
    using System;
    using System.Diagnostics.Contracts;
    using System.Runtime.Serialization.Json;
    using System.Web;
    using Solmeren.IdentityModel.Configuration;
    using Solmeren.IdentityModel.Diagnostics;
    using Solmeren.IdentityModel.Service.SecurityTokenService;
    using Microsoft.IdentityModel.Tokens;
    #endregion

    public class SingleSignOnHandler : IHttpHandler
    {
        readonly ISecurityTokenServiceClient stsClient;

        #region IHttpHandler Members

        /// <summary>
        /// Gets a value indicating whether another request can use the <see cref="T:System.Web.IHttpHandler"/> instance.
        /// </summary>
        /// <returns>true if the <see cref="T:System.Web.IHttpHandler"/> instance is reusable; otherwise, false.</returns>
        public bool IsReusable
        {
            get { return false; }
        }

        /// <summary>
        /// Builds a client from the issuer configuration's token service settings; the internal
        /// constructor lets callers supply their own client instead.
        /// </summary>
        public SingleSignOnHandler()
            : this(new SolmerenSecurityTokenServiceClient( TokenIssuerSection.Current.SecurityTokenService.SecurityTokenServiceConfiguration ))
        {

        }


        /// <summary>
        /// Initializes a new instance of the <see cref="SingleSignOnHandler"/> class.
        /// </summary>
        /// <param name="stsClient">The STS client.</param>
        /// <exception cref="System.ArgumentNullException"><c>stsClient</c> is <see langword="null"/>.</exception>
        internal SingleSignOnHandler(ISecurityTokenServiceClient stsClient)
        {
            if (stsClient == null) throw new ArgumentNullException("stsClient");

            this.stsClient = stsClient;
        }

        public void ProcessRequest(HttpContext context)
        {
            bool isLoggedIn = false;

            // check if this is the same user
            var passiveContext = Web.PassiveContext.Current;
            if (!String.IsNullOrEmpty(passiveContext.SingleSignOnToken))
            {
                try
                {
                    // Only the absence of an exception matters here; the returned token is not
                    // used.
                    stsClient.ReadTokenFromString(passiveContext.SingleSignOnToken);
                    isLoggedIn = true;
                }
                catch (Exception ex)
                {
                    // Expired and not-yet-valid tokens leave isLoggedIn false, and the bare throw
                    // keeps the original stack trace for every other failure.
                    if (!(ex is SecurityTokenNotYetValidException ||
                          ex is SecurityTokenExpiredException))
                    {
                        // rethrow non-expected exception
                        throw;
                    }
                }
            }

            // Clearing first discards anything already buffered, so the body holds only the JSON
            // or JSONP.
            context.Response.Clear();

            context.Response.Cache.SetCacheability(HttpCacheability.NoCache);
            context.Response.ContentEncoding = System.Text.Encoding.UTF8;

            string callback = context.Request.QueryString["callback"];
            // The callback is written raw ahead of the JSON, so only letters, digits, underscore,
            // dollar and dot are allowed. The 400 comes after the response is cleared but before
            // any body is written.
            if (!string.IsNullOrEmpty(callback) && !IsValidCallbackName(callback))
            {
                throw new HttpException(400, "Invalid parameter 'callback'");
            }

            if (!string.IsNullOrEmpty(callback))
            {
                context.Response.ContentType = "application/javascript";
                context.Response.Write(callback + "(");
            }
            else
            {
                context.Response.ContentType = "application/json";
            }

            // A bool serializes to the bare token true or false, so with callback "cb" a live
            // session gives cb(true); as the whole body.
            var serializer = new DataContractJsonSerializer(isLoggedIn.GetType());
            serializer.WriteObject(context.Response.OutputStream, isLoggedIn);

            if (!string.IsNullOrEmpty(callback))
            {
                context.Response.Write(");");
            }

            context.Response.Flush();
        }
        #endregion

        private static bool IsValidCallbackName(string callback)
        {
            foreach (char c in callback)
            {
                if (!(char.IsLetterOrDigit(c) || c == '_' || c == '$' || c == '.'))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
