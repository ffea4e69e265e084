using System;
using System.Collections.Generic;

namespace Solmeren.Cmis.Abstractions.Bindings.Messaging
{
    /// <summary>
    /// appendContentStream Web Service request.
    /// </summary>
    public class AppendContentStreamRequest : RequestMessageExtension
    {
        /// <summary>
        /// Creates new instance of the Append Content Stream request message.
        /// </summary>
        /// <param name="repositoryId">The repository id.</param>
        /// <param name="objectId">The Document id.</param>
        /// <param name="contentStream">The content stream.</param>
        /// <param name="extension">The extension.</param>
        public AppendContentStreamRequest(
            RepositoryId repositoryId,
            ObjectId objectId,
            IContentStream contentStream,
            IDictionary<string, object> extension = null)
            : base(repositoryId, extension)
        {
            // The object id is checked before the content stream. When both are null, the
            // exception names objectId.
            ObjectId = objectId ?? throw new ArgumentNullException(nameof(objectId));
            // The content stream is required even for a chunk append. Both required values are
            // read-only after construction because their setters are private.
            ContentStream = contentStream ?? throw new ArgumentNullException(nameof(contentStream));
        }

        /// <summary>
        /// Creates new instance of the Append Content Stream request message.
        /// </summary>
        /// <param name="repositoryId">The repository id.</param>
        /// <param name="objectId">The Document id.</param>
        /// <param name="isLastChunk">If true then the content stream is the last chunk.</param>
        /// <param name="changeToken">The checkout change token.</param>
        /// <param name="contentStream">The content stream.</param>
        /// <param name="extension">The extension.</param>
        public AppendContentStreamRequest(
            RepositoryId repositoryId,
            ObjectId objectId,
            bool? isLastChunk,
            string changeToken,
            IContentStream contentStream,
            IDictionary<string, object> extension = null)
            : this(repositoryId, objectId, contentStream, extension)
        {
            // The required values were validated by the chained constructor. A null IsLastChunk
            // leaves the last-chunk state unspecified rather than false.
            IsLastChunk = isLastChunk;
            ChangeToken = changeToken;
        }

        /// <summary>
        /// Gets the object id.
        /// </summary>
        public ObjectId ObjectId { get; private set; }

        /// <summary>
        /// Gets or sets true if the content stream is the last chunk in the content stream.
        /// </summary>
        public bool? IsLastChunk { get; set; }

        /// <summary>
        /// Gets or sets the checkout change token.
        /// </summary>
        public string ChangeToken { get; set; }

        /// <summary>
        /// Gets the content stream.
        /// </summary>
        public IContentStream ContentStream { get; private set; }
    }
}
