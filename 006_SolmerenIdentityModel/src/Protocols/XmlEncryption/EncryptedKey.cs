using System.IdentityModel.Selectors;
using System.Xml;
using Diagnostic;

namespace Solmeren.IdentityModel.Protocols.XmlEncryption
{
    /// <summary>
    /// Represents the encrypting of keys in an encrypted message.
    /// </summary>
    /// <remarks>The contract for encrypting keys that is shared with the message recipient.</remarks>
    internal class EncryptedKey : EncryptedType
    {
        #region Data

        /// <summary>
        /// Created once and never replaced. ReferenceList.ReadXml appends to it, so reading twice
        /// into one instance adds up the references from both reads.
        /// </summary>
        private readonly ReferenceList refernceList;

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="EncryptedKey"/> class.
        /// </summary>
        /// <param name="keyInfoSerializer">The serializer for the key.</param>
        public EncryptedKey(SecurityTokenSerializer keyInfoSerializer)
            : base(keyInfoSerializer)
        {
            Requires.NotNull(keyInfoSerializer, "keyInfoSerializer");

            this.refernceList = new ReferenceList();
        }

        /// <summary>
        /// Gets the key name.
        /// </summary>
        /// <value>The name of the key.</value>
        /// <remarks>Used for indicating the Master Key name.</remarks>
        public string CarriedKeyName { get; private set; }

        /// <summary>
        /// Gets or sets a hint as to which recipient the encrypted key is intended for.
        /// </summary>
        public string Recipient { get; set; }

        /// <summary>
        /// Gets the reference list, which consists of references to keys or data encrypted.
        /// </summary>
        /// <value>The reference list.</value>
        public ReferenceList ReferenceList
        {
            get
            {
                return this.refernceList;
            }
        }

        #region EncryptedType Implementation

        /// <summary>
        /// Gets the name of the element.
        /// </summary>
        /// <value>The name of the element.</value>
        protected override string ElementName
        {
            get
            {
                return EncryptedXml.XmlEncryptionElementNames.EncryptedKey;
            }
        }

        /// <summary>
        /// Reads the additional attributes of the current object from an <see cref="XmlReader"/>.
        /// </summary>
        /// <param name="reader">The reader.</param>
        protected override void ReadAdditionalAttributes(XmlReader reader)
        {
            // GetAttribute returns null when the attribute is absent. Recipient then stays null,
            // and WriteAdditionalAttributes omits it again.
            this.Recipient = reader.GetAttribute(EncryptedXml.XmlEncryptionAttributeNames.Recipient);
        }

        /// <summary>
        /// Reads the additional elements of the current object from an <see cref="XmlReader"/>.
        /// </summary>
        /// <param name="reader">The <see cref="XmlReader"/> to read from.</param>
        protected override void ReadAdditionalElements(XmlReader reader)
        {
            // read the <ReferenceList>
            reader.MoveToContent();
            // The children are checked in a fixed order: an optional ReferenceList, then an
            // optional CarriedKeyName. A ReferenceList that appears after CarriedKeyName is not
            // read here.
            if (reader.IsStartElement(EncryptedXml.XmlEncryptionElementNames.ReferenceList, EncryptedXml.XmlEncryptionNamespaceUri))
            {
                this.refernceList.ReadXml(reader);
            }

            // read the <CarriedKeyName>
            reader.MoveToContent();
            if (reader.IsStartElement(EncryptedXml.XmlEncryptionElementNames.CarriedKeyName, EncryptedXml.XmlEncryptionNamespaceUri))
            {
                // If no CarriedKeyName element is present, the property stays null and nothing is
                // written back for it.
                this.CarriedKeyName = reader.ReadElementContentAsString();
            }
        }

        /// <summary>
        /// Serializes additional element attributes to an <see cref="XmlWriter"/>.
        /// </summary>
        /// <param name="writer">The <see cref="XmlWriter"/> to serialize to.</param>
        protected override void WriteAdditionalAttributes(XmlWriter writer)
        {
            // Only null suppresses the attribute. An empty string is still written as
            // Recipient="".
            if (this.Recipient != null)
            {
                writer.WriteAttributeString(EncryptedXml.XmlEncryptionAttributeNames.Recipient, null, this.Recipient);
            }
        }

        /// <summary>
        /// Serializes additional element information to an <see cref="XmlWriter"/>.
        /// </summary>
        /// <param name="writer">The <see cref="XmlWriter"/> to serialize to.</param>
        protected override void WriteAdditionalElements(XmlWriter writer)
        {
            // The ReferenceList is always written, even when both of its collections are empty. It
            // goes before CarriedKeyName to match the order ReadAdditionalElements expects.
            this.refernceList.WriteXml(writer);

            if (this.CarriedKeyName != null)
            {
                writer.WriteElementString(
                    EncryptedXml.XmlEncryptionElementNames.XmlEncPrefix,
                    EncryptedXml.XmlEncryptionElementNames.CarriedKeyName,
                    EncryptedXml.XmlEncryptionNamespaceUri,
                    this.CarriedKeyName);
            }
        }

        #endregion EncryptedType Implementation
    }
}
