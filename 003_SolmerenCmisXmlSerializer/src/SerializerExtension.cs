/*
 * Turns booleans into XML Schema text, "true" or "false", via XmlConvert; the nullable overload
 * returns null when no value is set.
 */
using System.Xml;

namespace Solmeren.Cmis.XmlSerializer
{
    internal static class SerializerExtension
    {
        internal static string ToXmlString(this bool b)
        {
            return XmlConvert.ToString(b);
        }

        internal static string ToXmlString(this bool? b)
        {
            if (!b.HasValue)
            {
                return null;
            }
            return b.Value.ToXmlString();
        }

    }
}
