using System;

namespace Solmeren.Cmis.Abstractions.Bindings.Messaging
{
    /// <summary>
    /// Create the request message for the GetCheckedOutDocs call.
    /// </summary>
    public class GetCheckedOutDocsRequest : RequestMessageBase
    {
        /// <summary>
        /// Derives from RequestMessageBase, so unlike the other requests it has no extension
        /// dictionary.
        /// </summary>
        public GetCheckedOutDocsRequest(RepositoryId repositoryId, FolderId folderId) : base(repositoryId)
        {
            // The folder is required by this constructor, even though the standard lists it as
            // optional for this call.
            this.FolderId = folderId ?? throw new ArgumentNullException(nameof(folderId));
        }

        /// <summary>
        /// All filters and paging values are stored without range or format checks.
        /// </summary>
        public GetCheckedOutDocsRequest(RepositoryId repositoryId, FolderId folderId, string filter, string orderBy, bool? includeAllowableActions, IncludeRelationships? includeRelationships, string renditionFilter, long? maxItems, long? skipCount) : this(repositoryId, folderId)
        {
            this.Filter = filter;
            this.OrderBy = orderBy;
            this.IncludeAllowableActions = includeAllowableActions;
            this.IncludeRelationships = includeRelationships;
            this.RenditionFilter = renditionFilter;
            // MaxItems and SkipCount page through the results; for example, SkipCount 0 with
            // MaxItems 50 gives the first 50 documents.
            this.MaxItems = maxItems;
            this.SkipCount = skipCount;
        }

        /// <summary>
        /// Gets or sets the folder identifier.
        /// </summary>
        /// <value>
        /// The folder identifier.
        /// </value>
        /// <a href='http://docs.oasis-open.org/cmis/CMIS/v1.0/os/cmis-spec-v1.0.html#_Toc243905473'>
        /// 2.1.8.1 Input</a>
        public FolderId FolderId { get; set; }

        /// <summary>
        /// Gets or sets the filter.
        /// </summary>
        /// <value>
        /// The filter.
        /// </value>
        /// <a href='http://docs.oasis-open.org/cmis/CMIS/v1.0/os/cmis-spec-v1.0.html#_Toc243905473'>
        /// 2.1.8.1 Input</a>
        public string Filter { get; set; }

        /// <summary>
        /// Gets or sets the order by.
        /// </summary>
        /// <value>
        /// The order by.
        /// </value>
        /// <a href='http://docs.oasis-open.org/cmis/CMIS/v1.0/os/cmis-spec-v1.0.html#_Toc243905473'>
        /// 2.1.8.1 Input</a>
        public string OrderBy { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [include allowable actions].
        /// </summary>
        /// <value>
        /// <c>true</c> if [include allowable actions]; otherwise, <c>false</c>.
        /// </value>
        /// <a href='http://docs.oasis-open.org/cmis/CMIS/v1.0/os/cmis-spec-v1.0.html#_Toc243905473'>
        /// 2.1.8.1 Input</a>
        public bool? IncludeAllowableActions { get; set; }

        /// <summary>
        /// Gets or sets the include relationships.
        /// </summary>
        /// <value>
        /// The include relationships.
        /// </value>
        /// <a href='http://docs.oasis-open.org/cmis/CMIS/v1.0/os/cmis-spec-v1.0.html#_Toc243905473'>
        /// 2.1.8.1 Input</a>
        public IncludeRelationships? IncludeRelationships { get; set; }

        /// <summary>
        /// Gets or sets the rendition filter.
        /// </summary>
        /// <value>
        /// The rendition filter.
        /// </value>
        /// <a href='http://docs.oasis-open.org/cmis/CMIS/v1.0/os/cmis-spec-v1.0.html#_Toc243905473'>
        /// 2.1.8.1 Input</a>
        public string RenditionFilter { get; set; }

        /// <summary>
        /// Gets or sets the value of the maximum number of items to return in the response.
        /// </summary>
        /// <value>
        /// The maximum items.
        /// </value>
        /// <a href='http://docs.oasis-open.org/cmis/CMIS/v1.0/os/cmis-spec-v1.0.html#_Toc243905473'>
        /// 2.1.8.1 Input</a>
        public long? MaxItems { get; set; }

        /// <summary>
        /// Gets or sets the value of the number of potential results that the repository MUST skip/page over before returning any results.
        /// </summary>
        /// <value>
        /// The skip count.
        /// </value>
        /// <a href='http://docs.oasis-open.org/cmis/CMIS/v1.0/os/cmis-spec-v1.0.html#_Toc243905473'>
        /// 2.1.8.1 Input</a>
        public long? SkipCount { get; set; }
    }
}
