/*
 * Implements the type-definition and latest-version operations of the CMIS repository and
 * versioning services over WCF, asynchronously. Every method follows the same path: it gets an
 * invoker for the matching WCF contract from GetInvoker and packs its arguments into a request
 * object. It then hands InvokeAsync a lambda that calls the contract operation with that request.
 * The awaited response is either returned as it is or reduced to one of its properties. Each await
 * uses ConfigureAwait(false), so continuations do not resume on the caller's synchronization
 * context.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.ServiceModel;
using Solmeren.Cmis.Abstractions;
using Solmeren.Cmis.Abstractions.Bindings.Services;
using Solmeren.Cmis.WcfBinding.Clients;
using Solmeren.Cmis.Abstractions.Bindings.Messaging;

namespace Solmeren.Cmis.WcfBinding
{
    internal partial class WcfCmisServices : IAclService, IService, IDiscoveryService, IMultiFilingService, INavigationService, IObjectService, IPolicyService, IRelationshipService, IRepositoryService, IVersioningService
    {
        #region IRepositoryService members

        /// <summary>
        /// Returns the awaited result of InvokeAsync directly and unwraps no response property, so
        /// the contract operation's result must already be the sequence of type containers.
        /// </summary>
        public async Task<IEnumerable<Solmeren.Cmis.Abstractions.ITypeDefinitionContainer>> GetTypeDescendantsAsync(Solmeren.Cmis.Abstractions.Bindings.RepositoryId repositoryId, string typeId, long? depth, bool? includePropertyDefinitions)
        {
            var invoker = GetInvoker<Contracts.IRepositoryService>();
            var request = new GetTypeDescendantsRequest(repositoryId, typeId, depth, includePropertyDefinitions);
            // The operation is wrapped in a lambda rather than called here, so the invoker decides
            // when and how the contract call runs; the request built on the previous line is
            // captured by that lambda.
            return await invoker.InvokeAsync(() => invoker.Operations.GetTypeDescendants(request))
                .ConfigureAwait(false);
        }

        public async Task<ITypeDefinition> GetTypeDefinitionAsync(Solmeren.Cmis.Abstractions.Bindings.RepositoryId repositoryId, string typeId)
        {
            var invoker = GetInvoker<Contracts.IRepositoryService>();
            var request = new GetTypeDefinitionRequest(repositoryId, typeId);
            // Only the TypeDefinition property of the response reaches the caller; the rest of the
            // response is discarded.
            return (await invoker.InvokeAsync(() => invoker.Operations.GetTypeDefinition(request))
                .ConfigureAwait(false)).TypeDefinition;
        }

        public async Task<ITypeDefinition> CreateTypeAsync(Solmeren.Cmis.Abstractions.Bindings.RepositoryId repositoryId, ITypeDefinition type)
        {
            var invoker = GetInvoker<Contracts.IRepositoryService>();
            var request = new CreateTypeRequest(repositoryId, type);
            // CreateTypeAsync and UpdateTypeAsync both return the response's Type property, which
            // is the definition the service sends back, not the type argument passed in.
            return (await invoker.InvokeAsync(() => invoker.Operations.CreateType(request))
                .ConfigureAwait(false)).Type;
        }

        public async Task<ITypeDefinition> UpdateTypeAsync(Solmeren.Cmis.Abstractions.Bindings.RepositoryId repositoryId, ITypeDefinition type)
        {
            var invoker = GetInvoker<Contracts.IRepositoryService>();
            var request = new UpdateTypeRequest(repositoryId, type);
            return (await invoker.InvokeAsync(() => invoker.Operations.UpdateType(request))
                .ConfigureAwait(false)).Type;
        }

        public async Task DeleteTypeAsync(Solmeren.Cmis.Abstractions.Bindings.RepositoryId repositoryId, string typeId)
        {
            var invoker = GetInvoker<Contracts.IRepositoryService>();
            var request = new DeleteTypeRequest(repositoryId, typeId);
            // Nothing is returned; the task completes when the invocation does, and any exception
            // from the awaited invocation surfaces at the caller's await.
            await invoker.InvokeAsync(() => invoker.Operations.DeleteType(request))
                .ConfigureAwait(false);
        }

        #endregion

        #region IVersioningService members

        /// <summary>
        /// major is a plain bool while the other options are nullable, so major always carries a
        /// value in the request; null options are passed into the request unchanged.
        /// </summary>
        public async Task<Solmeren.Cmis.Abstractions.IObjectInfo> GetObjectOfLatestVersionAsync(Solmeren.Cmis.Abstractions.Bindings.RepositoryId repositoryId, Solmeren.Cmis.Abstractions.Bindings.ObjectId versionSeriesId, bool major, string filter, bool? includeAllowableActions, Solmeren.Cmis.Abstractions.IncludeRelationships? includeRelationships, string renditionFilter, bool? includePolicyIds, bool? includeAcl)
        {
            var invoker = GetInvoker<Contracts.IVersioningService>();
            var request = new GetObjectOfLatestVersionRequest(repositoryId, versionSeriesId, major, filter, includeAllowableActions, includeRelationships, renditionFilter, includePolicyIds, includeAcl);
            // Like GetTypeDescendantsAsync, this method returns the invocation result itself
            // rather than a property of it.
            return await invoker.InvokeAsync(() => invoker.Operations.GetObjectOfLatestVersion(request))
                .ConfigureAwait(false);
        }

        public async Task<Solmeren.Cmis.Abstractions.IPropertyDictionary> GetPropertiesOfLatestVersionAsync(Solmeren.Cmis.Abstractions.Bindings.RepositoryId repositoryId, Solmeren.Cmis.Abstractions.Bindings.ObjectId versionSeriesId, bool major, string filter)
        {
            var invoker = GetInvoker<Contracts.IVersioningService>();
            var request = new GetPropertiesOfLatestVersionRequest(repositoryId, versionSeriesId, major, filter);
            // Only the Properties of the response are returned to the caller.
            return (await invoker.InvokeAsync(() => invoker.Operations.GetPropertiesOfLatestVersion(request))
                .ConfigureAwait(false)).Properties;
        }

        #endregion
    }
}
