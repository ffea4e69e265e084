namespace Solmeren.IdentityModel.Service.SecurityTokenService
{
    using System.Diagnostics.Contracts;
    using System.Web;
    
    using Solmeren.IdentityModel.Configuration;
    using Solmeren.IdentityModel.Http;
    using Solmeren.IdentityModel.Protocols;
    using Solmeren.IdentityModel.Protocols.Saml2;
    using Solmeren.IdentityModel.Service.SingleLogoutService;
    using Solmeren.IdentityModel.Web;
    using Solmeren.IdentityModel.Web.Session;

    /// <summary>
    /// Provides functionality to handle IDP initiated SAML 2.0 protocol.
    /// </summary>
    public class Saml2ProtocolHanlder : ProtocolHttpHandler
    {
        /// <summary>
        /// Name of the cookie to transport previously signed in protocol message.
        /// </summary>
        private const string PassiveContextItemName = "__ABCREQ";
        
        /// <summary>
        /// Initializes a new instance of the <see cref="Saml2ProtocolHanlder"/> class.
        /// </summary>
        public Saml2ProtocolHanlder() : 
            base(Saml2ProtocolHanlder.CreateProtocolProvder()) 
        {
        }

        /// <summary>
        /// Processes the incoming http requests.
        /// </summary>
        /// <param name="context">Any request should happen for a specific http context.</param>
        public override void ProcessRequest(HttpContext context)
        {
            Contract.Assume(context != null, "context != null");
            
            // SignIn and SignOut read Context and IncomingMessage from this instance, so both must
            // be set first on every request.
            this.Context = new HttpContextWrapper(context);
            this.IncomingMessage = this.ReadIncomingMessage(this.Context.Request);

            // if SignOut then the call is handled in SignOut method
            if (this.ProtocolProvider.IsSignOut(this.IncomingMessage))
            {
                this.SignOut();
            }
            else
            {
                // SignIn returns false when the request cannot be completed yet, and control then
                // passes to the sign-in page.
                var handeled = this.SignIn(null);
                if (!handeled)
                {
                    // send to login page
                    var sContainer = new HttpRequestContainer(this.IncomingMessage, this.ProtocolProvider);
                    var sContainerString = sContainer.EncodeMessage();
                    // The cookie is added to the request collection because Server.Transfer runs
                    // SignIn.aspx within this same request, so that page can read it without a
                    // round trip. Whatever reads it must undo the HTML encoding. Transfer ends the
                    // current response, so nothing after it runs.
                    this.Context.Request.Cookies.Add(new HttpCookie(Saml2ProtocolHanlder.PassiveContextItemName, HttpUtil.HtmlEncode(sContainerString)));
                    this.Context.Server.Transfer("~/STS/SignIn.aspx");
                }
            }
        }

        /// <summary>
        /// Signs out including propagating Sign out message to logged in sessions.
        /// </summary>
        public void SignOut()
        {
            // Only HttpSaml2Message2 messages with a payload are handled; anything else leaves the
            // response empty.
            var http = IncomingMessage as HttpSaml2Message2;
            if (http != null)
            {
                var payload = http as IHttpPayloadMessage<Saml2Message>;
                if (payload != null && payload.Payload != null)
                {
                    var sessions = PassiveAuthentication.ReadSessionCookies();
                    var saml2Session = sessions.Get<Saml2Session>();
                    
                    var logoutService = new SingleLogoutService(saml2Session);
                    var response = logoutService.Logout(payload.Payload, http.RelayState);

                    // Logout changes the session set, so the cookie is rewritten before the
                    // response that carries it is sent.
                    PassiveAuthentication.WriteSessionCookie(sessions);
                    ProtocolProvider.MessageSerializer.SendMessage(this.Context.Response, response);
                }
            }
        }

        #region Factory
        /// <summary>
        /// Reads the SAML 2.0 provider from the token issuer configuration each time a handler is
        /// constructed.
        /// </summary>
        internal static IProtocolProvider CreateProtocolProvder()
        {
            TokenIssuerSection tokenSection = TokenIssuerSection.Current;
            return tokenSection.Protocols[EndpointType.Saml2];
        }
        #endregion
    }
}
