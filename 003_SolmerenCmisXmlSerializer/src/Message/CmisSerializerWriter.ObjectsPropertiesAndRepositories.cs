/*
 * Serializes CMIS messaging requests and responses about folder trees, single objects, object
 * parents, relationships, properties, renditions and repositories as XML through a caller-supplied
 * XmlWriter. Every method checks its two arguments, opens one wrapper element under the message
 * prefix and namespace, writes its child elements in a fixed order and closes what it opened, so a
 * normal return leaves the writer at the nesting depth where it started. Request writers always
 * emit their identifiers, emit optional parameters only when they hold a value, and write
 * extensions last. Response writers pass object, property, folder and parent data on to shared
 * helpers of this class, such as WriteObjectInfo, WriteProperties and WriteFolderContainer.
 */
using System;
using System.Globalization;
using System.IO;
using System.Xml;

using Solmeren.Cmis.Abstractions;
using Solmeren.Cmis.Abstractions.Bindings.Messaging;

namespace Solmeren.Cmis.XmlSerializer.Message
{
	public partial class CmisSerializerWriter
	{
		/// <summary>
		/// Writes the folder-tree request. Both arguments must be non-null, and the writer is
		/// checked first, so a call with both null reports "writer". Nothing reaches the writer
		/// until both checks pass, so a rejected call leaves the output untouched. The method is
		/// protected virtual, and a subclass can replace the whole element.
		/// </summary>
		protected virtual void WriteGetFolderTree(XmlWriter writer, GetFolderTreeRequest data)
		{
			if (writer == null) {
				throw new ArgumentNullException("writer");
			}
			if (data == null) {
				throw new ArgumentNullException("data");
			}

			// The order of the calls below is the order of the child elements in the output:
			// repository id, folder id, then the optional parameters, then extensions. Moving a
			// call changes the document's element sequence.
			writer.WriteStartElement(CmisConstants.PrefixMess, CmisConstants.Elements.GetFolderTree, CmisConstants.CmisMessageNamespace);
			// RepositoryId and FolderId have no null test and are emitted on every call. Only the
			// parameters guarded by the checks below are left out when they are unset.
			writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.RepositoryId, CmisConstants.CmisMessageNamespace, data.RepositoryId);
			writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.FolderId, CmisConstants.CmisMessageNamespace, data.FolderId);
			// A nullable value compared with null tests for HasValue, so an unset depth produces
			// no Depth element at all rather than an empty one. The invariant culture fixes the
			// text: a depth of -1 is written as "-1" even under a thread culture with a different
			// negative sign.
			if (data.Depth != null) {
				writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.Depth, CmisConstants.CmisMessageNamespace, data.Depth.Value.ToString(CultureInfo.InvariantCulture));
			}
			if (data.Filter != null) {
				writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.Filter, CmisConstants.CmisMessageNamespace, data.Filter);
			}
			if (data.IncludeAllowableActions != null) {
				// XmlConvert.ToString on a bool yields the lowercase "true" or "false" of XML
				// Schema booleans, not the "True" or "False" that bool.ToString gives. Every flag
				// in this file is written this way.
				writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.IncludeAllowableActions, CmisConstants.CmisMessageNamespace, XmlConvert.ToString(data.IncludeAllowableActions.Value));
			}
			if (data.IncludeRelationships != null) {
				// The enum value goes through a helper that receives the prefix, element name and
				// namespace explicitly, so it lands in the same message namespace as its sibling
				// elements.
				this.WriteRelationshipQueryTypeEnum(writer, data.IncludeRelationships.Value, CmisConstants.PrefixMess, CmisConstants.Elements.IncludeRelationships, CmisConstants.CmisMessageNamespace);
			}
			if (data.RenditionFilter != null) {
				writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.RenditionFilter, CmisConstants.CmisMessageNamespace, data.RenditionFilter);
			}
			if (data.IncludePathSegment != null) {
				writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.IncludePathSegment, CmisConstants.CmisMessageNamespace, XmlConvert.ToString(data.IncludePathSegment.Value));
			}
			// Extensions come after every optional parameter and just before the wrapper closes.
			// Every request writer in this file passes true as the last argument.
			this.WriteExtension(writer, data.Extensions, CmisConstants.PrefixMess, CmisConstants.CmisMessageNamespace, true);
			writer.WriteEndElement();
		}
		/// <summary>
		/// The response is enumerated as IObjectInFolderContainer items, and each item becomes one
		/// Objects element through WriteFolderContainer, in enumeration order. An empty response
		/// yields a wrapper with no children.
		/// </summary>
		protected virtual void WriteGetFolderTreeResponse(XmlWriter writer, GetFolderTreeResponse data)
		{
			if (writer == null) {
				throw new ArgumentNullException("writer");
			}
			if (data == null) {
				throw new ArgumentNullException("data");
			}

			writer.WriteStartElement(CmisConstants.PrefixMess, CmisConstants.Elements.GetFolderTreeResponse, CmisConstants.CmisMessageNamespace);
			foreach (IObjectInFolderContainer o in data) {
				this.WriteFolderContainer(writer, o, CmisConstants.Elements.Objects, CmisConstants.PrefixMess, CmisConstants.CmisMessageNamespace);
			}
			writer.WriteEndElement();
		}
		/// <summary>
		/// Follows the folder-tree request pattern but is keyed by ObjectId. It has no depth or
		/// path-segment flag and adds the policy-id and ACL flags after the rendition filter.
		/// </summary>
		protected virtual void WriteGetObject(XmlWriter writer, GetObjectRequest data)
		{
			if (writer == null) {
				throw new ArgumentNullException("writer");
			}
			if (data == null) {
				throw new ArgumentNullException("data");
			}

			writer.WriteStartElement(CmisConstants.PrefixMess, CmisConstants.Elements.GetObject, CmisConstants.CmisMessageNamespace);
			writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.RepositoryId, CmisConstants.CmisMessageNamespace, data.RepositoryId);
			writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.ObjectId, CmisConstants.CmisMessageNamespace, data.ObjectId);
			if (data.Filter != null) {
				writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.Filter, CmisConstants.CmisMessageNamespace, data.Filter);
			}
			if (data.IncludeAllowableActions != null) {
				writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.IncludeAllowableActions, CmisConstants.CmisMessageNamespace, XmlConvert.ToString(data.IncludeAllowableActions.Value));
			}
			if (data.IncludeRelationships != null) {
				this.WriteRelationshipQueryTypeEnum(writer, data.IncludeRelationships.Value, CmisConstants.PrefixMess, CmisConstants.Elements.IncludeRelationships, CmisConstants.CmisMessageNamespace);
			}
			if (data.RenditionFilter != null) {
				writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.RenditionFilter, CmisConstants.CmisMessageNamespace, data.RenditionFilter);
			}
			if (data.IncludePolicyIds != null) {
				writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.IncludePolicyIds, CmisConstants.CmisMessageNamespace, XmlConvert.ToString(data.IncludePolicyIds.Value));
			}
			if (data.IncludeAcl != null) {
				// The property IncludeAcl is written under the element constant IncludeACL. The
				// same pairing appears in the path and latest-version requests.
				writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.IncludeACL, CmisConstants.CmisMessageNamespace, XmlConvert.ToString(data.IncludeAcl.Value));
			}
			this.WriteExtension(writer, data.Extensions, CmisConstants.PrefixMess, CmisConstants.CmisMessageNamespace, true);
			writer.WriteEndElement();
		}
		/// <summary>
		/// The Path element takes the place of ObjectId. The optional parameters and their order
		/// are otherwise the same as in WriteGetObject.
		/// </summary>
		protected virtual void WriteGetObjectByPath(XmlWriter writer, GetObjectByPathRequest data)
		{
			if (writer == null) {
				throw new ArgumentNullException("writer");
			}
			if (data == null) {
				throw new ArgumentNullException("data");
			}

			writer.WriteStartElement(CmisConstants.PrefixMess, CmisConstants.Elements.GetObjectByPath, CmisConstants.CmisMessageNamespace);
			writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.RepositoryId, CmisConstants.CmisMessageNamespace, data.RepositoryId);
			writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.Path, CmisConstants.CmisMessageNamespace, data.Path);
			if (data.Filter != null) {
				writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.Filter, CmisConstants.CmisMessageNamespace, data.Filter);
			}
			if (data.IncludeAllowableActions != null) {
				writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.IncludeAllowableActions, CmisConstants.CmisMessageNamespace, XmlConvert.ToString(data.IncludeAllowableActions.Value));
			}
			if (data.IncludeRelationships != null) {
				this.WriteRelationshipQueryTypeEnum(writer, data.IncludeRelationships.Value, CmisConstants.PrefixMess, CmisConstants.Elements.IncludeRelationships, CmisConstants.CmisMessageNamespace);
			}
			if (data.RenditionFilter != null) {
				writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.RenditionFilter, CmisConstants.CmisMessageNamespace, data.RenditionFilter);
			}
			if (data.IncludePolicyIds != null) {
				writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.IncludePolicyIds, CmisConstants.CmisMessageNamespace, XmlConvert.ToString(data.IncludePolicyIds.Value));
			}
			if (data.IncludeAcl != null) {
				writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.IncludeACL, CmisConstants.CmisMessageNamespace, XmlConvert.ToString(data.IncludeAcl.Value));
			}
			this.WriteExtension(writer, data.Extensions, CmisConstants.PrefixMess, CmisConstants.CmisMessageNamespace, true);
			writer.WriteEndElement();
		}
		/// <summary>
		/// The response object itself is handed to WriteObjectInfo as the object to write, under
		/// the element name Object. This method only wraps that output and adds nothing of its own.
		/// </summary>
		protected virtual void WriteGetObjectByPathResponse(XmlWriter writer, GetObjectByPathResponse data)
		{
			if (writer == null) {
				throw new ArgumentNullException("writer");
			}

			if (data == null) {
				throw new ArgumentNullException("data");
			}

			writer.WriteStartElement(CmisConstants.PrefixMess, CmisConstants.Elements.GetObjectByPathResponse, CmisConstants.CmisMessageNamespace);
			this.WriteObjectInfo(writer, data, CmisConstants.Elements.Object, CmisConstants.PrefixMess, CmisConstants.CmisMessageNamespace);
			writer.WriteEndElement();
		}
		/// <summary>
		/// Major is written right after the two identifiers and before Filter, so in this request
		/// it comes ahead of the shared optional parameters.
		/// </summary>
		protected virtual void WriteGetObjectOfLatestVersion(XmlWriter writer, GetObjectOfLatestVersionRequest data)
		{
			if (writer == null) {
				throw new ArgumentNullException("writer");
			}
			if (data == null) {
				throw new ArgumentNullException("data");
			}

			writer.WriteStartElement(CmisConstants.PrefixMess, CmisConstants.Elements.GetObjectOfLatestVersion, CmisConstants.CmisMessageNamespace);
			writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.RepositoryId, CmisConstants.CmisMessageNamespace, data.RepositoryId);
			writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.ObjectId, CmisConstants.CmisMessageNamespace, data.ObjectId);
			if (data.Major != null) {
				writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.Major, CmisConstants.CmisMessageNamespace, XmlConvert.ToString(data.Major.Value));
			}
			if (data.Filter != null) {
				writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.Filter, CmisConstants.CmisMessageNamespace, data.Filter);
			}
			if (data.IncludeAllowableActions != null) {
				writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.IncludeAllowableActions, CmisConstants.CmisMessageNamespace, XmlConvert.ToString(data.IncludeAllowableActions.Value));
			}
			if (data.IncludeRelationships != null) {
				this.WriteRelationshipQueryTypeEnum(writer, data.IncludeRelationships.Value, CmisConstants.PrefixMess, CmisConstants.Elements.IncludeRelationships, CmisConstants.CmisMessageNamespace);
			}
			if (data.RenditionFilter != null) {
				writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.RenditionFilter, CmisConstants.CmisMessageNamespace, data.RenditionFilter);
			}
			if (data.IncludePolicyIds != null) {
				writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.IncludePolicyIds, CmisConstants.CmisMessageNamespace, XmlConvert.ToString(data.IncludePolicyIds.Value));
			}
			if (data.IncludeAcl != null) {
				writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.IncludeACL, CmisConstants.CmisMessageNamespace, XmlConvert.ToString(data.IncludeAcl.Value));
			}
			this.WriteExtension(writer, data.Extensions, CmisConstants.PrefixMess, CmisConstants.CmisMessageNamespace, true);
			writer.WriteEndElement();
		}
		/// <summary>
		/// Same shape as the GetObject and GetObjectByPath responses. Only the wrapper element name
		/// differs, and the object data comes from the response itself.
		/// </summary>
		protected virtual void WriteGetObjectOfLatestVersionResponse(XmlWriter writer, GetObjectOfLatestVersionResponse data)
		{
			if (writer == null) {
				throw new ArgumentNullException("writer");
			}

			if (data == null) {
				throw new ArgumentNullException("data");
			}

			writer.WriteStartElement(CmisConstants.PrefixMess, CmisConstants.Elements.GetObjectOfLatestVersionResponse, CmisConstants.CmisMessageNamespace);
			this.WriteObjectInfo(writer, data, CmisConstants.Elements.Object, CmisConstants.PrefixMess, CmisConstants.CmisMessageNamespace);
			writer.WriteEndElement();
		}
		/// <summary>
		/// Uses IncludeRelativePathSegment in place of the policy-id and ACL flags of the
		/// single-object requests.
		/// </summary>
		protected virtual void WriteGetObjectParents(XmlWriter writer, GetObjectParentsRequest data)
		{
			if (writer == null) {
				throw new ArgumentNullException("writer");
			}
			if (data == null) {
				throw new ArgumentNullException("data");
			}

			writer.WriteStartElement(CmisConstants.PrefixMess, CmisConstants.Elements.GetObjectParents, CmisConstants.CmisMessageNamespace);
			writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.RepositoryId, CmisConstants.CmisMessageNamespace, data.RepositoryId);
			writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.ObjectId, CmisConstants.CmisMessageNamespace, data.ObjectId);
			if (data.Filter != null) {
				writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.Filter, CmisConstants.CmisMessageNamespace, data.Filter);
			}
			if (data.IncludeAllowableActions != null) {
				writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.IncludeAllowableActions, CmisConstants.CmisMessageNamespace, XmlConvert.ToString(data.IncludeAllowableActions.Value));
			}
			if (data.IncludeRelationships != null) {
				this.WriteRelationshipQueryTypeEnum(writer, data.IncludeRelationships.Value, CmisConstants.PrefixMess, CmisConstants.Elements.IncludeRelationships, CmisConstants.CmisMessageNamespace);
			}
			if (data.RenditionFilter != null) {
				writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.RenditionFilter, CmisConstants.CmisMessageNamespace, data.RenditionFilter);
			}
			if (data.IncludeRelativePathSegment != null) {
				writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.IncludeRelativePathSegment, CmisConstants.CmisMessageNamespace, XmlConvert.ToString(data.IncludeRelativePathSegment.Value));
			}
			this.WriteExtension(writer, data.Extensions, CmisConstants.PrefixMess, CmisConstants.CmisMessageNamespace, true);
			writer.WriteEndElement();
		}
		/// <summary>
		/// Each IObjectParent from the response becomes one Parents element through
		/// WriteObjectParentsInFolder, in enumeration order. An empty response writes only the
		/// wrapper.
		/// </summary>
		protected virtual void WriteGetObjectParentsResponse(XmlWriter writer, GetObjectParentsResponse data)
		{
			if (writer == null) {
				throw new ArgumentNullException("writer");
			}
			if (data == null) {
				throw new ArgumentNullException("data");
			}

			writer.WriteStartElement(CmisConstants.PrefixMess, CmisConstants.Elements.GetObjectParentsResponse, CmisConstants.CmisMessageNamespace);
			foreach (IObjectParent o in data) {
				this.WriteObjectParentsInFolder(writer, o, CmisConstants.Elements.Parents, CmisConstants.PrefixMess, CmisConstants.CmisMessageNamespace);
			}
			writer.WriteEndElement();
		}
		/// <summary>
		/// The relationships request adds a subtype flag, direction, type id and paging to the
		/// usual filter and allowable-actions parameters. These are written in the order of the
		/// calls below.
		/// </summary>
		protected virtual void WriteGetObjectRelationships(XmlWriter writer, GetObjectRelationshipsRequest data)
		{
			if (writer == null) {
				throw new ArgumentNullException("writer");
			}
			if (data == null) {
				throw new ArgumentNullException("data");
			}

			writer.WriteStartElement(CmisConstants.PrefixMess, CmisConstants.Elements.GetObjectRelationships, CmisConstants.CmisMessageNamespace);
			writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.RepositoryId, CmisConstants.CmisMessageNamespace, data.RepositoryId);
			writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.ObjectId, CmisConstants.CmisMessageNamespace, data.ObjectId);
			if (data.IncludeSubRelationshipTypes != null) {
				writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.IncludeSubRelationshipTypes, CmisConstants.CmisMessageNamespace, XmlConvert.ToString(data.IncludeSubRelationshipTypes.Value));
			}
			if (data.RelationshipDirection != null) {
				// Unlike WriteRelationshipQueryTypeEnum, this helper receives only the element
				// name and no prefix or namespace, so the prefix and namespace of the direction
				// element are chosen inside the helper.
				this.WriteRelationshipDirectionEnum(writer, data.RelationshipDirection.Value, CmisConstants.Elements.RelationshipDirection);
			}
			if (data.TypeId != null) {
				writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.TypeId, CmisConstants.CmisMessageNamespace, data.TypeId);
			}
			if (data.Filter != null) {
				writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.Filter, CmisConstants.CmisMessageNamespace, data.Filter);
			}
			if (data.IncludeAllowableActions != null) {
				writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.IncludeAllowableActions, CmisConstants.CmisMessageNamespace, XmlConvert.ToString(data.IncludeAllowableActions.Value));
			}
			// MaxItems and SkipCount are each omitted on their own when unset, so a request can
			// carry SkipCount without MaxItems. For example, MaxItems 25 and SkipCount 50 are
			// written as "25" then "50", in invariant-culture digits.
			if (data.MaxItems != null) {
				writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.MaxItems, CmisConstants.CmisMessageNamespace, data.MaxItems.Value.ToString(CultureInfo.InvariantCulture));

			}
			if (data.SkipCount != null) {
				writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.SkipCount, CmisConstants.CmisMessageNamespace, data.SkipCount.Value.ToString(CultureInfo.InvariantCulture));
			}
			this.WriteExtension(writer, data.Extensions, CmisConstants.PrefixMess, CmisConstants.CmisMessageNamespace, true);
			writer.WriteEndElement();
		}
		protected virtual void WriteGetObjectRelationshipsResponse(XmlWriter writer, GetObjectRelationshipsResponse data)
		{
			if (writer == null) {
				throw new ArgumentNullException("writer");
			}

			if (data == null) {
				throw new ArgumentNullException("data");
			}

			// Two elements are opened here. The wrapper holds one Objects element, and everything
			// that follows is written inside that Objects element: the objects, HasMoreItems,
			// NumItems and extensions.
			writer.WriteStartElement(CmisConstants.PrefixMess, CmisConstants.Elements.GetObjectRelationshipsResponse, CmisConstants.CmisMessageNamespace);
			writer.WriteStartElement(CmisConstants.PrefixMess, CmisConstants.Elements.Objects, CmisConstants.CmisMessageNamespace);
			foreach (IObjectInfo o in data) {
				// Each object is passed to WriteObjectInfo with the element name Objects as well,
				// so every object element nests inside the outer Objects element opened just
				// above.
				this.WriteObjectInfo(writer, o, CmisConstants.Elements.Objects, CmisConstants.PrefixMess, CmisConstants.CmisMessageNamespace);
			}
			// HasMoreItems has no null test and is always written as an XML boolean. NumItems
			// appears only when set; for example, 120 is written as "120".
			writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.HasMoreItems, CmisConstants.CmisMessageNamespace, XmlConvert.ToString(data.HasMoreItems));
			if (data.NumItems != null) {
				writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.NumItems, CmisConstants.CmisMessageNamespace, data.NumItems.Value.ToString(CultureInfo.InvariantCulture));
			}
			// Extensions here go through WriteAny instead of the WriteExtension call used by the
			// request writers, and they stay inside the outer Objects element.
			WriteAny(writer, data.Extensions);
			// The first end call closes the Objects element and the second closes the response
			// wrapper. Dropping either would leave anything written later nested inside this
			// response.
			writer.WriteEndElement();
			writer.WriteEndElement();
		}
		protected virtual void WriteGetObjectResponse(XmlWriter writer, GetObjectResponse data)
		{
			if (writer == null) {
				throw new ArgumentNullException("writer");
			}
			if (data == null) {
				throw new ArgumentNullException("data");
			}

			writer.WriteStartElement(CmisConstants.PrefixMess, CmisConstants.Elements.GetObjectResponse, CmisConstants.CmisMessageNamespace);
			this.WriteObjectInfo(writer, data, CmisConstants.Elements.Object, CmisConstants.PrefixMess, CmisConstants.CmisMessageNamespace);
			writer.WriteEndElement();
		}
		/// <summary>
		/// Writes only the two identifiers, an optional filter and extensions. None of the flags of
		/// the object requests appear here.
		/// </summary>
		protected virtual void WriteGetProperties(XmlWriter writer, GetPropertiesRequest data)
		{
			if (writer == null) {
				throw new ArgumentNullException("writer");
			}
			if (data == null) {
				throw new ArgumentNullException("data");
			}

			writer.WriteStartElement(CmisConstants.PrefixMess, CmisConstants.Elements.GetProperties, CmisConstants.CmisMessageNamespace);
			writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.RepositoryId, CmisConstants.CmisMessageNamespace, data.RepositoryId);
			writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.ObjectId, CmisConstants.CmisMessageNamespace, data.ObjectId);
			if (data.Filter != null) {
				writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.Filter, CmisConstants.CmisMessageNamespace, data.Filter);
			}
			this.WriteExtension(writer, data.Extensions, CmisConstants.PrefixMess, CmisConstants.CmisMessageNamespace, true);
			writer.WriteEndElement();
		}
		protected virtual void WriteGetPropertiesOfLatestVersion(XmlWriter writer, GetPropertiesOfLatestVersionRequest data)
		{
			if (writer == null) {
				throw new ArgumentNullException("writer");
			}
			if (data == null) {
				throw new ArgumentNullException("data");
			}

			// As in the latest-version object request, Major sits between ObjectId and Filter.
			writer.WriteStartElement(CmisConstants.PrefixMess, CmisConstants.Elements.GetPropertiesOfLatestVersion, CmisConstants.CmisMessageNamespace);
			writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.RepositoryId, CmisConstants.CmisMessageNamespace, data.RepositoryId);
			writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.ObjectId, CmisConstants.CmisMessageNamespace, data.ObjectId);
			if (data.Major != null) {
				writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.Major, CmisConstants.CmisMessageNamespace, XmlConvert.ToString(data.Major.Value));
			}
			if (data.Filter != null) {
				writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.Filter, CmisConstants.CmisMessageNamespace, data.Filter);
			}
			this.WriteExtension(writer, data.Extensions, CmisConstants.PrefixMess, CmisConstants.CmisMessageNamespace, true);
			writer.WriteEndElement();
		}
		/// <summary>
		/// Passes the response to WriteProperties with the prefix and namespace but no element
		/// name. This writer and WriteGetPropertiesResponse differ only in their wrapper name.
		/// </summary>
		protected virtual void WriteGetPropertiesOfLatestVersionResponse(XmlWriter writer, GetPropertiesOfLatestVersionResponse data)
		{
			if (writer == null) {
				throw new ArgumentNullException("writer");
			}
			if (data == null) {
				throw new ArgumentNullException("data");
			}

			writer.WriteStartElement(CmisConstants.PrefixMess, CmisConstants.Elements.GetPropertiesOfLatestVersionResponse, CmisConstants.CmisMessageNamespace);
			this.WriteProperties(writer, data, CmisConstants.PrefixMess, CmisConstants.CmisMessageNamespace);
			writer.WriteEndElement();
		}
		protected virtual void WriteGetPropertiesResponse(XmlWriter writer, GetPropertiesResponse data)
		{
			if (writer == null) {
				throw new ArgumentNullException("writer");
			}
			if (data == null) {
				throw new ArgumentNullException("data");
			}

			writer.WriteStartElement(CmisConstants.PrefixMess, CmisConstants.Elements.GetPropertiesResponse, CmisConstants.CmisMessageNamespace);
			this.WriteProperties(writer, data, CmisConstants.PrefixMess, CmisConstants.CmisMessageNamespace);
			writer.WriteEndElement();
		}
		/// <summary>
		/// Uses RenditionFilter rather than Filter and pages with MaxItems and SkipCount. These are
		/// converted as in the relationships request and each is omitted on its own when unset.
		/// </summary>
		protected virtual void WriteGetRenditions(XmlWriter writer, GetRenditionsRequest data)
		{
			if (writer == null) {
				throw new ArgumentNullException("writer");
			}
			if (data == null) {
				throw new ArgumentNullException("data");
			}

			writer.WriteStartElement(CmisConstants.PrefixMess, CmisConstants.Elements.GetRenditions, CmisConstants.CmisMessageNamespace);
			writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.RepositoryId, CmisConstants.CmisMessageNamespace, data.RepositoryId);
			writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.ObjectId, CmisConstants.CmisMessageNamespace, data.ObjectId);
			if (data.RenditionFilter != null) {
				writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.RenditionFilter, CmisConstants.CmisMessageNamespace, data.RenditionFilter);
			}
			if (data.MaxItems != null) {
				writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.MaxItems, CmisConstants.CmisMessageNamespace, data.MaxItems.Value.ToString(CultureInfo.InvariantCulture));

			}
			if (data.SkipCount != null) {
				writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.SkipCount, CmisConstants.CmisMessageNamespace, data.SkipCount.Value.ToString(CultureInfo.InvariantCulture));
			}
			this.WriteExtension(writer, data.Extensions, CmisConstants.PrefixMess, CmisConstants.CmisMessageNamespace, true);
			writer.WriteEndElement();
		}
		/// <summary>
		/// Carries no repository id. Its wrapper holds only the extensions.
		/// </summary>
		protected virtual void WriteGetRepositories(XmlWriter writer, GetRepositoriesRequest data)
		{
			if (writer == null) {
				throw new ArgumentNullException("writer");
			}
			if (data == null) {
				throw new ArgumentNullException("data");
			}

			writer.WriteStartElement(CmisConstants.PrefixMess, CmisConstants.Elements.GetRepositories, CmisConstants.CmisMessageNamespace);
			this.WriteExtension(writer, data.Extensions, CmisConstants.PrefixMess, CmisConstants.CmisMessageNamespace, true);
			writer.WriteEndElement();
		}
		/// <summary>
		/// Each repository in the response gets its own Repositories element holding its id, its
		/// name and its extensions, in enumeration order. Apart from Extensions, nothing else the
		/// repository carries is written.
		/// </summary>
		protected virtual void WriteGetRepositoriesResponse(XmlWriter writer, GetRepositoriesResponse data)
		{
			if (writer == null) {
				throw new ArgumentNullException("writer");
			}
			if (data == null) {
				throw new ArgumentNullException("data");
			}

			writer.WriteStartElement(CmisConstants.PrefixMess, CmisConstants.Elements.GetRepositoriesResponse, CmisConstants.CmisMessageNamespace);
			foreach (IRepositoryInfo o in data) {
				writer.WriteStartElement(CmisConstants.PrefixMess, CmisConstants.Elements.Repositories, CmisConstants.CmisMessageNamespace);
				// The null test runs after the Repositories start tag for this entry has been
				// written. A null entry therefore throws InvalidOperationException when that tag
				// and every earlier repository are already in the writer.
				if (o == null) {
					// string.Format puts "IRepositoryInfo" into the message's single placeholder,
					// so the error names the kind of element that was null.
					throw new InvalidOperationException(string.Format(CmisSerializerExceptionMessages.Element0CannotBeNull, "IRepositoryInfo"));
				}
				// Id is written under the RepositoryId element name and Name under RepositoryName,
				// neither with a null check.
				writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.RepositoryId, CmisConstants.CmisMessageNamespace, o.Id);
				writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.RepositoryName, CmisConstants.CmisMessageNamespace, o.Name);
				// Repository extensions use WriteAny, as in the relationships response, rather
				// than WriteExtension.
				this.WriteAny(writer, o.Extensions);
				writer.WriteEndElement();
			}
			writer.WriteEndElement();
		}
	}
}
