/*
 * Offers a WCF client for IPolicyService with three operations: applying a policy, listing applied
 * policies and removing one. Each forwards its request to the Channel built by
 * CmisClient.CreateChannel and returns the channel's task without awaiting it.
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
    /// Implementing IPolicyService lets CmisClientFactory cast a new instance to that interface for
    /// callers.
    /// </summary>
    internal class CmisPolicyClient : CmisClient<IPolicyService>, IPolicyService
    {
        public CmisPolicyClient(string endpointConfigurationName, CmisConfiguration configuration)
            : base(endpointConfigurationName, configuration)
        {
        }

        public CmisPolicyClient(Binding binding, EndpointAddress remoteAddress,
            IEnumerable<IEndpointBehavior> endpointBehaviors, CmisConfiguration configuration)
            : base(binding, remoteAddress, endpointBehaviors, configuration)
        {
        }

        /// <summary>
        /// Takes a named endpoint configuration plus an explicit address that overrides the
        /// configured one. CmisClientFactory calls only the other two constructors.
        /// </summary>
        public CmisPolicyClient(string endpointConfigurationName, EndpointAddress remoteAddress,
            CmisConfiguration configuration)
            : base(endpointConfigurationName, remoteAddress, configuration)
        {
        }


        public Task<ApplyPolicyResponse> ApplyPolicy(ApplyPolicyRequest message)
        {
            return Channel.ApplyPolicy(message);
        }

        public Task<GetAppliedPoliciesResponse> GetAppliedPolicies(GetAppliedPoliciesRequest message)
        {
            return Channel.GetAppliedPolicies(message);
        }

        public Task<RemovePolicyResponse> RemovePolicy(RemovePolicyRequest message)
        {
            return Channel.RemovePolicy(message);
        }
    }
}
