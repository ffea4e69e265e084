using System;
using System.Collections.Generic;
using Solmeren.Cmis.Abstractions.Constants;

namespace Solmeren.Cmis.Abstractions.Bindings.Messaging
{
    /// <summary>
    /// createDocumentFromSource Web Service request.
    /// </summary>
    public class CreateDocumentFromSourceRequest : RequestMessageExtension
    {
        /// <summary>
        /// Creates a new instance of the Create Document From Source request message.
        /// </summary>
        /// <param name="repositoryId">The repository id.</param>
        /// <param name="sourceId">The source id.</param>
        /// <param name="properties">The properties.</param>
        /// <param name="extension">The extension.</param>
        public CreateDocumentFromSourceRequest(
            RepositoryId repositoryId,
            string sourceId,
            IPropertyDictionary properties,
            IDictionary<string, object> extension = null)
            : base(repositoryId, extension)
        {
            // Only the source id is required. Properties may be null here, unlike in
            // CreateDocumentRequest, where null properties throw.
            SourceId = sourceId ?? throw new ArgumentNullException(nameof(sourceId));
            Properties = properties;
        }

        /// <summary>
        /// Creates a new instance of the Create Document From Source request message.
        /// </summary>
        /// <param name="repositoryId">The repository id.</param>
        /// <param name="sourceId">The source id.</param>
        /// <param name="properties">The properties.</param>
        /// <param name="folderId">The optional Folder identifier.</param>
        /// <param name="versioningState">The versioning state.</param>
        /// <param name="policies">The optional policies.</param>
        /// <param name="addAces">The optional add ACEs.</param>
        /// <param name="removeAces">The optional remove ACEs.</param>
        /// <param name="extension">The extension.</param>
        public CreateDocumentFromSourceRequest(
            RepositoryId repositoryId,
            string sourceId,
            IPropertyDictionary properties,
            FolderId folderId,
            VersioningState? versioningState,
            IEnumerable<string> policies,
            IAcl addAces,
            IAcl removeAces,
            IDictionary<string, object> extension = null)
            : this(repositoryId, sourceId, properties, extension)
        {
            // These values are optional. A null FolderId or VersioningState is kept as null, which
            // lets the receiver tell them apart from explicit values.
            FolderId = folderId;
            VersioningState = versioningState;
            Policies = policies;
            AddAces = addAces;
            RemoveAces = removeAces;
        }

        /// <summary>
        /// Gets or sets the source id. This is the Document that will be copied.
        /// </summary>
        public string SourceId { get; set; }

        /// <summary>
        /// Gets or sets the properties.
        /// </summary>
        public IPropertyDictionary Properties { get; set; }

        /// <summary>
        /// Gets or sets the Folder identifier.
        /// </summary>
        public FolderId FolderId { get; set; }

        /// <summary>
        /// Gets or sets the versioning state.
        /// </summary>
        public VersioningState? VersioningState { get; set; }

        /// <summary>
        /// Gets or sets the policies.
        /// </summary>
        public IEnumerable<string> Policies { get; set; }

        /// <summary>
        /// Gets or sets the add ACEs.
        /// </summary>
        public IAcl AddAces { get; set; }

        /// <summary>
        /// Gets or sets the remove ACEs.
        /// </summary>
        public IAcl RemoveAces { get; set; }
    }
}
