using System.Collections.Generic;

namespace Solmeren.Cmis.Abstractions.Bindings.Messaging
{
    /// <summary>
    /// Response of the remove object to folder call.
    /// </summary>
    public class RemoveObjectFromFolderResponse : ResponseMessageExtension
    {
        /// <summary>
        /// Creates the remove object to folder response.
        /// </summary>
        /// <param name="extension">The extension.</param>
        public RemoveObjectFromFolderResponse(IDictionary<string, object> extension) : base(extension)
        {

        }
    }
}
