// Stand-in for Windows Identity Foundation 3.5 (Microsoft.IdentityModel): SecurityTokenDescriptor, AuthenticationInformation.
namespace Microsoft.IdentityModel.Tokens
{
    using System;
    using System.Collections.Generic;
    using System.IdentityModel.Tokens;
    using Microsoft.IdentityModel.Claims;
    using Microsoft.IdentityModel.Protocols.WSTrust;
    using Microsoft.IdentityModel.SecurityTokenService;

    public class SecurityTokenDescriptor
    {
        private readonly Dictionary<string, object> properties = new Dictionary<string, object>();

        public string AppliesToAddress { get; set; }
        public SecurityKeyIdentifierClause AttachedReference { get; set; }
        public AuthenticationInformation AuthenticationInfo { get; set; }
        public EncryptingCredentials EncryptingCredentials { get; set; }
        public Lifetime Lifetime { get; set; }
        public ProofDescriptor Proof { get; set; }
        public Dictionary<string, object> Properties { get { return this.properties; } }
        public string ReplyToAddress { get; set; }
        public SigningCredentials SigningCredentials { get; set; }
        public IClaimsIdentity Subject { get; set; }
        public SecurityToken Token { get; set; }
        public string TokenIssuerName { get; set; }
        public string TokenType { get; set; }
        public SecurityKeyIdentifierClause UnattachedReference { get; set; }

        /// <summary>Copies the issued token, its references, type, lifetime and proof into a response.</summary>
        public virtual void ApplyTo(RequestSecurityTokenResponse response)
        {
            if (response == null) throw new ArgumentNullException("response");
            if (this.Token != null) response.RequestedSecurityToken = new RequestedSecurityToken(this.Token);
            response.RequestedAttachedReference = this.AttachedReference;
            response.RequestedUnattachedReference = this.UnattachedReference;
            if (!string.IsNullOrEmpty(this.TokenType)) response.TokenType = this.TokenType;
            if (this.Lifetime != null) response.Lifetime = this.Lifetime;
            if (this.Proof != null) this.Proof.ApplyTo(response);
        }
    }

    public class AuthenticationInformation
    {
        public string Address { get; set; }
        public string DnsName { get; set; }
        public DateTime? NotOnOrAfter { get; set; }
        public string Session { get; set; }
    }
}
