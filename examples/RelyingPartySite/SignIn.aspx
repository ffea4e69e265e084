<%@ Page Language="C#" %>
<%@ Register TagPrefix="solmeren" Namespace="Solmeren.IdentityModel.Web.UI" Assembly="Solmeren.IdentityModel" %>
<%-- Signs in through the passive sign-in control (WS-Federation), with the settings of web.config's wsFederation element. --%>
<html>
<body>
    <form runat="server">
        <solmeren:AppFederatedPassiveSignIn ID="SignInControl" UseFederationPropertiesFromConfiguration="true" AutoSignIn="true" runat="server" />
        <p>Signed in as <span id="user"><%= HttpUtility.HtmlEncode(User.Identity.Name) %></span></p>
    </form>
</body>
</html>
