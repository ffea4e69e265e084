// Stand-in for Windows Identity Foundation 3.5 (Microsoft.IdentityModel): claim type and claim value type names.
namespace Microsoft.IdentityModel.Claims
{
    /// <summary>
    /// WIF defines many more claim type and claim value type names than the few given here.
    /// </summary>
    public static class ClaimTypes
    {
        private const string Ns2005 = "http://schemas.xmlsoap.org/ws/2005/05/identity/claims/";
        private const string Ns2008 = "http://schemas.microsoft.com/ws/2008/06/identity/claims/";

        public const string Name = Ns2005 + "name";
        public const string NameIdentifier = Ns2005 + "nameidentifier";
        public const string AuthenticationMethod = Ns2008 + "authenticationmethod";
        public const string AuthenticationInstant = Ns2008 + "authenticationinstant";
        public const string Role = Ns2008 + "role";
    }

    public static class ClaimValueTypes
    {
        public const string String = "http://www.w3.org/2001/XMLSchema#string";
        public const string DateTime = "http://www.w3.org/2001/XMLSchema#dateTime";
    }
}
