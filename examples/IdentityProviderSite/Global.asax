<%@ Application Language="C#" %>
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

    protected void Application_PostAuthenticateRequest(object sender, EventArgs e)
    {
        PassiveAuthentication.SkipRoutesAuthorization(RouteTable.Routes, new HttpContextWrapper(Context));
    }
</script>
