/*
 * Declares the WCF contract for browsing the folder hierarchy: children, descendants, the folder
 * tree, parents and checked-out documents. Each operation takes one request message and returns a
 * task of its response. Each may also fault with CmisFault, which WCF turns into
 * FaultException<CmisFault> on the client. Endpoints in configuration refer to this contract as
 * INavigationService.
 */
using System.ServiceModel;
using System.Threading.Tasks;
using Solmeren.Cmis.Abstractions.Bindings.Messaging;
using Solmeren.Cmis.WcfBinding;

namespace Solmeren.Edk.WcfBinding.Contracts
{
    [EdkContractBehavior]
    [ServiceContract(ConfigurationName = "INavigationService")]
    public interface INavigationService
    {
        /// <summary>
        /// Each Action URI is the service namespace plus "NavigationService/" plus the operation
        /// name, as in ".../NavigationService/getChildren", whose reply is
        /// ".../getChildrenResponse".
        /// </summary>
        [FaultContract(typeof(CmisFault))]
        [OperationContract(Name = "getChildren", Action = "http://docstore.example/ISS/EDKService/v1-0/NavigationService/getChildren", ReplyAction = "http://docstore.example/ISS/EDKService/v1-0/NavigationService/getChildrenResponse")]
        Task<GetChildrenResponse> GetChildren(GetChildrenRequest message);

        [FaultContract(typeof(CmisFault))]
        [OperationContract(Name = "getDescendants", Action = "http://docstore.example/ISS/EDKService/v1-0/NavigationService/getDescendants", ReplyAction = "http://docstore.example/ISS/EDKService/v1-0/NavigationService/getDescendantsResponse")]
        Task<GetDescendantsResponse> GetDescendants(GetDescendantsRequest message);

        [FaultContract(typeof(CmisFault))]
        [OperationContract(Name = "getFolderTree", Action = "http://docstore.example/ISS/EDKService/v1-0/NavigationService/getFolderTree", ReplyAction = "http://docstore.example/ISS/EDKService/v1-0/NavigationService/getFolderTreeResponse")]
        Task<GetFolderTreeResponse> GetFolderTree(GetFolderTreeRequest message);

        /// <summary>
        /// getFolderParent applies to a folder, while getObjectParents below takes a filed object
        /// and can return several parents.
        /// </summary>
        [FaultContract(typeof(CmisFault))]
        [OperationContract(Name = "getFolderParent", Action = "http://docstore.example/ISS/EDKService/v1-0/NavigationService/getFolderParent", ReplyAction = "http://docstore.example/ISS/EDKService/v1-0/NavigationService/getFolderParentResponse")]
        Task<GetFolderParentResponse> GetFolderParent(GetFolderParentRequest message);

        [FaultContract(typeof(CmisFault))]
        [OperationContract(Name = "getObjectParents", Action = "http://docstore.example/ISS/EDKService/v1-0/NavigationService/getObjectParents", ReplyAction = "http://docstore.example/ISS/EDKService/v1-0/NavigationService/getObjectParentsResponse")]
        Task<GetObjectParentsResponse> GetObjectParents(
            GetObjectParentsRequest message);

        /// <summary>
        /// This Action ends in "GetCheckedOutDocs" with a capital G, while Name and ReplyAction use
        /// "getCheckedOutDocs". Actions are compared as exact strings, so the service must expect
        /// exactly this form.
        /// </summary>
        [FaultContract(typeof(CmisFault))]
        [OperationContract(Name = "getCheckedOutDocs", Action = "http://docstore.example/ISS/EDKService/v1-0/NavigationService/GetCheckedOutDocs", ReplyAction = "http://docstore.example/ISS/EDKService/v1-0/NavigationService/getCheckedOutDocsResponse")]
        Task<GetCheckedOutDocsResponse> GetCheckedOutDocs(GetCheckedOutDocsRequest message);
    }
}
