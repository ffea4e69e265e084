/*
 * Supplies a WCF client for the IObjectService contract, the largest group of operations. These
 * cover creating documents, folders, policies, relationships and items; reading objects,
 * properties, renditions, content streams and allowable actions; and updating, moving or deleting
 * them. Every method hands its request message unchanged to the Channel and returns the channel's
 * task, so nothing is kept between calls beyond what ClientBase holds. The
 * CmisClient.CreateChannel override produces the channel: it sets the user name credential, makes
 * sure the CMIS contract behavior is present and adds any endpoint behaviors before delegating to
 * ClientBase.
 */
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.Threading.Tasks;
using Solmeren.Cmis.Abstractions.Bindings.Messaging;
using Solmeren.Cmis.WcfBinding.Contracts;

namespace Solmeren.Cmis.WcfBinding.Clients
{
    /// <summary>
    /// Because the class implements IObjectService, CmisClientFactory can return it through a cast
    /// to that interface.
    /// </summary>
    internal class CmisObjectClient : CmisClient<IObjectService>, IObjectService
    {
        /// <summary>
        /// Uses the "ObjectService" endpoint configuration when created by CmisClientFactory.
        /// </summary>
        public CmisObjectClient(string endpointConfigurationName, CmisConfiguration configuration)
            : base(endpointConfigurationName, configuration)
        {
        }

        /// <summary>
        /// A null endpointBehaviors is allowed; CmisClient then adds no extra behaviors.
        /// </summary>
        public CmisObjectClient(Binding binding, EndpointAddress remoteAddress,
            IEnumerable<IEndpointBehavior> endpointBehaviors, CmisConfiguration configuration)
            : base(binding, remoteAddress, endpointBehaviors, configuration)
        {
        }

        /// <summary>
        /// Combines a named endpoint configuration with an explicit address that takes the place of
        /// the configured one. CmisClientFactory uses only the other two constructors.
        /// </summary>
        public CmisObjectClient(string endpointConfigurationName, EndpointAddress remoteAddress,
            CmisConfiguration configuration)
            : base(endpointConfigurationName, remoteAddress, configuration)
        {
        }

        /// <summary>
        /// Returns the channel's task as is and leaves awaiting to the caller, so this method adds
        /// no continuation of its own.
        /// </summary>
        public Task<AppendContentStreamResponse> AppendContentStream(AppendContentStreamRequest message)
        {
            return Channel.AppendContentStream(message);
        }

        public Task<BulkUpdatePropertiesResponse> BulkUpdateProperties(
            BulkUpdatePropertiesRequest message)
        {
            return Channel.BulkUpdateProperties(message);
        }

        /// <summary>
        /// There is no null check on message; it goes to the channel exactly as passed.
        /// </summary>
        public Task<CreateDocumentResponse> CreateDocument(CreateDocumentRequest message)
        {
            return Channel.CreateDocument(message);
        }

        public Task<CreateDocumentFromSourceResponse> CreateDocumentFromSource(
            CreateDocumentFromSourceRequest message)
        {
            return Channel.CreateDocumentFromSource(message);
        }

        public Task<CreateFolderResponse> CreateFolder(CreateFolderRequest message)
        {
            return Channel.CreateFolder(message);
        }

        public Task<CreatePolicyResponse> CreatePolicy(CreatePolicyRequest message)
        {
            return Channel.CreatePolicy(message);
        }

        public Task<CreateRelationshipResponse> CreateRelationship(CreateRelationshipRequest message)
        {
            return Channel.CreateRelationship(message);
        }

        public Task<DeleteContentStreamResponse> DeleteContentStream(DeleteContentStreamRequest message)
        {
            return Channel.DeleteContentStream(message);
        }

        public Task<DeleteObjectResponse> DeleteObject(DeleteObjectRequest message)
        {
            return Channel.DeleteObject(message);
        }

        /// <summary>
        /// Same pass-through as the other methods: the request object is sent as received, with no
        /// checks here.
        /// </summary>
        public Task<DeleteTreeResponse> DeleteTree(DeleteTreeRequest message)
        {
            return Channel.DeleteTree(message);
        }

        public Task<CreateItemResponse> CreateItem(CreateItemRequest message)
        {
            return Channel.CreateItem(message);
        }

        public Task<GetAllowableActionsResponse> GetAllowableActions(GetAllowableActionsRequest message)
        {
            return Channel.GetAllowableActions(message);
        }

        public Task<GetContentStreamResponse> GetContentStream(GetContentStreamRequest message)
        {
            return Channel.GetContentStream(message);
        }

        public Task<GetObjectResponse> GetObject(GetObjectRequest message)
        {
            return Channel.GetObject(message);
        }

        public Task<GetObjectByPathResponse> GetObjectByPath(GetObjectByPathRequest message)
        {
            return Channel.GetObjectByPath(message);
        }

        public Task<GetPropertiesResponse> GetProperties(GetPropertiesRequest message)
        {
            return Channel.GetProperties(message);
        }

        public Task<GetRenditionsResponse> GetRenditions(GetRenditionsRequest message)
        {
            return Channel.GetRenditions(message);
        }

        public Task<MoveObjectResponse> MoveObject(MoveObjectRequest message)
        {
            return Channel.MoveObject(message);
        }

        public Task<SetContentStreamResponse> SetContentStream(SetContentStreamRequest message)
        {
            return Channel.SetContentStream(message);
        }

        public Task<UpdatePropertiesResponse> UpdateProperties(UpdatePropertiesRequest message)
        {
            return Channel.UpdateProperties(message);
        }
    }
}
