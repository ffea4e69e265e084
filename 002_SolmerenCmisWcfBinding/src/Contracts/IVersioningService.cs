/*
 * Defines the WCF service contract for document versioning: checking out, cancelling a check-out,
 * checking in, and reading the latest version, its properties or all versions. Every operation is
 * task-based, takes a single request message and may report a CmisFault.
 */
using System;
using System.ServiceModel;
using System.Threading.Tasks;
using Solmeren.Cmis.Abstractions.Bindings.Messaging;

namespace Solmeren.Cmis.WcfBinding.Contracts
{
    [CmisContractBehavior]
    [ServiceContract(ConfigurationName = "IVersioningService")]
    public interface IVersioningService
    {
        /// <summary>
        /// Name and Action are both the camelCase operation name, so a client must send exactly
        /// checkOut as its SOAP action for this method to be chosen.
        /// </summary>
        [OperationContract(Name = "checkOut", Action = "checkOut")]
        [FaultContract(typeof(CmisFault))]
        Task<CheckOutResponse> CheckOut(CheckOutRequest message);

        [OperationContract(Name = "cancelCheckOut", Action = "cancelCheckOut")]
        [FaultContract(typeof(CmisFault))]
        Task<CancelCheckOutResponse> CancelCheckOut(CancelCheckOutRequest message);

        [OperationContract(Name = "checkIn", Action = "checkIn")]
        [FaultContract(typeof(CmisFault))]
        Task<CheckInResponse> CheckIn(CheckInRequest message);

        [OperationContract(Name = "getObjectOfLatestVersion", Action = "getObjectOfLatestVersion")]
        [FaultContract(typeof(CmisFault))]
        Task<GetObjectOfLatestVersionResponse> GetObjectOfLatestVersion(GetObjectOfLatestVersionRequest message);

        [OperationContract(Name = "getPropertiesOfLatestVersion", Action = "getPropertiesOfLatestVersion")]
        [FaultContract(typeof(CmisFault))]
        Task<GetPropertiesOfLatestVersionResponse> GetPropertiesOfLatestVersion(GetPropertiesOfLatestVersionRequest message);

        [OperationContract(Name = "getAllVersions", Action = "getAllVersions")]
        [FaultContract(typeof(CmisFault))]
        Task<GetAllVersionsResponse> GetAllVersions(GetAllVersionsRequest message);
    }
}
