using System.Collections.Generic;

namespace Solmeren.Cmis.Abstractions.Bindings.Messaging
{
    /// <summary>
    /// deleteObject Web Service response.
    /// </summary>
    public class DeleteObjectResponse : ResponseMessageExtension
    {
        /// <summary>
        /// Creates a new instance of the Delete Object response message.
        /// </summary>
        /// <param name="extension">The extensions.</param>
        public DeleteObjectResponse(IDictionary<string, object> extension)
            : base(extension)
        {
        }
    }
}
