using System;
using System.Collections.Generic;

namespace Solmeren.Cmis.Abstractions.Bindings.Messaging
{
    /// <summary>
    /// getObjectByPath Web Service request.
    /// </summary>
    public class GetObjectByPathRequest : RequestMessageExtension
    {
        /// <summary>
        /// Creates a new instance of the Get Object By Path request message.
        /// </summary>
        /// <param name="repositoryId">The repository id.</param>
        /// <param name="path">The object path.</param>
        /// <param name="extension">The extension.</param>
        public GetObjectByPathRequest(RepositoryId repositoryId, string path, IDictionary<string, object> extension = null)
            : base(repositoryId, extension)
        {
            // The path is required, and a null value throws. An empty string passes this check.
            Path = path ?? throw new ArgumentNullException(nameof(path));
        }

        /// <summary>
        /// Creates a new instance of the Get Object By Path request message.
        /// </summary>
        /// <param name="repositoryId">The repository id.</param>
        /// <param name="path">The object path.</param>
        /// <param name="filter">The filter.</param>
        /// <param name="includeAllowableActions">If true then include allowable actions.</param>
        /// <param name="includeRelationships">Include relationships</param>
        /// <param name="renditionFilter">The rendition filter.</param>
        /// <param name="includePolicyIds">If true then include the policy id's.</param>
        /// <param name="includeAcl">If true then include ACL's.</param>
        /// <param name="extension">The extension.</param>
        public GetObjectByPathRequest(
            RepositoryId repositoryId,
            string path,
            string filter,
            bool? includeAllowableActions,
            IncludeRelationships? includeRelationships,
            string renditionFilter,
            bool? includePolicyIds,
            bool? includeAcl,
            IDictionary<string, object> extension = null)
            : this(repositoryId, path, extension)
        {
            // These values are optional and stored as given. Null leaves each option unspecified.
            Filter = filter;
            IncludeAllowableActions = includeAllowableActions;
            IncludeRelationships = includeRelationships;
            RenditionFilter = renditionFilter;
            IncludePolicyIds = includePolicyIds;
            IncludeAcl = includeAcl;
        }

        /// <summary>
        /// Gets or sets the path.
        /// </summary>
        /// <value>The path.</value>
        public string Path { get; set; }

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
        /// Gets or sets the flag to include ACL's.
        /// </summary>
        public bool? IncludeAcl { get; set; }
    }
}
