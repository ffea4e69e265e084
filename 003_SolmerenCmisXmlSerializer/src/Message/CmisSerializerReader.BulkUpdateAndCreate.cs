/*
 * Parses the XML bodies of CMIS bulk-update and create-object requests and responses into request
 * and response objects. Each method checks that the reader sits on the expected wrapper element,
 * steps into it, and reads its children in one fixed order with the forward-only XmlReader. Values
 * go into locals that a lambda passed to WrapReadExceptionIntoXmlException assigns, and after that
 * call returns the locals are passed to the result constructor. A missing required child throws
 * through CreateXmlExceptionWithCurrentLineInfo, while a missing optional child leaves its local
 * null. The reader must start on the wrapper's start tag, and after a normal return it rests past
 * the wrapper's end tag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Solmeren.Cmis.Abstractions;
using Solmeren.Cmis.Abstractions.Bindings;
using Solmeren.Cmis.Abstractions.Bindings.Messaging;
using Solmeren.Cmis.XmlSerializer;

namespace Solmeren.Cmis.XmlSerializer.Message
{
	/// <summary>
	/// Implements a cmis specific xmlreader based on an allrounder
	/// </summary>
	public partial class CmisSerializerReader : ICmisXmlReader
	{
		#region Read

		/// <summary>
		/// Reads the bulk update property request.
		/// </summary>
		/// <param name="reader">The reader.</param>
		/// <returns>A <see cref="BulkUpdatePropertiesRequest"/>object with all parsed information</returns>
		protected virtual BulkUpdatePropertiesRequest ReadBulkUpdateProperties(XmlReader reader)
		{
			// The null check runs before any reader call, so a null argument gives
			// ArgumentNullException rather than a failure inside IsStartElement. Every method in
			// this class begins the same way.
			if (reader == null)
			{
				throw new ArgumentNullException("reader");
			}
			// IsStartElement first moves past whitespace, comments and processing instructions to
			// the next content node, then compares both the local name and the namespace. A
			// bulkUpdateProperties element in any other namespace therefore fails here, and the
			// exception carries the reader's current line position.
			if (!reader.IsStartElement(CmisConstants.Elements.BulkUpdateProperties, CmisConstants.CmisMessageNamespace))
			{
				throw CreateXmlExceptionWithCurrentLineInfo(reader, string.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, CmisConstants.Elements.BulkUpdateProperties, CmisConstants.CmisMessageNamespace));
			}
			// These locals are captured by the lambda below and assigned inside it, then read
			// after WrapReadExceptionIntoXmlException returns. Any part not found in the XML stays
			// null and is passed on as null.
			RepositoryId repositoryId = null;
			IBulkUpdate bulkUpdateData = null;
			IList<IObjectIdChangeToken> cmisObjectIdAndChangeTokenType = null;
			List<String> addSecondaryTypeIds = null;
			List<String> removeSecondaryTypeIds = null;
			IPropertyDictionary propertyData = null;
			IDictionary<string, object> extension = null;
			// In this method the wrapper's ReadStartElement and the repositoryId check also run
			// inside the lambda, whereas the create methods below do both steps before the lambda.
			WrapReadExceptionIntoXmlException(reader, () =>
			{
				// This consumes the wrapper's start tag. Because the reader only moves forward,
				// the children must appear in exactly the order they are read below.
				reader.ReadStartElement(); // bulkUpdate subtree
				// repositoryid
				if (!reader.IsStartElement(CmisConstants.Elements.RepositoryId, CmisConstants.CmisMessageNamespace))
				{
					throw CreateXmlExceptionWithCurrentLineInfo(reader, string.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, CmisConstants.Elements.RepositoryId, CmisConstants.CmisMessageNamespace));
				}
				// The parameterless ReadElementContentAsString reads the element's text and moves
				// past its end tag, so the reader then rests on the next sibling. Assigning the
				// string compiles only because RepositoryId has an implicit conversion from
				// string.
				repositoryId = reader.ReadElementContentAsString();
				// bulkupdatedata
				if (!reader.IsStartElement(CmisConstants.Elements.BulkUpdateData, CmisConstants.CmisMessageNamespace))
				{
					throw CreateXmlExceptionWithCurrentLineInfo(reader, string.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, CmisConstants.Elements.BulkUpdateData, CmisConstants.CmisMessageNamespace));
				}
				// Steps into bulkUpdateData. From here to the matching ReadEndElement, every read
				// applies to that element's children.
				reader.ReadStartElement(); // bulkupdatedata subtree
				// objectid
				cmisObjectIdAndChangeTokenType = ReadObjectIdAndChangeTokenTypeList(reader, CmisConstants.Elements.ObjectIdAndChangeToken, CmisConstants.CmisCoreNamespace);
				// properties
				if (reader.IsStartElement(CmisConstants.Elements.Properties, CmisConstants.CmisCoreNamespace))
				{
					propertyData = ReadProperties(reader, CmisConstants.Elements.Properties, CmisConstants.CmisCoreNamespace);
				}
				// addsectoryids 
				// logic copied from object marshaller.ReadContentOfContentStream(); changed to list instead of array
				while (reader.IsStartElement(CmisConstants.Elements.AddSecondaryTypeIds, CmisConstants.CmisCoreNamespace))
				{
					// This overload checks the element's name and namespace again before reading
					// its text, then advances past its end tag, which is what lets the loop
					// condition see the next sibling.
					string contents = reader.ReadElementContentAsString(CmisConstants.Elements.AddSecondaryTypeIds, CmisConstants.CmisCoreNamespace);
					if (!String.IsNullOrEmpty(contents))
					{
						if (addSecondaryTypeIds == null)
						{
							addSecondaryTypeIds = new List<String>();
						}
						addSecondaryTypeIds.Add(contents);
					}
				}
				// remove secreatery ids
				// logic copied from object marshaller.ReadContentOfContentStream(); changed to list instead of array
				while (reader.IsStartElement(CmisConstants.Elements.RemoveSecondaryTypeIds, CmisConstants.CmisCoreNamespace))
				{
					string contents = reader.ReadElementContentAsString(CmisConstants.Elements.RemoveSecondaryTypeIds, CmisConstants.CmisCoreNamespace);
					if (!String.IsNullOrEmpty(contents))
					{
						if (removeSecondaryTypeIds == null)
						{
							removeSecondaryTypeIds = new List<String>();
						}
						removeSecondaryTypeIds.Add(contents);
					}
				}
				// extension of bulkupdatedata body
				extension = ReadAny(reader);
				// ReadEndElement throws when the current node is not an end tag. Any child that
				// the steps above did not consume, for example one that is out of order, therefore
				// makes the read fail here.
				reader.ReadEndElement(); // subtree bulkupdatedata
				// The object initializer copies the reference currently held by extension into
				// Extensions. That has to happen before the variable is reused on the next
				// statement.
				bulkUpdateData = new BulkUpdate
				{
					ObjectIdAndChangeToken = cmisObjectIdAndChangeTokenType,
					Properties = propertyData,
					AddSecondaryTypeIds = addSecondaryTypeIds,
					RemoveSecondaryTypeIds = removeSecondaryTypeIds,
					Extensions = extension
				};
				// any 
				extension = ReadExtension(reader);
				reader.ReadEndElement(); // <bulkUpdate subtree
			});
			// The repositoryId built from the XML text and the outer extension become
			// request-level values, and everything read inside bulkUpdateData travels inside
			// bulkUpdateData.
			return new BulkUpdatePropertiesRequest(repositoryId, bulkUpdateData, extension);

		}

		/// <summary>
		/// reads all information of the serialized wsdl bulk update properties response
		/// </summary>
		/// <param name="reader">reader</param>
		/// <returns>A <see cref="BulkUpdatePropertiesResponse"/>object with all parsed information</returns>
		protected virtual BulkUpdatePropertiesResponse ReadBulkUpdatePropertiesResponse(XmlReader reader)
		{
			if (reader == null)
			{
				throw new ArgumentNullException("reader");
			}
			// The response wrapper is checked in the message namespace, like every wrapper element
			// in this class.
			if (!reader.IsStartElement(CmisConstants.Elements.BulkUpdatePropertiesResponse, CmisConstants.CmisMessageNamespace))
			{
				throw CreateXmlExceptionWithCurrentLineInfo(reader, string.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, CmisConstants.Elements.BulkUpdatePropertiesResponse, CmisConstants.CmisMessageNamespace));
			}
			List<IObjectIdChangeToken> objectIdAndChangeTokenType = null;
			IDictionary<string, object> extension = null;
			WrapReadExceptionIntoXmlException(reader, () =>
			{
				reader.ReadStartElement(); // bulkUpdateResponse subtree
				// At least one objectIdAndChangeToken entry is required, so a response with zero
				// entries throws here instead of returning an empty list.
				if (!reader.IsStartElement(CmisConstants.Elements.ObjectIdAndChangeToken, CmisConstants.CmisMessageNamespace))
				{
					throw CreateXmlExceptionWithCurrentLineInfo(reader, string.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, CmisConstants.Elements.ObjectIdAndChangeToken, CmisConstants.CmisMessageNamespace));
				}
				// The list is created only after the check above. On a normal return it is
				// therefore never null and holds at least one entry.
				objectIdAndChangeTokenType = new List<IObjectIdChangeToken>();
				// The loop reads consecutive entries in the message namespace.
				// ReadObjectIdAndChangeTokenType must leave the reader past each entry, otherwise
				// this condition would keep matching the same element.
				while (reader.IsStartElement(CmisConstants.Elements.ObjectIdAndChangeToken, CmisConstants.CmisMessageNamespace))
				{
					objectIdAndChangeTokenType.Add(ReadObjectIdAndChangeTokenType(reader, CmisConstants.CmisMessageNamespace, CmisConstants.Elements.ObjectIdAndChangeToken, CmisConstants.CmisCoreNamespace));
				}
				// The extension is read after the last entry and before the closing tag, so it
				// must follow all the entries in the XML.
				extension = ReadExtension(reader);
				reader.ReadEndElement(); // --bulkUpdateResponse
			});
			return new BulkUpdatePropertiesResponse(objectIdAndChangeTokenType, extension);
		}

		/// <summary>
		/// Reads the create document.
		/// </summary>
		/// <param name="reader">The reader.</param>
		/// <returns>A <see cref="CreateDocumentRequest"/>object with all parsed information</returns>
		protected virtual CreateDocumentRequest ReadCreateDocument(XmlReader reader)
		{
			if (reader == null)
			{
				throw new ArgumentNullException("reader");
			}
			if (!reader.IsStartElement(CmisConstants.Elements.CreateDocument, CmisConstants.CmisMessageNamespace))
			{
				throw CreateXmlExceptionWithCurrentLineInfo(reader, string.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, CmisConstants.Elements.CreateDocument, CmisConstants.CmisMessageNamespace));
			}
			RepositoryId repositoryId = null;
			FolderId folderId = null;
			VersioningState? versioningState = null;
			List<String> policies = null;
			IPropertyDictionary propertyData = null;
			IContentStream stream = null;
			IAcl addacl = null;
			IAcl removeACEs = null;
			IDictionary<string, object> extension = null;
			// Here the wrapper's start tag is consumed and the repositoryId check is made before
			// WrapReadExceptionIntoXmlException. Exceptions from these two steps are not raised
			// from inside the lambda.
			reader.ReadStartElement(); // create document subtree
			// repository id
			if (!reader.IsStartElement(CmisConstants.Elements.RepositoryId, CmisConstants.CmisMessageNamespace))
			{
				throw CreateXmlExceptionWithCurrentLineInfo(reader, string.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, CmisConstants.Elements.RepositoryId, CmisConstants.CmisMessageNamespace));
			}
			// The children are read in this order: repositoryId, properties, folderId,
			// contentStream, versioningState, policies, addACEs, removeACEs, extension. An
			// optional element placed elsewhere is not matched by its own check, and its local
			// stays null.
			WrapReadExceptionIntoXmlException(reader, () =>
			{
				// The repository id is required and must come first, which the check above the
				// lambda has already confirmed.
				repositoryId = reader.ReadElementContentAsString();
				// properties
				propertyData = ReadProperties(reader, CmisConstants.Elements.Properties, CmisConstants.CmisMessageNamespace);
				// folderid
				if (IsStartElementWithoutNill(reader, CmisConstants.Elements.FolderId, CmisConstants.CmisMessageNamespace))
				{
					folderId = reader.ReadElementContentAsString();
				}
				// contentstream
				if (IsStartElementWithoutNill(reader, CmisConstants.Elements.ContentStream, CmisConstants.CmisMessageNamespace))
				{
					// Unlike the other helpers, ReadContentStream receives only the element name
					// and no namespace argument.
					stream = ReadContentStream(reader, CmisConstants.Elements.ContentStream);
				}
				// versioning state
				if (IsStartElementWithoutNill(reader, CmisConstants.Elements.VersioningState, CmisConstants.CmisMessageNamespace))
				{
					// versioningState is nullable, so an absent element stays null instead of
					// becoming the enum's default value.
					versioningState = ReadDocumentVersioningStateEnum(reader, CmisConstants.Elements.VersioningState, CmisConstants.CmisMessageNamespace);
				}
				// policies
				if (IsStartElementWithoutNill(reader, CmisConstants.Elements.Policies, CmisConstants.CmisMessageNamespace))
				{
					// ToList enumerates the result from ReadPolicies at once, so any reading it
					// does takes place before the addACEs check looks at the reader.
					policies = ReadPolicies(reader, CmisConstants.CmisMessageNamespace).ToList();
				}
				// addace
				if (IsStartElementWithoutNill(reader, CmisConstants.Elements.AddACEs, CmisConstants.CmisMessageNamespace))
				{
					// Added and removed ACLs use the same helper and differ only in the element
					// name passed to it.
					addacl = ReadCmisAccessControlListType(reader, CmisConstants.Elements.AddACEs, CmisConstants.CmisMessageNamespace);
				}
				// removae ace
				if (IsStartElementWithoutNill(reader, CmisConstants.Elements.RemoveACEs, CmisConstants.CmisMessageNamespace))
				{
					removeACEs = ReadCmisAccessControlListType(reader, CmisConstants.Elements.RemoveACEs, CmisConstants.CmisMessageNamespace);
				}
				// extension
				extension = ReadExtension(reader);
			});
			// The closing tag is consumed outside the lambda. If any child was not consumed above,
			// ReadEndElement throws here.
			reader.ReadEndElement(); // close subtree
			return new CreateDocumentRequest(repositoryId, propertyData, folderId, stream, versioningState, policies, addacl, removeACEs, extension);
		}

		/// <summary>
		/// Reads the create document response.
		/// </summary>
		/// <param name="reader">The reader.</param>
		/// <returns>A <see cref="CreateDocumentResponse"/>object with all parsed information</returns>
		protected virtual CreateDocumentResponse ReadCreateDocumentResponse(XmlReader reader)
		{
			if (reader == null)
			{
				throw new ArgumentNullException("reader");
			}
			if (!reader.IsStartElement(CmisConstants.Elements.CreateDocumentResponse, CmisConstants.CmisMessageNamespace))
			{
				throw CreateXmlExceptionWithCurrentLineInfo(reader, string.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, CmisConstants.Elements.CreateDocumentResponse, CmisConstants.CmisMessageNamespace));
			}
			DocumentId objectId = null;
			IDictionary<string, object> extension = null;
			reader.ReadStartElement(); // create doc resp subtree
			// The object id is required and is the first child of the response.
			if (!reader.IsStartElement(CmisConstants.Elements.ObjectId, CmisConstants.CmisMessageNamespace))
			{
				throw CreateXmlExceptionWithCurrentLineInfo(reader, string.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, CmisConstants.Elements.ObjectId, CmisConstants.CmisMessageNamespace));
			}
			WrapReadExceptionIntoXmlException(reader, () =>
			{
				// The text is converted implicitly to DocumentId. The folder and item responses
				// use FolderId and ObjectId respectively.
				objectId = reader.ReadElementContentAsString();
				// read create doc response body
				extension = ReadExtension(reader);
			});
			// The response's closing tag is consumed after the extension, outside the lambda.
			reader.ReadEndElement(); // subtree createdoc body
			return new CreateDocumentResponse(objectId, extension);
		}

		/// <summary>
		/// Reads the create document from source.
		/// </summary>
		/// <param name="reader">The reader.</param>
		/// <returns>A <see cref="CreateDocumentFromSourceRequest"/>object with all parsed information</returns>
		protected virtual CreateDocumentFromSourceRequest ReadCreateDocumentFromSource(XmlReader reader)
		{
			if (reader == null)
			{
				throw new ArgumentNullException("reader");
			}
			if (!reader.IsStartElement(CmisConstants.Elements.CreateDocumentFromSource, CmisConstants.CmisMessageNamespace))
			{
				throw CreateXmlExceptionWithCurrentLineInfo(reader, string.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, CmisConstants.Elements.CreateDocumentFromSource, CmisConstants.CmisMessageNamespace));
			}
			RepositoryId repositoryId = null;
			DocumentId sourceId = null;
			IPropertyDictionary propertyData = null;
			FolderId folderId = null;
			VersioningState? versionState = null;
			List<String> policies = null;
			IAcl addacl = null;
			IAcl removeACEs = null;
			IDictionary<string, object> extension = null;
			reader.ReadStartElement(); // create doc subtree
			// read repository id
			if (!reader.IsStartElement(CmisConstants.Elements.RepositoryId, CmisConstants.CmisMessageNamespace))
			{
				throw CreateXmlExceptionWithCurrentLineInfo(reader, string.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, CmisConstants.Elements.RepositoryId, CmisConstants.CmisMessageNamespace));
			}
			WrapReadExceptionIntoXmlException(reader, () =>
			{
				repositoryId = reader.ReadElementContentAsString();
				// source
				if (!reader.IsStartElement(CmisConstants.Elements.SourceId, CmisConstants.CmisMessageNamespace))
				{
					throw CreateXmlExceptionWithCurrentLineInfo(reader, string.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, CmisConstants.Elements.SourceId, CmisConstants.CmisMessageNamespace));
				}
				sourceId = reader.ReadElementContentAsString();
				// properties
				propertyData = ReadProperties(reader, CmisConstants.Elements.Properties, CmisConstants.CmisMessageNamespace);
				// folderid
				if (IsStartElementWithoutNill(reader, CmisConstants.Elements.FolderId, CmisConstants.CmisMessageNamespace))
				{
					folderId = reader.ReadElementContentAsString();
				}
				// versioning state
				if (IsStartElementWithoutNill(reader, CmisConstants.Elements.VersioningState, CmisConstants.CmisMessageNamespace))
				{
					// A nullable result keeps "no versioning state given" apart from any actual
					// enum value.
					versionState = ReadDocumentVersioningStateEnum(reader, CmisConstants.Elements.VersioningState, CmisConstants.CmisMessageNamespace);
				}
				// policies
				if (IsStartElementWithoutNill(reader, CmisConstants.Elements.Policies, CmisConstants.CmisMessageNamespace))
				{
					// The policy ids are enumerated into a list before the reader moves on to the
					// ACL elements.
					policies = ReadPolicies(reader, CmisConstants.CmisMessageNamespace).ToList();
				}
				// addace
				if (IsStartElementWithoutNill(reader, CmisConstants.Elements.AddACEs, CmisConstants.CmisMessageNamespace))
				{
					addacl = ReadCmisAccessControlListType(reader, CmisConstants.Elements.AddACEs, CmisConstants.CmisMessageNamespace);
				}
				// removae ace
				if (IsStartElementWithoutNill(reader, CmisConstants.Elements.RemoveACEs, CmisConstants.CmisMessageNamespace))
				{
					removeACEs = ReadCmisAccessControlListType(reader, CmisConstants.Elements.RemoveACEs, CmisConstants.CmisMessageNamespace);
				}
				// extension
				extension = ReadExtension(reader);
			});
			// The wrapper is closed after the extension has been read. Content left unread would
			// make this call throw.
			reader.ReadEndElement(); // subtree create doc
			return new CreateDocumentFromSourceRequest(repositoryId, sourceId, propertyData, folderId, versionState, policies, addacl, removeACEs, extension);
		}

		/// <summary>
		/// Reads the create document from source response.
		/// </summary>
		/// <param name="reader">The reader.</param>
		/// <returns>A <see cref="CreateDocumentFromSourceResponse"/>object with all parsed information</returns>
		protected virtual CreateDocumentFromSourceResponse ReadCreateDocumentFromSourceResponse(XmlReader reader)
		{
			if (reader == null)
			{
				throw new ArgumentNullException("reader");
			}
			if (!reader.IsStartElement(CmisConstants.Elements.CreateDocumentFromSourceResponse, CmisConstants.CmisMessageNamespace))
			{
				throw CreateXmlExceptionWithCurrentLineInfo(reader, string.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, CmisConstants.Elements.CreateDocumentFromSourceResponse, CmisConstants.CmisMessageNamespace));
			}
			DocumentId objectId = null;
			IDictionary<string, object> extension = null;
			reader.ReadStartElement();
			// The response requires objectId as its first child, in the message namespace.
			if (!reader.IsStartElement(CmisConstants.Elements.ObjectId, CmisConstants.CmisMessageNamespace))
			{
				throw CreateXmlExceptionWithCurrentLineInfo(reader, string.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, CmisConstants.Elements.ObjectId, CmisConstants.CmisMessageNamespace));
			}
			WrapReadExceptionIntoXmlException(reader, () =>
			{
				objectId = reader.ReadElementContentAsString();
				// Any content after objectId and before the closing tag is handed to
				// ReadExtension.
				extension = ReadExtension(reader);
			});
			reader.ReadEndElement();
			return new CreateDocumentFromSourceResponse(objectId, extension);
		}

		/// <summary>
		/// Reads the create folder.
		/// </summary>
		/// <param name="reader">The reader.</param>
		/// <returns>A <see cref="CreateFolderRequest"/>object with all parsed information</returns>
		protected virtual CreateFolderRequest ReadCreateFolder(XmlReader reader)
		{
			if (reader == null)
			{
				throw new ArgumentNullException("reader");
			}
			if (!reader.IsStartElement(CmisConstants.Elements.CreateFolder, CmisConstants.CmisMessageNamespace))
			{
				throw CreateXmlExceptionWithCurrentLineInfo(reader, string.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, CmisConstants.Elements.CreateFolder, CmisConstants.CmisMessageNamespace));
			}
			RepositoryId repositoryId = null;
			FolderId folderId = null;
			List<String> policies = null;
			IPropertyDictionary propertyData = null;
			IAcl addacl = null;
			IAcl removeACEs = null;
			IDictionary<string, object> extension = null;
			// The folder request has neither a content stream nor a versioning state. Its children
			// are repositoryId, properties, folderId, policies, addACEs, removeACEs and extension.
			reader.ReadStartElement(); // <createfolder
			if (!reader.IsStartElement(CmisConstants.Elements.RepositoryId, CmisConstants.CmisMessageNamespace))
			{
				throw CreateXmlExceptionWithCurrentLineInfo(reader, string.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, CmisConstants.Elements.RepositoryId, CmisConstants.CmisMessageNamespace));
			}
			WrapReadExceptionIntoXmlException(reader, () =>
			{
				repositoryId = reader.ReadElementContentAsString();
				// properties
				propertyData = ReadProperties(reader, CmisConstants.Elements.Properties, CmisConstants.CmisMessageNamespace);
				// read folderid
				if (!reader.IsStartElement(CmisConstants.Elements.FolderId, CmisConstants.CmisMessageNamespace))
				{
					throw CreateXmlExceptionWithCurrentLineInfo(reader, string.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, CmisConstants.Elements.FolderId, CmisConstants.CmisMessageNamespace));
				}
				// The text is converted implicitly to FolderId.
				folderId = reader.ReadElementContentAsString();
				// policies
				if (IsStartElementWithoutNill(reader, CmisConstants.Elements.Policies, CmisConstants.CmisMessageNamespace))
				{
					policies = ReadPolicies(reader, CmisConstants.CmisMessageNamespace).ToList();
				}
				// addace
				if (IsStartElementWithoutNill(reader, CmisConstants.Elements.AddACEs, CmisConstants.CmisMessageNamespace))
				{
					addacl = ReadCmisAccessControlListType(reader, CmisConstants.Elements.AddACEs, CmisConstants.CmisMessageNamespace);
				}
				// removea ce
				if (IsStartElementWithoutNill(reader, CmisConstants.Elements.RemoveACEs, CmisConstants.CmisMessageNamespace))
				{
					removeACEs = ReadCmisAccessControlListType(reader, CmisConstants.Elements.RemoveACEs, CmisConstants.CmisMessageNamespace);
				}
				// extension
				extension = ReadExtension(reader);
			});
			// The createFolder end tag is consumed outside the lambda.
			reader.ReadEndElement(); // close <createfolder
			return new CreateFolderRequest(repositoryId, propertyData, folderId, policies, addacl, removeACEs, extension);
		}

		/// <summary>
		/// Reads the create folder response.
		/// </summary>
		/// <param name="reader">The reader.</param>
		/// <returns>A <see cref="CreateFolderResponse"/>object with all parsed information</returns>
		protected virtual CreateFolderResponse ReadCreateFolderResponse(XmlReader reader)
		{
			if (reader == null)
			{
				throw new ArgumentNullException("reader");
			}
			if (!reader.IsStartElement(CmisConstants.Elements.CreateFolderResponse, CmisConstants.CmisMessageNamespace))
			{
				throw CreateXmlExceptionWithCurrentLineInfo(reader, string.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, CmisConstants.Elements.CreateFolderResponse, CmisConstants.CmisMessageNamespace));
			}
			FolderId objectId = null;
			IDictionary<string, object> extension = null;
			reader.ReadStartElement(); //<create folder resp
			// The folder response must contain objectId as its first child.
			if (!reader.IsStartElement(CmisConstants.Elements.ObjectId, CmisConstants.CmisMessageNamespace))
			{
				throw CreateXmlExceptionWithCurrentLineInfo(reader, string.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, CmisConstants.Elements.ObjectId, CmisConstants.CmisMessageNamespace));
			}
			WrapReadExceptionIntoXmlException(reader, () =>
			{
				// The new folder's id is converted from the element's text to FolderId.
				objectId = reader.ReadElementContentAsString();
				extension = ReadExtension(reader);
			});
			reader.ReadEndElement(); // <createfolderresp
			return new CreateFolderResponse(objectId, extension);
		}

		/// <summary>
		/// Reads the create item.
		/// </summary>
		/// <param name="reader">The reader.</param>
		/// <returns>A <see cref="CreateItemRequest"/>object with all parsed information</returns>
		protected virtual CreateItemRequest ReadCreateItem(XmlReader reader)
		{
			if (reader == null)
			{
				throw new ArgumentNullException("reader");
			}
			if (!reader.IsStartElement(CmisConstants.Elements.CreateItem, CmisConstants.CmisMessageNamespace))
			{
				throw CreateXmlExceptionWithCurrentLineInfo(reader, string.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, CmisConstants.Elements.CreateItem, CmisConstants.CmisMessageNamespace));
			}
			FolderId folderId = null;
			RepositoryId repositoryId = null;
			IPropertyDictionary propertyData = null;
			IAcl addacl = null;
			IAcl removeACEs = null;
			IDictionary<string, object> extension = null;
			// The item request reads repositoryId, properties, an optional folderId, addACEs,
			// removeACEs and extension. It has no policies or versioning state step.
			reader.ReadStartElement(); // <create item
			if (!reader.IsStartElement(CmisConstants.Elements.RepositoryId, CmisConstants.CmisMessageNamespace))
			{
				throw CreateXmlExceptionWithCurrentLineInfo(reader, string.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, CmisConstants.Elements.RepositoryId, CmisConstants.CmisMessageNamespace));
			}
			WrapReadExceptionIntoXmlException(reader, () =>
			{
				repositoryId = reader.ReadElementContentAsString();
				// properties
				propertyData = ReadProperties(reader, CmisConstants.Elements.Properties, CmisConstants.CmisMessageNamespace);
				// folder id
				if (IsStartElementWithoutNill(reader, CmisConstants.Elements.FolderId, CmisConstants.CmisMessageNamespace))
				{
					folderId = reader.ReadElementContentAsString();
				}
				// addace
				if (IsStartElementWithoutNill(reader, CmisConstants.Elements.AddACEs, CmisConstants.CmisMessageNamespace))
				{
					addacl = ReadCmisAccessControlListType(reader, CmisConstants.Elements.AddACEs, CmisConstants.CmisMessageNamespace);
				}
				// remove ace
				if (IsStartElementWithoutNill(reader, CmisConstants.Elements.RemoveACEs, CmisConstants.CmisMessageNamespace))
				{
					removeACEs = ReadCmisAccessControlListType(reader, CmisConstants.Elements.RemoveACEs, CmisConstants.CmisMessageNamespace);
				}
				// extension
				extension = ReadExtension(reader);
			});
			// The item wrapper is closed after the extension. An out-of-place child would still be
			// unread at this point.
			reader.ReadEndElement(); //close <create item
			return new CreateItemRequest(repositoryId, propertyData, folderId, addacl, removeACEs, extension);
		}

		/// <summary>
		/// Reads the create item response.
		/// </summary>
		/// <param name="reader">The reader.</param>
		/// <returns>A <see cref="CreateItemResponse"/>object with all parsed information</returns>
		protected virtual CreateItemResponse ReadCreateItemResponse(XmlReader reader)
		{
			if (reader == null)
			{
				throw new ArgumentNullException("reader");
			}
			if (!reader.IsStartElement(CmisConstants.Elements.CreateItemResponse, CmisConstants.CmisMessageNamespace))
			{
				throw CreateXmlExceptionWithCurrentLineInfo(reader, string.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, CmisConstants.Elements.CreateItemResponse, CmisConstants.CmisMessageNamespace));
			}
			ObjectId objectId = null;
			IDictionary<string, object> extension = null;
			reader.ReadStartElement();
			// The item response requires objectId before anything else.
			if (!reader.IsStartElement(CmisConstants.Elements.ObjectId, CmisConstants.CmisMessageNamespace))
			{
				throw CreateXmlExceptionWithCurrentLineInfo(reader, string.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, CmisConstants.Elements.ObjectId, CmisConstants.CmisMessageNamespace));
			}
			WrapReadExceptionIntoXmlException(reader, () =>
			{
				// The id is kept as the general ObjectId type rather than DocumentId or FolderId.
				objectId = reader.ReadElementContentAsString();
				extension = ReadExtension(reader);
			});
			reader.ReadEndElement();
			return new CreateItemResponse(objectId, extension);
		}

		/// <summary>
		/// Reads the create relationship.
		/// </summary>
		/// <param name="reader">The reader.</param>
		/// <returns>A <see cref="CreateRelationshipRequest"/>object with all parsed information</returns>
		protected virtual CreateRelationshipRequest ReadCreateRelationship(XmlReader reader)
		{
			if (reader == null)
			{
				throw new ArgumentNullException("reader");
			}
			if (!reader.IsStartElement(CmisConstants.Elements.CreateRelationship, CmisConstants.CmisMessageNamespace))
			{
				throw CreateXmlExceptionWithCurrentLineInfo(reader, string.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, CmisConstants.Elements.CreateRelationship, CmisConstants.CmisMessageNamespace));
			}
			List<String> policies = null;
			RepositoryId repositoryId = null;
			IPropertyDictionary propertyData = null;
			IAcl addacl = null;
			IAcl removeACEs = null;
			IDictionary<string, object> extension = null;
			// create relationship body subtree
			reader.ReadStartElement(); // create relationship subtree
			// read repositoryid
			if (!reader.IsStartElement(CmisConstants.Elements.RepositoryId, CmisConstants.CmisMessageNamespace))
			{
				throw CreateXmlExceptionWithCurrentLineInfo(reader, string.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, CmisConstants.Elements.RepositoryId, CmisConstants.CmisMessageNamespace));
			}
			WrapReadExceptionIntoXmlException(reader, () =>
			{
				repositoryId = reader.ReadElementContentAsString();
				// properties
				propertyData = ReadProperties(reader, CmisConstants.Elements.Properties, CmisConstants.CmisMessageNamespace);
				// policies
				if (IsStartElementWithoutNill(reader, CmisConstants.Elements.Policies, CmisConstants.CmisMessageNamespace))
				{
					// The policy ids are materialized immediately, so the reader has moved past
					// them before the addACEs check.
					policies = ReadPolicies(reader, CmisConstants.CmisMessageNamespace).ToList();
				}
				// addace
				if (IsStartElementWithoutNill(reader, CmisConstants.Elements.AddACEs, CmisConstants.CmisMessageNamespace))
				{
					addacl = ReadCmisAccessControlListType(reader, CmisConstants.Elements.AddACEs, CmisConstants.CmisMessageNamespace);
				}
				// remove ace
				if (IsStartElementWithoutNill(reader, CmisConstants.Elements.RemoveACEs, CmisConstants.CmisMessageNamespace))
				{
					removeACEs = ReadCmisAccessControlListType(reader, CmisConstants.Elements.RemoveACEs, CmisConstants.CmisMessageNamespace);
				}
				// extension
				extension = ReadExtension(reader);
			});
			// The closing tag of createRelationship is consumed outside the lambda, after the
			// extension has been read.
			reader.ReadEndElement(); // subtree create relationship body
			// Every optional part that was not present reaches the request constructor as null.
			return new CreateRelationshipRequest(repositoryId, propertyData, policies, addacl, removeACEs, extension);
		}

		#endregion /* Read */
	}
}
