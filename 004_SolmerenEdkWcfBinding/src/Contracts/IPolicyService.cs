using System.ServiceModel;
using Solmeren.Cmis.Abstractions.Bindings.Messaging;
using Solmeren.Cmis.WcfBinding;

namespace Solmeren.Edk.WcfBinding.Contracts
{
    /// <summary>
    /// CMIS policy service interface.
    /// </summary>
    [EdkContractBehavior]
    [ServiceContract(ConfigurationName = "IPolicyService")]
    public interface IPolicyService
    {
        /// <summary>
        /// Applies a policy to the specified object.
        /// </summary>
        /// <param name="message">Type: ApplyPolicyRequest, Apply policy request.</param>
        /// <returns>Type: ApplyPolicyResponse, Apply policy response.</returns>
        [FaultContract(typeof(CmisFault))]
        [OperationContract(Name = "applyPolicy", Action = "http://services.example/ISS/EDKService/v1-0/ObjectService/applyPolicy", ReplyAction = "http://services.example/ISS/EDKService/v1-0/ObjectService/applyPolicyResponse")]
        System.Threading.Tasks.Task<ApplyPolicyResponse> ApplyPolicy(ApplyPolicyRequest message);

        /// <summary>
        /// Removes a policy from the specified object.
        /// </summary>
        /// <param name="message">Type: RemovePolicyRequest, Remove policy request.</param>
        /// <returns>Type: RemovePolicyResponse, Remove policy response.</returns>
        [FaultContract(typeof(CmisFault))]
        [OperationContract(Name = "removePolicy", Action = "http://services.example/ISS/EDKService/v1-0/ObjectService/removePolicy", ReplyAction = "http://services.example/ISS/EDKService/v1-0/ObjectService/removePolicyResponse")]
        System.Threading.Tasks.Task<RemovePolicyResponse> RemovePolicy(RemovePolicyRequest message);

        /// <summary>
        /// Returns the set of effective policies that are controlling the specified object.
        /// </summary>
        /// <param name="message">Type: GetAppliedPoliciesRequest, Get applied policies request.</param>
        /// <returns>Type: GetAppliedPoliciesResponse, Get applied policies response.</returns>
        [FaultContract(typeof(CmisFault))]
        [OperationContract(Name = "getAppliedPolicies", Action = "http://services.example/ISS/EDKService/v1-0/ObjectService/getAppliedPolicies", ReplyAction = "http://services.example/ISS/EDKService/v1-0/ObjectService/getAppliedPoliciesResponse")]
        System.Threading.Tasks.Task<GetAppliedPoliciesResponse> GetAppliedPolicies(GetAppliedPoliciesRequest message);
    }
}
