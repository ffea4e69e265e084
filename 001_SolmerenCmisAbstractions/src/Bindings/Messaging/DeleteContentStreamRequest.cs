using System;
using System.Collections.Generic;

namespace Solmeren.Cmis.Abstractions.Bindings.Messaging
{
    /// <summary>
    /// deleteContentStream Web Service request.
    /// </summary>
    public class DeleteContentStreamRequest : RequestMessageExtension
    {
        /// <summary>
        /// Creates a new instance of the Delete Content Stream request message.
        /// </summary>
        /// <param name="repositoryId">The repository id.</param>
        /// <param name="objectId">The object id.</param>
        /// <param name="extension">The extension.</param>
        public DeleteContentStreamRequest(RepositoryId repositoryId, ObjectId objectId,
            IDictionary<string, object> extension = null)
            : base(repositoryId, extension)
        {
            // The object id is required at construction. The public setter allows it to be
            // replaced afterwards.
            ObjectId = objectId ?? throw new ArgumentNullException(nameof(objectId));
        }

        /// <summary>
        /// Creates a new instance of the Delete Content Stream request message.
        /// </summary>
        /// <param name="repositoryId">The repository id.</param>
        /// <param name="objectId">The object id.</param>
        /// <param name="changeToken">The checkout change token.</param>
        /// <param name="extension">The extension.</param>
        public DeleteContentStreamRequest(RepositoryId repositoryId, ObjectId objectId, string changeToken,
            IDictionary<string, object> extension = null)
            : this(repositoryId, objectId, extension)
        {
            // A null change token means none was supplied.
            ChangeToken = changeToken;
        }

        /// <summary>
        /// Gets or sets the object id.
        /// </summary>
        public ObjectId ObjectId { get; set; }

        /// <summary>
        /// Gets or sets the checkout change token.
        /// </summary>
        public string ChangeToken { get; set; }
    }
}
