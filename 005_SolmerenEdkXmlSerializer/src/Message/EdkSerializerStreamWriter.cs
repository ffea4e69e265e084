/*
 * Writes the bodies of three content-carrying CMIS messages, overriding the EDK writer for the
 * get-content-stream response, document creation and set-content-stream so that their content
 * streams go through WriteContentStream. Each override emits child elements with the message
 * prefix in the CMIS message namespace. Elements come in a fixed sequence, required ids are
 * written unconditionally, and optional values are written only when non-null, ending with the
 * extension element.
 */
namespace Solmeren.Edk.XmlSerializer.Message {
    using System;
    using System.Xml;
    using System.Xml.Serialization;

    using Solmeren.Cmis.Abstractions;
    using Solmeren.Cmis.Abstractions.Bindings.Messaging;
    using Solmeren.Cmis.XmlSerializer;
    using Solmeren.Cmis.XmlSerializer.Message;

    /// <summary>
    /// EDK message writer with support for <see cref="IContentStream"/>.
    /// </summary>
    /// <remarks>This serializer optimizes Base64 encoding for byte buffer of <see cref="IContentStream"/>.</remarks>
    public class EdkSerializerStreamWriter : EdkSerializerWriter {
        /// <inheritdoc />
        protected override void WriteGetContentStreamResponse(XmlWriter writer, GetContentStreamResponse data) {
            if (writer == null) {
                throw new ArgumentNullException("writer");
            }
            if (data == null) {
                throw new ArgumentNullException("data");
            }

            // The response body is the single contentStream element; the response object itself is
            // handed to WriteContentStream.
            WriteContentStream(writer, data, CmisConstants.Elements.ContentStream);
        }

        /// <inheritdoc />
        protected override void WriteCreateDocument(XmlWriter writer, CreateDocumentRequest data) {
            if (writer == null) {
                throw new ArgumentNullException("writer");
            }
            if (data == null) {
                throw new ArgumentNullException("data");
            }

            // repositoryId and properties are always written; every later element is skipped when
            // null, and reordering these calls changes the element sequence in the output.
            writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.RepositoryId, CmisConstants.CmisMessageNamespace, (string)data.RepositoryId);

            this.WriteProperties(writer, data.Properties, CmisConstants.PrefixMess, CmisConstants.CmisMessageNamespace);
            if (data.FolderId != null) {
                writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.FolderId, CmisConstants.CmisMessageNamespace, (string)data.FolderId);
            }
            if (data.ContentStream != null) {
                this.WriteContentStream(writer, data.ContentStream, CmisConstants.Elements.ContentStream);
            }

            if (data.VersioningState != null) {
                // VersioningState is nullable; only its Value is passed on.
                this.WriteDocumentVersioningStateEnum(writer, data.VersioningState.Value, CmisConstants.Elements.VersioningState);
            }

            if (data.Policies != null) {
                this.WritePolicies(writer, data.Policies, CmisConstants.PrefixMess, CmisConstants.CmisMessageNamespace);
            }
            if (data.AddAces != null) {
                this.WriteCmisAccessControlEntryType(writer, data.AddAces, CmisConstants.Elements.AddACEs, CmisConstants.CmisMessageNamespace, CmisConstants.PrefixMess);
            }
            if (data.RemoveAces != null) {
                this.WriteCmisAccessControlEntryType(writer, data.RemoveAces, CmisConstants.Elements.RemoveACEs, CmisConstants.CmisMessageNamespace, CmisConstants.PrefixMess);
            }

            // The extension element always closes the message, after the ACE lists.
            this.WriteExtension(writer, data.Extensions, CmisConstants.PrefixMess, CmisConstants.CmisMessageNamespace, true);
        }

        /// <inheritdoc />
        protected override void WriteSetContentStream(XmlWriter writer, SetContentStreamRequest data) {
            if (writer == null) {
                throw new ArgumentNullException("writer");
            }
            if (data == null) {
                throw new ArgumentNullException("data");
            }

            // repositoryId and objectId are always written; overwriteFlag, changeToken and the
            // content stream follow only when set.
            writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.RepositoryId, CmisConstants.CmisMessageNamespace, (string)data.RepositoryId);
            writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.ObjectId, CmisConstants.CmisMessageNamespace, (string)data.ObjectId);

            if (data.OverwriteFlag != null) {
                // XmlConvert writes the lowercase xsd form, so true becomes "true", unlike the
                // "True" that the EDK reader stores in extension dictionaries.
                writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.OverwriteFlag, CmisConstants.CmisMessageNamespace, XmlConvert.ToString(data.OverwriteFlag.Value));
            }

            if (data.ChangeToken != null) {
                writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.ChangeToken, CmisConstants.CmisMessageNamespace, data.ChangeToken);
            }
            if (data.ContentStream != null) {
                this.WriteContentStream(writer, data.ContentStream, CmisConstants.Elements.ContentStream);
            }

            this.WriteExtension(writer, data.Extensions, CmisConstants.PrefixMess, CmisConstants.CmisMessageNamespace, true);
        }
    }
}
