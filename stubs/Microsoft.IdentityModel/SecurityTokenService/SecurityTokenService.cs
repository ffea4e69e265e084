// Stand-in for Windows Identity Foundation 3.5 (Microsoft.IdentityModel): SecurityTokenService, the issuing pipeline
// Issue -> ValidateRequest -> GetScope -> CreateSecurityTokenDescriptor -> GetTokenLifetime -> GetOutputClaimsIdentity -> token handler -> GetResponse.
namespace Microsoft.IdentityModel.SecurityTokenService
{
    using System;
    using System.IdentityModel.Tokens;
    using Microsoft.IdentityModel.Claims;
    using Microsoft.IdentityModel.Configuration;
    using Microsoft.IdentityModel.Protocols.WSTrust;
    using Microsoft.IdentityModel.Threading;
    using Microsoft.IdentityModel.Tokens;

    public abstract class SecurityTokenService
    {
        private readonly SecurityTokenServiceConfiguration configuration;

        protected SecurityTokenService(SecurityTokenServiceConfiguration securityTokenServiceConfiguration)
        {
            if (securityTokenServiceConfiguration == null) throw new ArgumentNullException("securityTokenServiceConfiguration");
            this.configuration = securityTokenServiceConfiguration;
        }

        public SecurityTokenServiceConfiguration SecurityTokenServiceConfiguration { get { return this.configuration; } }

        public IClaimsPrincipal Principal { get; set; }
        public RequestSecurityToken Request { get; set; }
        public Scope Scope { get; set; }
        protected SecurityTokenDescriptor SecurityTokenDescriptor { get; set; }

        public virtual RequestSecurityTokenResponse Issue(IClaimsPrincipal principal, RequestSecurityToken request)
        {
            if (request == null) throw new ArgumentNullException("request");
            this.Principal = principal;
            this.Request = request;

            this.ValidateRequest(request);
            Scope scope = this.GetScope(principal, request);
            if (scope == null) throw new InvalidOperationException("GetScope returned no scope.");
            this.Scope = scope;

            SecurityTokenDescriptor descriptor = this.CreateSecurityTokenDescriptor(request, scope);
            if (descriptor == null) throw new InvalidOperationException("CreateSecurityTokenDescriptor returned no descriptor.");
            this.SecurityTokenDescriptor = descriptor;

            string tokenType = string.IsNullOrEmpty(request.TokenType) ? this.configuration.DefaultTokenType : request.TokenType;
            SecurityTokenHandler handler = this.configuration.SecurityTokenHandlers[tokenType];
            if (handler == null || !handler.CanWriteToken) throw new UnsupportedTokenTypeBadRequestException(tokenType);

            descriptor.TokenIssuerName = this.GetValidIssuerName();
            descriptor.TokenType = tokenType;
            descriptor.Lifetime = this.GetTokenLifetime(request.Lifetime);
            descriptor.Proof = this.GetProofToken(request, scope);
            descriptor.Subject = this.GetOutputClaimsIdentity(principal, request, scope);

            SecurityToken token = handler.CreateToken(descriptor);
            descriptor.Token = token;
            descriptor.AttachedReference = handler.CreateSecurityTokenReference(token, true);
            descriptor.UnattachedReference = handler.CreateSecurityTokenReference(token, false);

            return this.GetResponse(request, descriptor);
        }

        public virtual IAsyncResult BeginIssue(IClaimsPrincipal principal, RequestSecurityToken request, AsyncCallback callback, object state)
        {
            return this.Run(() => this.Issue(principal, request), callback, state);
        }

        public virtual RequestSecurityTokenResponse EndIssue(IAsyncResult result)
        {
            return TypedAsyncResult<RequestSecurityTokenResponse>.End(result);
        }

        public virtual RequestSecurityTokenResponse Cancel(IClaimsPrincipal principal, RequestSecurityToken request)
        {
            throw new InvalidRequestException("The token service does not support the Cancel request.");
        }

        public virtual IAsyncResult BeginCancel(IClaimsPrincipal principal, RequestSecurityToken request, AsyncCallback callback, object state)
        {
            return this.Run(() => this.Cancel(principal, request), callback, state);
        }

        public virtual RequestSecurityTokenResponse EndCancel(IAsyncResult result)
        {
            return TypedAsyncResult<RequestSecurityTokenResponse>.End(result);
        }

        public virtual RequestSecurityTokenResponse Renew(IClaimsPrincipal principal, RequestSecurityToken request)
        {
            throw new InvalidRequestException("The token service does not support the Renew request.");
        }

        public virtual IAsyncResult BeginRenew(IClaimsPrincipal principal, RequestSecurityToken request, AsyncCallback callback, object state)
        {
            return this.Run(() => this.Renew(principal, request), callback, state);
        }

        public virtual RequestSecurityTokenResponse EndRenew(IAsyncResult result)
        {
            return TypedAsyncResult<RequestSecurityTokenResponse>.End(result);
        }

        public virtual RequestSecurityTokenResponse Validate(IClaimsPrincipal principal, RequestSecurityToken request)
        {
            throw new InvalidRequestException("The token service does not support the Validate request.");
        }

        public virtual IAsyncResult BeginValidate(IClaimsPrincipal principal, RequestSecurityToken request, AsyncCallback callback, object state)
        {
            return this.Run(() => this.Validate(principal, request), callback, state);
        }

        public virtual RequestSecurityTokenResponse EndValidate(IAsyncResult result)
        {
            return TypedAsyncResult<RequestSecurityTokenResponse>.End(result);
        }

        protected abstract Scope GetScope(IClaimsPrincipal principal, RequestSecurityToken request);

        protected abstract IClaimsIdentity GetOutputClaimsIdentity(IClaimsPrincipal principal, RequestSecurityToken request, Scope scope);

        /// <summary>Refuses anything but an issue request for a known token type and key type.</summary>
        protected virtual void ValidateRequest(RequestSecurityToken request)
        {
            if (request == null) throw new InvalidRequestException("The request is missing.");
            if (request.RequestType != null && request.RequestType != RequestTypes.Issue)
            {
                throw new InvalidRequestException("The request type '" + request.RequestType + "' is not supported.");
            }
            if (request.KeyType != null && request.KeyType != KeyTypes.Bearer && request.KeyType != KeyTypes.Symmetric)
            {
                throw new InvalidRequestException("The key type '" + request.KeyType + "' is not supported.");
            }
            if (request.KeyType == KeyTypes.Bearer && request.KeySizeInBits.HasValue && request.KeySizeInBits.Value != 0)
            {
                throw new InvalidRequestException("A bearer key type takes no key size.");
            }
            string tokenType = string.IsNullOrEmpty(request.TokenType) ? this.configuration.DefaultTokenType : request.TokenType;
            if (this.configuration.SecurityTokenHandlers[tokenType] == null)
            {
                throw new UnsupportedTokenTypeBadRequestException(tokenType);
            }
        }

        protected virtual SecurityTokenDescriptor CreateSecurityTokenDescriptor(RequestSecurityToken request, Scope scope)
        {
            if (request == null) throw new ArgumentNullException("request");
            if (scope == null) throw new ArgumentNullException("scope");
            return new SecurityTokenDescriptor
            {
                AppliesToAddress = scope.AppliesToAddress,
                ReplyToAddress = scope.ReplyToAddress,
                SigningCredentials = scope.SigningCredentials ?? this.configuration.SigningCredentials,
                EncryptingCredentials = scope.TokenEncryptionRequired ? scope.EncryptingCredentials : null,
            };
        }

        /// <summary>Created defaults to now; expiry to created plus the default lifetime, capped by the maximum lifetime.</summary>
        protected virtual Lifetime GetTokenLifetime(Lifetime requestLifetime)
        {
            DateTime created = requestLifetime != null && requestLifetime.Created.HasValue ? requestLifetime.Created.Value : DateTime.UtcNow;
            DateTime expires = requestLifetime != null && requestLifetime.Expires.HasValue ? requestLifetime.Expires.Value : created + this.configuration.DefaultTokenLifetime;
            if (expires - created > this.configuration.MaximumTokenLifetime)
            {
                expires = created + this.configuration.MaximumTokenLifetime;
            }
            return new Lifetime(created, expires);
        }

        /// <summary>Bearer requests get no proof key; symmetric ones a random key of the requested size.</summary>
        protected virtual ProofDescriptor GetProofToken(RequestSecurityToken request, Scope scope)
        {
            if (request.KeyType == null || request.KeyType == KeyTypes.Bearer) return null;
            int size = request.KeySizeInBits.HasValue && request.KeySizeInBits.Value > 0 ? request.KeySizeInBits.Value : this.configuration.DefaultSymmetricKeySizeInBits;
            return new SymmetricProofDescriptor(size);
        }

        protected virtual string GetValidIssuerName()
        {
            if (string.IsNullOrEmpty(this.configuration.TokenIssuerName)) throw new InvalidOperationException("The configuration names no token issuer.");
            return this.configuration.TokenIssuerName;
        }

        protected virtual RequestSecurityTokenResponse GetResponse(RequestSecurityToken request, SecurityTokenDescriptor tokenDescriptor)
        {
            if (tokenDescriptor == null) return null;
            var response = new RequestSecurityTokenResponse(request);
            tokenDescriptor.ApplyTo(response);
            if (request.ReplyTo != null) response.ReplyTo = tokenDescriptor.ReplyToAddress;
            if (!string.IsNullOrEmpty(tokenDescriptor.AppliesToAddress)) response.AppliesTo = new System.ServiceModel.EndpointAddress(tokenDescriptor.AppliesToAddress);
            return response;
        }

        private IAsyncResult Run(Func<RequestSecurityTokenResponse> operation, AsyncCallback callback, object state)
        {
            var result = new TypedAsyncResult<RequestSecurityTokenResponse>(callback, state);
            RequestSecurityTokenResponse response;
            try
            {
                response = operation();
            }
            catch (Exception e)
            {
                result.Complete(null, true, e);
                return result;
            }
            result.Complete(response, true);
            return result;
        }
    }
}
