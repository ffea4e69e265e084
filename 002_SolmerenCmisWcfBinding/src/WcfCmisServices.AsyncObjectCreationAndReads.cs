/*
 * Carries out, over a WCF-based CMIS binding, relationship and policy creation and several object
 * reads: allowable actions, properties, renditions, and a whole object fetched by id or by path.
 * Each explicit interface method passes its arguments unchanged to a private async method. That
 * method gets an invoker for Contracts.IObjectService, packs the arguments into a request message,
 * and awaits InvokeAsync around the matching contract operation. It returns a single member of the
 * response and drops the rest. Because the public methods return the private task directly, any
 * exception from building or sending the request shows up when the caller awaits, not at the call
 * itself.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Solmeren.Cmis.Abstractions;
using Solmeren.Cmis.Abstractions.Bindings;
using Solmeren.Cmis.Abstractions.Bindings.Messaging;
using Solmeren.Cmis.Abstractions.Bindings.Services;
using Solmeren.Cmis.WcfBinding.Clients;
using Microsoft.Runtime.CompilerServices;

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
        IService,
        IVersioningService
    {
        /// <summary>
        /// Reachable only through an IRelationshipService reference, since it is an explicit
        /// interface implementation. The new relationship's id comes back as the task result.
        /// </summary>
        Task<RelationshipId> IRelationshipService.CreateRelationshipAsync(
            RepositoryId repositoryId,
            IPropertyDictionary properties,
            IEnumerable<string> policies,
            IAcl addAces,
            IAcl removeAces)
        {
            return createRelationshipIntlAsync(repositoryId,
                properties,
                policies,
                addAces,
                removeAces);
        }

        private async Task<RelationshipId> createRelationshipIntlAsync(RepositoryId repositoryId,
            IPropertyDictionary properties,
            IEnumerable<string> policies,
            IAcl addAces,
            IAcl removeAces)
        {
            // Relationship creation goes through the object service contract, the same contract
            // every other method in this file uses.
            var invoker = GetInvoker<Contracts.IObjectService>();

            var request = new CreateRelationshipRequest(repositoryId,
                properties,
                policies,
                addAces,
                removeAces);
            // ConfigureAwait(false) lets the rest of the method resume without the caller's
            // synchronization context, so nothing after this await may depend on that context.
            var response = await invoker
                .InvokeAsync(() => invoker.Operations.CreateRelationship(request))
                .ConfigureAwait(false);

            // The rest of the response is discarded. Callers that need the created object's other
            // data must fetch it separately, for example with GetObjectAsync.
            return response.RelationshipId;
        }

        /// <summary>
        /// Has the same shape as relationship creation but also takes folderId, which is forwarded
        /// unchanged to the request.
        /// </summary>
        Task<PolicyId> IPolicyService.CreatePolicyAsync(
            RepositoryId repositoryId,
            IPropertyDictionary properties,
            FolderId folderId,
            IEnumerable<string> policies,
            IAcl addAces,
            IAcl removeAces)
        {
            return createPolicyAsync(repositoryId, 
                properties, 
                folderId, 
                policies, 
                addAces, 
                removeAces);
        }

        private async Task<PolicyId> createPolicyAsync(RepositoryId repositoryId,
            IPropertyDictionary properties,
            FolderId folderId,
            IEnumerable<string> policies,
            IAcl addAces,
            IAcl removeAces)
        {
            var invoker = GetInvoker<Contracts.IObjectService>();

            // The arguments are passed in the order the request constructor expects: repository,
            // properties, folder, policies, then ACEs to add and to remove.
            var request = new CreatePolicyRequest(repositoryId,
                properties,
                folderId,
                policies,
                addAces,
                removeAces);
            var response = await invoker
                .InvokeAsync(() => invoker.Operations.CreatePolicy(request))
                .ConfigureAwait(false);

            // Only the new policy's id reaches the caller.
            return response.PolicyId;
        }

        /// <summary>
        /// Takes only the repository and the object id. There is no filter or paging, so the whole
        /// allowable-actions set comes back in one response.
        /// </summary>
        Task<IAllowableActions> IObjectService.GetAllowableActionsAsync(
            RepositoryId repositoryId,
            ObjectId objectId)
        {
            return getAllowableActionsAsync(repositoryId, 
                objectId);
        }

        private async Task<IAllowableActions> getAllowableActionsAsync(RepositoryId repositoryId,
            ObjectId objectId)
        {
            var invoker = GetInvoker<Contracts.IObjectService>();

            var request = new GetAllowableActionsRequest(repositoryId,
                objectId);
            var response = await invoker
                .InvokeAsync(() => invoker.Operations.GetAllowableActions(request))
                .ConfigureAwait(false);

            // Returns the allowable-actions member of the response as is.
            return response.AllowableActions;
        }

        /// <summary>
        /// The filter string goes unchanged into the request, so any interpretation of it happens
        /// outside this method.
        /// </summary>
        Task<IPropertyDictionary> IObjectService.GetPropertiesAsync(
            RepositoryId repositoryId,
            ObjectId objectId,
            string filter)
        {
            return getPropertiesAsync(repositoryId, 
                objectId, 
                filter);
        }

        private async Task<IPropertyDictionary> getPropertiesAsync(RepositoryId repositoryId,
            ObjectId objectId,
            string filter)
        {
            var invoker = GetInvoker<Contracts.IObjectService>();

            var request = new GetPropertiesRequest(repositoryId,
                objectId,
                filter);
            var response = await invoker
                .InvokeAsync(() => invoker.Operations.GetProperties(request))
                .ConfigureAwait(false);

            // The caller receives the property dictionary from the response and nothing else.
            return response.Properties;
        }

        /// <summary>
        /// maxItems and skipCount are nullable and stay nullable all the way into the request, so
        /// "not given" is kept distinct from zero.
        /// </summary>
        Task<IEnumerable<IRendition>> IObjectService.GetRenditionsAsync(
            RepositoryId repositoryId,
            ObjectId objectId,
            string renditionFilter,
            long? maxItems,
            long? skipCount)
        {
            return getRenditionsAsync(repositoryId, 
                objectId, 
                renditionFilter, 
                maxItems, 
                skipCount);
        }

        private async Task<IEnumerable<IRendition>> getRenditionsAsync(RepositoryId repositoryId,
            ObjectId objectId,
            string renditionFilter,
            long? maxItems,
            long? skipCount)
        {
            var invoker = GetInvoker<Contracts.IObjectService>();

            // For example, skipCount 20 with maxItems 10 asks in CMIS paging terms for the third
            // page of ten renditions. With both null, the request carries no paging values at all.
            var request = new GetRenditionsRequest(repositoryId,
                objectId,
                renditionFilter,
                maxItems,
                skipCount);
            var response = await invoker
                .InvokeAsync(() => invoker.Operations.GetRenditions(request))
                .ConfigureAwait(false);

            // The renditions are returned as the enumerable from the response, with no copying or
            // counting here.
            return response.Renditions;
        }

        /// <summary>
        /// All include flags are nullable and get no defaults in this method, so a null flag
        /// reaches the request unchanged.
        /// </summary>
        Task<IObjectInfo> IObjectService.GetObjectAsync(
            RepositoryId repositoryId,
            ObjectId objectId,
            string filter,
            bool? includeAllowableActions,
            IncludeRelationships? includeRelationships,
            string renditionFilter,
            bool? includePolicyIds,
            bool? includeAcl)
        {
            return getObjectAsync(repositoryId, 
                objectId, 
                filter, 
                includeAllowableActions, 
                includeRelationships, 
                renditionFilter, 
                includePolicyIds, 
                includeAcl);
        }

        private async Task<IObjectInfo> getObjectAsync(RepositoryId repositoryId,
            ObjectId objectId,
            string filter,
            bool? includeAllowableActions,
            IncludeRelationships? includeRelationships,
            string renditionFilter,
            bool? includePolicyIds,
            bool? includeAcl)
        {
            var invoker = GetInvoker<Contracts.IObjectService>();

            // The request is built from the same eight values in the same order as the interface
            // parameters. Adding a parameter means changing the interface method, this method and
            // the request type together.
            var request = new GetObjectRequest(repositoryId,
                objectId,
                filter,
                includeAllowableActions,
                includeRelationships,
                renditionFilter,
                includePolicyIds,
                includeAcl);
            var response = await invoker
                .InvokeAsync(() => invoker.Operations.GetObject(request))
                .ConfigureAwait(false);

            // Only the object info is taken from the response.
            return response.ObjectInfo;
        }

        /// <summary>
        /// Mirrors GetObjectAsync but identifies the object by a path string instead of an
        /// ObjectId. Both methods should be kept in step when options change.
        /// </summary>
        Task<IObjectInfo> IObjectService.GetObjectByPathAsync(
            RepositoryId repositoryId,
            string path,
            string filter,
            bool? includeAllowableActions,
            IncludeRelationships? includeRelationships,
            string renditionFilter,
            bool? includePolicyIds,
            bool? includeAcl)
        {
            return getObjectByPathAsync(repositoryId, 
                path, 
                filter, 
                includeAllowableActions, 
                includeRelationships, 
                renditionFilter, 
                includePolicyIds, 
                includeAcl);
        }

        private async Task<IObjectInfo> getObjectByPathAsync(RepositoryId repositoryId,
            string path,
            string filter,
            bool? includeAllowableActions,
            IncludeRelationships? includeRelationships,
            string renditionFilter,
            bool? includePolicyIds,
            bool? includeAcl)
        {
            var invoker = GetInvoker<Contracts.IObjectService>();

            // The path is placed in the request as given, with no checks or changes here.
            var request = new GetObjectByPathRequest(repositoryId,
                path,
                filter,
                includeAllowableActions,
                includeRelationships,
                renditionFilter,
                includePolicyIds,
                includeAcl);
            var response = await invoker
                .InvokeAsync(() => invoker.Operations.GetObjectByPath(request))
                .ConfigureAwait(false);

            // Returns the same kind of object info as the id-based lookup, so callers can treat
            // results from either method alike.
            return response.ObjectInfo;
        }
    }
}
