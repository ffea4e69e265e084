/*
 * Browses the folder hierarchy of a repository. GetChildren and GetCheckedOutDocs return one page
 * of results, sized by maxItems and offset by skipCount. GetDescendants and GetFolderTree return
 * nested containers limited by depth. GetFolderParent returns a single object. GetObjectParents
 * returns a list of parents, each with an optional relative path segment, because a multi-filed
 * object can sit in several folders.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Solmeren.Cmis.Abstractions.Bindings.Services
{
    public interface INavigationService : IService
    {
        Task<IObjectInFolderCollection> GetChildren(
            RepositoryId repositoryId,
            FolderId folderId,
            string filter,
            string orderBy,
            bool? includeAllowableActions,
            IncludeRelationships? includeRelationships,
            string renditionFilter,
            bool? includePathSegment,
            int? maxItems,
            int? skipCount);

        /// <summary>
        /// Returns the top-level containers, and their Children hold the deeper levels. There is no
        /// paging here, so depth is the only bound on the size of the result.
        /// </summary>
        Task<IEnumerable<IObjectInFolderContainer>> GetDescendants(
            RepositoryId repositoryId,
            FolderId folderId,
            int? depth,
            string filter,
            bool? includeAllowableActions,
            IncludeRelationships? includeRelationships,
            string renditionFilter,
            bool? includePathSegment);

        /// <summary>
        /// Takes the same arguments as GetDescendants and returns the same container shape.
        /// </summary>
        Task<IEnumerable<IObjectInFolderContainer>> GetFolderTree(
            RepositoryId repositoryId,
            FolderId folderId,
            int? depth,
            string filter,
            bool? includeAllowableActions,
            IncludeRelationships? includeRelationships,
            string renditionFilter,
            bool? includePathSegment);

        Task<IObjectInfo> GetFolderParent(RepositoryId repositoryId, FolderId folderId, string filter);

        Task<IEnumerable<IObjectParent>> GetObjectParents(
            RepositoryId repositoryId,
            ObjectId objectId,
            string filter,
            bool? includeAllowableActions,
            IncludeRelationships? includeRelationships,
            string renditionFilter,
            bool? includeRelativePathSegment);

        /// <summary>
        /// Pages like GetChildren, but yields plain IObjectInfo items without path segments.
        /// </summary>
        Task<IObjectCollection> GetCheckedOutDocs(
            RepositoryId repositoryId,
            FolderId folderId,
            string filter,
            string orderBy,
            bool? includeAllowableActions,
            IncludeRelationships? includeRelationships,
            string renditionFilter,
            int? maxItems,
            int? skipCount);
    }
}
