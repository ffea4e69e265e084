/*
 * Turns a CMIS message document, read through an XmlReader, into a typed request or response
 * object. ReadMessage tests the current element against the known message names in a fixed order
 * and hands the reader to the matching Read method. The Read methods here check their own start
 * element, read the children in a strict order, and consume the closing tag, so the reader ends up
 * after the message. CanRead answers the same question without reading anything. Errors raised
 * while reading children are rethrown as XmlException with the reader's line and column, and
 * ReadMessage first publishes the id validator through a static property on ObjectId, so that
 * setting is shared rather than held per instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Solmeren.Cmis.Abstractions;
using Solmeren.Cmis.Abstractions.Bindings;
using Solmeren.Cmis.Abstractions.Bindings.Messaging;
using System.Xml;

namespace Solmeren.Cmis.XmlSerializer.Message {
    public partial class CmisSerializerReader : ICmisXmlReader {
        /// <summary>
        /// Validator supplied at construction; ReadMessage copies it into the static
        /// ObjectId.Validator before each dispatch. No null check is made here, so a null validator
        /// is passed on as is.
        /// </summary>
        private readonly ICmisIdValidator _cmisIdValidator;

        /// <summary>
        /// Convenience overload that chains to the two-argument constructor with
        /// CmisVersion.Cmis11.
        /// </summary>
        public CmisSerializerReader(ICmisIdValidator cmisIdValidator)
            : this(CmisVersion.Cmis11, cmisIdValidator) {
        }
        /// <summary>
        /// Only the validator is kept in a field; the constructor has no other side effect.
        /// </summary>
        public CmisSerializerReader(CmisVersion cmisVersion, ICmisIdValidator cmisIdValidator) {
            _cmisIdValidator = cmisIdValidator;
        }
        /// <summary>
        /// Exposes the constructor-supplied validator to derived readers without letting them
        /// replace it.
        /// </summary>
        protected ICmisIdValidator CmisIdValidator { get { return _cmisIdValidator; } }

        /// <summary>
        /// Namespace of the message elements, returned as the same constant the Read methods pass
        /// to IsStartElement.
        /// </summary>
        protected string LocalNamespace {
            get {
                return CmisConstants.CmisMessageNamespace;
            }
        }

        /// <summary>
        /// Runs a block of reading code so that any failure surfaces as an XmlException positioned
        /// at the reader's current line. Both arguments are required, and a null for either throws
        /// ArgumentNullException before the block runs.
        /// </summary>
        private static void WrapReadExceptionIntoXmlException(XmlReader reader, Action function) {
            if (reader == null) { throw new ArgumentNullException("reader"); }
            if (function == null) { throw new ArgumentNullException("function"); }
            try {
                // The delegate runs synchronously, so the line info taken in the catch blocks is
                // the reader position at the moment of failure.
                function();
            } catch (System.Xml.XmlException) {
                // XmlExceptions pass through untouched. This keeps the original line info,
                // including the exceptions built by CreateXmlExceptionWithCurrentLineInfo inside
                // the block, which are themselves XmlExceptions and so are not wrapped twice.
                throw;
            } catch (Exception exception) {
                // Any other exception, for example a FormatException from
                // ReadElementContentAsBoolean on the text "yes", becomes the inner exception of a
                // new XmlException with the generic serialization message.
                throw CreateXmlExceptionWithCurrentLineInfo(
                    reader,
                    CmisSerializerExceptionMessages.SerializationException,
                    exception);
            }
        }

        /// <summary>
        /// Builds, but does not throw, an XmlException for the given message, so callers write
        /// "throw CreateXmlExceptionWithCurrentLineInfo(...)". innerException defaults to null for
        /// plain validation errors.
        /// </summary>
        protected static XmlException CreateXmlExceptionWithCurrentLineInfo(
            XmlReader reader,
            string message,
            Exception innerException = null) {
            if (reader == null) { throw new ArgumentNullException("reader"); }
            IXmlLineInfo lineInfo = null;
            // Line info is only available when the reader implements IXmlLineInfo. HasLineInfo is
            // not consulted, so a reader that implements the interface but tracks no positions
            // yields line and position 0.
            if (reader is IXmlLineInfo) { lineInfo = (IXmlLineInfo)reader; }
            if (lineInfo != null) {
                return new XmlException(message, innerException, lineInfo.LineNumber, lineInfo.LinePosition);
            } else {
                // Without the interface the exception carries only the message and the inner
                // exception.
                return new XmlException(message, innerException);
            }
        }


        /// <summary>
        /// Entry point that reads one whole message. The reader must sit on, or just before, the
        /// message's root element. The first matching name wins, and the checks run in the order
        /// request then response for each operation. An element not in this list throws an
        /// XmlException naming its local name and namespace.
        /// </summary>
        public virtual IMessage ReadMessage(XmlReader reader) {
            // Assigned on every call and before any id is read, because the reading methods assign
            // element text straight to id types such as RepositoryId. Since the property is
            // static, the reader that last called ReadMessage decides the validator for every
            // instance.
            Solmeren.Cmis.Abstractions.Bindings.ObjectId.Validator = this._cmisIdValidator;
            // Each test is delegated to CanReadFirst with the element name only; the namespace it
            // matches against is decided inside CanReadFirst.
            if (this.CanReadFirst(reader, CmisConstants.Elements.GetRepositories)) {
                return this.ReadGetRepositories(reader);
            }
            if (this.CanReadFirst(reader, CmisConstants.Elements.GetRepositoriesResponse)) {
                return this.ReadGetRepositoriesResponse(reader);
            }
            if (this.CanReadFirst(reader, CmisConstants.Elements.GetRepositoryInfo)) {
                return this.ReadGetRepositoryInfo(reader);
            }
            if (this.CanReadFirst(reader, CmisConstants.Elements.GetRepositoryInfoResponse)) {
                return this.ReadGetRepositoryInfoResponse(reader);
            }
            if (this.CanReadFirst(reader, CmisConstants.Elements.GetTypeChildren)) {
                return this.ReadGetTypeChildren(reader);
            }
            if (this.CanReadFirst(reader, CmisConstants.Elements.GetTypeChildrenResponse)) {
                return this.ReadGetTypeChildrenResponse(reader);
            }
            if (this.CanReadFirst(reader, CmisConstants.Elements.GetTypeDescendants)) {
                return this.ReadGetTypeDescendants(reader);
            }
            if (this.CanReadFirst(reader, CmisConstants.Elements.GetTypeDescendantsResponse)) {
                return this.ReadGetTypeDescendantsResponse(reader);
            }
            if (this.CanReadFirst(reader, CmisConstants.Elements.GetTypeDefinition)) {
                return this.ReadGetTypeDefinition(reader);
            }
            if (this.CanReadFirst(reader, CmisConstants.Elements.GetTypeDefinitionResponse)) {
                return this.ReadGetTypeDefinitionResponse(reader);
            }
            if (this.CanReadFirst(reader, CmisConstants.Elements.CreateType)) {
                return this.ReadCreateType(reader);
            }
            if (this.CanReadFirst(reader, CmisConstants.Elements.CreateTypeResponse)) {
                return this.ReadCreateTypeResponse(reader);
            }
            if (this.CanReadFirst(reader, CmisConstants.Elements.UpdateType)) {
                return this.ReadUpdateType(reader);
            }
            if (this.CanReadFirst(reader, CmisConstants.Elements.UpdateTypeResponse)) {
                return this.ReadUpdateTypeResponse(reader);
            }
            if (this.CanReadFirst(reader, CmisConstants.Elements.DeleteType)) {
                return this.ReadDeleteType(reader);
            }
            if (this.CanReadFirst(reader, CmisConstants.Elements.DeleteTypeResponse)) {
                return this.ReadDeleteTypeResponse(reader);
            }
            if (this.CanReadFirst(reader, CmisConstants.Elements.GetDescendants)) {
                return this.ReadGetDescendants(reader);
            }
            if (this.CanReadFirst(reader, CmisConstants.Elements.GetDescendantsResponse)) {
                return this.ReadGetDescendantsResponse(reader);
            }
            if (this.CanReadFirst(reader, CmisConstants.Elements.GetFolderTree)) {
                return this.ReadGetFolderTree(reader);
            }
            if (this.CanReadFirst(reader, CmisConstants.Elements.GetFolderTreeResponse)) {
                return this.ReadGetFolderTreeResponse(reader);
            }
            if (this.CanReadFirst(reader, CmisConstants.Elements.GetChildren)) {
                return this.ReadGetChildren(reader);
            }
            if (this.CanReadFirst(reader, CmisConstants.Elements.GetChildrenResponse)) {
                return this.ReadGetChildrenResponse(reader);
            }
            if (this.CanReadFirst(reader, CmisConstants.Elements.GetFolderParent)) {
                return this.ReadGetFolderParent(reader);
            }
            if (this.CanReadFirst(reader, CmisConstants.Elements.GetFolderParentResponse)) {
                return this.ReadGetFolderParentResponse(reader);
            }
            if (this.CanReadFirst(reader, CmisConstants.Elements.GetObjectParents)) {
                return this.ReadGetObjectParents(reader);
            }
            if (this.CanReadFirst(reader, CmisConstants.Elements.GetObjectParentsResponse)) {
                return this.ReadGetObjectParentsResponse(reader);
            }
            if (this.CanReadFirst(reader, CmisConstants.Elements.CreateDocument)) {
                return this.ReadCreateDocument(reader);
            }
            if (this.CanReadFirst(reader, CmisConstants.Elements.CreateDocumentResponse)) {
                return this.ReadCreateDocumentResponse(reader);
            }
            if (this.CanReadFirst(reader, CmisConstants.Elements.CreateDocumentFromSource)) {
                return this.ReadCreateDocumentFromSource(reader);
            }
            if (this.CanReadFirst(reader, CmisConstants.Elements.CreateDocumentFromSourceResponse)) {
                return this.ReadCreateDocumentFromSourceResponse(reader);
            }
            if (this.CanReadFirst(reader, CmisConstants.Elements.CreateFolder)) {
                return this.ReadCreateFolder(reader);
            }
            if (this.CanReadFirst(reader, CmisConstants.Elements.CreateFolderResponse)) {
                return this.ReadCreateFolderResponse(reader);
            }
            if (this.CanReadFirst(reader, CmisConstants.Elements.CreateRelationship)) {
                return this.ReadCreateRelationship(reader);
            }
            if (this.CanReadFirst(reader, CmisConstants.Elements.CreateRelationshipResponse)) {
                return this.ReadCreateRelationshipResponse(reader);
            }
            if (this.CanReadFirst(reader, CmisConstants.Elements.CreateItem)) {
                return this.ReadCreateItem(reader);
            }
            if (this.CanReadFirst(reader, CmisConstants.Elements.CreateItemResponse)) {
                return this.ReadCreateItemResponse(reader);
            }
            if (this.CanReadFirst(reader, CmisConstants.Elements.GetAllowableActions)) {
                return this.ReadGetAllowableActions(reader);
            }
            if (this.CanReadFirst(reader, CmisConstants.Elements.GetAllowableActionsResponse)) {
                return this.ReadGetAllowableActionsResponse(reader);
            }
            if (this.CanReadFirst(reader, CmisConstants.Elements.GetProperties)) {
                return this.ReadGetProperties(reader);
            }
            if (this.CanReadFirst(reader, CmisConstants.Elements.GetPropertiesResponse)) {
                return this.ReadGetPropertiesResponse(reader);
            }
            if (this.CanReadFirst(reader, CmisConstants.Elements.GetObject)) {
                return this.ReadGetObject(reader);
            }
            if (this.CanReadFirst(reader, CmisConstants.Elements.GetObjectResponse)) {
                return this.ReadGetObjectResponse(reader);
            }
            if (this.CanReadFirst(reader, CmisConstants.Elements.GetObjectByPath)) {
                return this.ReadGetObjectByPath(reader);
            }
            if (this.CanReadFirst(reader, CmisConstants.Elements.GetObjectByPathResponse)) {
                return this.ReadGetObjectByPathResponse(reader);
            }
            if (this.CanReadFirst(reader, CmisConstants.Elements.GetContentStream)) {
                return this.ReadGetContentStream(reader);
            }
            if (this.CanReadFirst(reader, CmisConstants.Elements.GetContentStreamResponse)) {
                return this.ReadGetContentStreamResponse(reader);
            }
            if (this.CanReadFirst(reader, CmisConstants.Elements.UpdateProperties)) {
                return this.ReadUpdateProperties(reader);
            }
            if (this.CanReadFirst(reader, CmisConstants.Elements.UpdatePropertiesResponse)) {
                return this.ReadUpdatePropertiesResponse(reader);
            }
            if (this.CanReadFirst(reader, CmisConstants.Elements.BulkUpdateProperties)) {
                return this.ReadBulkUpdateProperties(reader);
            }
            if (this.CanReadFirst(reader, CmisConstants.Elements.BulkUpdatePropertiesResponse)) {
                return this.ReadBulkUpdatePropertiesResponse(reader);
            }
            if (this.CanReadFirst(reader, CmisConstants.Elements.MoveObject)) {
                return this.ReadMoveObject(reader);
            }
            if (this.CanReadFirst(reader, CmisConstants.Elements.MoveObjectResponse)) {
                return this.ReadMoveObjectResponse(reader);
            }
            if (this.CanReadFirst(reader, CmisConstants.Elements.DeleteObject)) {
                return this.ReadDeleteObject(reader);
            }
            if (this.CanReadFirst(reader, CmisConstants.Elements.DeleteObjectResponse)) {
                return this.ReadDeleteObjectResponse(reader);
            }
            if (this.CanReadFirst(reader, CmisConstants.Elements.DeleteTree)) {
                return this.ReadDeleteTree(reader);
            }
            if (this.CanReadFirst(reader, CmisConstants.Elements.DeleteTreeResponse)) {
                return this.ReadDeleteTreeResponse(reader);
            }
            if (this.CanReadFirst(reader, CmisConstants.Elements.SetContentStream)) {
                return this.ReadSetContentStream(reader);
            }
            if (this.CanReadFirst(reader, CmisConstants.Elements.SetContentStreamResponse)) {
                return this.ReadSetContentStreamResponse(reader);
            }
            if (this.CanReadFirst(reader, CmisConstants.Elements.DeleteContentStream)) {
                return this.ReadDeleteContentStream(reader);
            }
            if (this.CanReadFirst(reader, CmisConstants.Elements.DeleteContentStreamResponse)) {
                return this.ReadDeleteContentStreamResponse(reader);
            }
            if (this.CanReadFirst(reader, CmisConstants.Elements.AddObjectToFolder)) {
                return this.ReadAddObjectToFolder(reader);
            }
            if (this.CanReadFirst(reader, CmisConstants.Elements.AddObjectToFolderResponse)) {
                return this.ReadAddObjectToFolderResponse(reader);
            }
            if (this.CanReadFirst(reader, CmisConstants.Elements.RemoveObjectFromFolder)) {
                return this.ReadRemoveObjectFromFolder(reader);
            }
            if (this.CanReadFirst(reader, CmisConstants.Elements.RemoveObjectFromFolderResponse)) {
                return this.ReadRemoveObjectFromFolderResponse(reader);
            }
            if (this.CanReadFirst(reader, CmisConstants.Elements.Query)) {
                return this.ReadQuery(reader);
            }
            if (this.CanReadFirst(reader, CmisConstants.Elements.QueryResponse)) {
                return this.ReadQueryResponse(reader);
            }
            if (this.CanReadFirst(reader, CmisConstants.Elements.GetContentChanges)) {
                return this.ReadGetContentChanges(reader);
            }
            if (this.CanReadFirst(reader, CmisConstants.Elements.GetContentChangesResponse)) {
                return this.ReadGetContentChangesResponse(reader);
            }
            if (this.CanReadFirst(reader, CmisConstants.Elements.GetPropertiesOfLatestVersion)) {
                return this.ReadGetPropertiesOfLatestVersion(reader);
            }
            if (this.CanReadFirst(reader, CmisConstants.Elements.GetPropertiesOfLatestVersionResponse)) {
                return this.ReadGetPropertiesOfLatestVersionResponse(reader);
            }
            if (this.CanReadFirst(reader, CmisConstants.Elements.GetObjectOfLatestVersion)) {
                return this.ReadGetObjectOfLatestVersion(reader);
            }
            if (this.CanReadFirst(reader, CmisConstants.Elements.GetObjectOfLatestVersionResponse)) {
                return this.ReadGetObjectOfLatestVersionResponse(reader);
            }
            if (this.CanReadFirst(reader, CmisConstants.Elements.GetAllVersions)) {
                return this.ReadGetAllVersions(reader);
            }
            if (this.CanReadFirst(reader, CmisConstants.Elements.GetAllVersionsResponse)) {
                return this.ReadGetAllVersionsResponse(reader);
            }
            if (this.CanReadFirst(reader, CmisConstants.Elements.GetObjectRelationships)) {
                return this.ReadGetObjectRelationships(reader);
            }
            if (this.CanReadFirst(reader, CmisConstants.Elements.GetObjectRelationshipsResponse)) {
                return this.ReadGetObjectRelationshipsResponse(reader);
            }
            // The ACL operations use element names spelled GetACL and ApplyACL, while the methods
            // are spelled ReadGetAcl and ReadApplyAcl.
            if (this.CanReadFirst(reader, CmisConstants.Elements.GetACL)) {
                return this.ReadGetAcl(reader);
            }
            if (this.CanReadFirst(reader, CmisConstants.Elements.GetACLResponse)) {
                return this.ReadGetAclResponse(reader);
            }
            if (this.CanReadFirst(reader, CmisConstants.Elements.ApplyACL)) {
                return this.ReadApplyAcl(reader);
            }
            if (this.CanReadFirst(reader, CmisConstants.Elements.ApplyACLResponse)) {
                return this.ReadApplyAclResponse(reader);
            }
            if (this.CanReadFirst(reader, CmisConstants.Elements.AppendContentStream)) {
                return this.ReadAppendContentStream(reader);
            }
            if (this.CanReadFirst(reader, CmisConstants.Elements.AppendContentStreamResponse)) {
                return this.ReadAppendContentStreamResponse(reader);
            }
            if (this.CanReadFirst(reader, CmisConstants.Elements.GetRenditions)) {
                return this.ReadGetRenditions(reader);
            }
            if (this.CanReadFirst(reader, CmisConstants.Elements.GetRenditionsResponse)) {
                return this.ReadGetRenditionsResponse(reader);
            }
            if (this.CanReadFirst(reader, CmisConstants.Elements.CreatePolicy)) {
                return this.ReadCreatePolicy(reader);
            }
            if (this.CanReadFirst(reader, CmisConstants.Elements.CreatePolicyResponse)) {
                return this.ReadCreatePolicyResponse(reader);
            }
            if (this.CanReadFirst(reader, CmisConstants.Elements.ApplyPolicy)) {
                return this.ReadApplyPolicy(reader);
            }
            if (this.CanReadFirst(reader, CmisConstants.Elements.ApplyPolicyResponse)) {
                return this.ReadApplyPolicyResponse(reader);
            }
            if (this.CanReadFirst(reader, CmisConstants.Elements.RemovePolicy)) {
                return this.ReadRemovePolicy(reader);
            }
            if (this.CanReadFirst(reader, CmisConstants.Elements.RemovePolicyResponse)) {
                return this.ReadRemovePolicyResponse(reader);
            }
            if (this.CanReadFirst(reader, CmisConstants.Elements.GetAppliedPolicies)) {
                return this.ReadGetAppliedPolicies(reader);
            }
            if (this.CanReadFirst(reader, CmisConstants.Elements.GetAppliedPoliciesResponse)) {
                return this.ReadGetAppliedPoliciesResponse(reader);
            }
            if (this.CanReadFirst(reader, CmisConstants.Elements.CheckOut)) {
                return this.ReadCheckOut(reader);
            }
            if (this.CanReadFirst(reader, CmisConstants.Elements.CheckOutResponse)) {
                return this.ReadCheckOutResponse(reader);
            }
            if (this.CanReadFirst(reader, CmisConstants.Elements.CancelCheckOut)) {
                return this.ReadCancelCheckOut(reader);
            }
            if (this.CanReadFirst(reader, CmisConstants.Elements.CancelCheckOutResponse)) {
                return this.ReadCancelCheckOutResponse(reader);
            }
            if (this.CanReadFirst(reader, CmisConstants.Elements.CheckIn)) {
                return this.ReadCheckIn(reader);
            }
            if (this.CanReadFirst(reader, CmisConstants.Elements.CheckInResponse)) {
                return this.ReadCheckInResponse(reader);
            }
            if (this.CanReadFirst(reader, CmisConstants.Elements.GetCheckedOutDocs)) {
                return this.ReadGetCheckedOutDocs(reader);
            }
            if (this.CanReadFirst(reader, CmisConstants.Elements.GetCheckedOutDocsResponse)) {
                return this.ReadGetCheckedOutDocsResponse(reader);
            }

            // Reached only when none of the names above match. The null checks in the format
            // arguments keep the message text itself from failing, while
            // CreateXmlExceptionWithCurrentLineInfo still requires a non-null reader.
            throw
                CreateXmlExceptionWithCurrentLineInfo(
                reader,
                string.Format(CmisSerializerExceptionMessages.UnexpectedElement0FromNamespace1,
                        reader != null ? reader.LocalName : (string)null,
                        reader != null ? reader.NamespaceURI : (string)null));
        }
        /// <summary>
        /// Reports whether ReadMessage would find a handler for the current element, without
        /// consuming input and without touching ObjectId.Validator. When a message type is added,
        /// it has to be added both here and in ReadMessage, or the two will disagree.
        /// </summary>
        public virtual bool CanRead(XmlReader reader) {
            // Unlike ReadMessage, a null reader is rejected before any name test.
            if (reader == null) { throw new ArgumentNullException("reader"); }
            // Same names as in ReadMessage, joined with short-circuit OR, so the first match stops
            // the evaluation.
            return CanReadFirst(reader, CmisConstants.Elements.GetRepositories) || CanReadFirst(reader, CmisConstants.Elements.GetRepositoriesResponse) || CanReadFirst(reader, CmisConstants.Elements.GetRepositoryInfo) || CanReadFirst(reader, CmisConstants.Elements.GetRepositoryInfoResponse) || CanReadFirst(reader, CmisConstants.Elements.GetTypeChildren) || CanReadFirst(reader, CmisConstants.Elements.GetTypeChildrenResponse) || CanReadFirst(reader, CmisConstants.Elements.GetTypeDescendants) || CanReadFirst(reader, CmisConstants.Elements.GetTypeDescendantsResponse) || CanReadFirst(reader, CmisConstants.Elements.GetTypeDefinition) || CanReadFirst(reader, CmisConstants.Elements.GetTypeDefinitionResponse) || CanReadFirst(reader, CmisConstants.Elements.CreateType) || CanReadFirst(reader, CmisConstants.Elements.CreateTypeResponse) || CanReadFirst(reader, CmisConstants.Elements.UpdateType) || CanReadFirst(reader, CmisConstants.Elements.UpdateTypeResponse) || CanReadFirst(reader, CmisConstants.Elements.DeleteType) || CanReadFirst(reader, CmisConstants.Elements.DeleteTypeResponse) || CanReadFirst(reader, CmisConstants.Elements.GetDescendants) || CanReadFirst(reader, CmisConstants.Elements.GetDescendantsResponse) || CanReadFirst(reader, CmisConstants.Elements.GetFolderTree) || CanReadFirst(reader, CmisConstants.Elements.GetFolderTreeResponse) || CanReadFirst(reader, CmisConstants.Elements.GetChildren) || CanReadFirst(reader, CmisConstants.Elements.GetChildrenResponse) || CanReadFirst(reader, CmisConstants.Elements.GetFolderParent) || CanReadFirst(reader, CmisConstants.Elements.GetFolderParentResponse) || CanReadFirst(reader, CmisConstants.Elements.GetObjectParents) || CanReadFirst(reader, CmisConstants.Elements.GetObjectParentsResponse) || CanReadFirst(reader, CmisConstants.Elements.CreateDocument) || CanReadFirst(reader, CmisConstants.Elements.CreateDocumentResponse) || CanReadFirst(reader, CmisConstants.Elements.CreateDocumentFromSource) || CanReadFirst(reader, CmisConstants.Elements.CreateDocumentFromSourceResponse) || CanReadFirst(reader, CmisConstants.Elements.CreateFolder) || CanReadFirst(reader, CmisConstants.Elements.CreateFolderResponse) || CanReadFirst(reader, CmisConstants.Elements.CreateRelationship) || CanReadFirst(reader, CmisConstants.Elements.CreateRelationshipResponse) || CanReadFirst(reader, CmisConstants.Elements.CreateItem) || CanReadFirst(reader, CmisConstants.Elements.CreateItemResponse) || CanReadFirst(reader, CmisConstants.Elements.GetAllowableActions) || CanReadFirst(reader, CmisConstants.Elements.GetAllowableActionsResponse) || CanReadFirst(reader, CmisConstants.Elements.GetProperties) || CanReadFirst(reader, CmisConstants.Elements.GetPropertiesResponse) || CanReadFirst(reader, CmisConstants.Elements.GetObject) || CanReadFirst(reader, CmisConstants.Elements.GetObjectResponse) || CanReadFirst(reader, CmisConstants.Elements.GetObjectByPath) || CanReadFirst(reader, CmisConstants.Elements.GetObjectByPathResponse) || CanReadFirst(reader, CmisConstants.Elements.GetContentStream) || CanReadFirst(reader, CmisConstants.Elements.GetContentStreamResponse) || CanReadFirst(reader, CmisConstants.Elements.UpdateProperties) || CanReadFirst(reader, CmisConstants.Elements.UpdatePropertiesResponse) || CanReadFirst(reader, CmisConstants.Elements.BulkUpdateProperties) || CanReadFirst(reader, CmisConstants.Elements.BulkUpdatePropertiesResponse) || CanReadFirst(reader, CmisConstants.Elements.MoveObject) || CanReadFirst(reader, CmisConstants.Elements.MoveObjectResponse) || CanReadFirst(reader, CmisConstants.Elements.DeleteObject) || CanReadFirst(reader, CmisConstants.Elements.DeleteObjectResponse) || CanReadFirst(reader, CmisConstants.Elements.DeleteTree) || CanReadFirst(reader, CmisConstants.Elements.DeleteTreeResponse) || CanReadFirst(reader, CmisConstants.Elements.SetContentStream) || CanReadFirst(reader, CmisConstants.Elements.SetContentStreamResponse) || CanReadFirst(reader, CmisConstants.Elements.DeleteContentStream) || CanReadFirst(reader, CmisConstants.Elements.DeleteContentStreamResponse) || CanReadFirst(reader, CmisConstants.Elements.AddObjectToFolder) || CanReadFirst(reader, CmisConstants.Elements.AddObjectToFolderResponse) || CanReadFirst(reader, CmisConstants.Elements.RemoveObjectFromFolder) || CanReadFirst(reader, CmisConstants.Elements.RemoveObjectFromFolderResponse) || CanReadFirst(reader, CmisConstants.Elements.Query) || CanReadFirst(reader, CmisConstants.Elements.QueryResponse) || CanReadFirst(reader, CmisConstants.Elements.GetContentChanges) || CanReadFirst(reader, CmisConstants.Elements.GetContentChangesResponse) || CanReadFirst(reader, CmisConstants.Elements.GetPropertiesOfLatestVersion) || CanReadFirst(reader, CmisConstants.Elements.GetPropertiesOfLatestVersionResponse) || CanReadFirst(reader, CmisConstants.Elements.GetObjectOfLatestVersion) || CanReadFirst(reader, CmisConstants.Elements.GetObjectOfLatestVersionResponse) || CanReadFirst(reader, CmisConstants.Elements.GetAllVersions) || CanReadFirst(reader, CmisConstants.Elements.GetAllVersionsResponse) || CanReadFirst(reader, CmisConstants.Elements.GetObjectRelationships) || CanReadFirst(reader, CmisConstants.Elements.GetObjectRelationshipsResponse) || CanReadFirst(reader, CmisConstants.Elements.GetACL) || CanReadFirst(reader, CmisConstants.Elements.GetACLResponse) || CanReadFirst(reader, CmisConstants.Elements.ApplyACL) || CanReadFirst(reader, CmisConstants.Elements.ApplyACLResponse) || CanReadFirst(reader, CmisConstants.Elements.AppendContentStream) || CanReadFirst(reader, CmisConstants.Elements.AppendContentStreamResponse) || CanReadFirst(reader, CmisConstants.Elements.GetRenditions) || CanReadFirst(reader, CmisConstants.Elements.GetRenditionsResponse) || CanReadFirst(reader, CmisConstants.Elements.CreatePolicy) || CanReadFirst(reader, CmisConstants.Elements.CreatePolicyResponse) || CanReadFirst(reader, CmisConstants.Elements.ApplyPolicy) || CanReadFirst(reader, CmisConstants.Elements.ApplyPolicyResponse) || CanReadFirst(reader, CmisConstants.Elements.RemovePolicy) || CanReadFirst(reader, CmisConstants.Elements.RemovePolicyResponse) || CanReadFirst(reader, CmisConstants.Elements.GetAppliedPolicies) || CanReadFirst(reader, CmisConstants.Elements.GetAppliedPoliciesResponse) || CanReadFirst(reader, CmisConstants.Elements.CheckOut) || CanReadFirst(reader, CmisConstants.Elements.CheckOutResponse) || CanReadFirst(reader, CmisConstants.Elements.CancelCheckOut) || CanReadFirst(reader, CmisConstants.Elements.CancelCheckOutResponse) || CanReadFirst(reader, CmisConstants.Elements.CheckIn) || CanReadFirst(reader, CmisConstants.Elements.CheckInResponse) || CanReadFirst(reader, CmisConstants.Elements.GetCheckedOutDocs) || CanReadFirst(reader, CmisConstants.Elements.GetCheckedOutDocsResponse);
        }

        #region Xml Reading utility functions
        /// <summary>
        /// Returns true only when the reader is on the named start element and that element is not
        /// marked xsi:nil. A nil element is skipped entirely, so the caller leaves its optional
        /// value null and moves on to the next sibling.
        /// </summary>
        protected bool IsStartElementWithoutNill(XmlReader reader, string elementName, string elementNamespace) {
            if (reader == null) { throw new ArgumentNullException("reader"); }
            var startElementWithoutNill = false;
            // IsStartElement first moves past whitespace and comments to content. A different
            // element name returns false and leaves the reader on that element for the next check.
            if (reader.IsStartElement(elementName, elementNamespace)) {
                // The attribute is looked up by local name and the XML Schema instance namespace,
                // so any prefix bound to that namespace is accepted.
                var nilValue = reader.GetAttribute("nil", "http://www.w3.org/2001/XMLSchema-instance");
                // Ordinal comparison against the two lexical forms of xsd:boolean true. For
                // example, nil="true" and nil="1" count as nil, while nil="false", nil="TRUE" or a
                // missing attribute do not.
                if (string.Equals("true", nilValue, StringComparison.Ordinal) || string.Equals("1", nilValue, StringComparison.Ordinal)) {
                    // Skip consumes the nil element including any content, which keeps the reader
                    // aligned for the caller's next IsStartElement test.
                    reader.Skip();
                } else {
                    startElementWithoutNill = true;
                }
            }
            return startElementWithoutNill;
        }
        #endregion

        #region Reading of Messages
        /// <summary>
        /// Reads an addObjectToFolder request. The children must appear in the order repositoryId,
        /// objectId, folderId, an optional allVersions, then the extension. A missing required
        /// element throws an XmlException at the reader's position.
        /// </summary>
        protected virtual AddObjectToFolderRequest ReadAddObjectToFolder(XmlReader reader) {
            if (reader == null) { throw new ArgumentNullException("reader"); }
            // The root check happens before any state changes, so a wrong element leaves the
            // reader where it was.
            if (!reader.IsStartElement(CmisConstants.Elements.AddObjectToFolder, CmisConstants.CmisMessageNamespace)) {
                throw CreateXmlExceptionWithCurrentLineInfo(reader,
                    string.Format(
                    CmisSerializerExceptionMessages.Element0FromNamespace1Expected,
                        CmisConstants.Elements.AddObjectToFolder,
                        CmisConstants.CmisMessageNamespace));
            }
            RepositoryId repositoryId = null;
            DocumentId documentId = null;
            FolderId folderId = null;
            bool? allVersions = null;
            IDictionary<string, object> extension = null;
            // Steps inside the request element. Note that this call and the repositoryId check run
            // outside the wrapper below, so errors from them are not rewrapped.
            reader.ReadStartElement();
            if (!reader.IsStartElement(CmisConstants.Elements.RepositoryId, CmisConstants.CmisMessageNamespace)) {
                throw CreateXmlExceptionWithCurrentLineInfo(reader,
                    string.Format(
                    CmisSerializerExceptionMessages.Element0FromNamespace1Expected,
                        CmisConstants.Elements.RepositoryId,
                        CmisConstants.CmisMessageNamespace));
            }
            WrapReadExceptionIntoXmlException(reader, () => {
                // ReadElementContentAsString reads the text and moves past the end tag. The string
                // is then stored in the typed id variable.
                repositoryId = reader.ReadElementContentAsString();
                if (!reader.IsStartElement(CmisConstants.Elements.ObjectId, CmisConstants.CmisMessageNamespace)) {
                    throw CreateXmlExceptionWithCurrentLineInfo(reader,
                        string.Format(
                        CmisSerializerExceptionMessages.Element0FromNamespace1Expected,
                            CmisConstants.Elements.ObjectId,
                            CmisConstants.CmisMessageNamespace));
                }
                // The objectId element's text is stored as a DocumentId, because this request
                // moves a document into a folder.
                documentId = reader.ReadElementContentAsString();
                if (!reader.IsStartElement(CmisConstants.Elements.FolderId, CmisConstants.CmisMessageNamespace)) {
                    throw CreateXmlExceptionWithCurrentLineInfo(reader,
                        string.Format(
                        CmisSerializerExceptionMessages.Element0FromNamespace1Expected,
                            CmisConstants.Elements.FolderId,
                            CmisConstants.CmisMessageNamespace));
                }
                folderId = reader.ReadElementContentAsString();
                // allVersions is optional and may be nil. In both cases allVersions stays null and
                // the constructor receives null rather than false.
                if (IsStartElementWithoutNill(reader, CmisConstants.Elements.AllVersions, CmisConstants.CmisMessageNamespace)) {
                    allVersions = reader.ReadElementContentAsBoolean();
                }
                // Reads whatever follows the fixed children, up to the closing tag of the request.
                extension = this.ReadExtension(reader);
            });
            // Consumes the closing request tag, which fails if unread children are left after the
            // extension.
            reader.ReadEndElement();
            return new AddObjectToFolderRequest(repositoryId, documentId, folderId, allVersions, extension);
        }
        /// <summary>
        /// Reads an addObjectToFolderResponse, whose only possible content is the extension. An
        /// empty element yields a response with a null extension.
        /// </summary>
        protected virtual AddObjectToFolderResponse ReadAddObjectToFolderResponse(XmlReader reader) {
            if (reader == null) { throw new ArgumentNullException("reader"); }
            if (!reader.IsStartElement(CmisConstants.Elements.AddObjectToFolderResponse, CmisConstants.CmisMessageNamespace)) {
                throw CreateXmlExceptionWithCurrentLineInfo(reader,
                    string.Format(
                    CmisSerializerExceptionMessages.Element0FromNamespace1Expected,
                        CmisConstants.Elements.AddObjectToFolderResponse,
                        CmisConstants.CmisMessageNamespace));
            }
            // IsEmptyElement has to be read before ReadStartElement. For
            // <addObjectToFolderResponse/>, ReadStartElement consumes the whole element and no end
            // tag follows, so the later ReadEndElement would fail.
            var empty = reader.IsEmptyElement;
            reader.ReadStartElement();
            IDictionary<string, object> extension = null;
            if (!empty) {
                WrapReadExceptionIntoXmlException(reader, () => {
                    extension = this.ReadExtension(reader);
                });
                // Only a non-empty element has a closing tag to consume.
                reader.ReadEndElement();
            }
            return new AddObjectToFolderResponse(extension);
        }
        /// <summary>
        /// Reads an applyACL request. repositoryId and objectId are required and come first.
        /// addACEs, removeACEs and ACLPropagation are each optional and nil-tolerant and must keep
        /// that order, followed by the extension.
        /// </summary>
        protected virtual ApplyAclRequest ReadApplyAcl(XmlReader reader) {
            if (reader == null) { throw new ArgumentNullException("reader"); }
            if (!reader.IsStartElement(CmisConstants.Elements.ApplyACL, CmisConstants.CmisMessageNamespace)) {
                throw CreateXmlExceptionWithCurrentLineInfo(reader,
                    string.Format(
                    CmisSerializerExceptionMessages.Element0FromNamespace1Expected,
                        CmisConstants.Elements.ApplyACL,
                        CmisConstants.CmisMessageNamespace));
            }
            // Every optional value starts as null, so an absent or nil element shows up as null in
            // the request rather than as an empty ACL or a default propagation.
            AclPropagation? aclPropagation = null;
            RepositoryId repositoryId = null;
            ObjectId objectId = null;
            IAcl addacl = null;
            IAcl removeACEs = null;
            IDictionary<string, object> extension = null;
            // Here, unlike in ReadAddObjectToFolder, the step into the element and the end-tag
            // read are inside the wrapper, so any non-XML failure in the whole body is reported
            // with line info.
            WrapReadExceptionIntoXmlException(reader, () => {
                reader.ReadStartElement();
                if (!reader.IsStartElement(CmisConstants.Elements.RepositoryId, CmisConstants.CmisMessageNamespace)) {
                    throw CreateXmlExceptionWithCurrentLineInfo(reader,
                        string.Format(
                        CmisSerializerExceptionMessages.Element0FromNamespace1Expected,
                            CmisConstants.Elements.RepositoryId,
                            CmisConstants.CmisMessageNamespace));
                }

                repositoryId = reader.ReadElementContentAsString();
                if (!reader.IsStartElement(CmisConstants.Elements.ObjectId, CmisConstants.CmisMessageNamespace)) {
                    throw CreateXmlExceptionWithCurrentLineInfo(reader,
                        string.Format(
                        CmisSerializerExceptionMessages.Element0FromNamespace1Expected,
                            CmisConstants.Elements.ObjectId,
                            CmisConstants.CmisMessageNamespace));
                }

                objectId = reader.ReadElementContentAsString();
                // Each optional test only looks at the current element. If removeACEs came before
                // addACEs, the addACEs test would fail, and the element would be read as the
                // remove list, leaving addACEs unmatched.
                if (IsStartElementWithoutNill(reader, CmisConstants.Elements.AddACEs, CmisConstants.CmisMessageNamespace)) {
                    // The ACL reader is given the element name and namespace so it can read the
                    // list in place.
                    addacl = ReadCmisAccessControlListType(reader, CmisConstants.Elements.AddACEs, CmisConstants.CmisMessageNamespace);
                }

                if (IsStartElementWithoutNill(reader, CmisConstants.Elements.RemoveACEs, CmisConstants.CmisMessageNamespace)) {
                    removeACEs = ReadCmisAccessControlListType(reader, CmisConstants.Elements.RemoveACEs, CmisConstants.CmisMessageNamespace);
                }

                // Propagation is parsed into the enum by a dedicated reader, so values outside the
                // enum are handled there rather than here.
                if (IsStartElementWithoutNill(reader, CmisConstants.Elements.ACLPropagation, CmisConstants.CmisMessageNamespace)) {
                    aclPropagation = ReadRepositoryAclPropagationEnum(reader, CmisConstants.Elements.ACLPropagation, CmisConstants.CmisMessageNamespace);
                }
                extension = ReadExtension(reader);
                // Closes the applyACL element after the extension, so the reader ends just past
                // the request.
                reader.ReadEndElement();
            });
            // The constructor takes the add and remove lists before the propagation, which differs
            // from the element order in the XML.
            return new ApplyAclRequest(repositoryId, objectId, addacl, removeACEs, aclPropagation, extension);
        }

        /// <summary>
        /// Reads an applyACLResponse. It requires the ACL element first, then accepts an optional
        /// exact flag, then any remaining content as the extension, and finally returns the ACEs of
        /// the ACL that was read.
        /// </summary>
        protected virtual ApplyAclResponse ReadApplyAclResponse(XmlReader reader) {
            if (reader == null) { throw new ArgumentNullException("reader"); }
            if (!reader.IsStartElement(CmisConstants.Elements.ApplyACLResponse, CmisConstants.CmisMessageNamespace)) {
                throw CreateXmlExceptionWithCurrentLineInfo(reader,
                    string.Format(
                    CmisSerializerExceptionMessages.Element0FromNamespace1Expected,
                        CmisConstants.Elements.ApplyACLResponse,
                        CmisConstants.CmisMessageNamespace));
            }
            // isExact stays null when the exact element is absent, so "not reported" can be told
            // apart from false.
            IAcl acl = null;
            bool? isExact = null;
            IDictionary<string, object> extension = null;
            WrapReadExceptionIntoXmlException(reader, () => {
                reader.ReadStartElement();
                // The ACL element is mandatory in this response. Without it, an XmlException is
                // thrown before any ACL parsing.
                if (!reader.IsStartElement(CmisConstants.Elements.AclBig, CmisConstants.CmisMessageNamespace)) {
                    throw CreateXmlExceptionWithCurrentLineInfo(reader,
                        string.Format(
                        CmisSerializerExceptionMessages.Element0FromNamespace1Expected,
                            CmisConstants.Elements.AclBig,
                            CmisConstants.CmisMessageNamespace));
                }
                // Steps inside the ACL element before handing over to the ACL reader, which is
                // still passed the AclBig name and the message namespace.
                reader.ReadStartElement();
                acl = ReadCmisAccessControlListType(reader, CmisConstants.Elements.AclBig, CmisConstants.CmisMessageNamespace);
                // The exact flag is tested with plain IsStartElement, not
                // IsStartElementWithoutNill, so its text is read as a boolean whenever the element
                // is present.
                if (reader.IsStartElement(CmisConstants.Elements.Exact, CmisConstants.CmisMessageNamespace)) {
                    isExact = reader.ReadElementContentAsBoolean();
                }
                // Remaining content goes through ReadAny here, whereas the request readers use
                // ReadExtension.
                extension = ReadAny(reader);

                // Two end tags are consumed in turn, the ACL element's and then the response
                // element's. The exact flag and the extension are therefore read while still
                // inside the ACL element.
                reader.ReadEndElement();
                reader.ReadEndElement();
            });
            // Only the ACE collection of the parsed ACL is passed on, not the ACL object itself.
            return new ApplyAclResponse(acl.Aces, isExact, extension);
        }
        #endregion
    }
}
