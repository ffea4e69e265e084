/*
 * Writes several capability and permission enumerations as fixed lowercase element text. It also
 * writes the request and response messages for removing an object from a folder, appending or
 * setting a content stream, updating properties and updating a type, along with the nested
 * content-stream and type-definition elements those messages contain. Each message writer checks
 * its arguments, opens one element in the message namespace, writes required children without a
 * null check and optional children only when non-null, passes extensions to WriteExtension, and
 * closes the element. The XmlWriter must therefore be positioned where a child element may start.
 * WriteContentStream and WriteType are shared by several message writers, and WriteType calls
 * WriteContentStreamAllowedEnum for document types.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Xml;
using Solmeren.Cmis.Abstractions;
using Solmeren.Cmis.Abstractions.Bindings.Messaging;

namespace Solmeren.Cmis.XmlSerializer.Message
{
    public partial class CmisSerializerWriter
    {
        /// <summary>
        /// Writes one element whose text is the lowercase token for the value; for example,
        /// ObjectIdsOnly becomes "objectidsonly". localName is checked for null, while localPrefix
        /// and localNamespace are passed to WriteElementString as given, so the caller chooses the
        /// namespace.
        /// </summary>
        protected virtual void WriteCapabilityChangesEnum(XmlWriter writer, CapabilityChanges capabilityChanges, string localPrefix, string localName, string localNamespace)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            if (localName == null)
            {
                throw new ArgumentNullException("localName");
            }

            switch (capabilityChanges)
            {
                case CapabilityChanges.All:
                    writer.WriteElementString(localPrefix, localName, localNamespace, "all");
                    break;
                case CapabilityChanges.None:
                    writer.WriteElementString(localPrefix, localName, localNamespace, "none");
                    break;
                case CapabilityChanges.ObjectIdsOnly:
                    writer.WriteElementString(localPrefix, localName, localNamespace, "objectidsonly");
                    break;
                case CapabilityChanges.Properties:
                    writer.WriteElementString(localPrefix, localName, localNamespace, "properties");
                    break;
                default:
                    // This branch is reached only for a numeric value that matches no listed
                    // member, such as a cast integer. The message is built from the value and the
                    // enum type. Nothing is written before the throw, so this call leaves the
                    // writer's output unchanged.
                    throw new InvalidOperationException(string.Format(CmisSerializerExceptionMessages.Value0OfElementOfType1CannotBeSerialized, capabilityChanges, typeof(CapabilityChanges)));
            }
        }

        /// <summary>
        /// Uses the same switch-to-literal pattern for the order-by capability, with three accepted
        /// members; for example, Custom is written as "custom". Any other value throws before any
        /// output.
        /// </summary>
        protected virtual void WriteCapabilityOrderByEnum(XmlWriter writer, CapabilityOrderBy capabilityOrderBy, string localPrefix, string localName, string localNamespace)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            if (localName == null)
            {
                throw new ArgumentNullException("localName");
            }

            switch (capabilityOrderBy)
            {
                case CapabilityOrderBy.Common:
                    writer.WriteElementString(localPrefix, localName, localNamespace, "common");
                    break;
                case CapabilityOrderBy.Custom:
                    writer.WriteElementString(localPrefix, localName, localNamespace, "custom");
                    break;
                case CapabilityOrderBy.None:
                    writer.WriteElementString(localPrefix, localName, localNamespace, "none");
                    break;
                default:
                    throw new InvalidOperationException(string.Format(CmisSerializerExceptionMessages.Value0OfElementOfType1CannotBeSerialized, capabilityOrderBy, typeof(CapabilityOrderBy)));
            }
        }

        /// <summary>
        /// Only None and Read are mapped, to "none" and "read". Any other rendition value throws
        /// InvalidOperationException instead of writing an element.
        /// </summary>
        protected virtual void WriteCapabilityRenditionsEnum(XmlWriter writer, CapabilityRendition capabilityRenditions, string localPrefix, string localName, string localNamespace)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            if (localName == null)
            {
                throw new ArgumentNullException("localName");
            }

            switch (capabilityRenditions)
            {
                case CapabilityRendition.None:
                    writer.WriteElementString(localPrefix, localName, localNamespace, "none");
                    break;
                case CapabilityRendition.Read:
                    writer.WriteElementString(localPrefix, localName, localNamespace, "read");
                    break;
                default:
                    throw new InvalidOperationException(string.Format(CmisSerializerExceptionMessages.Value0OfElementOfType1CannotBeSerialized, capabilityRenditions, typeof(CapabilityRendition)));
            }
        }

        /// <summary>
        /// Maps the three permission modes to "basic", "both" and "repository". Element placement
        /// depends entirely on the prefix, name and namespace the caller passes in.
        /// </summary>
        protected virtual void WriteSupportedPermissionsEnum(XmlWriter writer, SupportedPermissions supportedPermissions, string localPrefix, string localName, string localNamespace)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            if (localName == null)
            {
                throw new ArgumentNullException("localName");
            }

            switch (supportedPermissions)
            {
                case SupportedPermissions.Basic:
                    writer.WriteElementString(localPrefix, localName, localNamespace, "basic");
                    break;
                case SupportedPermissions.Both:
                    writer.WriteElementString(localPrefix, localName, localNamespace, "both");
                    break;
                case SupportedPermissions.Repository:
                    writer.WriteElementString(localPrefix, localName, localNamespace, "repository");
                    break;
                default:
                    throw new InvalidOperationException(string.Format(CmisSerializerExceptionMessages.Value0OfElementOfType1CannotBeSerialized, supportedPermissions, typeof(SupportedPermissions)));
            }
        }

        /// <summary>
        /// Handles five query capability members; for example, BothSeparate is written as
        /// "bothseparate" and MetadataOnly as "metadataonly". The tokens are fixed literals, not
        /// derived from member names, so renaming an enum member does not change the output.
        /// </summary>
        protected virtual void WriteCapabilityQueryEnum(XmlWriter writer, CapabilityQuery capabilityQuery, string localPrefix, string localName, string localNamespace)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            if (localName == null)
            {
                throw new ArgumentNullException("localName");
            }

            switch (capabilityQuery)
            {
                case CapabilityQuery.BothCombined:
                    writer.WriteElementString(localPrefix, localName, localNamespace, "bothcombined");
                    break;
                case CapabilityQuery.BothSeparate:
                    writer.WriteElementString(localPrefix, localName, localNamespace, "bothseparate");
                    break;
                case CapabilityQuery.FullTextOnly:
                    writer.WriteElementString(localPrefix, localName, localNamespace, "fulltextonly");
                    break;
                case CapabilityQuery.MetadataOnly:
                    writer.WriteElementString(localPrefix, localName, localNamespace, "metadataonly");
                    break;
                case CapabilityQuery.None:
                    writer.WriteElementString(localPrefix, localName, localNamespace, "none");
                    break;
                default:
                    throw new InvalidOperationException(string.Format(CmisSerializerExceptionMessages.Value0OfElementOfType1CannotBeSerialized, capabilityQuery, typeof(CapabilityQuery)));
            }
        }

        /// <summary>
        /// Maps the join capability to "none", "inneronly" or "innerandouter". An unlisted value
        /// throws after the argument checks and before any output.
        /// </summary>
        protected virtual void WriteCapabilityJoinEnum(XmlWriter writer, CapabilityJoin capabilityJoin, string localPrefix, string localName, string localNamespace)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            if (localName == null)
            {
                throw new ArgumentNullException("localName");
            }

            switch (capabilityJoin)
            {
                case CapabilityJoin.None:
                    writer.WriteElementString(localPrefix, localName, localNamespace, "none");
                    break;
                case CapabilityJoin.InnerOnly:
                    writer.WriteElementString(localPrefix, localName, localNamespace, "inneronly");
                    break;
                case CapabilityJoin.InnerAndOuter:
                    writer.WriteElementString(localPrefix, localName, localNamespace, "innerandouter");
                    break;
                default:
                    throw new InvalidOperationException(string.Format(CmisSerializerExceptionMessages.Value0OfElementOfType1CannotBeSerialized, capabilityJoin, typeof(CapabilityJoin)));
            }
        }

        /// <summary>
        /// Children are written in the order RepositoryId, ObjectId, optional FolderId, then
        /// extensions. The order is fixed by the sequence of calls, so a reader that expects this
        /// order depends on it. RepositoryId and ObjectId are written without a null check.
        /// </summary>
        protected virtual void WriteRemoveObjectFromFolder(XmlWriter writer, RemoveObjectFromFolderRequest data)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            writer.WriteStartElement(CmisConstants.PrefixMess, CmisConstants.Elements.RemoveObjectFromFolder, CmisConstants.CmisMessageNamespace);
            writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.RepositoryId, CmisConstants.CmisMessageNamespace, data.RepositoryId);
            writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.ObjectId, CmisConstants.CmisMessageNamespace, data.ObjectId);

            // A null FolderId leaves the element out entirely, rather than writing it empty.
            if (data.FolderId != null)
            {
                writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.FolderId, CmisConstants.CmisMessageNamespace, data.FolderId);
            }

            // Extensions always come after the fixed children, just before the closing tag.
            WriteExtension(writer, data.Extensions, CmisConstants.PrefixMess, CmisConstants.CmisMessageNamespace, true);

            writer.WriteEndElement();
        }

        /// <summary>
        /// The response has no fields of its own. Its output is the response element wrapping
        /// whatever WriteExtension produces for data.Extensions.
        /// </summary>
        protected virtual void WriteRemoveObjectFromFolderResponse(XmlWriter writer, RemoveObjectFromFolderResponse data)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            writer.WriteStartElement(CmisConstants.PrefixMess, CmisConstants.Elements.RemoveObjectFromFolderResponse, CmisConstants.CmisMessageNamespace);
            WriteExtension(writer, data.Extensions, CmisConstants.PrefixMess, CmisConstants.CmisMessageNamespace, true);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Maps ACL propagation to "objectonly", "propagate" or "repositorydetermined". Like the
        /// other enum writers, it throws for any unlisted value before writing.
        /// </summary>
        protected virtual void WriteAclPropagationEnum(XmlWriter writer, AclPropagation aclPropagation, string localPrefix, string localName, string localNamespace)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            if (localName == null)
            {
                throw new ArgumentNullException("localName");
            }

            switch (aclPropagation)
            {
                case AclPropagation.ObjectOnly:
                    writer.WriteElementString(localPrefix, localName, localNamespace, "objectonly");
                    break;
                case AclPropagation.Propagate:
                    writer.WriteElementString(localPrefix, localName, localNamespace, "propagate");
                    break;
                case AclPropagation.RepositoryDetermined:
                    writer.WriteElementString(localPrefix, localName, localNamespace, "repositorydetermined");
                    break;
                default:
                    throw new InvalidOperationException(string.Format(CmisSerializerExceptionMessages.Value0OfElementOfType1CannotBeSerialized, aclPropagation, typeof(AclPropagation)));
            }
        }

        /// <summary>
        /// Used by WriteType for document type definitions. Maps the values to "notallowed",
        /// "allowed" and "required"; any other value throws, and at that point the caller's open
        /// type element is left unclosed.
        /// </summary>
        protected virtual void WriteContentStreamAllowedEnum(XmlWriter writer, ContentStreamAllowed contentStreamAllowed, string localPrefix, string localName, string localNamespace)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            if (localName == null)
            {
                throw new ArgumentNullException("localName");
            }

            switch (contentStreamAllowed)
            {
                case ContentStreamAllowed.NotAllowed:
                    writer.WriteElementString(localPrefix, localName, localNamespace, "notallowed");
                    break;
                case ContentStreamAllowed.Allowed:
                    writer.WriteElementString(localPrefix, localName, localNamespace, "allowed");
                    break;
                case ContentStreamAllowed.Required:
                    writer.WriteElementString(localPrefix, localName, localNamespace, "required");
                    break;
                default:
                    throw new InvalidOperationException(string.Format(CmisSerializerExceptionMessages.Value0OfElementOfType1CannotBeSerialized, contentStreamAllowed, typeof(ContentStreamAllowed)));
            }
        }

        /// <summary>
        /// Children are written in the order RepositoryId, ObjectId, IsLastChunk, ChangeToken,
        /// ContentStream, then extensions. The three middle items are each omitted when null.
        /// </summary>
        protected virtual void WriteAppendContentStream(XmlWriter writer, AppendContentStreamRequest data)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            writer.WriteStartElement(CmisConstants.PrefixMess, CmisConstants.Elements.AppendContentStream, CmisConstants.CmisMessageNamespace);
            writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.RepositoryId, CmisConstants.CmisMessageNamespace, data.RepositoryId);
            writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.ObjectId, CmisConstants.CmisMessageNamespace, data.ObjectId);

            if (data.IsLastChunk != null)
            {
                // XmlConvert.ToString writes the lowercase XML Schema form "true" or "false",
                // unlike bool.ToString, which gives "True".
                writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.IsLastChunk, CmisConstants.CmisMessageNamespace, XmlConvert.ToString(data.IsLastChunk.Value));
            }

            if (data.ChangeToken != null)
            {
                writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.ChangeToken, CmisConstants.CmisMessageNamespace, data.ChangeToken);
            }

            // The null check matters because WriteContentStream throws ArgumentNullException for
            // null data. With the check, a request without content still serializes and simply has
            // no ContentStream child.
            if (data.ContentStream != null)
            {
                WriteContentStream(writer, data.ContentStream, CmisConstants.Elements.ContentStream);
            }

            WriteExtension(writer, data.Extensions, CmisConstants.PrefixMess, CmisConstants.CmisMessageNamespace, true);

            writer.WriteEndElement();
        }

        /// <summary>
        /// The ObjectId text is read from the Id property's own Id member. ChangeToken is written
        /// only when it is non-null, and extensions follow it.
        /// </summary>
        protected virtual void WriteAppendContentStreamResponse(XmlWriter writer, AppendContentStreamResponse data)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            writer.WriteStartElement(CmisConstants.PrefixMess, CmisConstants.Elements.AppendContentStreamResponse, CmisConstants.CmisMessageNamespace);
            writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.ObjectId, CmisConstants.CmisMessageNamespace, data.Id.Id);

            if (data.ChangeToken != null)
            {
                writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.ChangeToken, CmisConstants.CmisMessageNamespace, data.ChangeToken);
            }

            WriteExtension(writer, data.Extensions, CmisConstants.PrefixMess, CmisConstants.CmisMessageNamespace, true);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Same shape as WriteAppendContentStream, but OverwriteFlag takes the place of
        /// IsLastChunk. A null flag omits the element instead of defaulting to false.
        /// </summary>
        protected virtual void WriteSetContentStream(XmlWriter writer, SetContentStreamRequest data)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            writer.WriteStartElement(CmisConstants.PrefixMess, CmisConstants.Elements.SetContentStream, CmisConstants.CmisMessageNamespace);
            writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.RepositoryId, CmisConstants.CmisMessageNamespace, data.RepositoryId);
            writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.ObjectId, CmisConstants.CmisMessageNamespace, data.ObjectId);

            if (data.OverwriteFlag != null)
            {
                writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.OverwriteFlag, CmisConstants.CmisMessageNamespace, XmlConvert.ToString(data.OverwriteFlag.Value));
            }

            if (data.ChangeToken != null)
            {
                writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.ChangeToken, CmisConstants.CmisMessageNamespace, data.ChangeToken);
            }

            if (data.ContentStream != null)
            {
                WriteContentStream(writer, data.ContentStream, CmisConstants.Elements.ContentStream);
            }

            WriteExtension(writer, data.Extensions, CmisConstants.PrefixMess, CmisConstants.CmisMessageNamespace, true);

            writer.WriteEndElement();
        }

        /// <summary>
        /// Uses the same layout as the append response: ObjectId taken from data.Id.Id, an optional
        /// ChangeToken, then extensions, inside the set-content-stream response element.
        /// </summary>
        protected virtual void WriteSetContentStreamResponse(XmlWriter writer, SetContentStreamResponse data)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            writer.WriteStartElement(CmisConstants.PrefixMess, CmisConstants.Elements.SetContentStreamResponse, CmisConstants.CmisMessageNamespace);
            writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.ObjectId, CmisConstants.CmisMessageNamespace, data.Id.Id);

            if (data.ChangeToken != null)
            {
                writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.ChangeToken, CmisConstants.CmisMessageNamespace, data.ChangeToken);
            }

            WriteExtension(writer, data.Extensions, CmisConstants.PrefixMess, CmisConstants.CmisMessageNamespace, true);
            writer.WriteEndElement();
        }

        /// <summary>
        /// The wrapper element always goes in the message namespace under the caller's localName.
        /// Its children are written in the order Length, MimeType, FileName, Stream, then WriteAny
        /// output, and each of the first four is omitted when null.
        /// </summary>
        protected virtual void WriteContentStream(XmlWriter writer, IContentStream data, string localName)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            if (localName == null)
            {
                throw new ArgumentNullException("localName");
            }

            writer.WriteStartElement(CmisConstants.PrefixMess, localName, CmisConstants.CmisMessageNamespace);

            if (data.Length != null)
            {
                // Uses the invariant culture so that, for example, a length of 1234567 is written
                // as "1234567", with no group separators or culture-specific digits.
                writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.Length, CmisConstants.CmisMessageNamespace, data.Length.Value.ToString(CultureInfo.InvariantCulture));
            }

            if (data.MimeType != null)
            {
                writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.MimeType, CmisConstants.CmisMessageNamespace, data.MimeType);
            }

            if (data.FileName != null)
            {
                writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.FileName, CmisConstants.CmisMessageNamespace, data.FileName);
            }

            // The stream body is written as base64 text inside a Stream element. It is encoded
            // chunk by chunk rather than being loaded into memory in one piece.
            if (data.Stream != null)
            {
                writer.WriteStartElement(CmisConstants.PrefixMess, CmisConstants.Elements.Stream, CmisConstants.CmisMessageNamespace);

                int read;
                // The buffer holds 80 * 1024 = 81920 bytes. If each Read fills the buffer, a
                // 200000-byte stream is encoded as 81920 + 81920 + 36160 bytes, and the successive
                // WriteBase64 calls continue one base64 text.
                var bufInput = new byte[80 * 1024];

                // Rewinding first means bytes already consumed by an earlier reader are still
                // written. A non-seekable stream is written from its current position, so any
                // bytes read earlier are lost from the output.
                if (data.Stream.CanSeek)
                {
                    data.Stream.Position = 0;
                }

                // The loop ends when Read returns 0, so an empty stream produces an empty Stream
                // element rather than omitting it.
                while ((read = data.Stream.Read(bufInput, 0, bufInput.Length)) > 0)
                {
                    writer.WriteBase64(bufInput, 0, read);
                }

                // Rewinding again leaves a seekable stream at its start for the caller or a later
                // serialization. The stream is not closed or disposed here, so the caller still
                // owns it.
                if (data.Stream.CanSeek)
                {
                    data.Stream.Position = 0;
                }

                writer.WriteEndElement();
            }

            WriteAny(writer, data.Extensions);
            writer.WriteEndElement();
        }

        /// <summary>
        /// The outer element takes its prefix, name and namespace from the caller, while every
        /// child is written in the core namespace. The order is: type attribute, Id, LocalName,
        /// LocalNamespace, optional DisplayName, QueryName and Description, BaseId, optional
        /// ParentId, seven booleans, property definitions, base-type-specific children, then
        /// WriteAny output.
        /// </summary>
        protected virtual void WriteType(XmlWriter writer, ITypeDefinition data, string localName, string localPrefix, string localNamespace)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            if (localName == null)
            {
                throw new ArgumentNullException("localName");
            }

            writer.WriteStartElement(localPrefix, localName, localNamespace);
            // This call must come before any child element, because XmlWriter only accepts
            // attributes while the start tag is still open. Moving it below the first
            // WriteElementString would make the attribute write fail.
            WriteTypeAttribute(writer, data);

            writer.WriteElementString(CmisConstants.PrefixCore, CmisConstants.Elements.Id, CmisConstants.CmisCoreNamespace, data.Id);
            writer.WriteElementString(CmisConstants.PrefixCore, CmisConstants.Elements.LocalName, CmisConstants.CmisCoreNamespace, data.LocalName);
            writer.WriteElementString(CmisConstants.PrefixCore, CmisConstants.Elements.LocalNamespace, CmisConstants.CmisCoreNamespace, data.LocalNamespace);

            if (data.DisplayName != null)
            {
                writer.WriteElementString(CmisConstants.PrefixCore, CmisConstants.Elements.DisplayName, CmisConstants.CmisCoreNamespace, data.DisplayName);
            }

            if (data.QueryName != null)
            {
                writer.WriteElementString(CmisConstants.PrefixCore, CmisConstants.Elements.QueryName, CmisConstants.CmisCoreNamespace, data.QueryName);
            }

            if (data.Description != null)
            {
                writer.WriteElementString(CmisConstants.PrefixCore, CmisConstants.Elements.Description, CmisConstants.CmisCoreNamespace, data.Description);
            }

            // BaseId is written before the optional ParentId and the flags. The same BaseTypeId
            // later selects the type-specific children in the switch below.
            WriteBaseTypeEnum(writer, data.BaseTypeId, CmisConstants.Elements.BaseId);

            if (data.ParentTypeId != null)
            {
                writer.WriteElementString(CmisConstants.PrefixCore, CmisConstants.Elements.ParentId, CmisConstants.CmisCoreNamespace, data.ParentTypeId);
            }

            // The seven flags are written on every call, with no null check, as lowercase "true"
            // or "false". Their order here fixes the element order in the output.
            writer.WriteElementString(CmisConstants.PrefixCore, CmisConstants.Elements.Creatable, CmisConstants.CmisCoreNamespace, XmlConvert.ToString(data.IsCreatable));
            writer.WriteElementString(CmisConstants.PrefixCore, CmisConstants.Elements.Fileable, CmisConstants.CmisCoreNamespace, XmlConvert.ToString(data.IsFileable));
            writer.WriteElementString(CmisConstants.PrefixCore, CmisConstants.Elements.Queryable, CmisConstants.CmisCoreNamespace, XmlConvert.ToString(data.IsQueryable));
            writer.WriteElementString(CmisConstants.PrefixCore, CmisConstants.Elements.FulltextIndexed, CmisConstants.CmisCoreNamespace, XmlConvert.ToString(data.IsFulltextIndexed));
            writer.WriteElementString(CmisConstants.PrefixCore, CmisConstants.Elements.IncludedInSupertypeQuery, CmisConstants.CmisCoreNamespace, XmlConvert.ToString(data.IsIncludedInSupertypeQuery));
            writer.WriteElementString(CmisConstants.PrefixCore, CmisConstants.Elements.ControllablePolicy, CmisConstants.CmisCoreNamespace, XmlConvert.ToString(data.IsControllablePolicy));
            writer.WriteElementString(CmisConstants.PrefixCore, CmisConstants.Elements.ControllableACL, CmisConstants.CmisCoreNamespace, XmlConvert.ToString(data.IsControllableAcl));

            // Property definitions are written in the core namespace and only when the collection
            // is non-null. They always come before the type-specific children.
            if (data.PropertyDefinitions != null)
            {
                WritePropertiesDefinitions(writer, data.PropertyDefinitions, CmisConstants.PrefixCore, CmisConstants.CmisCoreNamespace);
            }

            // Only document and relationship types add extra children. Folder, policy, item and
            // secondary types add nothing at this point. An unlisted base type throws after most
            // of the element has been written, which leaves it unclosed.
            switch (data.BaseTypeId)
            {
                case BaseTypeId.CmisDocument:
                    // The as-cast yields null when data reports CmisDocument but does not
                    // implement IDocumentTypeDefinition. The check below turns that mismatch into
                    // an InvalidOperationException instead of a NullReferenceException.
                    var itdDocument = data as IDocumentTypeDefinition;
                    if (itdDocument == null)
                    {
                        throw new InvalidOperationException("The abcstract objectType object is not a concrete documentType object.");
                    }

                    // Document types add Versionable and then ContentStreamAllowed. The
                    // allowed-content enum is written through the same prefix and namespace as the
                    // other core children.
                    writer.WriteElementString(CmisConstants.PrefixCore, CmisConstants.Elements.Versionable, CmisConstants.CmisCoreNamespace, XmlConvert.ToString(itdDocument.IsVersionable));
                    WriteContentStreamAllowedEnum(writer, itdDocument.ContentStreamAllowed, CmisConstants.PrefixCore, CmisConstants.Elements.ContentStreamAllowed, CmisConstants.CmisCoreNamespace);
                    break;
                case BaseTypeId.CmisFolder:
                    break;
                case BaseTypeId.CmisRelationship:
                    // The relationship interface is required for the allowed source and target
                    // lists. A relationship base id on an object that does not implement it throws
                    // here.
                    var ittdRelationshipTypeDefinition = data as IRelationshipTypeDefinition;
                    if (ittdRelationshipTypeDefinition == null)
                    {
                        throw new InvalidOperationException("The abcstract objectType object is not a concrete relationshipType object.");
                    }

                    // Each source id becomes its own repeated AllowedSourceTypes element; for
                    // example, two ids produce two sibling elements. A null or empty list writes
                    // nothing.
                    if (ittdRelationshipTypeDefinition.AllowedSourceTypeIds != null && ittdRelationshipTypeDefinition.AllowedSourceTypeIds.Any())
                    {
                        foreach (string tstr in ittdRelationshipTypeDefinition.AllowedSourceTypeIds)
                        {
                            writer.WriteElementString(CmisConstants.PrefixCore, CmisConstants.Elements.AllowedSourceTypes, CmisConstants.CmisCoreNamespace, tstr);
                        }
                    }

                    // Target ids are written the same way as source ids, after all source
                    // elements, so the two lists never interleave in the output.
                    if (ittdRelationshipTypeDefinition.AllowedTargetTypeIds != null && ittdRelationshipTypeDefinition.AllowedTargetTypeIds.Any())
                    {
                        foreach (string tstr in ittdRelationshipTypeDefinition.AllowedTargetTypeIds)
                        {
                            writer.WriteElementString(CmisConstants.PrefixCore, CmisConstants.Elements.AllowedTargetTypes, CmisConstants.CmisCoreNamespace, tstr);
                        }
                    }

                    break;
                case BaseTypeId.CmisPolicy:
                    break;
                case BaseTypeId.CmisItem:
                    break;
                case BaseTypeId.CmisSecondary:
                    break;
                default:
                    throw new InvalidOperationException(string.Format(CmisSerializerExceptionMessages.Value0OfElementOfType1CannotBeSerialized, data.BaseTypeId, typeof(BaseTypeId)));
            }

            // WriteAny output for the type's extensions comes last, after the type-specific
            // children, and the outer element is then closed.
            WriteAny(writer, data.Extensions);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Children are written in the order RepositoryId, ObjectId, optional ChangeToken,
        /// properties, then extensions.
        /// </summary>
        protected virtual void WriteUpdateProperties(XmlWriter writer, UpdatePropertiesRequest data)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            writer.WriteStartElement(CmisConstants.PrefixMess, CmisConstants.Elements.UpdateProperties, CmisConstants.CmisMessageNamespace);
            writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.RepositoryId, CmisConstants.CmisMessageNamespace, data.RepositoryId);
            writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.ObjectId, CmisConstants.CmisMessageNamespace, data.ObjectId);

            if (data.ChangeToken != null)
            {
                writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.ChangeToken, CmisConstants.CmisMessageNamespace, data.ChangeToken);
            }

            // data.Properties is passed without a null check here, in the message prefix and
            // namespace, so any handling of a null value is left to WriteProperties.
            WriteProperties(writer, data.Properties, CmisConstants.PrefixMess, CmisConstants.CmisMessageNamespace);
            WriteExtension(writer, data.Extensions, CmisConstants.PrefixMess, CmisConstants.CmisMessageNamespace, true);

            writer.WriteEndElement();
        }

        /// <summary>
        /// The type definition is nested through WriteType under the Type element name. The outer
        /// Type element uses the message prefix and namespace, while the definition's children stay
        /// in the core namespace.
        /// </summary>
        protected virtual void WriteUpdateType(XmlWriter writer, UpdateTypeRequest data)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            writer.WriteStartElement(CmisConstants.PrefixMess, CmisConstants.Elements.UpdateType, CmisConstants.CmisMessageNamespace);
            writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.RepositoryId, CmisConstants.CmisMessageNamespace, data.RepositoryId);

            // WriteType throws ArgumentNullException when data.Type is null, and by then the
            // RepositoryId element has already been written.
            WriteType(writer, data.Type, CmisConstants.Elements.Type, CmisConstants.PrefixMess, CmisConstants.CmisMessageNamespace);

            WriteExtension(writer, data.Extensions, CmisConstants.PrefixMess, CmisConstants.CmisMessageNamespace, true);

            writer.WriteEndElement();
        }

        /// <summary>
        /// The response wraps only the updated type definition, written the same way as in the
        /// request. No extensions are written for this response.
        /// </summary>
        protected virtual void WriteUpdateTypeResponse(XmlWriter writer, UpdateTypeResponse data)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            writer.WriteStartElement(CmisConstants.PrefixMess, CmisConstants.Elements.UpdateTypeResponse, CmisConstants.CmisMessageNamespace);
            WriteType(writer, data.Type, CmisConstants.Elements.Type, CmisConstants.PrefixMess, CmisConstants.CmisMessageNamespace);
            writer.WriteEndElement();
        }
    }
}
