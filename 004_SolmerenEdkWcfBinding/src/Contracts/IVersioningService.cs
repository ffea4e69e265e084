using System.ServiceModel;
using Solmeren.Cmis.Abstractions.Bindings.Messaging;
using Solmeren.Cmis.WcfBinding;

namespace Solmeren.Edk.WcfBinding.Contracts
{
    /// <summary>
    /// CMIS versioning service interface.
    /// </summary>
    [EdkContractBehavior]
    [ServiceContract(ConfigurationName = "IVersioningService")]
    public interface IVersioningService
    {
        /// <summary>
        /// Creates a private working copy (PWC) for an object of type document. The PWC is created by copying a specified 
        /// document version  and its content stream. After the PWC is created, to make changes to the PWC, the object is 
        /// checked out. If the repository has configured the versionable object to be automatically checked out, the user 
        /// does not need to call the checkOut command to begin making changes to the PWC.
        /// </summary>
        /// <param name="message">Type: CheckOutRequest, Check out request.</param>
        /// <returns>Type: CheckOutResponse, Check out response.</returns>
        [FaultContract(typeof(CmisFault))] 
        [OperationContract(Name = "checkOut", Action = "http://services.example/ISS/EDKService/v1-0/VersioningService/checkOut", ReplyAction = "http://services.example/ISS/EDKService/v1-0/VersioningService/checkOutResponse")] 
        System.Threading.Tasks.Task<CheckOutResponse> CheckOut(CheckOutRequest message);

        /// <summary>
        /// Reverses the effect of a check-out. Removes the private working copy (PWC) of the checked-out document from the 
        /// repository, and restores the state of the version series to what it was before check-out. Subsequent calls to 
        /// getObjectOfLatestVersion with the major attribute set to false will return the identical object that was returned 
        /// before check-out.
        /// </summary>
        /// <param name="message">Type: CancelCheckOutRequest, Cancel check out request.</param>
        /// <returns>Type: CancelCheckOutResponse, Cancel check out response.</returns>
        [FaultContract(typeof(CmisFault))] 
        [OperationContract(Name = "cancelCheckOut", Action = "http://services.example/ISS/EDKService/v1-0/VersioningService/cancelCheckOut", ReplyAction = "http://services.example/ISS/EDKService/v1-0/VersioningService/cancelCheckOutResponse")] 
        System.Threading.Tasks.Task<CancelCheckOutResponse> CancelCheckOut(CancelCheckOutRequest message);

        /// <summary>
        /// Checks-in a private working copy of a document. The repository creates a new, checked-in document object of the same 
        /// type as the PWC and makes all the new property and content stream values match that of the PWC. Once the checkIn is 
        /// completed the PWC is removed. After check-in, if versioning state is set to minor, the checkedOut property of the 
        /// checkedIn document is set to false and the isLatestVersion property is set to false, usually meaning that there 
        /// were no changes made to the document. If versioning state is set to major, the new object has its checkedOut 
        /// property set to false and its isLatestVersion and isMajorVersion properties set to true, usually meaning that the 
        /// document had changes made.
        /// </summary>
        /// <param name="message">Type: CheckInRequest, Check in request.</param>
        /// <returns>Type: CheckInResponse, Check in response.</returns>
        [FaultContract(typeof(CmisFault))] 
        [OperationContract(Name = "checkIn", Action = "http://services.example/ISS/EDKService/v1-0/ObjectService/checkIn", ReplyAction = "http://services.example/ISS/EDKService/v1-0/ObjectService/checkInResponse")] 
        System.Threading.Tasks.Task<CheckInResponse> CheckIn(CheckInRequest message);

        /// <summary>
        /// Gets the latest object version for the version series.
        /// </summary>
        /// <param name="message">Type: GetObjectOfLatestVersionRequest, Get object of latest version request.</param>
        /// <returns>Type: GetObjectOfLatestVersionResponse, Get object of latest version response.</returns>
        [FaultContract(typeof(CmisFault))] 
        [OperationContract(Name = "getObjectOfLatestVersion", Action = "http://services.example/ISS/EDKService/v1-0/VersioningService/getObjectOfLatestVersion", ReplyAction = "http://services.example/ISS/EDKService/v1-0/VersioningService/getObjectOfLatestVersionResponse")] 
        System.Threading.Tasks.Task<GetObjectOfLatestVersionResponse> GetObjectOfLatestVersion(GetObjectOfLatestVersionRequest message);

        /// <summary>
        /// Retrieves the properties of the latest document object version for the specified version series.
        /// </summary>
        /// <param name="message">Type: GetPropertiesOfLatestVersionRequest, Get properties of latest version request.</param>
        /// <returns>Type: GetPropertiesOfLatestVersionResponse, Get properties of latest version response.</returns>
        [FaultContract(typeof(CmisFault))] 
        [OperationContract(Name = "getPropertiesOfLatestVersion", Action = "http://services.example/ISS/EDKService/v1-0/VersioningService/getPropertiesOfLatestVersion", ReplyAction = "http://services.example/ISS/EDKService/v1-0/VersioningService/getPropertiesOfLatestVersionResponse")] 
        System.Threading.Tasks.Task<GetPropertiesOfLatestVersionResponse> GetPropertiesOfLatestVersion(GetPropertiesOfLatestVersionRequest message);

        /// <summary>
        /// Returns the list of all document objects in the specified version series.
        /// </summary>
        /// <param name="message">Type: GetAllVersionsRequest, Get all versions request.</param>
        /// <returns>Type: GetAllVersionsResponse, Get all versions response.</returns>
        [FaultContract(typeof(CmisFault))] 
        [OperationContract(Name = "getAllVersions", Action = "http://services.example/ISS/EDKService/v1-0/VersioningService/getAllVersions", ReplyAction = "http://services.example/ISS/EDKService/v1-0/VersioningService/getAllVersionsResponse")] 
        System.Threading.Tasks.Task<GetAllVersionsResponse> GetAllVersions(GetAllVersionsRequest message);
    }
}
