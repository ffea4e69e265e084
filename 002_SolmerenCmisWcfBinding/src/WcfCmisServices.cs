using Solmeren.Cmis.Abstractions;
using Solmeren.Cmis.Abstractions.Bindings;
using Solmeren.Cmis.Abstractions.Bindings.Services;
using Solmeren.Cmis.WcfBinding.Clients;
using Solmeren.Cmis.WcfBinding.RepositoryServices;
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
        /// Each operation opens its own client from this factory and disposes it when that call
        /// finishes, so no client or channel is shared between calls or kept after one.
        /// </summary>
        private readonly CmisClientFactory factory;
        private readonly Binding binding;
        private readonly EndpointAddress endpointAddress;
        /// <summary>
        /// May be null, because neither constructor checks it; it reaches the factory exactly as
        /// given.
        /// </summary>
        private readonly IEnumerable<IEndpointBehavior> endpointBehaviors;

        /// <summary>
        /// Chains to the single-argument constructor first, so a null factory throws before the
        /// binding or address is checked.
        /// </summary>
        public WcfCmisServices(CmisClientFactory clientFactory, Binding binding, EndpointAddress endpointAddress, IEnumerable<IEndpointBehavior> endpointBehaviors)
            : this(clientFactory)
        {
            this.binding = binding ?? throw new ArgumentNullException(nameof(binding));
            this.endpointAddress = endpointAddress ?? throw new ArgumentNullException(nameof(endpointAddress));
            this.endpointBehaviors = endpointBehaviors;
        }

        /// <summary>
        /// Only the factory is required here; binding, endpoint address and behaviors stay null and
        /// are handed to the factory as null on every call.
        /// </summary>
        public WcfCmisServices(CmisClientFactory clientFactory)
        {
            factory = clientFactory ?? throw new ArgumentNullException(nameof(clientFactory));
        }

        public async Task AddObjectToFolder(RepositoryId repositoryId, ObjectId objectId, FolderId folderId, bool? allVersions)
        {
            // The await stays inside the using block so the client is disposed only after the
            // service reply arrives; returning the task without awaiting would dispose the client
            // while the call is still running.
            using (var client = factory.CreateDiscoveryServiceClient(binding, endpointAddress, endpointBehaviors))
            {
                await client.Service.AddObjectToFolder(repositoryId, objectId, folderId, allVersions);
            }
        }
        public async Task RemoveObjectFromFolder(RepositoryId repositoryId, ObjectId objectId, FolderId folderId)
        {
            using (var client = factory.CreateDiscoveryServiceClient(binding, endpointAddress, endpointBehaviors))
            {
                await client.Service.RemoveObjectFromFolder(repositoryId, objectId, folderId);
            }
        }
        public virtual async Task<IAcl> ApplyAcl(RepositoryId repositoryId, ObjectId objectId, IAcl addAces, IAcl removeAces, AclPropagation? aclPropagation)
        {
            using (var client = factory.CreateDiscoveryServiceClient(binding, endpointAddress, endpointBehaviors))
            {
                // "as" yields null instead of throwing when an ACL is not an AceType array, so
                // such an ACL is sent to the service as null rather than failing here.
                var aclType = await client.Service.ApplyAcl(repositoryId, objectId, addAces as AceType[], removeAces as AceType[], aclPropagation);
                return aclType;
            }
        }

        public virtual async Task<IAcl> GetAcl(RepositoryId repositoryId, ObjectId objectId, bool? onlyBasicPermissions)
        {
            using (var client = factory.CreateDiscoveryServiceClient(binding, endpointAddress, endpointBehaviors))
            {
                var aclType = await client.Service.GetAcl(repositoryId, objectId, onlyBasicPermissions);
                return aclType;
            }
        }

        public async Task<IObjectCollection> GetContentChanges(RepositoryId repositoryId, string changeLogToken, bool? includeProperties, string filter, bool? includePolicyIds,
            bool? includeAcl, int? maxItems)
        {
            return await Task.FromResult<IObjectCollection>(null);
        }

        public async Task<IObjectCollection> Query(RepositoryId repositoryId, string statement, bool? searchAllVersions, bool? includeAllowableActions,
            IncludeRelationships? includeRelationships, string renditionFilter, int? maxItems, int? skipCount)
        {
            using (var client = factory.CreateDiscoveryServiceClient(binding, endpointAddress, endpointBehaviors))
            {
                // Paging values pass through unchanged; for example maxItems 10 with skipCount 20
                // skips the first twenty results and asks for the next ten.
                var query = await client.Service.Query(repositoryId, statement, searchAllVersions, includeAllowableActions,
                    includeRelationships, renditionFilter, maxItems, skipCount);
                return query;
            }
        }

        public async Task<IObjectInFolderCollection> GetChildren(RepositoryId repositoryId, FolderId folderId, string filter, string orderBy, bool? includeAllowableActions,
            IncludeRelationships? includeRelationships, string renditionFilter, bool? includePathSegment, int? maxItems, int? skipCount)
        {
            using (var client = factory.CreateNavigationServiceClient(binding, endpointAddress, endpointBehaviors))
            {
                // All filters and flags go to the service as given; a null nullable flag is sent
                // as null, not as false.
                var children = await client.Service.GetChildren(repositoryId, folderId, filter, orderBy, includeAllowableActions, includeRelationships, renditionFilter, includePathSegment, maxItems, skipCount);
                return children;
            }
        }

        public async Task<IEnumerable<IObjectInFolderContainer>> GetDescendants(RepositoryId repositoryId, FolderId folderId, int? depth, string filter,
            bool? includeAllowableActions,
            IncludeRelationships? includeRelationships, string renditionFilter, bool? includePathSegment)
        {
            using (var client = factory.CreateNavigationServiceClient(binding, endpointAddress, endpointBehaviors))
            {
                // Depth is not validated here; whatever value the caller gives, including null, is
                // left to the service.
                return await client.Service.GetDescendants(repositoryId, folderId, depth, filter, includeAllowableActions, includeRelationships, renditionFilter, includePathSegment);
            }
        }

        public async Task<IEnumerable<IObjectInFolderContainer>> GetFolderTree(RepositoryId repositoryId, FolderId folderId, int? depth, string filter,
            bool? includeAllowableActions,
            IncludeRelationships? includeRelationships, string renditionFilter, bool? includePathSegment)
        {
            using (var client = factory.CreateNavigationServiceClient(binding, endpointAddress, endpointBehaviors))
            {
                return await client.Service.GetFolderTree(repositoryId, folderId, depth, filter, includeAllowableActions, includeRelationships, renditionFilter, includePathSegment);
            }
        }

        public async Task<IEnumerable<IObjectParent>> GetObjectParents(RepositoryId repositoryId, ObjectId objectId, string filter, bool? includeAllowableActions,
            IncludeRelationships? includeRelationships, string renditionFilter, bool? includeRelativePathSegment)
        {
            using (var client = factory.CreateNavigationServiceClient(binding, endpointAddress, endpointBehaviors))
            {
                return await client.Service.GetObjectParents(repositoryId, objectId, filter, includeAllowableActions,
                    includeRelationships, renditionFilter, includeRelativePathSegment);
            }
        }

        public async Task<IObjectInfo> GetFolderParent(RepositoryId repositoryId, FolderId folderId, string filter)
        {
            using (var client = factory.CreateNavigationServiceClient(binding, endpointAddress, endpointBehaviors))
            {
                return await client.Service.GetFolderParent(repositoryId, folderId, filter);
            }
        }

        /// <summary>
        /// Checked-out documents are listed through the navigation client, the same one used for
        /// folder browsing.
        /// </summary>
        public async Task<IObjectCollection> GetCheckedOutDocs(RepositoryId repositoryId, FolderId folderId, string filter, string orderBy,
            bool? includeAllowableActions,
            IncludeRelationships? includeRelationships, string renditionFilter, int? maxItems, int? skipCount)
        {
            using (var client = factory.CreateNavigationServiceClient(binding, endpointAddress, endpointBehaviors))
            {
                return await client.Service.GetCheckedOutDocs(repositoryId, folderId, filter, orderBy, includeAllowableActions,
                    includeRelationships, renditionFilter, maxItems, skipCount);
            }
        }

        public async Task<DocumentId> CreateDocument(RepositoryId repositoryId, IPropertyDictionary properties, FolderId folderId,
            IContentStream contentStream, VersioningState? versioningState,
            IEnumerable<string> policies, IAcl addAces, IAcl removeAces)
        {
            using (var client = factory.CreateObjectServiceClient(binding, endpointAddress, endpointBehaviors))
            {
                // An IPropertyDictionary that is not a CmisPropertiesType becomes null through
                // "as", and the ACLs follow the same rule as in ApplyAcl; every create call below
                // converts its arguments this way.
                var id = await client.Service.CreateDocument(repositoryId, properties as CmisPropertiesType, folderId,
                    contentStream, versioningState, policies, addAces as AceType[], removeAces as AceType[]);
                return id;
            }
        }

        public async Task<DocumentId> CreateDocumentFromSource(RepositoryId repositoryId, string sourceId, IPropertyDictionary properties, FolderId folderId,
            VersioningState? versioningState, IEnumerable<string> policies, IAcl addAces,
            IAcl removeAces)
        {
            using (var client = factory.CreateObjectServiceClient(binding, endpointAddress, endpointBehaviors))
            {
                // The source is named only by its string id; its content is copied on the service
                // side and never passes through this client.
                var docId = await client.Service.CreateDocumentFromSource(repositoryId, sourceId, properties as CmisPropertiesType, folderId,
                    versioningState, policies, addAces as AceType[], removeAces as AceType[]);
                return docId;
            }
        }

        public async Task<FolderId> CreateFolder(RepositoryId repositoryId, IPropertyDictionary properties, FolderId folderId, IEnumerable<string> policies, IAcl addAces,
            IAcl removeAces)
        {
            using (var client = factory.CreateObjectServiceClient(binding, endpointAddress, endpointBehaviors))
            {
                var fid = await client.Service.CreateFolder(repositoryId, properties as CmisPropertiesType, folderId, policies, addAces as AceType[],
                    removeAces as AceType[]);
                return fid;
            }
        }

        public async Task<RelationshipId> CreateRelationship(RepositoryId repositoryId, IPropertyDictionary properties, IEnumerable<string> policies, IAcl addAces,
            IAcl removeAces)
        {
            using (var client = factory.CreateObjectServiceClient(binding, endpointAddress, endpointBehaviors))
            {
                var rid = await client.Service.CreateRelationship(repositoryId, properties as CmisPropertiesType, policies, addAces as AceType[],
                    removeAces as AceType[]);
                return rid;
            }
        }

        public async Task<PolicyId> CreatePolicy(RepositoryId repositoryId, IPropertyDictionary properties, FolderId folderId, IEnumerable<string> policies, IAcl addAces,
            IAcl removeAces)
        {
            using (var client = factory.CreateObjectServiceClient(binding, endpointAddress, endpointBehaviors))
            {
                var pid = await client.Service.CreatePolicy(repositoryId, properties as CmisPropertiesType, folderId, policies, addAces as AceType[],
                    removeAces as AceType[]);
                return pid;
            }
        }

        public async Task<ObjectId> CreateItem(RepositoryId repositoryId, IPropertyDictionary properties, FolderId folderId, IAcl addAces, IAcl removeAces)
        {
            return await Task.FromResult<ObjectId>(null);
        }

        public async Task<IAllowableActions> GetAllowableActions(RepositoryId repositoryId, ObjectId objectId)
        {
            using (var client = factory.CreateObjectServiceClient(binding, endpointAddress, endpointBehaviors))
            {
                var actions = await client.Service.GetAllowableActions(repositoryId, objectId);
                return actions;
            }
        }

        public async Task<IPropertyDictionary> GetProperties(RepositoryId repositoryId, ObjectId objectId, string filter)
        {
            using (var client = factory.CreateObjectServiceClient(binding, endpointAddress, endpointBehaviors))
            {
                var properties = await client.Service.GetProperties(repositoryId, objectId, filter);
                return properties;
            }
        }

        /// <summary>
        /// Paging here uses 64-bit counts, while the other paged calls take int.
        /// </summary>
        public async Task<IEnumerable<IRendition>> GetRenditions(RepositoryId repositoryId, ObjectId objectId, string renditionFilter, long? maxItems, long? skipCount)
        {
            using (var client = factory.CreateObjectServiceClient(binding, endpointAddress, endpointBehaviors))
            {
                var renditions = await client.Service.GetRenditions(repositoryId, objectId, renditionFilter, maxItems, skipCount);
                return renditions;
            }
        }

        public async Task<IObjectInfo> GetObject(RepositoryId repositoryId, ObjectId objectId, string filter, bool? includeAllowableActions,
            IncludeRelationships? includeRelationships, string renditionFilter, bool? includePolicyIds, bool? includeAcl)
        {
            using (var client = factory.CreateObjectServiceClient(binding, endpointAddress, endpointBehaviors))
            {
                return await client.Service.GetObject(repositoryId, objectId, filter, includeAllowableActions, includeRelationships, renditionFilter, includePolicyIds, includeAcl);
            }
        }

        public async Task<IObjectInfo> GetObjectByPath(RepositoryId repositoryId, string path, string filter, bool? includeAllowableActions,
            IncludeRelationships? includeRelationships, string renditionFilter, bool? includePolicyIds, bool? includeAcl)
        {
            using (var client = factory.CreateObjectServiceClient(binding, endpointAddress, endpointBehaviors))
            {
                return await client.Service.GetObjectByPath(repositoryId, path, filter, includeAllowableActions, includeRelationships, renditionFilter, includePolicyIds, includeAcl);
            }
        }

        /// <summary>
        /// Offset and length pass through unchanged; offset 100 with length 50 asks for bytes 100
        /// to 149 of the stream.
        /// </summary>
        public async Task<IContentStream> GetContentStream(RepositoryId repositoryId, ObjectId objectId, string streamId, long? offset, long? length)
        {
            using (var client = factory.CreateObjectServiceClient(binding, endpointAddress, endpointBehaviors))
            {
                // The returned stream object is handed back after the client has been disposed, so
                // callers get only what the service returned in this reply.
                var contentStream = await client.Service.GetContentStream(repositoryId, objectId, streamId, offset, length);
                return contentStream;
            }
        }
    }
}
