/*
 * Lists an object's relationships as one page of an IObjectCollection. relationshipDirection picks
 * the source side, the target side or either side, and typeId with includeSubRelationshipTypes
 * limits which relationship types match.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Solmeren.Cmis.Abstractions.Bindings.Services
{
    public interface IRelationshipService : IService
    {
        Task<IObjectCollection> GetObjectRelationships(
            RepositoryId repositoryId,
            ObjectId objectId,
            bool? includeSubRelationshipTypes,
            RelationshipDirection? relationshipDirection,
            string typeId,
            string filter,
            bool? includeAllowableActions,
            long? maxItems,
            long? skipCount);
    }
}
