using System.Collections.Generic;

namespace Solmeren.Cmis.Abstractions.Bindings.Messaging
{
    /// <summary>
    /// createDocument Web Service response.
    /// </summary>
    public class CreateDocumentResponse : DocumentId, IResponseMessage, IExtensionData
    {
        /// <summary>
        /// The field starts as an empty dictionary, so Extensions is not null before the
        /// constructor assigns it.
        /// </summary>
        private IDictionary<string, object> extension = new Dictionary<string, object>();

        /// <summary>
        /// Creates a new instance of the Create Document response message.
        /// </summary>
        /// <param name="documentId">The Document id.</param>
        /// <param name="extension">The extensions.</param>
        public CreateDocumentResponse(string documentId, IDictionary<string, object> extension)
            : base(documentId)
        {
            // Extensions are copied through the property setter rather than stored by reference.
            Extensions = extension;
        }

        /// <summary>
        /// Gets or sets the extensions.
        /// </summary>
        /// <value>The extensions.</value>
        public IDictionary<string, object> Extensions {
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
