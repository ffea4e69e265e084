namespace Solmeren.IdentityModel
{
    /// <summary>
    /// Message texts of the SAML protocol providers; each takes one argument.
    /// </summary>
    internal static class SamlSR
    {
        internal const string UnsucessfullSamlResponse = "The SAML response does not report success; status '{0}'.";
        internal const string MissingSamlAssertion = "The SAML response holds no assertion; status message '{0}'.";
    }
}
