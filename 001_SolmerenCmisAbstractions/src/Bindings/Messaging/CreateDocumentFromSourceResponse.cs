using System.Collections.Generic;

namespace Solmeren.Cmis.Abstractions.Bindings.Messaging
{
    /// <summary>
    /// createDocumentFromSource Web Service response.
    /// </summary>
    public class CreateDocumentFromSourceResponse : DocumentId, IResponseMessage, IExtensionData
    {
        /// <summary>
        /// The field starts as an empty dictionary, so Extensions is not null before the
        /// constructor assigns it.
        /// </summary>
        private IDictionary<string, object> extension = new Dictionary<string, object>();

        /// <summary>
        /// Create a new instance of the Create Document From Source response message.
        /// </summary>
        /// <param name="documentId">The Document id.</param>
        /// <param name="extension">The extensions.</param>
        public CreateDocumentFromSourceResponse(string documentId, IDictionary<string, object> extension)
            : base(documentId)
        {
            // Assigning through the property copies the extensions into a new dictionary instead
            // of keeping the caller's instance.
            Extensions = extension;
        }
        
        /// <summary>
        /// Gets or sets the extensions.
        /// </summary>
        /// <value>The extensions.</value>
        public IDictionary<string, object> Extensions { get => extension; set
            {
                // A new dictionary is created on every set, so the stored object is never the one
                // passed in.
                extension = new Dictionary<string, object>();
                extension.AddRange(value);
            }
        }
    }
}
