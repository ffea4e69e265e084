/*
 * Wraps the IDiscoveryService contract in a WCF client whose two methods, for content changes and
 * queries, pass the request message straight to the Channel. Each returns the channel's task
 * unchanged, so the caller awaits the remote call directly.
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
    /// Implementing the contract itself is what lets CmisClientFactory return this object as
    /// IDiscoveryService.
    /// </summary>
    internal class CmisDiscoveryClient : CmisClient<IDiscoveryService>, IDiscoveryService
    {
        public CmisDiscoveryClient(string endpointConfigurationName, CmisConfiguration configuration)
            : base(endpointConfigurationName, configuration)
        {
        }

        public CmisDiscoveryClient(Binding binding, EndpointAddress remoteAddress,
            IEnumerable<IEndpointBehavior> endpointBehaviors, CmisConfiguration configuration)
            : base(binding, remoteAddress, endpointBehaviors, configuration)
        {
        }

        /// <summary>
        /// Takes an endpoint configuration name together with an explicit address.
        /// CmisClientFactory uses only the other two constructors.
        /// </summary>
        public CmisDiscoveryClient(string endpointConfigurationName, EndpointAddress remoteAddress,
            CmisConfiguration configuration)
            : base(endpointConfigurationName, remoteAddress, configuration)
        {
        }


        public Task<GetContentChangesResponse> GetContentChanges(
            GetContentChangesRequest message)
        {
            return Channel.GetContentChanges(message);
        }

        public Task<QueryResponse> Query(QueryRequest message)
        {
            return Channel.Query(message);
        }
    }
}
