// Stand-in for Windows Identity Foundation 3.5 (Microsoft.IdentityModel): names of the claim properties the SAML handlers set (internal helper).
namespace Microsoft.IdentityModel.Claims
{
    internal static class ClaimProperties
    {
        private const string Prefix = "http://schemas.xmlsoap.org/ws/2005/05/identity/claimproperties/";

        public const string SamlNameIdentifierFormat = Prefix + "format";
        public const string SamlNameIdentifierNameQualifier = Prefix + "namequalifier";
    }
}
