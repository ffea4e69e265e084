<%@ Page Language="C#" %>
<%@ Import Namespace="System.Linq" %>
<%@ Import Namespace="Solmeren.IdentityModel.Web" %>
<script runat="server">
    // The other relying parties the user signed in to, as wsignoutcleanup1.0 addresses.
    protected string[] CleanupUrls;

    protected Uri Reply;

    // The protocol handlers transfer here on a sign-out message (wsignout1.0, wsignoutcleanup1.0).
    protected void Page_Load(object sender, EventArgs e)
    {
        Reply = PassiveAuthentication.GetSignOutReplyUrl();
        CleanupUrls = PassiveContext.Current.SignedInRelyingPartyReplyUris.Where(uri => uri != Reply)
            .Select(uri => PassiveAuthentication.GetSignOutCleanupUrl(uri).AbsoluteUri).ToArray();

        PassiveAuthentication.DeleteSingleSignOnCookies();
        PassiveAuthentication.DeleteSignOutCookies();

        // With cleanups to make, the browser fetches them as images and then goes on to the reply.
        if (Reply != null && CleanupUrls.Length == 0)
        {
            Response.Redirect(Reply.AbsoluteUri);
        }
    }
</script>
<html>
<body>
    <p>You are signed out.</p>
    <% foreach (var url in CleanupUrls) { %><img src="<%: url %>" alt="" /><% } %>
    <% if (Reply != null) { %><script>window.onload = function () { location.replace("<%= HttpUtility.JavaScriptStringEncode(Reply.AbsoluteUri) %>"); };</script><% } %>
</body>
</html>
