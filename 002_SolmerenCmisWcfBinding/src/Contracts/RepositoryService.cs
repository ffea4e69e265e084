/*
 * Declares the WCF contracts for the CMIS versioning and repository services, which
 * CmisVersioningClient and CmisRepositoryClient implement. As in the other contracts, each
 * operation sends one request message, returns a Task of its response and declares CmisFault as
 * its typed fault. Each also uses its lower camel case CMIS name as both the operation name and
 * the SOAP action, and each contract carries CmisContractBehavior.
 */
using System;
using System.ServiceModel;
using System.Threading.Tasks;
using Solmeren.Cmis.Abstractions.Bindings.Messaging;

namespace Solmeren.Cmis.WcfBinding.Contracts
{
    /// <summary>
    /// Check-out creates a private working copy, and check-in or cancel ends that check-out. The
    /// three remaining operations read the versions of a document.
    /// </summary>
    [ServiceContract(ConfigurationName = "IVersioningService")]
    [CmisContractBehavior]
    public interface IVersioningService
    {
        [OperationContract(Name = "cancelCheckOut", Action = "cancelCheckOut")]
        [FaultContract(typeof(CmisFault))]
        Task<CancelCheckOutResponse> CancelCheckOut(CancelCheckOutRequest message);

        [OperationContract(Name = "checkIn", Action = "checkIn")]
        [FaultContract(typeof(CmisFault))]
        Task<CheckInResponse> CheckIn(CheckInRequest message);

        /// <summary>
        /// ConfigurationName here is IVersioningService, and endpoint configuration must use that
        /// name.
        /// </summary>
        [OperationContract(Name = "checkOut", Action = "checkOut")]
        [FaultContract(typeof(CmisFault))]
        Task<CheckOutResponse> CheckOut(CheckOutRequest message);

        [OperationContract(Name = "getAllVersions", Action = "getAllVersions")]
        [FaultContract(typeof(CmisFault))]
        Task<GetAllVersionsResponse> GetAllVersions(GetAllVersionsRequest message);

        [OperationContract(Name = "getObjectOfLatestVersion", Action = "getObjectOfLatestVersion")]
        [FaultContract(typeof(CmisFault))]
        Task<GetObjectOfLatestVersionResponse> GetObjectOfLatestVersion(GetObjectOfLatestVersionRequest message);

        [OperationContract(Name = "getPropertiesOfLatestVersion", Action = "getPropertiesOfLatestVersion")]
        [FaultContract(typeof(CmisFault))]
        Task<GetPropertiesOfLatestVersionResponse> GetPropertiesOfLatestVersion(
            GetPropertiesOfLatestVersionRequest message);
    }

    /// <summary>
    /// Reads repository information and type definitions. createType, updateType and deleteType
    /// change the type system, while the other operations only read.
    /// </summary>
    [ServiceContract(ConfigurationName = "IRepositoryService")]
    [CmisContractBehavior]
    public interface IRepositoryService
    {
        [OperationContract(Name = "createType", Action = "createType")]
        [FaultContract(typeof(CmisFault))]
        Task<CreateTypeResponse> CreateType(CreateTypeRequest request);

        [OperationContract(Name = "deleteType", Action = "deleteType")]
        [FaultContract(typeof(CmisFault))]
        Task<DeleteTypeResponse> DeleteType(DeleteTypeRequest request);

        /// <summary>
        /// getRepositories lists the repositories available at the endpoint, while
        /// getRepositoryInfo describes a single one.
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

        [OperationContract(Name = "getTypeDefinition", Action = "getTypeDefinition")]
        [FaultContract(typeof(CmisFault))]
        Task<GetTypeDefinitionResponse> GetTypeDefinition(GetTypeDefinitionRequest message);

        /// <summary>
        /// getTypeChildren returns only the direct subtypes, while getTypeDescendants goes deeper
        /// into the type hierarchy.
        /// </summary>
        [OperationContract(Name = "getTypeDescendants", Action = "getTypeDescendants")]
        [FaultContract(typeof(CmisFault))]
        Task<GetTypeDescendantsResponse> GetTypeDescendants(GetTypeDescendantsRequest message);

        [OperationContract(Name = "updateType", Action = "updateType")]
        [FaultContract(typeof(CmisFault))]
        Task<UpdateTypeResponse> UpdateType(UpdateTypeRequest message);
    }
}
