/*
 * Declares the WCF contract for reading and applying access control lists. An endpoint's contract
 * setting in configuration must name "IACLService", the ConfigurationName, not the interface name.
 */
using System.ServiceModel;
using System.Threading.Tasks;
using Solmeren.Cmis.Abstractions.Bindings.Messaging;
using Solmeren.Cmis.WcfBinding;

namespace Solmeren.Edk.WcfBinding.Contracts
{
    [EdkContractBehavior]
    [ServiceContract(ConfigurationName = "IACLService")]
    public interface IAclService
    {
        /// <summary>
        /// Each operation may return a SOAP fault with a CmisFault detail, which the client sees as
        /// FaultException&lt;CmisFault&gt;. Name and Action must match what the service expects
        /// exactly.
        /// </summary>
        [FaultContract(typeof(CmisFault))]
        [OperationContract(Name = "GetACL", Action = "http://docstore.example/ISS/EDKService/v1-0/ACLService/getACL", ReplyAction = "http://docstore.example/ISS/EDKService/v1-0/ACLService/getACLResponse")]
        Task<GetAclResponse> GetAcl(GetAclRequest message);

        [FaultContract(typeof(CmisFault))]
        [OperationContract(Name = "ApplyACL", Action = "http://docstore.example/ISS/EDKService/v1-0/ACLService/applyACL", ReplyAction = "http://docstore.example/ISS/EDKService/v1-0/ACLService/applyACLResponse")]
        Task<ApplyAclResponse> ApplyAcl(ApplyAclRequest message);
    }
}
