/*
 * Serializes CMIS messaging requests and responses for bulk property updates and for creating and
 * deleting documents, folders, items, relationships, types and content streams into XML through an
 * XmlWriter. Each writer method checks its two arguments, opens a root element with the message
 * prefix and namespace, writes child elements in a fixed order, and skips optional members that
 * are null. Nested structures go to shared helpers such as WriteProperties, WritePolicies,
 * WriteContentStream, WriteType and WriteCmisAccessControlEntryType. Nearly every method then
 * writes the message-level extension element and closes the root. The only state the methods share
 * is the position of the XmlWriter, so each WriteStartElement is matched by a WriteEndElement in
 * the same method.
 */
using System;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using Solmeren.Cmis.Abstractions;
using Solmeren.Cmis.Abstractions.Bindings;
using Solmeren.Cmis.Abstractions.Bindings.Messaging;

namespace Solmeren.Cmis.XmlSerializer.Message
{
    /// <summary>
    /// Represents the CMIS 1.1 serializer.
    /// </summary>
    public partial class CmisSerializerWriter : ICmisXmlWriter
    {
        /// <summary>
        /// Writes the bulk update properties.
        /// </summary>
        /// <param name="writer">The CMIS data XML writer.</param>
        /// <param name="data">The <see cref="BulkUpdatePropertiesRequest"/>.</param>
        protected virtual void WriteBulkUpdateProperties(XmlWriter writer, BulkUpdatePropertiesRequest data)
        {
            // Both arguments are checked before anything is emitted, so a null writer or data
            // throws ArgumentNullException and leaves the output untouched; every method below
            // repeats this guard.
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            // The root and the repositoryId child use the message prefix and namespace, and
            // RepositoryId is written without a null check.
            writer.WriteStartElement(CmisConstants.PrefixMess, CmisConstants.Elements.BulkUpdateProperties, CmisConstants.CmisMessageNamespace);
            writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.RepositoryId, CmisConstants.CmisMessageNamespace, data.RepositoryId);

            // This wrapper stays open across the object id, properties, secondary type ids and
            // data-level extensions, and the first of the two closing WriteEndElement calls below
            // closes it.
            writer.WriteStartElement(CmisConstants.PrefixMess, CmisConstants.Elements.BulkUpdateData, CmisConstants.CmisMessageNamespace);

            // A missing BulkUpdateData is a broken member, not a null argument, so it raises
            // InvalidOperationException; the message is built by formatting Element0CannotBeNull
            // with the literal element name.
            if (data.BulkUpdateData == null)
            {
                throw new InvalidOperationException(string.Format(CmisSerializerExceptionMessages.Element0CannotBeNull, "BulkUpdateData"));
            }

            // Children inside the wrapper use the core prefix and namespace, not the message
            // namespace used for repositoryId, so the object id and change token element lands in
            // the core namespace.
            this.WriteObjectIdChangeToken(writer, data.BulkUpdateData.ObjectIdAndChangeToken, CmisConstants.PrefixCore, CmisConstants.Elements.ObjectIdAndChangeToken, CmisConstants.CmisCoreNamespace);

            // Properties are written only when the list has at least one entry. A null list and an
            // empty list both produce no properties element, which differs from the create methods
            // that call WriteProperties without this check.
            if (data.BulkUpdateData.Properties != null && data.BulkUpdateData.Properties.Any())
            {
                this.WriteProperties(writer, data.BulkUpdateData.Properties, CmisConstants.PrefixCore, CmisConstants.CmisCoreNamespace);
            }

            // Each id becomes its own repeated element rather than one element holding a list: two
            // ids give two AddSecondaryTypeIds siblings, while a null or empty collection gives
            // none.
            if (data.BulkUpdateData.AddSecondaryTypeIds != null)
            {
                foreach (string item in data.BulkUpdateData.AddSecondaryTypeIds)
                {
                    writer.WriteElementString(CmisConstants.PrefixCore, CmisConstants.Elements.AddSecondaryTypeIds, CmisConstants.CmisCoreNamespace, item);
                }
            }

            // The remove elements always follow every add element, because this loop runs after
            // the add loop finishes.
            if (data.BulkUpdateData.RemoveSecondaryTypeIds != null)
            {
                foreach (string item in data.BulkUpdateData.RemoveSecondaryTypeIds)
                {
                    writer.WriteElementString(CmisConstants.PrefixCore, CmisConstants.Elements.RemoveSecondaryTypeIds, CmisConstants.CmisCoreNamespace, item);
                }
            }

            // These extensions belong to the bulk update data, so they must be written before the
            // wrapper is closed. Writing them later would make them children of the root instead.
            this.WriteAny(writer, data.BulkUpdateData.Extensions);

            // Closes the bulkUpdateData wrapper opened above. Unlike the request-level extensions
            // that follow, no further core-namespace children may be written after this point.
            writer.WriteEndElement();

            // Request-level extensions sit after the wrapper as a direct child of the root, in the
            // message namespace.
            this.WriteExtension(writer, data.Extensions, CmisConstants.PrefixMess, CmisConstants.CmisMessageNamespace, true);

            // Closes the root element, which balances the first WriteStartElement of this method.
            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes the bulk update properties response.
        /// </summary>
        /// <param name="writer">The CMIS XML writer.</param>
        /// <param name="data">The <see cref="BulkUpdatePropertiesResponse"/>.</param>
        protected virtual void WriteBulkUpdatePropertiesResponse(XmlWriter writer, BulkUpdatePropertiesResponse data)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            // The response root contains only the object id and change token element and the
            // extension element.
            writer.WriteStartElement(CmisConstants.PrefixMess, CmisConstants.Elements.BulkUpdatePropertiesResponse, CmisConstants.CmisMessageNamespace);

            // The response object itself is passed as the value for the object id and change
            // token. Unlike the request, the element is written with the message prefix and
            // namespace instead of the core ones.
            this.WriteObjectIdChangeToken(writer, data, CmisConstants.PrefixMess, CmisConstants.Elements.ObjectIdAndChangeToken, CmisConstants.CmisMessageNamespace);

            this.WriteExtension(writer, data.Extensions, CmisConstants.PrefixMess, CmisConstants.CmisMessageNamespace, true);

            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes the CMIS access control entry type.
        /// </summary>
        /// <param name="writer">The CMIS XML writer.</param>
        /// <param name="data">The <see cref="IAcl"/>.</param>
        /// <param name="localName">The local name.</param>
        /// <param name="localNamespace">The local namespace.</param>
        /// <param name="localPrefix">The local prefix.</param>
        protected virtual void WriteCmisAccessControlEntryType(XmlWriter writer, IAcl data, string localName, string localNamespace, string localPrefix)
        {
            // Same guard as above: a null writer or ACL throws before the wrapper element is
            // started.
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            // The wrapper's name, namespace and prefix come from the caller. Note the parameter
            // order name, namespace, prefix, which differs from the prefix-first order of the
            // other helpers, so callers must pass AddACEs or RemoveACEs, then the message
            // namespace, then the message prefix.
            writer.WriteStartElement(localPrefix, localName, localNamespace);

            // A null Aces collection still yields the wrapper element, holding only the ACL
            // extensions, and a null entry inside the collection is skipped without writing
            // anything for it.
            if (data.Aces != null)
            {
                foreach (var item in data.Aces)
                {
                    if (item != null)
                    {
                        // Each entry gets its own wrapper, named by Elements.Permission in the
                        // core namespace. Inside it the principal, the permission strings, the
                        // direct flag and the entry extensions follow in that order.
                        writer.WriteStartElement(CmisConstants.PrefixCore, CmisConstants.Elements.Permission, CmisConstants.CmisCoreNamespace);
                        
                        // The principal is a nested element that holds the principal id followed
                        // by the principal's own extensions. It is closed before any permission is
                        // written.
                        writer.WriteStartElement(CmisConstants.PrefixCore, CmisConstants.Elements.Principal, CmisConstants.CmisCoreNamespace);
                        writer.WriteElementString(CmisConstants.PrefixCore, CmisConstants.Elements.PrincipalId, CmisConstants.CmisCoreNamespace, item.Principal.PrincipalId);
                        this.WriteAny(writer, item.Principal.Extensions);
                        writer.WriteEndElement();

                        // Every permission string becomes a separate element inside the entry, so
                        // an entry with two permissions writes two sibling elements. A null list
                        // writes none.
                        if (item.Permissions != null)
                        {
                            foreach (var p in item.Permissions)
                            {
                                writer.WriteElementString(CmisConstants.PrefixCore, CmisConstants.Elements.Permission, CmisConstants.CmisCoreNamespace, p);
                            }
                        }

                        // XmlConvert.ToString writes the boolean in XML Schema form as lowercase
                        // "true" or "false", whereas bool.ToString would give "True" or "False".
                        writer.WriteElementString(CmisConstants.PrefixCore, CmisConstants.Elements.Direct, CmisConstants.CmisCoreNamespace, XmlConvert.ToString(item.IsDirect));
                        // Entry-level extensions come after the direct flag and before the entry
                        // wrapper is closed.
                        this.WriteAny(writer, item.Extensions);

                        // Closes the per-entry wrapper opened at the top of the loop body, which
                        // keeps the start and end calls balanced for every non-null entry.
                        writer.WriteEndElement();
                    }
                }
            }

            // ACL-level extensions follow all entries, so they are the last child of the wrapper.
            this.WriteAny(writer, data.Extensions);            

            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes the create document.
        /// </summary>
        /// <param name="writer">The CMIS XML writer.</param>
        /// <param name="data">The <see cref="CreateDocumentRequest"/>.</param>
        protected virtual void WriteCreateDocument(XmlWriter writer, CreateDocumentRequest data)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            // The root createDocument element. The call order below fixes the child order:
            // repositoryId, properties, folderId, contentStream, versioningState, policies,
            // addACEs, removeACEs, extension.
            writer.WriteStartElement(CmisConstants.PrefixMess, CmisConstants.Elements.CreateDocument, CmisConstants.CmisMessageNamespace);

            writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.RepositoryId, CmisConstants.CmisMessageNamespace, data.RepositoryId);

            // Properties are passed without a null or empty check, so what a null Properties
            // produces depends entirely on WriteProperties.
            this.WriteProperties(writer, data.Properties, CmisConstants.PrefixMess, CmisConstants.CmisMessageNamespace);

            // FolderId is optional. Null omits the element, but an empty string is not null, so it
            // still writes an empty folderId element.
            if (data.FolderId != null)
            {
                writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.FolderId, CmisConstants.CmisMessageNamespace, data.FolderId);
            }

            // The content stream is written only when present. Only the element name is passed, so
            // the helper picks the prefix and namespace itself.
            if (data.ContentStream != null)
            {
                this.WriteContentStream(writer, data.ContentStream, CmisConstants.Elements.ContentStream);
            }

            // VersioningState is nullable, and the check makes the .Value access below safe. When
            // it is null, the element is omitted.
            if (data.VersioningState != null)
            {
                this.WriteDocumentVersioningStateEnum(writer, data.VersioningState.Value, CmisConstants.Elements.VersioningState);
            }

            // Policies are skipped when null, and the list is written with the message prefix and
            // namespace.
            if (data.Policies != null)
            {
                this.WritePolicies(writer, data.Policies, CmisConstants.PrefixMess, CmisConstants.CmisMessageNamespace);
            }

            // The added ACEs are written before the removed ones, each in its own wrapper. A
            // non-null ACL with no entries still produces an empty addACEs or removeACEs element.
            if (data.AddAces != null)
            {
                this.WriteCmisAccessControlEntryType(writer, data.AddAces, CmisConstants.Elements.AddACEs, CmisConstants.CmisMessageNamespace, CmisConstants.PrefixMess);
            }

            if (data.RemoveAces != null)
            {
                this.WriteCmisAccessControlEntryType(writer, data.RemoveAces, CmisConstants.Elements.RemoveACEs, CmisConstants.CmisMessageNamespace, CmisConstants.PrefixMess);
            }

            // Extensions come last in the root, after every optional child.
            this.WriteExtension(writer, data.Extensions, CmisConstants.PrefixMess, CmisConstants.CmisMessageNamespace, true);

            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes the create document response.
        /// </summary>
        /// <param name="writer">The CMIS XML writer.</param>
        /// <param name="data">The <see cref="CreateDocumentResponse"/>.</param>
        protected virtual void WriteCreateDocumentResponse(XmlWriter writer, CreateDocumentResponse data)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            // Create responses carry only the new object's id, taken from data.Id, plus
            // extensions.
            writer.WriteStartElement(CmisConstants.PrefixMess, CmisConstants.Elements.CreateDocumentResponse, CmisConstants.CmisMessageNamespace);

            writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.ObjectId, CmisConstants.CmisMessageNamespace, data.Id);

            this.WriteExtension(writer, data.Extensions, CmisConstants.PrefixMess, CmisConstants.CmisMessageNamespace, true);

            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes the create document from source.
        /// </summary>
        /// <param name="writer">The CMIS XML writer.</param>
        /// <param name="data">The <see cref="CreateDocumentFromSourceRequest"/>.</param>
        protected virtual void WriteCreateDocumentFromSource(XmlWriter writer, CreateDocumentFromSourceRequest data)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            // The from-source request has no content stream. It copies content from the object
            // named by SourceId instead.
            writer.WriteStartElement(CmisConstants.PrefixMess, CmisConstants.Elements.CreateDocumentFromSource, CmisConstants.CmisMessageNamespace);

            writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.RepositoryId, CmisConstants.CmisMessageNamespace, data.RepositoryId);

            // SourceId is written without a null check and must follow repositoryId and precede
            // properties in the output.
            writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.SourceId, CmisConstants.CmisMessageNamespace, data.SourceId);

            // As in WriteCreateDocument, the properties go through WriteProperties without a null
            // or empty check.
            this.WriteProperties(writer, data.Properties, CmisConstants.PrefixMess, CmisConstants.CmisMessageNamespace);

            if (data.FolderId != null)
            {
                writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.FolderId, CmisConstants.CmisMessageNamespace, data.FolderId);
            }

            // The same nullable check as in WriteCreateDocument keeps the .Value access safe.
            if (data.VersioningState != null)
            {
                this.WriteDocumentVersioningStateEnum(writer, data.VersioningState.Value, CmisConstants.Elements.VersioningState);
            }

            if (data.Policies != null)
            {
                this.WritePolicies(writer, data.Policies, CmisConstants.PrefixMess, CmisConstants.CmisMessageNamespace);
            }

            if (data.AddAces != null)
            {
                this.WriteCmisAccessControlEntryType(writer, data.AddAces, CmisConstants.Elements.AddACEs, CmisConstants.CmisMessageNamespace, CmisConstants.PrefixMess);
            }

            if (data.RemoveAces != null)
            {
                this.WriteCmisAccessControlEntryType(writer, data.RemoveAces, CmisConstants.Elements.RemoveACEs, CmisConstants.CmisMessageNamespace, CmisConstants.PrefixMess);
            }

            this.WriteExtension(writer, data.Extensions, CmisConstants.PrefixMess, CmisConstants.CmisMessageNamespace, true);

            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes the create document from source response.
        /// </summary>
        /// <param name="writer">The CMIS XML writer.</param>
        /// <param name="data">The <see cref="CreateDocumentFromSourceResponse"/>.</param>
        protected virtual void WriteCreateDocumentFromSourceResponse(XmlWriter writer, CreateDocumentFromSourceResponse data)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            // Like the other create responses, this one writes the id and then the extensions.
            writer.WriteStartElement(CmisConstants.PrefixMess, CmisConstants.Elements.CreateDocumentFromSourceResponse, CmisConstants.CmisMessageNamespace);

            writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.ObjectId, CmisConstants.CmisMessageNamespace, data.Id);

            this.WriteExtension(writer, data.Extensions, CmisConstants.PrefixMess, CmisConstants.CmisMessageNamespace, true);

            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes the create folder.
        /// </summary>
        /// <param name="writer">The CMIS XML writer.</param>
        /// <param name="data">The <see cref="CreateFolderRequest"/>.</param>
        protected virtual void WriteCreateFolder(XmlWriter writer, CreateFolderRequest data)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            // The createFolder element has no content stream and no versioning state. Its children
            // are repositoryId, properties, folderId, policies, the ACE wrappers and extensions.
            writer.WriteStartElement(CmisConstants.PrefixMess, CmisConstants.Elements.CreateFolder, CmisConstants.CmisMessageNamespace);

            writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.RepositoryId, CmisConstants.CmisMessageNamespace, data.RepositoryId);

            this.WriteProperties(writer, data.Properties, CmisConstants.PrefixMess, CmisConstants.CmisMessageNamespace);

            // Unlike document and item creation, folderId is written with no null check here, so
            // the element is always emitted.
            writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.FolderId, CmisConstants.CmisMessageNamespace, data.FolderId);

            // Policies and both ACE wrappers follow the same null-skipping rule as in
            // WriteCreateDocument.
            if (data.Policies != null)
            {
                this.WritePolicies(writer, data.Policies, CmisConstants.PrefixMess, CmisConstants.CmisMessageNamespace);
            }

            if (data.AddAces != null)
            {
                this.WriteCmisAccessControlEntryType(writer, data.AddAces, CmisConstants.Elements.AddACEs, CmisConstants.CmisMessageNamespace, CmisConstants.PrefixMess);
            }

            if (data.RemoveAces != null)
            {
                this.WriteCmisAccessControlEntryType(writer, data.RemoveAces, CmisConstants.Elements.RemoveACEs, CmisConstants.CmisMessageNamespace, CmisConstants.PrefixMess);
            }

            this.WriteExtension(writer, data.Extensions, CmisConstants.PrefixMess, CmisConstants.CmisMessageNamespace, true);

            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes the create folder response.
        /// </summary>
        /// <param name="writer">The CMIS XML writer.</param>
        /// <param name="data">The <see cref="CreateFolderResponse"/>.</param>
        protected virtual void WriteCreateFolderResponse(XmlWriter writer, CreateFolderResponse data)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            writer.WriteStartElement(CmisConstants.PrefixMess, CmisConstants.Elements.CreateFolderResponse, CmisConstants.CmisMessageNamespace);

            writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.ObjectId, CmisConstants.CmisMessageNamespace, data.Id);

            this.WriteExtension(writer, data.Extensions, CmisConstants.PrefixMess, CmisConstants.CmisMessageNamespace, true);

            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes the create item.
        /// </summary>
        /// <param name="writer">The CMIS XML writer.</param>
        /// <param name="data">The <see cref="CreateItemRequest"/>.</param>
        protected virtual void WriteCreateItem(XmlWriter writer, CreateItemRequest data)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            // Item creation writes an optional folder and ACEs but no policies, versioning state
            // or content stream.
            writer.WriteStartElement(CmisConstants.PrefixMess, CmisConstants.Elements.CreateItem, CmisConstants.CmisMessageNamespace);

            writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.RepositoryId, CmisConstants.CmisMessageNamespace, data.RepositoryId);

            this.WriteProperties(writer, data.Properties, CmisConstants.PrefixMess, CmisConstants.CmisMessageNamespace);

            // The folder is optional here: null omits the element, as in document creation.
            if (data.FolderId != null)
            {
                writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.FolderId, CmisConstants.CmisMessageNamespace, data.FolderId);
            }

            if (data.AddAces != null)
            {
                this.WriteCmisAccessControlEntryType(writer, data.AddAces, CmisConstants.Elements.AddACEs, CmisConstants.CmisMessageNamespace, CmisConstants.PrefixMess);
            }

            if (data.RemoveAces != null)
            {
                this.WriteCmisAccessControlEntryType(writer, data.RemoveAces, CmisConstants.Elements.RemoveACEs, CmisConstants.CmisMessageNamespace, CmisConstants.PrefixMess);
            }

            this.WriteExtension(writer, data.Extensions, CmisConstants.PrefixMess, CmisConstants.CmisMessageNamespace, true);

            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes the create item response.
        /// </summary>
        /// <param name="writer">The CMIS XML writer.</param>
        /// <param name="data">The <see cref="CreateItemResponse"/>.</param>
        protected virtual void WriteCreateItemResponse(XmlWriter writer, CreateItemResponse data)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            // The item response mirrors the other create responses: an object id and then
            // extensions.
            writer.WriteStartElement(CmisConstants.PrefixMess, CmisConstants.Elements.CreateItemResponse, CmisConstants.CmisMessageNamespace);

            writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.ObjectId, CmisConstants.CmisMessageNamespace, data.Id);

            this.WriteExtension(writer, data.Extensions, CmisConstants.PrefixMess, CmisConstants.CmisMessageNamespace, true);

            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes the create relationship.
        /// </summary>
        /// <param name="writer">The CMIS XML writer.</param>
        /// <param name="data">The <see cref="CreateRelationshipRequest"/>.</param>
        protected virtual void WriteCreateRelationship(XmlWriter writer, CreateRelationshipRequest data)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            // Relationship creation has no folderId element, and its children are repositoryId,
            // properties, policies, the ACE wrappers and extensions.
            writer.WriteStartElement(CmisConstants.PrefixMess, CmisConstants.Elements.CreateRelationship, CmisConstants.CmisMessageNamespace);

            writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.RepositoryId, CmisConstants.CmisMessageNamespace, data.RepositoryId);

            // The properties are the only place this request carries relationship details, since
            // no other data element is written for them.
            this.WriteProperties(writer, data.Properties, CmisConstants.PrefixMess, CmisConstants.CmisMessageNamespace);

            if (data.Policies != null)
            {
                this.WritePolicies(writer, data.Policies, CmisConstants.PrefixMess, CmisConstants.CmisMessageNamespace);
            }

            if (data.AddAces != null)
            {
                this.WriteCmisAccessControlEntryType(writer, data.AddAces, CmisConstants.Elements.AddACEs, CmisConstants.CmisMessageNamespace, CmisConstants.PrefixMess);
            }

            if (data.RemoveAces != null)
            {
                this.WriteCmisAccessControlEntryType(writer, data.RemoveAces, CmisConstants.Elements.RemoveACEs, CmisConstants.CmisMessageNamespace, CmisConstants.PrefixMess);
            }

            this.WriteExtension(writer, data.Extensions, CmisConstants.PrefixMess, CmisConstants.CmisMessageNamespace, true);

            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes the create relationship response.
        /// </summary>
        /// <param name="writer">The CMIS XML writer.</param>
        /// <param name="data">The <see cref="CreateRelationshipResponse"/>.</param>
        protected virtual void WriteCreateRelationshipResponse(XmlWriter writer, CreateRelationshipResponse data)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            writer.WriteStartElement(CmisConstants.PrefixMess, CmisConstants.Elements.CreateRelationshipResponse, CmisConstants.CmisMessageNamespace);

            // The new relationship's id comes from data.Id as a plain string.
            writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.ObjectId, CmisConstants.CmisMessageNamespace, data.Id);

            this.WriteExtension(writer, data.Extensions, CmisConstants.PrefixMess, CmisConstants.CmisMessageNamespace, true);

            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes the create type.
        /// </summary>
        /// <param name="writer">The CMIS XML writer.</param>
        /// <param name="data">The <see cref="CreateTypeRequest"/>.</param>
        protected virtual void WriteCreateType(XmlWriter writer, CreateTypeRequest data)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            // Type creation writes only repositoryId, the type definition and extensions.
            writer.WriteStartElement(CmisConstants.PrefixMess, CmisConstants.Elements.CreateType, CmisConstants.CmisMessageNamespace);

            writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.RepositoryId, CmisConstants.CmisMessageNamespace, data.RepositoryId);

            // The type definition is delegated to WriteType with the element name Type in the
            // message namespace. No null check is made on data.Type here.
            this.WriteType(writer, data.Type, CmisConstants.Elements.Type, CmisConstants.PrefixMess, CmisConstants.CmisMessageNamespace);

            this.WriteExtension(writer, data.Extensions, CmisConstants.PrefixMess, CmisConstants.CmisMessageNamespace, true);

            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes the create type response.
        /// </summary>
        /// <param name="writer">The CMIS XML writer.</param>
        /// <param name="data">The <see cref="CreateTypeResponse"/>.</param>
        protected virtual void WriteCreateTypeResponse(XmlWriter writer, CreateTypeResponse data)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            // Unlike every other response in this class part, no extension element is written, so
            // the root holds only the type.
            writer.WriteStartElement(CmisConstants.PrefixMess, CmisConstants.Elements.CreateTypeResponse, CmisConstants.CmisMessageNamespace);

            // The response echoes the type definition with the same element name and namespace as
            // the request.
            this.WriteType(writer, data.Type, CmisConstants.Elements.Type, CmisConstants.PrefixMess, CmisConstants.CmisMessageNamespace);

            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes the delete content stream.
        /// </summary>
        /// <param name="writer">The CMIS XML writer.</param>
        /// <param name="data">The <see cref="DeleteContentStreamRequest"/>.</param>
        protected virtual void WriteDeleteContentStream(XmlWriter writer, DeleteContentStreamRequest data)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            // The content stream deletion request is written as repositoryId and objectId, both
            // unconditional, followed by an optional changeToken and extensions.
            writer.WriteStartElement(CmisConstants.PrefixMess, CmisConstants.Elements.DeleteContentStream, CmisConstants.CmisMessageNamespace);

            writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.RepositoryId, CmisConstants.CmisMessageNamespace, data.RepositoryId);
            writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.ObjectId, CmisConstants.CmisMessageNamespace, data.ObjectId);

            // ChangeToken is optional, so null omits the element. An empty string still writes an
            // empty changeToken.
            if (data.ChangeToken != null)
            {
                writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.ChangeToken, CmisConstants.CmisMessageNamespace, data.ChangeToken);
            }

            this.WriteExtension(writer, data.Extensions, CmisConstants.PrefixMess, CmisConstants.CmisMessageNamespace, true);

            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes the delete content stream response.
        /// </summary>
        /// <param name="writer">The CMIS XML writer.</param>
        /// <param name="data">The <see cref="DeleteContentStreamResponse"/>.</param>
        protected virtual void WriteDeleteContentStreamResponse(XmlWriter writer, DeleteContentStreamResponse data)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            writer.WriteStartElement(CmisConstants.PrefixMess, CmisConstants.Elements.DeleteContentStreamResponse, CmisConstants.CmisMessageNamespace);

            // Here data.Id is an object whose own Id property supplies the text, unlike the create
            // responses, where data.Id is already the string.
            writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.ObjectId, CmisConstants.CmisMessageNamespace, data.Id.Id);

            // The change token after deletion is optional, so null omits it.
            if (data.ChangeToken != null)
            {
                writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.ChangeToken, CmisConstants.CmisMessageNamespace, data.ChangeToken);
            }

            this.WriteExtension(writer, data.Extensions, CmisConstants.PrefixMess, CmisConstants.CmisMessageNamespace, true);

            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes the delete object.
        /// </summary>
        /// <param name="writer">The CMIS XML writer.</param>
        /// <param name="data">The <see cref="DeleteObjectRequest"/>.</param>
        protected virtual void WriteDeleteObject(XmlWriter writer, DeleteObjectRequest data)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            writer.WriteStartElement(CmisConstants.PrefixMess, CmisConstants.Elements.DeleteObject, CmisConstants.CmisMessageNamespace);

            // RepositoryId and ObjectId are always written, in that order.
            writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.RepositoryId, CmisConstants.CmisMessageNamespace, data.RepositoryId);
            writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.ObjectId, CmisConstants.CmisMessageNamespace, data.ObjectId);

            // AllVersions is a nullable bool. When null the element is left out, and false writes
            // "false" through XmlConvert, so the element appears with that value.
            if (data.AllVersions != null)
            {
                writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.AllVersions, CmisConstants.CmisMessageNamespace, XmlConvert.ToString(data.AllVersions.Value));
            }

            this.WriteExtension(writer, data.Extensions, CmisConstants.PrefixMess, CmisConstants.CmisMessageNamespace, true);

            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes the delete object response.
        /// </summary>
        /// <param name="writer">The CMIS XML writer.</param>
        /// <param name="data">The <see cref="DeleteObjectResponse"/>.</param>
        protected virtual void WriteDeleteObjectResponse(XmlWriter writer, DeleteObjectResponse data)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            // The delete object response has no payload of its own. The root contains only the
            // extension element.
            writer.WriteStartElement(CmisConstants.PrefixMess, CmisConstants.Elements.DeleteObjectResponse, CmisConstants.CmisMessageNamespace);

            this.WriteExtension(writer, data.Extensions, CmisConstants.PrefixMess, CmisConstants.CmisMessageNamespace, true);

            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes the delete type.
        /// </summary>
        /// <param name="writer">The CMIS XML writer.</param>
        /// <param name="data">The <see cref="DeleteTypeRequest"/>.</param>
        protected virtual void WriteDeleteType(XmlWriter writer, DeleteTypeRequest data)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            // The deleteType element holds only repositoryId and typeId, both written
            // unconditionally, followed by extensions.
            writer.WriteStartElement(CmisConstants.PrefixMess, CmisConstants.Elements.DeleteType, CmisConstants.CmisMessageNamespace);

            writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.RepositoryId, CmisConstants.CmisMessageNamespace, data.RepositoryId);
            writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.TypeId, CmisConstants.CmisMessageNamespace, data.TypeId);

            this.WriteExtension(writer, data.Extensions, CmisConstants.PrefixMess, CmisConstants.CmisMessageNamespace, true);

            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes the delete type response.
        /// </summary>
        /// <param name="writer">The CMIS XML writer.</param>
        /// <param name="data">The <see cref="DeleteTypeResponse"/>.</param>
        protected virtual void WriteDeleteTypeResponse(XmlWriter writer, DeleteTypeResponse data)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            // As with deleteObjectResponse, only extensions are written inside the response root.
            writer.WriteStartElement(CmisConstants.PrefixMess, CmisConstants.Elements.DeleteTypeResponse, CmisConstants.CmisMessageNamespace);

            this.WriteExtension(writer, data.Extensions, CmisConstants.PrefixMess, CmisConstants.CmisMessageNamespace, true);

            writer.WriteEndElement();
        }
    }
}
