/*
 * Wraps the issued-token providers of a WCF client so that issued tokens are reused from a shared
 * SecurityTokenCache. CachedClientCredentials gives the channel a token manager. When the channel
 * asks for a provider for an issued-token requirement, that manager builds the base provider and
 * wraps it in CachingSecurityTokenProvider, keyed by the issuer and target addresses. GetToken
 * then returns the cached token while its ValidTo lies in the future; otherwise it fetches a token
 * from the inner provider and stores the result. The wrapper forwards every open, close, state and
 * event member to the inner provider, so the channel drives the inner provider's lifetime
 * unchanged.
 */
using System;
using System.IdentityModel.Selectors;
using System.IdentityModel.Tokens;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.ServiceModel.Security;
using System.ServiceModel.Security.Tokens;
using Microsoft.IdentityModel.Tokens;

namespace Solmeren.IdentityModel.Protocols.WSTrust.Caching
{
    /// <summary>
    /// Client credentials that keep the tokens issued for the channel in a
    /// <see cref="SecurityTokenCache"/>, so that an issued token is asked for again only when the
    /// cached one is no longer valid. The key is the issuer and the target (or AppliesTo) address.
    /// </summary>
    public class CachedClientCredentials : ClientCredentials
    {
        public CachedClientCredentials(SecurityTokenCache cache, ClientCredentials clientCredentials)
            : base(clientCredentials)
        {
            // The base copy constructor has already run when this check throws. A null cache is
            // refused because every wrapped provider reads from it and writes to it.
            if (cache == null)
            {
                throw new ArgumentNullException("cache");
            }

            this.Cache = cache;
        }

        /// <summary>
        /// Used by CloneCore. The clone is handed the same cache reference, so tokens cached
        /// through one clone are found through the others; AppliesTo is carried over the same way.
        /// </summary>
        protected CachedClientCredentials(CachedClientCredentials other)
            : base(other)
        {
            this.Cache = other.Cache;
            this.AppliesTo = other.AppliesTo;
        }

        public SecurityTokenCache Cache { get; private set; }

        /// <summary>
        /// Gets or sets the address the cached tokens are for; without it the target address of
        /// the channel is used.
        /// </summary>
        public EndpointAddress AppliesTo { get; set; }

        /// <summary>
        /// The manager keeps this instance and reads Cache and AppliesTo only when a provider is
        /// created, so changes to AppliesTo made before then still take effect.
        /// </summary>
        public override SecurityTokenManager CreateSecurityTokenManager()
        {
            return new CachedClientCredentialsSecurityTokenManager(this);
        }

        /// <summary>
        /// Without this override the base clone would be a plain ClientCredentials, and the caching
        /// token manager would not be used for the cloned credentials.
        /// </summary>
        protected override ClientCredentials CloneCore()
        {
            return new CachedClientCredentials(this);
        }

        private sealed class CachedClientCredentialsSecurityTokenManager : ClientCredentialsSecurityTokenManager
        {
            private readonly CachedClientCredentials credentials;

            public CachedClientCredentialsSecurityTokenManager(CachedClientCredentials credentials)
                : base(credentials)
            {
                this.credentials = credentials;
            }

            public override SecurityTokenProvider CreateSecurityTokenProvider(SecurityTokenRequirement tokenRequirement)
            {
                SecurityTokenProvider provider = base.CreateSecurityTokenProvider(tokenRequirement);
                // Issued token providers are communication objects that the channel opens and
                // closes; the cache wraps only those.
                if (!this.IsIssuedSecurityTokenRequirement(tokenRequirement) || !(provider is ICommunicationObject))
                {
                    return provider;
                }

                // An explicit AppliesTo overrides the channel's target address, so every channel
                // using these credentials with the same issuer shares one cache entry.
                EndpointAddress target = this.credentials.AppliesTo;
                if (target == null)
                {
                    // If the requirement carries no target address, target stays null and the key
                    // gets an empty target part.
                    tokenRequirement.TryGetProperty(ServiceModelSecurityTokenRequirement.TargetAddressProperty, out target);
                }

                EndpointAddress issuer;
                tokenRequirement.TryGetProperty(ServiceModelSecurityTokenRequirement.IssuerAddressProperty, out issuer);

                // For issuer URI A and target URI B the key is "A|B". With no issuer it is "|B",
                // and with neither address it is just "|".
                string key = string.Concat(issuer != null ? issuer.Uri.AbsoluteUri : string.Empty, "|", target != null ? target.Uri.AbsoluteUri : string.Empty);
                return new CachingSecurityTokenProvider(provider, this.credentials.Cache, key);
            }
        }

        /// <summary>
        /// Hands out the cached token while it is valid, otherwise asks the inner provider and
        /// caches what it gives. Opening and closing go to the inner provider.
        /// </summary>
        private sealed class CachingSecurityTokenProvider : SecurityTokenProvider, ICommunicationObject
        {
            private readonly SecurityTokenProvider inner;
            private readonly SecurityTokenCache cache;
            private readonly string key;

            public CachingSecurityTokenProvider(SecurityTokenProvider inner, SecurityTokenCache cache, string key)
            {
                this.inner = inner;
                this.cache = cache;
                this.key = key;
            }

            event EventHandler ICommunicationObject.Closed { add { this.Inner.Closed += value; } remove { this.Inner.Closed -= value; } }

            event EventHandler ICommunicationObject.Closing { add { this.Inner.Closing += value; } remove { this.Inner.Closing -= value; } }

            event EventHandler ICommunicationObject.Faulted { add { this.Inner.Faulted += value; } remove { this.Inner.Faulted -= value; } }

            event EventHandler ICommunicationObject.Opened { add { this.Inner.Opened += value; } remove { this.Inner.Opened -= value; } }

            event EventHandler ICommunicationObject.Opening { add { this.Inner.Opening += value; } remove { this.Inner.Opening -= value; } }

            public CommunicationState State
            {
                get { return this.Inner.State; }
            }

            /// <summary>
            /// This cast holds because the manager wraps a provider only when it implements
            /// ICommunicationObject.
            /// </summary>
            private ICommunicationObject Inner
            {
                get { return (ICommunicationObject)this.inner; }
            }

            protected override SecurityToken GetTokenCore(TimeSpan timeout)
            {
                SecurityToken token;
                // A hit counts only if the entry exists, is non-null and its ValidTo is strictly
                // later than the current UTC time; a token expiring at this instant is fetched
                // again.
                if (this.cache.TryGetEntry(this.key, out token) && token != null && token.ValidTo > DateTime.UtcNow)
                {
                    return token;
                }

                // On a miss or an expired entry, the inner provider is called with the full
                // timeout the caller gave.
                token = this.inner.GetToken(timeout);
                // A null token is returned but not stored, so the next call asks the inner
                // provider again.
                if (token != null)
                {
                    this.cache.TryReplaceEntry(this.key, token);
                }

                return token;
            }

            /// <summary>
            /// Abort and the lifetime calls below go straight to the inner provider; the wrapper
            /// itself holds nothing that needs opening or closing.
            /// </summary>
            public void Abort() { this.Inner.Abort(); }

            public void Close() { this.Inner.Close(); }

            public void Close(TimeSpan timeout) { this.Inner.Close(timeout); }

            public IAsyncResult BeginClose(AsyncCallback callback, object state) { return this.Inner.BeginClose(callback, state); }

            public IAsyncResult BeginClose(TimeSpan timeout, AsyncCallback callback, object state) { return this.Inner.BeginClose(timeout, callback, state); }

            public void EndClose(IAsyncResult result) { this.Inner.EndClose(result); }

            public void Open() { this.Inner.Open(); }

            public void Open(TimeSpan timeout) { this.Inner.Open(timeout); }

            public IAsyncResult BeginOpen(AsyncCallback callback, object state) { return this.Inner.BeginOpen(callback, state); }

            public IAsyncResult BeginOpen(TimeSpan timeout, AsyncCallback callback, object state) { return this.Inner.BeginOpen(timeout, callback, state); }

            public void EndOpen(IAsyncResult result) { this.Inner.EndOpen(result); }
        }
    }
}
