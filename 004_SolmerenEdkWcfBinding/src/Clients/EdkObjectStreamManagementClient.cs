/*
 * Forwards create, delete, get and set content-stream calls to a WCF channel for the stream
 * management contract, built by EdkClient like the other clients. Three of the four calls use
 * streamed message types; DeleteContentStream reuses the object service's request and response.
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
    /// The factory gives it its own endpoint name, "ObjectStreamManagementService", so it is
    /// configured separately from the object service.
    /// </summary>
    internal class EdkObjectStreamManagementClient : EdkClient<IObjectStreamManagementService>, IObjectStreamManagementService
    {
        public EdkObjectStreamManagementClient(string endpointConfigurationName, EdkConfiguration configuration)
            : base(endpointConfigurationName, configuration) { }

        public EdkObjectStreamManagementClient(Binding binding, EndpointAddress remoteAddress,
            IEnumerable<IEndpointBehavior> endpointBehaviors, EdkConfiguration configuration)
            : base(binding, remoteAddress, endpointBehaviors, configuration) { }

        public EdkObjectStreamManagementClient(string endpointConfigurationName, EndpointAddress remoteAddress, EdkConfiguration configuration)
            : base(endpointConfigurationName, remoteAddress, configuration) { }

		public Task<CreateDocumentResponse> CreateDocument(CreateDocumentStreamedRequest message)
		{
			// Same name as EdkObjectClient.CreateDocument but takes CreateDocumentStreamedRequest;
			// the response type is shared.
			return Channel.CreateDocument(message);
		}

		public Task<DeleteContentStreamResponse> DeleteContentStream(DeleteContentStreamRequest message)
		{
			return Channel.DeleteContentStream(message);
		}

		public Task<GetContentStreamStreamedResponse> GetContentStream(GetContentStreamRequest message)
		{
			// Hands back the task carrying the streamed response; reading its content is left to
			// the caller.
			return Channel.GetContentStream(message);
		}

		public Task<SetContentStreamResponse> SetContentStream(SetContentStreamStreamedRequest message)
		{
			return Channel.SetContentStream(message);
		}
    }
}
