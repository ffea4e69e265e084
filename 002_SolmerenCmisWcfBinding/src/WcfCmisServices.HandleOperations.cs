/*
 * Forwards CMIS object, relationship and repository operations to WCF service contracts through
 * explicit interface implementations. Each method follows the same path: it gets an invoker for
 * the matching contract from GetInvoker, packs its arguments into a request object, and has the
 * invoker run the contract call. It then awaits that call and returns the result. The methods keep
 * no state of their own beyond what GetInvoker hands back.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Solmeren.Cmis.Abstractions;
using Solmeren.Cmis.Abstractions.Bindings;
using Solmeren.Cmis.Abstractions.Bindings.Services;
using Solmeren.Cmis.WcfBinding.Clients;
using Solmeren.Cmis.Abstractions.Bindings.Messaging;

namespace Solmeren.Cmis.WcfBinding
{
    /// <summary>
    /// Implementation of all CMIS services.
    /// </summary>
    partial class WcfCmisServices: IAclService, IDiscoveryService, IMultiFilingService, INavigationService, IObjectService,
        IPolicyService, IRelationshipService, IRepositoryService, IVersioningService
    {
        #region IObjectService

        /// <summary>
        /// Writes a content stream to the object. The nullable overwrite flag goes into the request
        /// unchanged, so a null flag is not given a default value here.
        /// </summary>
        async Task<IObjectIdChangeToken> IObjectService.HandleSetContentStream(RepositoryId repositoryId, ObjectId objectId, bool? overwriteFlag, string changeToken, IContentStream contentStream)
        {
            var invoker = GetInvoker<Contracts.IObjectService>();
            var request = new SetContentStreamRequest(repositoryId, objectId, overwriteFlag, changeToken, contentStream);
            // The call is passed as a lambda, so InvokeAsync gets a delegate and decides when the
            // contract call runs. ConfigureAwait(false) lets the continuation resume without the
            // caller's synchronization context.
            var result = await invoker.InvokeAsync(() => invoker.Operations.SetContentStream(request)).ConfigureAwait(false);
            return result;
        }

        /// <summary>
        /// Removes the object's content stream, passing the change token along as given. The
        /// returned id and change token come straight from the contract call.
        /// </summary>
        async Task<IObjectIdChangeToken> IObjectService.HandleDeleteContentStream(RepositoryId repositoryId, ObjectId objectId, string changeToken)
        {
            var invoker = GetInvoker<Contracts.IObjectService>();
            var request = new DeleteContentStreamRequest(repositoryId, objectId, changeToken);
            var result = await invoker.InvokeAsync(() => invoker.Operations.DeleteContentStream(request)).ConfigureAwait(false);
            return result;
        }

        /// <summary>
        /// Adds a chunk to the object's existing content. isLastChunk is forwarded as given,
        /// including null.
        /// </summary>
        async Task<IObjectIdChangeToken> IObjectService.HandleAppendContentStream(RepositoryId repositoryId, ObjectId objectId, bool? isLastChunk, string changeToken, IContentStream contentStream)
        {
            var invoker = GetInvoker<Contracts.IObjectService>();
            var request = new AppendContentStreamRequest(repositoryId, objectId, isLastChunk, changeToken, contentStream);
            var result = await invoker.InvokeAsync(() => invoker.Operations.AppendContentStream(request)).ConfigureAwait(false);
            return result;
        }

        #endregion

        #region IRelationshipService

        /// <summary>
        /// All nullable filter and paging arguments, such as maxItems and skipCount, are copied
        /// into the request unchanged. Any defaults for them are applied further along, not in this
        /// method.
        /// </summary>
        async Task<IObjectCollection> IRelationshipService.HandleGetObjectRelationships(RepositoryId repositoryId, ObjectId objectId, bool? includeSubRelationshipTypes,
            RelationshipDirection? relationshipDirection, string typeId, string filter, bool? includeAllowableActions, long? maxItems, long? skipCount)
        {
            var invoker = GetInvoker<Contracts.IRelationshipService>();
            var request = new GetObjectRelationshipsRequest(repositoryId, objectId, includeSubRelationshipTypes,
                relationshipDirection, typeId, filter, includeAllowableActions, maxItems, skipCount);
            var result = await invoker.InvokeAsync(() => invoker.Operations.GetObjectRelationships(request)).ConfigureAwait(false);
            return result;
        }

        #endregion

        #region IRepositoryService

        /// <summary>
        /// Takes no arguments, so it sends a request built with its parameterless constructor.
        /// </summary>
        async Task<IEnumerable<IRepositoryInfo>> IRepositoryService.HandleGetRepositories()
        {
            var invoker = GetInvoker<Contracts.IRepositoryService>();
            var request = new GetRepositoriesRequest();
            var result = await invoker.InvokeAsync(() => invoker.Operations.GetRepositories(request)).ConfigureAwait(false);
            return result;
        }

        async Task<IRepositoryInfo> IRepositoryService.HandleGetRepositoryInfo(RepositoryId repositoryId)
        {
            var invoker = GetInvoker<Contracts.IRepositoryService>();
            var request = new GetRepositoryInfoRequest(repositoryId);
            var result = await invoker.InvokeAsync(() => invoker.Operations.GetRepositoryInfo(request)).ConfigureAwait(false);
            return result;
        }

        /// <summary>
        /// Lists the child types of typeId using the same paging arguments as the relationship
        /// query above.
        /// </summary>
        async Task<ITypeDefinitionCollection> IRepositoryService.HandleGetTypeChildren(RepositoryId repositoryId, string typeId, bool? includePropertyDefinitions, long? maxItems, long? skipCount)
        {
            var invoker = GetInvoker<Contracts.IRepositoryService>();
            var request = new GetTypeChildrenRequest(repositoryId, typeId, includePropertyDefinitions, maxItems, skipCount);
            var result = await invoker.InvokeAsync(() => invoker.Operations.GetTypeChildren(request)).ConfigureAwait(false);
            return result;
        }

        #endregion
    }
}
