using System;
using System.Collections.Generic;

namespace Solmeren.Cmis.Abstractions.Bindings.Messaging
{
    /// <summary>
    /// createFolder Web Service request.
    /// </summary>
    public class CreateFolderRequest : RequestMessageExtension
    {
        /// <summary>
        /// Creates a new instance of the Create Folder request message.
        /// </summary>
        /// <param name="repositoryId">The repository id.</param>
        /// <param name="properties">The properties.</param>
        /// <param name="folderId">The Folder id.</param>
        /// <param name="extension">The extension.</param>
        public CreateFolderRequest(RepositoryId repositoryId, IPropertyDictionary properties, FolderId folderId,
            IDictionary<string, object> extension = null)
            : base(repositoryId, extension)
        {
            // Properties are checked before the folder id. When both are null, the exception names
            // properties.
            Properties = properties ?? throw new ArgumentNullException(nameof(properties));
            // A folder must be given for folder creation, unlike for documents, where the folder
            // id is optional.
            FolderId = folderId ?? throw new ArgumentNullException(nameof(folderId));
        }

        /// <summary>
        /// Creates a new instance of the Create Folder request message.
        /// </summary>
        /// <param name="repositoryId">The repository id.</param>
        /// <param name="properties">The properties.</param>
        /// <param name="folderId">The Folder id.</param>
        /// <param name="policies">The policies.</param>
        /// <param name="addAces">The ACEs to add.</param>
        /// <param name="removeAces">The ACEs to remove.</param>
        /// <param name="extension">The extension.</param>
        public CreateFolderRequest(RepositoryId repositoryId, IPropertyDictionary properties, FolderId folderId,
            IEnumerable<string> policies, IAcl addAces, IAcl removeAces, IDictionary<string, object> extension = null)
            : this(repositoryId, properties, folderId, extension)
        {
            // Policies and both ACL values are optional and stored as given, including null.
            Policies = policies;
            AddAces = addAces;
            RemoveAces = removeAces;
        }

        /// <summary>
        /// Gets or sets the properties.
        /// </summary>
        public IPropertyDictionary Properties { get; set; }

        /// <summary>
        /// Gets or sets the Folder id.
        /// </summary>
        public FolderId FolderId { get; set; }

        /// <summary>
        /// Gets or sets the policies.
        /// </summary>
        public IEnumerable<string> Policies { get; set; }

        /// <summary>
        /// Gets or sets the ACEs to add.
        /// </summary>
        public IAcl AddAces { get; set; }

        /// <summary>
        /// Gets or sets the ACEs to remove.
        /// </summary>
        public IAcl RemoveAces { get; set; }
    }
}
