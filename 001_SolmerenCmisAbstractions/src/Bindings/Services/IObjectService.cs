/*
 * Creates, reads, updates, moves and deletes repository objects and their content streams. Each
 * create method returns an id for the new object. Updates to properties and content return an
 * IObjectIdChangeToken, which carries the id, a change token and a NewId. GetObject and
 * GetObjectByPath return the full object info, GetProperties returns only properties, and
 * GetAllowableActions returns only actions. Optional arguments are nullable so callers can leave
 * them unset.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Solmeren.Cmis.Abstractions.Bindings.Services
{
    public interface IObjectService : IService
    {
        /// <summary>
        /// folderId gives the filing location and contentStream the initial content. Policies are
        /// passed as plain id strings, while ACE changes come as two IAcl sets, one to add and one
        /// to remove.
        /// </summary>
        Task<DocumentId> CreateDocument(
            RepositoryId repositoryId,
            IPropertyDictionary properties,
            FolderId folderId,
            IContentStream contentStream,
            VersioningState? versioningState,
            IEnumerable<string> policies,
            IAcl addAces,
            IAcl removeAces);

        /// <summary>
        /// Takes no content stream, and names the source document by a plain string rather than an
        /// ObjectId.
        /// </summary>
        Task<DocumentId> CreateDocumentFromSource(
            RepositoryId repositoryId,
            string sourceId,
            IPropertyDictionary properties,
            FolderId folderId,
            VersioningState? versioningState,
            IEnumerable<string> policies,
            IAcl addAces,
            IAcl removeAces);

        Task<FolderId> CreateFolder(
            RepositoryId repositoryId,
            IPropertyDictionary properties,
            FolderId folderId,
            IEnumerable<string> policies,
            IAcl addAces,
            IAcl removeAces);

        /// <summary>
        /// This is the only create method that has no folderId argument.
        /// </summary>
        Task<RelationshipId> CreateRelationship(
            RepositoryId repositoryId,
            IPropertyDictionary properties,
            IEnumerable<string> policies,
            IAcl addAces,
            IAcl removeAces);

        Task<PolicyId> CreatePolicy(
            RepositoryId repositoryId,
            IPropertyDictionary properties,
            FolderId folderId,
            IEnumerable<string> policies,
            IAcl addAces,
            IAcl removeAces);

        /// <summary>
        /// Returns a plain ObjectId rather than a typed id, and unlike the other create methods it
        /// takes no policies.
        /// </summary>
        Task<ObjectId> CreateItem(
            RepositoryId repositoryId,
            IPropertyDictionary properties,
            FolderId folderId,
            IAcl addAces,
            IAcl removeAces);

        Task<IAllowableActions> GetAllowableActions(RepositoryId repositoryId, ObjectId objectId);

        Task<IPropertyDictionary> GetProperties(RepositoryId repositoryId, ObjectId objectId, string filter);

        /// <summary>
        /// maxItems and skipCount are long here, whereas navigation and discovery paging use int.
        /// </summary>
        Task<IEnumerable<IRendition>> GetRenditions(
            RepositoryId repositoryId,
            ObjectId objectId,
            string renditionFilter,
            long? maxItems,
            long? skipCount);

        Task<IObjectInfo> GetObject(
            RepositoryId repositoryId,
            ObjectId objectId,
            string filter,
            bool? includeAllowableActions,
            IncludeRelationships? includeRelationships,
            string renditionFilter,
            bool? includePolicyIds,
            bool? includeAcl);

        Task<IObjectInfo> GetObjectByPath(
            RepositoryId repositoryId,
            string path,
            string filter,
            bool? includeAllowableActions,
            IncludeRelationships? includeRelationships,
            string renditionFilter,
            bool? includePolicyIds,
            bool? includeAcl);

        /// <summary>
        /// streamId selects which stream to read, and offset and length are nullable longs for
        /// requesting a range of it.
        /// </summary>
        Task<IContentStream> GetContentStream(
            RepositoryId repositoryId,
            ObjectId objectId,
            string streamId,
            long? offset,
            long? length);

        /// <summary>
        /// The returned pair carries a NewId. When it differs from the id that was passed, callers
        /// should use NewId from then on.
        /// </summary>
        Task<IObjectIdChangeToken> UpdateProperties(
            RepositoryId repositoryId,
            ObjectId objectId,
            string changeToken,
            IPropertyDictionary properties);

        /// <summary>
        /// Applies one property set and the listed secondary type changes to the objects in
        /// bulkUpdateData, and returns id and token pairs.
        /// </summary>
        Task<IEnumerable<IObjectIdChangeToken>> BulkUpdateProperties(RepositoryId repositoryId, IBulkUpdate bulkUpdateData);

        /// <summary>
        /// Needs both the source and the target folder ids, because a multi-filed object has
        /// several parents. Returns the object's id after the move.
        /// </summary>
        Task<ObjectId> MoveObject(
            RepositoryId repositoryId,
            ObjectId objectId,
            FolderId sourceFolderId,
            FolderId targetFolderId);

        Task DeleteObject(RepositoryId repositoryId, ObjectId objectId, bool? allVersions);

        /// <summary>
        /// Under the CMIS deleteTree operation, the returned ids are the objects that could not be
        /// deleted. continueOnFailure decides whether deletion stops at the first failure.
        /// </summary>
        Task<IEnumerable<ObjectId>> DeleteTree(
            RepositoryId repositoryId,
            FolderId folderId,
            bool? allVersions,
            UnfileObject? unfileObjects,
            bool? continueOnFailure);

        /// <summary>
        /// overwriteFlag decides whether existing content may be replaced.
        /// </summary>
        Task<IObjectIdChangeToken> SetContentStream(
            RepositoryId repositoryId,
            ObjectId objectId,
            bool? overwriteFlag,
            string changeToken,
            IContentStream contentStream);

        /// <summary>
        /// isLastChunk marks the final piece, which lets content arrive over several calls.
        /// </summary>
        Task<IObjectIdChangeToken> AppendContentStream(
            RepositoryId repositoryId,
            ObjectId objectId,
            bool? isLastChunk,
            string changeToken,
            IContentStream contentStream);

        Task<IObjectIdChangeToken> DeleteContentStream(RepositoryId repositoryId, ObjectId objectId, string changeToken);
    }
}
