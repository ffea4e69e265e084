/*
 * Declares how to read one CMIS message from an XmlReader, and how to check first whether that is
 * possible.
 */
using System.Xml;
using Solmeren.Cmis.Abstractions.Bindings.Messaging;

namespace Solmeren.Cmis.XmlSerializer
{
    public interface ICmisXmlReader
    {
        IMessage ReadMessage(XmlReader reader);
        bool CanRead(XmlReader reader);
    }
}
