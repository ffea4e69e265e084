/*
 * Files an object into an additional folder or removes it from one. Only adding takes the nullable
 * allVersions flag.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Solmeren.Cmis.Abstractions.Bindings.Services
{
    public interface IMultiFilingService : IService
    {
        Task AddObjectToFolder(
            RepositoryId repositoryId,
            ObjectId objectId,
            FolderId folderId,
            bool? allVersions);

        Task RemoveObjectFromFolder(RepositoryId repositoryId, ObjectId objectId, FolderId folderId);
    }
}
