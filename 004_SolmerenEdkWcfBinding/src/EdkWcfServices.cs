/*
 * Turns calls on the CMIS and EDK service interfaces into WCF calls. Each operation asks
 * GetInvoker for an invoker bound to the matching WCF contract, packs its arguments into a request
 * message, and awaits the invoker's result. The channel settings are chosen at construction:
 * either an explicit binding, address and behaviors, or the client factory's defaults. These
 * settings are the only state the methods share, and GetInvoker reads them on every call, so this
 * class keeps no invoker between calls. Where an operation belongs to two interfaces, explicit
 * implementations send it to different WCF contracts. Several upload operations dispose the
 * caller's content stream once the call has returned.
 */
using Solmeren.Cmis.Abstractions;
using Solmeren.Cmis.Abstractions.Bindings;
using Solmeren.Cmis.Abstractions.Bindings.Messaging;
using Solmeren.Cmis.Abstractions.Bindings.Services;
using Solmeren.Cmis.WcfBinding.Clients;
using Solmeren.Edk.Abstractions.Bindings.Messaging;
using Solmeren.Edk.Abstractions.Bindings.Services;
using System.Collections.Generic;
using System.IO;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Threading.Tasks;

namespace Solmeren.Edk.WcfBinding
{
    /// <summary>
    /// One instance can be handed out as any of the listed service interfaces. Because the class is
    /// internal and sealed, code outside the assembly reaches it only through those interfaces.
    /// Every member is a thin request/response mapping over a WCF contract, so adding an operation
    /// means writing the same three steps: get the invoker, build the request, await InvokeAsync.
    /// </summary>
    internal sealed class EdkWcfServices :
        IAclService,
        IService,
        IDiscoveryService,
        IMultiFilingService,
        INavigationService,
        IEdkObjectService,
        IObjectService,
        IPolicyService,
        IRelationshipService,
        IRepositoryService,
        IVersioningService,
        IAdvancedService,
        IObjectStreamManagementService
    {
        /// <summary>
        /// Creates the invoker for every operation in GetInvoker. Both constructors set it, and a
        /// null argument throws, so it is never null after construction.
        /// </summary>
        private readonly CmisClientFactory factory;
        /// <summary>
        /// Stays null when the one-argument constructor is used. Together with endpointAddress and
        /// endpointBehaviors, it decides in GetInvoker whether explicit channel settings are passed
        /// to the factory.
        /// </summary>
        private readonly System.ServiceModel.Channels.Binding binding;
        private readonly EndpointAddress endpointAddress;
        /// <summary>
        /// Only binding and address are null-checked, so this may be null even after the
        /// four-argument constructor. In that case it is passed to the factory as null.
        /// </summary>
        private readonly IEnumerable<IEndpointBehavior> endpointBehaviors;

        /// <summary>
        /// Chains to the one-argument constructor first, so a null clientFactory throws before
        /// binding or address is examined. For example, (factory, null, address, behaviors) throws
        /// ArgumentNullException naming binding, and (null, binding, address, behaviors) throws for
        /// clientFactory.
        /// </summary>
        public EdkWcfServices(
                CmisClientFactory clientFactory,
                System.ServiceModel.Channels.Binding binding,
                EndpointAddress endpointAddress,
                IEnumerable<IEndpointBehavior> endpointBehaviors
            ) : this(clientFactory)
        {
            this.binding = binding ?? throw new System.ArgumentNullException(nameof(binding));
            this.endpointAddress = endpointAddress ?? throw new System.ArgumentNullException(nameof(endpointAddress));
            this.endpointBehaviors = endpointBehaviors;
        }

        /// <summary>
        /// Leaves binding, endpointAddress and endpointBehaviors null. With all three null,
        /// GetInvoker falls through to the factory's parameterless CreateClientInvoker overload.
        /// </summary>
        public EdkWcfServices(CmisClientFactory clientFactory)
        {
            this.factory = clientFactory ?? throw new System.ArgumentNullException(nameof(clientFactory));
        }

        /// <summary>
        /// Sends the whole path to the EDK advanced contract in a single call. Any lookup or
        /// creation of folders along the path happens behind that contract; this method only
        /// returns the FolderId the invoker yields.
        /// </summary>
        public async Task<FolderId> GetOrCreateFolder(RepositoryId repositoryId, string path)
        {
            // The contract interfaces are qualified with Edk.WcfBinding.Contracts because
            // unqualified names such as IAdvancedService would resolve to the service interfaces
            // this class implements, not to the WCF contracts.
            var invoker = GetInvoker<Edk.WcfBinding.Contracts.IAdvancedService>();
            var request = new GetOrCreateFolderRequest(repositoryId, path);

            // The lambda is passed to InvokeAsync instead of being called here, so the invoker
            // runs the channel operation itself. ConfigureAwait(false) lets the continuation
            // resume without the caller's synchronization context; every awaiting method in this
            // class does the same.
            return await invoker.InvokeAsync(() => invoker.Operations.GetOrCreateFolder(request)).ConfigureAwait(false);
        }

        /// <summary>
        /// Marks the document through the advanced contract and returns the object id and change
        /// token the invoker yields, so callers can use the new change token in later updates.
        /// </summary>
        public async Task<IObjectIdChangeToken> SetArchivedOn(RepositoryId repositoryId, DocumentId documentId)
        {
            var invoker = GetInvoker<Edk.WcfBinding.Contracts.IAdvancedService>();
            var request = new SetArchivedOnRequest(repositoryId, documentId);

            return await invoker.InvokeAsync(() => invoker.Operations.SetArchivedOn(request)).ConfigureAwait(false);
        }

        /// <summary>
        /// Differs from GetOrCreateCurrentUserFolder only in carrying an explicit userId. The
        /// system, transaction and filter strings go into the request unchanged, with no checks for
        /// null or empty values here.
        /// </summary>
        public async Task<IObjectInfo> GetOrCreateUserFolder(RepositoryId repositoryId, string userId, string systemId, string transactionId, string filter)
        {
            var invoker = GetInvoker<Edk.WcfBinding.Contracts.IAdvancedService>();
            var request = new GetOrCreateUserFolderRequest(repositoryId, userId, systemId, transactionId, filter);

            return await invoker.InvokeAsync(() => invoker.Operations.GetOrCreateUserFolder(request)).ConfigureAwait(false);
        }

        /// <summary>
        /// Like GetOrCreateUserFolder but without a userId, so the request names no user and relies
        /// on whatever identity the channel carries.
        /// </summary>
        public async Task<IObjectInfo> GetOrCreateCurrentUserFolder(RepositoryId repositoryId, string systemId, string transactionId, string filter)
        {
            var invoker = GetInvoker<Edk.WcfBinding.Contracts.IAdvancedService>();
            var request = new GetOrCreateCurrentUserFolderRequest(repositoryId, systemId, transactionId, filter);

            return await invoker.InvokeAsync(() => invoker.Operations.GetOrCreateCurrentUserFolder(request)).ConfigureAwait(false);
        }

        /// <summary>
        /// Streamed overload. It wraps a normal CreateDocumentRequest together with the separate
        /// stream argument in a CreateDocumentStreamedRequest, and sends it to the
        /// stream-management contract rather than the object contract that the other CreateDocument
        /// overload uses.
        /// </summary>
        public async Task<DocumentId> CreateDocument(RepositoryId repositoryId,
            IPropertyDictionary properties,
            FolderId folderId,
            IContentStream contentStream,
            VersioningState? versioningState,
            IEnumerable<string> policies,
            IAcl addAces,
            IAcl removeAces,
            Stream stream)
        {
            var invoker = GetInvoker<Edk.WcfBinding.Contracts.IObjectStreamManagementService>();
            var request = new CreateDocumentStreamedRequest(
                                new CreateDocumentRequest(repositoryId, properties, folderId, contentStream, versioningState, policies, addAces, removeAces),
                                stream);

            var result = await invoker.InvokeAsync(() => invoker.Operations.CreateDocument(request)).ConfigureAwait(false);

            // Runs only after InvokeAsync has completed without throwing; on failure the content
            // stream stays open. Only contentStream's own stream is disposed here, not the
            // separate stream argument, and a null contentStream or null Stream is skipped.
            contentStream?.Stream?.Dispose();

            return result;
        }

        /// <summary>
        /// Explicit implementation, reached only through an IObjectStreamManagementService
        /// reference. It calls the stream-management contract, whereas the
        /// IObjectService.DeleteContentStream further down calls the object contract with the same
        /// request type.
        /// </summary>
        async Task<IObjectIdChangeToken> IObjectStreamManagementService.DeleteContentStream(
            RepositoryId repositoryId,
            ObjectId objectId,
            string changeToken)
        {
            var invoker = GetInvoker<Edk.WcfBinding.Contracts.IObjectStreamManagementService>();
            var request = new DeleteContentStreamRequest(repositoryId, objectId, changeToken);

            return await invoker.InvokeAsync(() => invoker.Operations.DeleteContentStream(request)).ConfigureAwait(false);
        }

        /// <summary>
        /// Explicit implementation on the stream-management contract. Offset and length are passed
        /// through unchanged, with null meaning the request leaves them unset. The result is
        /// rebuilt from response.Response rather than returned directly.
        /// </summary>
        async Task<IContentStream> IObjectStreamManagementService.GetContentStream(
            RepositoryId repositoryId,
            ObjectId objectId,
            string streamId,
            long? offset,
            long? length)
        {
            var invoker = GetInvoker<Edk.WcfBinding.Contracts.IObjectStreamManagementService>();
            var request = new GetContentStreamRequest(repositoryId, objectId, streamId, offset, length);
            var response = await invoker.InvokeAsync(() => invoker.Operations.GetContentStream(request)).ConfigureAwait(false);

            // The response must be the concrete Solmeren.Cmis.Abstractions.ContentStream, because
            // any other IContentStream implementation makes the cast throw InvalidCastException.
            // Its stream, file name, length and MIME type go into a new ContentStream. Nothing
            // here disposes the stream; the caller reads and closes it.
            return new Solmeren.Cmis.Abstractions.ContentStream(
                    ((Solmeren.Cmis.Abstractions.ContentStream)response.Response).Stream,
                    ((Solmeren.Cmis.Abstractions.ContentStream)response.Response).FileName,
                    ((Solmeren.Cmis.Abstractions.ContentStream)response.Response).Length,
                    ((Solmeren.Cmis.Abstractions.ContentStream)response.Response).MimeType);
        }

        /// <summary>
        /// Streamed counterpart of the IObjectService SetContentStream. The CMIS request is wrapped
        /// with the separate stream in a SetContentStreamStreamedRequest and sent to the
        /// stream-management contract.
        /// </summary>
        public async Task<IObjectIdChangeToken> SetContentStream(
            RepositoryId repositoryId,
            ObjectId objectId,
            bool? overwriteFlag,
            string changeToken,
            IContentStream contentStream,
            Stream stream)
        {
            var invoker = GetInvoker<Edk.WcfBinding.Contracts.IObjectStreamManagementService>();
            var request = new SetContentStreamStreamedRequest(
                            new SetContentStreamRequest(repositoryId, objectId, overwriteFlag, changeToken, contentStream),
                            stream);

            var result = await invoker.InvokeAsync(() => invoker.Operations.SetContentStream(request)).ConfigureAwait(false);

            // As in the streamed CreateDocument, this runs only on success and disposes
            // contentStream's stream, not the stream argument.
            contentStream?.Stream?.Dispose();

            return result;
        }

        /// <summary>
        /// Returns no value. Any exception from InvokeAsync surfaces through the returned task,
        /// because the call is awaited.
        /// </summary>
        public async Task AddObjectToFolder(RepositoryId repositoryId, ObjectId objectId, FolderId folderId, bool? allVersions)
        {
            var invoker = GetInvoker<Edk.WcfBinding.Contracts.IMultiFilingService>();
            var request = new AddObjectToFolderRequest(repositoryId, objectId, folderId, allVersions);

            await invoker.InvokeAsync(() => invoker.Operations.AddObjectToFolder(request)).ConfigureAwait(false);
        }

        /// <summary>
        /// Mirrors AddObjectToFolder on the multi-filing contract, but has no allVersions flag.
        /// </summary>
        public async Task RemoveObjectFromFolder(RepositoryId repositoryId, ObjectId objectId, FolderId folderId)
        {
            var invoker = GetInvoker<Edk.WcfBinding.Contracts.IMultiFilingService>();
            var request = new RemoveObjectFromFolderRequest(repositoryId, objectId, folderId);

            await invoker.InvokeAsync(() => invoker.Operations.RemoveObjectFromFolder(request)).ConfigureAwait(false);
        }

        /// <summary>
        /// Sends the ACEs to add and to remove together in one request and returns the ACL the
        /// invoker yields. Null addAces or removeAces are passed through as they are.
        /// </summary>
        public async Task<IAcl> ApplyAcl(RepositoryId repositoryId, ObjectId objectId, IAcl addAces, IAcl removeAces, AclPropagation? aclPropagation)
        {
            var invoker = GetInvoker<Edk.WcfBinding.Contracts.IAclService>();
            var request = new ApplyAclRequest(repositoryId, objectId, addAces, removeAces, aclPropagation);

            return await invoker.InvokeAsync(() => invoker.Operations.ApplyAcl(request)).ConfigureAwait(false);
        }

        public async Task<IAcl> GetAcl(RepositoryId repositoryId, ObjectId objectId, bool? onlyBasicPermissions)
        {
            var invoker = GetInvoker<Edk.WcfBinding.Contracts.IAclService>();
            var request = new GetAclRequest(repositoryId, objectId, onlyBasicPermissions);

            return await invoker.InvokeAsync(() => invoker.Operations.GetAcl(request)).ConfigureAwait(false);
        }

        /// <summary>
        /// Unlike Query, maxItems stays int? here because GetContentChangesRequest takes it as
        /// given. changeLogToken is passed through unchanged, null included.
        /// </summary>
        public async Task<IObjectCollection> GetContentChanges(
            RepositoryId repositoryId,
            string changeLogToken,
            bool? includeProperties,
            string filter,
            bool? includePolicyIds,
            bool? includeAcl,
            int? maxItems)
        {
            var invoker = GetInvoker<Edk.WcfBinding.Contracts.IDiscoveryService>();
            var request = new GetContentChangesRequest(repositoryId, changeLogToken, includeProperties, filter, includePolicyIds, includeAcl, maxItems);

            return await invoker.InvokeAsync(() => invoker.Operations.GetContentChanges(request)).ConfigureAwait(false);
        }

        public async Task<IObjectCollection> Query(
            RepositoryId repositoryId,
            string statement,
            bool? searchAllVersions,
            bool? includeAllowableActions,
            IncludeRelationships? includeRelationships,
            string renditionFilter,
            int? maxItems,
            int? skipCount)
        {
            var invoker = GetInvoker<Edk.WcfBinding.Contracts.IDiscoveryService>();
            // maxItems and skipCount are widened from int? to long? for the request. Null stays
            // null and a value such as 25 becomes 25L, so "not set" is kept distinct from zero.
            var request = new QueryRequest(
                repositoryId,
                statement,
                searchAllVersions,
                includeAllowableActions,
                includeRelationships,
                renditionFilter,
                maxItems != null ? (long?)maxItems : null,
                skipCount != null ? (long?)skipCount : null);

            return await invoker.InvokeAsync(() => invoker.Operations.Query(request)).ConfigureAwait(false);
        }

        public async Task<IObjectInFolderCollection> GetChildren(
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
            var invoker = GetInvoker<Edk.WcfBinding.Contracts.INavigationService>();
            // Pages with the same int? to long? widening as Query. For example, maxItems 10 with
            // skipCount null sends 10L and null.
            var request = new GetChildrenRequest(
                repositoryId,
                folderId,
                filter,
                orderBy,
                includeAllowableActions,
                includeRelationships,
                renditionFilter,
                includePathSegment,
                maxItems != null ? (long?)maxItems : null,
                skipCount != null ? (long?)skipCount : null);

            return await invoker.InvokeAsync(() => invoker.Operations.GetChildren(request)).ConfigureAwait(false);
        }

        public async Task<IEnumerable<IObjectInFolderContainer>> GetDescendants(
            RepositoryId repositoryId,
            FolderId folderId,
            int? depth,
            string filter,
            bool? includeAllowableActions,
            IncludeRelationships? includeRelationships,
            string renditionFilter,
            bool? includePathSegment)
        {
            var invoker = GetInvoker<Edk.WcfBinding.Contracts.INavigationService>();
            // depth goes into the request as int?, without the widening that GetFolderTree applies
            // to the same parameter.
            var request = new GetDescendantsRequest(repositoryId, folderId, depth, filter, includeAllowableActions, includeRelationships, renditionFilter, includePathSegment);

            return await invoker.InvokeAsync(() => invoker.Operations.GetDescendants(request)).ConfigureAwait(false);
        }

        public async Task<IEnumerable<IObjectInFolderContainer>> GetFolderTree(
            RepositoryId repositoryId,
            FolderId folderId,
            int? depth,
            string filter,
            bool? includeAllowableActions,
            IncludeRelationships? includeRelationships,
            string renditionFilter,
            bool? includePathSegment)
        {
            var invoker = GetInvoker<Edk.WcfBinding.Contracts.INavigationService>();
            // depth is widened to long?, so null stays null and a value such as 2 becomes 2L.
            var request = new GetFolderTreeRequest(repositoryId, folderId, depth != null ? (long?)depth : null, filter, includeAllowableActions, includeRelationships, renditionFilter, includePathSegment);

            return await invoker.InvokeAsync(() => invoker.Operations.GetFolderTree(request)).ConfigureAwait(false);
        }

        /// <summary>
        /// Sends includeRelativePathSegment as given; the parameters map one to one onto
        /// GetObjectParentsRequest.
        /// </summary>
        public async Task<IEnumerable<IObjectParent>> GetObjectParents(
            RepositoryId repositoryId,
            ObjectId objectId,
            string filter,
            bool? includeAllowableActions,
            IncludeRelationships? includeRelationships,
            string renditionFilter,
            bool? includeRelativePathSegment)
        {
            var invoker = GetInvoker<Edk.WcfBinding.Contracts.INavigationService>();
            var request = new GetObjectParentsRequest(repositoryId, objectId, filter, includeAllowableActions, includeRelationships, renditionFilter, includeRelativePathSegment);

            return await invoker.InvokeAsync(() => invoker.Operations.GetObjectParents(request)).ConfigureAwait(false);
        }

        /// <summary>
        /// Accepts only a FolderId and returns a single object rather than a list, unlike
        /// GetObjectParents.
        /// </summary>
        public async Task<IObjectInfo> GetFolderParent(
            RepositoryId repositoryId,
            FolderId folderId,
            string filter)
        {
            var invoker = GetInvoker<Edk.WcfBinding.Contracts.INavigationService>();
            var request = new GetFolderParentRequest(repositoryId, folderId, filter);

            return await invoker.InvokeAsync(() => invoker.Operations.GetFolderParent(request)).ConfigureAwait(false);
        }

        public async Task<IObjectCollection> GetCheckedOutDocs(
            RepositoryId repositoryId,
            FolderId folderId,
            string filter,
            string orderBy,
            bool? includeAllowableActions,
            IncludeRelationships? includeRelationships,
            string renditionFilter,
            int? maxItems,
            int? skipCount)
        {
            var invoker = GetInvoker<Edk.WcfBinding.Contracts.INavigationService>();
            // Same paging conversion as GetChildren: int? values are widened to long?, and null
            // stays null.
            var request = new GetCheckedOutDocsRequest(
                repositoryId,
                folderId,
                filter,
                orderBy,
                includeAllowableActions,
                includeRelationships,
                renditionFilter,
                maxItems != null ? (long?)maxItems : null,
                skipCount != null ? (long?)skipCount : null);

            return await invoker.InvokeAsync(() => invoker.Operations.GetCheckedOutDocs(request)).ConfigureAwait(false);
        }

        /// <summary>
        /// Non-streamed overload on the object contract, where the content travels inside the
        /// request. As in the streamed overload, contentStream's stream is disposed only after a
        /// successful call.
        /// </summary>
        public async Task<DocumentId> CreateDocument(
            RepositoryId repositoryId,
            IPropertyDictionary properties,
            FolderId folderId,
            IContentStream contentStream,
            VersioningState? versioningState,
            IEnumerable<string> policies,
            IAcl addAces,
            IAcl removeAces)
        {
            var invoker = GetInvoker<Edk.WcfBinding.Contracts.IObjectService>();
            var request = new CreateDocumentRequest(repositoryId, properties, folderId, contentStream, versioningState, policies, addAces, removeAces);
            var result = await invoker.InvokeAsync(() => invoker.Operations.CreateDocument(request)).ConfigureAwait(false);

            contentStream?.Stream?.Dispose();
            return result;
        }

        /// <summary>
        /// Takes no content stream, so nothing is disposed. The source document is named only by
        /// the sourceId string.
        /// </summary>
        public async Task<DocumentId> CreateDocumentFromSource(
                RepositoryId repositoryId,
                string sourceId,
                IPropertyDictionary properties,
                FolderId folderId,
                VersioningState? versioningState,
                IEnumerable<string> policies,
                IAcl addAces,
                IAcl removeAces)
        {
            var invoker = GetInvoker<Edk.WcfBinding.Contracts.IObjectService>();
            var request = new CreateDocumentFromSourceRequest(repositoryId, sourceId, properties, folderId, versioningState, policies, addAces, removeAces);

            return await invoker.InvokeAsync(() => invoker.Operations.CreateDocumentFromSource(request)).ConfigureAwait(false);
        }

        public async Task<FolderId> CreateFolder(
                RepositoryId repositoryId,
                IPropertyDictionary properties,
                FolderId folderId,
                IEnumerable<string> policies,
                IAcl addAces,
                IAcl removeAces)
        {
            var invoker = GetInvoker<Edk.WcfBinding.Contracts.IObjectService>();
            // Fully qualified so that the CreateFolderRequest from the CMIS messaging namespace is
            // the one constructed.
            var request = new Solmeren.Cmis.Abstractions.Bindings.Messaging.CreateFolderRequest(repositoryId, properties, folderId, policies, addAces, removeAces);

            return await invoker.InvokeAsync(() => invoker.Operations.CreateFolder(request)).ConfigureAwait(false);
        }

        /// <summary>
        /// Unlike the other create operations here, takes no folder id; the request carries only
        /// properties, policies and ACEs.
        /// </summary>
        public async Task<RelationshipId> CreateRelationship(
                RepositoryId repositoryId,
                IPropertyDictionary properties,
                IEnumerable<string> policies,
                IAcl addAces,
                IAcl removeAces)
        {
            var invoker = GetInvoker<Edk.WcfBinding.Contracts.IObjectService>();
            var request = new CreateRelationshipRequest(repositoryId, properties, policies, addAces, removeAces);

            return await invoker.InvokeAsync(() => invoker.Operations.CreateRelationship(request)).ConfigureAwait(false);
        }

        public async Task<PolicyId> CreatePolicy(
                RepositoryId repositoryId,
                IPropertyDictionary properties,
                FolderId folderId,
                IEnumerable<string> policies,
                IAcl addAces,
                IAcl removeAces)
        {
            var invoker = GetInvoker<Edk.WcfBinding.Contracts.IObjectService>();
            var request = new CreatePolicyRequest(repositoryId, properties, folderId, policies, addAces, removeAces);

            return await invoker.InvokeAsync(() => invoker.Operations.CreatePolicy(request)).ConfigureAwait(false);
        }

        /// <summary>
        /// Takes no policies parameter, unlike CreateDocument, CreateFolder and CreatePolicy.
        /// </summary>
        public async Task<ObjectId> CreateItem(RepositoryId repositoryId, IPropertyDictionary properties, FolderId folderId, IAcl addAces, IAcl removeAces)
        {
            var invoker = GetInvoker<Edk.WcfBinding.Contracts.IObjectService>();
            var request = new CreateItemRequest(repositoryId, properties, folderId, addAces, removeAces);

            return await invoker.InvokeAsync(() => invoker.Operations.CreateItem(request)).ConfigureAwait(false);
        }

        public async Task<IAllowableActions> GetAllowableActions(
                RepositoryId repositoryId,
                ObjectId objectId)
        {
            var invoker = GetInvoker<Edk.WcfBinding.Contracts.IObjectService>();
            var request = new GetAllowableActionsRequest(repositoryId, objectId);

            return await invoker.InvokeAsync(() => invoker.Operations.GetAllowableActions(request)).ConfigureAwait(false);
        }

        public async Task<IPropertyDictionary> GetProperties(
            RepositoryId repositoryId,
            ObjectId objectId,
            string filter)
        {
            var invoker = GetInvoker<Edk.WcfBinding.Contracts.IObjectService>();
            var request = new GetPropertiesRequest(repositoryId, objectId, filter);

            return await invoker.InvokeAsync(() => invoker.Operations.GetProperties(request)).ConfigureAwait(false);
        }

        /// <summary>
        /// maxItems and skipCount are already long? here and go into the request without
        /// conversion.
        /// </summary>
        public async Task<IEnumerable<IRendition>> GetRenditions(
                RepositoryId repositoryId,
                ObjectId objectId,
                string renditionFilter,
                long? maxItems,
                long? skipCount)
        {
            var invoker = GetInvoker<Edk.WcfBinding.Contracts.IObjectService>();
            var request = new GetRenditionsRequest(repositoryId, objectId, renditionFilter, maxItems, skipCount);

            return await invoker.InvokeAsync(() => invoker.Operations.GetRenditions(request)).ConfigureAwait(false);
        }

        /// <summary>
        /// Every include flag is nullable and passed through, so null leaves that option unset in
        /// the request.
        /// </summary>
        public async Task<IObjectInfo> GetObject(
                RepositoryId repositoryId,
                ObjectId objectId,
                string filter,
                bool? includeAllowableActions,
                IncludeRelationships? includeRelationships,
                string renditionFilter,
                bool? includePolicyIds,
                bool? includeAcl)
        {
            var invoker = GetInvoker<Edk.WcfBinding.Contracts.IObjectService>();
            var request = new GetObjectRequest(repositoryId, objectId, filter, includeAllowableActions, includeRelationships, renditionFilter, includePolicyIds, includeAcl);

            return await invoker.InvokeAsync(() => invoker.Operations.GetObject(request)).ConfigureAwait(false);
        }

        /// <summary>
        /// Delegates to the nine-argument overload with createMissingFolders set to null, so both
        /// overloads build the same EDK request. It returns that task directly rather than awaiting
        /// it.
        /// </summary>
        public Task<IObjectInfo> GetObjectByPath(
                RepositoryId repositoryId,
                string path,
                string filter,
                bool? includeAllowableActions,
                IncludeRelationships? includeRelationships,
                string renditionFilter,
                bool? includePolicyIds,
                bool? includeAcl)
        {
            return GetObjectByPath(repositoryId, path, filter, includeAllowableActions,
                                includeRelationships, renditionFilter, includePolicyIds, includeAcl, null);
        }

        public async Task<IObjectInfo> GetObjectByPath(
            RepositoryId repositoryId,
            string path,
            string filter,
            bool? includeAllowableActions,
            IncludeRelationships? includeRelationships,
            string renditionFilter,
            bool? includePolicyIds,
            bool? includeAcl,
            bool? createMissingFolders)
        {
            var invoker = GetInvoker<Edk.WcfBinding.Contracts.IObjectService>();
            // EdkGetObjectByPathRequest adds createMissingFolders to the standard parameters, and
            // both GetObjectByPath overloads send this type.
            var request = new EdkGetObjectByPathRequest(repositoryId, path, filter, includeAllowableActions, includeRelationships, renditionFilter, includePolicyIds, includeAcl, createMissingFolders);

            return await invoker.InvokeAsync(() => invoker.Operations.GetObjectByPath(request)).ConfigureAwait(false);
        }

        /// <summary>
        /// Explicit IObjectService implementation. It returns the invoker's result as it is,
        /// whereas the stream-management version rebuilds a ContentStream from response.Response.
        /// </summary>
        async Task<IContentStream> IObjectService.GetContentStream(RepositoryId repositoryId, ObjectId objectId, string streamId, long? offset, long? length)
        {
            var invoker = GetInvoker<Edk.WcfBinding.Contracts.IObjectService>();
            var request = new GetContentStreamRequest(repositoryId, objectId, streamId, offset, length);

            return await invoker.InvokeAsync(() => invoker.Operations.GetContentStream(request)).ConfigureAwait(false);
        }

        /// <summary>
        /// Returns the id and change token the invoker yields, which callers need for the next
        /// update when change tokens are checked.
        /// </summary>
        public async Task<IObjectIdChangeToken> UpdateProperties(RepositoryId repositoryId, ObjectId objectId, string changeToken, IPropertyDictionary properties)
        {
            var invoker = GetInvoker<Edk.WcfBinding.Contracts.IObjectService>();
            var request = new UpdatePropertiesRequest(repositoryId, objectId, changeToken, properties);

            return await invoker.InvokeAsync(() => invoker.Operations.UpdateProperties(request)).ConfigureAwait(false);
        }

        /// <summary>
        /// Sends all updates in one request and returns one token entry per object, as the invoker
        /// yields them.
        /// </summary>
        public async Task<IEnumerable<IObjectIdChangeToken>> BulkUpdateProperties(RepositoryId repositoryId, IBulkUpdate bulkUpdateData)
        {
            var invoker = GetInvoker<Edk.WcfBinding.Contracts.IObjectService>();
            var request = new BulkUpdatePropertiesRequest(repositoryId, bulkUpdateData);

            return await invoker.InvokeAsync(() => invoker.Operations.BulkUpdateProperties(request)).ConfigureAwait(false);
        }

        /// <summary>
        /// Needs both source and target folder ids and returns the ObjectId the invoker yields.
        /// </summary>
        public async Task<ObjectId> MoveObject(RepositoryId repositoryId, ObjectId objectId, FolderId sourceFolderId, FolderId targetFolderId)
        {
            var invoker = GetInvoker<Edk.WcfBinding.Contracts.IObjectService>();
            var request = new MoveObjectRequest(repositoryId, objectId, sourceFolderId, targetFolderId);

            return await invoker.InvokeAsync(() => invoker.Operations.MoveObject(request)).ConfigureAwait(false);
        }

        /// <summary>
        /// Returns no value; only the allVersions flag shapes the request.
        /// </summary>
        public async Task DeleteObject(RepositoryId repositoryId, ObjectId objectId, bool? allVersions)
        {
            var invoker = GetInvoker<Edk.WcfBinding.Contracts.IObjectService>();
            var request = new DeleteObjectRequest(repositoryId, objectId, allVersions);

            await invoker.InvokeAsync(() => invoker.Operations.DeleteObject(request)).ConfigureAwait(false);
        }

        /// <summary>
        /// Returns the collection of ids the invoker yields. continueOnFailure and unfileObjects
        /// are passed through unchanged, null included.
        /// </summary>
        public async Task<IEnumerable<ObjectId>> DeleteTree(RepositoryId repositoryId, FolderId folderId, bool? allVersions, UnfileObject? unfileObjects, bool? continueOnFailure)
        {
            var invoker = GetInvoker<Edk.WcfBinding.Contracts.IObjectService>();
            var request = new DeleteTreeRequest(repositoryId, folderId, allVersions, unfileObjects, continueOnFailure);

            return await invoker.InvokeAsync(() => invoker.Operations.DeleteTree(request)).ConfigureAwait(false);
        }

        /// <summary>
        /// Disposes contentStream's stream after each successful call. A caller sending several
        /// chunks therefore needs a new stream for every chunk, with isLastChunk true on the final
        /// one.
        /// </summary>
        public async Task<IObjectIdChangeToken> AppendContentStream(RepositoryId repositoryId, ObjectId objectId, bool? isLastChunk, string changeToken, IContentStream contentStream)
        {
            var invoker = GetInvoker<Edk.WcfBinding.Contracts.IObjectService>();
            var request = new AppendContentStreamRequest(repositoryId, objectId, isLastChunk, changeToken, contentStream);
            var result = await invoker.InvokeAsync(() => invoker.Operations.AppendContentStream(request)).ConfigureAwait(false);
            // Skipped when InvokeAsync throws, so a failed chunk leaves its stream open.
            contentStream?.Stream?.Dispose();

            return result;
        }

        /// <summary>
        /// Object-contract version. Unlike the streamed SetContentStream, it does not dispose
        /// contentStream's stream here.
        /// </summary>
        public async Task<IObjectIdChangeToken> SetContentStream(RepositoryId repositoryId, ObjectId objectId, bool? overwriteFlag, string changeToken, IContentStream contentStream)
        {
            var invoker = GetInvoker<Edk.WcfBinding.Contracts.IObjectService>();
            var request = new SetContentStreamRequest(repositoryId, objectId, overwriteFlag, changeToken, contentStream);

            return await invoker.InvokeAsync(() => invoker.Operations.SetContentStream(request)).ConfigureAwait(false);
        }

        /// <summary>
        /// Explicit IObjectService implementation, sent to the object contract; the
        /// stream-management version above uses the same request type on the other contract.
        /// </summary>
        async Task<IObjectIdChangeToken> IObjectService.DeleteContentStream(RepositoryId repositoryId, ObjectId objectId, string changeToken)
        {
            var invoker = GetInvoker<Edk.WcfBinding.Contracts.IObjectService>();
            var request = new DeleteContentStreamRequest(repositoryId, objectId, changeToken);

            return await invoker.InvokeAsync(() => invoker.Operations.DeleteContentStream(request)).ConfigureAwait(false);
        }

        /// <summary>
        /// Returns no value. ApplyPolicy and RemovePolicy take the same three ids, in the order
        /// policy, then object.
        /// </summary>
        public async Task ApplyPolicy(RepositoryId repositoryId, PolicyId policyId, ObjectId objectId)
        {
            var invoker = GetInvoker<Edk.WcfBinding.Contracts.IPolicyService>();
            var request = new ApplyPolicyRequest(repositoryId, policyId, objectId);

            await invoker.InvokeAsync(() => invoker.Operations.ApplyPolicy(request)).ConfigureAwait(false);
        }

        public async Task RemovePolicy(RepositoryId repositoryId, PolicyId policyId, ObjectId objectId)
        {
            var invoker = GetInvoker<Edk.WcfBinding.Contracts.IPolicyService>();
            var request = new RemovePolicyRequest(repositoryId, policyId, objectId);

            await invoker.InvokeAsync(() => invoker.Operations.RemovePolicy(request)).ConfigureAwait(false);
        }

        /// <summary>
        /// filter is the only option; the result is the collection the invoker yields.
        /// </summary>
        public async Task<IObjectCollection> GetAppliedPolicies(RepositoryId repositoryId, ObjectId objectId, string filter)
        {
            var invoker = GetInvoker<Edk.WcfBinding.Contracts.IPolicyService>();
            var request = new GetAppliedPoliciesRequest(repositoryId, objectId, filter);

            return await invoker.InvokeAsync(() => invoker.Operations.GetAppliedPolicies(request)).ConfigureAwait(false);
        }

        /// <summary>
        /// maxItems and skipCount are already long? and are passed without conversion.
        /// relationshipDirection stays null when it is not given.
        /// </summary>
        public async Task<IObjectCollection> GetObjectRelationships(
            RepositoryId repositoryId,
            ObjectId objectId,
            bool? includeSubRelationshipTypes,
            RelationshipDirection? relationshipDirection,
            string typeId,
            string filter,
            bool? includeAllowableActions,
            long? maxItems,
            long? skipCount)
        {
            var invoker = GetInvoker<Edk.WcfBinding.Contracts.IRelationshipService>();
            var request = new GetObjectRelationshipsRequest(repositoryId, objectId, includeSubRelationshipTypes, relationshipDirection, typeId, filter, includeAllowableActions, maxItems, skipCount);

            return await invoker.InvokeAsync(() => invoker.Operations.GetObjectRelationships(request)).ConfigureAwait(false);
        }

        /// <summary>
        /// The request takes no arguments; the result lists what the invoker returns.
        /// </summary>
        public async Task<IEnumerable<IRepositoryInfo>> GetRepositories()
        {
            var invoker = GetInvoker<Edk.WcfBinding.Contracts.IRepositoryService>();
            var request = new GetRepositoriesRequest();

            return await invoker.InvokeAsync(() => invoker.Operations.GetRepositories(request)).ConfigureAwait(false);
        }

        /// <summary>
        /// Built from the repository id alone.
        /// </summary>
        public async Task<IRepositoryInfo> GetRepositoryInfo(RepositoryId repositoryId)
        {
            var invoker = GetInvoker<Edk.WcfBinding.Contracts.IRepositoryService>();
            var request = new GetRepositoryInfoRequest(repositoryId);

            return await invoker.InvokeAsync(() => invoker.Operations.GetRepositoryInfo(request)).ConfigureAwait(false);
        }

        /// <summary>
        /// Paging values are long? and go into the request directly.
        /// </summary>
        public async Task<ITypeDefinitionCollection> GetTypeChildren(RepositoryId repositoryId, string typeId, bool? includePropertyDefinitions, long? maxItems, long? skipCount)
        {
            var invoker = GetInvoker<Edk.WcfBinding.Contracts.IRepositoryService>();
            var request = new GetTypeChildrenRequest(repositoryId, typeId, includePropertyDefinitions, maxItems, skipCount);

            return await invoker.InvokeAsync(() => invoker.Operations.GetTypeChildren(request)).ConfigureAwait(false);
        }

        /// <summary>
        /// depth is already long? and is passed as given.
        /// </summary>
        public async Task<IEnumerable<ITypeDefinitionContainer>> GetTypeDescendants(RepositoryId repositoryId, string typeId, long? depth, bool? includePropertyDefinitions)
        {
            var invoker = GetInvoker<Edk.WcfBinding.Contracts.IRepositoryService>();
            var request = new GetTypeDescendantsRequest(repositoryId, typeId, depth, includePropertyDefinitions);

            return await invoker.InvokeAsync(() => invoker.Operations.GetTypeDescendants(request)).ConfigureAwait(false);
        }

        public async Task<ITypeDefinition> GetTypeDefinition(RepositoryId repositoryId, string typeId)
        {
            var invoker = GetInvoker<Edk.WcfBinding.Contracts.IRepositoryService>();
            var request = new GetTypeDefinitionRequest(repositoryId, typeId);

            // The invoker's result is unwrapped through its TypeDefinition property, so callers
            // receive only the definition.
            return (await invoker.InvokeAsync(() => invoker.Operations.GetTypeDefinition(request)).ConfigureAwait(false)).TypeDefinition;
        }

        public async Task<ITypeDefinition> CreateType(RepositoryId repositoryId, ITypeDefinition type)
        {
            var invoker = GetInvoker<Edk.WcfBinding.Contracts.IRepositoryService>();
            var request = new CreateTypeRequest(repositoryId, type);

            // Unwrapped through the Type property of the invoker's result, as UpdateType also
            // does.
            return (await invoker.InvokeAsync(() => invoker.Operations.CreateType(request)).ConfigureAwait(false)).Type;
        }

        public async Task<ITypeDefinition> UpdateType(RepositoryId repositoryId, ITypeDefinition type)
        {
            var invoker = GetInvoker<Edk.WcfBinding.Contracts.IRepositoryService>();
            var request = new UpdateTypeRequest(repositoryId, type);

            // Same unwrapping through the Type property as CreateType.
            return (await invoker.InvokeAsync(() => invoker.Operations.UpdateType(request)).ConfigureAwait(false)).Type;
        }

        /// <summary>
        /// Returns no value; only typeId names the type.
        /// </summary>
        public async Task DeleteType(RepositoryId repositoryId, string typeId)
        {
            var invoker = GetInvoker<Edk.WcfBinding.Contracts.IRepositoryService>();
            var request = new DeleteTypeRequest(repositoryId, typeId);

            await invoker.InvokeAsync(() => invoker.Operations.DeleteType(request)).ConfigureAwait(false);
        }

        /// <summary>
        /// Returns the ObjectId the invoker yields for the checked-out object.
        /// </summary>
        public async Task<ObjectId> CheckOut(RepositoryId repositoryId, ObjectId objectId)
        {
            var invoker = GetInvoker<Edk.WcfBinding.Contracts.IVersioningService>();
            var request = new CheckOutRequest(repositoryId, objectId);

            return await invoker.InvokeAsync(() => invoker.Operations.CheckOut(request)).ConfigureAwait(false);
        }

        /// <summary>
        /// objectId is a plain string here, unlike the ObjectId used by CheckOut and the other
        /// methods.
        /// </summary>
        public async Task CancelCheckOut(RepositoryId repositoryId, string objectId)
        {
            var invoker = GetInvoker<Edk.WcfBinding.Contracts.IVersioningService>();
            var request = new CancelCheckOutRequest(repositoryId, objectId);

            await invoker.InvokeAsync(() => invoker.Operations.CancelCheckOut(request)).ConfigureAwait(false);
        }

        /// <summary>
        /// policies is an IList rather than the IEnumerable used elsewhere. contentStream is not
        /// disposed here, unlike in CreateDocument.
        /// </summary>
        public async Task<ObjectId> CheckIn(RepositoryId repositoryId, ObjectId objectId, bool? major, IPropertyDictionary properties, IContentStream contentStream, string checkinComment, IList<string> policies, IAcl addAces, IAcl removeAces)
        {
            var invoker = GetInvoker<Edk.WcfBinding.Contracts.IVersioningService>();
            var request = new CheckInRequest(repositoryId, objectId, major, properties, contentStream, checkinComment, policies, addAces, removeAces);

            return await invoker.InvokeAsync(() => invoker.Operations.CheckIn(request)).ConfigureAwait(false);
        }

        /// <summary>
        /// major is a non-nullable bool here, so callers must always choose it.
        /// </summary>
        public async Task<IObjectInfo> GetObjectOfLatestVersion(RepositoryId repositoryId, ObjectId versionSeriesId, bool major, string filter, bool? includeAllowableActions, IncludeRelationships? includeRelationships, string renditionFilter, bool? includePolicyIds, bool? includeAcl)
        {
            var invoker = GetInvoker<Edk.WcfBinding.Contracts.IVersioningService>();
            var request = new GetObjectOfLatestVersionRequest(repositoryId, versionSeriesId, major, filter, includeAllowableActions, includeRelationships, renditionFilter, includePolicyIds, includeAcl);

            return await invoker.InvokeAsync(() => invoker.Operations.GetObjectOfLatestVersion(request)).ConfigureAwait(false);
        }

        /// <summary>
        /// major is non-nullable, as in GetObjectOfLatestVersion; filter is passed through
        /// unchanged.
        /// </summary>
        public async Task<IPropertyDictionary> GetPropertiesOfLatestVersion(RepositoryId repositoryId, ObjectId versionSeriesId, bool major, string filter)
        {
            var invoker = GetInvoker<Edk.WcfBinding.Contracts.IVersioningService>();
            var request = new GetPropertiesOfLatestVersionRequest(repositoryId, versionSeriesId, major, filter);

            return await invoker.InvokeAsync(() => invoker.Operations.GetPropertiesOfLatestVersion(request)).ConfigureAwait(false);
        }

        /// <summary>
        /// Takes only filter and includeAllowableActions; the list of versions is returned as the
        /// invoker yields it.
        /// </summary>
        public async Task<IEnumerable<IObjectInfo>> GetAllVersions(RepositoryId repositoryId, ObjectId versionSeriesId, string filter, bool? includeAllowableActions)
        {
            var invoker = GetInvoker<Edk.WcfBinding.Contracts.IVersioningService>();
            var request = new GetAllVersionsRequest(repositoryId, versionSeriesId, filter, includeAllowableActions);

            return await invoker.InvokeAsync(() => invoker.Operations.GetAllVersions(request)).ConfigureAwait(false);
        }

        /// <summary>
        /// Creates a new invoker on every call; nothing is cached in this class, so each operation
        /// asks the factory again.
        /// </summary>
        private Invoker<TChannel> GetInvoker<TChannel>()
        {
            // The explicit overload is used as soon as any one of the three settings is non-null.
            // With the four-argument constructor, binding and address are always set, so this
            // branch is taken even when endpointBehaviors is null. With the one-argument
            // constructor, all three are null and the else branch is taken.
            if (this.binding != null || this.endpointAddress != null || this.endpointBehaviors != null)
            {
                return this.factory.CreateClientInvoker<TChannel>(binding, endpointAddress, endpointBehaviors);
            }
            else
            {
                return this.factory.CreateClientInvoker<TChannel>();
            }
        }
    }
}
