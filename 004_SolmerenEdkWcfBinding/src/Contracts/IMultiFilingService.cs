/*
 * Declares the WCF contract for filing an object into an additional folder and for removing it
 * from a folder, under the configuration name IMultiFilingService.
 */
using System.ServiceModel;
using System.Threading.Tasks;
using Solmeren.Cmis.Abstractions.Bindings.Messaging;
using Solmeren.Cmis.WcfBinding;

namespace Solmeren.Edk.WcfBinding.Contracts
{
    [EdkContractBehavior]
    [ServiceContract(ConfigurationName = "IMultiFilingService")]
    public interface IMultiFilingService
    {
        /// <summary>
        /// The Action is the service namespace plus "MultiFilingService/addObjectToFolder", and the
        /// ReplyAction adds "Response". Both must equal what the service expects and sends.
        /// </summary>
        [FaultContract(typeof(CmisFault))]
        [OperationContract(Name = "addObjectToFolder", Action = "http://docstore.example/ISS/EDKService/v1-0/MultiFilingService/addObjectToFolder", ReplyAction = "http://docstore.example/ISS/EDKService/v1-0/MultiFilingService/addObjectToFolderResponse")]
        Task<AddObjectToFolderResponse> AddObjectToFolder(
            AddObjectToFolderRequest message);

        [FaultContract(typeof(CmisFault))]
        [OperationContract(Name = "removeObjectFromFolder", Action = "http://docstore.example/ISS/EDKService/v1-0/MultiFilingService/removeObjectFromFolder", ReplyAction = "http://docstore.example/ISS/EDKService/v1-0/MultiFilingService/removeObjectFromFolderResponse")]
        Task<RemoveObjectFromFolderResponse> RemoveObjectFromFolder(
            RemoveObjectFromFolderRequest message);
    }

}
