using Solmeren.Cmis.Abstractions.Bindings.Internals;
using System;
using System.Collections.Generic;

namespace Solmeren.Cmis.Abstractions.Bindings.Messaging
{
    /// <summary>
    /// Create the request message for the RemoveObjectFromFolder call.
    /// </summary>
    public class RemoveObjectFromFolderRequest : RequestMessageExtension
    {
        /// <summary>
        /// The folder is optional, so only the object id is checked here.
        /// </summary>
        public RemoveObjectFromFolderRequest(RepositoryId repositoryId, ObjectId objectId, IDictionary<string, object> extension = null) : base(repositoryId, extension)
        {
            this.ObjectId = objectId ?? throw new ArgumentNullException(nameof(objectId));
        }

        /// <summary>
        /// A null folderId is accepted and means the folder was not specified.
        /// </summary>
        public RemoveObjectFromFolderRequest(RepositoryId repositoryId, ObjectId objectId, FolderId folderId,
                                        IDictionary<string, object> extension = null) : this(repositoryId, objectId,  extension)
        {
            // Not checked for null, unlike ObjectId.
            this.FolderId = folderId;
        }

        /// <summary>
        /// Gets or sets the source identifier.
        /// </summary>
        /// <value>
        /// The source identifier.
        /// </value>
        /// <a href='http://docs.oasis-open.org/cmis/CMIS/v1.0/os/cmis-spec-v1.0.html#_Toc243905480'>2.1.12.1 Input</a>
        public ObjectId ObjectId { get; set; }
        
        /// <summary>
        /// Gets or sets the FolderId.
        /// </summary>
        /// <value>
        /// The target identifier.
        /// </value>
        /// <a href='http://docs.oasis-open.org/cmis/CMIS/v1.0/os/cmis-spec-v1.0.html#_Toc243905480'>2.1.12.1 Input</a>
        public FolderId FolderId { get; set; }
    }
}
