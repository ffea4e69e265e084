// Stand-in for Windows Identity Foundation 3.5 (Microsoft.IdentityModel): SecurityTokenHandler, the base of every token handler.
namespace Microsoft.IdentityModel.Tokens
{
    using System;
    using System.IdentityModel.Selectors;
    using System.IdentityModel.Tokens;
    using System.Xml;
    using Microsoft.IdentityModel.Claims;

    public abstract class SecurityTokenHandler
    {
        private SecurityTokenHandlerConfiguration configuration;

        /// <summary>The handler's own configuration, else its collection's.</summary>
        public SecurityTokenHandlerConfiguration Configuration
        {
            get
            {
                if (this.configuration == null && this.ContainingCollection != null) return this.ContainingCollection.Configuration;
                return this.configuration;
            }
            set { this.configuration = value; }
        }

        public SecurityTokenHandlerCollection ContainingCollection { get; internal set; }

        public abstract Type TokenType { get; }

        public abstract string[] GetTokenTypeIdentifiers();

        public virtual bool CanReadToken(XmlReader reader)
        {
            return false;
        }

        public virtual bool CanWriteToken
        {
            get { return false; }
        }

        public virtual bool CanValidateToken
        {
            get { return false; }
        }

        /// <summary>
        /// WIF's base handler throws NotImplementedException from ReadToken, WriteToken,
        /// CreateToken, CreateSecurityTokenReference and ValidateToken, while this stub throws
        /// NotSupportedException from each of them.
        /// </summary>
        public virtual SecurityToken ReadToken(XmlReader reader)
        {
            throw new NotSupportedException(this.GetType().Name + " cannot read tokens.");
        }

        public virtual void WriteToken(XmlWriter writer, SecurityToken token)
        {
            throw new NotSupportedException(this.GetType().Name + " cannot write tokens.");
        }

        public virtual SecurityToken CreateToken(SecurityTokenDescriptor tokenDescriptor)
        {
            throw new NotSupportedException(this.GetType().Name + " cannot create tokens.");
        }

        public virtual SecurityKeyIdentifierClause CreateSecurityTokenReference(SecurityToken token, bool attached)
        {
            throw new NotSupportedException(this.GetType().Name + " cannot create token references.");
        }

        public virtual ClaimsIdentityCollection ValidateToken(SecurityToken token)
        {
            throw new NotSupportedException(this.GetType().Name + " cannot validate tokens.");
        }

        /// <summary>Refuses a token id seen before, then remembers it until the token expires.</summary>
        protected virtual void DetectReplayedTokens(SecurityToken token)
        {
            if (token == null) throw new ArgumentNullException("token");
            var cache = this.Configuration == null ? null : this.Configuration.TokenReplayCache;
            if (cache == null || string.IsNullOrEmpty(token.Id)) return;
            if (cache.TryFind(token.Id))
            {
                throw new SecurityTokenReplayDetectedException("The token '" + token.Id + "' was already presented.");
            }
            DateTime expires = token.ValidTo == DateTime.MaxValue ? DateTime.UtcNow + this.Configuration.TokenReplayCacheExpirationPeriod : token.ValidTo.ToUniversalTime() + this.Configuration.MaxClockSkew;
            cache.TryAdd(token.Id, token, expires);
        }
    }
}
