/*
 * Each call is asynchronous and targets one repository by its id. EdkExample takes this service
 * from the binding with GetService.
 */
using System.Threading.Tasks;
using Solmeren.Cmis.Abstractions;
using Solmeren.Cmis.Abstractions.Bindings;
using Solmeren.Cmis.Abstractions.Bindings.Services;

namespace Solmeren.Edk.Abstractions.Bindings.Services
{
    /// <summary>
    /// The service's own folder and archive operations.
    /// </summary>
    public interface IAdvancedService : IService
    {
        Task<FolderId> GetOrCreateFolder(RepositoryId repositoryId, string path);

        /// <summary>
        /// The returned token pairs the document's id with its new change token, and EdkExample
        /// prints both.
        /// </summary>
        Task<IObjectIdChangeToken> SetArchivedOn(RepositoryId repositoryId, DocumentId documentId);

        /// <summary>
        /// EdkExample passes null for transactionId and filter.
        /// </summary>
        Task<IObjectInfo> GetOrCreateUserFolder(
            RepositoryId repositoryId,
            string userId,
            string systemId,
            string transactionId,
            string filter);

        Task<IObjectInfo> GetOrCreateCurrentUserFolder(
            RepositoryId repositoryId,
            string systemId,
            string transactionId,
            string filter);
    }
}
