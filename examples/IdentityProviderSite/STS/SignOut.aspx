<%@ Page Language="C#" %>
<%@ Import Namespace="Solmeren.IdentityModel.Web" %>
<script runat="server">
    // The protocol handlers transfer here on a sign-out message.
    protected void Page_Load(object sender, EventArgs e)
    {
        PassiveAuthentication.DeleteSingleSignOnCookies();
        PassiveAuthentication.DeleteSignOutCookies();

        var reply = PassiveAuthentication.GetSignOutReplyUrl();
        if (reply != null)
        {
            Response.Redirect(reply.AbsoluteUri);
        }
    }
</script>
<html>
<body>
    <p>You are signed out.</p>
</body>
</html>
