/*
 * Holds the encrypted octets of an xenc:CipherData element and moves them between XML and a byte
 * array. It supports only the inline CipherValue form. Reading consumes the whole element from its
 * start tag to its end tag, and writing always emits a CipherValue child, even when no bytes are
 * set.
 */
using System;
using System.Xml;

namespace Solmeren.IdentityModel.Protocols.XmlEncryption
{
    /// <summary>
    /// The xenc:CipherData element; only an inline CipherValue is supported.
    /// </summary>
    internal class CipherData
    {
        /// <summary>
        /// Gets or sets the encrypted octets.
        /// </summary>
        public byte[] CipherValue { get; set; }

        public void ReadXml(XmlReader reader)
        {
            if (reader == null)
            {
                throw new ArgumentNullException("reader");
            }

            reader.MoveToContent();
            reader.ReadStartElement(EncryptedXml.XmlEncryptionElementNames.CipherData, EncryptedXml.XmlEncryptionNamespaceUri);
            reader.MoveToContent();
            // A reference to cipher text stored elsewhere is refused outright instead of being
            // skipped, because there would be no bytes to decrypt.
            if (reader.IsStartElement(EncryptedXml.XmlEncryptionElementNames.CipherReference, EncryptedXml.XmlEncryptionNamespaceUri))
            {
                throw new NotSupportedException("xenc:CipherReference is not supported.");
            }

            // ReadElementString requires xenc:CipherValue here. Any other child, or a missing one,
            // throws XmlException.
            string value = reader.ReadElementString(EncryptedXml.XmlEncryptionElementNames.CipherValue, EncryptedXml.XmlEncryptionNamespaceUri);
            this.CipherValue = Convert.FromBase64String(value.Trim());
            reader.MoveToContent();
            // Consumes the CipherData end tag. Extra elements after CipherValue make this throw.
            reader.ReadEndElement();
        }

        public void WriteXml(XmlWriter writer)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            writer.WriteStartElement(EncryptedXml.XmlEncryptionElementNames.XmlEncPrefix, EncryptedXml.XmlEncryptionElementNames.CipherData, EncryptedXml.XmlEncryptionNamespaceUri);
            writer.WriteStartElement(EncryptedXml.XmlEncryptionElementNames.XmlEncPrefix, EncryptedXml.XmlEncryptionElementNames.CipherValue, EncryptedXml.XmlEncryptionNamespaceUri);
            // A null value is written as an empty CipherValue, so the element stays well formed.
            byte[] value = this.CipherValue ?? new byte[0];
            writer.WriteBase64(value, 0, value.Length);
            writer.WriteEndElement();
            writer.WriteEndElement();
        }
    }
}
