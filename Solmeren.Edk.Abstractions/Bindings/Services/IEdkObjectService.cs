/*
 * A binding that hands out this interface offers every inherited IObjectService call plus one
 * asynchronous getObjectByPath overload.
 */
using System.Threading.Tasks;
using Solmeren.Cmis.Abstractions;
using Solmeren.Cmis.Abstractions.Bindings;
using Solmeren.Cmis.Abstractions.Bindings.Services;

namespace Solmeren.Edk.Abstractions.Bindings.Services
{
    /// <summary>
    /// Object service with the service's getObjectByPath option to create missing folders.
    /// </summary>
    public interface IEdkObjectService : IObjectService
    {
        /// <summary>
        /// The last flag carries the option that
        /// EdkExtensionKeys.GetObjectByPath_CreateMissingFolderKey names. The other arguments
        /// follow the standard getObjectByPath.
        /// </summary>
        Task<IObjectInfo> GetObjectByPath(
            RepositoryId repositoryId,
            string path,
            string filter,
            bool? includeAllowableActions,
            IncludeRelationships? includeRelationships,
            string renditionFilter,
            bool? includePolicyIds,
            bool? includeAcl,
            bool? createMissingFolders);
    }
}
