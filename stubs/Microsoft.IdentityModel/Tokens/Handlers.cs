// Stand-in for Windows Identity Foundation 3.5 (Microsoft.IdentityModel): X509SecurityTokenHandler, EncryptedSecurityTokenHandler/EncryptedSecurityToken,
// SessionSecurityTokenHandler/SessionSecurityToken.
namespace Microsoft.IdentityModel.Tokens
{
    using System;
    using System.Collections.ObjectModel;
    using System.IdentityModel.Selectors;
    using System.IdentityModel.Tokens;
    using System.ServiceModel.Security;
    using System.Xml;
    using Microsoft.IdentityModel.Claims;
    using Microsoft.IdentityModel.SecurityTokenService;

    /// <summary>Validates X.509 certificate tokens and turns them into claims (subject name, thumbprint).</summary>
    public class X509SecurityTokenHandler : SecurityTokenHandler
    {
        private const string X509v3 = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-x509-token-profile-1.0#X509v3";

        public X509CertificateValidator CertificateValidator { get; set; }

        public override Type TokenType { get { return typeof(X509SecurityToken); } }

        public override string[] GetTokenTypeIdentifiers()
        {
            return new[] { X509v3 };
        }

        public override bool CanValidateToken { get { return true; } }

        public override ClaimsIdentityCollection ValidateToken(SecurityToken token)
        {
            var x509 = token as X509SecurityToken;
            if (x509 == null) throw new ArgumentException("The token is not an X509SecurityToken.", "token");
            var validator = this.CertificateValidator ?? (this.Configuration == null ? X509CertificateValidator.PeerOrChainTrust : this.Configuration.CertificateValidator);
            validator.Validate(x509.Certificate);
            string issuer = this.Configuration != null && this.Configuration.IssuerNameRegistry != null ? this.Configuration.IssuerNameRegistry.GetIssuerName(token) : null;
            if (string.IsNullOrEmpty(issuer)) issuer = ClaimsIdentity.DefaultIssuer;
            var identity = new ClaimsIdentity("X509");
            identity.Claims.Add(new Claim(ClaimTypes.Name, x509.Certificate.SubjectName.Name, ClaimValueTypes.String, issuer));
            // Only the subject name and thumbprint claims are made here. The WIF handler derives
            // further claims from the certificate, and adds authentication method and instant
            // claims.
            identity.Claims.Add(new Claim("http://schemas.microsoft.com/ws/2008/06/identity/claims/thumbprint", x509.Certificate.Thumbprint, ClaimValueTypes.String, issuer));
            if (this.Configuration != null && this.Configuration.SaveBootstrapTokens) identity.BootstrapToken = token;
            return new ClaimsIdentityCollection(new IClaimsIdentity[] { identity });
        }
    }

    /// <summary>A token to be written encrypted with the given credentials.</summary>
    public class EncryptedSecurityToken : SecurityToken
    {
        public EncryptedSecurityToken(SecurityToken token, EncryptingCredentials encryptingCredentials)
        {
            if (token == null) throw new ArgumentNullException("token");
            if (encryptingCredentials == null) throw new ArgumentNullException("encryptingCredentials");
            this.Token = token;
            this.EncryptingCredentials = encryptingCredentials;
        }

        public EncryptingCredentials EncryptingCredentials { get; private set; }
        public SecurityToken Token { get; private set; }
        public override string Id { get { return this.Token.Id; } }
        public override ReadOnlyCollection<SecurityKey> SecurityKeys { get { return this.Token.SecurityKeys; } }
        public override DateTime ValidFrom { get { return this.Token.ValidFrom; } }
        public override DateTime ValidTo { get { return this.Token.ValidTo; } }
    }

    public class EncryptedSecurityTokenHandler : SecurityTokenHandler
    {
        private const string XmlEncNamespace = "http://www.w3.org/2001/04/xmlenc#";
        private SecurityTokenSerializer keyInfoSerializer;

        public override Type TokenType { get { return typeof(EncryptedSecurityToken); } }

        public override string[] GetTokenTypeIdentifiers()
        {
            return new string[0];
        }

        /// <summary>
        /// CanWriteToken answers true, but this stub overrides neither ReadToken nor WriteToken.
        /// The WIF handler writes the wrapped token as xenc:EncryptedData under its encrypting
        /// credentials and decrypts such data on read.
        /// </summary>
        public override bool CanWriteToken { get { return true; } }

        public override bool CanReadToken(XmlReader reader)
        {
            if (reader == null) throw new ArgumentNullException("reader");
            return reader.IsStartElement("EncryptedData", XmlEncNamespace);
        }

        /// <summary>The serializer for the KeyInfo of the encrypted data; WS-Security's by default.</summary>
        public SecurityTokenSerializer KeyInfoSerializer
        {
            get { return this.keyInfoSerializer ?? (this.keyInfoSerializer = WSSecurityTokenSerializer.DefaultInstance); }
            set { this.keyInfoSerializer = value; }
        }
    }

    /// <summary>A session (single sign-on) token: a principal and its lifetime.</summary>
    public class SessionSecurityToken : SecurityToken
    {
        private string id = "_" + Guid.NewGuid().ToString();
        private readonly DateTime validFrom;
        private readonly DateTime validTo;

        public SessionSecurityToken(IClaimsPrincipal claimsPrincipal)
            : this(claimsPrincipal, SessionSecurityTokenHandler.DefaultTokenLifetime)
        {
        }

        public SessionSecurityToken(IClaimsPrincipal claimsPrincipal, TimeSpan lifetime)
            : this(claimsPrincipal, null, DateTime.UtcNow, DateTime.UtcNow + lifetime)
        {
        }

        public SessionSecurityToken(IClaimsPrincipal claimsPrincipal, string context, DateTime validFrom, DateTime validTo)
            : this(claimsPrincipal, context, validFrom, validTo, null, null)
        {
        }

        internal SessionSecurityToken(IClaimsPrincipal claimsPrincipal, string context, DateTime validFrom, DateTime validTo, string id, System.Xml.UniqueId contextId)
        {
            if (claimsPrincipal == null) throw new ArgumentNullException("claimsPrincipal");
            this.ClaimsPrincipal = claimsPrincipal;
            this.Context = context;
            this.validFrom = validFrom.ToUniversalTime();
            this.validTo = validTo.ToUniversalTime();
            this.ContextId = contextId ?? new System.Xml.UniqueId();
            this.id = id ?? this.id;
        }

        public IClaimsPrincipal ClaimsPrincipal { get; private set; }
        public string Context { get; private set; }
        public System.Xml.UniqueId ContextId { get; private set; }
        public bool IsPersistent { get; set; }
        public override string Id { get { return this.id; } }
        public override ReadOnlyCollection<SecurityKey> SecurityKeys { get { return new ReadOnlyCollection<SecurityKey>(new SecurityKey[0]); } }
        public override DateTime ValidFrom { get { return this.validFrom; } }
        public override DateTime ValidTo { get { return this.validTo; } }
    }

    public class SessionSecurityTokenHandler : SecurityTokenHandler
    {
        public static readonly TimeSpan DefaultTokenLifetime = TimeSpan.FromHours(10);

        public override Type TokenType { get { return typeof(SessionSecurityToken); } }

        public override string[] GetTokenTypeIdentifiers()
        {
            return new[] { "http://docs.oasis-open.org/ws-sx/ws-secureconversation/200512/sct", "http://schemas.xmlsoap.org/ws/2005/02/sc/sct" };
        }

        private const string ScNamespace = "http://docs.oasis-open.org/ws-sx/ws-secureconversation/200512";
        private const string CookieNamespace = "http://schemas.microsoft.com/ws/2006/05/security";
        private const string Purpose = "Microsoft.IdentityModel.Tokens.SessionSecurityToken";

        public override bool CanValidateToken { get { return true; } }

        public override bool CanWriteToken { get { return true; } }

        public override bool CanReadToken(XmlReader reader)
        {
            if (reader == null) throw new ArgumentNullException("reader");
            // Only the WS-SecureConversation 1.3 element is recognized here, though
            // GetTokenTypeIdentifiers also lists the February 2005 identifier. The WIF handler
            // reads both forms.
            return reader.IsStartElement("SecurityContextToken", ScNamespace);
        }

        /// <summary>
        /// Writes a SecurityContextToken whose Cookie holds the principal, context and lifetime, protected (encrypted and signed)
        /// with the machine key.
        /// </summary>
        public override void WriteToken(XmlWriter writer, SecurityToken token)
        {
            if (writer == null) throw new ArgumentNullException("writer");
            var session = token as SessionSecurityToken;
            if (session == null) throw new ArgumentException("The token is not a SessionSecurityToken.", "token");
            byte[] cookie;
            using (var stream = new System.IO.MemoryStream())
            {
                using (var w = new System.IO.BinaryWriter(stream, System.Text.Encoding.UTF8))
                {
                    w.Write(session.Id);
                    w.Write(session.ContextId.ToString());
                    w.Write(session.Context ?? string.Empty);
                    w.Write(session.Context != null);
                    w.Write(session.ValidFrom.ToBinary());
                    w.Write(session.ValidTo.ToBinary());
                    w.Write(session.IsPersistent);
                    w.Write(session.ClaimsPrincipal.Identities.Count);
                    foreach (var identity in session.ClaimsPrincipal.Identities)
                    {
                        w.Write(identity.AuthenticationType ?? string.Empty);
                        w.Write(identity.NameClaimType ?? string.Empty);
                        w.Write(identity.RoleClaimType ?? string.Empty);
                        w.Write(identity.Label ?? string.Empty);
                        w.Write(identity.Claims.Count);
                        foreach (var claim in identity.Claims)
                        {
                            w.Write(claim.ClaimType);
                            w.Write(claim.Value);
                            w.Write(claim.ValueType);
                            w.Write(claim.Issuer);
                            w.Write(claim.OriginalIssuer);
                        }
                    }
                }
                // The cookie bytes are protected with MachineKey.Protect and are not compressed.
                // By default the WIF 3.5 handler runs its cookie transforms instead, deflating the
                // data and protecting it with DPAPI, so cookies from the two cannot be read by
                // each other.
                cookie = System.Web.Security.MachineKey.Protect(stream.ToArray(), Purpose);
            }
            writer.WriteStartElement("sc", "SecurityContextToken", ScNamespace);
            writer.WriteAttributeString("u", "Id", "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd", session.Id);
            writer.WriteElementString("sc", "Identifier", ScNamespace, session.ContextId.ToString());
            writer.WriteStartElement("Cookie", CookieNamespace);
            writer.WriteString(Convert.ToBase64String(cookie));
            writer.WriteEndElement();
            writer.WriteEndElement();
        }

        public override SecurityToken ReadToken(XmlReader reader)
        {
            if (reader == null) throw new ArgumentNullException("reader");
            reader.MoveToContent();
            if (!this.CanReadToken(reader)) throw new XmlException("Expected a SecurityContextToken, found " + reader.Name + ".");
            byte[] cookie = null;
            bool empty = reader.IsEmptyElement;
            reader.ReadStartElement();
            if (!empty)
            {
                while (reader.IsStartElement())
                {
                    if (reader.IsStartElement("Cookie", CookieNamespace)) cookie = Convert.FromBase64String(reader.ReadElementContentAsString());
                    else reader.Skip();
                }
                reader.ReadEndElement();
            }
            if (cookie == null) throw new SecurityTokenException("The session token carries no cookie.");
            byte[] data = System.Web.Security.MachineKey.Unprotect(cookie, Purpose);
            if (data == null) throw new SecurityTokenException("The session token cookie cannot be unprotected.");
            using (var r = new System.IO.BinaryReader(new System.IO.MemoryStream(data), System.Text.Encoding.UTF8))
            {
                string id = r.ReadString();
                string contextId = r.ReadString();
                string context = r.ReadString();
                if (!r.ReadBoolean()) context = null;
                DateTime validFrom = DateTime.FromBinary(r.ReadInt64());
                DateTime validTo = DateTime.FromBinary(r.ReadInt64());
                bool persistent = r.ReadBoolean();
                var identities = new ClaimsIdentityCollection();
                int identityCount = r.ReadInt32();
                for (int i = 0; i < identityCount; i++)
                {
                    string authenticationType = r.ReadString();
                    var identity = new ClaimsIdentity(string.IsNullOrEmpty(authenticationType) ? null : authenticationType);
                    identity.NameClaimType = r.ReadString();
                    identity.RoleClaimType = r.ReadString();
                    string label = r.ReadString();
                    identity.Label = label.Length == 0 ? null : label;
                    int claimCount = r.ReadInt32();
                    for (int c = 0; c < claimCount; c++)
                    {
                        identity.Claims.Add(new Claim(r.ReadString(), r.ReadString(), r.ReadString(), r.ReadString(), r.ReadString()));
                    }
                    identities.Add(identity);
                }
                return new SessionSecurityToken(new ClaimsPrincipal(identities), context, validFrom, validTo, id, new UniqueId(contextId)) { IsPersistent = persistent };
            }
        }

        /// <summary>A session token for the descriptor's subject over the descriptor's lifetime.</summary>
        public override SecurityToken CreateToken(SecurityTokenDescriptor tokenDescriptor)
        {
            if (tokenDescriptor == null) throw new ArgumentNullException("tokenDescriptor");
            if (tokenDescriptor.Subject == null) throw new ArgumentException("The descriptor has no subject.", "tokenDescriptor");
            DateTime from = tokenDescriptor.Lifetime != null && tokenDescriptor.Lifetime.Created.HasValue ? tokenDescriptor.Lifetime.Created.Value : DateTime.UtcNow;
            DateTime to = tokenDescriptor.Lifetime != null && tokenDescriptor.Lifetime.Expires.HasValue ? tokenDescriptor.Lifetime.Expires.Value : from + DefaultTokenLifetime;
            return new SessionSecurityToken(new ClaimsPrincipal(new IClaimsIdentity[] { tokenDescriptor.Subject }), null, from, to);
        }

        public override SecurityKeyIdentifierClause CreateSecurityTokenReference(SecurityToken token, bool attached)
        {
            if (token == null) throw new ArgumentNullException("token");
            return new LocalIdKeyIdentifierClause(token.Id);
        }

        /// <summary>Checks the lifetime and hands out the token's identities.</summary>
        public override ClaimsIdentityCollection ValidateToken(SecurityToken token)
        {
            var session = token as SessionSecurityToken;
            if (session == null) throw new ArgumentException("The token is not a SessionSecurityToken.", "token");
            DateTime now = DateTime.UtcNow;
            TimeSpan skew = this.Configuration == null ? SecurityTokenHandlerConfiguration.DefaultMaxClockSkew : this.Configuration.MaxClockSkew;
            if (session.ValidTo + skew < now) throw new SecurityTokenExpiredException("The session token has expired.");
            if (session.ValidFrom - skew > now) throw new SecurityTokenNotYetValidException("The session token is not yet valid.");
            return session.ClaimsPrincipal.Identities;
        }
    }
}
