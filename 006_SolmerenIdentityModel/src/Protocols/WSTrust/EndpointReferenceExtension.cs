/*
 * Serializes a WS-Trust EndpointReference to an XmlWriter in the form required by the chosen
 * WS-Addressing version. It writes either a hand-built element, the library's own serialization,
 * or just the bare address text.
 */
namespace Solmeren.IdentityModel.Protocols.WSTrust
{
    using System;
    using System.Diagnostics.Contracts;
    using System.IdentityModel.Protocols.WSTrust;
    using System.ServiceModel.Channels;
    using System.Xml;

    public static class EndpointReferenceExtension
    {
        /// <summary>
        /// Only the August 2004, 1.0 and None addressing versions are handled; any other version
        /// throws ArgumentException before anything is written.
        /// </summary>
        public static void WriteTo(this EndpointReference endpointRefernece, AddressingVersion addressingVersion, XmlWriter writer)
        {
            Contract.Requires<ArgumentNullException>(endpointRefernece != null, "endpointRefernece != null");
            Contract.Requires<ArgumentNullException>(addressingVersion != null, "addressingVersion != null");
            Contract.Requires<ArgumentNullException>(writer != null, "writer != null");

            // Only WSA 1.0, WSA 1.0 August Draft, and None are supported
            if (addressingVersion == AddressingVersion.WSAddressingAugust2004)
            {
                // For the August 2004 draft, the wrapper and Address elements are written by hand
                // in that draft's namespace with the wsa prefix.
                writer.WriteStartElement("wsa", "EndpointReference", "http://schemas.xmlsoap.org/ws/2004/08/addressing");
                writer.WriteStartElement("wsa", "Address", "http://schemas.xmlsoap.org/ws/2004/08/addressing");
                writer.WriteString(endpointRefernece.Uri.AbsoluteUri);
                // Address is closed before the details, so each detail element becomes a sibling
                // of Address inside EndpointReference.
                writer.WriteEndElement();

                // Each detail element is copied to the writer unchanged, in collection order.
                foreach (XmlElement element in endpointRefernece.Details)
                {
                    element.WriteTo(writer);
                }

                writer.WriteEndElement();
            }
            else if (addressingVersion == AddressingVersion.WSAddressing10)
            {
                // This calls the library's one-argument instance WriteTo, which C# prefers over
                // this three-argument extension, so the call does not recurse.
                endpointRefernece.WriteTo(writer);
            }
            else if (addressingVersion == AddressingVersion.None)
            {
                // With no addressing, only the absolute URI text is written and no element is
                // created, so the caller must already have an element open.
                writer.WriteString(endpointRefernece.Uri.AbsoluteUri);
            }
            else
            {
                throw new ArgumentException("Addressing version not supported", "addressingVersion");
            }
        }
    }
}
