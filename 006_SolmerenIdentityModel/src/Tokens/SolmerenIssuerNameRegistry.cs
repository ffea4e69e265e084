/*
 * Gives tokens an issuer name. The one-argument overload always answers "SELF AUTHORITY", while
 * the realm-aware overload looks only at X509 tokens. A certificate whose raw data equals the
 * configured issuer certificate is "SELF AUTHORITY". One equal to the signing certificate of the
 * claims-provider trust found for the requested realm gets that trust's name. Any other token
 * yields null.
 */
using System;
using System.Diagnostics.Contracts;
using System.IdentityModel.Tokens;
using Solmeren.IdentityModel.Configuration;
using Solmeren.IdentityModel.Extensions;
using Microsoft.IdentityModel.Tokens;

namespace Solmeren.IdentityModel.Tokens
{
    public class SolmerenIssuerNameRegistry : IssuerNameRegistry
    {
        public override string GetIssuerName(SecurityToken securityToken)
        {
            return "SELF AUTHORITY";
        }

        public override string GetIssuerName(SecurityToken securityToken, string requestedIssuerName)
        {
            Contract.Assume(requestedIssuerName != null, "requestedIssuerName");

            X509SecurityToken x509Token = securityToken as X509SecurityToken;
            if (x509Token != null)
            {
                TokenIssuerSection tokenIssuer = TokenIssuerSection.Current;
                //If it was for me
                if (x509Token.Certificate.IsCertificateRawDataEqual(tokenIssuer.IssuerCertificate))
                {
                    return "SELF AUTHORITY";
                }

                // The Uri constructor throws when the requested name is not an absolute URI.
                TrustRelationshipElement claimsProvider = tokenIssuer.ClaimsProviderTrusts.GetItemByRealm(new Uri(requestedIssuerName));
                if (claimsProvider != null && claimsProvider.SigningCertificate != null && x509Token.Certificate.IsCertificateRawDataEqual(claimsProvider.SigningCertificate.Certificate))
                {
                    return string.IsNullOrWhiteSpace(claimsProvider.Name) ? requestedIssuerName : claimsProvider.Name;
                }
            }

            return null;
        }

    }
}
