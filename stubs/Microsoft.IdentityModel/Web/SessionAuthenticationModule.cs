// Stand-in for Windows Identity Foundation 3.5 (Microsoft.IdentityModel): HttpModuleBase, FederatedAuthentication and
// SessionAuthenticationModule, which keeps the signed-in principal in a machine-key-protected session cookie.
namespace Microsoft.IdentityModel.Web
{
    using System;
    using System.IO;
    using System.Runtime.CompilerServices;
    using System.Text;
    using System.Threading;
    using System.Web;
    using System.Xml;
    using Microsoft.IdentityModel.Claims;
    using Microsoft.IdentityModel.Configuration;
    using Microsoft.IdentityModel.Tokens;

    public abstract class HttpModuleBase : IHttpModule
    {
        /// <summary>The configuration the module works with; FederatedAuthentication's unless set before Init.</summary>
        public ServiceConfiguration ServiceConfiguration { get; set; }

        public virtual void Dispose()
        {
        }

        public void Init(HttpApplication context)
        {
            if (context == null) throw new ArgumentNullException("context");
            if (this.ServiceConfiguration == null) this.ServiceConfiguration = FederatedAuthentication.ServiceConfiguration;
            HttpApplication outer = FederatedAuthentication.InitializingApplication;
            FederatedAuthentication.InitializingApplication = context;
            try
            {
                this.InitializeModule(context);
            }
            finally
            {
                FederatedAuthentication.InitializingApplication = outer;
            }
        }

        protected abstract void InitializeModule(HttpApplication context);
    }

    public static class FederatedAuthentication
    {
        private static readonly object Sync = new object();
        private static ServiceConfiguration serviceConfiguration;

        /// <summary>
        /// The session module of each application, recorded by its Init: Mono initializes the modules before it fills
        /// HttpApplication.Modules.
        /// </summary>
        private static readonly ConditionalWeakTable<HttpApplication, SessionAuthenticationModule> SessionModules = new ConditionalWeakTable<HttpApplication, SessionAuthenticationModule>();

        /// <summary>The application whose modules are being initialized on this thread (its context may not be current yet).</summary>
        [ThreadStatic]
        internal static HttpApplication InitializingApplication;

        /// <summary>The configuration of the default microsoft.identityModel service element, made once per application domain.</summary>
        public static ServiceConfiguration ServiceConfiguration
        {
            get
            {
                lock (Sync)
                {
                    if (serviceConfiguration == null)
                    {
                        // No ServiceConfigurationCreated event is raised as the configuration is
                        // made, unlike WIF's FederatedAuthentication, which raises it for the new
                        // configuration.
                        var configuration = new ServiceConfiguration();
                        ServiceElement element = MicrosoftIdentityModelSection.DefaultServiceElement;
                        if (element != null) configuration.LoadConfiguration(element);
                        configuration.Initialize();
                        serviceConfiguration = configuration;
                    }
                    return serviceConfiguration;
                }
            }
        }

        /// <summary>The session module registered in the current application, or null.</summary>
        public static SessionAuthenticationModule SessionAuthenticationModule
        {
            get
            {
                HttpApplication application = InitializingApplication;
                if (application == null)
                {
                    HttpContext context = HttpContext.Current;
                    if (context == null) throw new InvalidOperationException("There is no current HTTP context.");
                    application = context.ApplicationInstance;
                }
                if (application == null) throw new InvalidOperationException("There is no current HTTP application.");
                SessionAuthenticationModule module;
                return SessionModules.TryGetValue(application, out module) ? module : null;
            }
        }

        internal static void AddSessionAuthenticationModule(HttpApplication application, SessionAuthenticationModule module)
        {
            SessionModules.Remove(application);
            SessionModules.Add(application, module);
        }
    }

    public class SessionAuthenticationModule : HttpModuleBase
    {
        /// <summary>
        /// The session cookie name is fixed here, unlike WIF, where it comes from the cookie
        /// handler's Name property and is FedAuth by default.
        /// </summary>
        private const string CookieName = "FedAuth";

        private CookieHandler cookieHandler = new ChunkedCookieHandler();

        public CookieHandler CookieHandler
        {
            get { return this.cookieHandler; }
            set
            {
                if (value == null) throw new ArgumentNullException("value");
                this.cookieHandler = value;
            }
        }

        public SessionSecurityToken CreateSessionSecurityToken(IClaimsPrincipal principal, string context, DateTime validFrom, DateTime validTo, bool isPersistent)
        {
            return new SessionSecurityToken(principal, context, validFrom, validTo) { IsPersistent = isPersistent };
        }

        /// <summary>Validates the token, makes its principal the current user and, if asked, writes it to the session cookie.</summary>
        public void AuthenticateSessionSecurityToken(SessionSecurityToken sessionToken, bool writeCookie)
        {
            if (sessionToken == null) throw new ArgumentNullException("sessionToken");
            ClaimsIdentityCollection identities = this.SessionTokenHandler.ValidateToken(sessionToken);
            IClaimsPrincipal principal = new ClaimsPrincipal(identities);
            HttpContext context = HttpContext.Current;
            if (context != null) context.User = principal;
            Thread.CurrentPrincipal = principal;
            if (writeCookie)
            {
                byte[] value;
                using (var stream = new MemoryStream())
                {
                    using (XmlWriter writer = XmlWriter.Create(stream, new XmlWriterSettings { Encoding = new UTF8Encoding(false), OmitXmlDeclaration = true }))
                    {
                        this.SessionTokenHandler.WriteToken(writer, sessionToken);
                    }
                    value = stream.ToArray();
                }
                this.CookieHandler.Write(value, CookieName, sessionToken.IsPersistent ? sessionToken.ValidTo : DateTime.MinValue);
            }
        }

        public void DeleteSessionTokenCookie()
        {
            this.CookieHandler.Delete(CookieName);
        }

        protected override void InitializeModule(HttpApplication context)
        {
            FederatedAuthentication.AddSessionAuthenticationModule(context, this);
            context.AuthenticateRequest += this.OnAuthenticateRequest;
        }

        /// <summary>Reads the session cookie, if any, and sets the user from it; a cookie that fails to read or validate is deleted.</summary>
        protected virtual void OnAuthenticateRequest(object sender, EventArgs eventArgs)
        {
            HttpContext context = ((HttpApplication)sender).Context;
            byte[] value = this.CookieHandler.Read(CookieName, context);
            if (value == null) return;
            SessionSecurityToken sessionToken;
            try
            {
                using (XmlReader reader = XmlReader.Create(new MemoryStream(value)))
                {
                    sessionToken = (SessionSecurityToken)this.SessionTokenHandler.ReadToken(reader);
                }
                // No SessionSecurityTokenReceived event is raised for the token read from the
                // cookie, unlike WIF's session module, where a handler can renew or reissue it.
                this.AuthenticateSessionSecurityToken(sessionToken, false);
            }
            catch (Exception e) when (e is System.IdentityModel.Tokens.SecurityTokenException || e is XmlException || e is FormatException)
            {
                // Here the cookie is deleted and the request goes on without a user from this
                // module. WIF's session module instead lets such failures escape as exceptions,
                // including a cookie that cannot be decrypted.
                this.CookieHandler.Delete(CookieName, context);
            }
        }

        private SessionSecurityTokenHandler SessionTokenHandler
        {
            get
            {
                var handler = this.ServiceConfiguration.SecurityTokenHandlers[typeof(SessionSecurityToken)] as SessionSecurityTokenHandler;
                if (handler == null) throw new InvalidOperationException("The configuration holds no SessionSecurityTokenHandler.");
                return handler;
            }
        }
    }
}
