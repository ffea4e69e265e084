using System;
using System.Collections.Generic;

namespace Solmeren.Cmis.Abstractions.Bindings.Messaging
{
    /// <summary>
    /// moveObject Web Service request.
    /// </summary>
    public class MoveObjectRequest : RequestMessageExtension
    {
        /// <summary>
        /// Creates a new instance of the Move Object request message.
        /// </summary>
        /// <param name="repositoryId">The repository id.</param>
        /// <param name="objectId">The object id.</param>
        /// <param name="sourceFolderId">The source Folder id.</param>
        /// <param name="targetFolderId">The target Folder id.</param>
        /// <param name="extension">The extension.</param>
        public MoveObjectRequest(
            RepositoryId repositoryId,
            ObjectId objectId,
            FolderId sourceFolderId,
            FolderId targetFolderId,
            IDictionary<string, object> extension = null)
            : base(repositoryId, extension)
        {
            // All three ids are required and checked in this order, so when several are null, the
            // exception names objectId first, then targetFolderId.
            ObjectId = objectId ?? throw new ArgumentNullException(nameof(objectId));
            // The target folder is checked before the source folder.
            TargetFolderId = targetFolderId ?? throw new ArgumentNullException(nameof(targetFolderId));
            // The source folder is checked last. All three ids are read-only after construction
            // because their setters are private.
            SourceFolderId = sourceFolderId ?? throw new ArgumentNullException(nameof(sourceFolderId));
        }

        /// <summary>
        /// Gets the object id.
        /// </summary>
        public ObjectId ObjectId { get; private set; }

        /// <summary>
        /// Gets the target Folder id.
        /// </summary>
        public FolderId TargetFolderId { get; private set; }

        /// <summary>
        /// Gets the source Folder id.
        /// </summary>
        public FolderId SourceFolderId { get; private set; }
    }
}
