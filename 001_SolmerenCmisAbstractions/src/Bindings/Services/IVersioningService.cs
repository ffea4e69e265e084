/*
 * Drives the check-out and check-in cycle of documents and reads their versions. CheckOut returns
 * an ObjectId for the checked-out copy. CheckIn then takes that copy's id, optionally with new
 * properties, content, policies and ACL changes, and returns an ObjectId.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Solmeren.Cmis.Abstractions.Bindings.Services
{
    public interface IVersioningService : IService
    {
        Task<ObjectId> CheckOut(RepositoryId repositoryId, ObjectId objectId);

        /// <summary>
        /// Takes the object id as a plain string, unlike the other calls here, which use ObjectId.
        /// </summary>
        Task CancelCheckOut(RepositoryId repositoryId, string objectId);

        Task<ObjectId> CheckIn(
            RepositoryId repositoryId,
            ObjectId objectId,
            bool? major,
            IPropertyDictionary properties,
            IContentStream contentStream,
            string checkinComment,
            IList<string> policies,
            IAcl addAces,
            IAcl removeAces);

        /// <summary>
        /// major is a plain, non-nullable bool here and in GetPropertiesOfLatestVersion, so callers
        /// must always choose between the latest major version and the latest version.
        /// </summary>
        Task<IObjectInfo> GetObjectOfLatestVersion(
            RepositoryId repositoryId,
            ObjectId versionSeriesId,
            bool major,
            string filter,
            bool? includeAllowableActions,
            IncludeRelationships? includeRelationships,
            string renditionFilter,
            bool? includePolicyIds,
            bool? includeAcl);

        Task<IPropertyDictionary> GetPropertiesOfLatestVersion(
            RepositoryId repositoryId,
            ObjectId versionSeriesId,
            bool major,
            string filter);

        Task<IEnumerable<IObjectInfo>> GetAllVersions(
            RepositoryId repositoryId,
            ObjectId versionSeriesId,
            string filter,
            bool? includeAllowableActions);
    }
}
