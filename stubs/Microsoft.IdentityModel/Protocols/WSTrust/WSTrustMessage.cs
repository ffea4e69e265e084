// Stand-in for Windows Identity Foundation 3.5 (Microsoft.IdentityModel): the WS-Trust message model (WSTrustMessage, RequestSecurityToken, RequestSecurityTokenResponse and their parts).
namespace Microsoft.IdentityModel.Protocols.WSTrust
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.IdentityModel.Tokens;
    using System.ServiceModel;
    using Microsoft.IdentityModel.Tokens;

    public abstract class OpenObject
    {
        private readonly Dictionary<string, object> properties = new Dictionary<string, object>();

        public Dictionary<string, object> Properties { get { return this.properties; } }
    }

    public abstract class WSTrustMessage : OpenObject
    {
        public bool AllowPostdating { get; set; }
        public EndpointAddress AppliesTo { get; set; }
        public string AuthenticationType { get; set; }
        public BinaryExchange BinaryExchange { get; set; }
        public string CanonicalizationAlgorithm { get; set; }
        public string ComputedKeyAlgorithm { get; set; }
        public string Context { get; set; }
        public string EncryptionAlgorithm { get; set; }
        public string EncryptWith { get; set; }
        public Entropy Entropy { get; set; }
        public int? KeySizeInBits { get; set; }
        public string KeyType { get; set; }
        public string KeyWrapAlgorithm { get; set; }
        public Lifetime Lifetime { get; set; }
        public string ReplyTo { get; set; }
        public string RequestType { get; set; }
        public string SignatureAlgorithm { get; set; }
        public string SignWith { get; set; }
        public string TokenType { get; set; }
        public UseKey UseKey { get; set; }
    }

    public class RequestSecurityToken : WSTrustMessage
    {
        private readonly RequestClaimCollection claims = new RequestClaimCollection();

        public RequestSecurityToken()
        {
        }

        public RequestSecurityToken(string requestType)
        {
            this.RequestType = requestType;
        }

        public RequestSecurityToken(string requestType, string keyType)
        {
            this.RequestType = requestType;
            this.KeyType = keyType;
        }

        public SecurityTokenElement ActAs { get; set; }
        public AdditionalContext AdditionalContext { get; set; }
        public SecurityTokenElement CancelTarget { get; set; }
        public RequestClaimCollection Claims { get { return this.claims; } }
        public bool? Delegatable { get; set; }
        public EndpointAddress DelegateTo { get; set; }
        public SecurityTokenElement Encryption { get; set; }
        public bool? Forwardable { get; set; }
        public EndpointAddress Issuer { get; set; }
        public SecurityTokenElement OnBehalfOf { get; set; }
        public Participants Participants { get; set; }
        public SecurityTokenElement ProofEncryption { get; set; }
        public Renewing Renewing { get; set; }
        public SecurityTokenElement RenewTarget { get; set; }
        public RequestSecurityToken SecondaryParameters { get; set; }
        public SecurityTokenElement ValidateTarget { get; set; }
    }

    public class RequestSecurityTokenResponse : WSTrustMessage
    {
        public RequestSecurityTokenResponse()
        {
            this.IsFinal = true;
        }

        /// <summary>Answers a request: takes over its context, request type, key type, token type and key size.</summary>
        public RequestSecurityTokenResponse(WSTrustMessage message)
            : this()
        {
            if (message == null) throw new ArgumentNullException("message");
            this.Context = message.Context;
            this.RequestType = message.RequestType;
            this.KeyType = message.KeyType;
            this.TokenType = message.TokenType;
            this.KeySizeInBits = message.KeySizeInBits;
        }

        public bool IsFinal { get; set; }
        public RequestedProofToken RequestedProofToken { get; set; }
        public RequestedSecurityToken RequestedSecurityToken { get; set; }
        public SecurityKeyIdentifierClause RequestedAttachedReference { get; set; }
        public SecurityKeyIdentifierClause RequestedUnattachedReference { get; set; }
        public bool RequestedTokenCancelled { get; set; }
        public Status Status { get; set; }
    }

    public class Lifetime
    {
        public Lifetime(DateTime created, DateTime expires)
            : this((DateTime?)created, (DateTime?)expires)
        {
        }

        public Lifetime(DateTime? created, DateTime? expires)
        {
            if (created != null && expires != null && expires.Value <= created.Value)
            {
                throw new ArgumentException("The expiry time must be later than the creation time.");
            }
            this.Created = created == null ? (DateTime?)null : created.Value.ToUniversalTime();
            this.Expires = expires == null ? (DateTime?)null : expires.Value.ToUniversalTime();
        }

        public DateTime? Created { get; set; }
        public DateTime? Expires { get; set; }
    }

    public class RequestClaim
    {
        public RequestClaim(string claimType)
            : this(claimType, false)
        {
        }

        public RequestClaim(string claimType, bool isOptional)
            : this(claimType, isOptional, null)
        {
        }

        public RequestClaim(string claimType, bool isOptional, string value)
        {
            if (string.IsNullOrEmpty(claimType)) throw new ArgumentNullException("claimType");
            this.ClaimType = claimType;
            this.IsOptional = isOptional;
            this.Value = value;
        }

        public string ClaimType { get; private set; }
        public bool IsOptional { get; set; }
        public string Value { get; set; }
    }

    public class RequestClaimCollection : Collection<RequestClaim>
    {
        public string Dialect { get; set; }
    }

    public class BinaryExchange
    {
        public BinaryExchange(byte[] binaryData, Uri valueType)
            : this(binaryData, valueType, new Uri("http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-soap-message-security-1.0#Base64Binary"))
        {
        }

        public BinaryExchange(byte[] binaryData, Uri valueType, Uri encodingType)
        {
            if (binaryData == null) throw new ArgumentNullException("binaryData");
            if (valueType == null) throw new ArgumentNullException("valueType");
            this.BinaryData = binaryData;
            this.ValueType = valueType;
            this.EncodingType = encodingType;
        }

        public byte[] BinaryData { get; private set; }
        public Uri ValueType { get; private set; }
        public Uri EncodingType { get; private set; }
    }

    public class ProtectedKey
    {
        public ProtectedKey(byte[] secret)
        {
            this.Secret = secret;
        }

        public ProtectedKey(byte[] secret, Microsoft.IdentityModel.SecurityTokenService.EncryptingCredentials wrappingCredentials)
        {
            this.Secret = secret;
            this.WrappingCredentials = wrappingCredentials;
        }

        public byte[] GetKeyBytes()
        {
            return this.Secret;
        }

        public byte[] Secret { get; private set; }
        public Microsoft.IdentityModel.SecurityTokenService.EncryptingCredentials WrappingCredentials { get; private set; }
    }

    public class Entropy : ProtectedKey
    {
        public Entropy(byte[] secret)
            : base(secret)
        {
        }

        public Entropy(byte[] secret, Microsoft.IdentityModel.SecurityTokenService.EncryptingCredentials wrappingCredentials)
            : base(secret, wrappingCredentials)
        {
        }
    }

    public class RequestedProofToken
    {
        public RequestedProofToken(string computedKeyAlgorithm)
        {
            this.ComputedKeyAlgorithm = computedKeyAlgorithm;
        }

        public RequestedProofToken(byte[] secret)
        {
            this.ProtectedKey = new ProtectedKey(secret);
        }

        public RequestedProofToken(ProtectedKey protectedKey)
        {
            this.ProtectedKey = protectedKey;
        }

        public string ComputedKeyAlgorithm { get; private set; }
        public ProtectedKey ProtectedKey { get; private set; }
    }

    public class RequestedSecurityToken
    {
        public RequestedSecurityToken(SecurityToken token)
        {
            if (token == null) throw new ArgumentNullException("token");
            this.SecurityToken = token;
        }

        public RequestedSecurityToken(System.Xml.XmlElement tokenAsXml)
        {
            if (tokenAsXml == null) throw new ArgumentNullException("tokenAsXml");
            this.SecurityTokenXml = tokenAsXml;
        }

        public SecurityToken SecurityToken { get; private set; }
        public System.Xml.XmlElement SecurityTokenXml { get; private set; }
    }

    public class UseKey
    {
        public UseKey(SecurityKeyIdentifier ski)
        {
            this.SecurityKeyIdentifier = ski;
        }

        public UseKey(SecurityToken token)
        {
            this.Token = token;
        }

        public SecurityKeyIdentifier SecurityKeyIdentifier { get; private set; }
        public SecurityToken Token { get; private set; }
    }

    public class Renewing
    {
        public bool AllowRenewal { get; set; }
        public bool OkForRenewalAfterExpiration { get; set; }
    }

    public class Participants
    {
        private readonly List<EndpointAddress> participant = new List<EndpointAddress>();

        public EndpointAddress Primary { get; set; }
        public List<EndpointAddress> Participant { get { return this.participant; } }
    }

    public class ContextItem
    {
        public ContextItem(Uri name)
            : this(name, null)
        {
        }

        public ContextItem(Uri name, string value)
            : this(name, value, null)
        {
        }

        public ContextItem(Uri name, string value, Uri scope)
        {
            if (name == null) throw new ArgumentNullException("name");
            this.Name = name;
            this.Value = value;
            this.Scope = scope;
        }

        public Uri Name { get; set; }
        public Uri Scope { get; set; }
        public string Value { get; set; }
    }

    public class AdditionalContext
    {
        private readonly List<ContextItem> items = new List<ContextItem>();

        public AdditionalContext()
        {
        }

        public AdditionalContext(IEnumerable<ContextItem> items)
        {
            this.items.AddRange(items);
        }

        public IList<ContextItem> Items { get { return this.items; } }
    }

    public class Status
    {
        public Status(string code, string reason)
        {
            if (string.IsNullOrEmpty(code)) throw new ArgumentNullException("code");
            this.Code = code;
            this.Reason = reason;
        }

        public string Code { get; set; }
        public string Reason { get; set; }
    }

    public static class RequestTypes
    {
        public const string Issue = "http://schemas.microsoft.com/idfx/requesttype/issue";
        public const string Cancel = "http://schemas.microsoft.com/idfx/requesttype/cancel";
        public const string Renew = "http://schemas.microsoft.com/idfx/requesttype/renew";
        public const string Validate = "http://schemas.microsoft.com/idfx/requesttype/validate";
    }

    public static class KeyTypes
    {
        public const string Symmetric = "http://schemas.microsoft.com/idfx/keytype/symmetric";
        public const string Asymmetric = "http://schemas.microsoft.com/idfx/keytype/asymmetric";
        public const string Bearer = "http://schemas.microsoft.com/idfx/keytype/bearer";
    }

    public static class WSTrust13Constants
    {
        public const string NamespaceURI = "http://docs.oasis-open.org/ws-sx/ws-trust/200512";
        public const string Namespace = NamespaceURI;
        public const string Prefix = "trust";
    }

    public static class WSTrustFeb2005Constants
    {
        public const string NamespaceURI = "http://schemas.xmlsoap.org/ws/2005/02/trust";
        public const string Prefix = "t";
    }
}
