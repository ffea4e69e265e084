/*
 * Declares the WCF contract for EDK-specific operations beyond the CMIS set: getting or creating
 * folders and user folders, and setting an archived-on value. Its request types come from the Edk
 * messaging namespace, while two of its responses reuse CMIS response types. Each Action is the
 * service namespace plus "AdvancedService/" plus the operation name, and each ReplyAction adds
 * "Response" to that.
 */
using System.ServiceModel;
using System.Threading.Tasks;
using Solmeren.Cmis.Abstractions.Bindings.Messaging;
using Solmeren.Cmis.WcfBinding;
using Solmeren.Edk.Abstractions.Bindings.Messaging;

namespace Solmeren.Edk.WcfBinding.Contracts
{
    [EdkContractBehavior]
    [ServiceContract(ConfigurationName = "IAdvancedService")]
    public interface IAdvancedService
    {
        /// <summary>
        /// Returns the CMIS CreateFolderResponse, so the result has the same shape as a plain CMIS
        /// folder-creation response.
        /// </summary>
        [FaultContract(typeof(CmisFault))]
        [OperationContract(Name = "getOrCreateFolder", Action = "http://docstore.example/ISS/EDKService/v1-0/AdvancedService/getOrCreateFolder", ReplyAction = "http://docstore.example/ISS/EDKService/v1-0/AdvancedService/getOrCreateFolderResponse")]
        Task<CreateFolderResponse> GetOrCreateFolder(GetOrCreateFolderRequest message);

        /// <summary>
        /// Answers with UpdatePropertiesResponse, the same type that a CMIS property update
        /// returns.
        /// </summary>
        [FaultContract(typeof(CmisFault))]
        [OperationContract(Name = "setArchivedOn", Action = "http://docstore.example/ISS/EDKService/v1-0/AdvancedService/setArchivedOn", ReplyAction = "http://docstore.example/ISS/EDKService/v1-0/AdvancedService/setArchivedOnResponse")]
        Task<UpdatePropertiesResponse> SetArchivedOn(
            SetArchivedOnRequest message);


        /// <summary>
        /// Unlike the two operations above, the user-folder and current-user-folder operations have
        /// response types of their own.
        /// </summary>
        [FaultContract(typeof(CmisFault))]
        [OperationContract(Name = "getOrCreateUserFolder", Action = "http://docstore.example/ISS/EDKService/v1-0/AdvancedService/getOrCreateUserFolder", ReplyAction = "http://docstore.example/ISS/EDKService/v1-0/AdvancedService/getOrCreateUserFolderResponse")]
        Task<GetOrCreateUserFolderResponse> GetOrCreateUserFolder(
            GetOrCreateUserFolderRequest message);

        [FaultContract(typeof(CmisFault))]
        [OperationContract(Name = "getOrCreateCurrentUserFolder", Action = "http://docstore.example/ISS/EDKService/v1-0/AdvancedService/getOrCreateCurrentUserFolder", ReplyAction = "http://docstore.example/ISS/EDKService/v1-0/AdvancedService/getOrCreateCurrentUserFolderResponse")]
        Task<GetOrCreateCurrentUserFolderResponse> GetOrCreateCurrentUserFolder(
            GetOrCreateCurrentUserFolderRequest message);
    }
}
