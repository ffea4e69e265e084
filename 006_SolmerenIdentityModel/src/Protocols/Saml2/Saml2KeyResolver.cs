namespace Solmeren.IdentityModel.Protocols.Saml2
{
    using Solmeren.IdentityModel.Configuration;
    using Solmeren.IdentityModel.Service;

    /// <summary>
    /// Resolves the signing keys of SAML messages from the configured trusts: by the certificate
    /// a message carries, or by the issuer's realm.
    /// </summary>
    internal class Saml2KeyResolver : ConfigurationSecurityTokenResolver
    {
        public Saml2KeyResolver(TokenIssuerSection tokenIssuerConfiguration, LookupType lookupType)
            : base(tokenIssuerConfiguration, lookupType)
        {
        }
    }
}
