using System;
using System.Collections.Generic;

namespace Solmeren.Cmis.Abstractions.Bindings.Messaging
{
    /// <summary>
    /// createPolicy Web Service request.
    /// </summary>
    public class CreatePolicyRequest : RequestMessageBase
    {
        /// <summary>
        /// Creates a new instance of the Create Policy request message.
        /// </summary>
        /// <param name="repositoryId">The repository id.</param>
        /// <param name="properties">The properties.</param>
        public CreatePolicyRequest(RepositoryId repositoryId, IPropertyDictionary properties)
            : base(repositoryId)
        {
            // This request derives from RequestMessageBase and takes no extension data. Properties
            // are its only checked argument.
            Properties = properties ?? throw new ArgumentNullException(nameof(properties));
        }

        /// <summary>
        /// Creates a new instance of the Create Policy request message.
        /// </summary>
        /// <param name="repositoryId">The repository id.</param>
        /// <param name="properties">The properties.</param>
        /// <param name="folderId">The Folder id.</param>
        /// <param name="policies">The policies.</param>
        /// <param name="addAces">The ADD's access controls.</param>
        /// <param name="removeAces">The REMOVE access controls.</param>
        public CreatePolicyRequest(RepositoryId repositoryId, IPropertyDictionary properties, FolderId folderId,
            IEnumerable<string> policies, IAcl addAces,
            IAcl removeAces)
            : this(repositoryId, properties)
        {
            // The folder, policies and ACL values are optional and stored as given, including
            // null.
            FolderId = folderId;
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
        /// Gets or sets the ADD access controls.
        /// </summary>
        public IAcl AddAces { get; set; }

        /// <summary>
        /// Gets or sets the REMOVE access controls.
        /// </summary>
        public IAcl RemoveAces { get; set; }
    }
}
