/*
 * Handles SAML 2 HTTP requests for the token service: each request is wrapped, parsed into
 * IncomingMessage and routed to either single logout or sign-in. If SignIn(null) returns false,
 * the incoming message is encoded, stored as a cookie and the sign-in page takes over. Sign-out
 * reads the session cookies, runs a logout over the SAML 2 session, writes the cookies back and
 * sends the reply through the provider's serializer. The provider is taken from the SAML 2 entry
 * of the current TokenIssuerSection when the handler is constructed.
 */
namespace Solmeren.IdentityModel.Service.SecurityTokenService
{
    using System.Diagnostics.Contracts;
    using System.Web;
    using Solmeren.IdentityModel.Configuration;
    using Solmeren.IdentityModel.Http;
    using Solmeren.IdentityModel.Protocols;
    using Solmeren.IdentityModel.Protocols.Saml2;
    using Solmeren.IdentityModel.Web;
    using Solmeren.IdentityModel.Web.Session;

    /// <summary>
    /// SAML v2 protocol handler.
    /// </summary>
    public class Saml2ProtocolHandler : ProtocolHttpHandler
    {
        /// <summary>
        /// Name of context cookie item.
        /// </summary>
        private const string PassiveContextItemName = "__ABCREQ";

        /// <summary>
        /// Initializes a new instance of the <see cref="Saml2ProtocolHandler"/> class.
        /// </summary>
        public Saml2ProtocolHandler()
            : base(CreateProtocolProvder())
        { }

        /// <summary>
        /// Processes the request.
        /// </summary>
        /// <param name="context">The HTTP context.</param>
        public override void ProcessRequest(HttpContext context)
        {
            Contract.Assume(context != null);

            // Context must be set first, because reading the message here and the response sent in
            // SignOut both go through it.
            Context = new HttpContextWrapper(context);
            this.IncomingMessage = ReadIncomingMessage(Context.Request);

            if (ProtocolProvider.IsSignOut(this.IncomingMessage))
            {
                SignOut();
            }
            else
            {
                if (!SignIn(null))
                {
                    // Encode incoming message for the sign-in page.

                    var container = new
                        HttpRequestContainer(
                        IncomingMessage,
                        ProtocolProvider);

                    string containerReps = container.EncodeMessage();

                    // The cookie is added to the request collection, not the response, so the page
                    // reached by the transfer below can read it within this same request.
                    Context.Request.Cookies.Add(
                        new HttpCookie(
                        PassiveContextItemName,
                        HttpUtil.HtmlEncode(containerReps)));

                    // Server.Transfer runs the page on the server without a client redirect, which
                    // is why the request-side cookie is still visible there.
                    Context.Server.Transfer("~/STS/SignIn.aspx");
                }
            }
        }

        /// <summary>
        /// Handles signout requests.
        /// </summary>
        public void SignOut()
        {
            var message = IncomingMessage as HttpSaml2Message2;
            // Any other message type, or a message with a null payload, makes sign-out a no-op
            // that sends no response.
            if (message != null)
            {
                var payloadMessage = message as IHttpPayloadMessage<Saml2Message>;
                if (payloadMessage != null && payloadMessage.Payload != null)
                {
                    var jar = PassiveAuthentication.ReadSessionCookies();
                    var session = jar.Get<Saml2Session>();
                    var service = new SingleLogoutService.SingleLogoutService(session);
                    var outgoingmessage = service.Logout(payloadMessage.Payload, message.RelayState);

                    // The jar is saved after Logout has run over the session and before the reply
                    // is sent.
                    PassiveAuthentication.WriteSessionCookie(jar);

                    ProtocolProvider.MessageSerializer.SendMessage(Context.Response, outgoingmessage);
                }
            }
        }

        /// <summary>
        /// Creates the protocol provder.
        /// </summary>
        /// <returns>Instance of <see cref="IProtocolProvider"/>.</returns>
        internal static IProtocolProvider CreateProtocolProvder()
        {
            var state = TokenIssuerSection.Current;
            return state.Protocols[EndpointType.Saml2];
        }
    }
}
