/*
 * These methods pass CMIS navigation queries (folder trees, object and folder parents, checked-out
 * documents) and object-creation calls on to a remote service. Each method packs its parameters,
 * unchanged, into a request object. It then asks GetInvoker for an invoker typed to the matching
 * contract and awaits InvokeAsync around a lambda that calls the contract operation. Nothing is
 * stored between calls, and every method fetches its invoker on each call. Nullable arguments go
 * into the requests as given, so no defaulting happens in this code.
 */
namespace Solmeren.Cmis.WcfBinding
{
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using Solmeren.Cmis.Abstractions;
    using Solmeren.Cmis.Abstractions.Bindings;
    using Solmeren.Cmis.Abstractions.Bindings.Messaging;
    using Solmeren.Cmis.Abstractions.Bindings.Services;
    using Solmeren.Cmis.WcfBinding.Clients;

    internal partial class WcfCmisServices : IAclService, IDiscoveryService, IMultiFilingService, INavigationService, IObjectService, IPolicyService, IRelationshipService, IRepositoryService, IVersioningService
    {
        /// <summary>
        /// depth, includePathSegment and the other optional flags go straight into
        /// GetFolderTreeRequest; a null depth stays null and is not replaced here.
        /// </summary>
        public async Task<IEnumerable<IObjectInFolderContainer>> GetFolderTreeAsync(RepositoryId repositoryId, FolderId folderId, int? depth, string filter, bool? includeAllowableActions,
            IncludeRelationships? includeRelationships, string renditionFilter, bool? includePathSegment)
        {
            // The type argument chooses the contract that handles the call: navigation reads use
            // Contracts.INavigationService, and the creation methods further down use
            // Contracts.IObjectService.
            var invoker = this.GetInvoker<Contracts.INavigationService>();
            var request = new GetFolderTreeRequest(repositoryId, folderId, depth, filter, includeAllowableActions, includeRelationships, renditionFilter, includePathSegment);
            // Wrapping the operation in a lambda lets the invoker decide when and how the call
            // runs. ConfigureAwait(false) lets the continuation run without going back to the
            // caller's synchronization context, which avoids deadlocks when a caller blocks on the
            // returned task.
            var response = await invoker.InvokeAsync(() => invoker.Operations.GetFolderTree(request)).ConfigureAwait(false);
            // The invoker's result is returned as is, with no mapping or null check in this
            // method.
            return response;
        }

        public async Task<IEnumerable<IObjectParent>> GetObjectParentsAsync(RepositoryId repositoryId, ObjectId objectId, string filter,
            bool? includeAllowableActions, IncludeRelationships? includeRelationships, string renditionFilter, bool? includeRelativePathSegment)
        {
            var invoker = this.GetInvoker<Contracts.INavigationService>();
            var request = new GetObjectParentsRequest(repositoryId, objectId, filter, includeAllowableActions, includeRelationships, renditionFilter, includeRelativePathSegment);
            var response = await invoker.InvokeAsync(() => invoker.Operations.GetObjectParents(request)).ConfigureAwait(false);
            return response;
        }

        public async Task<IObjectInfo> GetFolderParentAsync(RepositoryId repositoryId, FolderId folderId, string filter)
        {
            var invoker = this.GetInvoker<Contracts.INavigationService>();
            var request = new GetFolderParentRequest(repositoryId, folderId, filter);
            var response = await invoker.InvokeAsync(() => invoker.Operations.GetFolderParent(request)).ConfigureAwait(false);
            return response;
        }

        /// <summary>
        /// Unlike in GetFolderTreeAsync, folderId is nullable here, so a null passes straight into
        /// the request. maxItems and skipCount also pass through for paging: skipCount 20 with
        /// maxItems 10 asks for the third page of ten.
        /// </summary>
        public async Task<IObjectCollection> GetCheckedOutDocsAsync(RepositoryId repositoryId, FolderId? folderId, string filter, string orderBy, bool? includeAllowableActions,
            IncludeRelationships? includeRelationships, string renditionFilter, int? maxItems, int? skipCount)
        {
            var invoker = this.GetInvoker<Contracts.INavigationService>();
            var request = new GetCheckedOutDocsRequest(repositoryId, folderId, filter, orderBy, includeAllowableActions, includeRelationships, renditionFilter, maxItems, skipCount);
            var response = await invoker.InvokeAsync(() => invoker.Operations.GetCheckedOutDocs(request)).ConfigureAwait(false);
            return response;
        }

        /// <summary>
        /// contentStream is optional, and a null goes into CreateDocumentRequest unchanged, as do
        /// versioningState, policies and both ACL lists.
        /// </summary>
        public async Task<DocumentId> CreateDocumentAsync(RepositoryId repositoryId, IPropertyDictionary properties, FolderId? folderId, IContentStream? contentStream,
            VersioningState? versioningState, IEnumerable<string>? policies, IAcl? addAces, IAcl? removeAces)
        {
            var invoker = this.GetInvoker<Contracts.IObjectService>();
            var request = new CreateDocumentRequest(repositoryId, properties, folderId, contentStream, versioningState, policies, addAces, removeAces);
            var response = await invoker.InvokeAsync(() => invoker.Operations.CreateDocument(request)).ConfigureAwait(false);
            return response;
        }

        /// <summary>
        /// This method has no content stream parameter. sourceId is a plain string rather than a
        /// typed id and is forwarded without any check.
        /// </summary>
        public async Task<DocumentId> CreateDocumentFromSourceAsync(RepositoryId repositoryId, string sourceId, IPropertyDictionary properties, FolderId? folderId,
            VersioningState? versioningState, IEnumerable<string>? policies, IAcl? addAces, IAcl? removeAces)
        {
            var invoker = this.GetInvoker<Contracts.IObjectService>();
            var request = new CreateDocumentFromSourceRequest(repositoryId, sourceId, properties, folderId, versioningState, policies, addAces, removeAces);
            var response = await invoker.InvokeAsync(() => invoker.Operations.CreateDocumentFromSource(request)).ConfigureAwait(false);
            return response;
        }

        /// <summary>
        /// The parent folderId cannot be null here, whereas document creation accepts a null
        /// folder.
        /// </summary>
        public async Task<FolderId> CreateFolderAsync(RepositoryId repositoryId, IPropertyDictionary properties, FolderId folderId, IEnumerable<string>? policies, IAcl? addAces, IAcl? removeAces)
        {
            var invoker = this.GetInvoker<Contracts.IObjectService>();
            var request = new CreateFolderRequest(repositoryId, properties, folderId, policies, addAces, removeAces);
            var response = await invoker.InvokeAsync(() => invoker.Operations.CreateFolder(request)).ConfigureAwait(false);
            return response;
        }
    }
}
