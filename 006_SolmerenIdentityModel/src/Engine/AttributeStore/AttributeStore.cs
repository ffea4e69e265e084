namespace Solmeren.IdentityModel.Engine.AttributeStore {
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;

    using Solmeren.IdentityModel.Configuration;
    using Solmeren.IdentityModel.Threading;

    using System.Diagnostics.Contracts;
    
    /// <summary>
    /// Collects claim values for a subject from the configured attribute stores. Every public query
    /// method returns a collection that is never null, and it is empty when no store or claim
    /// matches.
    /// </summary>
    public class AttributeStore {
        #region Private Types

        /// <summary>
        /// Data that is stored as the state of <see cref="AttributeStore.RetrieveDataCallback"/> asynchronous task.
        /// </summary>
        private class GetClaimsAsyncState {
            #region Constructors

            /// <summary>
            /// Initializes a new instance of the <see cref="GetClaimsAsyncState"/> class.
            /// </summary>
            /// <param name="store">The <see cref="IAttributeStore"/> instance.</param>
            /// <param name="manualEvent">The <see cref="ManualResetEvent"/> object.</param>
            internal GetClaimsAsyncState(IAttributeStore store, ManualResetEvent manualEvent) {
                // The store and the event are fixed when the state is built. Key and Values are
                // set afterwards by whoever starts the query.
                this.Store = store;
                this.ManualEvent = manualEvent;
            }

            #endregion //Constructors
            #region Properties

            /// <summary>
            /// Gets the store.
            /// </summary>
            /// <value>The store.</value>
            internal IAttributeStore Store { get; private set; }

            /// <summary>
            /// Gets the manual event.
            /// </summary>
            /// <value>The manual event.</value>
            internal ManualResetEvent ManualEvent { get; private set; }

            /// <summary>
            /// Gets or sets the key.
            /// </summary>
            /// <value>The key.</value>
            internal IGrouping<string, ClaimDescriptionElement> Key { get; set; }

            /// <summary>
            /// Gets or sets the values.
            /// </summary>
            /// <value>The values.</value>
            internal ICollection<KeyValuePair<string, string[]>> Values { get; set; }

            #endregion //Properties
        }

        #endregion //Private Types

        #region Fields
        
        /// <summary>
        /// Stores the configured attribute stores.
        /// </summary>
        private AttributeStoreCollection attributeStores;

        /// <summary>
        /// Stores the defined claim description.
        /// </summary>
        private ClaimDescriptionCollection definedClaimDescription;
        #endregion //Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="AttributeStore"/> class.
        /// </summary>
        public AttributeStore() {
            // The parameterless constructor reads both collections from the current token issuer
            // configuration section instead of taking them as arguments.
            AttributeStoreConfigurationElement attributeStoreConfigurationSection = TokenIssuerSection.Current.AttributeStore;
            this.attributeStores = attributeStoreConfigurationSection.AttrbuteStores;
            this.definedClaimDescription = attributeStoreConfigurationSection.ClaimDescriptions;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AttributeStore"/> class.
        /// </summary>
        /// <param name="attributeStores">The configured attribute stores.</param>
        /// <param name="definedClaimDescription">The defined claim description.</param>
        public AttributeStore(AttributeStoreCollection attributeStores, ClaimDescriptionCollection definedClaimDescription) {
            Contract.Requires<ArgumentNullException>(attributeStores != null, "attributeStores != null");
            Contract.Requires<ArgumentNullException>(definedClaimDescription != null, "definedClaimDescription != null");

            this.attributeStores = attributeStores;
            this.definedClaimDescription = definedClaimDescription;
        }

        #endregion //Constructors

        #region Public Methods

        /// <summary>
        /// Gets the claims.
        /// </summary>
        /// <param name="attributeStoreName">The name of the attribute store to be queried.</param>
        /// <param name="query">The query command.</param>
        /// <param name="nameIdentifier">The name identifier of the subject for the current transaction.</param>
        /// <param name="claimTypes">The list of claim type names for the claims to retrieve.</param>
        /// <returns>A collection of key-value pairs of retrieved claims, in which the key is the claim type uri and the value the claim values.</returns>
        public ICollection<KeyValuePair<string, string[]>> GetClaims(string attributeStoreName, string query, string nameIdentifier, IEnumerable<string> claimTypes) {
            Contract.Requires<ArgumentNullException>(!String.IsNullOrEmpty(attributeStoreName), "!string.IsNullOrEmpty(attributeStoreName)");
            Contract.Requires<ArgumentNullException>(!String.IsNullOrEmpty(nameIdentifier), "!string.IsNullOrEmpty(nameIdentifier)");

            ICollection<KeyValuePair<string, string[]>> result;
            Contract.Assume(this.attributeStores != null);
            Collection<KeyValuePair<string, string[]>> data = new Collection<KeyValuePair<string, string[]>>();
            // Store names are matched here with ordinal, case-sensitive equality, while
            // BeginGetClaims ignores case. A name can therefore resolve in one path and not in the
            // other.
            var selected = this.attributeStores.Cast<AttributeStoreElement>().FirstOrDefault(s => s.Name == attributeStoreName);
            // An unknown store name is not an error. The caller gets an empty collection.
            if (selected == null) {
                result = data;
            } else {
                // This is a deferred query. It is enumerated again at line 140, so the order of
                // the parameters sent and the order of the types read back stay the same only
                // while definedClaimDescription does not change in between.
                var filteredClaimTypes = this.definedClaimDescription.Cast<ClaimDescriptionElement>().Where(d => claimTypes.Contains(d.Type));
                IAttributeStore theStore = selected.GetRuntimeObject();
                var parameterNames = new List<String>();
                // The name identifier is always parameter 0, and the claim parameters follow in
                // configuration order. The stores rely on this layout.
                parameterNames.Add(nameIdentifier);
                parameterNames.AddRange(filteredClaimTypes.Select(p => p.Parameter));

                var async = theStore.BeginExecuteQuery(query, parameterNames.ToArray(), null, null);
                var results = theStore.EndExecuteQuery(async);

                // Results are matched to claim types by position. For example, with types A and B
                // and results [["x"], []], only A is added, because empty or null slots are
                // skipped.
                if(results.Length > 0) {
                    var resultIndex = 0;
                    foreach(var t in filteredClaimTypes.Select(p => p.Type)) {
                        // The index is not checked against results.Length. A store that returns
                        // fewer arrays than there are claim types, but more than zero, will throw
                        // IndexOutOfRangeException.
                        if(results[resultIndex] != null && results[resultIndex].Length > 0) {
                            var singleResult = new KeyValuePair<string, string[]>(t, results[resultIndex]);
                            data.Add(singleResult);
                        }
                        resultIndex++;
                    }
                }

                result = data;
            }
            Contract.Ensures(Contract.Result<ICollection<KeyValuePair<string, string[]>>>() != null);
            return result;
        }

        /// <summary>
        /// Gets the claims.
        /// </summary>
        /// <param name="nameIdentifier">The name identifier of the subject for the current transaction.</param>
        /// <param name="claimTypes">The list of claim type names for the claims to retrieve.</param>
        /// <returns>A collection of key-value pairs of retrieved claims, in which the key is the claim type uri and the value the claim values.</returns>
        public ICollection<KeyValuePair<string, string[]>> GetClaims(string nameIdentifier, IEnumerable<string> claimTypes) {
            Contract.Requires<ArgumentNullException>(!String.IsNullOrEmpty(nameIdentifier), "!string.IsNullOrEmpty(nameIdentifier)");
            Contract.Requires<ArgumentNullException>(claimTypes != null, "claimTypes != null");
            // This runs synchronously. BeginGetClaims has already finished all store queries
            // before it returns.
            ICollection<KeyValuePair<string, string[]>> result = this.EndGetClaims(this.BeginGetClaims(nameIdentifier, claimTypes, null, null));
            Contract.Ensures(Contract.Result<ICollection<KeyValuePair<string, string[]>>>() != null);
            
            return result;
        }

        #endregion //Public Methods

        #region Instance Based Query Related

        /// <summary>
        /// Begins the get claims operation.
        /// </summary>
        /// <param name="nameIdentifier">The name identifier of the subject for the current transaction.</param>
        /// <param name="callback">The asynchronous callback.</param>
        /// <param name="state">The asynchronous state.</param>
        /// <param name="claimTypes">The list of claim type names for the claims to retrieve.</param>
        /// <returns>Asynchronous operation handle.</returns>
        public IAsyncResult BeginGetClaims(string nameIdentifier, IEnumerable<string> claimTypes, AsyncCallback callback, object state) {
            Contract.Requires<ArgumentNullException>(!String.IsNullOrEmpty(nameIdentifier), "!string.IsNullOrEmpty(nameIdentifier)");
            Contract.Requires<ArgumentNullException>(claimTypes != null, "claimTypes != null");
            Contract.Assume(this.definedClaimDescription != null);
            Collection<KeyValuePair<string, string[]>> data = new Collection<KeyValuePair<string, string[]>>();

            List<ManualResetEvent> eventHandles = new List<ManualResetEvent>();

            // Claim descriptions are grouped by their store name, so each store is queried once
            // with all of its requested parameters.
            var groups =
                from d in this.definedClaimDescription.Cast<ClaimDescriptionElement>()
                where claimTypes.Contains(d.Type)
                group d by d.AttributeStore;

            // The groups run in parallel and all of them write to the shared data collection.
            // Parallel.ForEach blocks until every group is done, which is why the result can be
            // wrapped as already completed.
            Parallel.ForEach(
                groups,
                key => {
                    // Groups whose store name is not configured are silently skipped.
                    var selected = this.attributeStores.Cast<AttributeStoreElement>().FirstOrDefault(a => string.Equals(a.Name, key.Key, StringComparison.OrdinalIgnoreCase));

                    if(selected != null) {
                        IAttributeStore theStore = selected.GetRuntimeObject();

                        var parameterNames = new List<String>();
                        parameterNames.Add(nameIdentifier);
                        parameterNames.AddRange(key.Select(c => c.Parameter));

                        // A null query is passed, so each store falls back to its own default
                        // interpretation of the parameters.
                        var result = theStore.BeginExecuteQuery(null, parameterNames.ToArray(), null, null);

                        var results = theStore.EndExecuteQuery(result);

                        if(results.Length > 0) {
                            var resultIndex = 0;
                            foreach(var t in key.Select(c => c.Type)) {
                                if(results[resultIndex] != null && results[resultIndex].Length > 0) {
                                    var singleResult = new KeyValuePair<string, string[]>(t, results[resultIndex]);
                                    // A lock is needed because several ForEach bodies can add to
                                    // the same Collection at the same time. Without it, entries
                                    // could be lost or the list corrupted.
                                    lock(data) {
                                        data.Add(singleResult);
                                    }
                                }
                                resultIndex++;
                            }
                        }
                    }
                });

            // The async result is created already complete. The callback, if any, is handed to it
            // together with the collected data.
            IAsyncResult returnResult = new TypedCompletedAsyncResult<ICollection<KeyValuePair<string, string[]>>>(data, callback, state);
            Contract.Ensures(Contract.Result<IAsyncResult>() != null);
            return returnResult;
        }

        /// <summary>
        /// Ends the get claims operation.
        /// </summary>
        /// <param name="result">The asynchronous operation handle.</param>
        /// <returns>A collection of key-value pairs of retrieved claims, in which the key is the claim type uri and the value the claim values.</returns>
        public ICollection<KeyValuePair<string, string[]>> EndGetClaims(IAsyncResult result) {
            Contract.Requires<ArgumentNullException>(result != null, "result != null");

            // This ends and disposes the async result. Calling it a second time on the same handle
            // is not supported by the shown logic.
            ICollection<KeyValuePair<string, string[]>> retValue = result.EndWithDispose<ICollection<KeyValuePair<string, string[]>>, Microsoft.IdentityModel.Threading.TypedAsyncResult<ICollection<KeyValuePair<string, string[]>>>>();
            Contract.Ensures(Contract.Result<ICollection<KeyValuePair<string, string[]>>>() != null);
            return retValue;
        }

        /// <summary>
        /// Invoked as the completion callback of the retrieve data operation.
        /// </summary>
        /// <param name="result">The asynchronous operation handle.</param>
        private void RetrieveDataCallback(IAsyncResult result) {
            Contract.Requires(result != null, "result != null");
            GetClaimsAsyncState operationState = (GetClaimsAsyncState)result.AsyncState;
            IAttributeStore theStore = operationState.Store;
            IGrouping<string, ClaimDescriptionElement> key = operationState.Key;
            ICollection<KeyValuePair<string, string[]>> data = operationState.Values;
            // This mirrors the positional mapping in BeginGetClaims. Key, Values and Store must
            // all have been set on the state before the query started.
            var results = theStore.EndExecuteQuery(result);

            if(results.Length > 0) {
                var resultIndex = 0;
                foreach(var t in key.Select(c => c.Type)) {
                    if(results[resultIndex] != null && results[resultIndex].Length > 0) {
                        var singleResult = new KeyValuePair<string, string[]>(t, results[resultIndex]);
                        // The lock protects the shared Values collection, because several
                        // callbacks can finish at the same time.
                        lock(data) {
                            data.Add(singleResult);
                        }
                    }
                    resultIndex++;
                }
            }

            // The event is signalled last, so anyone waiting sees all of this store's values
            // already added.
            operationState.ManualEvent.Set();
        }

        #endregion //Instance Based Query Related
    }
}
