/*
 * Implements a WS-Trust security token service that can answer an issue request either with a
 * normal token or with an interactive challenge the caller must answer first. Issue asks
 * GetInteractiveChallenge whether a challenge is due. If one is, Issue validates the request,
 * builds the scope and returns a response carrying the challenge; otherwise it defers to the base
 * pipeline, which calls back into GetScope, CreateSecurityTokenDescriptor, GetTokenLifetime,
 * GetOutputClaimsIdentity and GetResponse. Answers to a challenge come back through
 * ChallengeResponse or the Begin/End pair, which copy the response context into a new reply.
 * GetTokenLifetime reads the Scope stored on the instance during the issue call.
 */
using System.Security.Cryptography.X509Certificates;

namespace Solmeren.IdentityModel.Service.SecurityTokenService
{
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.Diagnostics.Contracts;
    using System.IdentityModel;
    using System.IdentityModel.Selectors;
    using System.IdentityModel.Tokens;
    using System.IO;
    using System.Linq;
    using System.ServiceModel;
    using Solmeren.IdentityModel.Configuration;
    using Solmeren.IdentityModel.Extensions;
    using Solmeren.IdentityModel.Protocols;
    using Solmeren.IdentityModel.Protocols.WSSecureConversation;
    using Solmeren.IdentityModel.Protocols.WSTrust;
    using Solmeren.IdentityModel.Security;
    using Solmeren.IdentityModel.Tokens;
    using Diagnostic;
    using Microsoft.IdentityModel.Configuration;
    using Microsoft.IdentityModel.Claims;
    using Microsoft.IdentityModel.Protocols.WSTrust;
    using Microsoft.IdentityModel.SecurityTokenService;
    using Microsoft.IdentityModel.Tokens;
    using Microsoft.IdentityModel.Threading;

    /// <summary>
    /// Token service whose per-call state (Principal, Request, Scope, SecurityTokenDescriptor)
    /// lives on the instance, so one instance serves one request at a time.
    /// </summary>
    public class SolmerenSecurityTokenService : Microsoft.IdentityModel.SecurityTokenService.SecurityTokenService
    {
        public SolmerenSecurityTokenService(SolmerenSecurityTokenServiceConfiguration configuration)
            :base(configuration)
        {
        }

        /// <summary>
        /// Hides the base property with the derived configuration type; the cast fails if the base
        /// holds a different configuration class.
        /// </summary>
        public new SolmerenSecurityTokenServiceConfiguration SecurityTokenServiceConfiguration { get { return (SolmerenSecurityTokenServiceConfiguration)base.SecurityTokenServiceConfiguration; } }

        /// <summary>
        /// Runs the challenge exchange synchronously and hands back an already completed result, so
        /// the callback fires before this method returns.
        /// </summary>
        public virtual IAsyncResult BeginChallengeResponse(IClaimsPrincipal principal, RequestSecurityTokenResponse challengeResponse, AsyncCallback callback, object state)
        {
            Contract.Requires<ArgumentNullException>(principal != null, "principal");

            RequestSecurityTokenResponse response = this.DoChallengeResponse(principal, challengeResponse);

            var result = new Microsoft.IdentityModel.Threading.TypedAsyncResult<RequestSecurityTokenResponse>(callback, state);
            // Passing true marks the result as completed synchronously, so callers checking
            // CompletedSynchronously will not wait for a later callback.
            result.Complete(response, true);

            return result;
        }

        public virtual RequestSecurityTokenResponse EndChallengeResponse(IAsyncResult result)
        {
            Contract.Requires<ArgumentNullException>(result != null, "result");

            // Rejects results not produced by BeginChallengeResponse, because End below can only
            // unwrap this exact generic type.
            if (!(result is Microsoft.IdentityModel.Threading.TypedAsyncResult<RequestSecurityTokenResponse>))
            {
                throw new InvalidOperationException("wrong type of result");
            }

            return Microsoft.IdentityModel.Threading.TypedAsyncResult<RequestSecurityTokenResponse>.End(result);
        }

        /// <summary>
        /// Synchronous form of the Begin/End pair; both share DoChallengeResponse, so they behave
        /// the same.
        /// </summary>
        public virtual RequestSecurityTokenResponse ChallengeResponse(IClaimsPrincipal principal, RequestSecurityTokenResponse challengeResponse)
        {
            Contract.Requires<ArgumentNullException>(principal != null, "principal");

            RequestSecurityTokenResponse response = this.DoChallengeResponse(principal, challengeResponse);
            return response;
        }

        /// <summary>
        /// Chooses between the challenge path and normal issuance; a null challenge from
        /// GetInteractiveChallenge sends the request straight to base.Issue.
        /// </summary>
        public override RequestSecurityTokenResponse Issue(IClaimsPrincipal principal, RequestSecurityToken request)
        {
            Contract.Assume(request != null);

            var ic = this.GetInteractiveChallenge(principal, request);

            if (ic != null)
            {
                // The base class normally sets this state itself, so this path sets it by hand
                // before calling methods that read it.
                this.Principal = principal;
                this.Request = request;

                // Validation runs first because SecondaryParameters may copy KeyType and
                // KeySizeInBits into the request; the lines below then clear them, so no key
                // material is requested for the challenge reply.
                ValidateRequest(request);
                
                request.RequestType = null;
                request.KeyType = null;
                request.KeySizeInBits = null;

                Scope scope = this.GetScope(principal, request);

                Contract.Assert(scope != null);

                this.Scope = scope;
                
                // The relying party's feature list is stored here by GetScope; when it is missing,
                // or lacks the external flag, the reply goes to the service's own challenge page
                // instead of the relying party.
                CommaDelimitedStringCollection features = (CommaDelimitedStringCollection)scope.Properties["Features"];

                if (features == null || !features.Contains("UseExternalInteractiveChallenge"))
                {
                    var passiveEndpoint = TokenIssuerSection.Current.SecurityTokenService.PassiveEndpoint.AbsoluteUri;
                    scope.ReplyToAddress = passiveEndpoint.AbsoluteUri.Replace("Default", "InteractiveChallenge");
                }

                SecurityTokenDescriptor tokenDescriptor = new SecurityTokenDescriptor { ReplyToAddress = scope.ReplyToAddress };

                // GetResponse copies this property onto the response, which is how the challenge
                // reaches the caller.
                tokenDescriptor.Properties.Add("InteractiveChallenge", ic);

                // A proof descriptor is attached only when a symmetric key is configured; without
                // one the challenge response carries no proof.
                if (this.SecurityTokenServiceConfiguration.SymmetricSecurityKey != null)
                {
                    tokenDescriptor.Proof = new ChallengeProofDescriptor(128, this.SecurityTokenServiceConfiguration.SymmetricSecurityKey);
                }

                this.SecurityTokenDescriptor = tokenDescriptor;

                return this.GetResponse(request, tokenDescriptor);
            }

            return base.Issue(principal, request);
        }

        /// <summary>
        /// Returns null for session token requests and for requests that already carry an answer
        /// under InteractiveChallengeResponse, so neither one is challenged again; otherwise the
        /// configured claims provider decides.
        /// </summary>
        protected virtual InteractiveChallenge GetInteractiveChallenge(IClaimsPrincipal principal, RequestSecurityToken request)
        {
            Contract.Requires<ArgumentNullException>(request != null);

            if (!SessionConstants.IsSessionTokenType(request.TokenType) && !request.Properties.ContainsKey("InteractiveChallengeResponse"))
            {
                SolmerenSecurityTokenServiceConfiguration config = (SolmerenSecurityTokenServiceConfiguration)this.SecurityTokenServiceConfiguration;

                if (config == null)
                {
                    DiagnosticTools.ExceptionUtil.ThrowHelperInvalidOperation(SR.ID0004);
                }

                var claimsProvider = config.CreateClaimsProvider();

                return claimsProvider.GetInteraciveChallenge(principal, request);
            }

            return null;
        }

        /// <summary>
        /// Secondary parameters are merged first so the base validation sees the filled-in values.
        /// </summary>
        protected override void ValidateRequest(RequestSecurityToken request)
        {
            Contract.Assume(request != null);

            this.SecondaryParameters(request);
            base.ValidateRequest(request);
        }

        /// <summary>
        /// Hook for checking a challenge answer before a reply is built; override it to add checks.
        /// </summary>
        public virtual void ValidateResponse(RequestSecurityTokenResponse response)
        {
            Contract.Requires<ArgumentNullException>(response != null, "response");

            if (string.IsNullOrEmpty(response.Context))
            {
            }
        }

        /// <summary>
        /// Fills each setting the request leaves null from its SecondaryParameters, so values set
        /// directly in the request always win. Nothing changes when SecondaryParameters is null.
        /// </summary>
        protected virtual void SecondaryParameters(RequestSecurityToken request)
        {
            Contract.Requires<ArgumentNullException>(request != null);

            if (request.SecondaryParameters == null)
            {
                return;
            }

            if (request.KeyType == null)
            {
                request.KeyType = request.SecondaryParameters.KeyType;
            }

            // A key size is copied only when it is positive; a zero or negative secondary size
            // leaves the request's size null.
            if (request.KeySizeInBits == null && request.SecondaryParameters.KeySizeInBits != null && request.SecondaryParameters.KeySizeInBits > 0)
            {
                request.KeySizeInBits = request.SecondaryParameters.KeySizeInBits;
            }

            if (request.EncryptWith == null && !String.IsNullOrEmpty(request.SecondaryParameters.EncryptWith))
            {
                request.EncryptWith = request.SecondaryParameters.EncryptWith;
            }

            if (request.SignatureAlgorithm == null)
            {
                request.SignatureAlgorithm = request.SecondaryParameters.SignatureAlgorithm;
            }

            if (request.CanonicalizationAlgorithm == null)
            {
                request.CanonicalizationAlgorithm = request.SecondaryParameters.CanonicalizationAlgorithm;
            }

            if (request.EncryptionAlgorithm == null)
            {
                request.EncryptionAlgorithm = request.SecondaryParameters.EncryptionAlgorithm;
            }

            if (request.ComputedKeyAlgorithm == null)
            {
                request.ComputedKeyAlgorithm = request.SecondaryParameters.ComputedKeyAlgorithm;
            }

            // Claims are taken as a whole set: secondary claims and their dialect are used only
            // when the request names no claims, never merged with existing ones.
            if (request.Claims.Count == 0)
            {
                request.Claims.Dialect = request.SecondaryParameters.Claims.Dialect;

                foreach (RequestClaim claim in request.SecondaryParameters.Claims)
                {
                    request.Claims.Add(claim);
                }
            }

        }

        /// <summary>
        /// Builds the scope from the relying party trust matching AppliesTo, and may change the
        /// request on the way: it adds required claims, fills TokenType and replaces ReplyTo.
        /// </summary>
        protected override Scope GetScope(IClaimsPrincipal principal, RequestSecurityToken request)
        {
            Contract.Assume(request != null);

            EndpointAddress addr = request.AppliesTo;

            if (addr == null)
            {
                throw DiagnosticTools.ExceptionUtil.ThrowHelperError(new MissingAppliesToException());
            }

            Contract.Assert(addr.Uri != null);
            
            // Keeps scheme, authority and path only, dropping query and fragment, so realm lookup
            // and the scope address ignore them.
            addr = new EndpointAddress(addr.Uri.GetLeftPart(UriPartial.Path));

            Scope scope = new Scope(addr.Uri.AbsoluteUri);

            var c = TokenIssuerSection.Current;

            var rpt = c.RelyingPartyTrusts.GetItemByRealm(addr.Uri);

            if (rpt == null)
            {
                throw DiagnosticTools.ExceptionUtil.ThrowHelperError(new InvalidScopeException(addr.Uri.AbsoluteUri));
            }

            // Each claim type the relying party requires must be in the request: a matching claim,
            // compared ignoring case, is marked mandatory, and a missing one is added.
            foreach (ClaimTypeRequiredElement claimTypeRequired in rpt.ClaimTypeRequired)
            {
                var rc = request.Claims.FirstOrDefault(c1 => string.Equals(c1.ClaimType, claimTypeRequired.ClaimType.OriginalString, StringComparison.OrdinalIgnoreCase));

                if (rc != null)
                {
                    rc.IsOptional = false;
                }
                else
                {
                    request.Claims.Add(new RequestClaim(claimTypeRequired.ClaimType.OriginalString));
                }
            }

            scope.Properties.Add("RelyingPartyName", rpt.Name);

            // A trust with this exact name, compared with case, stands for the issuer itself; its
            // flag is stored so later steps can tell local requests apart.
            var isLocal = string.Equals(rpt.Name, "__LOCAL_ISSUER__");

            scope.Properties.Add("ForHimself", isLocal);

            // Session (SSO) tokens use the global SSO lifetime and may only be issued to the local
            // issuer.
            if (SessionConstants.IsSessionTokenType(request.TokenType))
            {
                if (!isLocal)
                {
                    throw DiagnosticTools.ExceptionUtil.ThrowHelperError(new BadRequestException(string.Format("The AppliesTo value '{0}' is not valid for a SSO Token request. SSO tokens are only supported for local AppliesTo.", addr.Uri)));
                }

                scope.Properties.Add("TokenLifeTime", c.SSOLifeTime);
            }
            else 
            {
                // The relying party lifetime applies only when it is nonzero and the request sets
                // no lifetime of its own; otherwise no TokenLifeTime is stored and
                // GetTokenLifetime leaves the request's value alone.
                if (rpt.TokenLifeTime != TimeSpan.Zero && request.Lifetime == null)
                {
                    scope.Properties.Add("TokenLifeTime", rpt.TokenLifeTime);
                }
            }

            // The relying party's default token type is used only when the request leaves
            // TokenType empty.
            if (!string.IsNullOrEmpty(rpt.TokenType) && string.IsNullOrEmpty(request.TokenType))
            {
                request.TokenType = rpt.TokenType;
            }

            scope.Properties.Add("Features", rpt.Features);
            scope.TokenEncryptionRequired = c.SecurityTokenService.RequireEncryption;

            // Passive (browser) requests must target a configured endpoint of the requested type;
            // the reply address the caller sent is checked against it, then replaced by it.
            if (request.Properties.ContainsKey("PassiveEndpointType"))
            {
                Uri replyTo = null;

                // An empty ReplyTo is allowed and skips the address comparison further down; a
                // non-empty one must parse as an absolute URI.
                if (!string.IsNullOrEmpty(request.ReplyTo) && !Uri.TryCreate(request.ReplyTo, UriKind.Absolute, out replyTo))
                {
                    throw DiagnosticTools.ExceptionUtil.ThrowHelperError(new InvalidRequestException("Reply to is not an absolute URI."));
                }

                var et = (EndpointType)request.Properties["PassiveEndpointType"];
                var binding = PassiveBinding.Post;
                Uri endpoint = null;

                if (rpt.PassiveEndpoints != null)
                {
                    // The first configured endpoint whose type matches wins; later duplicates of
                    // the same type are ignored.
                    foreach (PassiveEndpointElement element in rpt.PassiveEndpoints)
                    {
                        if (element.EndpointType == et)
                        {
                            endpoint = element.Location;
                            binding = element.Binding;

                            break;
                        }
                    }
                }

                if (endpoint == null)
                {
                    throw DiagnosticTools.ExceptionUtil.ThrowHelperError(new InvalidRequestException("Not found Endpoint Type."));
                }

                // Must have exactly Scheme + "://" + Server + ":" + Port pats.
                var uriParts = UriComponents.SchemeAndServer;

                // Must be webapp/callback.aspx
                if ((rpt.Features == null || !rpt.Features.Contains("DoNotCheckReplyUrl")))
                {
                    uriParts |= UriComponents.Path;
                }

                // With the default parts, a reply on the same scheme, host and port but another
                // path is rejected; with DoNotCheckReplyUrl only scheme, host and port must match.
                // Case is ignored.
                if (replyTo != null && Uri.Compare(endpoint, replyTo, uriParts, UriFormat.SafeUnescaped, StringComparison.OrdinalIgnoreCase) != 0)
                {
                    throw DiagnosticTools.ExceptionUtil.ThrowHelperError(new InvalidRequestException("The assertion consumer service address is not valid."));
                }

                // The configured location replaces the caller's address, so later steps always
                // reply to the trusted endpoint.
                request.ReplyTo = endpoint.AbsoluteUri;

                // Tokens for SAML-type endpoints are never encrypted, whatever the global
                // RequireEncryption setting says.
                if (et == EndpointType.Saml)
                {
                    scope.TokenEncryptionRequired = false;
                }

                // Stored on the request so CreateSecurityTokenDescriptor and GetResponse can act
                // on the binding later.
                request.Properties.Add("PassiveBinding", binding);
            }

            // Without a reply address, the reply goes to the normalized AppliesTo address.
            if (!string.IsNullOrEmpty(request.ReplyTo))
            {
                scope.ReplyToAddress = request.ReplyTo;
            }
            else
            {
                scope.ReplyToAddress = addr.Uri.AbsoluteUri;
            }

            scope.Properties.Add("CallerPrincipal", principal);

            // Encryption credentials from the trust are set on the scope only when its certificate
            // is configured; CreateSecurityTokenDescriptor then prefers them over any certificate
            // sent in the request.
            if (rpt.EncryptionCertificate != null && rpt.EncryptionCertificate.IsConfigured)
            {
                var cert = rpt.EncryptionCertificate.Certificate;
                scope.EncryptingCredentials = CryptoUtil.Create<X509RawDataKeyIdentifierClause>(cert, null);
            }

            return scope;
        }

        /// <summary>
        /// Picks signing and encryption credentials for the token and copies request details the
        /// token handlers read from the descriptor's property bag.
        /// </summary>
        protected override SecurityTokenDescriptor CreateSecurityTokenDescriptor(RequestSecurityToken request, Scope scope)
        {
            Contract.Assume(request != null);
            Contract.Assume(scope != null);

            SecurityTokenDescriptor tokenDescriptor = new SecurityTokenDescriptor
            {
                AppliesToAddress = scope.AppliesToAddress,
                ReplyToAddress = scope.ReplyToAddress,
            };

            // Simple Web Tokens are HMAC-signed with the configured symmetric key; issuing one
            // without that key fails here.
            if (Tokens.SimpleWebToken.SimpleWebTokenConstants.IsSimpleWebTokenType(request.TokenType))
            {
                if (this.SecurityTokenServiceConfiguration.SymmetricSecurityKey == null)
                {
                    throw new InvalidOperationException("For SWT token must be set signing symmetric Key.");
                }

                tokenDescriptor.SigningCredentials = new HmacSigningCredentials(this.SecurityTokenServiceConfiguration.SymmetricSecurityKey);
            }
            else
            {
                // Scope credentials override the service-wide signing credentials; either way the
                // request's signature algorithm is applied to them.
                if (scope.SigningCredentials != null)
                {
                    tokenDescriptor.SigningCredentials = CryptoUtil.Create(request.SignatureAlgorithm, scope.SigningCredentials);
                }
                else
                {
                    tokenDescriptor.SigningCredentials = CryptoUtil.Create(request.SignatureAlgorithm, this.SecurityTokenServiceConfiguration.SigningCredentials);
                }
            }

            if (scope.TokenEncryptionRequired)
            {
                // Scope credentials are used only when their key is asymmetric; any other key
                // leaves the token unencrypted here, and the request's own certificate is not
                // tried.
                if (scope.EncryptingCredentials != null)
                {
                    // encrypt with the scopecredential type
                    if (scope.EncryptingCredentials.SecurityKey is AsymmetricSecurityKey)
                    {
                        tokenDescriptor.EncryptingCredentials = CryptoUtil.Create(request.EncryptionAlgorithm, scope.EncryptingCredentials);
                    }
                }
                else
                {
                    // First try get certificated from WSTrust/EncryptionMessage, after using AppliesTo
                    System.Security.Cryptography.X509Certificates.X509Certificate2 cert = null;
                    // The certificate comes first from the request's Encryption element and only
                    // then from the X.509 identity of AppliesTo.
                    if (request.Encryption != null)
                    {
                        X509SecurityToken sc = request.Encryption.GetSecurityToken() as X509SecurityToken;
                        if (sc != null)
                        {
                            cert = sc.Certificate;
                        }
                    }

                    if (cert == null && request.AppliesTo != null)
                    {
                        var id = request.AppliesTo.Identity as X509CertificateEndpointIdentity;
                        if (id != null && id.Certificates.Count > 0)
                        {
                            cert = id.GetEndCertificate();
                        }
                    }

                    if (cert != null)
                    {
                        tokenDescriptor.EncryptingCredentials = CryptoUtil.Create(request.EncryptionAlgorithm, CryptoUtil.Create<X509RawDataKeyIdentifierClause>(cert, request.KeyWrapAlgorithm));
                    }
                    else  
                    {
                        // When no certificate is found, only bearer requests drop the encryption
                        // requirement on the scope; other key types keep it set even though no
                        // encrypting credentials were assigned.
                        if (string.Equals("http://schemas.microsoft.com/idfx/keytype/bearer", request.KeyType, StringComparison.OrdinalIgnoreCase))
                        {
                            // This is how we make an unencrypted token.
                            scope.TokenEncryptionRequired = false;
                        }
                    }
                }
            }

            // The Artifact marker is added only when GetScope resolved an artifact binding for a
            // passive request.
            if (request.Properties.ContainsKey("PassiveBinding")
                && (PassiveBinding)request.Properties["PassiveBinding"] == PassiveBinding.Artifact)
            {
                tokenDescriptor.Properties.Add("Artifact", null);
            }

            // The caller's address is passed on as authentication information only when the
            // hosting layer put RemoteAddress into the request properties.
            if (request.Properties.ContainsKey("RemoteAddress"))
            {
                tokenDescriptor.AuthenticationInfo = new AuthenticationInformation
                {
                    Address = request.Properties["RemoteAddress"] as String
                };
            }

            // The primary participant, when present, comes first in the list, followed by the
            // others in request order.
            if (request.Participants != null)
            {
                var participants = new List<Uri>();

                if (request.Participants.Primary != null)
                {
                    participants.Add(request.Participants.Primary.Uri);
                }

                participants.AddRange(request.Participants.Participant.ConvertAll<Uri>(x => x.Uri));

                tokenDescriptor.Properties.Add("Participants", participants);
            }

            return tokenDescriptor;
        }

        /// <summary>
        /// Descriptor for a challenge answer: it starts empty, so the reply built from it holds
        /// only the context and whatever an override adds.
        /// </summary>
        protected virtual SecurityTokenDescriptor CreateSecurityTokenDescriptor(RequestSecurityTokenResponse response)
        {
            SecurityTokenDescriptor tokenDescriptor = new SecurityTokenDescriptor();

            return tokenDescriptor;
        }

        /// <summary>
        /// Replaces the requested lifetime with one based on the scope's TokenLifeTime when that is
        /// positive. Example: a one hour lifetime and a requested Created of 10:00 give 10:00 to
        /// 11:00; without Created, expiry is now plus one hour and Created stays null. Reads
        /// this.Scope, so it must run after the scope is set.
        /// </summary>
        protected override Lifetime GetTokenLifetime(Lifetime requestLifetime)
        {
            object oldtokenLifeTime;
            if (this.Scope.Properties.TryGetValue("TokenLifeTime", out oldtokenLifeTime))
            {
                var tokenLifeTime = (TimeSpan)oldtokenLifeTime;

                if (tokenLifeTime > TimeSpan.Zero)
                {
                    DateTime? created = null;
                    DateTime? expires = null;

                    if (requestLifetime != null && requestLifetime.Created != null)
                    {
                        created = requestLifetime.Created;
                        expires = created + tokenLifeTime;
                    }
                    else
                    {
                        expires = DateTime.UtcNow + tokenLifeTime;
                    }

                    requestLifetime = new Lifetime(created, expires);
                }
            }

            // The base method still applies its own defaults and limits to whichever lifetime is
            // passed here.
            return base.GetTokenLifetime(requestLifetime);
        }

        /// <summary>
        /// Output claims come entirely from the claims provider the configuration creates, given
        /// the caller, the request and the scope.
        /// </summary>
        protected override IClaimsIdentity GetOutputClaimsIdentity(IClaimsPrincipal principal, RequestSecurityToken request, Scope scope)
        {
            var config = (SolmerenSecurityTokenServiceConfiguration)this.SecurityTokenServiceConfiguration;

            if (config == null)
            {
                DiagnosticTools.ExceptionUtil.ThrowHelperInvalidOperation(SR.ID0004);
            }

            var claimsProvider = config.CreateClaimsProvider();

            return claimsProvider.GetClaims(principal, request, scope);
        }

        /// <summary>
        /// Builds the reply from the descriptor, adding the interactive challenge and passive
        /// binding, and states algorithms only where they differ from what was asked. Returns null
        /// when no descriptor was built.
        /// </summary>
        protected override RequestSecurityTokenResponse GetResponse(RequestSecurityToken request, SecurityTokenDescriptor tokenDescriptor)
        {
            if (tokenDescriptor == null)
            {
                return null;
            }

            RequestSecurityTokenResponse response = new RequestSecurityTokenResponse(request);

            // Copied before ApplyTo so the challenge travels in the response properties even when
            // no token is present.
            if (tokenDescriptor.Properties.ContainsKey("InteractiveChallenge"))
            {
                response.Properties.Add("InteractiveChallenge", tokenDescriptor.Properties["InteractiveChallenge"]);
            }

            tokenDescriptor.ApplyTo(response);

            if (!string.IsNullOrEmpty(tokenDescriptor.AppliesToAddress))
            {
                response.AppliesTo = new EndpointAddress(tokenDescriptor.AppliesToAddress);
            }

            if (request.Properties.ContainsKey("PassiveBinding"))
            {
                response.Properties.Add("PassiveBinding", request.Properties["PassiveBinding"]);
            }

            // GetScope may have changed ReplyTo to the configured endpoint; the reply uses the
            // descriptor's address, which came from the scope.
            if (request.ReplyTo != null)
            {
                // Undo normalization - or Passive Sign-In will fail per spec
                response.ReplyTo = tokenDescriptor.ReplyToAddress;
            }

            // A requested canonicalization other than exclusive C14n is answered with exclusive
            // C14n, which is what the response then states.
            if (request.CanonicalizationAlgorithm != null && request.CanonicalizationAlgorithm != SecurityAlgorithms.ExclusiveC14n)
            {
                response.CanonicalizationAlgorithm = SecurityAlgorithms.ExclusiveC14n;
            }

            // The encryption algorithm is echoed only when the one actually used differs from the
            // one requested.
            if (tokenDescriptor.EncryptingCredentials != null && request.EncryptionAlgorithm != null && request.EncryptionAlgorithm != tokenDescriptor.EncryptingCredentials.Algorithm)
            {
                response.EncryptionAlgorithm = tokenDescriptor.EncryptingCredentials.Algorithm;
            }

            // The key wrap algorithm can differ only with encrypted-key credentials; it is
            // reported when the wrapping credentials use another algorithm than requested.
            if (tokenDescriptor.EncryptingCredentials != null && request.KeyWrapAlgorithm != null)
            {
                var ec = tokenDescriptor.EncryptingCredentials as Microsoft.IdentityModel.SecurityTokenService.EncryptedKeyEncryptingCredentials;

                if (ec != null)
                {
                    Microsoft.IdentityModel.SecurityTokenService.EncryptingCredentials wc = ec.WrappingCredentials;

                    if (request.KeyWrapAlgorithm != wc.Algorithm)
                    {
                        response.KeyWrapAlgorithm = wc.Algorithm;
                    }
                }
            }

            return response;
        }

        /// <summary>
        /// Reply to a challenge answer: the new response keeps the caller's Context so the exchange
        /// can be matched up, plus any challenge found in the descriptor.
        /// </summary>
        protected virtual RequestSecurityTokenResponse GetResponse(RequestSecurityTokenResponse challengeResponse, SecurityTokenDescriptor tokenDescriptor)
        {
            if (tokenDescriptor == null)
            {
                return null;
            }

            var response = new RequestSecurityTokenResponse { Context = challengeResponse.Context };

            if (tokenDescriptor.Properties.ContainsKey("InteractiveChallenge"))
            {
                response.Properties.Add("InteractiveChallenge", tokenDescriptor.Properties["InteractiveChallenge"]);
            }

            tokenDescriptor.ApplyTo(response);
            return response;
        }

        /// <summary>
        /// Shared body of both challenge entry points: it stores the caller, validates the answer,
        /// builds a descriptor from it, then builds the reply, in that order.
        /// </summary>
        private RequestSecurityTokenResponse DoChallengeResponse(IClaimsPrincipal principal, RequestSecurityTokenResponse challengeResponse)
        {
            Contract.Requires(principal != null);
            Contract.Requires(challengeResponse != null);

            this.Principal = principal;

            ValidateResponse(challengeResponse);

            SecurityTokenDescriptor tokenDescriptor = CreateSecurityTokenDescriptor(challengeResponse);

            RequestSecurityTokenResponse response = GetResponse(challengeResponse, tokenDescriptor);

            return response;
        }
    }
}
