using Solmeren.Cmis.Abstractions.Bindings.Internals;
using System;
using System.Collections.Generic;

namespace Solmeren.Cmis.Abstractions.Bindings.Messaging
{
    /// <summary>
    /// Response object containing Objects meeting the query criteria.
    /// 
    /// HasMoreItems must be true if the total number of items to return is greater
    /// than maxItems and more items are available; must be false otherwise.
    /// 
    /// NumItems MUST be the total number of items available in the collection.
    /// If the number of items can not be determined or repositoryInfo.Capabilities.HasMoreItems
    /// isfalse, the response MUST have a null value for “numItems”.
    /// </summary>
    public class QueryResponse : ObjectCollection, IResponseMessage, IExtensionData
    {
        /// <summary>
        /// Null items is rejected, but an empty sequence is allowed and gives an empty result page.
        /// </summary>
        public QueryResponse(IEnumerable<IObjectInfo> items, bool hasMoreItems, long? numItems, IDictionary<string, object> extension)
        {
            if (items == null)
            {
                throw new ArgumentNullException(nameof(items));
            }

            // Items are added in the order given, which keeps the repository's ordering of
            // results.
            this.AddRange(items); 
            this.HasMoreItems = hasMoreItems;
            // Null NumItems means the total is unknown; it is not set to the page size.
            this.NumItems = numItems;
            // Copied by the setter, so the caller's dictionary is not kept.
            this.Extensions = extension;
        }

        #region IExtensionData Members
        /// <summary>
        /// Collection of extensions
        /// </summary>
#pragma warning disable CA1819
        public IDictionary<string, object> Extensions
        {
            // Returns the live dictionary, so callers can add entries directly.
            get
            {
                return this.extension;
            }
            set
            {
                // A new dictionary is created on every set, so the caller's instance is not
                // shared.
                this.extension = new Dictionary<string, object>();
                this.extension.AddRange(value);
            }
        }
#pragma warning restore CA1819
        /// <summary>
        /// Starts empty so the getter is never null.
        /// </summary>
        private IDictionary<string, object> extension = new Dictionary<string, object>();
        #endregion
    }
}
