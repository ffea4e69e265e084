using System;
using System.Collections.Generic;

namespace Solmeren.Cmis.Abstractions.Bindings.Messaging
{
    /// <summary>
    /// getRenditions Web Service request.
    /// </summary>
    public class GetRenditionsRequest : RequestMessageExtension
    {
        /// <summary>
        /// Creates a new instance of the Get Renditions request message.
        /// </summary>
        /// <param name="repositoryId">The repository id.</param>
        /// <param name="objectId">The object id.</param>
        /// <param name="extension">The extension.</param>
        public GetRenditionsRequest(RepositoryId repositoryId, ObjectId objectId, IDictionary<string, object> extension = null)
            : base(repositoryId, extension)
        {
            // The object id is required, and a null value throws before paging values are stored.
            ObjectId = objectId ?? throw new ArgumentNullException(nameof(objectId));
        }

        /// <summary>
        /// Creates a new instance of the Get Renditions request message.
        /// </summary>
        /// <param name="repositoryId">The repository id.</param>
        /// <param name="objectId">The object id.</param>
        /// <param name="renditionFilter">The rendition filter.</param>
        /// <param name="maxItems">The maximum number of records to return.</param>
        /// <param name="skipCount">The number of records to skip.</param>
        /// <param name="extension">The extension.</param>
        public GetRenditionsRequest(
            RepositoryId repositoryId,
            ObjectId objectId,
            string renditionFilter,
            long? maxItems,
            long? skipCount,
            IDictionary<string, object> extension = null)
            : this(repositoryId, objectId, extension)
        {
            // MaxItems and SkipCount are nullable. Null means no paging value was given, which
            // differs from an explicit zero.
            RenditionFilter = renditionFilter;
            MaxItems = maxItems;
            SkipCount = skipCount;
        }

        /// <summary>
        /// Gets or sets the object id.
        /// </summary>
        public ObjectId ObjectId { get; set; }

        /// <summary>
        /// Gets or sets the rendition filter.
        /// </summary>
        public string RenditionFilter { get; set; }

        /// <summary>
        /// Gets or sets the maximum records to return.
        /// </summary>
        public long? MaxItems { get; set; }

        /// <summary>
        /// Gets or sets the number of records to skip.
        /// </summary>
        public long? SkipCount { get; set; }
    }
}
