/*
 * Extends the shared document base with raw bytes, an XML element, an XML string and a data
 * wrapper. All four setters are private, so only this class can assign them.
 */
using System.Xml;

namespace Solmeren.IdentityModel.Protocols.DigitalSignature
{
    class DssDocument : DssDocumentBase
    {
        public byte[] Base64Xml
        {
            get; private set;
        }
        public XmlElement InlineXML
        {
            get; private set;
        }
        public string EscapedXml { get; private set; }
        public DssBase64Data Base64Data { get; private set; }
    }
}
