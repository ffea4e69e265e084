/*
 * Forwards the single relationship query to a WCF channel set up by EdkClient; apart from that
 * call, the class only adds constructors that reach EdkClient's three configuration forms.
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
    internal class EdkRelationshipClient : EdkClient<IRelationshipService>, IRelationshipService
    {
        public EdkRelationshipClient(string endpointConfigurationName, EdkConfiguration configuration)
            : base(endpointConfigurationName, configuration) { }

        /// <summary>
        /// The factory's second CreateClient overload uses this form, passing its binding, address
        /// and behaviors.
        /// </summary>
        public EdkRelationshipClient(Binding binding, EndpointAddress remoteAddress,
            IEnumerable<IEndpointBehavior> endpointBehaviors, EdkConfiguration configuration)
            : base(binding, remoteAddress, endpointBehaviors, configuration) { }

        public EdkRelationshipClient(string endpointConfigurationName, EndpointAddress remoteAddress, EdkConfiguration configuration)
            : base(endpointConfigurationName, remoteAddress, configuration) { }

		public Task<GetObjectRelationshipsResponse> GetObjectRelationships(GetObjectRelationshipsRequest message)
		{
			// Returns the channel task without awaiting it, so service faults surface through the
			// task while channel-creation errors are thrown here.
			return Channel.GetObjectRelationships(message);
		}
    }
}
