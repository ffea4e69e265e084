using System.ServiceModel;
using Solmeren.Cmis.Abstractions.Bindings.Messaging;
using Solmeren.Cmis.WcfBinding;

namespace Solmeren.Edk.WcfBinding.Contracts
{
    /// <summary>
    /// CMIS repository service interface.
    /// </summary>
    [EdkContractBehavior]
    [ServiceContract(ConfigurationName = "IRepositoryService")]
    public interface IRepositoryService
    {
        /// <summary>
        /// Gets information about the available repositories.
        /// </summary>
        /// <param name="message">Type: GetRepositoriesRequest, Get repositories request.</param>
        /// <returns>Type: GetRepositoriesResponse, Get repositories response.</returns>
        [FaultContract(typeof(CmisFault))] 
        [OperationContract(Name = "getRepositories", Action = "http://services.example/ISS/EDKService/v1-0/RepositoryService/getRepositories", ReplyAction = "http://services.example/ISS/EDKService/v1-0/RepositoryService/getRepositoriesResponse")] 
        System.Threading.Tasks.Task<GetRepositoriesResponse> GetRepositories(GetRepositoriesRequest message);

        /// <summary>
        /// Returns a repository object which contains information about the repository.
        /// </summary>
        /// <param name="message">Type: GetRepositoryInfoRequest, Get repository info request.</param>
        /// <returns>Type: GetRepositoryInfoResponse, Get repository info response.</returns>
        [FaultContract(typeof(CmisFault))] 
        [OperationContract(Name = "getRepositoryInfo", Action = "http://services.example/ISS/EDKService/v1-0/RepositoryService/getRepositoryInfo", ReplyAction = "http://services.example/ISS/EDKService/v1-0/RepositoryService/getRepositoryInfoResponse")] 
        System.Threading.Tasks.Task<GetRepositoryInfoResponse> GetRepositoryInfo(GetRepositoryInfoRequest message);

        /// <summary>
        /// Returns a list of type definition objects contained in a list of the child-types for an object type, or, alternatively,  
        /// a list of the base types in the repository.
        /// </summary>
        /// <param name="message">Type: GetTypeChildrenRequest, Get type children request.</param>
        /// <returns>Type: GetTypeChildrenResponse, Get type children response.</returns>
        [FaultContract(typeof(CmisFault))]
        [OperationContract(Name = "getTypeChildren", Action = "http://services.example/ISS/EDKService/v1-0/RepositoryService/getTypeChildren", ReplyAction = "http://services.example/ISS/EDKService/v1-0/RepositoryService/getTypeChildrenResponse")]
        System.Threading.Tasks.Task<GetTypeChildrenResponse> GetTypeChildren(GetTypeChildrenRequest message);

        /// <summary>
        /// Returns a list of type definition objects contained in a list of type-descendants of an object-type, or 
        /// alternatively, a list of the base-types in the repository.
        /// </summary>
        /// <param name="message">Type: GetTypeDescendantsRequest, Get type descendants request.</param>
        /// <returns>Type: GetTypeDescendantsResponse, Get type descendants response.</returns>
        [FaultContract(typeof(CmisFault))] 
        [OperationContract(Name = "getTypeDescendants", Action = "http://services.example/ISS/EDKService/v1-0/RepositoryService/getTypeDescendants", ReplyAction = "http://services.example/ISS/EDKService/v1-0/RepositoryService/getTypeDescendantsResponse")] 
        System.Threading.Tasks.Task<GetTypeDescendantsResponse> GetTypeDescendants(GetTypeDescendantsRequest message);

        /// <summary>
        /// Returns the definition of the specified object type.
        /// </summary>
        /// <param name="message">Type: GetTypeDefinitionRequest, Get type definition request.</param>
        /// <returns>Type: GetTypeDefinitionResponse, Get type definition response.</returns>
        [FaultContract(typeof(CmisFault))] 
        [OperationContract(Name = "getTypeDefinition", Action = "http://services.example/ISS/EDKService/v1-0/RepositoryService/getTypeDefinition", ReplyAction = "http://services.example/ISS/EDKService/v1-0/RepositoryService/getTypeDefinitionResponse")] 
        System.Threading.Tasks.Task<GetTypeDefinitionResponse> GetTypeDefinition(GetTypeDefinitionRequest message);

        /// <summary>
        /// Creates a new type definition.
        /// </summary>
        /// <param name="message">Type: CreateTypeRequest, Create type request.</param>
        /// <returns>Type: CreateTypeResponse, Create type response.</returns>
        [FaultContract(typeof(CmisFault))] 
        [OperationContract(Name = "createType", Action = "http://services.example/ISS/EDKService/v1-0/RepositoryService/createType", ReplyAction = "http://services.example/ISS/EDKService/v1-0/RepositoryService/createTypeResponse")] 
        System.Threading.Tasks.Task<CreateTypeResponse> CreateType(CreateTypeRequest message);

        /// <summary>
        /// Updates a type definition.
        /// </summary>
        /// <param name="message">Type: UpdateTypeRequest, Update type request.</param>
        /// <returns>Type: UpdateTypeResponse, Update type response.</returns>
        [FaultContract(typeof(CmisFault))] 
        [OperationContract(Name = "updateType", Action = "http://services.example/ISS/EDKService/v1-0/RepositoryService/updateType", ReplyAction = "http://services.example/ISS/EDKService/v1-0/RepositoryService/updateTypeResponse")] 
        System.Threading.Tasks.Task<UpdateTypeResponse> UpdateType(UpdateTypeRequest message);

        /// <summary>
        /// Deletes a type definition.
        /// </summary>
        /// <param name="message">Type: DeleteTypeRequest, Delete type request.</param>
        /// <returns>Type: DeleteTypeResponse, Delete type response.</returns>
        [FaultContract(typeof(CmisFault))]
        [OperationContract(Name = "deleteType", Action = "http://services.example/ISS/EDKService/v1-0/RepositoryService/deleteType", ReplyAction = "http://services.example/ISS/EDKService/v1-0/RepositoryService/deleteTypeResponse")]
        System.Threading.Tasks.Task<DeleteTypeResponse> DeleteType(DeleteTypeRequest message);
    }
}
