using System;
using System.Collections.Generic;

namespace Solmeren.Cmis.Abstractions.Bindings.Messaging
{
    /// <summary>
    /// getObjectParents Web Service request.
    /// </summary>
    public class GetObjectParentsRequest : RequestMessageExtension
    {
        /// <summary>
        /// Creates a new instance of the Get Object Parents request message.
        /// </summary>
        /// <param name="repositoryId">The repository id.</param>
        /// <param name="objectId">The object id.</param>
        /// <param name="extension">The extension.</param>
        public GetObjectParentsRequest(RepositoryId repositoryId, ObjectId objectId, IDictionary<string, object> extension = null)
            : base(repositoryId, extension)
        {
            // The object id must be present, so a null throws before the optional values in the
            // longer constructor are stored.
            ObjectId = objectId ?? throw new ArgumentNullException(nameof(objectId));
        }

        /// <summary>
        /// Creates a new instance of the Get Object Parents request message.
        /// </summary>
        /// <param name="repositoryId">The repository id.</param>
        /// <param name="objectId">The object id.</param>
        /// <param name="filter">The filter.</param>
        /// <param name="includeAllowableActions">If true then include the allowable actions.</param>
        /// <param name="includeRelationships">Include relationships.</param>
        /// <param name="renditionFilter">The rendition filter.</param>
        /// <param name="includeRelativePathSegment">If true then include the relative path segment.</param>
        /// <param name="extension">The extension.</param>
        public GetObjectParentsRequest(
            RepositoryId repositoryId,
            ObjectId objectId,
            string filter,
            bool? includeAllowableActions,
            IncludeRelationships? includeRelationships,
            string renditionFilter,
            bool? includeRelativePathSegment,
            IDictionary<string, object> extension = null)
            : this(repositoryId, objectId, extension)
        {
            // These values run after the chained constructor has checked the object id. Each
            // nullable value stays null when the caller omits it, so an absent flag and an
            // explicit false remain distinguishable.
            Filter = filter;
            IncludeAllowableActions = includeAllowableActions;
            IncludeRelationships = includeRelationships;
            RenditionFilter = renditionFilter;
            IncludeRelativePathSegment = includeRelativePathSegment;
        }

        /// <summary>
        /// Gets the object id.
        /// </summary>
        public ObjectId ObjectId { get; private set; }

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
        /// Gets or sets the flag to include relative path segment.
        /// </summary>
        public bool? IncludeRelativePathSegment { get; set; }
    }
}
