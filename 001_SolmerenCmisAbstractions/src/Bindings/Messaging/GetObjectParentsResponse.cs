using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Solmeren.Cmis.Abstractions.Bindings.Messaging
{
    /// <summary>
    /// getObjectParents Web Service response.
    /// </summary>
    public class GetObjectParentsResponse : Collection<IObjectParent>, IResponseMessage
    {
        /// <summary>
        /// Creates a new instance of the Get Object Parents response message.
        /// </summary>
        public GetObjectParentsResponse()
        {
        }

        /// <summary>
        /// Creates a new instance of the Get Object Parents response message.
        /// </summary>
        /// <param name="items">The object values.</param>
        public GetObjectParentsResponse(IEnumerable<IObjectParent> items)
        {
            // Parents are added in the order the source yields them. The parameterless constructor
            // gives an empty response instead.
            this.AddRange(items);
        }
    }
}
