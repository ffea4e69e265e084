/*
 * Holds the parts that xenc:EncryptedData and xenc:EncryptedKey share: the Id and Type attributes,
 * an optional EncryptionMethod, an optional ds:KeyInfo and a required CipherData. It reads and
 * writes them in that fixed order. Each subclass supplies its element name and can add attributes
 * and trailing elements through four hook methods, which run right after the shared attributes and
 * after CipherData. A nested ds:KeyInfo is read and written by the serializer given at
 * construction, which lets an X.509 or EncryptedKey key info be handled by whichever serializer
 * the caller chose.
 */
using System;
using System.IdentityModel.Selectors;
using System.IdentityModel.Tokens;
using System.Xml;

namespace Solmeren.IdentityModel.Protocols.XmlEncryption
{
    /// <summary>
    /// Common part of xenc:EncryptedData and xenc:EncryptedKey: Id and Type attributes,
    /// EncryptionMethod, ds:KeyInfo and CipherData. Subclasses add their own attributes and
    /// trailing elements.
    /// </summary>
    internal abstract class EncryptedType
    {
        private const string DSigNamespace = "http://www.w3.org/2000/09/xmldsig#";

        private readonly SecurityTokenSerializer keyInfoSerializer;
        /// <summary>
        /// Created once and never replaced, so callers fill CipherValue through the CipherData
        /// property instead of assigning a new object.
        /// </summary>
        private readonly CipherData cipherData = new CipherData();

        protected EncryptedType(SecurityTokenSerializer keyInfoSerializer)
        {
            if (keyInfoSerializer == null)
            {
                throw new ArgumentNullException("keyInfoSerializer");
            }

            this.keyInfoSerializer = keyInfoSerializer;
        }

        public string Id { get; set; }

        public string Type { get; set; }

        public EncryptionMethod EncryptionMethod { get; set; }

        public SecurityKeyIdentifier KeyIdentifier { get; set; }

        public CipherData CipherData
        {
            get { return this.cipherData; }
        }

        protected SecurityTokenSerializer KeyInfoSerializer
        {
            get { return this.keyInfoSerializer; }
        }

        /// <summary>
        /// Each subclass returns its local name, for example EncryptedData. ReadXml checks the
        /// element against it and WriteXml emits it.
        /// </summary>
        protected abstract string ElementName { get; }

        /// <summary>
        /// These hooks do nothing by default. A subclass overrides them to handle its own
        /// attributes, such as Recipient, or trailing children that follow CipherData.
        /// </summary>
        protected virtual void ReadAdditionalAttributes(XmlReader reader)
        {
        }

        protected virtual void ReadAdditionalElements(XmlReader reader)
        {
        }

        protected virtual void WriteAdditionalAttributes(XmlWriter writer)
        {
        }

        protected virtual void WriteAdditionalElements(XmlWriter writer)
        {
        }

        public virtual void ReadXml(XmlReader reader)
        {
            if (reader == null)
            {
                throw new ArgumentNullException("reader");
            }

            reader.MoveToContent();
            // The reader must already be on the subclass's element in the xenc namespace. Anything
            // else gives an XmlException naming what was found.
            if (!reader.IsStartElement(this.ElementName, EncryptedXml.XmlEncryptionNamespaceUri))
            {
                throw new XmlException(String.Format("Expected element '{0}' in namespace '{1}', found '{2}' in '{3}'.", this.ElementName, EncryptedXml.XmlEncryptionNamespaceUri, reader.LocalName, reader.NamespaceURI));
            }

            // A missing attribute gives null, not an empty string.
            this.Id = reader.GetAttribute(EncryptedXml.XmlEncryptionAttributeNames.Id);
            this.Type = reader.GetAttribute(EncryptedXml.XmlEncryptionAttributeNames.Type);
            // Runs before ReadStartElement, while the reader still sits on the start tag and its
            // attributes are reachable.
            this.ReadAdditionalAttributes(reader);

            // CipherData is required, so an empty element can never be valid.
            if (reader.IsEmptyElement)
            {
                throw new XmlException(String.Format("Element '{0}' must contain CipherData.", this.ElementName));
            }

            reader.ReadStartElement();
            reader.MoveToContent();

            // EncryptionMethod and KeyInfo are optional but must come in this order. A KeyInfo
            // placed before EncryptionMethod would reach CipherData.ReadXml and fail.
            if (reader.IsStartElement(EncryptedXml.XmlEncryptionElementNames.EncryptionMethod, EncryptedXml.XmlEncryptionNamespaceUri))
            {
                this.EncryptionMethod = new EncryptionMethod();
                this.EncryptionMethod.ReadXml(reader);
                reader.MoveToContent();
            }

            if (reader.IsStartElement("KeyInfo", DSigNamespace))
            {
                this.KeyIdentifier = this.keyInfoSerializer.ReadKeyIdentifier(reader);
                reader.MoveToContent();
            }

            // Throws if the next element is not CipherData.
            this.cipherData.ReadXml(reader);
            reader.MoveToContent();

            // EncryptionProperties are skipped unread, so a round trip through this class drops
            // them.
            if (reader.IsStartElement(EncryptedXml.XmlEncryptionElementNames.EncryptionProperties, EncryptedXml.XmlEncryptionNamespaceUri))
            {
                reader.Skip();
                reader.MoveToContent();
            }

            // Subclass children must directly follow CipherData or the skipped
            // EncryptionProperties. Anything left over makes ReadEndElement throw.
            this.ReadAdditionalElements(reader);
            reader.MoveToContent();
            reader.ReadEndElement();
        }

        public virtual void WriteXml(XmlWriter writer)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            writer.WriteStartElement(EncryptedXml.XmlEncryptionElementNames.XmlEncPrefix, this.ElementName, EncryptedXml.XmlEncryptionNamespaceUri);
            // Attributes are written without a namespace, which is how XML Encryption defines
            // them. Empty values are omitted, so an empty Id does not round-trip as an empty
            // attribute.
            if (!String.IsNullOrEmpty(this.Id))
            {
                writer.WriteAttributeString(EncryptedXml.XmlEncryptionAttributeNames.Id, null, this.Id);
            }

            if (!String.IsNullOrEmpty(this.Type))
            {
                writer.WriteAttributeString(EncryptedXml.XmlEncryptionAttributeNames.Type, null, this.Type);
            }

            // Must come before any child element, because the writer cannot add attributes once
            // content has started.
            this.WriteAdditionalAttributes(writer);

            if (this.EncryptionMethod != null)
            {
                this.EncryptionMethod.WriteXml(writer);
            }

            if (this.KeyIdentifier != null)
            {
                this.keyInfoSerializer.WriteKeyIdentifier(writer, this.KeyIdentifier);
            }

            // Always written, even with a null CipherValue, so that ReadXml can read the element
            // back.
            this.cipherData.WriteXml(writer);
            this.WriteAdditionalElements(writer);
            writer.WriteEndElement();
        }
    }
}
