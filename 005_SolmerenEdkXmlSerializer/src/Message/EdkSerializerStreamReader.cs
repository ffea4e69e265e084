/*
 * Extends the EDK reader with a content-stream parser. It decodes the Base64 stream element into a
 * byte array and builds a ContentStream from it together with the length, MIME type, file name and
 * any trailing extension values.
 */
namespace Solmeren.Edk.XmlSerializer.Message {
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Xml;

    using Solmeren.Cmis.Abstractions;
    using Solmeren.Cmis.Abstractions.Bindings;
    using Solmeren.Cmis.XmlSerializer;
    using Solmeren.Cmis.XmlSerializer.Message;

    /// <summary>
    /// EDK message reader with support for <see cref="IContentStream"/>.
    /// </summary>
    public class EdkSerializerStreamReader : EdkSerializerReader {
        /// <summary>
        /// Initializes a new instance of the <see cref="EdkSerializerStreamReader"/> class.
        /// </summary>
        /// <param name="cmisIdValidator">CMIS ID validator.</param>
        public EdkSerializerStreamReader(ICmisIdValidator cmisIdValidator) : base(cmisIdValidator) {
        }

        /// <inheritdoc />
        protected override IContentStream ReadContentStream(XmlReader reader, string localName) {
            if (reader == null) {
                throw new ArgumentNullException("reader");
            }

            // The element name comes from the caller, but the namespace is fixed to the CMIS
            // message namespace.
            if (!reader.IsStartElement(localName, CmisConstants.CmisMessageNamespace)) {
                throw CreateXmlExceptionWithCurrentLineInfo(reader, string.Format(CultureInfo.InvariantCulture, EdkSerializerExceptionMessages.Element0FromNamespace1Expected, localName, CmisConstants.CmisMessageNamespace), null);
            }
            reader.ReadStartElement();

            string filename = null;
            Int32 length = 0;
            string mimeType = null;

            // length, mimeType and fileName are each optional but only recognised in this order.
            // length is taken from its element, not from the decoded data, so an absent length
            // gives 0 even for a non-empty stream.
            if (reader.IsStartElement(CmisConstants.Elements.Length, CmisConstants.CmisMessageNamespace)) {
                length = reader.ReadElementContentAsInt();
            }

            if (reader.IsStartElement(CmisConstants.Elements.MimeType, CmisConstants.CmisMessageNamespace)) {
                mimeType = reader.ReadElementContentAsString();
            }

            if (reader.IsStartElement(CmisConstants.Elements.FileName, CmisConstants.CmisMessageNamespace)) {
                filename = reader.ReadElementContentAsString();
            }

            // Missing or empty stream content yields an empty array, never null; invalid Base64
            // makes Convert.FromBase64String throw FormatException, which this method does not
            // wrap.
            byte[] data = new byte[0];
            if (reader.IsStartElement(CmisConstants.Elements.Stream, CmisConstants.CmisMessageNamespace)) {
                string base64Data = reader.ReadElementContentAsString();
                if (!string.IsNullOrEmpty(base64Data)) {
                    data = Convert.FromBase64String(base64Data);
                }
            }

            // ReadAny resolves to the EDK override, so an md5 or removeInherited element after the
            // stream ends up in the extension dictionary.
            IDictionary<string, object> extension = ReadAny(reader);

            reader.ReadEndElement();

            return new ContentStream(data, filename, length, mimeType, extension);
        }
    }
}
