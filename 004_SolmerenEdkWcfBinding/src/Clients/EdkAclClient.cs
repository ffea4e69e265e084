/*
 * Forwards the two ACL calls to a WCF channel; endpoint setup, credentials and token handling all
 * come from EdkClient.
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
    internal class EdkAclClient : EdkClient<IAclService>, IAclService
    {
        /// <summary>
        /// Reads the binding and address from the named client endpoint in the application
        /// configuration.
        /// </summary>
        public EdkAclClient(string endpointConfigurationName, EdkConfiguration configuration)
            : base(endpointConfigurationName, configuration) { }

        /// <summary>
        /// This is the only constructor that attaches endpoint behaviors; the other two leave them
        /// out.
        /// </summary>
        public EdkAclClient(Binding binding, EndpointAddress remoteAddress,
            IEnumerable<IEndpointBehavior> endpointBehaviors, EdkConfiguration configuration)
            : base(binding, remoteAddress, endpointBehaviors, configuration) { }

        public EdkAclClient(string endpointConfigurationName, EndpointAddress remoteAddress, EdkConfiguration configuration)
            : base(endpointConfigurationName, remoteAddress, configuration) { }

		public Task<ApplyAclResponse> ApplyAcl(ApplyAclRequest message)
		{
			// The channel's task is returned without awaiting, so a failure while the channel is
			// being built is thrown here rather than placed in the task.
			return Channel.ApplyAcl(message);
		}

		public Task<GetAclResponse> GetAcl(GetAclRequest message)
		{
			return Channel.GetAcl(message);
		}
    }
}
