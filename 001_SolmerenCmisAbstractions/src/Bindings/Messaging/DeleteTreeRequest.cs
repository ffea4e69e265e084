using System;
using System.Collections.Generic;

namespace Solmeren.Cmis.Abstractions.Bindings.Messaging
{
    /// <summary>
    /// deleteTree Web Service request.
    /// </summary>
    public class DeleteTreeRequest : RequestMessageExtension
    {
        /// <summary>
        /// Creates a new instance of the Delete Tree request message.
        /// </summary>
        /// <param name="repositoryId">The repository id.</param>
        /// <param name="folderId">The Folder id.</param>
        /// <param name="extension">The extension.</param>
        public DeleteTreeRequest(RepositoryId repositoryId, FolderId folderId, IDictionary<string, object> extension = null)
            : base(repositoryId, extension)
        {
            // The folder id is required at construction, and a null value throws before any option
            // is stored.
            FolderId = folderId ?? throw new ArgumentNullException(nameof(folderId));
        }

        /// <summary>
        /// Creates a new instance of the Delete Tree request message.
        /// </summary>
        /// <param name="repositoryId">The repository id.</param>
        /// <param name="folderId">The Folder id.</param>
        /// <param name="allVersions">All versions.</param>
        /// <param name="unfileObjects">Unfile objects.</param>
        /// <param name="continueOnFailure">Continue on failure.</param>
        /// <param name="extension">The extension.</param>
        public DeleteTreeRequest(RepositoryId repositoryId, FolderId folderId, bool? allVersions,
            UnfileObject? unfileObjects, bool? continueOnFailure, IDictionary<string, object> extension = null)
            : this(repositoryId, folderId, extension)
        {
            // All three options are nullable, and null means the caller did not specify that
            // option.
            AllVersions = allVersions;
            UnfileObjects = unfileObjects;
            ContinueOnFailure = continueOnFailure;
        }

        /// <summary>
        /// Gets or sets the Folder id.
        /// </summary>
        public FolderId FolderId { get; set; }

        /// <summary>
        /// Gets or sets the all versions.
        /// </summary>
        /// <value>The all versions.</value>
        public bool? AllVersions { get; set; }

        /// <summary>
        /// Gets or sets the unfile objects.
        /// </summary>
        public UnfileObject? UnfileObjects { get; set; }

        /// <summary>
        /// Gets or sets the continue on failure.
        /// </summary>
        public bool? ContinueOnFailure { get; set; }
    }
}
