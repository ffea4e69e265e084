/*
 * Declares the WCF contract for queries and for listing content changes. WCF compares actions as
 * exact strings, so the lower-case operation names in the Action URIs must stay exactly as they
 * are written.
 */
using System.ServiceModel;
using System.Threading.Tasks;
using Solmeren.Cmis.Abstractions.Bindings.Messaging;
using Solmeren.Cmis.WcfBinding;

namespace Solmeren.Edk.WcfBinding.Contracts
{
    [EdkContractBehavior]
    [ServiceContract(ConfigurationName = "IDiscoveryService")]
    public interface IDiscoveryService
    {
        /// <summary>
        /// A fault from either operation carries a CmisFault detail, which the client receives as
        /// FaultException&lt;CmisFault&gt;.
        /// </summary>
        [FaultContract(typeof(CmisFault))]
        [OperationContract(Name = "query", Action = "http://docstore.example/ISS/EDKService/v1-0/DiscoveryService/query", ReplyAction = "http://docstore.example/ISS/EDKService/v1-0/DiscoveryService/queryResponse")]
        Task<QueryResponse> Query(
           QueryRequest message);

        [FaultContract(typeof(CmisFault))]
        [OperationContract(Name = "getContentChanges", Action = "http://docstore.example/ISS/EDKService/v1-0/DiscoveryService/getContentChanges", ReplyAction = "http://docstore.example/ISS/EDKService/v1-0/DiscoveryService/getContentChangesResponse")]
        Task<GetContentChangesResponse> GetContentChanges(
            GetContentChangesRequest message);
    }
}
