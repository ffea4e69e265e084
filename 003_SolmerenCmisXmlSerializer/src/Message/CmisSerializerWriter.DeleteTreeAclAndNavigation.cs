/*
 * Serializes CMIS request and response objects into XML elements in the CMIS message namespace,
 * with one method per operation: delete tree, ACL, allowable actions, all versions, children,
 * content changes, content stream, descendants and folder parent. Each writer checks its
 * arguments, opens one root element, writes the identifiers as elements, writes an optional
 * parameter only when it has a value, appends extensions and closes what it opened. Nested
 * structures go to helpers such as WriteObjectInfo, WriteObjectsInFolder, WriteAllowableActions,
 * WriteContentStream, WriteAny and WriteExtension, and WriteFolderContainer calls itself to walk
 * descendant trees. All methods write into the caller's XmlWriter, so each must balance its start
 * and end elements or later siblings land at the wrong depth.
 */
using System;
using System.Xml;
using System.Globalization;

using Solmeren.Cmis.Abstractions;
using Solmeren.Cmis.Abstractions.Bindings.Messaging;

namespace Solmeren.Cmis.XmlSerializer.Message
{
    /// <summary>
    /// Writer class for CMIS XML payload of messages.
    /// </summary>
    public partial class CmisSerializerWriter
    {
        /// <summary>
        /// Writes a delete-tree request as one DeleteTree element whose children follow the order
        /// of the calls below: repository id, folder id, the three optional flags, then extensions.
        /// </summary>
        protected virtual void WriteDeleteTree(XmlWriter writer, DeleteTreeRequest data)
        {
            // Both checks run before anything is written, so a null argument never leaves a
            // half-open element in the writer.
            if (writer == null)
                throw new ArgumentNullException("writer");
            if (data == null)
                throw new ArgumentNullException("data");

            writer.WriteStartElement(CmisConstants.PrefixMess, CmisConstants.Elements.DeleteTree, CmisConstants.CmisMessageNamespace);

            // XmlWriter.WriteElementString writes an empty element when the value is null, so a
            // missing repository or folder id yields an empty element rather than no element.
            writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.RepositoryId, CmisConstants.CmisMessageNamespace, data.RepositoryId);
            writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.FolderId, CmisConstants.CmisMessageNamespace, data.FolderId);

            // Each nullable flag is emitted only when set; the cast unwraps the value, and
            // XmlConvert gives the lowercase "true"/"false" form instead of Boolean.ToString's
            // "True"/"False".
            if (data.AllVersions.HasValue)
                writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.AllVersions, CmisConstants.CmisMessageNamespace, XmlConvert.ToString((Boolean)data.AllVersions));

            // The enum value goes through WriteUnfileObjectEnum, which receives the element name,
            // prefix and namespace explicitly.
            if (data.UnfileObjects.HasValue)
                WriteUnfileObjectEnum(writer, (UnfileObject)data.UnfileObjects, CmisConstants.PrefixMess, CmisConstants.Elements.UnfileObjects, CmisConstants.CmisMessageNamespace);

            if (data.ContinueOnFailure.HasValue)
                writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.ContinueOnFailure, CmisConstants.CmisMessageNamespace, XmlConvert.ToString((Boolean)data.ContinueOnFailure));

            // Extensions are written last, inside DeleteTree, just before it is closed.
            WriteAny(writer, data.Extensions);

            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes the delete-tree result as DeleteTreeResponse containing one FailedToDelete
        /// element; the data is enumerated as strings, one per id that failed.
        /// </summary>
        protected virtual void WriteDeleteTreeResponse(XmlWriter writer, DeleteTreeResponse data)
        {
            if (writer == null)
                throw new ArgumentNullException("writer");
            if (data == null)
                throw new ArgumentNullException("data");

            writer.WriteStartElement(CmisConstants.PrefixMess, CmisConstants.Elements.DeleteTreeResponse, CmisConstants.CmisMessageNamespace);
            
            // FailedToDelete is opened even when the collection is empty, so an empty result still
            // yields DeleteTreeResponse with an empty FailedToDelete inside.
            writer.WriteStartElement(CmisConstants.PrefixMess, CmisConstants.Elements.FailedToDelete, CmisConstants.CmisMessageNamespace);

            // Each id becomes its own ObjectIds element; two failed ids give two ObjectIds
            // siblings in enumeration order.
            foreach (var item in data)
                writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.ObjectIds, CmisConstants.CmisMessageNamespace, item);

            // The extensions are written while FailedToDelete is still open, so they end up inside
            // it and not directly under DeleteTreeResponse.
            WriteAny(writer, data.Extensions);

            // The first end call closes FailedToDelete and the second closes DeleteTreeResponse;
            // XmlWriter always closes the innermost open element.
            writer.WriteEndElement();

            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes a VersioningState value as a single element whose local name comes from the
        /// caller; prefix and namespace are fixed to the message ones.
        /// </summary>
        protected void WriteDocumentVersioningStateEnum(XmlWriter writer, VersioningState versioningState, string localName)
        {
            if (writer == null)
                throw new ArgumentNullException("writer");
            if (localName == null)
                throw new ArgumentNullException("localName");

            string value;
            // Maps each of the four named members to its lowercase token, for example
            // VersioningState.CheckedOut becomes "checkedout".
            switch (versioningState)
            {
                case VersioningState.CheckedOut:
                    value = "checkedout";
                    break;
                case VersioningState.Major:
                    value = "major";
                    break;
                case VersioningState.Minor:
                    value = "minor";
                    break;
                case VersioningState.None:
                    value = "none";
                    break;

                // Any other value, such as an integer cast to the enum, throws before anything is
                // written, with a message built from the value and the enum type.
                default:
                    var format = CmisSerializerExceptionMessages.Value0OfElementOfType1CannotBeSerialized;
                    var msg = String.Format(format, versioningState, typeof(VersioningState));
                    throw new InvalidOperationException(msg);
            }

            // Only reached with one of the four tokens in value, since every other path throws.
            writer.WriteElementString(CmisConstants.PrefixMess, localName, CmisConstants.CmisMessageNamespace, value);
        }

        /// <summary>
        /// Writes a get-ACL request: repository id, object id, the optional basic-permissions flag,
        /// then extensions inside the GetACL element.
        /// </summary>
        protected virtual void WriteGetAcl(XmlWriter writer, GetAclRequest data)
        {
            if (writer == null)
                throw new ArgumentNullException("writer");
            if (data == null)
                throw new ArgumentNullException("data");

            writer.WriteStartElement(CmisConstants.PrefixMess, CmisConstants.Elements.GetACL, CmisConstants.CmisMessageNamespace);

            writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.RepositoryId, CmisConstants.CmisMessageNamespace, data.RepositoryId);
            writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.ObjectId, CmisConstants.CmisMessageNamespace, data.ObjectId);

            // Omitted entirely when the flag is null, so the receiver sees no element rather than
            // an explicit false.
            if (data.OnlyBasicPermissions.HasValue)
                writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.OnlyBasicPermissions, CmisConstants.CmisMessageNamespace, XmlConvert.ToString((Boolean)data.OnlyBasicPermissions));

            // Requests pass extensions through WriteExtension with the message prefix and
            // namespace, while the response writers here use WriteAny.
            WriteExtension(writer, data.Extensions, CmisConstants.PrefixMess, CmisConstants.CmisMessageNamespace, true);

            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes a get-ACL response as GetACLResponse wrapping an AclBig element that holds the
        /// entries, the optional exact flag and the extensions.
        /// </summary>
        protected virtual void WriteGetAclResponse(XmlWriter writer, GetAclResponse data)
        {
            if (writer == null)
                throw new ArgumentNullException("writer");
            if (data == null)
                throw new ArgumentNullException("data");

            writer.WriteStartElement(CmisConstants.PrefixMess, CmisConstants.Elements.GetACLResponse, CmisConstants.CmisMessageNamespace);

            // The AclBig element is opened here and stays open across the next three writes, so
            // the entries, Exact and extensions all become its children.
            writer.WriteStartElement(CmisConstants.PrefixMess, CmisConstants.Elements.AclBig, CmisConstants.CmisMessageNamespace);

            // The whole response object is handed to WriteCmisAccessControlEntryType together with
            // the element name, namespace and prefix.
            WriteCmisAccessControlEntryType(writer, data, CmisConstants.Elements.AclBig, CmisConstants.CmisMessageNamespace, CmisConstants.PrefixMess);

            // Exact is written only when IsExact has a value, after the entries.
            if (data.IsExact.HasValue)
                writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.Exact, CmisConstants.CmisMessageNamespace, XmlConvert.ToString((Boolean)data.IsExact));

            WriteAny(writer, data.Extensions);
            // Closes AclBig; the following end call closes GetACLResponse.
            writer.WriteEndElement();

            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes a get-allowable-actions request with repository id, object id and extensions; it
        /// has no optional parameters.
        /// </summary>
        protected virtual void WriteGetAllowableActions(XmlWriter writer, GetAllowableActionsRequest data)
        {
            if (writer == null)
                throw new ArgumentNullException("writer");
            if (data == null)
                throw new ArgumentNullException("data");

            writer.WriteStartElement(CmisConstants.PrefixMess, CmisConstants.Elements.GetAllowableActions, CmisConstants.CmisMessageNamespace);

            writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.RepositoryId, CmisConstants.CmisMessageNamespace, data.RepositoryId);
            writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.ObjectId, CmisConstants.CmisMessageNamespace, data.ObjectId);

            WriteExtension(writer, data.Extensions, CmisConstants.PrefixMess, CmisConstants.CmisMessageNamespace, true);

            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes GetAllowableActionsResponse and delegates all of its content to
        /// WriteAllowableActions, passing the whole response object.
        /// </summary>
        protected virtual void WriteGetAllowableActionsResponse(XmlWriter writer, GetAllowableActionsResponse data)
        {
            if (writer == null)
                throw new ArgumentNullException("writer");
            if (data == null)
                throw new ArgumentNullException("data");

            writer.WriteStartElement(CmisConstants.PrefixMess, CmisConstants.Elements.GetAllowableActionsResponse, CmisConstants.CmisMessageNamespace);

            WriteAllowableActions(writer, data, CmisConstants.PrefixMess, CmisConstants.CmisMessageNamespace);

            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes a get-all-versions request: repository id, object id, optional filter and
        /// allowable-actions flag, then extensions.
        /// </summary>
        protected virtual void WriteGetAllVersions(XmlWriter writer, GetAllVersionsRequest data)
        {
            if (writer == null)
                throw new ArgumentNullException("writer");
            if (data == null)
                throw new ArgumentNullException("data");

            writer.WriteStartElement(CmisConstants.PrefixMess, CmisConstants.Elements.GetAllVersions, CmisConstants.CmisMessageNamespace);

            writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.RepositoryId, CmisConstants.CmisMessageNamespace, data.RepositoryId);
            writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.ObjectId, CmisConstants.CmisMessageNamespace, data.ObjectId);

            // A null filter is skipped, whereas an empty string still produces an empty Filter
            // element.
            if (data.Filter != null)
                writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.Filter, CmisConstants.CmisMessageNamespace, data.Filter);

            if (data.IncludeAllowableActions.HasValue)
                writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.IncludeAllowableActions, CmisConstants.CmisMessageNamespace, XmlConvert.ToString((Boolean)data.IncludeAllowableActions));

            WriteExtension(writer, data.Extensions, CmisConstants.PrefixMess, CmisConstants.CmisMessageNamespace, true);

            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes each version as an Objects element directly under GetAllVersionsResponse, with no
        /// wrapper and no extensions; an empty collection gives an empty response element.
        /// </summary>
        protected virtual void WriteGetAllVersionsResponse(XmlWriter writer, GetAllVersionsResponse data)
        {
            if (writer == null)
                throw new ArgumentNullException("writer");
            if (data == null)
                throw new ArgumentNullException("data");

            writer.WriteStartElement(CmisConstants.PrefixMess, CmisConstants.Elements.GetAllVersionsResponse, CmisConstants.CmisMessageNamespace);

            // The foreach casts each item to IObjectInfo; WriteObjectInfo writes one element per
            // item, in enumeration order.
            foreach (IObjectInfo item in data)
                WriteObjectInfo(writer, item, CmisConstants.Elements.Objects, CmisConstants.PrefixMess, CmisConstants.CmisMessageNamespace);

            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes a get-children request; after the two ids, each optional parameter is emitted
        /// only when non-null, in the order of the calls, followed by extensions.
        /// </summary>
        protected virtual void WriteGetChildren(XmlWriter writer, GetChildrenRequest data)
        {
            if (writer == null)
                throw new ArgumentNullException("writer");
            if (data == null)
                throw new ArgumentNullException("data");

            writer.WriteStartElement(CmisConstants.PrefixMess, CmisConstants.Elements.GetChildren, CmisConstants.CmisMessageNamespace);

            writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.RepositoryId, CmisConstants.CmisMessageNamespace, data.RepositoryId);
            writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.FolderId, CmisConstants.CmisMessageNamespace, data.FolderId);

            if (data.Filter != null)
                writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.Filter, CmisConstants.CmisMessageNamespace, data.Filter);

            if (data.OrderBy != null)
                writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.OrderBy, CmisConstants.CmisMessageNamespace, data.OrderBy);

            if (data.IncludeAllowableActions.HasValue)
                writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.IncludeAllowableActions, CmisConstants.CmisMessageNamespace, XmlConvert.ToString((Boolean)data.IncludeAllowableActions));

            // IncludeRelationships is an enum, so it goes through WriteRelationshipQueryTypeEnum
            // rather than being written as text here.
            if (data.IncludeRelationships.HasValue)
                WriteRelationshipQueryTypeEnum(writer, data.IncludeRelationships.Value, CmisConstants.PrefixMess, CmisConstants.Elements.IncludeRelationships, CmisConstants.CmisMessageNamespace);

            if (data.RenditionFilter != null)
                writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.RenditionFilter, CmisConstants.CmisMessageNamespace, data.RenditionFilter);

            if (data.IncludePathSegment.HasValue)
                writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.IncludePathSegment, CmisConstants.CmisMessageNamespace, XmlConvert.ToString((Boolean)data.IncludePathSegment));

            // MaxItems and SkipCount are formatted with the invariant culture, so the digits do
            // not depend on the current culture.
            if (data.MaxItems.HasValue)
                writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.MaxItems, CmisConstants.CmisMessageNamespace, ((Int32)data.MaxItems).ToString(CultureInfo.InvariantCulture));

            if (data.SkipCount.HasValue)
                writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.SkipCount, CmisConstants.CmisMessageNamespace, ((Int32)data.SkipCount).ToString(CultureInfo.InvariantCulture));

            WriteExtension(writer, data.Extensions, CmisConstants.PrefixMess, CmisConstants.CmisMessageNamespace, true);

            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes a get-children page as GetChildrenResponse with one Objects wrapper holding the
        /// items, the paging values and the extensions.
        /// </summary>
        protected virtual void WriteGetChildrenResponse(XmlWriter writer, GetChildrenResponse data)
        {
            if (writer == null)
                throw new ArgumentNullException("writer");
            if (data == null)
                throw new ArgumentNullException("data");

            writer.WriteStartElement(CmisConstants.PrefixMess, CmisConstants.Elements.GetChildrenResponse, CmisConstants.CmisMessageNamespace);

            // This wrapper Objects element stays open until after the extensions, so HasMoreItems,
            // NumItems and the extensions are all its children.
            writer.WriteStartElement(CmisConstants.PrefixMess, CmisConstants.Elements.Objects, CmisConstants.CmisMessageNamespace);
            // Each child goes to WriteObjectsInFolder with the element name Objects, so items
            // appear as Objects elements nested inside the wrapper.
            foreach (IObjectInFolder item in data)
                WriteObjectsInFolder(writer, item, CmisConstants.Elements.Objects, CmisConstants.PrefixMess, CmisConstants.CmisMessageNamespace);

            // HasMoreItems is always written, as "true" or "false"; only NumItems is optional.
            writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.HasMoreItems, CmisConstants.CmisMessageNamespace, XmlConvert.ToString(data.HasMoreItems));

            // NumItems is written only when known; a total of 42 gives "42".
            if (data.NumItems.HasValue)
                writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.NumItems, CmisConstants.CmisMessageNamespace, data.NumItems.Value.ToString(CultureInfo.InvariantCulture));

            WriteAny(writer, data.Extensions);
            // Closes the Objects wrapper; the next call closes GetChildrenResponse.
            writer.WriteEndElement();
            
            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes a get-content-changes request: repository id, then the optional change-log token,
        /// flags, filter and maximum, then extensions.
        /// </summary>
        protected virtual void WriteGetContentChanges(XmlWriter writer, GetContentChangesRequest data)
        {
            if (writer == null)
                throw new ArgumentNullException("writer");
            if (data == null)
                throw new ArgumentNullException("data");

            writer.WriteStartElement(CmisConstants.PrefixMess, CmisConstants.Elements.GetContentChanges, CmisConstants.CmisMessageNamespace);

            writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.RepositoryId, CmisConstants.CmisMessageNamespace, data.RepositoryId);
            // Without a token the element is left out entirely, instead of being written empty.
            if (data.ChangeLogToken != null)
                writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.ChangeLogToken, CmisConstants.CmisMessageNamespace, data.ChangeLogToken);

            if (data.IncludeProperties.HasValue)
                writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.IncludeProperties, CmisConstants.CmisMessageNamespace, XmlConvert.ToString((Boolean)data.IncludeProperties));

            if (data.Filter != null)
                writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.Filter, CmisConstants.CmisMessageNamespace, data.Filter);

            if (data.IncludePolicyIds.HasValue)
                writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.IncludePolicyIds, CmisConstants.CmisMessageNamespace, XmlConvert.ToString((Boolean)data.IncludePolicyIds));

            if (data.IncludeAcl.HasValue)
                writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.IncludeACL, CmisConstants.CmisMessageNamespace, XmlConvert.ToString((Boolean)data.IncludeAcl));

            // MaxItems is formatted through XmlConvert here, which, like the invariant-culture
            // ToString used elsewhere, yields plain digits.
            if (data.MaxItems.HasValue)
                writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.MaxItems, CmisConstants.CmisMessageNamespace, XmlConvert.ToString((Int32)data.MaxItems));

            WriteExtension(writer, data.Extensions, CmisConstants.PrefixMess, CmisConstants.CmisMessageNamespace, true);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes a content-changes page: an Objects wrapper with the changed objects, paging
        /// values and extensions, then the change-log token as a sibling of that wrapper.
        /// </summary>
        protected virtual void WriteGetContentChangesResponse(XmlWriter writer, GetContentChangesResponse data)
        {
            if (writer == null)
                throw new ArgumentNullException("writer");
            if (data == null)
                throw new ArgumentNullException("data");

            writer.WriteStartElement(CmisConstants.PrefixMess, CmisConstants.Elements.GetContentChangesResponse, CmisConstants.CmisMessageNamespace);

            // Opened before the loop so that even zero changes yield an Objects wrapper.
            writer.WriteStartElement(CmisConstants.PrefixMess, CmisConstants.Elements.Objects, CmisConstants.CmisMessageNamespace);

            foreach (IObjectInfo item in data)
                WriteObjectInfo(writer, item, CmisConstants.Elements.Objects, CmisConstants.PrefixMess, CmisConstants.CmisMessageNamespace);

            // HasMoreItems is always present; NumItems follows only when set.
            writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.HasMoreItems, CmisConstants.CmisMessageNamespace, XmlConvert.ToString(data.HasMoreItems));

            // NumItems is cast to Int64 before formatting; a count of 3000000000 still formats
            // correctly because it does not go through Int32.
            if (data.NumItems.HasValue)
                writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.NumItems, CmisConstants.CmisMessageNamespace, XmlConvert.ToString((Int64)data.NumItems));

            WriteAny(writer, data.Extensions);
            // Closes the Objects wrapper, so the token below is written directly under
            // GetContentChangesResponse.
            writer.WriteEndElement();

            // Unlike the request, the token is always written here, as an empty element when it is
            // null.
            writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.ChangeLogToken, CmisConstants.CmisMessageNamespace, data.ChangeLogToken);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes a get-content-stream request: repository id, object id, optional stream id,
        /// offset and length, then extensions.
        /// </summary>
        protected virtual void WriteGetContentStream(XmlWriter writer, GetContentStreamRequest data)
        {
            if (writer == null)
                throw new ArgumentNullException("writer");
            if (data == null)
                throw new ArgumentNullException("data");

            writer.WriteStartElement(CmisConstants.PrefixMess, CmisConstants.Elements.GetContentStream, CmisConstants.CmisMessageNamespace);

            writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.RepositoryId, CmisConstants.CmisMessageNamespace, data.RepositoryId);
            writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.ObjectId, CmisConstants.CmisMessageNamespace, data.ObjectId);

            if (data.StreamId != null)
                writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.StreamId, CmisConstants.CmisMessageNamespace, data.StreamId);

            // Offset and Length are 64-bit and written with the invariant culture; an offset of
            // 1048576 is written as "1048576".
            if (data.Offset.HasValue)
                writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.Offset, CmisConstants.CmisMessageNamespace, ((Int64)data.Offset).ToString(CultureInfo.InvariantCulture));

            if (data.Length.HasValue)
                writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.Length, CmisConstants.CmisMessageNamespace, ((Int64)data.Length).ToString(CultureInfo.InvariantCulture));

            WriteExtension(writer, data.Extensions, CmisConstants.PrefixMess, CmisConstants.CmisMessageNamespace, true);

            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes GetContentStreamResponse and hands the whole response object to
        /// WriteContentStream under the element name ContentStream; no extensions are written at
        /// this level.
        /// </summary>
        protected virtual void WriteGetContentStreamResponse(XmlWriter writer, GetContentStreamResponse data)
        {
            if (writer == null)
                throw new ArgumentNullException("writer");
            if (data == null)
                throw new ArgumentNullException("data");

            writer.WriteStartElement(CmisConstants.PrefixMess, CmisConstants.Elements.GetContentStreamResponse, CmisConstants.CmisMessageNamespace);

            WriteContentStream(writer, data, CmisConstants.Elements.ContentStream);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes a get-descendants request: repository id, folder id, then the optional depth,
        /// filter, allowable-actions flag, relationships, rendition filter and path-segment flag,
        /// then extensions.
        /// </summary>
        protected virtual void WriteGetDescendants(XmlWriter writer, GetDescendantsRequest data)
        {
            if (writer == null)
                throw new ArgumentNullException("writer");
            if (data == null)
                throw new ArgumentNullException("data");

            writer.WriteStartElement(CmisConstants.PrefixMess, CmisConstants.Elements.GetDescendants, CmisConstants.CmisMessageNamespace);

            writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.RepositoryId, CmisConstants.CmisMessageNamespace, data.RepositoryId);
            writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.FolderId, CmisConstants.CmisMessageNamespace, data.FolderId);

            // Depth is emitted only when set, as an invariant-culture Int32.
            if (data.Depth.HasValue)
                writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.Depth, CmisConstants.CmisMessageNamespace, ((Int32)data.Depth).ToString(CultureInfo.InvariantCulture));

            if (data.Filter != null)
                writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.Filter, CmisConstants.CmisMessageNamespace, data.Filter);

            if (data.IncludeAllowableActions.HasValue)
                writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.IncludeAllowableActions, CmisConstants.CmisMessageNamespace, XmlConvert.ToString((Boolean)data.IncludeAllowableActions));

            if (data.IncludeRelationships.HasValue)
                WriteRelationshipQueryTypeEnum(writer, data.IncludeRelationships.Value, CmisConstants.PrefixMess, CmisConstants.Elements.IncludeRelationships, CmisConstants.CmisMessageNamespace);

            if (data.RenditionFilter != null)
                writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.RenditionFilter, CmisConstants.CmisMessageNamespace, data.RenditionFilter);

            if (data.IncludePathSegment.HasValue)
                writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.IncludePathSegment, CmisConstants.CmisMessageNamespace, XmlConvert.ToString((Boolean)data.IncludePathSegment));

            WriteExtension(writer, data.Extensions, CmisConstants.PrefixMess, CmisConstants.CmisMessageNamespace, true);

            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes the descendant tree: each top-level container becomes an Objects element directly
        /// under GetDescendantsResponse, with no extensions at this level.
        /// </summary>
        protected virtual void WriteGetDescendantsResponse(XmlWriter writer, GetDescendantsResponse data)
        {
            if (writer == null)
                throw new ArgumentNullException("writer");
            if (data == null)
                throw new ArgumentNullException("data");

            writer.WriteStartElement(CmisConstants.PrefixMess, CmisConstants.Elements.GetDescendantsResponse, CmisConstants.CmisMessageNamespace);

            // WriteFolderContainer recurses into each container's children, so this single loop
            // emits the whole tree.
            foreach (var item in data)
                WriteFolderContainer(writer, item, CmisConstants.Elements.Objects, CmisConstants.PrefixMess, CmisConstants.CmisMessageNamespace);

            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes one node of a folder tree and, recursively, every node beneath it; recursion
        /// depth equals the depth of the tree.
        /// </summary>
        protected virtual void WriteFolderContainer(XmlWriter writer, IObjectInFolderContainer data, string localName, string localPrefix, string localNamespace)
        {
            if (writer == null)
                throw new ArgumentNullException("writer");
            if (data == null)
                throw new ArgumentNullException("data");

            // The container element takes its local name and namespace from the caller, but its
            // prefix is always the message prefix; localPrefix is passed only to the nested calls.
            writer.WriteStartElement(CmisConstants.PrefixMess, localName, localNamespace);

            // The node's own object is written first, as ObjectInFolder, before any children.
            WriteObjectsInFolder(writer, data, CmisConstants.Elements.ObjectInFolder, localPrefix, localNamespace);

            // A null Children collection marks a leaf; otherwise each child becomes a Children
            // element. For a node A with children B and C, where B has child D, the output is
            // Objects(A) > ObjectInFolder, Children(B) > [ObjectInFolder, Children(D)],
            // Children(C).
            if (data.Children != null)
                foreach (var item in data.Children)
                    WriteFolderContainer(writer, item, CmisConstants.Elements.Children, localPrefix, localNamespace);

            // Extensions follow the children, and the end call closes only the element opened by
            // this call, which keeps nesting balanced at every level of recursion.
            WriteAny(writer, data.Extensions);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes a get-folder-parent request: repository id, folder id, optional filter, then
        /// extensions.
        /// </summary>
        protected virtual void WriteGetFolderParent(XmlWriter writer, GetFolderParentRequest data)
        {
            if (writer == null)
                throw new ArgumentNullException("writer");
            if (data == null)
                throw new ArgumentNullException("data");

            writer.WriteStartElement(CmisConstants.PrefixMess, CmisConstants.Elements.GetFolderParent, CmisConstants.CmisMessageNamespace);

            writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.RepositoryId, CmisConstants.CmisMessageNamespace, data.RepositoryId);
            writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.FolderId, CmisConstants.CmisMessageNamespace, data.FolderId);

            if (data.Filter != null)
                writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.Filter, CmisConstants.CmisMessageNamespace, data.Filter);

            WriteExtension(writer, data.Extensions, CmisConstants.PrefixMess, CmisConstants.CmisMessageNamespace, true);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes GetFolderParentResponse holding the single parent folder.
        /// </summary>
        protected virtual void WriteGetFolderParentResponse(XmlWriter writer, GetFolderParentResponse data)
        {
            if (writer == null)
                throw new ArgumentNullException("writer");
            if (data == null)
                throw new ArgumentNullException("data");

            writer.WriteStartElement(CmisConstants.PrefixMess, CmisConstants.Elements.GetFolderParentResponse, CmisConstants.CmisMessageNamespace);

            // The response object itself is written as one Object element through WriteObjectInfo;
            // no wrapper and no extensions are added here.
            WriteObjectInfo(writer, data, CmisConstants.Elements.Object, CmisConstants.PrefixMess, CmisConstants.CmisMessageNamespace);

            writer.WriteEndElement();
        }
    }
}
