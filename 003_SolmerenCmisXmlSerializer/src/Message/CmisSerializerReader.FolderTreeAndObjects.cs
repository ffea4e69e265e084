/*
 * Parses the XML request and response messages for the folder-tree, get-object,
 * get-object-by-path, latest-version and object-parents operations into their message objects, as
 * one part of the partial CmisSerializerReader. Each request reader checks for its wrapper element
 * in the CMIS message namespace and steps inside it. It then requires the repository id and a
 * second mandatory identifier, in that order. After that it picks up optional elements in a fixed
 * sequence and hands any remaining content to ReadExtension before the closing tag. Response
 * readers pass the payload to ReadObjectInfo or ReadObjectInFolderContainerTypeList, or loop over
 * parent entries. Each lambda assigns locals declared before it, and the enclosing method uses
 * those locals after the lambda returns.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using Solmeren.Cmis.Abstractions;
using Solmeren.Cmis.Abstractions.Bindings;
using Solmeren.Cmis.Abstractions.Bindings.Messaging;

namespace Solmeren.Cmis.XmlSerializer.Message {
	public partial class CmisSerializerReader : ICmisXmlReader {

		#region Protected methods

		/// <summary>
		/// Reads a getFolderTree request. repositoryId and folderId are mandatory and must come
		/// first. depth, filter, includeAllowableActions, includeRelationships, renditionFilter and
		/// includePathSegment are optional and are recognised only in that order. An absent option
		/// stays null in the returned request, so "not sent" stays distinct from an explicit false
		/// or zero.
		/// </summary>
		protected virtual GetFolderTreeRequest ReadGetFolderTree (XmlReader reader) {
			if (reader == null) throw new ArgumentNullException("reader");
			// The reader must already be on the wrapper element. IsStartElement first moves past
			// whitespace and comments to content, then compares both local name and namespace, so
			// an element with the same name in another namespace is rejected here.
			if (!reader.IsStartElement (CmisConstants.Elements.GetFolderTree, CmisConstants.CmisMessageNamespace))
				throw CreateXmlExceptionWithCurrentLineInfo(
					reader, 
					string.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, 
						CmisConstants.Elements.GetFolderTree, CmisConstants.CmisMessageNamespace));

			// Moves inside the wrapper. For a self-closing wrapper such as <getFolderTree/> this
			// steps past it entirely, and the repositoryId check below then throws, which is how
			// an empty request is rejected.
			reader.ReadStartElement();

			// Optional values start as null and are set only when their element is present and
			// passes IsStartElementWithoutNill.
			string filter=null;
			bool? includeAllowableActions=null; 
			IncludeRelationships? includeRelationships=null;
			string renditionFilter=null;
			bool? includePathSegment=null;
			int? depth=null;
			IDictionary<string, Object> extension = null;

			// repositoryId is checked outside the lambda, before any content is read, so a missing
			// first element is reported at the position just after the wrapper's start tag.
			if (!reader.IsStartElement (CmisConstants.Elements.RepositoryId, CmisConstants.CmisMessageNamespace))
				throw CreateXmlExceptionWithCurrentLineInfo(
					reader, 
					string.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, 
						CmisConstants.Elements.RepositoryId, CmisConstants.CmisMessageNamespace));

			// repositoryId and folderId receive the string from ReadElementContentAsString, which
			// compiles only through an implicit conversion from string to these types.
			RepositoryId repositoryId=null;
			FolderId folderId=null;
			WrapReadExceptionIntoXmlException (reader,
				() => {
					// ReadElementContentAsString returns the text and moves the reader past the
					// element's end tag onto the next sibling, which lets the next IsStartElement
					// check see the following field.
					repositoryId=reader.ReadElementContentAsString();
					if (!reader.IsStartElement (CmisConstants.Elements.FolderId, CmisConstants.CmisMessageNamespace))
						throw CreateXmlExceptionWithCurrentLineInfo(
							reader, 
							string.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, 
								CmisConstants.Elements.FolderId, CmisConstants.CmisMessageNamespace));
					folderId=reader.ReadElementContentAsString();
					// Each optional element is tested once, in this fixed order, and an element
					// placed before its slot is not looked at again. Depth text must parse as
					// xs:int: "-1" gives depth -1, while non-numeric text makes
					// ReadElementContentAsInt throw.
					if (IsStartElementWithoutNill (reader, CmisConstants.Elements.Depth, CmisConstants.CmisMessageNamespace))
						depth=reader.ReadElementContentAsInt();
					if (IsStartElementWithoutNill (reader, CmisConstants.Elements.Filter, CmisConstants.CmisMessageNamespace))
						filter=reader.ReadElementContentAsString();
					if (IsStartElementWithoutNill (reader, CmisConstants.Elements.IncludeAllowableActions, CmisConstants.CmisMessageNamespace))
						includeAllowableActions=reader.ReadElementContentAsBoolean();
					if (IsStartElementWithoutNill (reader, CmisConstants.Elements.IncludeRelationships, CmisConstants.CmisMessageNamespace))
						includeRelationships=ReadIncludeRelationshipsEnum (reader, CmisConstants.Elements.IncludeRelationships, CmisConstants.CmisMessageNamespace);
					if (IsStartElementWithoutNill (reader, CmisConstants.Elements.RenditionFilter, CmisConstants.CmisMessageNamespace))
						renditionFilter=reader.ReadElementContentAsString();
					if (IsStartElementWithoutNill (reader, CmisConstants.Elements.IncludePathSegment, CmisConstants.CmisMessageNamespace))
						includePathSegment=reader.ReadElementContentAsBoolean();
					// ReadExtension runs after every known option, so whatever is left before the
					// closing tag is handed to it.
					extension=ReadExtension (reader);
				});

			// ReadEndElement requires the reader to be on the wrapper's end tag; if other content
			// is still pending, XmlReader throws here.
			reader.ReadEndElement();

			return new GetFolderTreeRequest(repositoryId, folderId, depth, filter, includeAllowableActions, 
				includeRelationships, renditionFilter, includePathSegment, extension);
		}

		/// <summary>
		/// Reads a getFolderTreeResponse whose optional objects element holds the tree of
		/// containers. A self-closing response, or one without an objects element, yields a
		/// response with a null container sequence rather than an empty one.
		/// </summary>
		protected virtual GetFolderTreeResponse ReadGetFolderTreeResponse (XmlReader reader) {
			if (reader == null) throw new ArgumentNullException("reader");
			if (!reader.IsStartElement (CmisConstants.Elements.GetFolderTreeResponse, CmisConstants.CmisMessageNamespace))
				throw CreateXmlExceptionWithCurrentLineInfo(
					reader, 
					string.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, 
						CmisConstants.Elements.GetFolderTreeResponse, CmisConstants.CmisMessageNamespace));

			// This flag is true when the response element has content, that is, when it is not
			// self-closing. It must be captured before ReadStartElement, because after that call
			// the reader sits on a different node.
			bool isEmptyElement = ! reader.IsEmptyElement;
			reader.ReadStartElement();
			IEnumerable<IObjectInFolderContainer> containers=null;
			// Only a non-empty element has an end tag, and ReadEndElement after reading past a
			// self-closing element would throw. For that reason both the content read and the
			// end-tag read are skipped in that case.
			if (isEmptyElement) {
				WrapReadExceptionIntoXmlException (reader,
				() => {
					if (reader.IsStartElement (CmisConstants.Elements.Objects, CmisConstants.CmisMessageNamespace)) {
						// reader.Depth is taken after ReadStartElement, so it is the depth of the
						// response's children: a response at depth 0 gives 1. ToList reads the
						// whole sequence inside this lambda, before ReadEndElement moves on. A
						// deferred sequence enumerated later would read from a different reader
						// position.
						containers=ReadObjectInFolderContainerTypeList (reader, CmisConstants.Elements.Objects, reader.Depth).ToList();
					}
				});
				reader.ReadEndElement();
			}

			return new GetFolderTreeResponse (containers);
		}

		/// <summary>
		/// Reads a getObject request. repositoryId and then objectId are mandatory. They are
		/// followed by the optional filter, includeAllowableActions, includeRelationships,
		/// renditionFilter, includePolicyIds and includeACL in that order, and then extensions.
		/// </summary>
		protected virtual GetObjectRequest ReadGetObject (XmlReader reader) {
			if (reader == null) throw new ArgumentNullException("reader");
			if (!reader.IsStartElement (CmisConstants.Elements.GetObject, CmisConstants.CmisMessageNamespace))
				throw CreateXmlExceptionWithCurrentLineInfo(
					reader, 
					string.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, 
						CmisConstants.Elements.GetObject, CmisConstants.CmisMessageNamespace));

			reader.ReadStartElement();

			string filter=null;
			bool? includeAllowableActions=null; 
			IncludeRelationships? includeRelationships=null;
			string renditionFilter=null;
			bool? includePolicyIds=null;
			bool? icludeACL=null;
			IDictionary<string, Object> extension = null;

			if (!reader.IsStartElement (CmisConstants.Elements.RepositoryId, CmisConstants.CmisMessageNamespace))
				throw CreateXmlExceptionWithCurrentLineInfo(
					reader, 
					string.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, 
						CmisConstants.Elements.RepositoryId, CmisConstants.CmisMessageNamespace));

			RepositoryId repositoryId=null;
			ObjectId objectId = null;
			WrapReadExceptionIntoXmlException (reader,
				() => {
					// Uses the same sequencing as ReadGetFolderTree: each ReadElementContentAs
					// call leaves the reader on the next sibling, so the objectId check succeeds
					// only when objectId directly follows repositoryId.
					repositoryId=reader.ReadElementContentAsString();
					if (!reader.IsStartElement (CmisConstants.Elements.ObjectId, CmisConstants.CmisMessageNamespace))
						throw CreateXmlExceptionWithCurrentLineInfo(
							reader, 
							string.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, 
								CmisConstants.Elements.ObjectId, CmisConstants.CmisMessageNamespace));
					objectId=reader.ReadElementContentAsString();
					// Boolean options take xs:boolean text, so "true", "false", "1" and "0" are
					// all accepted; other text makes ReadElementContentAsBoolean throw.
					if (IsStartElementWithoutNill (reader, CmisConstants.Elements.Filter, CmisConstants.CmisMessageNamespace))
						filter=reader.ReadElementContentAsString();
					if (IsStartElementWithoutNill (reader, CmisConstants.Elements.IncludeAllowableActions, CmisConstants.CmisMessageNamespace))
						includeAllowableActions=reader.ReadElementContentAsBoolean();
					if (IsStartElementWithoutNill (reader, CmisConstants.Elements.IncludeRelationships, CmisConstants.CmisMessageNamespace))
						includeRelationships=ReadIncludeRelationshipsEnum (reader, CmisConstants.Elements.IncludeRelationships, CmisConstants.CmisMessageNamespace);
					if (IsStartElementWithoutNill (reader, CmisConstants.Elements.RenditionFilter, CmisConstants.CmisMessageNamespace))
						renditionFilter=reader.ReadElementContentAsString();
					if (IsStartElementWithoutNill (reader, CmisConstants.Elements.IncludePolicyIds, CmisConstants.CmisMessageNamespace))
						includePolicyIds=reader.ReadElementContentAsBoolean();
					if (IsStartElementWithoutNill (reader, CmisConstants.Elements.IncludeACL, CmisConstants.CmisMessageNamespace))
						icludeACL=reader.ReadElementContentAsBoolean();
					// Extensions are read last, after includeACL, so anything after the known
					// options ends up here.
					extension=ReadExtension (reader);
				});

			reader.ReadEndElement();

			return new GetObjectRequest(repositoryId, objectId, filter, includeAllowableActions, includeRelationships, 
				renditionFilter, includePolicyIds, icludeACL, extension);
		}

		/// <summary>
		/// Reads a getObjectResponse whose single payload is the object element. There is no
		/// self-closing check, and ReadEndElement runs unconditionally, so this reader expects a
		/// closing tag after the object.
		/// </summary>
		protected virtual GetObjectResponse ReadGetObjectResponse (XmlReader reader) {
			if (reader == null) throw new ArgumentNullException("reader");
			if (!reader.IsStartElement (CmisConstants.Elements.GetObjectResponse, CmisConstants.CmisMessageNamespace))
				throw CreateXmlExceptionWithCurrentLineInfo(
					reader, 
					string.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, 
						CmisConstants.Elements.GetObjectResponse, CmisConstants.CmisMessageNamespace));

			reader.ReadStartElement();

			ObjectInfo objectData=null;
			WrapReadExceptionIntoXmlException (reader,
				() => {
					// The element name and namespace are passed in, so ReadObjectInfo receives the
					// name it is to read. The result is placed in the response unchanged.
					objectData=ReadObjectInfo (reader, CmisConstants.Elements.Object, CmisConstants.CmisMessageNamespace);
				});

			reader.ReadEndElement();

			return new GetObjectResponse (objectData);
		}

		/// <summary>
		/// Reads a getObjectByPath request. It follows ReadGetObject, except that the second
		/// mandatory element is path, which is kept as a plain string rather than an identifier
		/// type.
		/// </summary>
		protected virtual GetObjectByPathRequest ReadGetObjectByPath (XmlReader reader) {
			if (reader == null) throw new ArgumentNullException("reader");
			if (!reader.IsStartElement (CmisConstants.Elements.GetObjectByPath, CmisConstants.CmisMessageNamespace))
				throw CreateXmlExceptionWithCurrentLineInfo(
					reader, 
					string.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, 
						CmisConstants.Elements.GetObjectByPath, CmisConstants.CmisMessageNamespace));

			reader.ReadStartElement();

			string filter=null;
			bool? includeAllowableActions=null; 
			IncludeRelationships? includeRelationships=null;
			string renditionFilter=null;
			bool? includePolicyIds=null;
			bool? includeACL=null;
			IDictionary<string, Object> extension = null;

			if (!reader.IsStartElement (CmisConstants.Elements.RepositoryId, CmisConstants.CmisMessageNamespace))
				throw CreateXmlExceptionWithCurrentLineInfo(
					reader, 
					string.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, 
						CmisConstants.Elements.RepositoryId, CmisConstants.CmisMessageNamespace));

			RepositoryId repositoryId=null;
			string path=null;
			WrapReadExceptionIntoXmlException (reader,
				() => {
					repositoryId=reader.ReadElementContentAsString();
					if (!reader.IsStartElement (CmisConstants.Elements.Path, CmisConstants.CmisMessageNamespace))
						throw CreateXmlExceptionWithCurrentLineInfo(
							reader, 
							string.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, 
								CmisConstants.Elements.Path, CmisConstants.CmisMessageNamespace));
					// The path text is taken as it stands, with no normalisation or format check
					// here.
					path=reader.ReadElementContentAsString();
					if (IsStartElementWithoutNill (reader, CmisConstants.Elements.Filter, CmisConstants.CmisMessageNamespace))
						filter=reader.ReadElementContentAsString();
					if (IsStartElementWithoutNill (reader, CmisConstants.Elements.IncludeAllowableActions, CmisConstants.CmisMessageNamespace))
						includeAllowableActions=reader.ReadElementContentAsBoolean();
					if (IsStartElementWithoutNill (reader, CmisConstants.Elements.IncludeRelationships, CmisConstants.CmisMessageNamespace))
						includeRelationships=ReadIncludeRelationshipsEnum (reader, CmisConstants.Elements.IncludeRelationships, CmisConstants.CmisMessageNamespace);
					if (IsStartElementWithoutNill (reader, CmisConstants.Elements.RenditionFilter, CmisConstants.CmisMessageNamespace))
						renditionFilter=reader.ReadElementContentAsString();
					if (IsStartElementWithoutNill (reader, CmisConstants.Elements.IncludePolicyIds, CmisConstants.CmisMessageNamespace))
						includePolicyIds=reader.ReadElementContentAsBoolean();
					if (IsStartElementWithoutNill (reader, CmisConstants.Elements.IncludeACL, CmisConstants.CmisMessageNamespace))
						includeACL=reader.ReadElementContentAsBoolean();
					extension=ReadExtension (reader);
				});

			// Closes the wrapper after extensions; content left unread makes XmlReader throw at
			// this call.
			reader.ReadEndElement();

			return new GetObjectByPathRequest(repositoryId, path, filter, includeAllowableActions, includeRelationships, 
				renditionFilter, includePolicyIds, includeACL, extension);
		}

		/// <summary>
		/// Reads a getObjectByPathResponse the same way as ReadGetObjectResponse: one object
		/// element between the wrapper's start and end tags.
		/// </summary>
		protected virtual GetObjectByPathResponse ReadGetObjectByPathResponse (XmlReader reader) {
			if (reader == null) throw new ArgumentNullException("reader");
			if (!reader.IsStartElement (CmisConstants.Elements.GetObjectByPathResponse, CmisConstants.CmisMessageNamespace))
				throw CreateXmlExceptionWithCurrentLineInfo(
					reader, 
					string.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, 
						CmisConstants.Elements.GetObjectByPathResponse, CmisConstants.CmisMessageNamespace));

			reader.ReadStartElement();

			ObjectInfo objectData=null;
			WrapReadExceptionIntoXmlException (reader,
				() => {
					objectData=ReadObjectInfo (reader, CmisConstants.Elements.Object, CmisConstants.CmisMessageNamespace);
				});

			reader.ReadEndElement();

			return new GetObjectByPathResponse (objectData);
		}

		/// <summary>
		/// Reads a getObjectOfLatestVersion request: repositoryId, then objectId (held as a
		/// DocumentId), then an optional major flag ahead of the usual filter and include options.
		/// </summary>
		protected virtual GetObjectOfLatestVersionRequest ReadGetObjectOfLatestVersion (XmlReader reader) {
			if (reader == null) throw new ArgumentNullException("reader");
			if (!reader.IsStartElement (CmisConstants.Elements.GetObjectOfLatestVersion, CmisConstants.CmisMessageNamespace))
				throw CreateXmlExceptionWithCurrentLineInfo(
					reader, 
					string.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, 
						CmisConstants.Elements.GetObjectOfLatestVersion, CmisConstants.CmisMessageNamespace));

			reader.ReadStartElement();

			bool? major=null;
			string filter=null;
			bool? includeAllowableActions=null; 
			IncludeRelationships? includeRelationships=null;
			string renditionFilter=null;
			bool? includePolicyIds=null;
			bool? includeACL=null;
			IDictionary<string, Object> extension = null;

			if (!reader.IsStartElement (CmisConstants.Elements.RepositoryId, CmisConstants.CmisMessageNamespace))
				throw CreateXmlExceptionWithCurrentLineInfo(
					reader, 
					string.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, 
						CmisConstants.Elements.RepositoryId, CmisConstants.CmisMessageNamespace));

			RepositoryId repositoryId=null;
			DocumentId objectId=null;
			WrapReadExceptionIntoXmlException (reader,
				() => {
					repositoryId=reader.ReadElementContentAsString();
					if (!reader.IsStartElement (CmisConstants.Elements.ObjectId, CmisConstants.CmisMessageNamespace))
						throw CreateXmlExceptionWithCurrentLineInfo(
							reader, 
							string.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, 
								CmisConstants.Elements.ObjectId, CmisConstants.CmisMessageNamespace));
					objectId=reader.ReadElementContentAsString();
					// major is tested with plain IsStartElement rather than
					// IsStartElementWithoutNill, so it is read whenever the name matches. It must
					// come before filter to be seen at all.
					if (reader.IsStartElement (CmisConstants.Elements.Major, CmisConstants.CmisMessageNamespace))
						major=reader.ReadElementContentAsBoolean();
					if (IsStartElementWithoutNill (reader, CmisConstants.Elements.Filter, CmisConstants.CmisMessageNamespace))
						filter=reader.ReadElementContentAsString();
					if (IsStartElementWithoutNill (reader, CmisConstants.Elements.IncludeAllowableActions, CmisConstants.CmisMessageNamespace))
						includeAllowableActions=reader.ReadElementContentAsBoolean();
					if (IsStartElementWithoutNill (reader, CmisConstants.Elements.IncludeRelationships, CmisConstants.CmisMessageNamespace))
						includeRelationships=ReadIncludeRelationshipsEnum (reader, CmisConstants.Elements.IncludeRelationships, CmisConstants.CmisMessageNamespace);
					if (IsStartElementWithoutNill (reader, CmisConstants.Elements.RenditionFilter, CmisConstants.CmisMessageNamespace))
						renditionFilter=reader.ReadElementContentAsString();
					if (IsStartElementWithoutNill (reader, CmisConstants.Elements.IncludePolicyIds, CmisConstants.CmisMessageNamespace))
						includePolicyIds=reader.ReadElementContentAsBoolean();
					if (IsStartElementWithoutNill (reader, CmisConstants.Elements.IncludeACL, CmisConstants.CmisMessageNamespace))
						includeACL=reader.ReadElementContentAsBoolean();
					extension=ReadExtension (reader);
				});

			reader.ReadEndElement();

			// In the constructor call, major comes right after objectId, the same place its
			// element takes in the input.
			var r=new GetObjectOfLatestVersionRequest(repositoryId, objectId, major, filter, includeAllowableActions, includeRelationships, 
				renditionFilter, includePolicyIds, includeACL , extension);

			return r;
		}

		/// <summary>
		/// Reads a getObjectOfLatestVersionResponse: one object element parsed by ReadObjectInfo,
		/// with start and end tags required around it.
		/// </summary>
		protected virtual GetObjectOfLatestVersionResponse ReadGetObjectOfLatestVersionResponse (XmlReader reader) {
			if (reader == null) throw new ArgumentNullException("reader");
			if (!reader.IsStartElement (CmisConstants.Elements.GetObjectOfLatestVersionResponse, CmisConstants.CmisMessageNamespace))
				throw CreateXmlExceptionWithCurrentLineInfo(
					reader, 
					string.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, 
						CmisConstants.Elements.GetObjectOfLatestVersionResponse, CmisConstants.CmisMessageNamespace));

			reader.ReadStartElement();

			ObjectInfo objectInfo=null;
			WrapReadExceptionIntoXmlException (reader,
				() => {
					objectInfo=ReadObjectInfo (reader, CmisConstants.Elements.Object, CmisConstants.CmisMessageNamespace);
				});

			reader.ReadEndElement();

			return new GetObjectOfLatestVersionResponse (objectInfo);
		}

		/// <summary>
		/// Reads a getObjectParents request. repositoryId and objectId are mandatory. filter,
		/// includeAllowableActions, includeRelationships, renditionFilter and
		/// includeRelativePathSegment are optional and recognised only in that order.
		/// </summary>
		protected virtual GetObjectParentsRequest ReadGetObjectParents (XmlReader reader) {
			if (reader == null) throw new ArgumentNullException("reader");
			if (!reader.IsStartElement (CmisConstants.Elements.GetObjectParents, CmisConstants.CmisMessageNamespace))
				throw CreateXmlExceptionWithCurrentLineInfo(
					reader, 
					string.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, 
						CmisConstants.Elements.GetObjectParents, CmisConstants.CmisMessageNamespace));

			reader.ReadStartElement();

			string filter=null;
			bool? includeAllowableActions=null; 
			IncludeRelationships? includeRelationships=null;
			string renditionFilter=null;
			bool? includeRelativePathSegment=null;
			IDictionary<string, Object> extension = null;

			if (!reader.IsStartElement (CmisConstants.Elements.RepositoryId, CmisConstants.CmisMessageNamespace))
				throw CreateXmlExceptionWithCurrentLineInfo(
					reader, 
					string.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, 
						CmisConstants.Elements.RepositoryId, CmisConstants.CmisMessageNamespace));

			RepositoryId repositoryId=null;
			ObjectId objectId=null;
			WrapReadExceptionIntoXmlException (reader,
				() => {
					repositoryId=reader.ReadElementContentAsString();
					if (!reader.IsStartElement (CmisConstants.Elements.ObjectId, CmisConstants.CmisMessageNamespace))
						throw CreateXmlExceptionWithCurrentLineInfo(
							reader, 
							string.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, 
								CmisConstants.Elements.ObjectId, CmisConstants.CmisMessageNamespace));
					// objectId must directly follow repositoryId; otherwise the check above throws
					// before anything optional is read.
					objectId=reader.ReadElementContentAsString();
					if (IsStartElementWithoutNill (reader, CmisConstants.Elements.Filter, CmisConstants.CmisMessageNamespace))
						filter=reader.ReadElementContentAsString();
					if (IsStartElementWithoutNill (reader, CmisConstants.Elements.IncludeAllowableActions, CmisConstants.CmisMessageNamespace))
						includeAllowableActions=reader.ReadElementContentAsBoolean();
					if (IsStartElementWithoutNill (reader, CmisConstants.Elements.IncludeRelationships, CmisConstants.CmisMessageNamespace))
						includeRelationships=ReadIncludeRelationshipsEnum (reader, CmisConstants.Elements.IncludeRelationships, CmisConstants.CmisMessageNamespace);
					if (IsStartElementWithoutNill (reader, CmisConstants.Elements.RenditionFilter, CmisConstants.CmisMessageNamespace))
						renditionFilter=reader.ReadElementContentAsString();
					if (IsStartElementWithoutNill (reader, CmisConstants.Elements.IncludeRelativePathSegment, CmisConstants.CmisMessageNamespace))
						includeRelativePathSegment=reader.ReadElementContentAsBoolean();
					// Extensions follow includeRelativePathSegment, the last known option of this
					// request.
					extension=ReadExtension (reader);
				});

			reader.ReadEndElement();

			return new GetObjectParentsRequest(repositoryId, objectId, filter, includeAllowableActions, includeRelationships, 
				renditionFilter, includeRelativePathSegment, extension);
		}

		/// <summary>
		/// Reads a getObjectParentsResponse as a list of parents entries. Each entry holds an
		/// object, an optional relativePathSegment and trailing content. A self-closing response
		/// returns an empty list, never null, unlike ReadGetFolderTreeResponse.
		/// </summary>
		protected virtual GetObjectParentsResponse ReadGetObjectParentsResponse (XmlReader reader) {
			if (reader == null) throw new ArgumentNullException("reader");
			if (!reader.IsStartElement (CmisConstants.Elements.GetObjectParentsResponse, CmisConstants.CmisMessageNamespace))
				throw CreateXmlExceptionWithCurrentLineInfo(
					reader, 
					string.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, 
						CmisConstants.Elements.GetObjectParentsResponse, CmisConstants.CmisMessageNamespace));

			// This is the same capture as in ReadGetFolderTreeResponse: true only when the element
			// is not self-closing, and read before ReadStartElement moves the reader.
			bool isEmptyElement = ! reader.IsEmptyElement;
			reader.ReadStartElement();
			// Declared outside the loop and reassigned for every entry, so each ObjectParent is
			// built with the value read for its own entry.
			IDictionary<string, Object> extension = null;
			var list=new List<IObjectParent>();
			if (isEmptyElement) {
				WrapReadExceptionIntoXmlException (reader,
					() => {
						// Loops while the current node is a parents element and stops at the first
						// node that is not. Two parents entries give a list of two ObjectParent
						// items, in document order.
						while (reader.IsStartElement (CmisConstants.Elements.Parents, CmisConstants.CmisMessageNamespace)) {
							// Steps into one parents entry, whose children are read in the fixed
							// order object, relativePathSegment, then anything else.
							reader.ReadStartElement();
							var o=ReadObjectInfo (reader, CmisConstants.Elements.Object, CmisConstants.CmisMessageNamespace);
							string relativePathSegment=null;
							// relativePathSegment is optional and stays null when absent. It is
							// tested with plain IsStartElement, without the nil check the request
							// readers use.
							if (reader.IsStartElement (CmisConstants.Elements.RelativePathSegment, CmisConstants.CmisMessageNamespace))
								relativePathSegment=reader.ReadElementContentAsString();
							// Content after the known children of the entry goes to ReadAny here,
							// not to the ReadExtension call the request readers use.
							extension=ReadAny (reader);
							// Closes this parents entry, leaving the reader on the next sibling,
							// so the while condition can test for another entry.
							reader.ReadEndElement();
							list.Add(new ObjectParent(o, relativePathSegment, extension));
						}
					});
				// Reached only for a non-empty response, because only such an element has this end
				// tag.
				reader.ReadEndElement();
			}
			return new GetObjectParentsResponse (list);
		}


		#endregion
	}
}
