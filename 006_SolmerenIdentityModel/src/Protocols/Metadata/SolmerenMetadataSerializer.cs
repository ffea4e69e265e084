/*
 * Overrides hooks of the WS-Federation metadata serializer so that Solmeren descriptors carry
 * extra metadata: validUntil and cacheDuration attributes on the entity, an md:Extensions block
 * with SAML entity attributes and the supported digest and signing algorithms, and an identity
 * provider SourceID. On writing, the WriteCustom overrides cast the source to the Solmeren
 * subtypes and write nothing for other types. On reading, the Create*Instance overrides return
 * Solmeren subtypes, so ReadCustomElement can cast the target and fill its properties.
 * ReadCustomElement has to leave the reader positioned just past the Extensions element on every
 * path that reads it.
 */
namespace Solmeren.IdentityModel.Protocols.Metadata
{
    using System;
    using System.IdentityModel.Selectors;
    using System.Security.Cryptography.X509Certificates;
    using System.Xml;
    using System.Xml.Schema;
    using Microsoft.IdentityModel.Protocols.WSFederation.Metadata;
    using System.Diagnostics.Contracts;

    /// <summary>
    /// Defines a mechanism for serializing and deserializing metadata items.
    /// </summary>
    internal class SolmerenMetadataSerializer : MetadataSerializer
    {
        /// <summary>
        /// Serializes Solmeren specific descriptor attributes
        /// </summary>
        protected override void WriteCustomAttributes<T>(XmlWriter writer, T source)
        {
            // An assumption for the static contract checker only; it does no runtime null check.
            Contract.Assume(writer != null);

            var descriptor = source as SolmerenEntityDescriptor;
            if (descriptor != null)
            {
                // Declares the alg prefix on the entity element itself, so the SigningMethod and
                // DigestMethod children written later under that namespace reuse it.
                writer.WriteAttributeString("xmlns", "alg", null, "urn:oasis:names:tc:SAML:metadata:algsupport");
                if (descriptor.ValidUntil.HasValue)
                {
                    // Written as an xs:dateTime converted to UTC, so a local time is shifted to
                    // UTC and marked with Z.
                    writer.WriteAttributeString("validUntil", XmlConvert.ToString(descriptor.ValidUntil.Value, XmlDateTimeSerializationMode.Utc));
                }

                if (descriptor.CacheDuration.HasValue)
                {
                    // XmlConvert writes a TimeSpan as an xs:duration, for example one hour becomes
                    // "PT1H".
                    writer.WriteAttributeString("cacheDuration", XmlConvert.ToString(descriptor.CacheDuration.Value));
                }
            }
        }

        /// <summary>
        /// Writes all custom metadata elements.
        /// </summary>
        protected override void WriteCustomElements<T>(XmlWriter writer, T source)
        {
            Contract.Assume(writer != null);

            var descriptor = source as SolmerenEntityDescriptor;
            if (descriptor != null)
            {
                // The Extensions element is written for every Solmeren entity descriptor, even
                // when all three collections are empty. Its children appear in this order: entity
                // attributes, digest methods, signing methods.
                writer.WriteStartElement("Extensions", "urn:oasis:names:tc:SAML:2.0:metadata");
                // All three helpers write into the one Extensions element opened above, so they
                // must run between its start and end calls.
                this.WriteEntityAttributes(writer, descriptor);
                this.WriteDigestMethods(writer, descriptor);
                this.WriteSigningMethods(writer, descriptor);
                writer.WriteEndElement();
            }


            // Compares the generic argument, not the runtime type. The cast below still has to
            // find the Solmeren subtype.
            if (typeof(T) == typeof(IdentityProviderSingleSignOnDescriptor))
            {
                // Only a SolmerenIdentityProviderSingleSignOnDescriptor with a SourceId gets a
                // SourceID element, and the element gets its own Extensions wrapper.
                var idp = source as SolmerenIdentityProviderSingleSignOnDescriptor;
                if (idp != null && idp.SourceId != null)
                {
                    writer.WriteStartElement("Extensions", "urn:oasis:names:tc:SAML:2.0:metadata");
                    writer.WriteStartElement("saml1md", "SourceID", "urn:oasis:names:tc:SAML:profiles:v1metadata");
                    // Each byte becomes two hex characters, so the 20-byte SourceId is written as
                    // 40 characters.
                    writer.WriteBinHex(idp.SourceId, 0, idp.SourceId.Length);
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                }
            }
        }

        /// <summary>
        /// Serializes the <see cref="SigningMethod"/> instances of the descriptor.
        /// </summary>
        /// <exception cref="ArgumentNullException">The <paramref name="writer"/> is null.</exception>
        /// <param name="writer">The <see cref="XmlWriter"/> instance where to serialize the signing methods.</param>
        /// <param name="descriptor">The entity descriptor whose signing methods are serialized.</param>
        protected void WriteSigningMethods(XmlWriter writer, SolmerenEntityDescriptor descriptor)
        {
            Contract.Requires<ArgumentNullException>(writer != null);

            // With no signing methods nothing is written, so the Extensions element may have no
            // SigningMethod children.
            if (descriptor.SigningMethods.Count > 0)
            {
                foreach (var method in descriptor.SigningMethods)
                {
                    writer.WriteStartElement("alg", "SigningMethod", "urn:oasis:names:tc:SAML:metadata:algsupport");
                    Contract.Assume(method.Algorithm != null);
                    Contract.Assume(method.Algorithm.IsAbsoluteUri);
                    // AbsoluteUri is the canonical form of the URI, which the reader parses back
                    // with UriKind.Absolute.
                    writer.WriteAttributeString("Algorithm", null, method.Algorithm.AbsoluteUri);
                    if (method.MinKeySize.HasValue)
                    {
                        // Key size attributes are written only when set, so a null MinKeySize or
                        // MaxKeySize is read back as null; 2048 is written as "2048".
                        writer.WriteAttributeString("MinKeySize", null, XmlConvert.ToString(method.MinKeySize.Value));
                    }

                    if (method.MaxKeySize.HasValue)
                    {
                        writer.WriteAttributeString("MaxKeySize", null, XmlConvert.ToString((uint)method.MaxKeySize.Value));
                    }

                    writer.WriteEndElement();
                }
            }
        }

        /// <summary>
        /// Serializes the <see cref="DigestMethod"/> instances of the descriptor.
        /// </summary>
        /// <exception cref="ArgumentNullException">The <paramref name="writer"/> is null.</exception>
        /// <param name="writer">The <see cref="XmlWriter"/> instance where to serialize the digest methods.</param>
        /// <param name="descriptor">The entity descriptor whose digest methods are serialized.</param>
        protected void WriteDigestMethods(XmlWriter writer, SolmerenEntityDescriptor descriptor)
        {
            Contract.Requires<ArgumentNullException>(writer != null);

            // One empty DigestMethod element per entry, carrying only the Algorithm attribute.
            if (descriptor.DigestMethods.Count > 0)
            {
                foreach (var method in descriptor.DigestMethods)
                {
                    writer.WriteStartElement("alg", "DigestMethod", "urn:oasis:names:tc:SAML:metadata:algsupport");
                    Contract.Assume(method.Algorithm != null);
                    Contract.Assume(method.Algorithm.IsAbsoluteUri);
                    writer.WriteAttributeString("Algorithm", null, method.Algorithm.AbsoluteUri);
                    writer.WriteEndElement();
                }
            }
        }       

        /// <summary>
        /// Serializes SAML2 entity attributes
        /// </summary>
        /// <exception cref="ArgumentNullException">The <paramref name="writer"/> is null.</exception>
        /// <param name="writer">The <see cref="XmlWriter"/> instance where to serialize the entity attributes.</param>
        /// <param name="descriptor">The entity descriptor whose entity attributes are serialized.</param>
        protected void WriteEntityAttributes(XmlWriter writer, SolmerenEntityDescriptor descriptor)
        {
            Contract.Requires<ArgumentNullException>(writer != null);

            // The mdattr:EntityAttributes wrapper is left out entirely when there are no
            // attributes, not written empty.
            if (descriptor.EntityAttributes.Count > 0)
            {
                writer.WriteStartElement("mdattr", "EntityAttributes", "urn:oasis:names:tc:SAML:metadata:attribute");

                foreach (var attribue in descriptor.EntityAttributes)
                {
                    // Each attribute is written by the inherited WriteAttribute, and the reader
                    // reads it back with ReadAttribute.
                    this.WriteAttribute(writer, attribue);
                }

                writer.WriteEndElement();
            }
        }

        /// <summary>
        ///  Creates and returns an empty <see cref="SolmerenEntityDescriptor"/>.
        /// </summary>
        /// <returns>The created empty <see cref="SolmerenEntityDescriptor"/>.</returns>
        protected override EntityDescriptor CreateEntityDescriptorInstance()
        {
            // Returning the Solmeren subtype lets the casts in ReadCustomElement and
            // WriteCustomElements match descriptors created through this hook.
            return new SolmerenEntityDescriptor();
        }

        /// <summary>
        /// Creates and returns an empty <see cref="SolmerenIdentityProviderSingleSignOnDescriptor"/>.
        /// </summary>
        /// <returns>The created empty <see cref="SolmerenIdentityProviderSingleSignOnDescriptor"/>.</returns>
        protected override IdentityProviderSingleSignOnDescriptor CreateIdentityProviderSingleSignOnDescriptorInstance()
        {
            // Same reason as the entity descriptor hook: the SourceID read and write paths only
            // act on this subtype.
            return new SolmerenIdentityProviderSingleSignOnDescriptor();
        }

        /// <summary>
        /// Tries to deserialize Solmeren custom elements
        /// </summary>
        /// <param name="reader">Xml reader to read</param>
        /// <param name="target">target to be deserialized</param>
        /// <returns>true if an element was recognized and deserialized; otherwise, false.</returns>
        protected override bool ReadCustomElement<T>(XmlReader reader, T target)
        {
            bool result = false;
            if (reader.IsStartElement("Extensions", "urn:oasis:names:tc:SAML:2.0:metadata"))
            {
                // Captured before ReadStartElement, because after an empty element is consumed
                // there is no end tag left to read and the reader has already moved on.
                bool isEmptyElement = reader.IsEmptyElement;
                reader.ReadStartElement("Extensions", "urn:oasis:names:tc:SAML:2.0:metadata");
                result = true;

                // Exact match on the generic argument. The cast still filters for the Solmeren
                // identity provider type.
                if (typeof(T) == typeof(RoleDescriptor))
                {
                    // Requires both an exact RoleDescriptor generic argument and a Solmeren
                    // identity provider target; otherwise the children are left to the later
                    // branches.
                    var idp = target as SolmerenIdentityProviderSingleSignOnDescriptor;
                    if (idp != null && !isEmptyElement)
                    {
                        while (reader.IsStartElement())
                        {
                            if (reader.IsStartElement("SourceID", "urn:oasis:names:tc:SAML:profiles:v1metadata"))
                            {
                                // The buffer has the fixed SourceId length, so ReadContentAsBinHex
                                // reads at most 20 bytes, and the SourceId setter's length rule
                                // holds.
                                byte[] sourceId = new byte[SolmerenIdentityProviderSingleSignOnDescriptor.SourceIdLenght];
                                reader.ReadStartElement("SourceID", "urn:oasis:names:tc:SAML:profiles:v1metadata");
                                reader.ReadContentAsBinHex(sourceId, 0, sourceId.Length);
                                reader.ReadEndElement();
                                idp.SourceId = sourceId;
                                // The result is already true once the Extensions element
                                // has been read.
                                result = true;
                            }
                            else
                            {
                                reader.Skip();
                            }
                        }

                        // Consumes the closing Extensions tag after every child has been read or
                        // skipped.
                        reader.ReadEndElement();
                    }
                }

                // The entity descriptor path reads digest methods, signing methods and entity
                // attributes, in any order and any number.
                var descriptor = target as SolmerenEntityDescriptor;
                if (descriptor != null && !isEmptyElement)
                {
                    while (reader.IsStartElement())
                    {
                        if (reader.IsStartElement("DigestMethod", "urn:oasis:names:tc:SAML:metadata:algsupport"))
                        {
                            var algorithm = reader.GetAttribute("Algorithm");
                            Uri algorithmUri;
                            // An Algorithm that is missing, empty or not an absolute URI is
                            // dropped without error; the element is still consumed below.
                            if (!string.IsNullOrEmpty(algorithm) && Uri.TryCreate(algorithm, UriKind.Absolute, out algorithmUri))
                            {
                                descriptor.DigestMethods.Add(new DigestMethod(algorithmUri));
                                result = true;
                            }

                            // isEmptyElement is reused here for the child element; from this point
                            // on it no longer describes the Extensions element.
                            isEmptyElement = reader.IsEmptyElement;
                            reader.ReadStartElement("DigestMethod", "urn:oasis:names:tc:SAML:metadata:algsupport");
                            if (!isEmptyElement)
                            {
                                while (reader.IsStartElement())
                                {
                                    reader.Skip();// For future extensions
                                }

                                reader.ReadEndElement();
                            }
                        }
                        else if (reader.IsStartElement("SigningMethod", "urn:oasis:names:tc:SAML:metadata:algsupport"))
                        {
                            var algorithm = reader.GetAttribute("Algorithm");
                            Uri algorithmUri;
                            if (!string.IsNullOrEmpty(algorithm) && Uri.TryCreate(algorithm, UriKind.Absolute, out algorithmUri))
                            {
                                // Each key size stays null unless its attribute is present and not
                                // empty.
                                uint? minKeySize = null, maxKeySize = null;
                                string value = reader.GetAttribute("MinKeySize");
                                if(!string.IsNullOrEmpty(value))
                                {
                                    // XmlConvert.ToUInt32 throws on text that is not a number or
                                    // lies outside the uint range, for example "-1", so a bad key
                                    // size ends the read with an exception.
                                    minKeySize = XmlConvert.ToUInt32(value);
                                }

                                value = reader.GetAttribute("MaxKeySize");
                                if (!string.IsNullOrEmpty(value))
                                {
                                    maxKeySize = XmlConvert.ToUInt32(value);
                                }


                                descriptor.SigningMethods.Add(new SigningMethod(algorithmUri, minKeySize, maxKeySize));
                                result = true;
                            }

                            isEmptyElement = reader.IsEmptyElement;
                            reader.ReadStartElement("SigningMethod", "urn:oasis:names:tc:SAML:metadata:algsupport");
                            if (!isEmptyElement)
                            {
                                while (reader.IsStartElement())
                                {
                                    reader.Skip();// For future extensions
                                }

                                reader.ReadEndElement();
                            }
                        }
                        else if (reader.IsStartElement("EntityAttributes", "urn:oasis:names:tc:SAML:metadata:attribute"))
                        {
                            isEmptyElement = reader.IsEmptyElement;
                            reader.ReadStartElement("EntityAttributes", "urn:oasis:names:tc:SAML:metadata:attribute");
                            if (!isEmptyElement)
                            {
                                while (reader.IsStartElement())
                                {
                                    if (reader.IsStartElement("Attribute", "urn:oasis:names:tc:SAML:2.0:assertion"))
                                    {
                                        // Only saml:Attribute children become entity attributes;
                                        // any other child of EntityAttributes is skipped.
                                        descriptor.EntityAttributes.Add(this.ReadAttribute(reader));
                                    }
                                    else
                                    {
                                        reader.Skip();
                                    }
                                }

                                reader.ReadEndElement();
                            }
                        }
                        else
                        {
                            // Unknown children of Extensions are skipped whole, so other
                            // extensions do not stop the read.
                            reader.Skip();// For future extensions
                        }
                    }

                    // Closes the Extensions element for the entity descriptor path.
                    reader.ReadEndElement();
                }

                // For a target that neither branch above consumed, every child is skipped and the
                // end tag is read, so the reader still ends up past Extensions.
                if (!isEmptyElement && !(target is SolmerenEntityDescriptor) && !(typeof(T) == typeof(RoleDescriptor) && target is SolmerenIdentityProviderSingleSignOnDescriptor))
                {
                    while (reader.IsStartElement())
                    {
                        reader.Skip();
                    }

                    reader.ReadEndElement();
                }
            }

            // True whenever an Extensions element was read, even if nothing in it was recognized;
            // false leaves the reader where it was.
            return result;
        }
    }
}
