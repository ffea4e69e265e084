<%@ Application Language="C#" %>
<%@ Import Namespace="System.Configuration" %>
<%@ Import Namespace="System.Security.Principal" %>
<%@ Import Namespace="System.Web.Routing" %>
<%@ Import Namespace="Solmeren.IdentityModel.Configuration" %>
<%@ Import Namespace="Solmeren.IdentityModel.Web" %>
<script runat="server">
    protected void Application_Start(object sender, EventArgs e)
    {
        // Reading the providers first builds the token service configuration and fills the route
        // tables that RegisterRoutes reads.
        var protocols = TokenIssuerSection.Current.Protocols;
        PassiveAuthentication.RegisterRoutes(RouteTable.Routes);
    }

    protected void Application_BeginRequest(object sender, EventArgs e)
    {
        // A WAYF request (?ID=<mapping>&TARGET=<t>) becomes a SAML 1.1 request before routing.
        WayfUtility.RewritePath();
    }

    // The active token service (Services/Trust.svc) has no page to sign in on: its callers send HTTP Basic
    // credentials of a user of appSettings, as STS/SignIn.aspx checks them.
    protected void Application_AuthenticateRequest(object sender, EventArgs e)
    {
        if (!Request.Path.StartsWith("/Services/Trust.svc", StringComparison.OrdinalIgnoreCase))
        {
            return;
        }

        string userName, password;
        if (PassiveAuthentication.ExtractCredentialsFromHttpAuthorizationHeader(Context, out userName, out password)
            && password == ConfigurationManager.AppSettings["user:" + userName])
        {
            Context.User = new GenericPrincipal(new GenericIdentity(userName, "Basic"), null);
        }
        else
        {
            PassiveAuthentication.RequestCredentialsViaHttpAuthorizationHeader(Context, "Solmeren");
        }
    }

    protected void Application_PostAuthenticateRequest(object sender, EventArgs e)
    {
        PassiveAuthentication.SkipRoutesAuthorization(RouteTable.Routes, new HttpContextWrapper(Context));
    }
</script>
