using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Solmeren.Cmis.Abstractions.Bindings.Messaging
{
    /// <summary>
    /// getFolderTree Web Service response.
    /// </summary>
    public class GetFolderTreeResponse : Collection<IObjectInFolderContainer>, IResponseMessage
    {
        /// <summary>
        /// Creates a new instance of the Get Folder Tree response message.
        /// </summary>
        public GetFolderTreeResponse()
        {
        }

        /// <summary>
        /// Creates a new instance of the Get Folder Tree response message.
        /// </summary>
        /// <param name="items">The Folder values.</param>
        public GetFolderTreeResponse(IEnumerable<IObjectInFolderContainer> items)
        {
            // The collection starts empty and takes the items in the order the enumerable yields
            // them. The parameterless constructor leaves the response empty.
            this.AddRange(items);
        }
    }
}
