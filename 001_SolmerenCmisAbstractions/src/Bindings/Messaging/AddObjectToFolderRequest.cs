using Solmeren.Cmis.Abstractions.Bindings.Internals;
using System;
using System.Collections.Generic;

namespace Solmeren.Cmis.Abstractions.Bindings.Messaging
{
    /// <summary>
    /// Create the request message for the AddObjectToFolder call.
    /// </summary>
    public class AddObjectToFolderRequest : RequestMessageExtension
    {
        /// <summary>
        /// Both the object and the target folder are required, because the call has no meaning
        /// without either one.
        /// </summary>
        public AddObjectToFolderRequest(RepositoryId repositoryId, ObjectId objectId, FolderId folderId, IDictionary<string, object> extension = null) : base(repositoryId, extension)
        {
            this.ObjectId = objectId ?? throw new ArgumentNullException(nameof(objectId));
            this.FolderId = folderId ?? throw new ArgumentNullException(nameof(folderId));
        }

        public AddObjectToFolderRequest(RepositoryId repositoryId, ObjectId objectId, FolderId folderId, 
                                        bool? allVersions,
                                        IDictionary<string, object> extension = null) : this(repositoryId, objectId, folderId, extension)
        {
            // Null leaves the all-versions choice to the repository.
            this.AllVersions = allVersions;
        }

        /// <summary>
        /// Gets or sets the source identifier.
        /// </summary>
        /// <value>
        /// The source identifier.
        /// </value>
        /// <a href='http://docs.oasis-open.org/cmis/CMIS/v1.0/os/cmis-spec-v1.0.html#_Toc243905479'>2.1.13.1 Input</a>
        public ObjectId ObjectId { get; set; }

        /// <summary>
        /// Gets or sets the target identifier.
        /// </summary>
        /// <value>
        /// The target identifier.
        /// </value>
        /// <a href='http://docs.oasis-open.org/cmis/CMIS/v1.0/os/cmis-spec-v1.0.html#_Toc243905479'>2.1.13.1 Input</a>
        public FolderId FolderId { get; set; }

        /// <summary>
        /// Says whether all versions of the object are filed into the folder, or only the given
        /// version.
        /// </summary>
        public bool? AllVersions { get; set; }
    }
}
