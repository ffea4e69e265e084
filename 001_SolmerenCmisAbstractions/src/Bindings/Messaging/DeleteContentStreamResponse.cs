using System.Collections.Generic;

namespace Solmeren.Cmis.Abstractions.Bindings.Messaging
{
    /// <summary>
    /// deleteContentStream Web Service response.
    /// </summary>
    public class DeleteContentStreamResponse : ObjectIdChangeToken, IResponseMessage
    {
        /// <summary>
        /// Creates a new instance of the Delete Content Stream response message.
        /// </summary>
        /// <param name="objectId">The Document identifier.</param>
        /// <param name="changeToken">The checkout change token.</param>
        /// <param name="extension">The extensions.</param>
        public DeleteContentStreamResponse(IObjectId objectId, string changeToken, IDictionary<string, object> extension)
            : base(objectId, changeToken, null)
        {
            // Null is passed to the base for the extension data, and the caller's extensions are
            // assigned afterwards through the Extensions property.
            Extensions = extension;
        }
    }
}
