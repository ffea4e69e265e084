/*
 * Applies a policy to an object, removes it, or lists the policies applied to the object. Apply
 * and remove take the same three ids and return nothing.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Solmeren.Cmis.Abstractions.Bindings.Services
{
    public interface IPolicyService : IService
    {
        Task ApplyPolicy(RepositoryId repositoryId, PolicyId policyId, ObjectId objectId);

        Task RemovePolicy(RepositoryId repositoryId, PolicyId policyId, ObjectId objectId);

        Task<IObjectCollection> GetAppliedPolicies(RepositoryId repositoryId, ObjectId objectId, string filter);
    }
}
