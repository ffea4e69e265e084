// Stand-in for Windows Identity Foundation 3.5 (Microsoft.IdentityModel): IssuerTokenResolver, resolving issuer signing keys from a wrapped resolver,
// from the certificate itself, or from the LocalMachine TrustedPeople store.
namespace Microsoft.IdentityModel.Tokens
{
    using System;
    using System.IdentityModel.Selectors;
    using System.IdentityModel.Tokens;
    using System.Security.Cryptography.X509Certificates;

    public class IssuerTokenResolver : SecurityTokenResolver
    {
        private readonly SecurityTokenResolver wrappedResolver;

        public IssuerTokenResolver()
            : this(null)
        {
        }

        public IssuerTokenResolver(SecurityTokenResolver wrappedTokenResolver)
        {
            this.wrappedResolver = wrappedTokenResolver;
        }

        protected override bool TryResolveSecurityKeyCore(SecurityKeyIdentifierClause keyIdentifierClause, out SecurityKey key)
        {
            key = null;
            if (this.wrappedResolver != null && this.wrappedResolver.TryResolveSecurityKey(keyIdentifierClause, out key)) return true;
            var raw = keyIdentifierClause as X509RawDataKeyIdentifierClause;
            if (raw != null)
            {
                key = new X509AsymmetricSecurityKey(new X509Certificate2(raw.GetX509RawData()));
                return true;
            }
            SecurityToken token;
            if (this.TryResolveTokenCore(keyIdentifierClause, out token))
            {
                key = token.SecurityKeys.Count > 0 ? token.SecurityKeys[0] : null;
                return key != null;
            }
            return false;
        }

        protected override bool TryResolveTokenCore(SecurityKeyIdentifier keyIdentifier, out SecurityToken token)
        {
            token = null;
            if (keyIdentifier == null) throw new ArgumentNullException("keyIdentifier");
            foreach (var clause in keyIdentifier)
            {
                if (this.TryResolveTokenCore(clause, out token)) return true;
            }
            return false;
        }

        protected override bool TryResolveTokenCore(SecurityKeyIdentifierClause keyIdentifierClause, out SecurityToken token)
        {
            token = null;
            if (keyIdentifierClause == null) throw new ArgumentNullException("keyIdentifierClause");
            if (this.wrappedResolver != null && this.wrappedResolver.TryResolveToken(keyIdentifierClause, out token)) return true;
            var raw = keyIdentifierClause as X509RawDataKeyIdentifierClause;
            if (raw != null)
            {
                token = new X509SecurityToken(new X509Certificate2(raw.GetX509RawData()));
                return true;
            }
            var store = new X509Store(StoreName.TrustedPeople, StoreLocation.LocalMachine);
            try
            {
                store.Open(OpenFlags.ReadOnly);
                foreach (X509Certificate2 certificate in store.Certificates)
                {
                    var candidate = new X509SecurityToken(certificate);
                    if (candidate.MatchesKeyIdentifierClause(keyIdentifierClause))
                    {
                        token = candidate;
                        return true;
                    }
                }
            }
            finally
            {
                store.Close();
            }
            return false;
        }
    }
}
