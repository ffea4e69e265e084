// Stand-in for Windows Identity Foundation 3.5 (Microsoft.IdentityModel): SecurityTokenHandlerCollection, SecurityTokenHandlerCollectionManager, SecurityTokenHandlerConfiguration.
namespace Microsoft.IdentityModel.Tokens
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.IdentityModel.Selectors;
    using System.IdentityModel.Tokens;
    using System.ServiceModel.Security;
    using System.Xml;
    using Microsoft.IdentityModel.Claims;

    public class SecurityTokenHandlerCollection : Collection<SecurityTokenHandler>
    {
        private readonly Dictionary<string, SecurityTokenHandler> byIdentifier = new Dictionary<string, SecurityTokenHandler>();
        private readonly Dictionary<Type, SecurityTokenHandler> byType = new Dictionary<Type, SecurityTokenHandler>();

        public SecurityTokenHandlerCollection()
            : this(new SecurityTokenHandlerConfiguration())
        {
        }

        public SecurityTokenHandlerCollection(SecurityTokenHandlerConfiguration configuration)
        {
            if (configuration == null) throw new ArgumentNullException("configuration");
            this.Configuration = configuration;
        }

        public SecurityTokenHandlerCollection(IEnumerable<SecurityTokenHandler> handlers)
            : this(handlers, new SecurityTokenHandlerConfiguration())
        {
        }

        public SecurityTokenHandlerCollection(IEnumerable<SecurityTokenHandler> handlers, SecurityTokenHandlerConfiguration configuration)
            : this(configuration)
        {
            foreach (var h in handlers) this.Add(h);
        }

        public SecurityTokenHandlerConfiguration Configuration { get; private set; }

        /// <summary>A collection with the handlers for the token kinds a service reads without configuration.</summary>
        public static SecurityTokenHandlerCollection CreateDefaultSecurityTokenHandlerCollection()
        {
            return CreateDefaultSecurityTokenHandlerCollection(new SecurityTokenHandlerConfiguration());
        }

        public static SecurityTokenHandlerCollection CreateDefaultSecurityTokenHandlerCollection(SecurityTokenHandlerConfiguration configuration)
        {
            // Only these five handlers are added; WIF's default collection also holds further
            // handlers, such as the Kerberos, RSA and Windows user name ones.
            var c = new SecurityTokenHandlerCollection(configuration);
            c.Add(new Saml11.Saml11SecurityTokenHandler());
            c.Add(new Saml2.Saml2SecurityTokenHandler());
            c.Add(new SessionSecurityTokenHandler());
            c.Add(new X509SecurityTokenHandler());
            c.Add(new EncryptedSecurityTokenHandler());
            return c;
        }

        public SecurityTokenHandler this[string tokenTypeIdentifier]
        {
            get
            {
                SecurityTokenHandler h;
                return tokenTypeIdentifier != null && this.byIdentifier.TryGetValue(tokenTypeIdentifier, out h) ? h : null;
            }
        }

        /// <summary>The handler for the token type, or else for its nearest base type.</summary>
        public SecurityTokenHandler this[Type tokenType]
        {
            get
            {
                for (Type t = tokenType; t != null; t = t.BaseType)
                {
                    SecurityTokenHandler h;
                    if (this.byType.TryGetValue(t, out h)) return h;
                }
                return null;
            }
        }

        public SecurityTokenHandler this[SecurityToken token]
        {
            get { return token == null ? null : this[token.GetType()]; }
        }

        /// <summary>Adds the handler, first removing any handler for the same token type.</summary>
        public void AddOrReplace(SecurityTokenHandler handler)
        {
            if (handler == null) throw new ArgumentNullException("handler");
            var existing = this[handler.TokenType];
            if (existing != null) this.Remove(existing);
            this.Add(handler);
        }

        public bool CanReadToken(XmlReader reader)
        {
            foreach (var h in this) if (h.CanReadToken(reader)) return true;
            return false;
        }

        public bool CanWriteToken(SecurityToken token)
        {
            var h = this[token];
            return h != null && h.CanWriteToken;
        }

        public SecurityToken ReadToken(XmlReader reader)
        {
            if (reader == null) throw new ArgumentNullException("reader");
            reader.MoveToContent();
            foreach (var h in this)
            {
                if (h.CanReadToken(reader)) return h.ReadToken(reader);
            }
            throw new SecurityTokenException(string.Format("No token handler can read the element '{0}' ('{1}').", reader.LocalName, reader.NamespaceURI));
        }

        public void WriteToken(XmlWriter writer, SecurityToken token)
        {
            if (writer == null) throw new ArgumentNullException("writer");
            if (token == null) throw new ArgumentNullException("token");
            var h = this[token];
            if (h == null || !h.CanWriteToken) throw new SecurityTokenException("No token handler can write a token of type " + token.GetType() + ".");
            h.WriteToken(writer, token);
        }

        public SecurityToken CreateToken(SecurityTokenDescriptor tokenDescriptor)
        {
            if (tokenDescriptor == null) throw new ArgumentNullException("tokenDescriptor");
            var h = this[tokenDescriptor.TokenType];
            if (h == null) throw new NotSupportedException("No token handler for token type '" + tokenDescriptor.TokenType + "'.");
            return h.CreateToken(tokenDescriptor);
        }

        public ClaimsIdentityCollection ValidateToken(SecurityToken token)
        {
            if (token == null) throw new ArgumentNullException("token");
            var h = this[token];
            if (h == null || !h.CanValidateToken) throw new SecurityTokenException("No token handler can validate a token of type " + token.GetType() + ".");
            return h.ValidateToken(token);
        }

        protected override void InsertItem(int index, SecurityTokenHandler item)
        {
            this.Register(item);
            base.InsertItem(index, item);
        }

        protected override void SetItem(int index, SecurityTokenHandler item)
        {
            this.Unregister(this[index]);
            this.Register(item);
            base.SetItem(index, item);
        }

        protected override void RemoveItem(int index)
        {
            this.Unregister(this[index]);
            base.RemoveItem(index);
        }

        protected override void ClearItems()
        {
            foreach (var h in this) h.ContainingCollection = null;
            this.byIdentifier.Clear();
            this.byType.Clear();
            base.ClearItems();
        }

        private void Register(SecurityTokenHandler item)
        {
            if (item == null) throw new ArgumentNullException("item");
            if (item.TokenType != null)
            {
                if (this.byType.ContainsKey(item.TokenType)) throw new InvalidOperationException("A handler for token type " + item.TokenType + " is already registered.");
                this.byType.Add(item.TokenType, item);
            }
            foreach (var id in item.GetTokenTypeIdentifiers() ?? new string[0])
            {
                this.byIdentifier[id] = item;
            }
            item.ContainingCollection = this;
        }

        private void Unregister(SecurityTokenHandler item)
        {
            if (item.TokenType != null) this.byType.Remove(item.TokenType);
            foreach (var id in item.GetTokenTypeIdentifiers() ?? new string[0])
            {
                SecurityTokenHandler h;
                if (this.byIdentifier.TryGetValue(id, out h) && h == item) this.byIdentifier.Remove(id);
            }
            item.ContainingCollection = null;
        }
    }

    public class SecurityTokenHandlerCollectionManager : Dictionary<string, SecurityTokenHandlerCollection>
    {
        public static class Usage
        {
            public const string Default = "";
            public const string ActAs = "ActAs";
            public const string OnBehalfOf = "OnBehalfOf";
        }

        public static SecurityTokenHandlerCollectionManager CreateDefaultSecurityTokenHandlerCollectionManager()
        {
            var m = new SecurityTokenHandlerCollectionManager();
            m[Usage.Default] = SecurityTokenHandlerCollection.CreateDefaultSecurityTokenHandlerCollection();
            return m;
        }
    }

    public class SecurityTokenHandlerConfiguration
    {
        public static readonly TimeSpan DefaultMaxClockSkew = TimeSpan.FromMinutes(5);
        public static readonly TimeSpan DefaultTokenReplayCacheExpirationPeriod = TimeSpan.MaxValue;

        public SecurityTokenHandlerConfiguration()
        {
            this.AudienceRestriction = new AudienceRestriction();
            this.CertificateValidator = X509CertificateValidator.PeerOrChainTrust;
            this.IssuerNameRegistry = new ConfigurationBasedIssuerNameRegistry();
            // As WIF: resolves the certificate a signature carries; whether it is trusted is the issuer name registry's call.
            this.IssuerTokenResolver = new IssuerTokenResolver();
            this.ServiceTokenResolver = EmptySecurityTokenResolver.Instance;
            this.MaxClockSkew = DefaultMaxClockSkew;
            this.TokenReplayCache = new TokenReplayCache();
            this.TokenReplayCacheExpirationPeriod = DefaultTokenReplayCacheExpirationPeriod;
        }

        public AudienceRestriction AudienceRestriction { get; set; }
        public X509CertificateValidator CertificateValidator { get; set; }
        public bool DetectReplayedTokens { get; set; }
        public IssuerNameRegistry IssuerNameRegistry { get; set; }
        public SecurityTokenResolver IssuerTokenResolver { get; set; }
        public TimeSpan MaxClockSkew { get; set; }
        public bool SaveBootstrapTokens { get; set; }
        public SecurityTokenResolver ServiceTokenResolver { get; set; }
        public TokenReplayCache TokenReplayCache { get; set; }
        public TimeSpan TokenReplayCacheExpirationPeriod { get; set; }
    }

    public class AudienceRestriction
    {
        private readonly List<Uri> allowedAudienceUris = new List<Uri>();

        public AudienceRestriction()
            : this(AudienceUriMode.Always)
        {
        }

        public AudienceRestriction(AudienceUriMode audienceMode)
        {
            this.AudienceMode = audienceMode;
        }

        public AudienceUriMode AudienceMode { get; set; }

        public IList<Uri> AllowedAudienceUris { get { return this.allowedAudienceUris; } }
    }

    /// <summary>Resolves nothing: the default until a service sets its own resolvers.</summary>
    internal sealed class EmptySecurityTokenResolver : SecurityTokenResolver
    {
        public static readonly EmptySecurityTokenResolver Instance = new EmptySecurityTokenResolver();

        protected override bool TryResolveSecurityKeyCore(SecurityKeyIdentifierClause keyIdentifierClause, out SecurityKey key)
        {
            key = null;
            return false;
        }

        protected override bool TryResolveTokenCore(SecurityKeyIdentifier keyIdentifier, out SecurityToken token)
        {
            token = null;
            return false;
        }

        protected override bool TryResolveTokenCore(SecurityKeyIdentifierClause keyIdentifierClause, out SecurityToken token)
        {
            token = null;
            return false;
        }
    }
}
