/*
 * Reads and writes the WS-Federation Freshness element: its integer text maps to Value and its
 * optional AllowCache attribute maps to the nullable AllowCache. ReadXml and WriteXml mirror each
 * other, so an element written by one reads back through the other.
 */
namespace Solmeren.IdentityModel.Protocols.WSFederation
{
    using System;
    using System.ServiceModel;
    using System.ServiceModel.Configuration;
    using System.ServiceModel.Security;
    using System.Xml;
    using System.Xml.XPath;
    using Microsoft.IdentityModel.Protocols.WSTrust;

    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Interoperability", "CA1409:ComVisibleTypesShouldBeCreatable")]
    internal sealed class Freshness
    {
        public Freshness() : this(0, null)
        {
        }

        public Freshness(Int32 value) : this(value, null)
        {
        }

        public Freshness(Int32 value, bool? allowCache)
        {
            this.AllowCache = allowCache;
            this.Value = value;
        }

        public Int32 Value { get; set; }
        public bool? AllowCache { get; set; }

        public void ReadXml(XmlReader reader)
        {
            if (reader == null)
            {
                throw new ArgumentNullException("reader");
            }

            if (!reader.IsStartElement("Freshness", "http://docs.oasis-open.org/wsfed/federation/200706"))
            {
                throw new WSTrustSerializationException(string.Format("Wrong XML tag '{0}'. Expected '{1}'", reader.Name, "Freshness"));
            }

            // When the attribute is absent, AllowCache keeps whatever it held before, so reading
            // into a reused instance does not reset it to null. XmlConvert.ToBoolean throws on any
            // text other than true, false, 1 or 0.
            if (reader.MoveToAttribute("AllowCache"))
            {
                this.AllowCache = XmlConvert.ToBoolean(reader.Value);
            }

            // MoveToAttribute left the reader on the attribute, so it has to return to the element
            // before ReadElementContentAsInt reads the text and moves past the end tag.
            reader.MoveToElement();
            this.Value = reader.ReadElementContentAsInt();
        }

        public void WriteXml(XmlWriter writer)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            writer.WriteStartElement("Freshness", "http://docs.oasis-open.org/wsfed/federation/200706");
            // Example: Value 30 with AllowCache false writes a Freshness element with
            // AllowCache="false" and the text 30. With AllowCache null the attribute is left out.
            if (this.AllowCache.HasValue)
            {
                writer.WriteAttributeString("AllowCache", XmlConvert.ToString(this.AllowCache.Value));
            }
                
            writer.WriteValue(this.Value);
            writer.WriteEndElement();
        }
    }
}
