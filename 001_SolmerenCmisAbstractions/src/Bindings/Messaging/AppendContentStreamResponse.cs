using System.Collections.Generic;

namespace Solmeren.Cmis.Abstractions.Bindings.Messaging
{
    /// <summary>
    /// appendContentStream Web Service response.
    /// </summary>
    public class AppendContentStreamResponse : ObjectIdChangeToken, IResponseMessage
    {
        /// <summary>
        /// Creates new instance of the Append Content Stream response message.
        /// </summary>
        /// <param name="objectId">The Document identifier.</param>
        /// <param name="changeToken">The checkout change token.</param>
        /// <param name="extension">The extensions.</param>
        public AppendContentStreamResponse(IObjectId objectId, string changeToken, IDictionary<string, object> extension)
            : base(objectId, changeToken, null)
        {
            // Null is passed to the base for the extension data, and the caller's extensions are
            // assigned afterwards through the Extensions property.
            Extensions = extension;
        }
    }
}
