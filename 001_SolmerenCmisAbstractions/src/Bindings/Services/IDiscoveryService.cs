/*
 * Runs queries and reads the change log of a repository, and both calls return an
 * IObjectCollection. Query pages its results with maxItems and skipCount. GetContentChanges starts
 * from a change log token and takes only maxItems. Each option is nullable, so a caller can leave
 * it unset.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Solmeren.Cmis.Abstractions.Bindings.Services
{
    public interface IDiscoveryService : IService
    {
        Task<IObjectCollection> Query(
            RepositoryId repositoryId,
            string statement,
            bool? searchAllVersions,
            bool? includeAllowableActions,
            IncludeRelationships? includeRelationships,
            string renditionFilter,
            int? maxItems,
            int? skipCount);

        Task<IObjectCollection> GetContentChanges(
            RepositoryId repositoryId,
            string changeLogToken,
            bool? includeProperties,
            string filter,
            bool? includePolicyIds,
            bool? includeAcl,
            int? maxItems);
    }
}
