/*
 * Defines the WCF service contract for repository and type-definition operations: listing
 * repositories, reading repository info, browsing the type hierarchy, and creating, updating or
 * deleting types. Each operation takes one request message and returns a task of its response
 * message. Its wire name and SOAP action are the same camelCase string, so incoming messages are
 * dispatched on that exact action.
 */
using System;
using System.ServiceModel;
using System.Threading.Tasks;
using Solmeren.Cmis.Abstractions.Bindings.Messaging;

namespace Solmeren.Cmis.WcfBinding.Contracts
{
    /// <summary>
    /// ConfigurationName lets endpoint configuration refer to this contract as IRepositoryService
    /// without the namespace-qualified interface name.
    /// </summary>
    [CmisContractBehavior]
    [ServiceContract(ConfigurationName = "IRepositoryService")]
    public interface IRepositoryService
    {
        /// <summary>
        /// CmisFault is declared as a fault contract so the service can return it as a typed SOAP
        /// fault that clients can catch; every operation below follows this pattern.
        /// </summary>
        [OperationContract(Name = "getRepositories", Action = "getRepositories")]
        [FaultContract(typeof(CmisFault))]
        Task<GetRepositoriesResponse> GetRepositories(GetRepositoriesRequest message);

        [OperationContract(Name = "getRepositoryInfo", Action = "getRepositoryInfo")]
        [FaultContract(typeof(CmisFault))]
        Task<GetRepositoryInfoResponse> GetRepositoryInfo(GetRepositoryInfoRequest message);

        [OperationContract(Name = "getTypeChildren", Action = "getTypeChildren")]
        [FaultContract(typeof(CmisFault))]
        Task<GetTypeChildrenResponse> GetTypeChildren(GetTypeChildrenRequest message);

        [OperationContract(Name = "getTypeDescendants", Action = "getTypeDescendants")]
        [FaultContract(typeof(CmisFault))]
        Task<GetTypeDescendantsResponse> GetTypeDescendants(GetTypeDescendantsRequest message);

        [OperationContract(Name = "getTypeDefinition", Action = "getTypeDefinition")]
        [FaultContract(typeof(CmisFault))]
        Task<GetTypeDefinitionResponse> GetTypeDefinition(GetTypeDefinitionRequest message);

        [OperationContract(Name = "createType", Action = "createType")]
        [FaultContract(typeof(CmisFault))]
        Task<CreateTypeResponse> CreateType(CreateTypeRequest message);

        [OperationContract(Name = "updateType", Action = "updateType")]
        [FaultContract(typeof(CmisFault))]
        Task<UpdateTypeResponse> UpdateType(UpdateTypeRequest message);

        [OperationContract(Name = "deleteType", Action = "deleteType")]
        [FaultContract(typeof(CmisFault))]
        Task<DeleteTypeResponse> DeleteType(DeleteTypeRequest message);
    }
}
