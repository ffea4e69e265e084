using System;
using System.Collections.Generic;
using Solmeren.Cmis.Abstractions.Constants;

namespace Solmeren.Cmis.Abstractions.Bindings.Messaging
{
    /// <summary>
    /// createItem Web Service request.
    /// </summary>
    public class CreateItemRequest : RequestMessageExtension
    {
        /// <summary>
        /// Creates a new instance of the Create Item request message.
        /// </summary>
        /// <param name="repositoryId">The repository id.</param>
        /// <param name="properties">The properties.</param>
        /// <param name="extension">The extension.</param>
        public CreateItemRequest(RepositoryId repositoryId, IPropertyDictionary properties,
            IDictionary<string, object> extension = null)
            : base(repositoryId, extension)
        {
            // Properties are required, and a null value throws before any optional value is
            // stored.
            Properties = properties ?? throw new ArgumentNullException(nameof(properties));
        }

        /// <summary>
        /// Creates a new instance of the Create Item request message.
        /// </summary>
        /// <param name="repositoryId">The repository id.</param>
        /// <param name="properties">The properties.</param>
        /// <param name="folderId">The optional Folder id. Required when Unfiling has been enabled.</param>
        /// <param name="addAces">The ADD ACE's.</param>
        /// <param name="removeAces">The REMOVE ACE's.</param>
        /// <param name="extension">The extension.</param>
        public CreateItemRequest(RepositoryId repositoryId, IPropertyDictionary properties,
            FolderId folderId, IAcl addAces, IAcl removeAces, IDictionary<string, object> extension = null)
            : this(repositoryId, properties, extension)
        {
            // The folder and both ACL values are optional here and stored as given, including
            // null.
            FolderId = folderId;
            AddAces = addAces;
            RemoveAces = removeAces;
        }

        /// <summary>
        /// Gets or sets the properties.
        /// </summary>
        public IPropertyDictionary Properties { get; set; }

        /// <summary>
        /// Gets or sets the optional Folder id.
        /// </summary>
        public FolderId FolderId { get; set; }

        /// <summary>
        /// Gets or sets the ADD ACE's.
        /// </summary>
        public IAcl AddAces { get; set; }

        /// <summary>
        /// Gets or sets the REMOVE ACE's.
        /// </summary>
        public IAcl RemoveAces { get; set; }
    }
}
