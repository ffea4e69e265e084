using System;
using System.Collections.Generic;

namespace Solmeren.Cmis.Abstractions.Bindings.Messaging
{
    /// <summary>
    /// getObject Web Service request.
    /// </summary>
    public class GetObjectRequest : RequestMessageExtension
    {
        /// <summary>
        /// Creates a new instance of the Get Object request message.
        /// </summary>
        /// <param name="repositoryId">The repository id.</param>
        /// <param name="objectId">The object id.</param>
        /// <param name="extension">The Extensions.</param>
        public GetObjectRequest(RepositoryId repositoryId, ObjectId objectId, IDictionary<string, object> extension = null)
            : base(repositoryId, extension)
        {
            // The object id is required, and a null value throws before the optional values are
            // stored.
            ObjectId = objectId ?? throw new ArgumentNullException(nameof(objectId));
        }

        /// <summary>
        /// Creates a new instance of the Get Object request message.
        /// </summary>
        /// <param name="repositoryId">The repository id.</param>
        /// <param name="objectId">The object id.</param>
        /// <param name="filter">The filter.</param>
        /// <param name="includeAllowableActions">If true then include allowable actions.</param>
        /// <param name="includeRelationships">The include relationships.</param>
        /// <param name="renditionFilter">The rendition filter.</param>
        /// <param name="includePolicyIds">If true then include the policy id's.</param>
        /// <param name="includeAcl">If true then include the access control list.</param>
        /// <param name="extension">The Extensions.</param>
        public GetObjectRequest(
            RepositoryId repositoryId,
            ObjectId objectId,
            string filter,
            bool? includeAllowableActions,
            IncludeRelationships? includeRelationships,
            string renditionFilter,
            bool? includePolicyIds,
            bool? includeAcl,
            IDictionary<string, object> extension = null)
            : this(repositoryId, objectId, extension)
        {
            // These values are optional and stored as given. Null leaves each option unspecified
            // rather than false.
            Filter = filter;
            IncludeAllowableActions = includeAllowableActions;
            IncludeRelationships = includeRelationships;
            RenditionFilter = renditionFilter;
            IncludePolicyIds = includePolicyIds;
            IncludeAcl = includeAcl;
        }

        /// <summary>
        /// Gets or sets the object id.
        /// </summary>
        public ObjectId ObjectId { get; set; }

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
        /// Gets or sets the flag to include policy id's.
        /// </summary>
        public bool? IncludePolicyIds { get; set; }

        /// <summary>
        /// Gets or sets the flag to include the access control list.
        /// </summary>
        public bool? IncludeAcl { get; set; }
    }
}
