/*
 * Parses CMIS message XML for the create-relationship, create-type, delete-object, delete-type,
 * delete-tree, get-ACL, get-allowable-actions and get-all-versions operations, and builds the
 * matching request or response objects. Each method rejects a null reader and requires the reader
 * to be on the expected start element in the CMIS message namespace before it consumes anything.
 * It then moves past that start tag and reads the child elements in a fixed order: required ones
 * first, then optional ones, usually followed by the extension content. Most of the child reads
 * run inside WrapReadExceptionIntoXmlException, and the closing tag is consumed at the end.
 * Position errors are raised through CreateXmlExceptionWithCurrentLineInfo with the reader left on
 * the offending node. Because the order is fixed, a child that appears out of sequence either
 * fails a required-element check or is not picked up by its own optional check.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Solmeren.Cmis.Abstractions;
using Solmeren.Cmis.Abstractions.Bindings;
using Solmeren.Cmis.Abstractions.Bindings.Messaging;
using AbstractionsRelationshipDirection = Solmeren.Cmis.Abstractions.RelationshipDirection;

namespace Solmeren.Cmis.XmlSerializer.Message
{
	public partial class CmisSerializerReader : ICmisXmlReader
	{
		#region request

		/// <summary>
		/// Reads a create-relationship response, which must contain an objectId element followed by
		/// whatever ReadExtension consumes. The string content is assigned directly to a
		/// RelationshipId, so an implicit conversion from string is relied on here.
		/// </summary>
		protected virtual CreateRelationshipResponse ReadCreateRelationshipResponse(XmlReader reader)
		{
			if (reader == null)
				throw new ArgumentNullException("reader");

			// The check runs before anything is consumed, so on a mismatch the reader is still on
			// the node that caused the error when it is passed to the exception factory.
			if (!reader.IsStartElement(CmisConstants.Elements.CreateRelationshipResponse, CmisConstants.CmisMessageNamespace))
				throw CreateXmlExceptionWithCurrentLineInfo(
					reader,
					String.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, CmisConstants.Elements.CreateRelationshipResponse, CmisConstants.CmisMessageNamespace)
					);

			RelationshipId objectId = null;
			IDictionary<string, object> extension = null;

			// Moves past the wrapper's start tag so that the objectId check below looks at the
			// first child.
			reader.ReadStartElement();

			if (!reader.IsStartElement(CmisConstants.Elements.ObjectId, CmisConstants.CmisMessageNamespace))
				throw CreateXmlExceptionWithCurrentLineInfo(
					reader,
					String.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, CmisConstants.Elements.ObjectId, CmisConstants.CmisMessageNamespace)
					);

			WrapReadExceptionIntoXmlException(reader, () =>
			{
				// ReadElementContentAsString consumes the whole objectId element and leaves the
				// reader on the next sibling, which is where ReadExtension starts.
				objectId = reader.ReadElementContentAsString();
				extension = ReadExtension(reader);
			});

			// Closes the wrapper. This must come after the extension so that any trailing
			// extension content has already been consumed.
			reader.ReadEndElement();
			return new CreateRelationshipResponse(objectId, extension);
		}

		/// <summary>
		/// Reads a create-type request in a fixed sequence: repositoryId, then a type definition
		/// read by ReadType under the Type element name, then the extension content.
		/// </summary>
		protected virtual CreateTypeRequest ReadCreateType(XmlReader reader)
		{
			if (reader == null)
				throw new ArgumentNullException("reader");

			if (!reader.IsStartElement(CmisConstants.Elements.CreateType, CmisConstants.CmisMessageNamespace))
				throw CreateXmlExceptionWithCurrentLineInfo(
					reader,
					String.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, CmisConstants.Elements.CreateType, CmisConstants.CmisMessageNamespace)
					);

			RepositoryId repositoryId = null;
			ITypeDefinition objectType = null;
			IDictionary<string, object> extension = null;

			reader.ReadStartElement();

			if (!reader.IsStartElement(CmisConstants.Elements.RepositoryId, CmisConstants.CmisMessageNamespace))
				throw CreateXmlExceptionWithCurrentLineInfo(
					reader,
					String.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, CmisConstants.Elements.RepositoryId, CmisConstants.CmisMessageNamespace),
					null
					);

			WrapReadExceptionIntoXmlException(reader, () =>
			{
				// Each read leaves the reader on the following sibling, so swapping these three
				// steps would make ReadType or ReadExtension start on the wrong element.
				repositoryId = reader.ReadElementContentAsString();

				objectType = ReadType(reader, CmisConstants.Elements.Type);

				extension = ReadExtension(reader);
			});

			reader.ReadEndElement();
			return new CreateTypeRequest(repositoryId, objectType, extension);
		}

		/// <summary>
		/// The create-type response carries only the type definition and no extension is read, so
		/// any node left after the type other than the closing tag makes ReadEndElement fail.
		/// </summary>
		protected virtual CreateTypeResponse ReadCreateTypeResponse(XmlReader reader)
		{
			if (reader == null) throw new ArgumentNullException("reader");

			if (!reader.IsStartElement(CmisConstants.Elements.CreateTypeResponse, CmisConstants.CmisMessageNamespace))
				throw CreateXmlExceptionWithCurrentLineInfo(
					reader,
					String.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, CmisConstants.Elements.CreateTypeResponse, CmisConstants.CmisMessageNamespace)
					);

			ITypeDefinition objectType = null;

			reader.ReadStartElement();
			WrapReadExceptionIntoXmlException(reader, () =>
			{
				objectType = ReadType(reader, CmisConstants.Elements.Type);
			});
			reader.ReadEndElement();
			return new CreateTypeResponse(objectType);
		}

		/// <summary>
		/// Reads a delete-object request with a required repositoryId and objectId, an optional
		/// allVersions flag, and the extension content.
		/// </summary>
		protected virtual DeleteObjectRequest ReadDeleteObject(XmlReader reader)
		{
			if (reader == null) throw new ArgumentNullException("reader");

			if (!reader.IsStartElement(CmisConstants.Elements.DeleteObject, CmisConstants.CmisMessageNamespace))
				throw CreateXmlExceptionWithCurrentLineInfo(
					reader,
					String.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, CmisConstants.Elements.DeleteObject, CmisConstants.CmisMessageNamespace)
				);

			// The flag is nullable so that an absent element can be told apart from an explicit
			// false. For example, <allVersions>false</allVersions> gives false, while omitting the
			// element leaves null.
			bool? allVersions = null;
			RepositoryId repositoryId = null;
			ObjectId objectId = null;
			IDictionary<string, object> extension = null;

			reader.ReadStartElement();
			if (!reader.IsStartElement(CmisConstants.Elements.RepositoryId, CmisConstants.CmisMessageNamespace))
				throw CreateXmlExceptionWithCurrentLineInfo(
					reader,
					String.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, CmisConstants.Elements.RepositoryId, CmisConstants.CmisMessageNamespace)
					);

			WrapReadExceptionIntoXmlException(reader, () =>
			{
				repositoryId = reader.ReadElementContentAsString();

				if (!reader.IsStartElement(CmisConstants.Elements.ObjectId, CmisConstants.CmisMessageNamespace))
					throw CreateXmlExceptionWithCurrentLineInfo(
						reader,
						String.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, CmisConstants.Elements.ObjectId, CmisConstants.CmisMessageNamespace)
						);

				objectId = reader.ReadElementContentAsString();

				// The flag is read only when IsStartElementWithoutNill accepts the current node.
				// Otherwise the reader does not move, and ReadExtension sees that same node.
				if (IsStartElementWithoutNill(reader, CmisConstants.Elements.AllVersions, CmisConstants.CmisMessageNamespace))
					allVersions = reader.ReadElementContentAsBoolean();


				extension = ReadExtension(reader);
			});
			reader.ReadEndElement();
			return new DeleteObjectRequest(repositoryId,objectId,allVersions,extension);
		}

		/// <summary>
		/// Reads a delete-object response, which may be an empty element or one that contains only
		/// extension content.
		/// </summary>
		protected virtual DeleteObjectResponse ReadDeleteObjectResponse(XmlReader reader)
		{
			if (reader == null) throw new ArgumentNullException("reader");

			if (!reader.IsStartElement(CmisConstants.Elements.DeleteObjectResponse, CmisConstants.CmisMessageNamespace))
				throw CreateXmlExceptionWithCurrentLineInfo(
					reader,
					String.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, CmisConstants.Elements.DeleteObjectResponse, CmisConstants.CmisMessageNamespace)
					);

			// IsEmptyElement must be captured before ReadStartElement, because after that call the
			// reader has moved off the wrapper and the flag no longer describes it.
			var hasContent = !reader.IsEmptyElement;

			reader.ReadStartElement();

			IDictionary<string, object> extension = null;

			// For a self-closing response, ReadStartElement has already consumed the whole element
			// and there is no end tag. ReadEndElement is therefore skipped, and extension stays
			// null.
			if (hasContent)
			{
				WrapReadExceptionIntoXmlException(reader, () =>
				{
					extension = ReadExtension(reader);
				});

				reader.ReadEndElement();
			}
			return new DeleteObjectResponse(extension);
		}

		/// <summary>
		/// Reads a delete-type request: repositoryId, then typeId, then the extension content. The
		/// typeId is kept as a plain string rather than converted to an id type.
		/// </summary>
		protected virtual DeleteTypeRequest ReadDeleteType(XmlReader reader)
		{
			if (reader == null)
				throw new ArgumentNullException("reader");

			if (!reader.IsStartElement(CmisConstants.Elements.DeleteType, CmisConstants.CmisMessageNamespace))
				throw CreateXmlExceptionWithCurrentLineInfo(
					reader,
					String.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, CmisConstants.Elements.DeleteType, CmisConstants.CmisMessageNamespace)
				);

			RepositoryId repositoryId = null;
			string typeId = null;
			IDictionary<string, object> extension = null;

			reader.ReadStartElement();

			if (!reader.IsStartElement(CmisConstants.Elements.RepositoryId, CmisConstants.CmisMessageNamespace))
				throw CreateXmlExceptionWithCurrentLineInfo(
					reader,
					String.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, CmisConstants.Elements.RepositoryId, CmisConstants.CmisMessageNamespace),
					null
					);

			WrapReadExceptionIntoXmlException(reader, () =>
			{
				repositoryId = reader.ReadElementContentAsString();

				if (!reader.IsStartElement(CmisConstants.Elements.TypeId, CmisConstants.CmisMessageNamespace))
					throw CreateXmlExceptionWithCurrentLineInfo(
						reader,
						String.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, CmisConstants.Elements.TypeId, CmisConstants.CmisMessageNamespace),
						null
						);

				typeId = reader.ReadElementContentAsString();

				extension = ReadExtension(reader);
			});

			reader.ReadEndElement();
			return new DeleteTypeRequest(repositoryId, typeId, extension);
		}

		protected virtual DeleteTypeResponse ReadDeleteTypeResponse(XmlReader reader)
		{
			if (reader == null) throw new ArgumentNullException("reader");

			if (!reader.IsStartElement(CmisConstants.Elements.DeleteTypeResponse, CmisConstants.CmisMessageNamespace))
				throw CreateXmlExceptionWithCurrentLineInfo(
					reader,
					String.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, CmisConstants.Elements.DeleteTypeResponse, CmisConstants.CmisMessageNamespace)
					);

			// This uses the same empty-element handling as the delete-object response: for a
			// self-closing wrapper, nothing more is read and the extension stays null.
			bool hasContent = !reader.IsEmptyElement;

			reader.ReadStartElement();

			IDictionary<string, object> extension = null;

			if (hasContent)
			{
				WrapReadExceptionIntoXmlException(reader, () =>
				{
					extension = ReadExtension(reader);
				});

				reader.ReadEndElement();
			}
			return new DeleteTypeResponse(extension);
		}

		/// <summary>
		/// Reads a delete-tree request with a required repositoryId and folderId, three optional
		/// settings, and the extension content.
		/// </summary>
		protected virtual DeleteTreeRequest ReadDeleteTree(XmlReader reader)
		{
			if (reader == null)
				throw new ArgumentNullException("reader");

			if (!reader.IsStartElement(CmisConstants.Elements.DeleteTree, CmisConstants.CmisMessageNamespace))
				throw CreateXmlExceptionWithCurrentLineInfo(
					reader,
					String.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, CmisConstants.Elements.DeleteTree, CmisConstants.CmisMessageNamespace)
				);

			RepositoryId repositoryId = null;
			FolderId folderId = null;
			bool? allVersions = null;
			// All three optional settings stay null when their elements are absent. They are
			// checked only in the order allVersions, unfileObjects, continueOnFailure, so an
			// optional element that appears after a later one in this sequence is left to
			// ReadExtension.
			UnfileObject? unfileObjects = null;
			bool? continueOnFailure = null;
			IDictionary<string, object> extension = null;

			reader.ReadStartElement();

			if (!reader.IsStartElement(CmisConstants.Elements.RepositoryId, CmisConstants.CmisMessageNamespace))
				throw CreateXmlExceptionWithCurrentLineInfo(
					reader,
					String.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, CmisConstants.Elements.RepositoryId, CmisConstants.CmisMessageNamespace),
					null
					);

			WrapReadExceptionIntoXmlException(reader, () =>
			{
				repositoryId = reader.ReadElementContentAsString();

				if (!reader.IsStartElement(CmisConstants.Elements.FolderId, CmisConstants.CmisMessageNamespace))
					throw CreateXmlExceptionWithCurrentLineInfo(
						reader,
						String.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, CmisConstants.Elements.FolderId, CmisConstants.CmisMessageNamespace),
						null
						);

				folderId = reader.ReadElementContentAsString();

				if (IsStartElementWithoutNill(reader, CmisConstants.Elements.AllVersions, CmisConstants.CmisMessageNamespace))
					allVersions = reader.ReadElementContentAsBoolean();

				// The enum is parsed by ReadUnfileObjectEnum, which is given the element name and
				// namespace rather than reading the content as a raw string here.
				if (IsStartElementWithoutNill(reader, CmisConstants.Elements.UnfileObjects, CmisConstants.CmisMessageNamespace))
					unfileObjects = ReadUnfileObjectEnum(reader, CmisConstants.Elements.UnfileObjects, CmisConstants.CmisMessageNamespace);

				if (IsStartElementWithoutNill(reader, CmisConstants.Elements.ContinueOnFailure, CmisConstants.CmisMessageNamespace))
					continueOnFailure = reader.ReadElementContentAsBoolean();

				extension = ReadExtension(reader);
			});

			reader.ReadEndElement();
			return new DeleteTreeRequest(repositoryId, folderId, allVersions, unfileObjects, continueOnFailure, extension);
		}

		/// <summary>
		/// Reads a delete-tree response. It requires a failedToDelete wrapper, which holds zero or
		/// more object ids followed by extension content.
		/// </summary>
		protected virtual DeleteTreeResponse ReadDeleteTreeResponse(XmlReader reader)
		{
			if (reader == null) throw new ArgumentNullException("reader");

			if (!reader.IsStartElement(CmisConstants.Elements.DeleteTreeResponse, CmisConstants.CmisMessageNamespace))
				throw CreateXmlExceptionWithCurrentLineInfo(
					reader,
					String.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, CmisConstants.Elements.DeleteTreeResponse, CmisConstants.CmisMessageNamespace)
					);

			reader.ReadStartElement();

			// The wrapper is required even when nothing failed, so a response without it is
			// rejected at this point.
			if (!reader.IsStartElement(CmisConstants.Elements.FailedToDelete, CmisConstants.CmisMessageNamespace))
				throw CreateXmlExceptionWithCurrentLineInfo(
					reader,
					String.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, CmisConstants.Elements.FailedToDelete, CmisConstants.CmisMessageNamespace)
					);

			// This is captured before the wrapper's start tag is consumed, for the same reason as
			// in the single-element responses.
			bool hasContent = !reader.IsEmptyElement;

			reader.ReadStartElement();

			IDictionary<string, object> extension = null;
			// The list starts out empty, so an empty wrapper yields an empty list rather than
			// null.
			List<ObjectId> objects = new List<ObjectId>();

			// Only the inner ReadEndElement call below depends on this branch: it closes the
			// failed-to-delete wrapper, and the outer one closes the response.
			if (hasContent)
			{
				WrapReadExceptionIntoXmlException(reader, () =>
				{
					// Each objectIds element adds one entry, and the loop stops at the first node
					// that does not match. For example, three consecutive objectIds elements yield
					// a list of three ids.
					while (reader.IsStartElement(CmisConstants.Elements.ObjectIds, CmisConstants.CmisMessageNamespace))
						objects.Add(reader.ReadElementContentAsString());

					// Trailing content is read with ReadAny here, not ReadExtension as in the
					// request readers.
					extension = ReadAny(reader);
				});

				// Closes the failed-to-delete wrapper when it has content.
				reader.ReadEndElement();
			}
			// Closes the response element.
			reader.ReadEndElement();
			return new DeleteTreeResponse(objects, extension);
		}

		/// <summary>
		/// Reads a get-ACL request with a required repositoryId and objectId, an optional
		/// onlyBasicPermissions flag, and the extension content.
		/// </summary>
		protected virtual GetAclRequest ReadGetAcl(XmlReader reader)
		{
			if (reader == null) throw new ArgumentNullException("reader");

			if (!reader.IsStartElement(CmisConstants.Elements.GetACL, CmisConstants.CmisMessageNamespace))
				throw CreateXmlExceptionWithCurrentLineInfo(
					reader,
					String.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, CmisConstants.Elements.GetACL, CmisConstants.CmisMessageNamespace)
					);

			reader.ReadStartElement();

			if (!reader.IsStartElement(CmisConstants.Elements.RepositoryId, CmisConstants.CmisMessageNamespace))
				throw CreateXmlExceptionWithCurrentLineInfo(
					reader,
					String.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, CmisConstants.Elements.RepositoryId, CmisConstants.CmisMessageNamespace)
					);

			// This is null when the flag element is absent or not accepted, and true or false when
			// it is present.
			bool? onlyBasic = null;
			RepositoryId repositoryId = null;
			ObjectId objectId = null;
			IDictionary<string, object> extension = null;

			WrapReadExceptionIntoXmlException(reader, () =>
			{
				repositoryId = reader.ReadElementContentAsString();

				if (!reader.IsStartElement(CmisConstants.Elements.ObjectId, CmisConstants.CmisMessageNamespace))
					throw CreateXmlExceptionWithCurrentLineInfo(
						reader,
						String.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, CmisConstants.Elements.ObjectId, CmisConstants.CmisMessageNamespace)
						);

				objectId = reader.ReadElementContentAsString();

				if (IsStartElementWithoutNill(reader, CmisConstants.Elements.OnlyBasicPermissions, CmisConstants.CmisMessageNamespace))
					onlyBasic = reader.ReadElementContentAsBoolean();

				extension = ReadExtension(reader);
			});

			reader.ReadEndElement();
			return new GetAclRequest(repositoryId,objectId,onlyBasic,extension);
		}

		/// <summary>
		/// Reads a get-ACL response. Inside the response it expects an AclBig element that itself
		/// starts with another AclBig element. The outer one is consumed by ReadStartElement, and
		/// the inner one is handed to ReadCmisAccessControlListType.
		/// </summary>
		protected virtual GetAclResponse ReadGetAclResponse(XmlReader reader)
		{
			if (reader == null) throw new ArgumentNullException("reader");

			if (!reader.IsStartElement(CmisConstants.Elements.GetACLResponse, CmisConstants.CmisMessageNamespace))
				throw CreateXmlExceptionWithCurrentLineInfo(
					reader,
					String.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, CmisConstants.Elements.GetACLResponse, CmisConstants.CmisMessageNamespace)
					);

			reader.ReadStartElement();

			if (!reader.IsStartElement(CmisConstants.Elements.AclBig, CmisConstants.CmisMessageNamespace))
				throw CreateXmlExceptionWithCurrentLineInfo(
					reader,
					String.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, CmisConstants.Elements.AclBig, CmisConstants.CmisMessageNamespace)
					);

			reader.ReadStartElement();

			IAcl acl = null;
			bool? exact = null;

			// This second check runs after the outer AclBig start tag has been consumed, so it
			// requires the first child of that element to be AclBig as well.
			if (!reader.IsStartElement(CmisConstants.Elements.AclBig, CmisConstants.CmisMessageNamespace))
				throw CreateXmlExceptionWithCurrentLineInfo(
					reader,
					String.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, CmisConstants.Elements.AclBig, CmisConstants.CmisMessageNamespace)
					);
			IDictionary<string,object> extension = null;
			WrapReadExceptionIntoXmlException(reader, () =>
			{
				acl = ReadCmisAccessControlListType(reader, CmisConstants.Elements.AclBig, CmisConstants.CmisMessageNamespace);

				// The exact flag uses plain IsStartElement rather than IsStartElementWithoutNill,
				// so an exact element that is present is always read as a boolean.
				if (reader.IsStartElement(CmisConstants.Elements.Exact, CmisConstants.CmisMessageNamespace))
					exact = reader.ReadElementContentAsBoolean();

				// Whatever follows the ACL and the exact flag inside the outer AclBig element is
				// collected by ReadAny as extension content.
				extension = ReadAny(reader);
			});

			// The first call closes the outer AclBig element and the second closes the response,
			// mirroring the two ReadStartElement calls above.
			reader.ReadEndElement();
			reader.ReadEndElement();
			// Only the ACE collection from the parsed ACL is passed to the response, together with
			// the exact flag and the extension.
			return new GetAclResponse(acl.Aces, exact, extension);
		}

		/// <summary>
		/// Reads a get-allowable-actions request: repositoryId, then objectId, then the extension
		/// content, with no optional elements.
		/// </summary>
		protected virtual GetAllowableActionsRequest ReadGetAllowableActions(XmlReader reader)
		{
			if (reader == null) throw new ArgumentNullException("reader");

			if (!reader.IsStartElement(CmisConstants.Elements.GetAllowableActions, CmisConstants.CmisMessageNamespace))
				throw CreateXmlExceptionWithCurrentLineInfo(
					reader,
					String.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, CmisConstants.Elements.GetAllowableActions, CmisConstants.CmisMessageNamespace)
					);

			reader.ReadStartElement();

			if (!reader.IsStartElement(CmisConstants.Elements.RepositoryId, CmisConstants.CmisMessageNamespace))
				throw CreateXmlExceptionWithCurrentLineInfo(
					reader,
					String.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, CmisConstants.Elements.RepositoryId, CmisConstants.CmisMessageNamespace)
					);

			RepositoryId repositoryId = null;
			ObjectId objectId = null;
			IDictionary<string, object> extension = null;

			WrapReadExceptionIntoXmlException(reader, () =>
			{
				repositoryId = reader.ReadElementContentAsString();

				if ( !reader.IsStartElement(CmisConstants.Elements.ObjectId, CmisConstants.CmisMessageNamespace))
					throw CreateXmlExceptionWithCurrentLineInfo(
						reader,
						String.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, CmisConstants.Elements.ObjectId, CmisConstants.CmisMessageNamespace)
						);

				objectId = reader.ReadElementContentAsString();

				extension = ReadExtension(reader);
			});
			
			reader.ReadEndElement();
			return new GetAllowableActionsRequest(repositoryId, objectId, extension);
		}

		/// <summary>
		/// Reads a get-allowable-actions response that wraps one allowableActions element and no
		/// extension content.
		/// </summary>
		protected virtual GetAllowableActionsResponse ReadGetAllowableActionsResponse(XmlReader reader)
		{
			if (reader == null) throw new ArgumentNullException("reader");

			if (!reader.IsStartElement(CmisConstants.Elements.GetAllowableActionsResponse, CmisConstants.CmisMessageNamespace))
				throw CreateXmlExceptionWithCurrentLineInfo(
					reader,
					String.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, CmisConstants.Elements.GetAllowableActionsResponse, CmisConstants.CmisMessageNamespace)
					);

			reader.ReadStartElement();

			// This only checks that the element is present and does not consume it.
			// ReadAllowableActions starts reading from this node and is given the namespace but no
			// element name.
			if (!reader.IsStartElement(CmisConstants.Elements.AllowableActions, CmisConstants.CmisMessageNamespace))
				throw CreateXmlExceptionWithCurrentLineInfo(
					reader,
					String.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, CmisConstants.Elements.AllowableActions, CmisConstants.CmisMessageNamespace)
					);

			IAllowableActions repositoryAllowableActionsTypeClient = null;
			WrapReadExceptionIntoXmlException(reader, () =>
			{
				repositoryAllowableActionsTypeClient = ReadAllowableActions(reader, CmisConstants.CmisMessageNamespace);
			});

			// A single ReadEndElement closes the response, so ReadAllowableActions has to leave
			// the reader on the response's end tag.
			reader.ReadEndElement();
			return new GetAllowableActionsResponse(repositoryAllowableActionsTypeClient);
		}

		/// <summary>
		/// Reads a get-all-versions request. The objectId becomes a DocumentId, and filter and
		/// includeAllowableActions are optional, checked in that order.
		/// </summary>
		protected virtual GetAllVersionsRequest ReadGetAllVersions(XmlReader reader)
		{
			if (reader == null) throw new ArgumentNullException("reader");

			if (!reader.IsStartElement(CmisConstants.Elements.GetAllVersions, CmisConstants.CmisMessageNamespace))
				throw CreateXmlExceptionWithCurrentLineInfo(
					reader,
					String.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, CmisConstants.Elements.GetAllVersions, CmisConstants.CmisMessageNamespace)
					);

			reader.ReadStartElement();

			string filter = null;
			bool? includeAllowableActions = null;

			if (!reader.IsStartElement(CmisConstants.Elements.RepositoryId, CmisConstants.CmisMessageNamespace))
				throw CreateXmlExceptionWithCurrentLineInfo(
					reader,
					String.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, CmisConstants.Elements.RepositoryId, CmisConstants.CmisMessageNamespace)
					);

			RepositoryId repositoryId = null;
			DocumentId objectId = null;
			IDictionary<string, object> extension = null;
			WrapReadExceptionIntoXmlException(reader, () =>
			{
				repositoryId = reader.ReadElementContentAsString();

				if (!reader.IsStartElement(CmisConstants.Elements.ObjectId, CmisConstants.CmisMessageNamespace))
					throw CreateXmlExceptionWithCurrentLineInfo(
						reader,
						String.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, CmisConstants.Elements.ObjectId, CmisConstants.CmisMessageNamespace)
						);

				objectId = reader.ReadElementContentAsString();

				// The filter stays null when it is absent, which is different from an empty filter
				// element that is present and accepted.
				if (IsStartElementWithoutNill(reader, CmisConstants.Elements.Filter, CmisConstants.CmisMessageNamespace))
					filter = reader.ReadElementContentAsString();

				if (IsStartElementWithoutNill(reader, CmisConstants.Elements.IncludeAllowableActions, CmisConstants.CmisMessageNamespace))
					includeAllowableActions = reader.ReadElementContentAsBoolean();

				extension = ReadExtension(reader);
			});

			reader.ReadEndElement();
			return new GetAllVersionsRequest(repositoryId, objectId, filter, includeAllowableActions, extension);
		}

		/// <summary>
		/// Reads a get-all-versions response that holds zero or more objects elements.
		/// </summary>
		protected virtual GetAllVersionsResponse ReadGetAllVersionsResponse(XmlReader reader)
		{
			if (reader == null) throw new ArgumentNullException("reader");

			if (!reader.IsStartElement(CmisConstants.Elements.GetAllVersionsResponse, CmisConstants.CmisMessageNamespace))
				throw CreateXmlExceptionWithCurrentLineInfo(
					reader,
					String.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, CmisConstants.Elements.GetAllVersionsResponse, CmisConstants.CmisMessageNamespace)
					);

			bool hasContent = !reader.IsEmptyElement;

			reader.ReadStartElement();

			// The list starts out empty, so a self-closing response yields an empty list rather
			// than null.
			List<ObjectInfo> listObjects = new List<ObjectInfo>();


			if (hasContent)
			{
				WrapReadExceptionIntoXmlException(reader, () =>
				{
					// Each objects element is parsed by ReadObjectInfo and appended in document
					// order. For example, two objects elements yield a list of two ObjectInfo
					// entries. No extension content is read, so any other child stops the loop and
					// then makes ReadEndElement fail.
					while (reader.IsStartElement(CmisConstants.Elements.Objects, CmisConstants.CmisMessageNamespace))
						listObjects.Add(ReadObjectInfo(reader, CmisConstants.Elements.Objects, CmisConstants.CmisMessageNamespace));
				});

				reader.ReadEndElement();
			}
			return new GetAllVersionsResponse(listObjects);
		}

		#endregion

	}
}
