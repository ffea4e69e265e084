using System.ServiceModel;
using Solmeren.Cmis.Abstractions.Bindings.Messaging;
using Solmeren.Cmis.WcfBinding;
using Solmeren.Edk.Abstractions.Bindings.Messaging;
using Solmeren.Edk.XmlSerializer.Message;

namespace Solmeren.Edk.WcfBinding.Contracts
{
    /// <summary>
    /// CMIS object stream managment service interface.
    /// </summary>
    [EdkContractBehavior(IsBuffered = false, CmisReaderType = typeof(EdkSerializerStreamReader), CmisWriterType = typeof(EdkSerializerStreamWriter))]
    [ServiceContract(Namespace = "http://services.example/ISS/EDKService/v1-0", ConfigurationName = "IObjectStreamManagementService", SessionMode = SessionMode.Allowed, Name = "ObjectStreamManagementService")]
    public interface IObjectStreamManagementService
    {
        /// <summary>
        /// Creates a document.
        /// </summary>
        /// <param name="message">Type: CreateDocumentStreamedRequest, Create document request.</param>
        /// <returns>Type: CreateDocumentResponse, Create document response.</returns>
        [FaultContract(typeof(CmisFault))]
        [OperationContract(Name = "CreateDocument", Action = "http://services.example/ISS/EDKService/v1-0/ObjectStreamManagementService/createDocument", ReplyAction = "http://services.example/ISS/EDKService/v1-0/ObjectStreamManagementService/createDocumentResponse")]
        System.Threading.Tasks.Task<CreateDocumentResponse> CreateDocument(CreateDocumentStreamedRequest message);

        /// <summary>
        /// Deletes the content stream for the specified document object.
        /// </summary>
        /// <param name="message">Type: DeleteContentStreamRequest, Delete content stream request.</param>
        /// <returns>Type: DeleteContentStreamResponse, Delete content stream response.</returns>
        [FaultContract(typeof(CmisFault))]
        [OperationContract(Name = "DeleteContentStream", Action = "http://services.example/ISS/EDKService/v1-0/ObjectStreamManagementService/deleteContentStream", ReplyAction = "http://services.example/ISS/EDKService/v1-0/ObjectStreamManagementService/deleteContentStreamResponse")]
        System.Threading.Tasks.Task<DeleteContentStreamResponse> DeleteContentStream(DeleteContentStreamRequest message);

        /// <summary>
        /// Returns the content stream for the specified document object, or gets a byte range within the stream.
        /// </summary>
        /// <param name="message">Type: GetContentStreamRequest, Get content stream request.</param>
        /// <returns>Type: GetContentStreamStreamedResponse, Get content stream response.</returns>
        [FaultContract(typeof(CmisFault))]
        [OperationContract(Name = "GetContentStream", Action = "http://services.example/ISS/EDKService/v1-0/ObjectStreamManagementService/getContentStream", ReplyAction = "http://services.example/ISS/EDKService/v1-0/ObjectStreamManagementService/getContentStreamResponse")]
        System.Threading.Tasks.Task<GetContentStreamStreamedResponse> GetContentStream(GetContentStreamRequest message);

        /// <summary>
        /// Adds or updates the content stream for a document object to the specified value.
        /// </summary>
        /// <param name="message">Type: SetContentStreamStreamedRequest, Set content stream request.</param>
        /// <returns>Type: SetContentStreamResponse, Set content stream response.</returns>
        [FaultContract(typeof(CmisFault))]
        [OperationContract(Name = "SetContentStream", Action = "http://services.example/ISS/EDKService/v1-0/ObjectStreamManagementService/setContentStream", ReplyAction = "http://services.example/ISS/EDKService/v1-0/ObjectStreamManagementService/setContentStreamResponse")]
        System.Threading.Tasks.Task<SetContentStreamResponse> SetContentStream(SetContentStreamStreamedRequest message);
    }
}
