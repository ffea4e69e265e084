using System;
using Solmeren.Cmis.Abstractions.Bindings;
using Solmeren.Cmis.Abstractions.Bindings.Messaging;

namespace Solmeren.Edk.Abstractions.Bindings.Messaging
{
    /// <summary>
    /// getOrCreateUserFolder Web Service request.
    /// </summary>
    public class GetOrCreateUserFolderRequest : RequestMessageBase
    {
        /// <summary>
        /// Creates a new instance of the Get Or Create User Folder request message.
        /// </summary>
        /// <param name="repositoryId">The repository id.</param>
        /// <param name="userId">The user id.</param>
        /// <param name="systemId">The system id.</param>
        /// <param name="transactionId">The transaction id.</param>
        /// <param name="filter">The filter.</param>
        public GetOrCreateUserFolderRequest(RepositoryId repositoryId, string userId, string systemId, string transactionId, string filter)
            : base(repositoryId)
        {
            // Only the user id is required; the other values are optional and stored as given.
            UserId = userId ?? throw new ArgumentNullException(nameof(userId));
            SystemId = systemId;
            TransactionId = transactionId;
            Filter = filter;
        }

        /// <summary>
        /// Gets or sets the user id.
        /// </summary>
        public string UserId { get; set; }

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
