using Solmeren.Cmis.Abstractions.Bindings.Internals;
using System;
using System.Collections.Generic;

namespace Solmeren.Cmis.Abstractions.Bindings.Messaging
{
    /// <summary>
    /// Create the request message for the GetFolderParent call.
    /// </summary>
    public class GetFolderParentRequest : RequestMessageExtension
    {

        /// <summary>
        /// 
        /// </summary>
        /// <param name="repositoryId"></param>
        /// <param name="folderId"></param>
        public GetFolderParentRequest(RepositoryId repositoryId, FolderId folderId, IDictionary<string, object> extension = null) : base(repositoryId, extension)
        {
            // The folder whose parent is wanted must be given; a null value throws right away.
            this.FolderId = folderId ?? throw new ArgumentNullException(nameof(folderId));
        }

        public GetFolderParentRequest(RepositoryId repositoryId, FolderId folderId, string filter, IDictionary<string, object> extension = null) : this(repositoryId, folderId, extension)
        {
            // Null means no filter was given, and the repository's default set of properties
            // applies.
            this.Filter = filter;
        }

        /// <summary>
        /// Gets or sets the folder identifier.
        /// </summary>
        /// <value>
        /// The folder identifier.
        /// </value>
        /// <a href='http://docs.oasis-open.org/cmis/CMIS/v1.0/os/cmis-spec-v1.0.html#_Toc243905475'>
        /// 2.1.10.1 Input</a>
        public FolderId FolderId { get; set; }

        /// <summary>
        /// Gets or sets the filter.
        /// </summary>
        /// <value>
        /// The filter.
        /// </value>
        /// <a href='http://docs.oasis-open.org/cmis/CMIS/v1.0/os/cmis-spec-v1.0.html#_Toc243905475'>
        /// 2.1.10.1 Input</a>
        public string Filter { get; set; }
    }
}
