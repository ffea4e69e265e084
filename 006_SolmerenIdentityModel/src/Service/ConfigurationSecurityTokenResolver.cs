using System;
using System.Diagnostics.Contracts;
using System.IdentityModel.Selectors;
using System.IdentityModel.Tokens;
using System.Security.Cryptography.X509Certificates;
using Solmeren.IdentityModel.Configuration;
using Solmeren.IdentityModel.Extensions;
using Solmeren.IdentityModel.Tokens;

namespace Solmeren.IdentityModel.Service
{
    /// <summary>
    /// A implement for Token Issuer TokenResolver which uses configuration as the backing store for
    /// TokenResolution.
    /// </summary>
    internal class ConfigurationSecurityTokenResolver: SecurityTokenResolver
    {
        private readonly TokenIssuerSection tokenIssuerConfiguration;
        /// <summary>
        /// A flags value: each of Self, RealyingParty and ClaimsProvider that is set enables one
        /// lookup source, checked in that order.
        /// </summary>
        private LookupType lookupType;

        /// <summary>
        /// Initializes a new instance of the <see cref="ConfigurationSecurityTokenResolver"/> class.
        /// </summary>
        /// <param name="tokenIssuerConfiguration">The token issuer configuration.</param>
        /// <param name="lookupType">Type of the lookup.</param>
        /// <exception cref="ArgumentNullException"><paramref name="tokenIssuerConfiguration"/> is <c>null</c>.</exception>
        public ConfigurationSecurityTokenResolver(TokenIssuerSection tokenIssuerConfiguration, LookupType lookupType)
        {
            Contract.Requires<ArgumentNullException>(tokenIssuerConfiguration != null);

            this.tokenIssuerConfiguration = tokenIssuerConfiguration;
            this.lookupType = lookupType;
        }


        /// <summary>
        /// Gets or sets the type of the lookup.
        /// </summary>
        /// <value>The type of the lookup.</value>
        protected LookupType LookupType
        {
            get { return lookupType; }
            set { lookupType = value; }
        }

        /// <summary>
        /// Resolves the specified security key identifier to a security key.
        /// </summary>
        /// <param name="keyIdentifierClause">The security key identifier to resolve.</param>
        /// <param name="key">When this method returns, contains the resolved <see cref="T:System.IdentityModel.Tokens.SecurityKey"/> that corresponds to the specified <see cref="T:System.IdentityModel.Tokens.SecurityKeyIdentifierClause"/>. This parameter is passed uninitialized.</param>
        /// <returns>
        /// true if the <see cref="T:System.IdentityModel.Tokens.SecurityKeyIdentifierClause"/>  is resolved successfully; otherwise, false.
        /// </returns>
        protected override bool TryResolveSecurityKeyCore(SecurityKeyIdentifierClause keyIdentifierClause, out SecurityKey key)
        {
            Contract.Assume(keyIdentifierClause != null);
            //The resolvers should not throw if a key is not found, instead it should return false.
            key = null;
            SecurityToken token = null;
            // A resolved token with no keys counts as not resolved, and only its first key is
            // returned.
            if (TryResolveToken(keyIdentifierClause, out token) && token.SecurityKeys.Count > 0)
            {
                key = token.SecurityKeys[0];
                return true;
            }

            return false;
        }

        /// <summary>
        /// Resolves the specified key identifier to a security token.
        /// </summary>
        /// <param name="keyIdentifierClause">The security key identifier to resolve.</param>
        /// <param name="token">When this method returns, contains the resolved <see cref="T:System.IdentityModel.Tokens.SecurityToken"/> that corresponds to the specified <see cref="T:System.IdentityModel.Tokens.SecurityKeyIdentifierClause"/>. This parameter is passed uninitialized.</param>
        /// <returns>
        /// true if the <see cref="T:System.IdentityModel.Tokens.SecurityKeyIdentifierClause"/> is resolved successfully; otherwise, false.
        /// </returns>
        protected override bool TryResolveTokenCore(SecurityKeyIdentifierClause keyIdentifierClause, out SecurityToken token)
        {
            Contract.Assume(keyIdentifierClause != null);
            //The resolvers should not throw if a key is not found, instead it should return false.
            token = null;

            //The following KeyIdentifierClause types can be resolved by the Configuration Based Resolver:
	        // 1. X509RawDataKeyIdentifierClause     
            X509RawDataKeyIdentifierClause x509RawDataClause = keyIdentifierClause as X509RawDataKeyIdentifierClause;
            if (x509RawDataClause != null)
            {
                // The certificate comes from the raw data in the clause, and it is resolved only
                // if the same certificate appears in configuration; the returned token wraps the
                // presented certificate.
                var certificate = new X509Certificate2(x509RawDataClause.GetX509RawData());
                if ((lookupType & LookupType.Self) == LookupType.Self)
                {
                    if (certificate.IsCertificateRawDataEqual(tokenIssuerConfiguration.SigningCertificate.Certificate))
                    {
                        token = new  X509SecurityToken(certificate);
                        return true;
                    }
                }

                if ((lookupType & LookupType.RealyingParty) == LookupType.RealyingParty)
                {
                    var securityToken = tokenIssuerConfiguration.RelyingPartyTrusts.GetItemBySigningCertificate(certificate);
                    if (securityToken != null)
                    {
                        token = new X509SecurityToken(certificate);
                        return true;    
                    }
                }

                if ((lookupType & LookupType.ClaimsProvider) == LookupType.ClaimsProvider)
                {
                    var issuerElement = tokenIssuerConfiguration.ClaimsProviderTrusts.GetItemBySigningCertificate(certificate);
                    if (issuerElement != null)
                    {
                        token = new X509SecurityToken(certificate);
                        return true;
                    }
                }
            }

	        // 2. SolmerenSecurityKeyIdentifierClause
            SolmerenSecurityKeyIdentifierClause tokenClause = keyIdentifierClause as SolmerenSecurityKeyIdentifierClause;
            if (tokenClause != null)
            {
                // This clause resolves by realm, not by certificate, so the certificate returned
                // is always the configured one.
                var providerUri = tokenClause.Realm;
                if ((lookupType & LookupType.Self) == LookupType.Self)
                {
                    if (providerUri == tokenIssuerConfiguration.IssuerUri)
                    {
                        // For Self, an unconfigured signing certificate falls through to the other
                        // lookups instead of failing.
                        if (tokenIssuerConfiguration.SigningCertificate.IsConfigured)
                        {
                            token = new X509SecurityToken(tokenIssuerConfiguration.SigningCertificate.Certificate);
                            return true;
                        }
                    }
                }

                if ((lookupType & LookupType.RealyingParty) == LookupType.RealyingParty)
                {
                    RelyingPartyElement issuer = tokenIssuerConfiguration.RelyingPartyTrusts.GetItemByRealm(providerUri);
                    if (issuer != null)
                    {
                        //If relying party certificate is no configured.
                        //The certificate of TokenIssuer was used as relying party signing certificate
                        //when construct the RelyingPartyTrust in configuration.
                        if (issuer.SigningCertificate.IsConfigured)
                        {
                            token = new X509SecurityToken(issuer.SigningCertificate.Certificate);
                        }else
                        {
                            token = new X509SecurityToken(tokenIssuerConfiguration.SigningCertificate.Certificate);
                        }

                        // A matching relying party always resolves, using the issuer's own
                        // certificate when it has none of its own.
                        return true;
                    }
                }

                if ((lookupType & LookupType.ClaimsProvider) == LookupType.ClaimsProvider)
                {
                    TrustRelationshipElement issuer = tokenIssuerConfiguration.ClaimsProviderTrusts.GetItemByRealm(providerUri);
                    //deny if signing certificate has no configured.
                    if (issuer != null && issuer.SigningCertificate.IsConfigured)
                    {
                        token = new X509SecurityToken(issuer.SigningCertificate.Certificate);
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Resolves the specified security key identifier to a security token.
        /// </summary>
        /// <param name="keyIdentifier">The security key identifier to resolve.</param>
        /// <param name="token">When this method returns, contains the resolved <see cref="T:System.IdentityModel.Tokens.SecurityToken"/> that corresponds to the specified <see cref="T:System.IdentityModel.Tokens.SecurityKeyIdentifier"/>. This parameter is passed uninitialized.</param>
        /// <returns>
        /// true if the <see cref="T:System.IdentityModel.Tokens.SecurityKeyIdentifier"/> is resolved successfully; otherwise, false.
        /// </returns>
        protected override bool TryResolveTokenCore(SecurityKeyIdentifier keyIdentifier, out SecurityToken token)
        {
            Contract.Assume(keyIdentifier != null);
            //The resolvers should not throw if a key is not found, instead it should return false.
            token = null;
            // Clauses are tried in order and the first one that resolves wins; an empty identifier
            // returns false.
            foreach (SecurityKeyIdentifierClause clause in keyIdentifier)
            {
                if (TryResolveToken(clause, out token))
                {
                    return true;
                }
            }
            
            return false;
        }
    }
}
