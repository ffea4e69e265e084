using System;
using System.Collections.Generic;

namespace Solmeren.Cmis.Abstractions.Bindings.Messaging
{
    /// <summary>
    /// deleteObject Web Service request.
    /// </summary>
    public class DeleteObjectRequest : RequestMessageExtension
    {
        /// <summary>
        /// Creates a new instance of the Delete Object request message.
        /// </summary>
        /// <param name="repositoryId">The repository id.</param>
        /// <param name="objectId">The object id.</param>
        /// <param name="extension">The extension.</param>
        public DeleteObjectRequest(RepositoryId repositoryId, ObjectId objectId, IDictionary<string, object> extension = null)
            : base(repositoryId, extension)
        {
            // The object id is required at construction, and a null value throws.
            ObjectId = objectId ?? throw new ArgumentNullException(nameof(objectId));
        }

        /// <summary>
        /// Creates a new instance of the Delete Object request message.
        /// </summary>
        /// <param name="repositoryId">The repository id.</param>
        /// <param name="objectId">The object id.</param>
        /// <param name="allVersions">If true then delete the object and all of its version.</param>
        /// <param name="extension">The extension.</param>
        public DeleteObjectRequest(RepositoryId repositoryId, ObjectId objectId, bool? allVersions,
            IDictionary<string, object> extension = null)
            : this(repositoryId, objectId, extension)
        {
            // A null AllVersions leaves the choice unspecified, which is distinct from false.
            AllVersions = allVersions;
        }

        /// <summary>
        /// Gets or sets the object id.
        /// </summary>
        public ObjectId ObjectId { get; set; }

        /// <summary>
        /// Gets or sets if true then delete all object versions.
        /// </summary>
        public bool? AllVersions { get; set; }
    }
}
