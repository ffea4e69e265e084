using System.ServiceModel;
using Solmeren.Cmis.Abstractions.Bindings.Messaging;
using Solmeren.Cmis.WcfBinding;

namespace Solmeren.Edk.WcfBinding.Contracts
{
    /// <summary>
    /// CMIS relationship service interface.
    /// </summary>
    [EdkContractBehavior]
    [ServiceContract(ConfigurationName = "IRelationshipService")]
    public interface IRelationshipService
    {
        /// <summary>
        /// Gets all relationship objects for a specified object. You can identify whether the relationships are 
        /// the source or target for a specified object, or both. This service does not differentiate between 
        /// different relationship object types (for example, tracking and versioning).
        /// </summary>
        /// <param name="message">Type: GetObjectRelationshipsRequest, Get object relationships request.</param>
        /// <returns>Type: GetObjectRelationshipsResponse, Get object relationships response.</returns>
        [FaultContract(typeof(CmisFault))] 
        [OperationContract(Name = "getObjectRelationships", Action = "http://services.example/ISS/EDKService/v1-0/RelationshipService/getObjectRelationships", ReplyAction = "http://services.example/ISS/EDKService/v1-0/RelationshipService/getObjectRelationshipsResponse")] 
        System.Threading.Tasks.Task<GetObjectRelationshipsResponse> GetObjectRelationships(GetObjectRelationshipsRequest message);
    }
}
