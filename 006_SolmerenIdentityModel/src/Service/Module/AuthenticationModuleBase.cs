/*
 * An ASP.NET HTTP module base that runs passive federated sign-in and sign-out through a pluggable
 * protocol provider and hands established sessions to the SessionAuthenticationModule.
 * InitializeModule requires that session module, hooks AuthenticateRequest and EndRequest, then
 * asks the subclass for the protocol provider before loading properties from configuration. On
 * each request, OnAuthenticateRequest reads a protocol message. A response message is validated
 * into a claims principal and written as a session token, and a sign-out message deletes the
 * session cookie. At EndRequest, a 401 response with passive redirect enabled can send the user to
 * the issuer, and cancelable events let handlers veto or alter each step.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.Contracts;
using System.IdentityModel.Tokens;
using System.Threading;
using System.Web;

using Microsoft.IdentityModel.Claims;
using Microsoft.IdentityModel.Configuration;
using Microsoft.IdentityModel.Protocols.WSTrust;
using Microsoft.IdentityModel.Tokens;
using Microsoft.IdentityModel.Web;
using Microsoft.IdentityModel.Web.Controls;

using Solmeren.IdentityModel.Protocols;
using Solmeren.IdentityModel.Service.SecurityTokenService;
using Solmeren.IdentityModel.Http;
using Solmeren.IdentityModel.Configuration;

using Diagnostic;

namespace Solmeren.IdentityModel.Service.Module
{
    public abstract partial class AuthenticationModuleBase : HttpModuleBase
    {
        /// <summary>
        /// Set once in InitializeModule by the subclass factory; every request handler dereferences
        /// it, so no request path works before initialization.
        /// </summary>
        IProtocolProvider protocolProvider;

        /// <summary>
        /// Raised at EndRequest on a 401; RedirectToIdentityProvider starts out true only for an
        /// anonymous user, and handlers may change it.
        /// </summary>
        public event EventHandler<AuthorizationFailedEventArgs> AuthorizationFailed;

        /// <summary>
        /// Handlers may replace the outgoing request message or set Cancel to suppress sending it.
        /// </summary>
        public event EventHandler<RedirectingToIdpEventArgs> RedirectingToIdentityProvider;

        /// <summary>
        /// Setting Cancel here stops validation, so no principal or session is created.
        /// </summary>
        public event EventHandler<SecurityTokenReceivedEventArgs> SecurityTokenReceived;

        /// <summary>
        /// Carries the principal returned by the ClaimsAuthenticationManager; Cancel skips writing
        /// the session token and SignedIn.
        /// </summary>
        public event EventHandler<SecurityTokenValidatedEventArgs> SecurityTokenValidated;

        /// <summary>
        /// Handlers may swap the session token or change whether the cookie is written before the
        /// SessionAuthenticationModule uses them.
        /// </summary>
        public event EventHandler<SessionSecurityTokenCreatedEventArgs> SessionSecurityTokenCreated;

        public event EventHandler SignedIn;

        /// <summary>
        /// Raised for any non-fatal sign-in failure; setting Cancel swallows the exception instead
        /// of rethrowing it.
        /// </summary>
        public event EventHandler<ErrorEventArgs> SignInError;

        public event EventHandler SignedOut;

        public event EventHandler<SigningOutEventArgs> SigningOut;

        /// <summary>
        /// Raised for any non-fatal sign-out failure; setting Cancel swallows the exception.
        /// </summary>
        public event EventHandler<ErrorEventArgs> SignOutError;

        /// <summary>
        /// Endpoint that sign-in requests go to; VerifyProperties rejects null, and rejects a
        /// non-https value when RequireHttps is set.
        /// </summary>
        public Uri Issuer
        { get; set; }

        /// <summary>
        /// Sent in every authentication request and must be non-null before SignIn.
        /// </summary>
        public Uri Realm
        { get; set; }

        /// <summary>
        /// Gates all of the 401 handling in OnEndRequest.
        /// </summary>
        public bool PassiveRedirectEnabled
        { get; set; }

        public bool RequireHttps
        { get; set; }

        public string SignInQueryString
        { get; set; }

        public string SignOutQueryString
        { get; set; }

        /// <summary>
        /// Passed as-is to BuildAuthenticationRequest on each sign-in.
        /// </summary>
        public string SignInContext
        { get; set; }

        protected IProtocolProvider ProtocolProvider
        {
            get { return this.protocolProvider; }
        }

        /// <summary>
        /// Runs the SessionSecurityTokenCreated hook before authenticating, so isSession only seeds
        /// WriteSessionCookie and handlers have the final say.
        /// </summary>
        public void SetPrincipalAndWriteSessionToken(SessionSecurityToken sessionToken, bool isSession)
        {
            Contract.Requires<ArgumentNullException>(sessionToken != null);

            SessionAuthenticationModule sessionAuthenticationModule = FederatedAuthentication.SessionAuthenticationModule;
            SessionSecurityTokenCreatedEventArgs e = new SessionSecurityTokenCreatedEventArgs(sessionToken)
            {
                WriteSessionCookie = isSession
            };
            OnSessionSecurityTokenCreated(e);
            // Uses the values from e rather than the parameters, so a handler's replacement token
            // or cookie flag is what takes effect.
            sessionAuthenticationModule.AuthenticateSessionSecurityToken(e.SessionToken, e.WriteSessionCookie);
        }

        /// <summary>
        /// isIPRequest is only forwarded to SigningOut handlers; OnAuthenticateRequest passes true
        /// when an incoming sign-out message triggered this.
        /// </summary>
        public virtual void SignOut(bool isIPRequest)
        {
            try
            {
                SessionAuthenticationModule sam = FederatedAuthentication.SessionAuthenticationModule;
                if (sam == null)
                {
                    // This throw is inside the try, so SignOutError handlers see it too and can
                    // cancel it.
                    throw DiagnosticTools.ExceptionUtil.ThrowHelperError(new InvalidOperationException("ID1060"));
                }

                // SigningOut fires before the cookie is removed, and an exception from a handler
                // aborts the deletion.
                OnSigningOut(new SigningOutEventArgs(isIPRequest));

                sam.DeleteSessionTokenCookie();

                OnSignedOut(EventArgs.Empty);
            }
            catch (Exception ex)
            {
                // Fatal exceptions bypass the error event and always propagate.
                if (Diagnostic.ExceptionUtility.IsFatal(ex))
                    throw;
                ErrorEventArgs errorContext = new ErrorEventArgs(ex);
                OnSignOutError(errorContext);
                // Unless a handler set Cancel, the original exception is rethrown with its stack
                // intact.
                if (!errorContext.Cancel)
                    throw;
            }
        }

        /// <summary>
        /// Builds an authentication request for Issuer with a POST passive binding and sends it
        /// through the provider's serializer; replyUrl is where the identity provider is asked to
        /// return the user.
        /// </summary>
        public virtual void SignIn(Uri replyUrl)
        {
            VerifyProperties();

            IdentityProviderEndpoint idpPassiveEndpoint = new IdentityProviderEndpoint(this.Issuer, PassiveBinding.Post);
            IHttpProtocolMessage requestMessage = this.ProtocolProvider.BuildAuthenticationRequest(idpPassiveEndpoint, this.Realm, replyUrl, this.SignInContext);

            RedirectingToIdpEventArgs redirectArgs = new RedirectingToIdpEventArgs(requestMessage);
            OnRedirectingToIdentityProvider(redirectArgs);
            // A cancelled redirect sends nothing.
            if (!redirectArgs.Cancel)
            {
                this.ProtocolProvider.MessageSerializer.SendMessage(redirectArgs.Message);
            }
        }

        /// <summary>
        /// Called by SignIn before any request is built; virtual so subclasses can add their own
        /// checks.
        /// </summary>
        public virtual void VerifyProperties()
        {
            if (this.Issuer == null)
            {
                throw DiagnosticTools.ExceptionUtil.ThrowHelperInvalidOperation("ID1047");
            }

            if (this.Realm == null)
            {
                throw DiagnosticTools.ExceptionUtil.ThrowHelperInvalidOperation("ID1048");
            }

            if (this.RequireHttps)
            {
                if (!IsHttps(this.Issuer))
                {
                    throw DiagnosticTools.ExceptionUtil.ThrowHelperInvalidOperation(SR.ID1015Format("Issuer"));
                }
            }
        }

        /// <summary>
        /// Turns a protocol response into a session. The token is extracted, SecurityTokenReceived
        /// is raised, and the token is validated by the configured handlers and passed through the
        /// ClaimsAuthenticationManager. SecurityTokenValidated is then raised, the session token is
        /// written and SignedIn fires.
        /// </summary>
        protected void SignInWithResponseMessage(IHttpProtocolMessage message)
        {
            Contract.Requires<ArgumentNullException>(message != null);

            try
            {
                string returnUrl;
                // returnUrl is taken from the response and only forwarded to SecurityTokenReceived
                // handlers.
                SecurityTokenContainer container = this.ProtocolProvider.GetSecurityTokenFromResponseMessage(message, out returnUrl);
                if (container.Exception != null)
                {
                    // A provider-reported failure is rethrown so it goes through the same
                    // SignInError path as validation errors.
                    throw container.Exception;
                }

                SecurityToken token = container.SecurityTokenElement.GetSecurityToken();

                SecurityTokenReceivedEventArgs tokenReceivedEventArgs = new SecurityTokenReceivedEventArgs(token, returnUrl);
                if (this.SecurityTokenReceived != null)
                {
                    this.SecurityTokenReceived(this, tokenReceivedEventArgs);
                }

                if (!tokenReceivedEventArgs.Cancel)
                {
                    ServiceConfiguration serviceConfiguration = this.ServiceConfiguration;
                    // Reads the token back from the event args rather than the local, so a
                    // handler's replacement is what gets validated.
                    ClaimsIdentityCollection claimsIdentityCollection = serviceConfiguration.SecurityTokenHandlers.ValidateToken(tokenReceivedEventArgs.SecurityToken);
                    // The request's absolute base URI is passed as the resource name for claims
                    // authentication.
                    IClaimsPrincipal claimsPrincipal = serviceConfiguration.ClaimsAuthenticationManager.Authenticate(message.BaseUri.AbsoluteUri, new ClaimsPrincipal(claimsIdentityCollection));

                    // A null principal ends sign-in silently, with no session and no SignedIn.
                    if (claimsPrincipal != null)
                    {
                        // validated event after token serviced
                        SecurityTokenValidatedEventArgs tokenValidatedEventArgs = new SecurityTokenValidatedEventArgs(claimsPrincipal);
                        if (this.SecurityTokenValidated != null)
                        {
                            this.SecurityTokenValidated(this, tokenValidatedEventArgs);
                        }

                        if (!tokenValidatedEventArgs.Cancel)
                        {
                            //EstablishSession actions
                            SessionSecurityToken sessionToken = new SessionSecurityToken(claimsPrincipal);
                            // true asks for the session cookie to be written, subject to
                            // SessionSecurityTokenCreated handlers.
                            SetPrincipalAndWriteSessionToken(sessionToken, true);

                            OnSignedIn(EventArgs.Empty);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                if (Diagnostic.ExceptionUtility.IsFatal(ex))
                    throw;
                ErrorEventArgs errorContext = new ErrorEventArgs(ex);
                OnSignInError(errorContext);
                if (!errorContext.Cancel)
                    throw;
            }
        }

        protected override void InitializeModule(HttpApplication context)
        {
            // Fails fast at startup, since sessions are both written and deleted through this
            // module.
            if (FederatedAuthentication.SessionAuthenticationModule == null)
            {
                throw DiagnosticTools.ExceptionUtil.ThrowHelperInvalidOperation("A SessionAuthenticationModule must be added to the ASP.NET Module Pipeline.");
            }

            context.AuthenticateRequest += new EventHandler(OnAuthenticateRequest);
            context.EndRequest += new EventHandler(OnEndRequest);

            // The provider is created before configuration properties are loaded, so
            // InitializeAuthenticationModule cannot rely on Issuer or Realm being set.
            this.protocolProvider = this.InitializeAuthenticationModule();
            this.InitializePropertiesFromConfiguration();
        }

        protected abstract void InitializePropertiesFromConfiguration();

        /// <summary>
        /// Must return a non-null provider, because every request handler dereferences it.
        /// </summary>
        protected abstract IProtocolProvider InitializeAuthenticationModule();

        /// <summary>
        /// Requests without a message, and messages that are neither responses nor sign-out
        /// requests, pass through untouched.
        /// </summary>
        protected virtual void OnAuthenticateRequest(object sender, EventArgs args)
        {
            Contract.Requires(sender != null);
            Contract.Requires(sender is HttpApplication);

            HttpApplication application = (HttpApplication)sender;
            HttpResponseBase responseWrapper = new HttpResponseWrapper(application.Response);
            HttpRequestBase requestWrapper = new HttpRequestWrapper(application.Request);
            IHttpProtocolMessage message = this.ProtocolProvider.MessageSerializer.ReadMessage(requestWrapper) as IHttpProtocolMessage;
            if (message != null)
            {
                if (this.ProtocolProvider.IsResponse(message))
                {
                    SignInWithResponseMessage(message);
                }
                else if (this.ProtocolProvider.IsSignOut(message))
                {
                    SignOut(true);
                }
            }
        }

        /// <summary>
        /// Only a 401 status combined with PassiveRedirectEnabled leads to a redirect; other
        /// statuses pass through.
        /// </summary>
        protected virtual void OnEndRequest(object sender, EventArgs args)
        {
            Contract.Requires(sender != null);
            Contract.Requires(sender is HttpApplication);
            HttpApplication application = (HttpApplication)sender;

            if (this.PassiveRedirectEnabled)
            {
                HttpResponseBase response = new HttpResponseWrapper(application.Response);
                HttpRequestBase request = new HttpRequestWrapper(application.Request);
                if (response.StatusCode == 401)
                {
                    AuthorizationFailedEventArgs authorizationFailedEventArgs = new AuthorizationFailedEventArgs();
                    OnAuthorizationFailed(authorizationFailedEventArgs);
                    if (authorizationFailedEventArgs.RedirectToIdentityProvider)
                    {
                        // A cookie that requires SSL would not be sent back on a plain-http
                        // request, so sign-in could never stick; the module throws instead of
                        // redirecting.
                        if (FederatedAuthentication.SessionAuthenticationModule.CookieHandler.RequireSsl && !request.IsSecureConnection)
                        {
                            throw DiagnosticTools.ExceptionUtil.ThrowHelperInvalidOperation("Cannot authenticate the user because the URL scheme is not https and requireSsl is set to true in the configuration, therefore the authentication cookie will not be sent. Change the URL scheme to https or set requireSsl to false on the cookieHandler element in configuration.");
                        }

                        // The current request URL becomes the reply URL, so the user returns to
                        // the page that demanded authentication.
                        this.SignIn(application.Request.Url);
                    }
                }
            }
        }

        /// <summary>
        /// Defaults the redirect to true only for an anonymous current principal before handlers
        /// run. For example, an authenticated user without permission gets false, so the 401 stands
        /// instead of a new sign-in.
        /// </summary>
        protected virtual void OnAuthorizationFailed(AuthorizationFailedEventArgs e)
        {
            Contract.Requires<ArgumentNullException>(e != null);

            e.RedirectToIdentityProvider = !Thread.CurrentPrincipal.Identity.IsAuthenticated;
            if (this.AuthorizationFailed != null)
            {
                this.AuthorizationFailed(this, e);
            }
        }

        /// <summary>
        /// Each On* raiser calls its event only when there are subscribers; overriding one lets a
        /// subclass act before or instead of the handlers.
        /// </summary>
        protected virtual void OnRedirectingToIdentityProvider(RedirectingToIdpEventArgs args)
        {
            if (this.RedirectingToIdentityProvider != null)
            {
                this.RedirectingToIdentityProvider(this, args);
            }
        }

        protected virtual void OnSignedIn(EventArgs args)
        {
            if (this.SignedIn != null)
            {
                this.SignedIn(this, args);
            }
        }

        protected virtual void OnSignInError(ErrorEventArgs args)
        {
            if (this.SignInError != null)
            {
                this.SignInError(this, args);
            }
        }

        protected virtual void OnSigningOut(SigningOutEventArgs args)
        {
            if (this.SigningOut != null)
            {
                this.SigningOut(this, args);
            }
        }

        protected virtual void OnSignedOut(EventArgs args)
        {
            if (this.SignedOut != null)
            {
                this.SignedOut(this, args);
            }
        }

        protected virtual void OnSignOutError(ErrorEventArgs args)
        {
            if (this.SignOutError != null)
            {
                this.SignOutError(this, args);
            }
        }

        protected virtual void OnSessionSecurityTokenCreated(SessionSecurityTokenCreatedEventArgs args)
        {
            if (this.SessionSecurityTokenCreated != null)
            {
                this.SessionSecurityTokenCreated(this, args);
            }
        }

        /// <summary>
        /// Virtual factory for the client given to the protocol provider; the default can only read
        /// and validate tokens.
        /// </summary>
        protected virtual ISecurityTokenServiceClient CreateDefaultSecurityTokenServiceClient()
        {
            return new DefaultSecurityTokenServiceClient();
        }

        static bool IsHttps(Uri uri)
        {
            Contract.Requires(uri != null);

            // IsAbsoluteUri is checked first because Scheme throws on a relative Uri.
            return uri.IsAbsoluteUri && StringComparer.OrdinalIgnoreCase.Equals(uri.Scheme, Uri.UriSchemeHttps);
        }

        protected static bool IsSignOutReplySafe(Uri replyUri, Uri issuerUri)
        {
            Contract.Requires<ArgumentNullException>(replyUri != null);
            Contract.Requires<ArgumentNullException>(issuerUri != null);

            if (!replyUri.IsAbsoluteUri || replyUri.Scheme != issuerUri.Scheme || replyUri.Port != issuerUri.Port)
            {
                return false;
            }

            string replyHost = replyUri.DnsSafeHost;
            string issuerHost = issuerUri.DnsSafeHost;

            // The leading dot stops a host that merely ends with the same letters from matching.
            return StringComparer.OrdinalIgnoreCase.Equals(replyHost, issuerHost) || replyHost.EndsWith("." + issuerHost, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// The relying party's client: it reads tokens with the federated service configuration's handlers, but has no
        /// security token service to request tokens from.
        /// </summary>
        partial class DefaultSecurityTokenServiceClient : ISecurityTokenServiceClient
        {
            /// <summary>
            /// Both request methods throw NotSupportedException; only ReadTokenFromString does real
            /// work.
            /// </summary>
            public SecurityTokenElement RequestSessionToken(RequestSecurityToken request, SecurityTokenElement securityToken, out string singleSignOnToken)
            {
                throw DiagnosticTools.ExceptionUtil.ThrowHelperError(new NotSupportedException("A relying party has no security token service."));
            }

            public RequestSecurityTokenResponse RequestBearerToken(RequestSecurityToken request, SecurityTokenElement signOnSecurityToken, EndpointType endpointType, out PassiveBinding passiveBidning)
            {
                throw DiagnosticTools.ExceptionUtil.ThrowHelperError(new NotSupportedException("A relying party has no security token service."));
            }

            public SecurityTokenElement ReadTokenFromString(string xmlToken)
            {
                // Null or empty input yields null rather than an error.
                if (String.IsNullOrEmpty(xmlToken))
                {
                    return null;
                }

                // Whitespace is preserved so signed XML keeps its exact form, and a null resolver
                // stops external references from being fetched.
                System.Xml.XmlDocument doc = new System.Xml.XmlDocument { PreserveWhitespace = true, XmlResolver = null };
                doc.LoadXml(xmlToken);
                SecurityTokenHandlerCollection handlers = FederatedAuthentication.ServiceConfiguration.SecurityTokenHandlers;
                SecurityTokenElement token = new SecurityTokenElement(doc.DocumentElement, handlers);
                // The token is validated immediately, so invalid input throws here instead of
                // returning an element; the resulting identities are discarded.
                handlers.ValidateToken(token.GetSecurityToken());
                return token;
            }
        }
    }

    /// <summary>
    /// Cancelable args carrying the outgoing sign-in request; the message may be replaced but never
    /// with null.
    /// </summary>
    public class RedirectingToIdpEventArgs : CancelEventArgs
    {
        IHttpProtocolMessage requestMessage;

        public RedirectingToIdpEventArgs(IHttpProtocolMessage requestMessage)
        {
            Contract.Requires(requestMessage != null, "requestMessage != null");

            this.requestMessage = requestMessage;
        }

        public IHttpProtocolMessage Message
        {
            get { return this.requestMessage; }
            set
            {
                Contract.Requires(value != null, "value != null");

                this.requestMessage = value;
            }
        }
    }

}
