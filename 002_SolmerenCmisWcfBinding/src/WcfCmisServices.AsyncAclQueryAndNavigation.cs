/*
 * Implements part of a CMIS client over WCF: removing an object from a folder, reading and
 * changing ACLs, running a query, and walking folder children, descendants and trees. Every method
 * follows one pattern. It gets a typed invoker for the matching service contract through
 * GetInvoker, packs its arguments into a request message whose last argument is null, and awaits
 * InvokeAsync with a lambda that calls the contract operation. None of these methods stores
 * anything between calls, so they can be called in any order. Each await uses
 * ConfigureAwait(false), so continuations do not resume on the caller's synchronization context.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Solmeren.Cmis.Abstractions;
using Solmeren.Cmis.Abstractions.Bindings;
using Solmeren.Cmis.Abstractions.Bindings.Messaging;
using Solmeren.Cmis.Abstractions.Bindings.Services;
using Solmeren.Cmis.WcfBinding.Clients;

namespace Solmeren.Cmis.WcfBinding
{
    internal partial class WcfCmisServices :
        IAclService,
        IDiscoveryService,
        IMultiFilingService,
        INavigationService,
        IObjectService,
        IPolicyService,
        IRelationshipService,
        IRepositoryService,
        IVersioningService
    {
        /// <summary>
        /// Has no result of its own; the returned task completes once the awaited InvokeAsync call
        /// for RemoveObjectFromFolder has completed.
        /// </summary>
        public async Task RemoveObjectFromFolderAsync(RepositoryId repositoryId, ObjectId objectId, FolderId folderId)
        {
            var invoker = GetInvoker<Contracts.IMultiFilingService>();
            var request = new RemoveObjectFromFolderRequest(repositoryId, objectId, folderId, null);

            // The operation is wrapped in a lambda so that it runs inside InvokeAsync rather than
            // here; calling it directly would make the remote call before InvokeAsync could act on
            // it.
            await invoker.InvokeAsync(() => invoker.Operations.RemoveObjectFromFolder(request)).ConfigureAwait(false);
        }

        public async Task<IAcl> ApplyAclAsync(RepositoryId repositoryId, ObjectId objectId, IAcl addAces, IAcl removeAces, AclPropagation? aclPropagation)
        {
            var invoker = GetInvoker<Contracts.IAclService>();
            // Both ACE sets and the nullable propagation mode are forwarded exactly as given, so
            // no propagation mode is chosen here when the caller passes null.
            var request = new ApplyAclRequest(repositoryId, objectId, addAces, removeAces, aclPropagation, null);

            // Whatever InvokeAsync yields for ApplyAcl is handed straight back as the method's
            // IAcl result, with no checks in between.
            var resonse = await invoker.InvokeAsync(() => invoker.Operations.ApplyAcl(request)).ConfigureAwait(false);
            return resonse;
        }

        public async Task<IAcl> GetAclAsync(RepositoryId repositoryId, ObjectId objectId, bool? onlyBasicPermissions)
        {
            var invoker = GetInvoker<Contracts.IAclService>();
            // onlyBasicPermissions stays nullable, so a caller can leave the choice unset instead
            // of forcing true or false.
            var request = new GetAclRequest(repositoryId, objectId, onlyBasicPermissions, null);

            var resonse = await invoker.InvokeAsync(() => invoker.Operations.GetAcl(request)).ConfigureAwait(false);
            return resonse;
        }

        public async Task<IObjectCollection> QueryAsync(
                    RepositoryId repositoryId,
                    string statement,
                    bool? searchAllVersions,
                    bool? includeAllowableActions,
                    IncludeRelationships? includeRelationships,
                    string renditionFilter,
                    int? maxItems,
                    int? skipCount)
        {
            var invoker = GetInvoker<Contracts.IDiscoveryService>();
            // The request takes paging values as long?, so each int is widened only when present.
            // For example, maxItems 50 becomes 50L, while a null skipCount stays null rather than
            // turning into zero.
            var request = new QueryRequest(
                repositoryId,
                statement,
                searchAllVersions,
                includeAllowableActions,
                includeRelationships,
                renditionFilter,
                maxItems.HasValue ? (long?)maxItems.Value : null,
                skipCount.HasValue ? (long?)skipCount.Value : null,
                null);

            var results = await invoker.InvokeAsync(() => invoker.Operations.Query(request)).ConfigureAwait(false);
            return results;
        }

        public async Task<IObjectInFolderCollection> GetChildrenAsync(
                    RepositoryId repositoryId,
                    FolderId folderId,
                    string filter,
                    string orderBy,
                    bool? includeAllowableActions,
                    IncludeRelationships? includeRelationships,
                    string renditionFilter,
                    bool? includePathSegment,
                    int? maxItems,
                    int? skipCount)
        {
            var invoker = GetInvoker<Contracts.INavigationService>();
            // Paging is widened the same way as in QueryAsync: skipCount 10 becomes 10L, and a
            // missing maxItems stays null.
            var request = new GetChildrenRequest(
                repositoryId,
                folderId,
                filter,
                orderBy,
                includeAllowableActions,
                includeRelationships,
                renditionFilter,
                includePathSegment,
                maxItems.HasValue ? (long?)maxItems : null,
                skipCount.HasValue ? (long?)skipCount : null,
                null);

            var results = await invoker.InvokeAsync(() => invoker.Operations.GetChildren(request)).ConfigureAwait(false);
            return results;
        }

        /// <summary>
        /// Unlike GetChildrenAsync, this method takes no maxItems or skipCount. The depth value
        /// passes through as an int? without widening.
        /// </summary>
        public async Task<IEnumerable<IObjectInFolderContainer>> GetDescendantsAsync(
                    RepositoryId repositoryId,
                    FolderId folderId,
                    int? depth,
                    string filter,
                    bool? includeAllowableActions,
                    IncludeRelationships? includeRelationships,
                    string renditionFilter,
                    bool? includePathSegment)
        {
            var invoker = GetInvoker<Contracts.INavigationService>();
            // depth is forwarded unchanged, so null, zero or negative values reach the operation
            // as given.
            var request = new GetDescendantsRequest(
                repositoryId,
                folderId,
                depth,
                filter,
                includeAllowableActions,
                includeRelationships,
                renditionFilter,
                includePathSegment,
                null);

            var results = await invoker.InvokeAsync(() => invoker.Operations.GetDescendants(request)).ConfigureAwait(false);
            return results;
        }

        /// <summary>
        /// Takes the same parameters as GetDescendantsAsync and builds its request in the same
        /// order. Only the request type and the contract operation called below differ.
        /// </summary>
        public async Task<IEnumerable<IObjectInFolderContainer>> GetFolderTreeAsync(
                    RepositoryId repositoryId,
                    FolderId folderId,
                    int? depth,
                    string filter,
                    bool? includeAllowableActions,
                    IncludeRelationships? includeRelationships,
                    string renditionFilter,
                    bool? includePathSegment)
        {
            var invoker = GetInvoker<Contracts.INavigationService>();
            var request = new GetFolderTreeRequest(
                repositoryId,
                folderId,
                depth,
                filter,
                includeAllowableActions,
                includeRelationships,
                renditionFilter,
                includePathSegment,
                null);

            var results = await invoker.InvokeAsync(() => invoker.Operations.GetFolderTree(request)).ConfigureAwait(false);
            return results;
        }
    }
}
