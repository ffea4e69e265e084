/*
 * Forwards the apply, list and remove policy calls to a WCF channel set up by EdkClient, and
 * returns each channel task unchanged.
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
    /// <summary>
    /// EdkClientFactory creates this client for IPolicyService, using the endpoint name
    /// "PolicyService" or the caller's binding.
    /// </summary>
    internal class EdkPolicyClient : EdkClient<IPolicyService>, IPolicyService
    {
        public EdkPolicyClient(string endpointConfigurationName, EdkConfiguration configuration)
            : base(endpointConfigurationName, configuration) { }

        public EdkPolicyClient(Binding binding, EndpointAddress remoteAddress,
            IEnumerable<IEndpointBehavior> endpointBehaviors, EdkConfiguration configuration)
            : base(binding, remoteAddress, endpointBehaviors, configuration) { }

        public EdkPolicyClient(string endpointConfigurationName, EndpointAddress remoteAddress, EdkConfiguration configuration)
            : base(endpointConfigurationName, remoteAddress, configuration) { }

		public Task<ApplyPolicyResponse> ApplyPolicy(ApplyPolicyRequest message)
		{
			// Faults from the service come back through the task; exceptions while creating the
			// channel are thrown directly.
			return Channel.ApplyPolicy(message);
		}

		public Task<GetAppliedPoliciesResponse> GetAppliedPolicies(GetAppliedPoliciesRequest message)
		{
			return Channel.GetAppliedPolicies(message);
		}

		public Task<RemovePolicyResponse> RemovePolicy(RemovePolicyRequest message)
		{
			// Like the other two methods, adds nothing to the request before sending it.
			return Channel.RemovePolicy(message);
		}
    }
}
