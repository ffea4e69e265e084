/*
 * Keeps the protocol providers (WS-Federation, SAML 1.1, SAML 2.0, JavaScript notify and any other
 * endpoint types) in an ordered list, mirrored by a dictionary from EndpointType to provider so
 * that each endpoint type maps to at most one provider. The overridden insert, set, remove and
 * clear steps keep the list and the dictionary in step, and they roll the list back when the
 * dictionary rejects a duplicate type. Most operations dispatch an HTTP protocol message by
 * walking the providers in list order and handing it to the first one that recognizes it, so list
 * order decides ties. CreateDefaultProtocolProviderCollection builds the default providers from
 * configuration and registers their HTTP routes as a side effect.
 */
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using System.Diagnostics.Contracts;
using System;
using System.Collections.ObjectModel;
using System.Web;

using Solmeren.IdentityModel.Configuration;
using Solmeren.IdentityModel.Http;
using Solmeren.IdentityModel.Protocols.Saml2;
using Solmeren.IdentityModel.Protocols.WSFederation;
using Solmeren.IdentityModel.Service.SecurityTokenService;
using Solmeren.IdentityModel.Protocols.JavaScriptNotify;
using Solmeren.IdentityModel.Protocols.Saml11;
using Solmeren.IdentityModel.Service.FederationMetadata;
using Solmeren.IdentityModel.Service.ArtifactResolutionService;
using Solmeren.IdentityModel.Service.HomeRealmDiscovery;
using Solmeren.IdentityModel.Web;
using Solmeren.IdentityModel.Protocols.WSTrust;
using Microsoft.IdentityModel.Protocols.WSTrust;
using Microsoft.IdentityModel.Tokens;

namespace Solmeren.IdentityModel.Protocols {
    public partial class ProtocolProviderCollection : Collection<IProtocolProvider> {

        /// <summary>
        /// Add this instance to collection
        /// </summary>
        /// <param name="protocol">The protocol.</param>
        public void AddOrReplace(IProtocolProvider protocol) {
            Contract.Requires<ArgumentNullException>(protocol != null);

            // The current flag is saved and then set, so contract invariant checks are skipped
            // between the remove and the insert below; afterwards it is restored to its saved
            // value rather than simply cleared.
            var replaced = evaluatingInvariant;
            evaluatingInvariant = true;

            var et = protocol.EndpointType;
            // When a provider for this endpoint type exists, it is removed and the new one takes
            // its index, so its place in first-match order is kept. Otherwise index stays 0 and
            // the new provider goes to the front, ahead of every existing one.
            var index = 0;
            if (byEndpontType.ContainsKey(et)) {
                index = this.IndexOf(byEndpontType[et]);
                this.RemoveItem(index);
            }

            // InsertItem also adds the dictionary entry; the removal above has already freed the
            // key, so Dictionary.Add does not see a duplicate.
            InsertItem(index, protocol);
            evaluatingInvariant = replaced;
        }

        public IProtocolProvider this[EndpointType endpointType]
        {
            get
            {
                IProtocolProvider provider = null;
                // TryGetValue leaves provider null on a miss, so an unknown endpoint type yields
                // null instead of a KeyNotFoundException.
                byEndpontType.TryGetValue(endpointType, out provider);
                return provider;
            }
        }

        public IProtocolProvider this[IHttpProtocolMessage message] {
            get {
                Contract.Requires<ArgumentNullException>(message != null);

                // Matches on the message's runtime type: the first provider in list order whose
                // serializer's message factory has a description for that type wins, and null is
                // returned when none does.
                var messageType = message.GetType();
                foreach (var provider in this) {
                    var serializer = provider.MessageSerializer;
                    var messageDescription = serializer.MessageFactory.GetMessageDescription(messageType);
                    if (messageDescription != null)
                        return provider;
                }

                return null;
            }
        }

        public static ProtocolProviderCollection CreateDefaultProtocolProviderCollection() {
            Contract.Ensures(Contract.Result<ProtocolProviderCollection>() != null);

            // Every component built below comes from the current TokenIssuerSection, and several
            // (the STS client, key resolver, key info serializer and token handlers) are shared by
            // more than one provider.
            var config = TokenIssuerSection.Current;

            var federationConfiguration = config.SecurityTokenService.SecurityTokenServiceConfiguration;
            // The SAML 1.1 and SAML 2.0 serializers both use the token handlers registered under
            // the "OnBehalfOf" key.
            var handlers = federationConfiguration.SecurityTokenHandlerCollectionManager["OnBehalfOf"];
            var keyResolver = new Saml2KeyResolver(config, LookupType.RealyingParty | LookupType.ClaimsProvider);
            var keyInfoSerializer = SamlUtil.CreateDefaultX509KeyInfoSerializer(null);
            // The WS-Federation serializer resolves endpoints for both relying parties and claims
            // providers, while the SAML providers get a resolver limited to claims providers.
            var rpResolutionEndpoint = new ConfigurationResolutionEndpoint(config, LookupType.RealyingParty | LookupType.ClaimsProvider);
            var cpResolutionEndpoint = new ConfigurationResolutionEndpoint(config, LookupType.ClaimsProvider);
            var client = new SolmerenSecurityTokenServiceClient(config.SecurityTokenService.SecurityTokenServiceConfiguration);
            var wsTrustProtocol = new WSTrustSerializationContext(federationConfiguration.SecurityTokenHandlerCollectionManager);

            var wsfedSerializer = new HttpWsFedMessageSerializer(new WSTrustProtocolSerializer(wsTrustProtocol), rpResolutionEndpoint);
            // WS-Federation is built first because the SAML 1.1, SAML 2.0 and JavaScript notify
            // providers each take it as a constructor argument.
            var wsfed = new WsFedProtocolProvider(wsfedSerializer, client);
            // Each RoutesGenerator.Register chain registers routes as a side effect of this
            // factory, so every call repeats these registrations.
            RoutesGenerator.Register
                .Handler("FederationMetadata", "wsfed12", typeof(WsFedFederationMetadataHandler))
                .Handler("SecurityTokenService", "wsfed12", typeof(WsFedProtocolHanlder))
                .Service("Reference", "wsfed12", new WsFedReferenceServiceHostFactory(), typeof(WsFedReferenceService));
                
            var saml11Serializer = new SamlProtocolSerializer(keyResolver, keyInfoSerializer, handlers);
            // SAML 1.1 and SAML 2.0 get separate serializers but share keyResolver,
            // keyInfoSerializer and handlers; only the SAML 2.0 HTTP serializer also receives the
            // key resolver.
            var saml11 = new SamlProtocolProvider(new HttpSamlMessageSerializer(saml11Serializer), client, cpResolutionEndpoint, wsfed);
            RoutesGenerator.Register
                .Handler("FederationMetadata", "saml11", typeof(SamlFederationMetadataHandler))
                .Handler("SecurityTokenService", "saml11", typeof(SamlProtocolHanlder))
                .Service("ArtifactResolution", "saml11", new ArtifactResolutionServiceHostFactory(), typeof(SamlArtifactResolutionService));
                
            var saml2Serializer = new Saml2ProtocolSerializer(keyResolver, keyInfoSerializer, handlers);             
            var saml2 = new Saml2ProtocolProvider(new HttpSaml2MessageSerializer(saml2Serializer, keyResolver), client, cpResolutionEndpoint, wsfed);
            // Besides the SAML 2.0 routes, this chain registers the "default" federation metadata
            // handler, which is not keyed to any single protocol.
            RoutesGenerator.Register
                .Handler("FederationMetadata", "saml20", typeof(Saml2FederationMetadataHandler))
                .Handler("SecurityTokenService", "saml20", typeof(Saml2ProtocolHanlder))
                .Service("ArtifactResolution", "saml20", new ArtifactResolutionServiceHostFactory(), typeof(Saml2ArtifactResolutionService))                 
                .Handler("FederationMetadata", "default", typeof(FederationMetadataHandler));

            var javasript = new JavaScriptNotifyProtocolProvider(new HttpJavaScriptNotifySerializer(), client, wsfed);
            
            // Home realm discovery is registered under the "wsfed12" key only.
            RoutesGenerator.Register.Handler("HomeRealmDiscovery", "wsfed12", typeof(HomeRealmDiscoveryHandler));

            // WS-Federation is listed first in the array; the lookups in this class follow the
            // collection's index order and stop at the first match.
            var protocolCollection = new ProtocolProviderCollection(new IProtocolProvider[] { wsfed, saml11, saml2, javasript });
            var result = protocolCollection;

            return result;
        }

        internal HttpResponseContainer BuildSignInResponseWithOnBehalfOf(IHttpProtocolMessage requestMessage, SecurityTokenElement securityToken, SecurityTokenElement onBehalfOf) {
            Contract.Requires<ArgumentNullException>(requestMessage != null, "requestMessage");
            Contract.Requires<ArgumentNullException>(onBehalfOf != null, "onBehalfOf");
            Contract.Ensures(Contract.Result<HttpResponseContainer>() != null);
            Contract.Ensures(Contract.Result<HttpResponseContainer>().ResponseMessage != null);

            // securityToken is passed through unchecked. The first provider whose IsRequest
            // accepts the message builds the response, and a NotSupportedException naming the
            // message type is thrown when none does.
            foreach (var provider in this) {
                if (!provider.IsRequest(requestMessage))
                    continue;
                return provider.BuildSignInResponseWithOnBehalfOf(requestMessage, securityToken, onBehalfOf);
            }

            throw new NotSupportedException(string.Format("Incoming message '{0}' not supported", requestMessage.GetType().Name));
        }

        /// <summary>
        /// Get RelayState object from incoming messages
        /// (SAMLRequest and SAMLResponse in Saml 2)
        /// (SAMLRequest and SAMLArt in Saml 1.1)
        /// (wctx in WsFed)
        /// </summary>
        /// <param name="incomingResponse">The incoming message.</param>
        internal string MessageContext(IHttpProtocolMessage incomingResponse) {
            Contract.Requires<ArgumentNullException>(incomingResponse != null, "incomingResponse");

            foreach (var provider in this) {
                // A provider qualifies if it sees the message as a request, a response or a
                // sign-out. The first such provider supplies the context string, and null means no
                // provider recognized the message.
                if (!provider.IsRequest(incomingResponse) && !provider.IsResponse(incomingResponse) && !provider.IsSignOut(incomingResponse))
                    continue;
                return provider.MessageContext(incomingResponse);
            }

            return null;
        }

        internal SignOnRequestContext RequestInfo(IHttpProtocolMessage incomingResponse) {
            Contract.Requires<ArgumentNullException>(incomingResponse != null, "incomingResponse");

            // Only requests qualify here, so a response or sign-out message yields null.
            foreach (var provider in this) {
                if (!provider.IsRequest(incomingResponse))
                    continue;
                return provider.RequestInfo(incomingResponse);
            }
            return null;
        }

        internal bool IsResponse(IHttpProtocolMessage incomingResponse) {
            Contract.Requires<ArgumentNullException>(incomingResponse != null, "incomingResponse");

            // True when any provider claims the message as a response; an empty collection gives
            // false.
            return this.Any(p => p.IsResponse(incomingResponse));
        }

        internal bool IsRequest(IHttpProtocolMessage incomingResponse) {
            Contract.Requires<ArgumentNullException>(incomingResponse != null, "incomingResponse");

            // Same any-provider test as IsResponse, but against requests.
            return this.Any(p => p.IsRequest(incomingResponse));
        }

        internal bool IsSignOut(IHttpProtocolMessage incomingResponse) {
            Contract.Requires<ArgumentNullException>(incomingResponse != null, "incomingResponse");

            // Same any-provider test, but against sign-out messages.
            return this.Any(p => p.IsSignOut(incomingResponse));
        }

        internal void SendMessage(IHttpProtocolMessage response, HttpResponseBase httpResponse) {
            Contract.Requires<ArgumentNullException>(httpResponse != null, "httpResponse");
            Contract.Requires<ArgumentNullException>(response != null, "response");

            // The provider is chosen through the message indexer, that is by the message's runtime
            // type, not by IsRequest or IsResponse.
            var provider = this[response];
            provider.MessageSerializer.SendMessage(httpResponse, response);
        }

        internal HttpRequestContainer ReadIncomingMessage(HttpRequestBase httpRequest) {
            Contract.Requires<ArgumentNullException>(httpRequest != null, "request");

            foreach (var provider in this) {

                // Skip EIDAS and STORK for incomming messages ...
                if (provider.EndpointType == EndpointType.Eidas || provider.EndpointType == EndpointType.Stork)
                    continue;


                // Each remaining provider's serializer tries to read the request. The first
                // non-null message is paired with the provider that read it, and null is returned
                // when none can read it.
                var message = provider.MessageSerializer.ReadMessage(httpRequest);
                if (message != null)
                    return new HttpRequestContainer(message, provider);
            }

            return null;
        }

        internal HttpRequestContainer BuildSignInRequest(EndpointType endpointType, IdentityProvider identityProvider, Uri issuerUri, Uri replyUrl, string context) {
            Contract.Requires<ArgumentNullException>(identityProvider != null, "identityProvider");
            Contract.Requires<ArgumentNullException>(issuerUri != null, "issuerUri");
            Contract.Requires<ArgumentNullException>(replyUrl != null, "replyUrl");
            Contract.Requires<ArgumentNullException>(!String.IsNullOrEmpty(context));
            Contract.Requires<ArgumentException>(replyUrl.IsAbsoluteUri, "replyUrl");
            
            // First looks for the requested endpoint type among the types held both by this
            // collection and by the identity provider's endpoints. If either side lacks that type,
            // it falls back to the first shared type in dictionary enumeration order. Example:
            // Saml2 is requested but the identity provider lists only a WsFed endpoint, so the
            // WS-Federation provider builds a request for that endpoint.
            var location =
                    (from l in byEndpontType
                    join idp in identityProvider.Endpoints on l.Key equals idp.Key
                    where l.Key == endpointType                   
                    select new { MessageMapper = l.Value, ProviderEdnpoint = idp.Value }).FirstOrDefault() 
                              ?? 
                    (from l in byEndpontType
                     join idp in identityProvider.Endpoints on l.Key equals idp.Key                   
                     select new { MessageMapper = l.Value, ProviderEdnpoint = idp.Value }).FirstOrDefault();

            // Reached only when none of the identity provider's endpoint types has a registered
            // provider.
            if (location == null) {
                throw new InvalidOperationException("SOLMEREN7001");
            }

            // The container pairs the built request with the provider that built it.
            var result = new HttpRequestContainer(location.MessageMapper.BuildAuthenticationRequest(location.ProviderEdnpoint, issuerUri, replyUrl, context), location.MessageMapper);
            return result;
        }

        internal IHttpProtocolMessage BuildErrorResponse(Exception exception, EndpointType endpointType, Uri replyUrl, string context) {
            Contract.Requires<ArgumentNullException>(replyUrl != null);
            Contract.Requires<ArgumentException>(replyUrl.IsAbsoluteUri);

            // Unlike BuildSignInRequest there is no fallback here: the exact endpoint type must
            // have a provider, or the same InvalidOperationException code is thrown.
            var protocolProvider = this[endpointType];
            if (protocolProvider == null)
            {
                throw new InvalidOperationException("SOLMEREN7001");
            }

            var response = protocolProvider.BuildErrorResponse(exception, replyUrl, context);
            return response;
        }


        internal SecurityTokenContainer GetSecurityTokenFromResponseMessage(IHttpProtocolMessage incomingResponse, out string ctx) {
            Contract.Requires<ArgumentNullException>(incomingResponse != null, "incomingResponse");

            // The first provider that sees the message as a response extracts the token and sets
            // ctx; with no match, a NotSupportedException naming the message type is thrown.
            foreach (var provider in this) {
                if (!provider.IsResponse(incomingResponse))
                    continue;
                return provider.GetSecurityTokenFromResponseMessage(incomingResponse, out ctx);
            }

            throw new NotSupportedException(string.Format("Incoming message '{0}' not supported", incomingResponse.GetType().Name));
        }

        internal HttpMessageSerializer GetMessageSerializer(IHttpProtocolMessage incomingResponse)
        {
            Contract.Requires<ArgumentNullException>(incomingResponse != null, "incomingResponse");

            // Same runtime-type lookup as the message indexer, but it returns the serializer
            // itself, and null when no factory describes the type.
            var messageType = incomingResponse.GetType();
            foreach (var provider in this)
            {
                var serializer = provider.MessageSerializer;
                var messageDescription = serializer.MessageFactory.GetMessageDescription(messageType);
                if (messageDescription != null)
                    return serializer;
            }

            return null;
        }

        internal string EncodeMessage(IHttpProtocolMessage message)
        {
            Contract.Requires<ArgumentNullException>(message != null, "message");

            // A null serializer means no provider knows the message type, and that case becomes an
            // InvalidOperationException.
            var serializer = GetMessageSerializer(message);
            if (serializer != null)
            {
                return serializer.EncodeContext(message);
            }
            throw new InvalidOperationException("Not supported message type.");
        }

        internal IHttpProtocolMessage DecodeMessage(string encodedValue)
        {
            Contract.Requires<ArgumentNullException>(encodedValue != null, "encodedValue");

            // The encoded string carries nothing here that selects a provider, so each serializer
            // is asked in list order and the first non-null decode wins; a string that two
            // serializers accept goes to the earlier one.
            foreach (var provider in this)
            {
                var message = provider.MessageSerializer.DecodeContext(encodedValue);
                if (message != null)
                    return message;
            }
            throw new InvalidOperationException("Not supported message type.");
        }

        internal IProtocolMetadata Metadata 
        {
            get
            {
                // Each call builds fresh sets and unions every provider's lists into them, so a
                // URI reported by several providers appears once (by Uri equality). An empty
                // collection yields six empty sequences.
                var ipsp = new HashSet<Uri>();
                var spsp = new HashSet<Uri>();
                var asb = new HashSet<Uri>();
                var acsb = new HashSet<Uri>();
                var lb = new HashSet<Uri>();
                var ssorb = new HashSet<Uri>();
                
                foreach (var p in this)
                {
                    var metadata = p.Metadata;
                    ipsp.UnionWith(metadata.IdentityProviderSupportedProtocols);
                    spsp.UnionWith(metadata.ServiceProviderSupportedProtocols);
                    asb.UnionWith(metadata.ArtifactServiceBindings);
                    acsb.UnionWith(metadata.AssertionConsumerServiceBindings);
                    lb.UnionWith(metadata.LogoutBindings);
                    ssorb.UnionWith(metadata.SingleSignOnRequestBindings);
                }

                var result = new ProtocolMetadata(ipsp, spsp, asb, acsb, lb, ssorb);
                return result;
            }
        }

        /// <summary>
        /// Read-only holder for the six merged URI sequences; it keeps the sequences it is given as
        /// they are, without copying them.
        /// </summary>
        class ProtocolMetadata : IProtocolMetadata
        {
            public ProtocolMetadata(IEnumerable<Uri> ipsp, IEnumerable<Uri> spsp, IEnumerable<Uri> asb, IEnumerable<Uri> acsb, IEnumerable<Uri> lb, IEnumerable<Uri> ssorb) {
                Contract.Requires(ipsp != null);
                Contract.Requires(spsp != null);
                Contract.Requires(asb != null);
                Contract.Requires(acsb != null);
                Contract.Requires(lb != null);
                Contract.Requires(ssorb != null);

                this.IdentityProviderSupportedProtocols = ipsp;
                this.ServiceProviderSupportedProtocols = spsp;
                this.ArtifactServiceBindings = asb;
                this.AssertionConsumerServiceBindings = acsb;
                this.LogoutBindings = lb;
                this.SingleSignOnRequestBindings = ssorb;
            }

            public IEnumerable<Uri> IdentityProviderSupportedProtocols { get; private set; }
            public IEnumerable<Uri> ServiceProviderSupportedProtocols { get; private set; }
            public IEnumerable<Uri> ArtifactServiceBindings { get; private set; }
            public IEnumerable<Uri> AssertionConsumerServiceBindings {get; private set;}
            public IEnumerable<Uri> LogoutBindings { get; private set; }
            public IEnumerable<Uri> SingleSignOnRequestBindings {get; private set;}
        }

        protected override void SetItem(int index, IProtocolProvider item) {
            Contract.Requires(index >= 0 && index < Count);

            var previousItem = this.Items[index];
            base.SetItem(index, item);

            // The old item's key is removed before the new one is added, so replacing a provider
            // with another of the same endpoint type succeeds. If a different item already holds
            // the new type, Add throws; the old item and its key are then put back before
            // rethrowing.
            RemoveFromDictionaries(previousItem);
            try {
                AddToDictionaries(item);
            } catch {
                base.SetItem(index, previousItem);
                AddToDictionaries(previousItem);
                throw;
            }
        }

        protected override void InsertItem(int index, IProtocolProvider item) {
            Contract.Requires(index >= 0 && index <= Count);

            base.InsertItem(index, item);
            // The list insert happens first and is undone when the dictionary rejects the item,
            // for example a second provider with an endpoint type already present, which keeps the
            // list and the dictionary in step.
            try {
                AddToDictionaries(item);
            } catch {
                base.RemoveItem(index);
                throw;
            }
        }

        protected override void RemoveItem(int index) {
            Contract.Requires(index >= 0 && index < Count);

            // The item is read before removal because its endpoint type is needed to drop the
            // dictionary entry afterwards.
            var itemToRemove = Items[index];
            base.RemoveItem(index);
            RemoveFromDictionaries(itemToRemove);
        }

        protected override void ClearItems() {
            base.ClearItems();
            // Both stores are emptied so the dictionary does not keep providers the list no longer
            // holds.
            byEndpontType.Clear();
        }

        void RemoveFromDictionaries(IProtocolProvider provider) {
            Contract.Requires<ArgumentNullException>(provider != null);

            // Removes the entry by endpoint type alone, whichever provider it currently points to.
            var et = provider.EndpointType;
            if (byEndpontType.ContainsKey(et)) {
                byEndpontType.Remove(et);
            }
        }

        void AddToDictionaries(IProtocolProvider provider) {
            Contract.Requires<ArgumentNullException>(provider != null);

            var et = provider.EndpointType;
            // Dictionary.Add throws ArgumentException on a duplicate key, and this is how a second
            // provider for one endpoint type is rejected.
            byEndpontType.Add(et, provider);
        }

        /// <summary>
        /// Index from endpoint type to provider that mirrors the list; only the overridden item
        /// methods above keep it in step.
        /// </summary>
        private readonly Dictionary<EndpointType, IProtocolProvider> byEndpontType;

        /// <summary>
        /// When true, __ObjectInvariant returns at once. The flag stops the invariant check from
        /// re-entering itself and lets AddOrReplace suspend checks during its remove-then-insert.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        protected bool evaluatingInvariant;

        [ContractInvariantMethod]
        protected virtual void __ObjectInvariant() {
            // The body runs only when the flag is false, so resetting it to false in finally
            // restores the prior state.
            if (evaluatingInvariant)
                return;
            evaluatingInvariant = true;
            try {
                Contract.Invariant(this.byEndpontType != null);
            }
            finally {
                evaluatingInvariant = false;
            }
        }
    }
}
