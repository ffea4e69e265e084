/*
 * Serves the CMIS service interfaces over WCF by turning each call into a request message and
 * running it against a WCF service contract. Every operation follows the same three steps:
 * `GetInvoker<T>()` supplies an invoker for the contract type `T`, the method's arguments are
 * packed into the matching request object, and the operation is run through that invoker's
 * `InvokeAsync` and awaited. The object holds only readonly fields set at construction, so calls
 * do not depend on each other and need no particular order. Arguments are forwarded as given, with
 * no defaults or range checks applied here.
 */
using Solmeren.Cmis.Abstractions;
using Solmeren.Cmis.Abstractions.Bindings;
using Solmeren.Cmis.Abstractions.Bindings.Services;
using Solmeren.Cmis.WcfBinding.Clients;
using Solmeren.Cmis.Abstractions.Bindings.Messaging;
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.Threading.Tasks;

namespace Solmeren.Cmis.WcfBinding
{
    internal partial class WcfCmisServices : IAclService,
        IService,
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
        /// Each operation opens its own client from this factory and its invoker closes it when
        /// that call finishes, so no client or channel is shared between calls or kept after one.
        /// </summary>
        private readonly CmisClientFactory factory;
        /// <summary>
        /// Set only by the four-argument constructor; when the single-argument constructor is used,
        /// this stays null, as do the address and behavior fields below.
        /// </summary>
        private readonly Binding binding;
        private readonly EndpointAddress endpointAddress;
        /// <summary>
        /// Unlike the binding and the address, this is stored without a null check, so it may be
        /// null even after the four-argument constructor.
        /// </summary>
        private readonly IEnumerable<IEndpointBehavior> endpointBehaviors;

        /// <summary>
        /// Chains to the single-argument constructor first, so the factory check runs before the
        /// binding and address checks. For example, passing null for both `clientFactory` and
        /// `binding` throws `ArgumentNullException` for `clientFactory`.
        /// </summary>
        public WcfCmisServices(CmisClientFactory clientFactory, Binding binding, EndpointAddress endpointAddress, IEnumerable<IEndpointBehavior> endpointBehaviors)
            : this(clientFactory)
        {
            // The throw expression rejects a null binding before the field is assigned.
            this.binding = binding ?? throw new ArgumentNullException(nameof(binding));
            this.endpointAddress = endpointAddress ?? throw new ArgumentNullException(nameof(endpointAddress));
            this.endpointBehaviors = endpointBehaviors;
        }

        /// <summary>
        /// Used alone, this constructor sets only the factory and leaves `binding`,
        /// `endpointAddress` and `endpointBehaviors` at their default null.
        /// </summary>
        public WcfCmisServices(CmisClientFactory clientFactory)
        {
            factory = clientFactory ?? throw new ArgumentNullException(nameof(clientFactory));
        }

        /// <summary>
        /// `ApplyAcl` and `GetAcl` are the only virtual members in this code, so a subclass can
        /// override these two operations but not the others.
        /// </summary>
        public virtual async Task<IAcl> ApplyAcl(RepositoryId repositoryId, ObjectId objectId, IAcl addAces, IAcl removeAces, AclPropagation? aclPropagation)
        {
            // The type argument is the WCF contract in the `Contracts` namespace, not the
            // abstraction interface of the same name that this class implements. For example, this
            // method uses `Contracts.IAclService`, while the class implements `IAclService`.
            var invoker = GetInvoker<Contracts.IAclService>();
            // The request is built once, before the invoker runs anything; the lambda below only
            // captures it.
            var request = new ApplyAclRequest(repositoryId, objectId, addAces, removeAces, aclPropagation);

            // The lambda hands the invoker the call itself rather than its result, so the
            // operation starts only inside `InvokeAsync`. `ConfigureAwait(false)` resumes without
            // the caller's synchronization context.
            return await invoker.InvokeAsync(() => invoker.Operations.ApplyAcl(request)).ConfigureAwait(false);
        }

        /// <summary>
        /// A null `onlyBasicPermissions` is passed into the request unchanged; no default is chosen
        /// here.
        /// </summary>
        public virtual async Task<IAcl> GetAcl(RepositoryId repositoryId, ObjectId objectId, bool? onlyBasicPermissions)
        {
            var invoker = GetInvoker<Contracts.IAclService>();
            var request = new GetAclRequest(repositoryId, objectId, onlyBasicPermissions);

            return await invoker.InvokeAsync(() => invoker.Operations.GetAcl(request)).ConfigureAwait(false);
        }

        /// <summary>
        /// The `changeLogToken` string and all nullable flags go into the request as given,
        /// including null.
        /// </summary>
        public async Task<IObjectCollection> GetContentChanges(RepositoryId repositoryId, string changeLogToken, bool? includeProperties, string filter, bool? includePolicyIds,
            bool? includeAcl, int? maxItems)
        {
            // Uses the discovery contract, the same one `Query` uses.
            var invoker = GetInvoker<Contracts.IDiscoveryService>();
            var request = new GetContentChangesRequest(repositoryId, changeLogToken, includeProperties, filter, includePolicyIds, includeAcl, maxItems);

            return await invoker.InvokeAsync(() => invoker.Operations.GetContentChanges(request)).ConfigureAwait(false);
        }

        public async Task<IObjectCollection> Query(RepositoryId repositoryId, string statement, bool? searchAllVersions, bool? includeAllowableActions,
            IncludeRelationships? includeRelationships, string renditionFilter, int? maxItems, int? skipCount)
        {
            var invoker = GetInvoker<Contracts.IDiscoveryService>();
            // The ninth request argument is always null here, because this method has no parameter
            // that feeds it.
            var request = new QueryRequest(repositoryId, statement, searchAllVersions, includeAllowableActions,
                includeRelationships, renditionFilter, maxItems, skipCount, null);

            return await invoker.InvokeAsync(() => invoker.Operations.Query(request)).ConfigureAwait(false);
        }

        /// <summary>
        /// `maxItems` and `skipCount` reach the request untouched. For example, a null `maxItems`
        /// stays null, and a negative `skipCount` is not rejected at this point.
        /// </summary>
        public async Task<IObjectInFolderCollection> GetChildren(RepositoryId repositoryId, FolderId folderId, string filter, string orderBy, bool? includeAllowableActions,
            IncludeRelationships? includeRelationships, string renditionFilter, bool? includePathSegment, int? maxItems, int? skipCount)
        {
            var invoker = GetInvoker<Contracts.INavigationService>();
            var request = new GetChildrenRequest(repositoryId, folderId, filter, orderBy, includeAllowableActions, includeRelationships, renditionFilter, includePathSegment, maxItems, skipCount);

            return await invoker.InvokeAsync(() => invoker.Operations.GetChildren(request)).ConfigureAwait(false);
        }

        /// <summary>
        /// Takes the same parameters as `GetFolderTree` and builds a request of the same shape; the
        /// two differ only in the request type and the operation called.
        /// </summary>
        public async Task<IEnumerable<IObjectInFolderContainer>> GetDescendants(RepositoryId repositoryId, FolderId folderId, int? depth, string filter,
            bool? includeAllowableActions,
            IncludeRelationships? includeRelationships, string renditionFilter, bool? includePathSegment)
        {
            var invoker = GetInvoker<Contracts.INavigationService>();
            var request = new GetDescendantsRequest(repositoryId, folderId, depth, filter, includeAllowableActions, includeRelationships, renditionFilter, includePathSegment);

            return await invoker.InvokeAsync(() => invoker.Operations.GetDescendants(request)).ConfigureAwait(false);
        }

        /// <summary>
        /// `depth` is forwarded as given; any meaning of null or of special depth values is left to
        /// the request and the service.
        /// </summary>
        public async Task<IEnumerable<IObjectInFolderContainer>> GetFolderTree(RepositoryId repositoryId, FolderId folderId, int? depth, string filter,
            bool? includeAllowableActions,
            IncludeRelationships? includeRelationships, string renditionFilter, bool? includePathSegment)
        {
            var invoker = GetInvoker<Contracts.INavigationService>();
            var request = new GetFolderTreeRequest(repositoryId, folderId, depth, filter, includeAllowableActions, includeRelationships, renditionFilter, includePathSegment);

            return await invoker.InvokeAsync(() => invoker.Operations.GetFolderTree(request)).ConfigureAwait(false);
        }

        /// <summary>
        /// Returns a sequence of parent entries. The last flag is named
        /// `includeRelativePathSegment` here, while `GetChildren` names it `includePathSegment`.
        /// </summary>
        public async Task<IEnumerable<IObjectParent>> GetObjectParents(RepositoryId repositoryId, ObjectId objectId, string filter, bool? includeAllowableActions,
            IncludeRelationships? includeRelationships, string renditionFilter, bool? includeRelativePathSegment)
        {
            var invoker = GetInvoker<Contracts.INavigationService>();
            var request = new GetObjectParentsRequest(repositoryId, objectId, filter, includeAllowableActions, includeRelationships, renditionFilter, includeRelativePathSegment);

            return await invoker.InvokeAsync(() => invoker.Operations.GetObjectParents(request)).ConfigureAwait(false);
        }

        /// <summary>
        /// Returns a single object rather than a collection, and takes only a filter besides the
        /// two identifiers.
        /// </summary>
        public async Task<IObjectInfo> GetFolderParent(RepositoryId repositoryId, FolderId folderId, string filter)
        {
            var invoker = GetInvoker<Contracts.INavigationService>();
            var request = new GetFolderParentRequest(repositoryId, folderId, filter);

            return await invoker.InvokeAsync(() => invoker.Operations.GetFolderParent(request)).ConfigureAwait(false);
        }

        /// <summary>
        /// Checked-out documents are listed through the navigation contract, the same one used for
        /// folder browsing.
        /// </summary>
        public async Task<IObjectCollection> GetCheckedOutDocs(RepositoryId repositoryId, FolderId folderId, string filter, string orderBy,
            bool? includeAllowableActions,
            IncludeRelationships? includeRelationships, string renditionFilter, int? maxItems, int? skipCount)
        {
            var invoker = GetInvoker<Contracts.INavigationService>();
            // Unlike `GetChildren`, this request carries no `includePathSegment` flag.
            var request = new GetCheckedOutDocsRequest(repositoryId, folderId, filter, orderBy, includeAllowableActions, includeRelationships, renditionFilter, maxItems, skipCount);

            return await invoker.InvokeAsync(() => invoker.Operations.GetCheckedOutDocs(request)).ConfigureAwait(false);
        }

        /// <summary>
        /// The content stream is passed into the request as given; the reply is converted to a
        /// typed `DocumentId` by the invoker's result.
        /// </summary>
        public async Task<DocumentId> CreateDocument(RepositoryId repositoryId, IPropertyDictionary properties, FolderId folderId,
            IContentStream contentStream, VersioningState? versioningState,
            IEnumerable<string> policies, IAcl addAces, IAcl removeAces)
        {
            var invoker = GetInvoker<Contracts.IObjectService>();
            var request = new CreateDocumentRequest(repositoryId, properties, folderId, contentStream, versioningState, policies, addAces, removeAces);

            return await invoker.InvokeAsync(() => invoker.Operations.CreateDocument(request)).ConfigureAwait(false);
        }

        /// <summary>
        /// The source is identified by a plain string, unlike the typed `FolderId` and the result,
        /// and the method takes no content stream.
        /// </summary>
        public async Task<DocumentId> CreateDocumentFromSource(RepositoryId repositoryId, string sourceId, IPropertyDictionary properties, FolderId folderId,
            VersioningState? versioningState, IEnumerable<string> policies, IAcl addAces,
            IAcl removeAces)
        {
            var invoker = GetInvoker<Contracts.IObjectService>();
            var request = new CreateDocumentFromSourceRequest(repositoryId, sourceId, properties, folderId, versioningState, policies, addAces, removeAces);

            return await invoker.InvokeAsync(() => invoker.Operations.CreateDocumentFromSource(request)).ConfigureAwait(false);
        }

        /// <summary>
        /// `folderId` is the parent folder argument passed into the request, next to the new
        /// folder's properties.
        /// </summary>
        public async Task<FolderId> CreateFolder(RepositoryId repositoryId, IPropertyDictionary properties, FolderId folderId, IEnumerable<string> policies, IAcl addAces,
            IAcl removeAces)
        {
            var invoker = GetInvoker<Contracts.IObjectService>();
            var request = new CreateFolderRequest(repositoryId, properties, folderId, policies, addAces, removeAces);

            return await invoker.InvokeAsync(() => invoker.Operations.CreateFolder(request)).ConfigureAwait(false);
        }

        /// <summary>
        /// Takes no folder argument, unlike the other create operations in this class.
        /// </summary>
        public async Task<RelationshipId> CreateRelationship(RepositoryId repositoryId, IPropertyDictionary properties, IEnumerable<string> policies, IAcl addAces,
            IAcl removeAces)
        {
            var invoker = GetInvoker<Contracts.IObjectService>();
            var request = new CreateRelationshipRequest(repositoryId, properties, policies, addAces, removeAces);

            return await invoker.InvokeAsync(() => invoker.Operations.CreateRelationship(request)).ConfigureAwait(false);
        }

        /// <summary>
        /// Has the same parameter list as `CreateFolder` but builds a `CreatePolicyRequest` and
        /// returns a `PolicyId`.
        /// </summary>
        public async Task<PolicyId> CreatePolicy(RepositoryId repositoryId, IPropertyDictionary properties, FolderId folderId, IEnumerable<string> policies, IAcl addAces,
            IAcl removeAces)
        {
            var invoker = GetInvoker<Contracts.IObjectService>();
            var request = new CreatePolicyRequest(repositoryId, properties, folderId, policies, addAces, removeAces);

            return await invoker.InvokeAsync(() => invoker.Operations.CreatePolicy(request)).ConfigureAwait(false);
        }

        /// <summary>
        /// Takes no policies list, unlike `CreateFolder` and `CreatePolicy`, and returns a plain
        /// `ObjectId` rather than a more specific id type.
        /// </summary>
        public async Task<ObjectId> CreateItem(RepositoryId repositoryId, IPropertyDictionary properties, FolderId folderId, IAcl addAces, IAcl removeAces)
        {
            var invoker = GetInvoker<Contracts.IObjectService>();
            var request = new CreateItemRequest(repositoryId, properties, folderId, addAces, removeAces);

            return await invoker.InvokeAsync(() => invoker.Operations.CreateItem(request)).ConfigureAwait(false);
        }

        /// <summary>
        /// Sends only the repository and object identifiers; no filter or flags are included.
        /// </summary>
        public async Task<IAllowableActions> GetAllowableActions(RepositoryId repositoryId, ObjectId objectId)
        {
            var invoker = GetInvoker<Contracts.IObjectService>();
            var request = new GetAllowableActionsRequest(repositoryId, objectId);

            return await invoker.InvokeAsync(() => invoker.Operations.GetAllowableActions(request)).ConfigureAwait(false);
        }

        /// <summary>
        /// Returns only the property dictionary; use `GetObject` when allowable actions, policies
        /// or the ACL are also wanted.
        /// </summary>
        public async Task<IPropertyDictionary> GetProperties(RepositoryId repositoryId, ObjectId objectId, string filter)
        {
            var invoker = GetInvoker<Contracts.IObjectService>();
            var request = new GetPropertiesRequest(repositoryId, objectId, filter);

            return await invoker.InvokeAsync(() => invoker.Operations.GetProperties(request)).ConfigureAwait(false);
        }

        /// <summary>
        /// Paging values here are `long?`, while the other paged operations in this class use
        /// `int?`; both are forwarded without conversion.
        /// </summary>
        public async Task<IEnumerable<IRendition>> GetRenditions(RepositoryId repositoryId, ObjectId objectId, string renditionFilter, long? maxItems, long? skipCount)
        {
            var invoker = GetInvoker<Contracts.IObjectService>();
            var request = new GetRenditionsRequest(repositoryId, objectId, renditionFilter, maxItems, skipCount);

            return await invoker.InvokeAsync(() => invoker.Operations.GetRenditions(request)).ConfigureAwait(false);
        }

        /// <summary>
        /// Each include flag stays nullable, so null is forwarded rather than being treated as
        /// false.
        /// </summary>
        public async Task<IObjectInfo> GetObject(RepositoryId repositoryId, ObjectId objectId, string filter, bool? includeAllowableActions,
            IncludeRelationships? includeRelationships, string renditionFilter, bool? includePolicyIds, bool? includeAcl)
        {
            var invoker = GetInvoker<Contracts.IObjectService>();
            var request = new GetObjectRequest(repositoryId, objectId, filter, includeAllowableActions, includeRelationships, renditionFilter, includePolicyIds, includeAcl);

            return await invoker.InvokeAsync(() => invoker.Operations.GetObject(request)).ConfigureAwait(false);
        }

        /// <summary>
        /// Takes the same options as `GetObject`, but the object is located by a path string
        /// instead of an `ObjectId`; the path is not checked here.
        /// </summary>
        public async Task<IObjectInfo> GetObjectByPath(RepositoryId repositoryId, string path, string filter, bool? includeAllowableActions,
            IncludeRelationships? includeRelationships, string renditionFilter, bool? includePolicyIds, bool? includeAcl)
        {
            var invoker = GetInvoker<Contracts.IObjectService>();
            var request = new GetObjectByPathRequest(repositoryId, path, filter, includeAllowableActions, includeRelationships, renditionFilter, includePolicyIds, includeAcl);

            return await invoker.InvokeAsync(() => invoker.Operations.GetObjectByPath(request)).ConfigureAwait(false);
        }

        /// <summary>
        /// `offset` and `length` are forwarded as given, so a null value of either reaches the
        /// request unchanged.
        /// </summary>
        public async Task<IContentStream> GetContentStream(RepositoryId repositoryId, ObjectId objectId, string streamId, long? offset, long? length)
        {
            var invoker = GetInvoker<Contracts.IObjectService>();
            var request = new GetContentStreamRequest(repositoryId, objectId, streamId, offset, length);

            // The returned stream object is handed back after the client has been closed, so
            // callers get only what the service returned in this reply.
            return await invoker.InvokeAsync(() => invoker.Operations.GetContentStream(request)).ConfigureAwait(false);
        }
    }
}
