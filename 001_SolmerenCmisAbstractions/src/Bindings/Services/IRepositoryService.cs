/*
 * Discovers repositories and reads or changes their type system. GetTypeChildren pages through one
 * level of types using maxItems and skipCount. GetTypeDescendants instead returns a tree of
 * containers that is cut off by depth.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Solmeren.Cmis.Abstractions.Bindings.Services
{
    public interface IRepositoryService : IService
    {
        Task<IEnumerable<IRepositoryInfo>> GetRepositories();

        Task<IRepositoryInfo> GetRepositoryInfo(RepositoryId repositoryId);

        Task<ITypeDefinitionCollection> GetTypeChildren(
            RepositoryId repositoryId,
            string typeId,
            bool? includePropertyDefinitions,
            long? maxItems,
            long? skipCount);

        Task<IEnumerable<ITypeDefinitionContainer>> GetTypeDescendants(
            RepositoryId repositoryId,
            string typeId,
            long? depth,
            bool? includePropertyDefinitions);

        Task<ITypeDefinition> GetTypeDefinition(RepositoryId repositoryId, string typeId);

        /// <summary>
        /// CreateType and UpdateType both take and return a full ITypeDefinition, while DeleteType
        /// needs only the type id string.
        /// </summary>
        Task<ITypeDefinition> CreateType(RepositoryId repositoryId, ITypeDefinition type);

        Task<ITypeDefinition> UpdateType(RepositoryId repositoryId, ITypeDefinition type);

        Task DeleteType(RepositoryId repositoryId, string typeId);
    }
}
