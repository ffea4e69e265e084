using Solmeren.Cmis.Abstractions.Bindings.Internals;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Solmeren.Cmis.Abstractions.Bindings.Messaging
{
    /// <summary>
    /// Response object wrapping the hierarchical descendant list.
    /// This wrapper has 7 main sections: the request properties, 
    /// the array of descendant list, optional Paging Output properties,
    /// optional Extensions, and response context information.
    /// This object MUST NOT be null.
    /// 
    /// The array of objects MAY be empty if the requested folder has no
    /// descendants and the depth property is set to something other than 0.
    /// 
    /// HasMoreItems MUST be true if the total number of items to return is greater than maxItems and more items are available; MUST be false otherwise.
    /// 
    /// NumItems MUST be the total number of items available in the collection.
    /// If the number of items can not be determined or repositoryInfo.Capabilities.HasMoreItems is false,
    /// the response MUST have a null value for “numItems”.
    /// </summary>
#pragma warning disable CA1710
    public class GetDescendantsResponse : Collection<IObjectInFolderContainer>, IResponseMessage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GetDescendantsResponse"/> class.
        /// </summary>
        public GetDescendantsResponse() : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GetDescendantsResponse"/> class.
        /// </summary>
        /// <param name="items">The items.</param>
        public GetDescendantsResponse(IEnumerable<IObjectInFolderContainer> items)
        {
            // The top-level containers are added in order; each one carries its own nested
            // children.
            this.AddRange(items);
        }

    }
#pragma warning restore CA1710
}
