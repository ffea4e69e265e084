using Solmeren.Cmis.Abstractions.Bindings.Internals;
using System;
using System.Collections.Generic;

namespace Solmeren.Cmis.Abstractions.Bindings.Messaging
{
    /// <summary>
    /// Create the request message for the GetDescendants call.
    /// </summary>
    public class GetDescendantsRequest : RequestMessageExtension
    {
        /// <summary>
        /// The root folder of the descendant tree is required.
        /// </summary>
        public GetDescendantsRequest(RepositoryId repositoryId, FolderId folderId, IDictionary<string, object> extension = null) : base(repositoryId, extension)
        {
            this.FolderId = folderId ?? throw new ArgumentNullException(nameof(folderId));
        }

        /// <summary>
        /// The depth argument is an int, but it is stored in a long property.
        /// </summary>
        public GetDescendantsRequest(RepositoryId repositoryId, FolderId folderId, int? depth, string filter, bool? includeAllowableActions, IncludeRelationships? includeRelationships, string renditionFilter, bool? includePathSegment, IDictionary<string, object> extension = null) : this(repositoryId,folderId, extension)
        {
            this.Filter = filter;
            this.IncludeAllowableActions = includeAllowableActions;
            this.IncludeRelationships = includeRelationships;
            this.RenditionFilter = renditionFilter;
            this.IncludePathSegment = includePathSegment;
            // Depth is assigned before the range check below, so an invalid value is already
            // stored when the exception is thrown.
            this.Depth = depth;

            // A null depth is allowed and means "not specified".
            if(depth != null)
            {
                // Only -1, meaning all levels, or a value of 1 or more is accepted; for example, 0
                // and -2 are rejected, and 1 means direct children only.
                if(depth< -1 || (depth > -1 && depth<1))
                {
                    throw new ArgumentException("depth value has to be = -1 OR > 0");
                }
            }
           
        }


        /// <summary>
        /// Gets or sets the folder identifier.
        /// </summary>
        /// <value>
        /// The folder identifier.
        /// </value>
        /// <a href='http://docs.oasis-open.org/cmis/CMIS/v1.0/os/cmis-spec-v1.0.html#_Toc243905472'>
        /// 2.1.7.1 Input</a>
        public FolderId FolderId { get; set; }

        /// <summary>
        /// Gets or sets the depth.
        /// </summary>
        /// <value>
        /// The depth.
        /// </value>
        /// <a href='http://docs.oasis-open.org/cmis/CMIS/v1.0/os/cmis-spec-v1.0.html#_Toc243905472'>
        /// 2.1.7.1 Input</a>
        public long? Depth { get; set; }

        /// <summary>
        /// Gets or sets the filter.
        /// </summary>
        /// <value>
        /// The filter.
        /// </value>
        /// <a href='http://docs.oasis-open.org/cmis/CMIS/v1.0/os/cmis-spec-v1.0.html#_Toc243905472'>
        /// 2.1.7.1 Input</a>
        public string Filter { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [include allowable actions].
        /// </summary>
        /// <value>
        /// <c>true</c> if [include allowable actions]; otherwise, <c>false</c>.
        /// </value>
        /// <a href='http://docs.oasis-open.org/cmis/CMIS/v1.0/os/cmis-spec-v1.0.html#_Toc243905472'>
        /// 2.1.7.1 Input</a>
        public bool? IncludeAllowableActions { get; set; }

        /// <summary>
        /// Gets or sets the include relationships.
        /// </summary>
        /// <value>
        /// The include relationships.
        /// </value>
        /// <a href='http://docs.oasis-open.org/cmis/CMIS/v1.0/os/cmis-spec-v1.0.html#_Toc243905472'>
        /// 2.1.7.1 Input</a>
        public IncludeRelationships? IncludeRelationships { get; set; }

        /// <summary>
        /// Gets or sets the rendition filter.
        /// </summary>
        /// <value>
        /// The rendition filter.
        /// </value>
        /// <a href='http://docs.oasis-open.org/cmis/CMIS/v1.0/os/cmis-spec-v1.0.html#_Toc243905472'>
        /// 2.1.7.1 Input</a>
        public string RenditionFilter { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [include path segment].
        /// </summary>
        /// <value>
        /// <c>true</c> if [include path segment]; otherwise, <c>false</c>.
        /// </value>
        /// <a href='http://docs.oasis-open.org/cmis/CMIS/v1.0/os/cmis-spec-v1.0.html#_Toc243905472'>
        /// 2.1.7.1 Input</a>
        public bool? IncludePathSegment { get; set; }
    }
}
