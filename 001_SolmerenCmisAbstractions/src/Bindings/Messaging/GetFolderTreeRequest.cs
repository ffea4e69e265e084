using System;
using System.Collections.Generic;

namespace Solmeren.Cmis.Abstractions.Bindings.Messaging
{
    /// <summary>
    /// getFolderTree Web Service request.
    /// </summary>
    public class GetFolderTreeRequest : RequestMessageExtension
    {
        /// <summary>
        /// Creates a new instance of the Get Folder Tree request message.
        /// </summary>
        /// <param name="repositoryId">The repository id.</param>
        /// <param name="folderId">The Folder id.</param>
        /// <param name="extension">The extensions.</param>
        public GetFolderTreeRequest(
            RepositoryId repositoryId,
            FolderId folderId,
            IDictionary<string, object> extension = null)
            : base(repositoryId, extension)
        {
            // The folder id is the only required argument besides those checked by the base, so a
            // null folder throws before any optional value is stored. The check covers
            // construction only, because the public setter below accepts any value afterwards.
            FolderId = folderId ?? throw new ArgumentNullException(nameof(folderId));
        }

        /// <summary>
        /// Creates a new instance of the Get Folder Tree request message.
        /// </summary>
        /// <param name="repositoryId">The repository id.</param>
        /// <param name="folderId">The Folder id.</param>
        /// <param name="depth">The depth.</param>
        /// <param name="filter">The filter.</param>
        /// <param name="includeAllowableActions">If true then include allowable actions.</param>
        /// <param name="includeRelationships">Include relationships.</param>
        /// <param name="renditionFilter">The rendition filter.</param>
        /// <param name="includePathSegment">If true then include path segment.</param>
        /// <param name="extension">The extension.</param>
        public GetFolderTreeRequest(
            RepositoryId repositoryId,
            FolderId folderId,
            long? depth,
            string filter,
            bool? includeAllowableActions,
            IncludeRelationships? includeRelationships,
            string renditionFilter,
            bool? includePathSegment,
            IDictionary<string, object> extension = null)
            : this(repositoryId, folderId, extension)
        {
            // The chained constructor has already validated the folder id. Every value from here
            // on is nullable, and null means the caller left that option unset rather than
            // choosing false or zero.
            Depth = depth;
            Filter = filter;
            IncludeAllowableActions = includeAllowableActions;
            IncludeRelationships = includeRelationships;
            RenditionFilter = renditionFilter;
            IncludePathSegment = includePathSegment;
        }

        /// <summary>
        /// Gets or sets the folder id.
        /// </summary>
        /// <value>The folder id.</value>
        public FolderId FolderId { get; set; }

        /// <summary>
        /// Gets or sets the depth.
        /// </summary>
        /// <value>The depth.</value>
        public long? Depth { get; set; }

        /// <summary>
        /// Gets or sets the filter.
        /// </summary>
        /// <value>The filter.</value>
        public string Filter { get; set; }

        /// <summary>
        /// Gets or sets the flag to include allowable actions.
        /// </summary>
        public bool? IncludeAllowableActions { get; set; }

        /// <summary>
        /// Gets or sets the include relationships.
        /// </summary>
        public IncludeRelationships? IncludeRelationships { get; set; }

        /// <summary>
        /// Gets or sets the rendition filter.
        /// </summary>
        public string RenditionFilter { get; set; }

        /// <summary>
        /// Gets or sets the flag to include path segment.
        /// </summary>
        public bool? IncludePathSegment { get; set; }
    }
}
