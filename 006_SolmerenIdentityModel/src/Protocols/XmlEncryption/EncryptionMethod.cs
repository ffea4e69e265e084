using System;
using System.Xml;
using Solmeren.IdentityModel.Protocols.Soap;
using Diagnostic;

namespace Solmeren.IdentityModel.Protocols.XmlEncryption
{
    /// <summary>
    /// Describes the algorithm used for encrypting data.
    /// </summary>
    internal class EncryptionMethod
    {
        /// <summary>
        /// Gets or sets the URI of an encryption algorithm. For Example, the URI for Triple DES is http://www.w3.org/2001/04/xmlenc#tripledes-cbc
        /// </summary>
        /// <value>The URI for the algorithm.</value>
        public Uri Algorithm { get; set; }

        /// <summary>
        /// Gets or sets the size, in bits, of the key.
        /// </summary>
        /// <value>The key size.</value>
        public int? KeySize { get; set; }

        /// <summary>
        /// Gets or sets the parameters that are unique to the OAEP padding algorithm.
        /// </summary>
        /// <value>The parameters that are unique to the OAEP padding algorithm.</value>
        public byte[] OaepParams { get; set; }

        /// <summary>
        /// Gets or sets the URI of the mask generation function.
        /// </summary>
        /// <value>The mask generation function.</value>
        public Uri MaskGenerationFunction { get; set; }

        /// <summary>
        /// Serializes the element from the XML element that is passed to it.
        /// </summary>
        /// <param name="reader">The <see cref="XmlReader"/> that controls, in an abstract way, how the object is read.</param>
        /// <exception cref="XmlException">If the element is not an EncryptionMethod element or its algorithm is missing.</exception>
        public void ReadXml(XmlReader reader)
        {
            Requires.NotNull(reader, "reader");

            if (!reader.IsStartElement(EncryptedXml.XmlEncryptionElementNames.EncryptionMethod, EncryptedXml.XmlEncryptionNamespaceUri))
            {
                throw DiagnosticTools.ExceptionUtil.ThrowHelperXml(reader, SR.ID2010Format(reader.LocalName, reader.NamespaceURI));
            }

            // This must be captured before Read(), because Read moves off the start tag. An empty
            // element has no end tag for ReadEndElement to consume.
            bool isEmptyElement = reader.IsEmptyElement;
            String algorithm = reader.GetAttribute(EncryptedXml.XmlEncryptionAttributeNames.Algorithm);
            if (algorithm == null)
            {
                throw DiagnosticTools.ExceptionUtil.ThrowHelperXml(reader, SR.ID2006Format(EncryptedXml.XmlEncryptionAttributeNames.Algorithm));
            }

            // The Uri(string) constructor throws UriFormatException for a relative or malformed
            // value, so Algorithm must be absolute.
            this.Algorithm = new Uri(algorithm);
            reader.Read();

            if (!isEmptyElement)
            {
                // Known children are matched in a fixed order: KeySize, then OAEPparams. If
                // KeySize comes after OAEPparams, the loop below skips it and KeySize stays null.
                if (reader.IsStartElement(EncryptedXml.XmlEncryptionElementNames.KeySize, EncryptedXml.XmlEncryptionNamespaceUri))
                {
                    this.KeySize = reader.ReadElementContentAsInt();
                }

                if (reader.IsStartElement(EncryptedXml.XmlEncryptionElementNames.OAEPparams, EncryptedXml.XmlEncryptionNamespaceUri))
                {
                    this.OaepParams = XmlUtil.ReadElementContentAsBase64(reader);
                }

                //// [...]
                //// For example, RSA-OAEP in the requires xenc:DigestMethod5 which identifies the digest algorithm to be used with the mask generation 
                //// function (it defaults to SHA1). The mask generation function itself can be identified with XML Signature identifiers. 
                //// If left unspecified, MGF1 with SHA1 is the default for RSA-OAEP.
                //// For more information, see [XMLENCCORE2], Section 5.4.4.
                //// When present, the DigestMethod element is a child of the EncryptionMethod element.
                ////   DigestMethod = element ds:DigestMethod
                ////
                ////  <ds:DigestMethod Algorithm="&ds;sha1" />
                //// [...]

                while (reader.IsStartElement())
                {
                    //// <xenc11:MGF Algorithm="http://www.w3.org/2009/xmlenc11#mgf1sha256" />
                    if (reader.IsStartElement("MGF", "http://www.w3.org/2009/xmlenc11#"))
                    {
                        // Both a missing and an empty Algorithm on MGF are rejected. If several
                        // MGF elements appear, the last one wins.
                        string algorithmTemp = reader.GetAttribute(EncryptedXml.XmlEncryptionAttributeNames.Algorithm);
                        if (string.IsNullOrEmpty(algorithmTemp))
                        {
                            throw DiagnosticTools.ExceptionUtil.ThrowHelperXml(reader, SR.ID2006Format(EncryptedXml.XmlEncryptionAttributeNames.Algorithm));
                        }

                        this.MaskGenerationFunction = new Uri(algorithmTemp);
                        reader.Skip();
                    }
                    else
                    {
                        // Every other child is skipped unread, including ds:DigestMethod, so a
                        // digest algorithm that was read is not kept.
                        reader.Skip();
                    }
                }

                // IsStartElement stops the loop at the first non-element content. This call then
                // expects the EncryptionMethod end tag and throws on anything else.
                reader.ReadEndElement();
            }
        }

        /// <summary>
        /// Serializes the element to an XML element that is passed to the object.
        /// </summary>
        /// <param name="writer">A <see cref="XmlWriter"/> that controls, in an abstract way, how the object is written.</param>
        public void WriteXml(XmlWriter writer)
        {
            Requires.NotNull(writer, "writer");

            // Algorithm must be set before writing, because its AbsoluteUri is written
            // unconditionally.
            writer.WriteStartElement(EncryptedXml.XmlEncryptionElementNames.XmlEncPrefix, EncryptedXml.XmlEncryptionElementNames.EncryptionMethod, EncryptedXml.XmlEncryptionNamespaceUri);

            // <xenc:EncryptionMethod Algorithm="[encryption method]">
            writer.WriteAttributeString(EncryptedXml.XmlEncryptionAttributeNames.Algorithm, null, this.Algorithm.AbsoluteUri);

            // <xenc:KeySize>[key size]</xenc:KeySize>
            if (this.KeySize != null)
            {
                // XmlConvert gives culture-invariant digits, e.g. 256 is written as "256".
                writer.WriteElementString(
                    EncryptedXml.XmlEncryptionElementNames.XmlEncPrefix,
                    EncryptedXml.XmlEncryptionElementNames.KeySize,
                    EncryptedXml.XmlEncryptionNamespaceUri,
                    XmlConvert.ToString(this.KeySize.Value));
            }

            // <xenc:OAEPparams>[OAEP params]</xenc:OAEPparams>
            if (this.OaepParams != null)
            {
                writer.WriteStartElement(EncryptedXml.XmlEncryptionElementNames.XmlEncPrefix, EncryptedXml.XmlEncryptionElementNames.OAEPparams, EncryptedXml.XmlEncryptionNamespaceUri);
                // An empty array produces an empty OAEPparams element. A null array produces no
                // element.
                writer.WriteBase64(this.OaepParams, 0, this.OaepParams.Length);
                writer.WriteEndElement();
            }

            // The == operator on Uri compares by value. MGF is written only for the xmlenc11
            // rsa-oaep algorithm; for any other algorithm a set MaskGenerationFunction is dropped.
            if ((this.Algorithm == new Uri("http://www.w3.org/2009/xmlenc11#rsa-oaep"))
              && (this.MaskGenerationFunction != null))
            {
                writer.WriteStartElement("xenc11", "MGF", "http://www.w3.org/2009/xmlenc11#");
                writer.WriteAttributeString(EncryptedXml.XmlEncryptionAttributeNames.Algorithm, this.MaskGenerationFunction.AbsoluteUri);
                writer.WriteEndElement();
            }

            // DigestMethod is always written as SHA-1 for both OAEP algorithms, whatever was read.
            // It comes after MGF, inside EncryptionMethod.
            if ((this.Algorithm == new Uri("http://www.w3.org/2009/xmlenc11#rsa-oaep"))
                || (this.Algorithm == new Uri("http://www.w3.org/2001/04/xmlenc#rsa-oaep-mgf1p")))
            {
                // <ds:DigestMethod Algorithm="http://www.w3.org/2000/09/xmldsig#sha1" />
                writer.WriteStartElement("ds", "DigestMethod", "http://www.w3.org/2000/09/xmldsig#");
                writer.WriteAttributeString(EncryptedXml.XmlEncryptionAttributeNames.Algorithm, "http://www.w3.org/2000/09/xmldsig#sha1");
                writer.WriteEndElement();
            }

            writer.WriteEndElement();
        }
    }
}
