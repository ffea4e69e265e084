/*
 * Holds settable schema references, plus a signature wrapper and an XML element that only this
 * class can assign.
 */
using System.Xml;

namespace Solmeren.IdentityModel.Protocols.DigitalSignature
{
    class DssSignatureObject
    {
       public string SchemaRefs { get; set; }
        public DssBase64Signature Base64Signature { get; private set; }
        public XmlElement Other { get; private set; }
    }
}
