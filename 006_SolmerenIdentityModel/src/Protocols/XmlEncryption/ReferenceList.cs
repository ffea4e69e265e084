using System;
using System.Collections.ObjectModel;
using System.Xml;
using Diagnostic;

namespace Solmeren.IdentityModel.Protocols.XmlEncryption
{
    /// <summary>
    /// Contains a collection of references to data and keys.
    /// </summary>
    /// <remarks>
    /// The mechanism used to specify links from key management messages to all their
    /// referents: encrypted keys and data.  A given EncryptedKey MAY have many
    /// EncryptedData that are encrypted with it.  To make the association, either the
    /// EncryptedKey or the EncryptedData can carry a pointer to the other.  
    /// 
    /// That is, either
    /// (1) the EncryptedKey carries pointers to the EncryptedData or
    /// (2) the EncryptedData carries a pointer to the EncryptedKey.
    /// </remarks>
    internal class ReferenceList
    {
        /// <summary>
        /// Both collections are exposed directly and are never replaced. Callers add URIs to them
        /// before WriteXml, and ReadXml appends to them.
        /// </summary>
        private readonly Collection<Uri> dataReferences = new Collection<Uri>();
        private readonly Collection<Uri> keyReferences = new Collection<Uri>();

        public Collection<Uri> DataRefernces
        {
            get
            {
                return this.dataReferences;
            }
        }

        public Collection<Uri> KeyRefernces
        {
            get
            {
                return this.keyReferences;
            }
        }

        /// <summary>
        /// Serializes the object to the XML element that is passed to it.
        /// </summary>
        /// <param name="reader">A <see cref="XmlReader" /> that controls, in an abstract way, how the object is read.</param>
        public void ReadXml(XmlReader reader)
        {
            Requires.NotNull(reader, "reader");
            // This throws unless the reader is on a ReferenceList start tag. An empty
            // ReferenceList matches neither branch below and ends in the ID4191 throw.
            reader.ReadStartElement(EncryptedXml.XmlEncryptionElementNames.ReferenceList, EncryptedXml.XmlEncryptionNamespaceUri);

            // The first child decides the kind of the whole list. After a DataReference, any
            // KeyReference throws, and the other branch applies the same rule the other way round.
            if (reader.IsStartElement(EncryptedXml.XmlEncryptionElementNames.DataReference, EncryptedXml.XmlEncryptionNamespaceUri))
            {
                while (reader.IsStartElement())
                {
                    if (reader.IsStartElement(EncryptedXml.XmlEncryptionElementNames.DataReference, EncryptedXml.XmlEncryptionNamespaceUri))
                    {
                        string uri = reader.GetAttribute(EncryptedXml.XmlEncryptionElementNames.URI);
                        // A DataReference with a missing or empty URI is skipped without error. A
                        // relative value such as "#id" is kept as a relative Uri.
                        if (!string.IsNullOrEmpty(uri))
                        {
                            Uri referenceUri = new Uri(uri, UriKind.RelativeOrAbsolute);
                            this.dataReferences.Add(referenceUri);
                        }

                        reader.Skip();
                    }
                    else if (reader.IsStartElement(EncryptedXml.XmlEncryptionElementNames.KeyReference, EncryptedXml.XmlEncryptionNamespaceUri))
                    {
                        throw DiagnosticTools.ExceptionUtil.ThrowHelperXml(reader, "ID4189");
                    }
                    else
                    {
                        // Skip any unknown entries signed entries.
                        string unknownEntry = reader.ReadOuterXml();
                        // An unrecognised child is consumed whole, so the loop moves past it. Its
                        // markup is discarded.
                        continue;
                    }
                }
            }
            else if (reader.IsStartElement(EncryptedXml.XmlEncryptionElementNames.KeyReference, EncryptedXml.XmlEncryptionNamespaceUri))
            {
                while (reader.IsStartElement())
                {
                    // parse the <KeyReference>
                    if (reader.IsStartElement(EncryptedXml.XmlEncryptionElementNames.KeyReference, EncryptedXml.XmlEncryptionNamespaceUri))
                    {
                        string uri = reader.GetAttribute(EncryptedXml.XmlEncryptionElementNames.URI);
                        // As with DataReference, a KeyReference with a missing or empty URI is skipped
                        // without error, and a relative value is kept as a relative Uri.
                        if (!string.IsNullOrEmpty(uri))
                        {
                            Uri referenceUri = new Uri(uri, UriKind.RelativeOrAbsolute);
                            this.keyReferences.Add(referenceUri);
                        }

                        reader.Skip();
                    }
                    else if (reader.IsStartElement(EncryptedXml.XmlEncryptionElementNames.DataReference, EncryptedXml.XmlEncryptionNamespaceUri))
                    {
                        throw DiagnosticTools.ExceptionUtil.ThrowHelperXml(reader, "ID4190");
                    }
                    else
                    {
                        // Skip any unknown entries signed entries.
                        string unknownEntry = reader.ReadOuterXml();
                        continue;
                    }
                }
            }
            else
            {
                throw DiagnosticTools.ExceptionUtil.ThrowHelperXml(reader, "ID4191");
            }

            // This consumes the ReferenceList end tag. The loops stop at the first non-element
            // content, so any text left before it makes this throw.
            reader.ReadEndElement();
        }

        /// <summary>
        /// Serializes the object to the XML element that is passed to it.
        /// </summary>
        /// <param name="writer">A <see cref="XmlWriter" /> that controls, in an abstract way, how the object is written.</param>
        public void WriteXml(XmlWriter writer)
        {
            Requires.NotNull(writer, "writer");

            writer.WriteStartElement(EncryptedXml.XmlEncryptionElementNames.XmlEncPrefix, EncryptedXml.XmlEncryptionElementNames.ReferenceList, EncryptedXml.XmlEncryptionNamespaceUri);

            // Data references are written before key references. ReadXml accepts only one kind per
            // list, so output can be read back only when one of the two collections is empty.
            foreach (Uri uri in this.dataReferences)
            {
                writer.WriteStartElement(EncryptedXml.XmlEncryptionElementNames.XmlEncPrefix, EncryptedXml.XmlEncryptionElementNames.DataReference, EncryptedXml.XmlEncryptionNamespaceUri);
                writer.WriteAttributeString(EncryptedXml.XmlEncryptionElementNames.URI, uri.OriginalString);
                writer.WriteEndElement();
            }

            foreach (Uri uri in this.keyReferences)
            {
                writer.WriteStartElement(EncryptedXml.XmlEncryptionElementNames.XmlEncPrefix, EncryptedXml.XmlEncryptionElementNames.KeyReference, EncryptedXml.XmlEncryptionNamespaceUri);
                writer.WriteAttributeString(EncryptedXml.XmlEncryptionElementNames.URI, uri.OriginalString);
                writer.WriteEndElement();
            }

            writer.WriteEndElement();
        }
    }
}
