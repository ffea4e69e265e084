/*
 * Forwards the object service's document, folder, item, policy, relationship, content-stream and
 * property calls to a WCF channel configured by EdkClient. Each method is a single pass-through
 * that returns the channel's task, so request validation, faults and timeouts all come from the
 * service and the binding.
 */
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.Threading.Tasks;
using Solmeren.Cmis.Abstractions.Bindings.Messaging;
using Solmeren.Edk.Abstractions.Bindings.Messaging;
using Solmeren.Edk.WcfBinding.Contracts;

namespace Solmeren.Edk.WcfBinding.Clients
{
    /// <summary>
    /// Implementing IObjectService lets EdkClientFactory return this instance as that interface and
    /// lets CreateInvoker cast it back.
    /// </summary>
    internal class EdkObjectClient : EdkClient<IObjectService>, IObjectService
    {
        /// <summary>
        /// The factory uses this form with the endpoint name "ObjectService".
        /// </summary>
        public EdkObjectClient(string endpointConfigurationName, EdkConfiguration configuration)
            : base(endpointConfigurationName, configuration) { }

        public EdkObjectClient(Binding binding, EndpointAddress remoteAddress,
            IEnumerable<IEndpointBehavior> endpointBehaviors, EdkConfiguration configuration)
            : base(binding, remoteAddress, endpointBehaviors, configuration) { }

        /// <summary>
        /// The address given here overrides the one in the named endpoint.
        /// </summary>
        public EdkObjectClient(string endpointConfigurationName, EndpointAddress remoteAddress, EdkConfiguration configuration)
            : base(endpointConfigurationName, remoteAddress, configuration) { }

		public Task<AppendContentStreamResponse> AppendContentStream(AppendContentStreamRequest message)
		{
			// Not awaited: an exception while ClientBase builds the channel, including on the
			// issued-token path, is thrown from this call rather than through the task.
			return Channel.AppendContentStream(message);
		}

		public Task<BulkUpdatePropertiesResponse> BulkUpdateProperties(BulkUpdatePropertiesRequest message)
		{
			return Channel.BulkUpdateProperties(message);
		}

		public Task<CreateDocumentResponse> CreateDocument(CreateDocumentRequest message)
		{
			// The streamed CreateDocument variant lives on EdkObjectStreamManagementClient, with
			// its own request type.
			return Channel.CreateDocument(message);
		}

		public Task<CreateDocumentFromSourceResponse> CreateDocumentFromSource(CreateDocumentFromSourceRequest message)
		{
			return Channel.CreateDocumentFromSource(message);
		}

		public Task<CreateFolderResponse> CreateFolder(CreateFolderRequest message)
		{
			// Returns the same CreateFolderResponse type as the advanced client's
			// GetOrCreateFolder.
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
			// Returns GetContentStreamResponse, while the stream management client's
			// GetContentStream returns GetContentStreamStreamedResponse for the same request type.
			return Channel.GetContentStream(message);
		}

		public Task<GetObjectResponse> GetObject(GetObjectRequest message)
		{
			return Channel.GetObject(message);
		}

		public Task<GetObjectByPathResponse> GetObjectByPath(EdkGetObjectByPathRequest message)
		{
			// This is the only method here whose request type carries the Edk prefix; its response
			// is still GetObjectByPathResponse.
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
			// Returns UpdatePropertiesResponse, the same type as the advanced client's
			// SetArchivedOn.
			return Channel.UpdateProperties(message);
		}
    }
}
