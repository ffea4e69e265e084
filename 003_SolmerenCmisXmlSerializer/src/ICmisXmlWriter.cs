/*
 * Contract for a component that writes an IMessage to an XmlWriter.
 */
using System.Xml;
using Solmeren.Cmis.Abstractions.Bindings.Messaging;

namespace Solmeren.Cmis.XmlSerializer
{
    public interface ICmisXmlWriter
    {
        void WriteMessage(XmlWriter writer, IMessage data);
    }
}
