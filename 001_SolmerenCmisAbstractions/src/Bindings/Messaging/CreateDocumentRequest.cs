using System;
using System.Collections.Generic;
using Solmeren.Cmis.Abstractions.Constants;

namespace Solmeren.Cmis.Abstractions.Bindings.Messaging
{
    /// <summary>
    /// createDocument Web Service request.
    /// </summary>
    public class CreateDocumentRequest : RequestMessageExtension
    {
        /// <summary>
        /// Creates a new instance of the Create Document request message.
        /// </summary>
        /// <param name="repositoryId">The repository id.</param>
        /// <param name="properties">The properties.</param>
        /// <param name="extension">The extension.</param>
        public CreateDocumentRequest(RepositoryId repositoryId, IPropertyDictionary properties,
            IDictionary<string, object> extension = null)
            : base(repositoryId, extension)
        {
            // Properties are required for document creation, and a null value throws before any
            // optional value is stored.
            Properties = properties ?? throw new ArgumentNullException(nameof(properties));
        }

        /// <summary>
        /// Creates a new instance of the Create Document request message.
        /// </summary>
        /// <param name="repositoryId">The repository id.</param>
        /// <param name="properties">The properties.</param>
        /// <param name="folderId">The Folder identifier.</param>
        /// <param name="contentStream">The content stream.</param>
        /// <param name="versioningState">The versioning state.</param>
        /// <param name="policies">The policies.</param>
        /// <param name="addAces">The ADD acess controls.</param>
        /// <param name="removeAces">The remove access controls.</param>
        /// <param name="extension">The extension.</param>
        public CreateDocumentRequest(RepositoryId repositoryId, IPropertyDictionary properties, FolderId folderId,
            IContentStream contentStream, VersioningState? versioningState, IEnumerable<string> policies, IAcl addAces,
            IAcl removeAces, IDictionary<string, object> extension = null)
            : this(repositoryId, properties, extension)
        {
            // The folder, content stream, policies and ACL values are all optional and stored as
            // given, including null.
            FolderId = folderId;
            ContentStream = contentStream;
            VersioningState = versioningState;
            Policies = policies;
            AddAces = addAces;
            RemoveAces = removeAces;
        }

        /// <summary>
        /// Gets or sets the properties.
        /// </summary>
        public IPropertyDictionary Properties { get; set; }

        /// <summary>
        /// Gets or sets the Folder identifier.
        /// </summary>
        public FolderId FolderId { get; set; }

        /// <summary>
        /// Gets or sets the content stream.
        /// </summary>
        public IContentStream ContentStream { get; set; }

        /// <summary>
        /// Gets or sets the versioning state.
        /// </summary>
        public VersioningState? VersioningState { get; set; }

        /// <summary>
        /// Gets or sets the policies.
        /// </summary>
        public IEnumerable<string> Policies { get; set; }

        /// <summary>
        /// Gets or sets the ADD access controls.
        /// </summary>
        public IAcl AddAces { get; set; }

        /// <summary>
        /// Gets or sets the remove access controls.
        /// </summary>
        public IAcl RemoveAces { get; set; }
    }
}
