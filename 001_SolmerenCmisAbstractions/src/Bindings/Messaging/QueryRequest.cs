using Solmeren.Cmis.Abstractions.Bindings.Internals;
using System;
using System.Collections.Generic;

namespace Solmeren.Cmis.Abstractions.Bindings.Messaging
{
    /// <summary>
    /// Creates the query request.
    /// </summary>
    public class QueryRequest : RequestMessageExtension
    {
        public QueryRequest(RepositoryId repositoryId, string statement, IDictionary<string, object> extension = null) : base(repositoryId, extension)
        {
            // Only null is rejected; an empty statement is allowed through for the repository to
            // reject.
            if (statement == null)
            {
                throw new ArgumentNullException(nameof(statement));
            }

            this.Statement = statement;
        }

        /// <summary>
        /// The paging and include options are stored without checks; negative MaxItems or SkipCount
        /// values pass through unchanged.
        /// </summary>
        public QueryRequest(RepositoryId repositoryId, string statement, bool? searchAllVersions, bool? includeAllowableActions, IncludeRelationships? includeRelationships, string renditionFilter, long? maxItems, long? skipCount, IDictionary<string, object> extension = null) : this(repositoryId, statement, extension)
        {
            this.SearchAllVersions = searchAllVersions;
            this.IncludeAllowableActions = includeAllowableActions;
            this.IncludeRelationships = includeRelationships;
            this.RenditionFilter = renditionFilter;
            // MaxItems and SkipCount together select a page; for example, SkipCount 20 with
            // MaxItems 10 asks for results 21 through 30.
            this.MaxItems = maxItems;
            this.SkipCount = skipCount;

        }
        
        /// <summary>
        /// Gets or sets the statement.
        /// </summary>
        /// <value>
        /// The statement.
        /// </value>
        /// <a href='http://docs.oasis-open.org/cmis/CMIS/v1.0/os/cmis-spec-v1.0.html#_Toc243905505'>2.2.8.12 Statement</a>
        public string Statement { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [search all versions].
        /// </summary>
        /// <value>
        /// <c>true</c> if [search all versions]; otherwise, <c>false</c>.
        /// </value>
        /// <a href='http://docs.oasis-open.org/cmis/CMIS/v1.0/os/cmis-spec-v1.0.html#_Toc243905505'>2.2.8.13 SearchAllVersions</a>
        /// <remarks></remarks>
        public bool? SearchAllVersions { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [include allowable actions].
        /// </summary>
        /// <value>
        /// <c>true</c> if [include allowable actions]; otherwise, <c>false</c>.
        /// </value>
        /// <a href='http://docs.oasis-open.org/cmis/CMIS/v1.0/os/cmis-spec-v1.0.html#_Toc243905505'>2.2.8.14 Include Allowable Actions</a>
        /// <remarks></remarks>
        public bool? IncludeAllowableActions { get; set; }

        /// <summary>
        /// Gets or sets the include relationships.
        /// </summary>
        /// <value>
        /// The include relationships.
        /// </value>
        /// <a href='http://docs.oasis-open.org/cmis/CMIS/v1.0/os/cmis-spec-v1.0.html#_Toc243905505'>2.2.8.15 Include Relationships</a>
        /// <remarks></remarks>
        public IncludeRelationships? IncludeRelationships { get; set; }

        /// <summary>
        /// Gets or sets the rendition filter.
        /// </summary>
        /// <value>
        /// The rendition filter.
        /// </value>
        /// <a href='http://docs.oasis-open.org/cmis/CMIS/v1.0/os/cmis-spec-v1.0.html#_Toc243905505'>2.2.8.16 Rendition Filter</a>
        /// <remarks></remarks>
        public string RenditionFilter { get; set; }

        /// <summary>
        /// Gets or sets the max items.
        /// </summary>
        /// <value>
        /// The max items.
        /// </value>
        /// <a href='http://docs.oasis-open.org/cmis/CMIS/v1.0/os/cmis-spec-v1.0.html#_Toc243905505'>2.2.8.17 Max Items</a>
        public long? MaxItems { get; set; }

        /// <summary>
        /// Gets or sets the skip count.
        /// </summary>
        /// <value>
        /// The skip count.
        /// </value>
        /// <a href='http://docs.oasis-open.org/cmis/CMIS/v1.0/os/cmis-spec-v1.0.html#_Toc243905505'>2.2.8.18 Skip Count</a>
        public long? SkipCount { get; set; }
    }
}
