<%@ Page Language="C#" %>
<%@ Import Namespace="Microsoft.IdentityModel.Claims" %>
<%-- The protected page: only signed-in users get here; it shows the user's name and claims. --%>
<html>
<body>
    <p>Signed in as <span id="user"><%= HttpUtility.HtmlEncode(User.Identity.Name) %></span></p>
    <ul>
    <% foreach (Claim claim in ((IClaimsPrincipal)User).FindAll(c => true)) { %>
        <li><%= HttpUtility.HtmlEncode(claim.ClaimType) %>: <%= HttpUtility.HtmlEncode(claim.Value) %></li>
    <% } %>
    </ul>
    <p><a href="SignOut.aspx">Sign out</a></p>
</body>
</html>
