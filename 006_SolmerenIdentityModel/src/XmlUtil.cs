namespace Solmeren.IdentityModel
{
    using System;
    using System.Diagnostics.Contracts;
    using System.Xml;
    using Diagnostic;

    /// <summary>
    /// Reading helpers shared by the XML serializers.
    /// </summary>
    internal static class XmlUtil
    {
        const string XmlSchemaInstanceNamespace = "http://www.w3.org/2001/XMLSchema-instance";

        /// <summary>
        /// Checks the xsi:type of the element the reader is on; an absent xsi:type is accepted.
        /// </summary>
        public static void ValidateXsiType(XmlReader reader, string expectedTypeName, string expectedTypeNamespace)
        {
            ValidateXsiType(reader, expectedTypeName, expectedTypeNamespace, false);
        }

        /// <summary>
        /// Checks the xsi:type of the element the reader is on. A declared type must be the expected
        /// one; with <paramref name="requireDeclaration"/> an absent xsi:type is an error too.
        /// </summary>
        public static void ValidateXsiType(XmlReader reader, string expectedTypeName, string expectedTypeNamespace, bool requireDeclaration)
        {
            Contract.Requires<ArgumentNullException>(reader != null, "reader");

            string xsiType = reader.GetAttribute("type", XmlSchemaInstanceNamespace);
            if (string.IsNullOrEmpty(xsiType))
            {
                if (requireDeclaration)
                {
                    throw DiagnosticTools.ExceptionUtil.ThrowHelperXml(reader, string.Format("The element '{0}' must declare xsi:type '{1}' in namespace '{2}'.", reader.LocalName, expectedTypeName, expectedTypeNamespace));
                }

                return;
            }

            string prefix = string.Empty;
            string localName = xsiType.Trim();
            int colon = localName.IndexOf(':');
            if (colon >= 0)
            {
                prefix = localName.Substring(0, colon);
                localName = localName.Substring(colon + 1);
            }

            string typeNamespace = reader.LookupNamespace(prefix);
            if (!StringComparer.Ordinal.Equals(localName, expectedTypeName) || !StringComparer.Ordinal.Equals(typeNamespace, expectedTypeNamespace))
            {
                throw DiagnosticTools.ExceptionUtil.ThrowHelperXml(reader, string.Format("The xsi:type '{0}' of the element '{1}' is not the expected '{2}' in namespace '{3}'.", xsiType, reader.LocalName, expectedTypeName, expectedTypeNamespace));
            }
        }

        /// <summary>
        /// Reads the content of the current element as base64 and moves past its end.
        /// </summary>
        public static byte[] ReadElementContentAsBase64(XmlReader reader)
        {
            Contract.Requires<ArgumentNullException>(reader != null, "reader");

            string text = reader.ReadElementContentAsString();
            return Convert.FromBase64String(text.Trim());
        }
    }
}
