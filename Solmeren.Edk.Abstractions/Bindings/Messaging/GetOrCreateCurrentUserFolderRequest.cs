using Solmeren.Cmis.Abstractions.Bindings;
using Solmeren.Cmis.Abstractions.Bindings.Messaging;

namespace Solmeren.Edk.Abstractions.Bindings.Messaging
{
    /// <summary>
    /// getOrCreateCurrentUserFolder Web Service request.
    /// </summary>
    public class GetOrCreateCurrentUserFolderRequest : RequestMessageBase
    {
        /// <summary>
        /// Creates a new instance of the Get Or Create Current User Folder request message.
        /// </summary>
        /// <param name="repositoryId">The repository id.</param>
        /// <param name="systemId">The system id.</param>
        /// <param name="transactionId">The transaction id.</param>
        /// <param name="filter">The filter.</param>
        public GetOrCreateCurrentUserFolderRequest(RepositoryId repositoryId, string systemId, string transactionId, string filter)
            : base(repositoryId)
        {
            SystemId = systemId;
            TransactionId = transactionId;
            Filter = filter;
        }

        /// <summary>
        /// Gets or sets the system id.
        /// </summary>
        public string SystemId { get; set; }

        /// <summary>
        /// Gets or sets the transaction id.
        /// </summary>
        public string TransactionId { get; set; }

        /// <summary>
        /// Gets or sets the filter.
        /// </summary>
        public string Filter { get; set; }
    }
}
