using System.ServiceModel;
using Solmeren.Cmis.Abstractions.Bindings.Messaging;
using Solmeren.Cmis.WcfBinding;
using Solmeren.Edk.Abstractions.Bindings.Messaging;

namespace Solmeren.Edk.WcfBinding.Contracts
{
    /// <summary>
    /// CMIS object service interface.
    /// </summary>
    [EdkContractBehavior]
    [ServiceContract(ConfigurationName = "IObjectService")]
    public interface IObjectService
    {
        /// <summary>
        /// Appends onto a content stream.
        /// </summary>
        /// <param name="message">Type: AppendContentStreamRequest, Append content stream request.</param>
        /// <returns>Type: AppendContentStreamResponse, Append content stream response.</returns>
        [FaultContract(typeof(CmisFault))]
        [OperationContract(Name = "appendContentStream", Action = "http://services.example/ISS/EDKService/v1-0/ObjectService/appendContentStream", ReplyAction = "http://services.example/ISS/EDKService/v1-0/ObjectService/appendContentStreamResponse")]
        System.Threading.Tasks.Task<AppendContentStreamResponse> AppendContentStream(AppendContentStreamRequest message);

       /// <summary>
       /// Creates an policy object.
       /// </summary>
       /// <param name="message">Type: CreatePolicyRequest, Create policy request.</param>
       /// <returns>Type: CreatePolicyResponse, Create policy response.</returns>
       [FaultContract(typeof(CmisFault))]
        [OperationContract(Name = "createPolicy", Action = "http://services.example/ISS/EDKService/v1-0/ObjectService/createPolicy", ReplyAction = "http://services.example/ISS/EDKService/v1-0/ObjectService/createPolicyResponse")]
        System.Threading.Tasks.Task<CreatePolicyResponse> CreatePolicy(CreatePolicyRequest message);

        /// <summary>
        /// Returns a list of renditions for a given object.
        /// </summary>
        /// <param name="message">Type: GetRenditionsRequest, Get renditions request.</param>
        /// <returns>Type: GetRenditionsResponse, Get renditions rresponse.</returns>
        [FaultContract(typeof(CmisFault))]
        [OperationContract(Name = "getRenditions", Action = "http://services.example/ISS/EDKService/v1-0/ObjectService/getRenditions", ReplyAction = "http://services.example/ISS/EDKService/v1-0/ObjectService/getRenditionsResponse")]
        System.Threading.Tasks.Task<GetRenditionsResponse> GetRenditions(GetRenditionsRequest message);

        /// <summary>
        /// CMIS 1.1, updates the properties of multiple documents and/or folders in a single request.
        /// </summary>
        /// <param name="message">Type: BulkUpdatePropertiesRequest, Bulk update properties request.</param>
        /// <returns>Type: BulkUpdatePropertiesResponse, Bulk update properties response.</returns>
        [FaultContract(typeof(CmisFault))]
        [OperationContract(Name = "bulkUpdateProperties", Action = "http://services.example/ISS/EDKService/v1-0/ObjectService/bulkUpdateProperties", ReplyAction = "http://services.example/ISS/EDKService/v1-0/ObjectService/bulkUpdatePropertiesResponse")]
        System.Threading.Tasks.Task<BulkUpdatePropertiesResponse> BulkUpdateProperties(BulkUpdatePropertiesRequest message);

        /// <summary>
        /// Creates a document.
        /// </summary>
        /// <param name="message">Type: CreateDocumentRequest, Create document request.</param>
        /// <returns>Type: CreateDocumentResponse, Create document response.</returns>
        [FaultContract(typeof(CmisFault))]
        [OperationContract(Name = "createDocument", Action = "http://services.example/ISS/EDKService/v1-0/ObjectService/createDocument", ReplyAction = "http://services.example/ISS/EDKService/v1-0/ObjectService/createDocumentResponse")]
        System.Threading.Tasks.Task<CreateDocumentResponse> CreateDocument(CreateDocumentRequest message);

        /// <summary>
        /// Creates a new document object as a copy of a given source document. The newly-created non-folderish document 
        /// object is filed in the specified folder. The copy is performed on the server side.
        /// </summary>
        /// <param name="message">Type: CreateDocumentFromSourceRequest, Create document from source request.</param>
        /// <returns>Type: CreateDocumentFromSourceResponse, Create document from source response.</returns>
        [FaultContract(typeof(CmisFault))]
        [OperationContract(Name = "createDocumentFromSource", Action = "http://services.example/ISS/EDKService/v1-0/ObjectService/createDocumentFromSource", ReplyAction = "http://services.example/ISS/EDKService/v1-0/ObjectService/createDocumentFromSourceResponse")]
        System.Threading.Tasks.Task<CreateDocumentFromSourceResponse> CreateDocumentFromSource(CreateDocumentFromSourceRequest message);

        /// <summary>
        /// Creates a folder object of the specified type in the specified location.
        /// </summary>
        /// <param name="message">Type: CreateFolderRequest, Create folder request.</param>
        /// <returns>Type: CreateFolderResponse, Create folder response.</returns>
        [FaultContract(typeof(CmisFault))]
        [OperationContract(Name = "createFolder", Action = "http://services.example/ISS/EDKService/v1-0/ObjectService/createFolder", ReplyAction = "http://services.example/ISS/EDKService/v1-0/ObjectService/createFolderResponse")]
        System.Threading.Tasks.Task<CreateFolderResponse> CreateFolder(CreateFolderRequest message);

        /// <summary>
        /// Creates a relationship between a source and target object.
        /// </summary>
        /// <param name="message">Type: CreateRelationshipRequest, Create relationship request.</param>
        /// <returns>Type: CreateRelationshipResponse, Create relationship response.</returns>
        [FaultContract(typeof(CmisFault))]
        [OperationContract(Name = "createRelationship", Action = "http://services.example/ISS/EDKService/v1-0/ObjectService/createRelationship", ReplyAction = "http://services.example/ISS/EDKService/v1-0/ObjectService/createRelationshipResponse")]
        System.Threading.Tasks.Task<CreateRelationshipResponse> CreateRelationship(CreateRelationshipRequest message);

        /// <summary>
        /// Deletes the content stream for the specified document object.
        /// </summary>
        /// <param name="message">Type: DeleteContentStreamRequest, Delete content stream request.</param>
        /// <returns>Type: DeleteContentStreamResponse, Delete content stream response.</returns>
        [FaultContract(typeof(CmisFault))]
        [OperationContract(Name = "deleteContentStream", Action = "http://services.example/ISS/EDKService/v1-0/ObjectService/deleteContentStream", ReplyAction = "http://services.example/ISS/EDKService/v1-0/ObjectService/deleteContentStreamResponse")]
        System.Threading.Tasks.Task<DeleteContentStreamResponse> DeleteContentStream(DeleteContentStreamRequest message);

        /// <summary>
        /// Deletes an object and all of its properties.
        /// </summary>
        /// <param name="message">Type: DeleteObjectRequest, Delete object request.</param>
        /// <returns>Type: DeleteObjectResponse, Delete object response.</returns>
        [FaultContract(typeof(CmisFault))]
        [OperationContract(Name = "deleteObject", Action = "http://services.example/ISS/EDKService/v1-0/ObjectService/deleteObject", ReplyAction = "http://services.example/ISS/EDKService/v1-0/ObjectService/deleteObjectResponse")]
        System.Threading.Tasks.Task<DeleteObjectResponse> DeleteObject(DeleteObjectRequest message);

        /// <summary>
        /// Deletes a folder object and all of its child- and descendant-objects.
        /// </summary>
        /// <param name="message">Type: DeleteTreeRequest, Delete tree request.</param>
        /// <returns>Type: DeleteTreeResponse, Delete tree response.</returns>
        [FaultContract(typeof(CmisFault))]
        [OperationContract(Name = "deleteTree", Action = "http://services.example/ISS/EDKService/v1-0/ObjectService/deleteTree", ReplyAction = "http://services.example/ISS/EDKService/v1-0/ObjectService/deleteTreeResponse")]
        System.Threading.Tasks.Task<DeleteTreeResponse> DeleteTree(DeleteTreeRequest message);

        /// <summary>
        /// CMIS 1.1, creates an item object.
        /// </summary>
        /// <param name="message">Type: CreateItemRequest, Create item request.</param>
        /// <returns>Type: CreateItemResponse, Create item response.</returns>
        [FaultContract(typeof(CmisFault))]
        [OperationContract(Name = "createItem", Action = "http://services.example/ISS/EDKService/v1-0/ObjectService/createItem", ReplyAction = "http://services.example/ISS/EDKService/v1-0/ObjectService/createItemResponse")]
        System.Threading.Tasks.Task<CreateItemResponse> CreateItem(CreateItemRequest message);

        /// <summary>
        /// Returns a list of allowable actions for a given object, based on the CMIS capabilities and the authenticated user.
        /// </summary>
        /// <param name="message">Type: GetAllowableActionsRequest, Get allowable actions request.</param>
        /// <returns>Type: GetAllowableActionsResponse, Get allowable actions response.</returns>
        [FaultContract(typeof(CmisFault))]
        [OperationContract(Name = "getAllowableActions", Action = "http://services.example/ISS/EDKService/v1-0/ObjectService/getAllowableActions", ReplyAction = "http://services.example/ISS/EDKService/v1-0/ObjectService/getAllowableActionsResponse")]
        System.Threading.Tasks.Task<GetAllowableActionsResponse> GetAllowableActions(GetAllowableActionsRequest message);

        /// <summary>
        /// Returns the content stream for the specified document object, or gets a byte range within the stream.
        /// </summary>
        /// <param name="message">Type: GetContentStreamRequest, Get content stream request.</param>
        /// <returns>Type: GetContentStreamResponse, Get content stream response.</returns>
        [FaultContract(typeof(CmisFault))]
        [OperationContract(Name = "getContentStream", Action = "http://services.example/ISS/EDKService/v1-0/ObjectService/getContentStream", ReplyAction = "http://services.example/ISS/EDKService/v1-0/ObjectService/getContentStreamResponse")]
        System.Threading.Tasks.Task<GetContentStreamResponse> GetContentStream(GetContentStreamRequest message);

        /// <summary>
        /// Returns information about a given CMIS object referenced by identifier and also returns information about 
        /// its parent for fileable objects.
        /// </summary>
        /// <param name="message">Type: GetObjectRequest, Get object request.</param>
        /// <returns>Type: GetObjectResponse, Get object response.</returns>
        [FaultContract(typeof(CmisFault))]
        [OperationContract(Name = "getObject", Action = "http://services.example/ISS/EDKService/v1-0/ObjectService/getObject", ReplyAction = "http://services.example/ISS/EDKService/v1-0/ObjectService/getObjectResponse")]
        System.Threading.Tasks.Task<GetObjectResponse> GetObject(GetObjectRequest message);

        /// <summary>
        /// Gets a single resource based on the given path.
        /// </summary>
        /// <param name="message">Type: EdkGetObjectByPathRequest, Get object by path request.</param>
        /// <returns>Type: GetObjectByPathResponse, Get object by path response.</returns>
        [FaultContract(typeof(CmisFault))]
        [OperationContract(Name = "getObjectByPath", Action = "http://services.example/ISS/EDKService/v1-0/ObjectService/getObjectByPath", ReplyAction = "http://services.example/ISS/EDKService/v1-0/ObjectService/getObjectByPathResponse")]
        System.Threading.Tasks.Task<GetObjectByPathResponse> GetObjectByPath(EdkGetObjectByPathRequest message);

        /// <summary>
        /// Returns information about a given CMIS object  referenced by identifier. It does not return information 
        /// about its parent.
        /// </summary>
        /// <param name="message">Type: GetPropertiesRequest, Get properties request.</param>
        /// <returns>Type: GetPropertiesResponse, Get properties response.</returns>
        [FaultContract(typeof(CmisFault))]
        [OperationContract(Name = "getProperties", Action = "http://services.example/ISS/EDKService/v1-0/ObjectService/getProperties", ReplyAction = "http://services.example/ISS/EDKService/v1-0/ObjectService/getPropertiesResponse")]
        System.Threading.Tasks.Task<GetPropertiesResponse> GetProperties(GetPropertiesRequest message);

        /// <summary>
        /// Moves a document or folder object which is filed in one folder to another folder.
        /// </summary>
        /// <param name="message">Type: MoveObjectRequest, Move object request.</param>
        /// <returns>Type: MoveObjectResponse, Move object response.</returns>
        [FaultContract(typeof(CmisFault))]
        [OperationContract(Name = "moveObject", Action = "http://services.example/ISS/EDKService/v1-0/ObjectService/moveObject", ReplyAction = "http://services.example/ISS/EDKService/v1-0/ObjectService/moveObjectResponse")]
        System.Threading.Tasks.Task<MoveObjectResponse> MoveObject(MoveObjectRequest message);

        /// <summary>
        /// Adds or updates the content stream for a document object to the specified value.
        /// </summary>
        /// <param name="message">Type: SetContentStreamRequest, Set content stream request.</param>
        /// <returns>Type: SetContentStreamResponse, Set content stream response.</returns>
        [FaultContract(typeof(CmisFault))]
        [OperationContract(Name = "setContentStream", Action = "http://services.example/ISS/EDKService/v1-0/ObjectService/setContentStream", ReplyAction = "http://services.example/ISS/EDKService/v1-0/ObjectService/setContentStreamResponse")]
        System.Threading.Tasks.Task<SetContentStreamResponse> SetContentStream(SetContentStreamRequest message);

        /// <summary>
        /// Updates the properties of a document or folder object.
        /// </summary>
        /// <param name="message">Type: UpdatePropertiesRequest, Update properties request.</param>
        /// <returns>Type: UpdatePropertiesResponse, Update properties response.</returns>
        [FaultContract(typeof(CmisFault))]
        [OperationContract(Name = "updateProperties", Action = "http://services.example/ISS/EDKService/v1-0/ObjectService/updateProperties", ReplyAction = "http://services.example/ISS/EDKService/v1-0/ObjectService/updatePropertiesResponse")]
        System.Threading.Tasks.Task<UpdatePropertiesResponse> UpdateProperties(UpdatePropertiesRequest message);
    }
}
