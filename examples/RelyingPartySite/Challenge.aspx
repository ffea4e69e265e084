<%@ Page Language="C#" %>
<%@ Register TagPrefix="solmeren" Namespace="Solmeren.IdentityModel.Web.UI" Assembly="Solmeren.IdentityModel" %>
<%-- Signs in through the sign-in control (WS-Federation) as the relying party that the identity provider challenges: the
     control lists the choices of the challenge and posts the one picked back to the identity provider. The control posts
     the answer to its Issuer, so issuer and realm are set here (from appSettings), not taken from configuration. --%>
<html>
<body>
    <form runat="server">
        <solmeren:AppFederatedPassiveSignIn ID="SignInControl" Issuer="<%$ AppSettings:challengeIssuer %>" Realm="<%$ AppSettings:challengeRealm %>" Reply="<%$ AppSettings:challengeRealm %>" runat="server" />
        <p>Signed in as <span id="user"><%= HttpUtility.HtmlEncode(User.Identity.Name) %></span></p>
    </form>
</body>
</html>
