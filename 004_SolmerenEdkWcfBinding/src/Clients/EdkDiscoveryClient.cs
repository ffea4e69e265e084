/*
 * Forwards content-change and query calls to a WCF channel configured by EdkClient, and returns
 * each channel task unchanged.
 */
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.Threading.Tasks;
using Solmeren.Cmis.Abstractions.Bindings.Messaging;
using Solmeren.Edk.WcfBinding.Contracts;

namespace Solmeren.Edk.WcfBinding.Clients
{
    internal class EdkDiscoveryClient : EdkClient<IDiscoveryService>, IDiscoveryService
    {
        public EdkDiscoveryClient(string endpointConfigurationName, EdkConfiguration configuration)
            : base(endpointConfigurationName, configuration) { }

        /// <summary>
        /// Endpoint behaviors given here are added to the endpoint before any channel is built.
        /// </summary>
        public EdkDiscoveryClient(Binding binding, EndpointAddress remoteAddress,
            IEnumerable<IEndpointBehavior> endpointBehaviors, EdkConfiguration configuration)
            : base(binding, remoteAddress, endpointBehaviors, configuration) { }

        public EdkDiscoveryClient(string endpointConfigurationName, EndpointAddress remoteAddress, EdkConfiguration configuration)
            : base(endpointConfigurationName, remoteAddress, configuration) { }

		public Task<GetContentChangesResponse> GetContentChanges(GetContentChangesRequest message)
		{
			// This client does no paging or retrying; whatever the request carries goes to the
			// service as is.
			return Channel.GetContentChanges(message);
		}

		public Task<QueryResponse> Query(QueryRequest message)
		{
			// The task completes when the service replies; this method adds no timeout of its own.
			return Channel.Query(message);
		}
    }
}
