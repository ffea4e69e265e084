using System.Collections.Generic;

namespace Solmeren.Cmis.Abstractions.Bindings.Messaging
{
    /// <summary>
    /// Response of the add object to folder call.
    /// </summary>
    public class AddObjectToFolderResponse : ResponseMessageExtension
    {
        /// <summary>
        /// Creates the add object to folder response.
        /// </summary>
        /// <param name="extension">The extension.</param>
        public AddObjectToFolderResponse(IDictionary<string, object> extension) : base(extension)
        {

        }
    }
}
