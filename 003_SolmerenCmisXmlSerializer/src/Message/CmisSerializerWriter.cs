/*
 * Turns CMIS request and response message objects into XML on an XmlWriter that the caller
 * supplies. WriteMessage first splits a message into request or response, and each of the two
 * virtual dispatchers then tests the concrete message type against a fixed sequence of types and
 * hands it to one protected virtual writer per operation. Each per-operation writer opens one
 * element with the message prefix and message namespace, writes its child elements in a set order,
 * and closes that element. Optional values are written only when present, and extension data goes
 * through WriteExtension or WriteAny. Because every writer is protected virtual, a derived class
 * can replace the output of a single operation without touching the dispatch.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Xml.Serialization;
using System.Xml;
using Solmeren.Cmis.Abstractions;
using System.Linq;
using Solmeren.Cmis.Abstractions.Bindings.Messaging;
using Solmeren.Cmis.Abstractions.Bindings;

namespace Solmeren.Cmis.XmlSerializer.Message
{
    /// <summary>
    /// Use this class to serialize CMIS core objects.
    /// </summary>
    public partial class CmisSerializerWriter : ICmisXmlWriter
    {
        /// <summary>
        /// Default constructor use CmisVersion.Cmis11
        /// </summary>
        public CmisSerializerWriter() : this(CmisVersion.Cmis11) { }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="version"></param>
        public CmisSerializerWriter(CmisVersion version) { }
        
        /// <summary>
        /// Write a request or response message
        /// </summary>
        /// <param name="writer"></param>
        /// <param name="data"></param>
        public void WriteMessage(XmlWriter writer, IMessage data)
        {
            // The request interface is tested before the response interface, so an object that
            // implements both is written as a request. A null message matches neither test,
            // because an is test is false for null, and it falls through to the ArgumentException
            // below rather than an ArgumentNullException.
            if(data is IRequestMessage)
            {
                // The as cast cannot produce null here because the is test on the line above has
                // just succeeded.
                WriteRequestMessage(writer, data as IRequestMessage);
                return;
            }

            if (data is IResponseMessage)
            {
                WriteResponseMessage(writer, data as IResponseMessage);
                return;
            }

            // Reached when data is null or implements neither message interface. The exception
            // reports "data" as the parameter name.
            throw new ArgumentException("Invalid message format.", "data");
        }

        /// <summary>
        /// Write request messages
        /// </summary>
        /// <param name="writer"></param>
        /// <param name="data"></param>
        protected virtual void WriteRequestMessage(XmlWriter writer, IRequestMessage data)
        {
            // Through WriteMessage a null never reaches this method, because the interface test
            // fails first. This check covers a derived class that calls the dispatcher directly.
            if (data == null)
                throw new ArgumentNullException("data");

            // repository services

            if (data is GetRepositoriesRequest)
            {
                // An is test also matches subclasses, so the first test that matches wins. A
                // message type that derives from another listed type must be tested above its
                // base, or the base type's writer would handle it. Each branch returns at once, so
                // exactly one writer runs per message.
                WriteGetRepositories(writer, (GetRepositoriesRequest)data);
                return;
            }

            if (data is GetRepositoryInfoRequest)
            {
                WriteGetRepositoryInfo(writer, (GetRepositoryInfoRequest)data);
                return;
            }

            if (data is GetTypeChildrenRequest)
            {
                WriteGetTypeChildren(writer, (GetTypeChildrenRequest)data);
                return;
            }

            if (data is GetTypeDescendantsRequest)
            {
                WriteGetTypeDescendants(writer, (GetTypeDescendantsRequest)data);
                return;
            }

            if (data is GetTypeDefinitionRequest)
            {
                WriteGetTypeDefinition(writer, (GetTypeDefinitionRequest)data);
                return;
            }

            if (data is CreateTypeRequest)
            {
                WriteCreateType(writer, (CreateTypeRequest)data);
                return;
            }

            if (data is UpdateTypeRequest)
            {
                WriteUpdateType(writer, (UpdateTypeRequest)data);
                return;
            }

            if (data is DeleteTypeRequest)
            {
                WriteDeleteType(writer, (DeleteTypeRequest)data);
                return;
            }

            // navigation services

            if (data is GetDescendantsRequest)
            {
                // The navigation requests follow the repository and type requests. The grouping
                // has no effect on the output, because each test is independent unless one request
                // type inherits from another.
                WriteGetDescendants(writer, (GetDescendantsRequest)data);
                return;
            }

            if (data is GetFolderTreeRequest)
            {
                WriteGetFolderTree(writer, (GetFolderTreeRequest)data);
                return;
            }

            if (data is GetChildrenRequest)
            {
                WriteGetChildren(writer, (GetChildrenRequest)data);
                return;
            }

            if(data is GetFolderParentRequest)
            {
                WriteGetFolderParent(writer, (GetFolderParentRequest)data);
                return;
            }

            if(data is GetObjectParentsRequest)
            {
                WriteGetObjectParents(writer, (GetObjectParentsRequest)data);
                return;
            }

            if(data is GetRenditionsRequest)
            {
                WriteGetRenditions(writer, (GetRenditionsRequest)data);
                return;
            }

            // object services 

            if(data is CreateDocumentRequest)
            {
                // The object service requests come next. The create operations are listed first,
                // then the reads, then the updates and deletes, and each one maps to its own
                // writer method.
                WriteCreateDocument(writer, (CreateDocumentRequest)data);
                return;
            }

            if (data is CreateDocumentFromSourceRequest)
            {
                WriteCreateDocumentFromSource(writer, (CreateDocumentFromSourceRequest)data);
                return;
            }

            if(data is CreateFolderRequest)
            {
                WriteCreateFolder(writer, (CreateFolderRequest)data);
                return;
            }

            if (data is CreateRelationshipRequest)
            {
                WriteCreateRelationship(writer, (CreateRelationshipRequest)data);
                return;
            }

            if (data is CreateItemRequest)
            {
                WriteCreateItem(writer, (CreateItemRequest)data);
                return;
            }

            if (data is GetAllowableActionsRequest)
            {
                WriteGetAllowableActions(writer, (GetAllowableActionsRequest)data);
                return;
            }

            if (data is GetPropertiesRequest)
            {
                WriteGetProperties(writer, (GetPropertiesRequest)data);
                return;
            }                
       
            if (data is GetObjectRequest)
            {
                WriteGetObject(writer, (GetObjectRequest)data);
                return;
            }

            if (data is GetObjectByPathRequest)
            {
                WriteGetObjectByPath(writer, (GetObjectByPathRequest)data);
                return;
            }

            if(data is GetContentStreamRequest)
            {
                WriteGetContentStream(writer, (GetContentStreamRequest)data);
                return;
            }
            
            if(data is UpdatePropertiesRequest)
            {
                WriteUpdateProperties(writer, (UpdatePropertiesRequest)data);
                return;
            }

            if(data is BulkUpdatePropertiesRequest)
            {
                WriteBulkUpdateProperties(writer, (BulkUpdatePropertiesRequest)data);
                return;
            }

            if (data is MoveObjectRequest)
            {
                WriteMoveObject(writer, (MoveObjectRequest)data);
                return;
            }

            if (data is DeleteObjectRequest)
            {
                WriteDeleteObject(writer, (DeleteObjectRequest)data);
                return;
            }

            if (data is DeleteTreeRequest)
            {
                WriteDeleteTree(writer, (DeleteTreeRequest)data);
                return;
            }

            if(data is SetContentStreamRequest)
            {
                WriteSetContentStream(writer, (SetContentStreamRequest)data);
                return;
            }

            if(data is DeleteContentStreamRequest)
            {
                WriteDeleteContentStream(writer, (DeleteContentStreamRequest)data);
                return;
            }

            if(data is AddObjectToFolderRequest)
            {
                WriteAddObjectToFolder(writer, (AddObjectToFolderRequest)data);
                return;
            }

            if(data is RemoveObjectFromFolderRequest)
            {
                WriteRemoveObjectFromFolder(writer, (RemoveObjectFromFolderRequest)data);
                return;
            }

            // Query and content-change requests are mixed in with the object and versioning
            // groups. Their position only matters if their types share a base with an earlier
            // entry.
            if (data is QueryRequest)
            {
                WriteQuery(writer, (QueryRequest)data);
                return;
            }

            if (data is GetContentChangesRequest)
            {
                WriteGetContentChanges(writer, (GetContentChangesRequest)data);
                return;
            }

            if (data is GetPropertiesOfLatestVersionRequest)
            {
                WriteGetPropertiesOfLatestVersion(writer, (GetPropertiesOfLatestVersionRequest)data);
                return;
            }

            if (data is GetObjectOfLatestVersionRequest)
            {
                WriteGetObjectOfLatestVersion(writer, (GetObjectOfLatestVersionRequest)data);
                return;
            }

            if (data is GetAllVersionsRequest)
            {
                WriteGetAllVersions(writer, (GetAllVersionsRequest)data);
                return;
            }

            if(data is GetObjectRelationshipsRequest)
            {
                WriteGetObjectRelationships(writer, (GetObjectRelationshipsRequest)data);
                return;
            }

            if(data is GetAclRequest)
            {
                WriteGetAcl(writer, (GetAclRequest)data);
                return;
            }

            if(data is ApplyAclRequest)
            {
                WriteApplyAcl(writer, (ApplyAclRequest)data);
                return;
            }

            if (data is AppendContentStreamRequest)
            {
                WriteAppendContentStream(writer, (AppendContentStreamRequest)data);
                return;
            }

            if (data is CreatePolicyRequest)
            {
                WriteCreatePolicy(writer, (CreatePolicyRequest)data);
                return;
            }

            if (data is ApplyPolicyRequest)
            {
                WriteApplyPolicy(writer, (ApplyPolicyRequest)data);
                return;
            }

            if (data is RemovePolicyRequest)
            {
                WriteRemovePolicy(writer, (RemovePolicyRequest)data);
                return;
            }

            if (data is GetAppliedPoliciesRequest)
            {
                WriteGetAppliedPolicies(writer, (GetAppliedPoliciesRequest)data);
                return;
            }

            // The versioning requests (check out, cancel, check in, checked-out documents) are the
            // last candidates before the fallback exception.
            if (data is CheckOutRequest)
            {
                WriteCheckOut(writer, (CheckOutRequest)data);
                return;
            }

            if (data is CancelCheckOutRequest)
            {
                WriteCancelCheckOut(writer, (CancelCheckOutRequest)data);
                return;
            }

            if (data is CheckInRequest)
            {
                WriteCheckIn(writer, (CheckInRequest)data);
                return;
            }

            if (data is GetCheckedOutDocsRequest)
            {
                WriteGetCheckedOutDocs(writer, (GetCheckedOutDocsRequest)data);
                return;
            }

            // A non-null request whose runtime type matches none of the tests ends here. The
            // message is filled with "data" and the type's short Name without its namespace, so an
            // unlisted class called FooRequest is reported as "data" and "FooRequest".
            throw new InvalidOperationException(String.Format(CmisSerializerExceptionMessages.Element0OfType1CannotBeSerialized, "data", data.GetType().Name));
        }

        /// <summary>
        /// Write response messages
        /// </summary>
        /// <param name="writer"></param>
        /// <param name="data"></param>
        protected virtual void WriteResponseMessage(XmlWriter writer, IResponseMessage data)
        {
            // As with requests, WriteMessage filters out null before this point, so this check
            // only matters when a derived class calls the method directly.
            if (data == null)
                throw new ArgumentNullException("data");

            // repository service

            if (data is GetRepositoriesResponse)
            {
                // The same first-match rule applies to responses. A derived response type must be
                // tested above its base type, or the base type's writer would handle it.
                WriteGetRepositoriesResponse(writer, (GetRepositoriesResponse)data);
                return;
            }

            if(data is GetRepositoryInfoResponse)
            {
                WriteGetRepositoryInfoResponse(writer, (GetRepositoryInfoResponse)data);
                return;
            }

            if(data is GetTypeChildrenResponse)
            {
                WriteGetTypeChildrenResponse(writer, (GetTypeChildrenResponse)data);
                return;
            }

            if(data is GetTypeDescendantsResponse)
            {
                WriteGetTypeDescendantsResponse(writer, (GetTypeDescendantsResponse)data);
                return;
            }

            if(data is GetTypeDefinitionResponse)
            {
                WriteGetTypeDefinitionResponse(writer, (GetTypeDefinitionResponse)data);
                return;
            }

            if(data is CreateTypeResponse)
            {
                WriteCreateTypeResponse(writer, (CreateTypeResponse)data);
                return;
            }

            if(data is UpdateTypeResponse)
            {
                WriteUpdateTypeResponse(writer, (UpdateTypeResponse)data);
                return;
            }

            if(data is DeleteTypeResponse)
            {
                WriteDeleteTypeResponse(writer, (DeleteTypeResponse)data);
                return;
            }

            // navigation services

            if(data is GetDescendantsResponse)
            {
                // The navigation responses are listed without a renditions entry at this point.
                // The renditions response is checked at the very end of this method instead.
                WriteGetDescendantsResponse(writer, (GetDescendantsResponse)data);
                return;
            }

            if(data is GetFolderTreeResponse)
            {
                WriteGetFolderTreeResponse(writer, (GetFolderTreeResponse)data);
                return;
            }

            if(data is GetChildrenResponse)
            {
                WriteGetChildrenResponse(writer, (GetChildrenResponse)data);
                return;
            }

            if(data is GetFolderParentResponse)
            {
                WriteGetFolderParentResponse(writer, (GetFolderParentResponse)data);
                return;
            }

            if(data is GetObjectParentsResponse)
            {
                WriteGetObjectParentsResponse(writer, (GetObjectParentsResponse)data);
                return;
            }

            // object services

            if(data is CreateDocumentResponse)
            {
                // The object service responses follow the same order as their requests, so each
                // request writer has a response writer with a matching name.
                WriteCreateDocumentResponse(writer, (CreateDocumentResponse)data);
                return;
            }

            if (data is CreateDocumentFromSourceResponse)
            {
                WriteCreateDocumentFromSourceResponse(writer, (CreateDocumentFromSourceResponse)data);
                return;
            }

            if (data is CreateFolderResponse)
            {
                WriteCreateFolderResponse(writer, (CreateFolderResponse)data);
                return;
            }

            if (data is CreateRelationshipResponse)
            {
                WriteCreateRelationshipResponse(writer, (CreateRelationshipResponse)data);
                return;
            }

            if (data is CreateItemResponse)
            {
                WriteCreateItemResponse(writer, (CreateItemResponse)data);
                return;
            }

            if (data is GetAllowableActionsResponse)
            {
                WriteGetAllowableActionsResponse(writer, (GetAllowableActionsResponse)data);
                return;
            }

            if (data is GetPropertiesResponse)
            {
                WriteGetPropertiesResponse(writer, (GetPropertiesResponse)data);
                return;
            }

            if (data is GetObjectResponse)
            {
                WriteGetObjectResponse(writer, (GetObjectResponse)data);
                return;
            }

            if (data is GetObjectByPathResponse)
            {
                WriteGetObjectByPathResponse(writer, (GetObjectByPathResponse)data);
                return;
            }

            if (data is GetContentStreamResponse)
            {
                WriteGetContentStreamResponse(writer, (GetContentStreamResponse)data);
                return;
            }

            if (data is UpdatePropertiesResponse)
            {
                WriteUpdatePropertiesResponse(writer, (UpdatePropertiesResponse)data);
                return;
            }

            if (data is BulkUpdatePropertiesResponse)
            {
                WriteBulkUpdatePropertiesResponse(writer, (BulkUpdatePropertiesResponse)data);
                return;
            }

            if (data is MoveObjectResponse)
            {
                WriteMoveObjectResponse(writer, (MoveObjectResponse)data);
                return;
            }

            if (data is DeleteObjectResponse)
            {
                WriteDeleteObjectResponse(writer, (DeleteObjectResponse)data);
                return;
            }

            if (data is DeleteTreeResponse)
            {
                WriteDeleteTreeResponse(writer, (DeleteTreeResponse)data);
                return;
            }

            if (data is SetContentStreamResponse)
            {
                WriteSetContentStreamResponse(writer, (SetContentStreamResponse)data);
                return;
            }

            if (data is DeleteContentStreamResponse)
            {
                WriteDeleteContentStreamResponse(writer, (DeleteContentStreamResponse)data);
                return;
            }

            if (data is AddObjectToFolderResponse)
            {
                WriteAddObjectToFolderResponse(writer, (AddObjectToFolderResponse)data);
                return;
            }

            if (data is RemoveObjectFromFolderResponse)
            {
                WriteRemoveObjectFromFolderResponse(writer, (RemoveObjectFromFolderResponse)data);
                return;
            }

            if (data is QueryResponse)
            {
                WriteQueryResponse(writer, (QueryResponse)data);
                return;
            }

            if (data is GetContentChangesResponse)
            {
                WriteGetContentChangesResponse(writer, (GetContentChangesResponse)data);
                return;
            }

            if (data is GetPropertiesOfLatestVersionResponse)
            {
                WriteGetPropertiesOfLatestVersionResponse(writer, (GetPropertiesOfLatestVersionResponse)data);
                return;
            }

            if (data is GetObjectOfLatestVersionResponse)
            {
                WriteGetObjectOfLatestVersionResponse(writer, (GetObjectOfLatestVersionResponse)data);
                return;
            }

            if (data is GetAllVersionsResponse)
            {
                WriteGetAllVersionsResponse(writer, (GetAllVersionsResponse)data);
                return;
            }

            if (data is GetObjectRelationshipsResponse)
            {
                WriteGetObjectRelationshipsResponse(writer, (GetObjectRelationshipsResponse)data);
                return;
            }

            if (data is GetAclResponse)
            {
                WriteGetAclResponse(writer, (GetAclResponse)data);
                return;
            }

            if (data is ApplyAclResponse)
            {
                WriteApplyAclResponse(writer, (ApplyAclResponse)data);
                return;
            }

            if (data is AppendContentStreamResponse)
            {
                WriteAppendContentStreamResponse(writer, (AppendContentStreamResponse)data);
                return;
            }

            if (data is CreatePolicyResponse)
            {
                WriteCreatePolicyResponse(writer, (CreatePolicyResponse)data);
                return;
            }

            if (data is ApplyPolicyResponse)
            {
                WriteApplyPolicyResponse(writer, (ApplyPolicyResponse)data);
                return;
            }

            if (data is RemovePolicyResponse)
            {
                WriteRemovePolicyResponse(writer, (RemovePolicyResponse)data);
                return;
            }

            if (data is GetAppliedPoliciesResponse)
            {
                WriteGetAppliedPoliciesResponse(writer, (GetAppliedPoliciesResponse)data);
                return;
            }

            if (data is CheckOutResponse)
            {
                WriteCheckOutResponse(writer, (CheckOutResponse)data);
                return;
            }

            if (data is CancelCheckOutResponse)
            {
                WriteCancelCheckOutResponse(writer, (CancelCheckOutResponse)data);
                return;
            }

            if (data is CheckInResponse)
            {
                WriteCheckInResponse(writer, (CheckInResponse)data);
                return;
            }

            if (data is GetCheckedOutDocsResponse)
            {
                WriteGetCheckedOutDocsResponse(writer, (GetCheckedOutDocsResponse)data);
                return;
            }

            // The renditions response is tested after every other response type, which differs
            // from its place among the navigation requests. This only changes the outcome if
            // another listed response type inherits from it.
            if (data is GetRenditionsResponse)
            {
                WriteGetRenditionsResponse(writer, (GetRenditionsResponse)data);
                return;
            }

            // Unknown response types are reported the same way as unknown requests, using the
            // parameter name "data" and the runtime type's short name.
            throw new InvalidOperationException(String.Format(CmisSerializerExceptionMessages.Element0OfType1CannotBeSerialized, "data", data.GetType().Name));
        }

        #region generic

        /// <summary>
        /// generic 
        /// </summary>
        protected virtual void WriteAny(XmlWriter writer, IDictionary<string, object> extension)
        {
        }

        /// <summary>
        /// Write extension
        /// </summary>
        /// <param name="writer"></param>
        /// <param name="extension"></param>
        protected virtual void WriteExtension(XmlWriter writer, IDictionary<string, object> extension, string localPrefix, string localNamespace, bool encapsulateInExtensionNode = true)
        {
            // The writer is checked before the dictionary, so a null writer throws even when the
            // extension is empty and nothing would have been written.
            if (writer == null)
                throw new ArgumentNullException("writer");

            // A null or empty dictionary writes nothing at all, not even an empty extension
            // element. Any() comes from System.Linq and only checks whether the first entry
            // exists.
            if (extension != null && extension.Any())
            {
                // When the flag is set, the content is wrapped in an extension element. The caller
                // passes the prefix and namespace, so the same helper can write the wrapper under
                // any namespace. With the flag cleared, the entries go straight into whatever
                // element is currently open.
                if(encapsulateInExtensionNode)
                    writer.WriteStartElement(localPrefix, CmisConstants.Elements.Extension, localNamespace);

                // The entries themselves are written by WriteAny. The base WriteAny writes
                // nothing, so the actual extension content comes from an override in a derived
                // class.
                WriteAny(writer, extension);

                // The end element is written only when the matching start element was written
                // above. This keeps the writer's element nesting balanced for both values of the
                // flag.
                if (encapsulateInExtensionNode)
                    writer.WriteEndElement();
            }
        }
        
        #endregion

        #region request messages

        #region object service

        #region AddObjectToFolder

         /// <summary>
        /// Write AddObjectToFolder request
        /// </summary>
        /// <param name="writer"></param>
        /// <param name="data"></param>
        protected virtual void WriteAddObjectToFolder(XmlWriter writer, AddObjectToFolderRequest data)
        {
            // Both arguments are validated before any output is produced, so a null argument
            // leaves the writer unchanged.
            if (writer == null)
                throw new ArgumentNullException("writer");
            if (data == null)
                throw new ArgumentNullException("data");

            // The children are written in a fixed order: repository id, object id, folder id, the
            // optional all-versions flag, then extensions. All of them use the message prefix and
            // namespace, and a reader that expects this order depends on it staying the same.
            writer.WriteStartElement(CmisConstants.PrefixMess, CmisConstants.Elements.AddObjectToFolder, CmisConstants.CmisMessageNamespace);
            writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.RepositoryId, CmisConstants.CmisMessageNamespace, data.RepositoryId);
            writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.ObjectId, CmisConstants.CmisMessageNamespace, data.ObjectId);
            writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.FolderId, CmisConstants.CmisMessageNamespace, data.FolderId);
            // AllVersions is nullable and is left out entirely when it has no value.
            // XmlConvert.ToString writes the xs:boolean forms "true" or "false", for example true
            // becomes "true".
            if (data.AllVersions.HasValue)
                writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.AllVersions, CmisConstants.CmisMessageNamespace, XmlConvert.ToString(data.AllVersions.Value));
            // Extensions come after every fixed child, so they are always the last content inside
            // the element.
            WriteExtension(writer, data.Extensions, CmisConstants.PrefixMess, CmisConstants.CmisMessageNamespace);
            // This closes the addObjectToFolder element opened at the start of the method.
            writer.WriteEndElement();
        }

        /// <summary>
        /// Write AddObjectToFolderResponse
        /// </summary>
        /// <param name="writer"></param>
        /// <param name="data"></param>
        protected virtual void WriteAddObjectToFolderResponse(XmlWriter writer, AddObjectToFolderResponse data)
        {
            // Only the writer is checked here, and data.Extensions is read on the next line. The
            // response holds no fields except extensions, so its element contains at most one
            // extension child.
            if (writer == null)
                throw new ArgumentNullException("writer");

            // The element name differs from the request element only by its response constant; the
            // prefix and namespace are the same.
            writer.WriteStartElement(CmisConstants.PrefixMess, CmisConstants.Elements.AddObjectToFolderResponse, CmisConstants.CmisMessageNamespace);
            WriteExtension(writer, data.Extensions, CmisConstants.PrefixMess, CmisConstants.CmisMessageNamespace);
            // This closes the response element, so the method leaves the writer at the same
            // nesting depth it started at.
            writer.WriteEndElement();
        }

        #endregion

        #region ApplyAcl

        /// <summary>
        /// Write ApplyAcl request
        /// </summary>
        /// <param name="writer"></param>
        /// <param name="data"></param>
        protected virtual void WriteApplyAcl(XmlWriter writer, ApplyAclRequest data)
        {
            // Both arguments are validated before the applyACL element is opened, so a failure
            // writes nothing.
            if (writer == null)
                throw new ArgumentNullException("writer");
            if (data == null)
                throw new ArgumentNullException("data");

            // The repository and object ids are always written, even when they are null.
            // Everything after them is optional.
            writer.WriteStartElement(CmisConstants.PrefixMess, CmisConstants.Elements.ApplyACL, CmisConstants.CmisMessageNamespace);
            writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.RepositoryId, CmisConstants.CmisMessageNamespace, data.RepositoryId);
            writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.ObjectId, CmisConstants.CmisMessageNamespace, data.ObjectId);
            // Each ACE list is written only when it is not null. The same helper is used for the
            // added and removed lists and differs only in the element name passed to it, which is
            // the added or removed ACEs constant. Added entries always come before removed ones.
            if (data.AddAces != null)
                WriteCmisAccessControlEntryType(writer, data.AddAces, CmisConstants.Elements.AddACEs, CmisConstants.CmisMessageNamespace, CmisConstants.PrefixMess);
            if (data.RemoveAces != null)
                WriteCmisAccessControlEntryType(writer, data.RemoveAces, CmisConstants.Elements.RemoveACEs, CmisConstants.CmisMessageNamespace, CmisConstants.PrefixMess);
            // The propagation element is written only when AclPropagation has a value. The enum is
            // turned into XML by WriteAclPropagationEnum, using the given prefix, element name and
            // namespace.
            if (data.AclPropagation.HasValue)
                WriteAclPropagationEnum(writer, data.AclPropagation.Value, CmisConstants.PrefixMess, CmisConstants.Elements.ACLPropagation, CmisConstants.CmisMessageNamespace);
            // Extensions are wrapped in an extension element and placed after every ACL-related
            // child.
            WriteExtension(writer, data.Extensions, CmisConstants.PrefixMess, CmisConstants.CmisMessageNamespace);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Write ApplyAcl response
        /// </summary>
        /// <param name="writer"></param>
        /// <param name="data"></param>
        protected virtual void WriteApplyAclResponse(XmlWriter writer, ApplyAclResponse data)
        {
            if (writer == null)
                throw new ArgumentNullException("writer");
            if (data == null)
                throw new ArgumentNullException("data");

            // Two elements are opened here, the response element and an inner ACL element inside
            // it. The two WriteEndElement calls at the end of the method close them in reverse
            // order.
            writer.WriteStartElement(CmisConstants.PrefixMess, CmisConstants.Elements.ApplyACLResponse, CmisConstants.CmisMessageNamespace);
            writer.WriteStartElement(CmisConstants.PrefixMess, CmisConstants.Elements.AclBig, CmisConstants.CmisMessageNamespace);
            // The response object itself is passed as the entry source, so the helper reads the
            // entries straight from the response. The helper's output lands inside the inner ACL
            // element opened above.
            WriteCmisAccessControlEntryType(writer, data, CmisConstants.Elements.AclBig, CmisConstants.CmisMessageNamespace, CmisConstants.PrefixMess);
            // The exact flag is written after the entries and is still inside the inner ACL
            // element. It is omitted when IsExact has no value, and when it is set XmlConvert
            // writes "true" or "false".
            if (data.IsExact.HasValue)
                writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.Exact, CmisConstants.CmisMessageNamespace,
                    XmlConvert.ToString(data.IsExact.Value));
            // WriteAny is called directly instead of WriteExtension, so there is no extension
            // wrapper and no empty-dictionary check. Whatever an override writes ends up inside
            // the inner ACL element.
            WriteAny(writer, data.Extensions);
            // The first end element closes the inner ACL element, which holds the entries, the
            // exact flag and any extension content.
            writer.WriteEndElement();
            // The second end element closes the applyACLResponse element and leaves the writer at
            // the depth it had on entry.
            writer.WriteEndElement();
        }

        #endregion

        #endregion

        #endregion
    }
}
