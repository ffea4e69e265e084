/*
 * Turns EDK request and response objects into XML by extending the CMIS serializer writer.
 * WriteRequestMessage and WriteResponseMessage test a message's runtime type against the EDK types
 * first, then against IStreamProvider, and hand anything else to the base CMIS writer. Each EDK
 * writer method checks its arguments, opens one element with the edk prefix in the EDK namespace,
 * writes its fields in a fixed order and closes it. WriteAny adds EDK extension values, keyed by
 * EdkExtensionKeys entries, inside whatever element the caller has open.
 */
namespace Solmeren.Edk.XmlSerializer.Message
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml;
    using Solmeren.Cmis.Abstractions;
    using Solmeren.Cmis.Abstractions.Bindings.Messaging;
    using Solmeren.Cmis.XmlSerializer;
    using Solmeren.Cmis.XmlSerializer.Message;
    using Solmeren.Edk.Abstractions;
    using Solmeren.Edk.Abstractions.Bindings.Messaging;

    public class EdkSerializerWriter : CmisSerializerWriter
    {
        #region ISerializerWriter

        /// <summary>
        /// The checks run from the four EDK request types down to IStreamProvider. A request of one
        /// of those types is written as its EDK element even if it also provides a stream, and a
        /// request matching none of them falls through to the CMIS base writer.
        /// </summary>
        protected override void WriteRequestMessage(XmlWriter writer, IRequestMessage data)
        {
            if (data is GetOrCreateFolderRequest)
            {
                WriteGetOrCreateFolder(writer, (GetOrCreateFolderRequest)data);
                return;
            }

            if (data is SetArchivedOnRequest)
            {
                WriteSetArchivedOn(writer, (SetArchivedOnRequest)data);
                return;
            }

            if (data is GetOrCreateUserFolderRequest)
            {
                WriteGetOrCreateUserFolder(writer, (GetOrCreateUserFolderRequest)data);
                return;
            }

            if (data is GetOrCreateCurrentUserFolderRequest)
            {
                WriteGetOrCreateCurrentUserFolder(writer, (GetOrCreateCurrentUserFolderRequest)data);
                return;
            }

            var streamMessage = data as IStreamProvider;

            if (streamMessage != null)
            {
                WriteStream(writer, streamMessage);
                return;
            }

            base.WriteRequestMessage(writer, data);
        }

        /// <summary>
        /// Only the two user-folder responses get their own EDK element here. Every other response,
        /// apart from stream providers, is left to the base writer.
        /// </summary>
        protected override void WriteResponseMessage(XmlWriter writer, IResponseMessage data)
        {
            if (data is GetOrCreateUserFolderResponse)
            {
                WriteGetOrCreateUserFolderResponse(writer, (GetOrCreateUserFolderResponse)data);
                return;
            }

            if (data is GetOrCreateCurrentUserFolderResponse)
            {
                WriteGetOrCreateCurrentUserFolderResponse(writer, (GetOrCreateCurrentUserFolderResponse)data);
                return;
            }

            var streamMessage = data as IStreamProvider;

            if (streamMessage != null)
            {
                WriteStream(writer, streamMessage);
                return;
            }

            base.WriteResponseMessage(writer, data);
        }

        /// <summary>
        /// Each recognised key is handled on its own, so a dictionary holding several keys produces
        /// several sibling elements in the order below, and unrecognised keys are ignored. A null
        /// or empty dictionary writes nothing, but a null writer still throws because it is checked
        /// first.
        /// </summary>
        protected override void WriteAny(XmlWriter writer, IDictionary<string, object> extension)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            if (extension == null || !extension.Any())
            {
                return;
            }

            // Convert.ToBoolean accepts a bool, a "True"/"False" string or a number, where
            // non-zero is true; a null value gives false. XmlConvert then writes the lowercase xsd
            // form, so the string "True" comes out as "true". The flag sits inside a CMIS query
            // element whose statement is written empty.
            if (extension.ContainsKey(EdkExtensionKeys.GetObjectByPath_CreateMissingFolderKey))
            {
                var createMissingFolders = Convert.ToBoolean(
                    extension[EdkExtensionKeys.GetObjectByPath_CreateMissingFolderKey]);

                writer.WriteStartElement(
                    CmisConstants.PrefixCore,
                    CmisConstants.Elements.Query,
                    CmisConstants.CmisCoreNamespace);

                writer.WriteElementString(
                    CmisConstants.PrefixCore,
                    CmisConstants.Elements.Statement,
                    CmisConstants.CmisCoreNamespace,
                    string.Empty);

                writer.WriteElementString(
                    CmisConstants.PrefixExtension,
                    CmisConstants.Elements.CreateMissingFolders,
                    CmisConstants.CmisMessageNamespace,
                    XmlConvert.ToString(createMissingFolders));

                writer.WriteEndElement();
            }

            // The stored value is read as a Windows file time, counted in 100-nanosecond ticks
            // from the file-time epoch in UTC. For example, 864000000000 ticks is exactly one day
            // after that epoch, and a null value converts to 0, the epoch itself. A negative or
            // out-of-range count makes FromFileTimeUtc throw. The date is written as a UTC
            // xsd:dateTime ending in Z, inside the same query wrapper with an empty statement.
            if (extension.ContainsKey(EdkExtensionKeys.MoveObject_RetentionDateKey))
            {
                DateTime retentionDate = DateTime.FromFileTimeUtc(
                    Convert.ToInt64(extension[EdkExtensionKeys.MoveObject_RetentionDateKey]));

                writer.WriteStartElement(
                    CmisConstants.PrefixCore,
                    CmisConstants.Elements.Query,
                    CmisConstants.CmisCoreNamespace);

                writer.WriteElementString(
                    CmisConstants.PrefixCore,
                    CmisConstants.Elements.Statement,
                    CmisConstants.CmisCoreNamespace,
                    string.Empty);

                writer.WriteElementString(
                    CmisConstants.PrefixExtension,
                    CmisConstants.Elements.RetentionDate,
                    CmisConstants.CmisMessageNamespace,
                    XmlConvert.ToString(retentionDate, XmlDateTimeSerializationMode.Utc));

                writer.WriteEndElement();
            }

            // The checksum is written bare, without the query wrapper, using the extension prefix
            // but the CMIS core namespace. Its text is the stored value's ToString(), so a null
            // value throws NullReferenceException.
            if(extension.ContainsKey(EdkExtensionKeys.ContentStream_Md5Key))
            {
                var md5 = extension[EdkExtensionKeys.ContentStream_Md5Key].ToString();
                writer.WriteElementString(
                   CmisConstants.PrefixExtension,
                   CmisConstants.Elements.Md5,
                   CmisConstants.CmisCoreNamespace,
                   md5);
            }

            // The flag is written bare, like the checksum, as a lowercase xsd boolean in the CMIS
            // message namespace.
            if(extension.ContainsKey(EdkExtensionKeys.AccessControlList_RemoveInheritedKey))
            {
                var removeInherited = Convert.ToBoolean(extension[EdkExtensionKeys.AccessControlList_RemoveInheritedKey]);
                writer.WriteElementString(
                    CmisConstants.PrefixExtension,
                    CmisConstants.Elements.RemoveInherited,
                    CmisConstants.CmisMessageNamespace,
                    XmlConvert.ToString(removeInherited));
            }
        }

        #endregion

        /// <summary>
        /// Puts the stream provider object inside one content element and leaves the conversion of
        /// its value to XmlDictionaryWriter.WriteValue(IStreamProvider), which writes it as Base64.
        /// </summary>
        protected virtual void WriteStream(XmlWriter writer, IStreamProvider data)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            // The content element uses the CMIS message namespace rather than the EDK one, with no
            // explicit prefix. The writer therefore reuses a prefix already bound to that
            // namespace or declares the namespace on this element.
            writer.WriteStartElement(EdkConstants.Elements.Content, CmisConstants.CmisMessageNamespace);
            // XmlWriter.WriteValue(object) fails on Mono for a stream provider, so the writer is
            // used (or wrapped) as an XmlDictionaryWriter to reach the IStreamProvider overload.
            (writer as XmlDictionaryWriter ?? XmlDictionaryWriter.CreateDictionaryWriter(writer)).WriteValue(data);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Both arguments are checked before anything is written, so a failed check leaves no
        /// half-open element; every writer method below uses the same guard. The repository ID and
        /// path element names come from the CMIS constants but are placed in the EDK namespace with
        /// the edk prefix.
        /// </summary>
        protected virtual void WriteGetOrCreateFolder(XmlWriter writer, GetOrCreateFolderRequest data)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            writer.WriteStartElement(EdkConstants.EdkPrefix, EdkConstants.Elements.GetOrCreateFolder, EdkConstants.EdkMessageNamespace);
            writer.WriteElementString(EdkConstants.EdkPrefix, CmisConstants.Elements.RepositoryId, EdkConstants.EdkMessageNamespace, data.RepositoryId);
            writer.WriteElementString(EdkConstants.EdkPrefix, CmisConstants.Elements.Path, EdkConstants.EdkMessageNamespace, data.Path);
            writer.WriteEndElement(); 
        }

        /// <summary>
        /// Writes exactly two children in the EDK namespace, the repository ID followed by the
        /// document ID.
        /// </summary>
        protected virtual void WriteSetArchivedOn(XmlWriter writer, SetArchivedOnRequest data)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            writer.WriteStartElement(EdkConstants.EdkPrefix, EdkConstants.Elements.SetArchivedOn, EdkConstants.EdkMessageNamespace);
            writer.WriteElementString(EdkConstants.EdkPrefix, CmisConstants.Elements.RepositoryId, EdkConstants.EdkMessageNamespace, data.RepositoryId);
            writer.WriteElementString(EdkConstants.EdkPrefix, EdkConstants.Elements.DocumentId, EdkConstants.EdkMessageNamespace, data.DocumentId);
            writer.WriteEndElement();
        }

        /// <summary>
        /// The children come in a fixed order: repositoryId, systemId, transactionId when set,
        /// userId, and filter when set.
        /// </summary>
        protected virtual void WriteGetOrCreateUserFolder(XmlWriter writer, GetOrCreateUserFolderRequest data)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            writer.WriteStartElement(EdkConstants.EdkPrefix, EdkConstants.Elements.GetOrCreateUserFolder, EdkConstants.EdkMessageNamespace);
            writer.WriteElementString(EdkConstants.EdkPrefix, CmisConstants.Elements.RepositoryId, EdkConstants.EdkMessageNamespace, data.RepositoryId);
            writer.WriteElementString(EdkConstants.EdkPrefix, EdkConstants.Elements.SystemId, EdkConstants.EdkMessageNamespace, data.SystemId);

            // A null TransactionId or Filter is left out entirely rather than written as an empty
            // element. RepositoryId, SystemId and UserId are written whatever their value.
            if (data.TransactionId != null)
                writer.WriteElementString(EdkConstants.EdkPrefix, EdkConstants.Elements.TransactionId, EdkConstants.EdkMessageNamespace, data.TransactionId);

            writer.WriteElementString(EdkConstants.EdkPrefix, EdkConstants.Elements.UserId, EdkConstants.EdkMessageNamespace, data.UserId);

            if (data.Filter != null)
                writer.WriteElementString(EdkConstants.EdkPrefix, CmisConstants.Elements.Filter, EdkConstants.EdkMessageNamespace, data.Filter);

            writer.WriteEndElement();
        }

        /// <summary>
        /// The body is one object element, written by the inherited WriteObjectInfo. The EDK prefix
        /// and namespace are passed in alongside the CMIS object element name.
        /// </summary>
        protected virtual void WriteGetOrCreateUserFolderResponse(XmlWriter writer, GetOrCreateUserFolderResponse data)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            writer.WriteStartElement(EdkConstants.EdkPrefix, EdkConstants.Elements.GetOrCreateUserFolderResponse, EdkConstants.EdkMessageNamespace);
            WriteObjectInfo(writer, data, CmisConstants.Elements.Object, EdkConstants.EdkPrefix, EdkConstants.EdkMessageNamespace);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Same as WriteGetOrCreateUserFolder but with no userId element: repositoryId and
        /// systemId, then transactionId and filter only when non-null.
        /// </summary>
        protected virtual void WriteGetOrCreateCurrentUserFolder(XmlWriter writer, GetOrCreateCurrentUserFolderRequest data)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            writer.WriteStartElement(EdkConstants.EdkPrefix, EdkConstants.Elements.GetOrCreateCurrentUserFolder, EdkConstants.EdkMessageNamespace);
            writer.WriteElementString(EdkConstants.EdkPrefix, CmisConstants.Elements.RepositoryId, EdkConstants.EdkMessageNamespace, data.RepositoryId);
            writer.WriteElementString(EdkConstants.EdkPrefix, EdkConstants.Elements.SystemId, EdkConstants.EdkMessageNamespace, data.SystemId);

            if(data.TransactionId != null)
                writer.WriteElementString(EdkConstants.EdkPrefix, EdkConstants.Elements.TransactionId, EdkConstants.EdkMessageNamespace, data.TransactionId);

            if (data.Filter != null)
                writer.WriteElementString(EdkConstants.EdkPrefix, CmisConstants.Elements.Filter, EdkConstants.EdkMessageNamespace, data.Filter);

            writer.WriteEndElement();
        }

        /// <summary>
        /// Mirrors WriteGetOrCreateUserFolderResponse and differs only in the outer element name.
        /// </summary>
        protected virtual void WriteGetOrCreateCurrentUserFolderResponse(XmlWriter writer, GetOrCreateCurrentUserFolderResponse data)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            writer.WriteStartElement(EdkConstants.EdkPrefix, EdkConstants.Elements.GetOrCreateCurrentUserFolderResponse, EdkConstants.EdkMessageNamespace);
            WriteObjectInfo(writer, data, CmisConstants.Elements.Object, EdkConstants.EdkPrefix, EdkConstants.EdkMessageNamespace);
            writer.WriteEndElement();
        }
    }
}
