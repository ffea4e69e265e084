<%@ Page Language="C#" %>
<%@ Import Namespace="Solmeren.IdentityModel.Service.Module" %>
<script runat="server">
    // Signs out through the application's authentication module, which deletes the session cookie.
    protected void Page_Load(object sender, EventArgs e)
    {
        foreach (string name in Context.ApplicationInstance.Modules)
        {
            var module = Context.ApplicationInstance.Modules[name] as AuthenticationModuleBase;
            if (module != null)
            {
                module.SignOut(false);
            }
        }
    }
</script>
<html>
<body>
    <p>Signed out.</p>
</body>
</html>
