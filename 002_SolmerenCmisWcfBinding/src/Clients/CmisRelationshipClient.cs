/*
 * Wraps the single GetObjectRelationships operation of IRelationshipService in a WCF client. It
 * forwards the request to the Channel created through CmisClient.CreateChannel and returns the
 * channel's task unchanged.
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
    /// CmisClientFactory builds this client under the endpoint name "RelationshipService" or from a
    /// given binding and address, and returns it cast to IRelationshipService.
    /// </summary>
    internal class CmisRelationshipClient : CmisClient<IRelationshipService>, IRelationshipService
    {
        public CmisRelationshipClient(string endpointConfigurationName, CmisConfiguration configuration)
            : base(endpointConfigurationName, configuration)
        {
        }

        public CmisRelationshipClient(Binding binding, EndpointAddress remoteAddress,
            IEnumerable<IEndpointBehavior> endpointBehaviors, CmisConfiguration configuration)
            : base(binding, remoteAddress, endpointBehaviors, configuration)
        {
        }

        public CmisRelationshipClient(string endpointConfigurationName, EndpointAddress remoteAddress,
            CmisConfiguration configuration)
            : base(endpointConfigurationName, remoteAddress, configuration)
        {
        }

        /// <summary>
        /// No validation or awaiting happens here; the caller gets the channel's task directly.
        /// </summary>
        public Task<GetObjectRelationshipsResponse> GetObjectRelationships(
            GetObjectRelationshipsRequest message)
        {
            return Channel.GetObjectRelationships(message);
        }
    }
}
