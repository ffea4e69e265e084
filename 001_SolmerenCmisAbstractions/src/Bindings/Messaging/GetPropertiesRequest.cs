using System;
using System.Collections.Generic;

namespace Solmeren.Cmis.Abstractions.Bindings.Messaging
{
    /// <summary>
    /// getProperties Web Service request.
    /// </summary>
    public class GetPropertiesRequest : RequestMessageExtension
    {
        /// <summary>
        /// Creates a new instance of the Get Properties request message.
        /// </summary>
        /// <param name="repositoryId">The repository id.</param>
        /// <param name="objectId">The object id.</param>
        /// <param name="extension">The extension.</param>
        public GetPropertiesRequest(RepositoryId repositoryId, ObjectId objectId, IDictionary<string, object> extension = null)
            : base(repositoryId, extension)
        {
            // The object id is required, and a null value throws.
            ObjectId = objectId ?? throw new ArgumentNullException(nameof(objectId));
        }

        /// <summary>
        /// Creates a new instance of the Get Properties request message.
        /// </summary>
        /// <param name="repositoryId">The repository id.</param>
        /// <param name="objectId">The object id.</param>
        /// <param name="filter">The filter.</param>
        /// <param name="extension">The extension.</param>
        public GetPropertiesRequest(RepositoryId repositoryId, ObjectId objectId, string filter, IDictionary<string, object> extension = null)
            : this(repositoryId, objectId, extension)
        {
            // A null filter means no filter was given.
            Filter = filter;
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
    }
}
