using Solmeren.Cmis.Abstractions.Bindings.Internals;
using System;
using System.Collections.Generic;

namespace Solmeren.Cmis.Abstractions.Bindings.Messaging
{
    /// <summary>
    /// Create the request message for the GetChildren call.
    /// </summary>
    public class GetChildrenRequest : RequestMessageExtension
    {
        /// <summary>
        /// 
        /// </summary>
        /// <param name="repositoryId"></param>
        /// <param name="folderId"></param>
        public GetChildrenRequest(RepositoryId repositoryId, FolderId folderId, IDictionary<string, object> extension = null) : base(repositoryId, extension)
        {
            // The folder whose children are listed must be given; a null value throws right away.
            this.FolderId = folderId ?? throw new ArgumentNullException(nameof(folderId));
        }

        /// <summary>
        /// Optional options are stored as given; null means "not specified", and no checks are
        /// made.
        /// </summary>
        public GetChildrenRequest(RepositoryId repositoryId, FolderId folderId, string filter, string orderBy, bool? includeAllowableActions, IncludeRelationships? includeRelationships, string renditionFilter, bool? includePathSegment, long? maxItems, long? skipCount, IDictionary<string, object> extension = null) : this(repositoryId, folderId, extension)
        {
            this.Filter = filter;
            this.OrderBy = orderBy;
            this.IncludeAllowableActions = includeAllowableActions;
            this.IncludeRelationships = includeRelationships;
            this.RenditionFilter = renditionFilter;
            // Asks for each child's path segment within this folder to be returned with it.
            this.IncludePathSegment = includePathSegment;
            this.MaxItems = maxItems;
            // MaxItems and SkipCount select a page of children; for example, SkipCount 100 with
            // MaxItems 25 gives children 101 to 125.
            this.SkipCount = skipCount;
        }

        /// <summary>
        /// Gets or sets the folder identifier.
        /// </summary>
        /// <value>
        /// The folder identifier.
        /// </value>
        /// <a href='http://docs.oasis-open.org/cmis/CMIS/v1.0/os/cmis-spec-v1.0.html#_Toc243905474'>
        /// 2.1.9.1</a>
        public FolderId FolderId { get; set; }

        /// <summary>
        /// Gets or sets the filter.
        /// </summary>
        /// <value>
        /// The filter.
        /// </value>
        /// <a href='http://docs.oasis-open.org/cmis/CMIS/v1.0/os/cmis-spec-v1.0.html#_Toc243905474'>
        /// 2.1.9.1</a>
        public string Filter { get; set; }

        /// <summary>
        /// Gets or sets the order by.
        /// </summary>
        /// <value>
        /// The order by.
        /// </value>
        /// <a href='http://docs.oasis-open.org/cmis/CMIS/v1.0/os/cmis-spec-v1.0.html#_Toc243905474'>
        /// 2.1.9.1</a>
        public string OrderBy { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [include allowable actions].
        /// </summary>
        /// <value>
        /// <c>true</c> if [include allowable actions]; otherwise, <c>false</c>.
        /// </value>
        /// <a href='http://docs.oasis-open.org/cmis/CMIS/v1.0/os/cmis-spec-v1.0.html#_Toc243905474'>
        /// 2.1.9.1</a>
        public bool? IncludeAllowableActions { get; set; }

        /// <summary>
        /// Gets or sets the include relationships.
        /// </summary>
        /// <value>
        /// The include relationships.
        /// </value>
        /// <a href='http://docs.oasis-open.org/cmis/CMIS/v1.0/os/cmis-spec-v1.0.html#_Toc243905474'>
        /// 2.1.9.1</a>
        public IncludeRelationships? IncludeRelationships { get; set; }

        /// <summary>
        /// Gets or sets the rendition filter.
        /// </summary>
        /// <value>
        /// The rendition filter.
        /// </value>
        /// <a href='http://docs.oasis-open.org/cmis/CMIS/v1.0/os/cmis-spec-v1.0.html#_Toc243905474'>
        /// 2.1.9.1</a>
        public string RenditionFilter { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [include path segment].
        /// </summary>
        /// <value>
        /// <c>true</c> if [include path segment]; otherwise, <c>false</c>.
        /// </value>
        /// <a href='http://docs.oasis-open.org/cmis/CMIS/v1.0/os/cmis-spec-v1.0.html#_Toc243905474'>
        /// 2.1.9.1</a>
        public bool? IncludePathSegment { get; set; }

        /// <summary>
        /// Gets or sets the value of the maximum number of items to return in the response.
        /// </summary>
        /// <value>
        /// The maximum items.
        /// </value>
        /// <a href='http://docs.oasis-open.org/cmis/CMIS/v1.0/os/cmis-spec-v1.0.html#_Toc243905474'>
        /// 2.1.9.1</a>
        public long? MaxItems { get; set; }

        /// <summary>
        /// Gets or sets the value of the number of potential results that the repository MUST skip/page over before returning any results.
        /// </summary>
        /// <value>
        /// The skip count.
        /// </value>
        /// <a href='http://docs.oasis-open.org/cmis/CMIS/v1.0/os/cmis-spec-v1.0.html#_Toc243905474'>
        /// 2.1.9.1</a>
        public long? SkipCount { get; set; }
    }
}
