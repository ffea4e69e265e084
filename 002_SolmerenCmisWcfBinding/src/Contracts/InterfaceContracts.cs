/*
 * Declares the WCF service contracts for the CMIS ACL, discovery, multi-filing, navigation,
 * object, policy and relationship services. Every operation takes one request message and returns
 * a Task of its response message, so the channels built from these contracts are asynchronous.
 * Every operation also declares CmisFault as its fault contract, so a SOAP fault carrying that
 * detail arrives as FaultException<CmisFault>. ConfigurationName fixes the name that endpoint
 * configuration must match, and each OperationContract sets the operation name and SOAP action
 * explicitly instead of taking them from the method names. Each contract also carries
 * CmisContractBehavior.
 */
using System;
using System.ServiceModel;
using System.Threading.Tasks;
using Solmeren.Cmis.Abstractions.Bindings.Messaging;

namespace Solmeren.Cmis.WcfBinding.Contracts
{
    /// <summary>
    /// The configuration name keeps the upper-case ACL spelling, so endpoint configuration must
    /// refer to IACLService, not to the interface's own name.
    /// </summary>
    [ServiceContract(ConfigurationName = "IACLService")]
    [CmisContractBehavior]
    public interface IAclService
    {
        /// <summary>
        /// Unlike every other operation in these contracts, the names here are capitalized (GetACL,
        /// ApplyACL) while the actions stay in lower camel case. Name and Action are set
        /// independently, so changing one does not change the other.
        /// </summary>
        [OperationContract(Name = "GetACL", Action = "getACL")]
        [FaultContract(typeof(CmisFault))]
        Task<GetAclResponse> GetAcl(GetAclRequest message);

        /// <summary>
        /// Applies access control entries to an object and returns the resulting ACL in the
        /// response message.
        /// </summary>
        [OperationContract(Name = "ApplyACL", Action = "applyACL")]
        [FaultContract(typeof(CmisFault))]
        Task<ApplyAclResponse> ApplyAcl(ApplyAclRequest message);
    }

    /// <summary>
    /// Query runs a repository query, and getContentChanges reads the repository's change log.
    /// </summary>
    [ServiceContract(ConfigurationName = "IDiscoveryService")]
    [CmisContractBehavior]
    public interface IDiscoveryService
    {
        [OperationContract(Name = "query", Action = "query")]
        [FaultContract(typeof(CmisFault))]
        Task<QueryResponse> Query(QueryRequest message);

        [OperationContract(Name = "getContentChanges", Action = "getContentChanges")]
        [FaultContract(typeof(CmisFault))]
        Task<GetContentChangesResponse> GetContentChanges(GetContentChangesRequest message);
    }

    /// <summary>
    /// Adds an object to, or removes it from, an additional folder, so one object can be filed in
    /// several folders at once.
    /// </summary>
    [ServiceContract(ConfigurationName = "IMultiFilingService")]
    [CmisContractBehavior]
    public interface IMultiFilingService
    {
        [OperationContract(Name = "addObjectToFolder", Action = "addObjectToFolder")]
        [FaultContract(typeof(CmisFault))]
        Task<AddObjectToFolderResponse> AddObjectToFolder(AddObjectToFolderRequest message);

        [OperationContract(Name = "removeObjectFromFolder", Action = "removeObjectFromFolder")]
        [FaultContract(typeof(CmisFault))]
        Task<RemoveObjectFromFolderResponse> RemoveObjectFromFolder(RemoveObjectFromFolderRequest message);
    }

    /// <summary>
    /// Reads the folder hierarchy. Every operation here only reads, and each returns a Task of its
    /// own response message.
    /// </summary>
    [ServiceContract(ConfigurationName = "INavigationService")]
    [CmisContractBehavior]
    public interface INavigationService
    {
        [OperationContract(Name = "getChildren", Action = "getChildren")]
        [FaultContract(typeof(CmisFault))]
        Task<GetChildrenResponse> GetChildren(GetChildrenRequest message);

        /// <summary>
        /// getDescendants returns descendant objects of any kind, while getFolderTree returns
        /// descendant folders only.
        /// </summary>
        [OperationContract(Name = "getDescendants", Action = "getDescendants")]
        [FaultContract(typeof(CmisFault))]
        Task<GetDescendantsResponse> GetDescendants(GetDescendantsRequest message);

        [OperationContract(Name = "getFolderTree", Action = "getFolderTree")]
        [FaultContract(typeof(CmisFault))]
        Task<GetFolderTreeResponse> GetFolderTree(GetFolderTreeRequest message);

        [OperationContract(Name = "getFolderParent", Action = "getFolderParent")]
        [FaultContract(typeof(CmisFault))]
        Task<GetFolderParentResponse> GetFolderParent(GetFolderParentRequest message);

        [OperationContract(Name = "getObjectParents", Action = "getObjectParents")]
        [FaultContract(typeof(CmisFault))]
        Task<GetObjectParentsResponse> GetObjectParents(GetObjectParentsRequest message);

        /// <summary>
        /// getCheckedOutDocs lists checked-out documents; CMIS puts it in the navigation service
        /// rather than the versioning one.
        /// </summary>
        [OperationContract(Name = "getCheckedOutDocs", Action = "getCheckedOutDocs")]
        [FaultContract(typeof(CmisFault))]
        Task<GetCheckedOutDocsResponse> GetCheckedOutDocs(GetCheckedOutDocsRequest message);
    }

    /// <summary>
    /// The largest contract, with twenty operations covering creation, reading, content streams,
    /// property updates, moving and deletion of objects. In each, Name and Action carry the same
    /// lower camel case string.
    /// </summary>
    [ServiceContract(ConfigurationName = "IObjectService")]
    [CmisContractBehavior]
    public interface IObjectService
    {
        [OperationContract(Name = "appendContentStream", Action = "appendContentStream")]
        [FaultContract(typeof(CmisFault))]
        Task<AppendContentStreamResponse> AppendContentStream(AppendContentStreamRequest message);

        [OperationContract(Name = "createPolicy", Action = "createPolicy")]
        [FaultContract(typeof(CmisFault))]
        Task<CreatePolicyResponse> CreatePolicy(CreatePolicyRequest message);

        [OperationContract(Name = "getRenditions", Action = "getRenditions")]
        [FaultContract(typeof(CmisFault))]
        Task<GetRenditionsResponse> GetRenditions(GetRenditionsRequest message);

        /// <summary>
        /// Updates properties on several objects in one request, unlike updateProperties below,
        /// which targets a single object.
        /// </summary>
        [OperationContract(Name = "bulkUpdateProperties", Action = "bulkUpdateProperties")]
        [FaultContract(typeof(CmisFault))]
        Task<BulkUpdatePropertiesResponse> BulkUpdateProperties(BulkUpdatePropertiesRequest message);

        [OperationContract(Name = "createDocument", Action = "createDocument")]
        [FaultContract(typeof(CmisFault))]
        Task<CreateDocumentResponse> CreateDocument(CreateDocumentRequest message);

        /// <summary>
        /// Creates a document by copying an existing source document rather than from supplied
        /// content.
        /// </summary>
        [OperationContract(Name = "createDocumentFromSource", Action = "createDocumentFromSource")]
        [FaultContract(typeof(CmisFault))]
        Task<CreateDocumentFromSourceResponse> CreateDocumentFromSource(CreateDocumentFromSourceRequest message);

        [OperationContract(Name = "createFolder", Action = "createFolder")]
        [FaultContract(typeof(CmisFault))]
        Task<CreateFolderResponse> CreateFolder(CreateFolderRequest message);

        [OperationContract(Name = "createRelationship", Action = "createRelationship")]
        [FaultContract(typeof(CmisFault))]
        Task<CreateRelationshipResponse> CreateRelationship(CreateRelationshipRequest message);

        [OperationContract(Name = "deleteContentStream", Action = "deleteContentStream")]
        [FaultContract(typeof(CmisFault))]
        Task<DeleteContentStreamResponse> DeleteContentStream(DeleteContentStreamRequest message);

        [OperationContract(Name = "deleteObject", Action = "deleteObject")]
        [FaultContract(typeof(CmisFault))]
        Task<DeleteObjectResponse> DeleteObject(DeleteObjectRequest message);

        /// <summary>
        /// Deletes a folder together with its descendants, while deleteObject removes a single
        /// object.
        /// </summary>
        [OperationContract(Name = "deleteTree", Action = "deleteTree")]
        [FaultContract(typeof(CmisFault))]
        Task<DeleteTreeResponse> DeleteTree(DeleteTreeRequest message);

        [OperationContract(Name = "createItem", Action = "createItem")]
        [FaultContract(typeof(CmisFault))]
        Task<CreateItemResponse> CreateItem(CreateItemRequest message);

        [OperationContract(Name = "getAllowableActions", Action = "getAllowableActions")]
        [FaultContract(typeof(CmisFault))]
        Task<GetAllowableActionsResponse> GetAllowableActions(GetAllowableActionsRequest message);

        [OperationContract(Name = "getContentStream", Action = "getContentStream")]
        [FaultContract(typeof(CmisFault))]
        Task<GetContentStreamResponse> GetContentStream(GetContentStreamRequest message);

        [OperationContract(Name = "getObject", Action = "getObject")]
        [FaultContract(typeof(CmisFault))]
        Task<GetObjectResponse> GetObject(GetObjectRequest message);

        [OperationContract(Name = "getObjectByPath", Action = "getObjectByPath")]
        [FaultContract(typeof(CmisFault))]
        Task<GetObjectByPathResponse> GetObjectByPath(GetObjectByPathRequest message);

        [OperationContract(Name = "getProperties", Action = "getProperties")]
        [FaultContract(typeof(CmisFault))]
        Task<GetPropertiesResponse> GetProperties(GetPropertiesRequest message);

        [OperationContract(Name = "moveObject", Action = "moveObject")]
        [FaultContract(typeof(CmisFault))]
        Task<MoveObjectResponse> MoveObject(MoveObjectRequest message);

        /// <summary>
        /// setContentStream replaces a document's content, appendContentStream adds to it, and
        /// deleteContentStream removes it.
        /// </summary>
        [OperationContract(Name = "setContentStream", Action = "setContentStream")]
        [FaultContract(typeof(CmisFault))]
        Task<SetContentStreamResponse> SetContentStream(SetContentStreamRequest message);

        [OperationContract(Name = "updateProperties", Action = "updateProperties")]
        [FaultContract(typeof(CmisFault))]
        Task<UpdatePropertiesResponse> UpdateProperties(UpdatePropertiesRequest message);
    }

    /// <summary>
    /// Applies, removes and lists the policies attached to an object.
    /// </summary>
    [ServiceContract(ConfigurationName = "IPolicyService")]
    [CmisContractBehavior]
    public interface IPolicyService
    {
        [OperationContract(Name = "applyPolicy", Action = "applyPolicy")]
        [FaultContract(typeof(CmisFault))]
        Task<ApplyPolicyResponse> ApplyPolicy(ApplyPolicyRequest message);

        [OperationContract(Name = "removePolicy", Action = "removePolicy")]
        [FaultContract(typeof(CmisFault))]
        Task<RemovePolicyResponse> RemovePolicy(RemovePolicyRequest message);

        [OperationContract(Name = "getAppliedPolicies", Action = "getAppliedPolicies")]
        [FaultContract(typeof(CmisFault))]
        Task<GetAppliedPoliciesResponse> GetAppliedPolicies(GetAppliedPoliciesRequest message);
    }

    /// <summary>
    /// The only relationship operation reads the relationships an object takes part in.
    /// </summary>
    [ServiceContract(ConfigurationName = "IRelationshipService")]
    [CmisContractBehavior]
    public interface IRelationshipService
    {
        [OperationContract(Name = "getObjectRelationships", Action = "getObjectRelationships")]
        [FaultContract(typeof(CmisFault))]
        Task<GetObjectRelationshipsResponse> GetObjectRelationships(GetObjectRelationshipsRequest message);
    }
}
