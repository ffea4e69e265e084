/*
 * Reads and changes an object's access control list. ApplyAcl takes separate ACLs to add and to
 * remove, plus an optional propagation mode, and returns an IAcl.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Solmeren.Cmis.Abstractions.Bindings.Services
{
    public interface IAclService : IService
    {
        Task<IAcl> GetAcl(RepositoryId repositoryId, ObjectId objectId, bool? onlyBasicPermissions);

        Task<IAcl> ApplyAcl(
            RepositoryId repositoryId,
            ObjectId objectId,
            IAcl addAces,
            IAcl removeAces,
            AclPropagation? aclPropagation);
    }
}
