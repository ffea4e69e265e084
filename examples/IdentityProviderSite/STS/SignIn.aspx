<%@ Page Language="C#" Inherits="Solmeren.IdentityModel.Web.UI.PageBase" %>
<%@ Import Namespace="System.Configuration" %>
<%@ Import Namespace="Microsoft.IdentityModel.Claims" %>
<%@ Import Namespace="Microsoft.IdentityModel.Tokens" %>
<%@ Import Namespace="Solmeren.IdentityModel.Web" %>
<script runat="server">
    // The protocol handlers transfer here when the user has no single sign-on session yet.
    protected void SignInClick(object sender, EventArgs e)
    {
        // The users are the "user:<name>" entries of appSettings, their value the password.
        var password = ConfigurationManager.AppSettings["user:" + UserName.Text];
        if (password == null || password != Password.Text)
        {
            Message.Text = "Unknown user or wrong password.";
            return;
        }

        // The name identifier becomes the subject of the issued tokens.
        var identity = new ClaimsIdentity(new[] { new Claim(ClaimTypes.Name, UserName.Text), new Claim(ClaimTypes.NameIdentifier, UserName.Text) }, "Password");
        PassiveAuthentication.SignIn(new SessionSecurityToken(new ClaimsPrincipal(identity)));
    }
</script>
<html>
<body>
    <form runat="server">
        <p>User <asp:TextBox ID="UserName" runat="server" /></p>
        <p>Password <asp:TextBox ID="Password" TextMode="Password" runat="server" /></p>
        <asp:Button Text="Sign in" OnClick="SignInClick" runat="server" />
        <p><asp:Label ID="Message" runat="server" /></p>
    </form>
</body>
</html>
