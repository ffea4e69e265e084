using System;
using System.Collections.Generic;

namespace Solmeren.Cmis.Abstractions.Bindings.Messaging
{
    /// <summary>
    /// bulkUpdateProperties Web Service request.
    /// </summary>
    public class BulkUpdatePropertiesRequest : RequestMessageExtension
    {
        /// <summary>
        /// Creates a new instance of the Bulk Update Properties request message.
        /// </summary>
        /// <param name="repositoryId">The repository id.</param>
        /// <param name="bulkUpdateData">The bulk update data.</param>
        /// <param name="extension">The extension.</param>
        public BulkUpdatePropertiesRequest(RepositoryId repositoryId, IBulkUpdate bulkUpdateData,
            IDictionary<string, object> extension = null)
            : base(repositoryId, extension)
        {
            // Bulk update data is the only payload of this request. A null value throws here, and
            // the value cannot be replaced later because its setter is private.
            BulkUpdateData = bulkUpdateData ?? throw new ArgumentNullException(nameof(bulkUpdateData));
        }

        /// <summary>
        /// Gets the bulk update data.
        /// </summary>
        public IBulkUpdate BulkUpdateData { get; private set; }
    }
}
