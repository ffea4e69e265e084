/*
 * Defines the element and attribute names of XML Encryption and the two EncryptedData type URIs,
 * so that readers and writers compare against the same strings. Element names are local names in
 * the xenc namespace and are written with the xenc prefix. Attribute names such as Id and Type are
 * unqualified, so they are written with no namespace.
 */
namespace Solmeren.IdentityModel.Protocols.XmlEncryption
{
    /// <summary>
    /// Names used by XML Encryption (http://www.w3.org/2001/04/xmlenc#).
    /// </summary>
    internal static class EncryptedXml
    {
        /// <summary>
        /// Namespace of every element named below. A name test against a different namespace does
        /// not match.
        /// </summary>
        public const string XmlEncryptionNamespaceUri = "http://www.w3.org/2001/04/xmlenc#";

        public static class XmlEncryptionElementNames
        {
            /// <summary>
            /// The prefix is only a writing choice. Readers compare namespace URIs, so a document
            /// using another prefix still reads.
            /// </summary>
            public const string XmlEncPrefix = "xenc";
            public const string EncryptedData = "EncryptedData";
            public const string EncryptedKey = "EncryptedKey";
            public const string EncryptionMethod = "EncryptionMethod";
            public const string KeySize = "KeySize";
            public const string OAEPparams = "OAEPparams";
            public const string CipherData = "CipherData";
            public const string CipherValue = "CipherValue";
            public const string CipherReference = "CipherReference";
            public const string ReferenceList = "ReferenceList";
            public const string DataReference = "DataReference";
            public const string KeyReference = "KeyReference";
            public const string CarriedKeyName = "CarriedKeyName";
            public const string EncryptionProperties = "EncryptionProperties";
            public const string URI = "URI";
        }

        public static class XmlEncryptionAttributeNames
        {
            public const string Algorithm = "Algorithm";
            public const string Recipient = "Recipient";
            public const string Id = "Id";
            public const string Type = "Type";
            public const string MimeType = "MimeType";
            public const string Encoding = "Encoding";
        }
    }

    internal static class XmlEncryptionConstants
    {
        public static class EncryptedDataTypes
        {
            /// <summary>
            /// Values for an EncryptedData Type attribute: Element means that a whole XML element
            /// was encrypted, Content means that only its children were.
            /// </summary>
            public const string Element = "http://www.w3.org/2001/04/xmlenc#Element";
            public const string Content = "http://www.w3.org/2001/04/xmlenc#Content";
        }
    }
}
