using System.Collections.Generic;

namespace Solmeren.Cmis.Abstractions.Bindings.Messaging
{
    /// <summary>
    /// createFolder Web Service response.
    /// </summary>
    public class CreateFolderResponse : FolderId, IResponseMessage, IExtensionData
    {
        /// <summary>
        /// The field starts as an empty dictionary, so Extensions is not null before the
        /// constructor assigns it.
        /// </summary>
        private IDictionary<string, object> extension = new Dictionary<string, object>();

        /// <summary>
        /// Creates a new instance of the Create Folder response message.
        /// </summary>
        /// <param name="folderId">The Folder id.</param>
        /// <param name="extension">The extension.</param>
        public CreateFolderResponse(string folderId, IDictionary<string, object> extension)
            : base(folderId)
        {
            // Extensions are copied through the property setter rather than stored by reference.
            Extensions = extension;
        }

        /// <summary>
        /// Gets or sets the Extensions.
        /// </summary>
        /// <value>The extensions.</value>
        public IDictionary<string, object> Extensions
        {
            get => extension;
            set
            {
                // Each set replaces the field with a fresh dictionary, so the caller's dictionary
                // object is never shared.
                extension = new Dictionary<string, object>();
                extension.AddRange(value);
            }
        }
    }
}
