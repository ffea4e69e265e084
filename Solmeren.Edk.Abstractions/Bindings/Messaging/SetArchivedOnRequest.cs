using System;
using Solmeren.Cmis.Abstractions.Bindings;
using Solmeren.Cmis.Abstractions.Bindings.Messaging;

namespace Solmeren.Edk.Abstractions.Bindings.Messaging
{
    /// <summary>
    /// setArchivedOn Web Service request.
    /// </summary>
    public class SetArchivedOnRequest : RequestMessageBase
    {
        /// <summary>
        /// Creates a new instance of the Set Archived On request message.
        /// </summary>
        /// <param name="repositoryId">The repository id.</param>
        /// <param name="documentId">The document id.</param>
        public SetArchivedOnRequest(RepositoryId repositoryId, DocumentId documentId)
            : base(repositoryId)
        {
            DocumentId = documentId ?? throw new ArgumentNullException(nameof(documentId));
        }

        /// <summary>
        /// Gets or sets the document id.
        /// </summary>
        public DocumentId DocumentId { get; set; }
    }
}
