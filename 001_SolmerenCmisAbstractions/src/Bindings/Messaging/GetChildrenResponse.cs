using Solmeren.Cmis.Abstractions.Bindings.Internals;
using System.Collections.Generic;

namespace Solmeren.Cmis.Abstractions.Bindings.Messaging
{
    /// <summary>
    /// Response object wrapping the node list of folder children. This wrapper has 7 main sections:
    /// the request properties, the array of child Objects, optional Paging Output properties,
    /// optional Extensions, and response context information. This object MUST NOT be null.
    /// 
    /// The array of objects MAY be empty.
    /// 
    /// HasMoreItems MUST be true if the total number of items to return is greater than maxItems and more items are available; MUST be false otherwise.
    /// 
    /// NumItems MUST be the total number of items available in the collection.
    /// If the number of items can not be determined or repositoryInfo.Capabilities.HasMoreItems is false,
    /// the response MUST have a null value for “numItems”.
    /// </summary>
#pragma warning disable CA1710
    public class GetChildrenResponse: ObjectInFolderCollection, IResponseMessage, IExtensionData
    {
        /// <summary>
        /// </summary>
        /// <param name="items"></param>
        public GetChildrenResponse(IEnumerable<IObjectInFolder> items) : this(items, false, null, null)
        {
        }

        /// <summary>
        /// A null extension is passed on to the Extensions setter; null items goes to AddRange
        /// unchecked.
        /// </summary>
        public GetChildrenResponse(IEnumerable<IObjectInFolder> items, bool hasMoreItems, long? numItems, IDictionary<string, object> extension)
        {
            // Children are added in the given order, which keeps any ordering the request asked
            // for.
            this.AddRange(items);
            // The single-argument constructor passes false and null here, so a response built that
            // way reports no more items and an unknown total.
            this.HasMoreItems = hasMoreItems;
            this.NumItems = numItems;
            // The setter copies the dictionary, so the caller's instance is not shared.
            this.Extensions = extension;
        }

        #region IExtensionData Members
        /// <summary>
        /// Collection of extensions.
        /// </summary>
        public IDictionary<string, object> Extensions
        {
            // Returns the live dictionary, so callers can add entries directly.
            get
            {
                return this.extension;
            }
            set
            {
                // A new dictionary is created on every set, so the caller's instance is not kept.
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
#pragma warning restore CA1710
}
