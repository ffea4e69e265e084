using System.Collections.Generic;
using Solmeren.Cmis.Abstractions.Bindings.Internals;

namespace Solmeren.Cmis.Abstractions.Bindings.Messaging
{
    /// <summary>
    /// Response object containing Documents checked-out in the specified Folder.
    /// 
    /// HasMoreItems must be true if the total number of items to return is greater
    /// than maxItems and more items are available; must be false otherwise.
    /// 
    /// NumItems MUST be the total number of items available in the collection.
    /// If the number of items can not be determined or repositoryInfo.Capabilities.HasMoreItems
    /// isfalse, the response MUST have a null value for “numItems”.
    /// </summary>
    public class GetCheckedOutDocsResponse : ObjectCollection, IResponseMessage
    {
        /// <summary>
        /// Starts empty, with the paging fields at their defaults, for callers that fill it in
        /// afterwards.
        /// </summary>
        public GetCheckedOutDocsResponse()
        {
        }

        public GetCheckedOutDocsResponse(IEnumerable<IObjectInfo> items)
        {
            // The items are passed straight to AddRange without a null check here.
            this.AddRange(items);
        }

        /// <summary>
        /// The items are added first by the chained constructor, and the paging fields are set
        /// afterwards.
        /// </summary>
        public GetCheckedOutDocsResponse(IEnumerable<IObjectInfo> items, bool hasMoreItems, long? numItems) : this(items)
        {
            this.HasMoreItems = hasMoreItems;
            // Null NumItems means the total is unknown.
            this.NumItems = numItems;
        }
    }
}
