/*
 * Reads CMIS XML from a forward-only XmlReader into a list of permission names and into typed
 * property definition objects, as one part of the partial CmisSerializerReader. Both methods are
 * iterators, so no XML is read until the caller enumerates, and each step moves the shared reader;
 * a sequence has to be fully consumed before the reader is used for anything else.
 * ReadPropertyDefinition picks one of eight branches by element name. Each branch reads the common
 * fields, a typed default value, the type's own facets, the choices and the extensions in that
 * fixed order, then consumes the closing tag.
 */
using System;
using System.Xml;
using Solmeren.Cmis.Abstractions;
using System.Collections.Generic;

namespace Solmeren.Cmis.XmlSerializer.Message
{
    public partial class CmisSerializerReader : ICmisXmlReader
    {
        /// <summary>
        /// If the reader is not on a SupportedPermissions element, nothing is yielded and the
        /// reader is not moved. Otherwise each child element with that same name is read as a
        /// string, in document order.
        /// </summary>
        public IEnumerable<string> ReadSupportedPermissions(XmlReader reader, string localNamespace)
        {
            if (reader.IsStartElement(CmisConstants.Elements.SupportedPermissions, localNamespace))
            {
                // This consumes the wrapper's start tag so that the loop below tests its children
                // rather than the wrapper itself.
                reader.ReadStartElement();

                while (reader.IsStartElement(CmisConstants.Elements.SupportedPermissions, localNamespace))
                {
                    // ReadElementContentAsString returns the text and moves past the child's end
                    // tag, so the next loop test looks at the following sibling.
                    yield return reader.ReadElementContentAsString();
                }

                // This consumes the wrapper's end tag. It throws if the reader is not at an end
                // tag there, for example when a child with any other name follows the permissions.
                reader.ReadEndElement();
            }
        }

        public IEnumerable<IPropertyDefinition> ReadPropertyDefinition(XmlReader reader, string localNamespace)
        {
            // IsStartElement with no arguments first skips whitespace and comments. It ends the
            // loop at the parent's end tag or at the end of input, and then yields nothing more.
            while (reader.IsStartElement())
            {
                if (reader.IsStartElement(CmisConstants.Elements.PropertyBooleanDefinition, localNamespace))
                {
                    reader.ReadStartElement();

                    // The order of these reads follows the order of the elements in the XML.
                    // Optional parts are detected by their start tag, and a forward-only reader
                    // cannot go back, so reordering these calls would make the optional checks
                    // miss their elements.
                    IPropertyDefinition pDefinition = ReadPropertyDefinitionType(reader, localNamespace);

                    IDefaultValue<bool> defaultValue = ReadDefaultValue<bool>(reader, localNamespace);

                    ICollection<IPropertyChoice<bool>> choice = ReadPropertyListChoice<bool>(reader, localNamespace);

                    IDictionary<string, object> extensions = ReadAny(reader);

                    reader.ReadEndElement();

                    // Extensions are set through the object initializer after the constructor has
                    // run, and this is done the same way in every branch.
                    yield return new PropertyBooleanDefinition(pDefinition, defaultValue, choice) { Extensions = extensions };
                }
                else if (reader.IsStartElement(CmisConstants.Elements.PropertyDateTimeDefinition, localNamespace))
                {
                    reader.ReadStartElement();

                    IPropertyDefinition pDefinition = ReadPropertyDefinitionType(reader, localNamespace);

                    IDefaultValue<DateTime> defaultValue = ReadDefaultValue<DateTime>(reader, localNamespace);

                    // When no Resolution element follows the default value, the definition keeps
                    // DateTimeResolution.Time.
                    DateTimeResolution resolution = DateTimeResolution.Time;

                    if (reader.IsStartElement(CmisConstants.Elements.Resolution, localNamespace))
                    {
                        resolution = ReadDateTimeResolutionEnum(reader, CmisConstants.Elements.Resolution, localNamespace);
                    }

                    ICollection<IPropertyChoice<DateTime>> choice = ReadPropertyListChoice<DateTime>(reader, localNamespace);

                    IDictionary<string, object> extensions = ReadAny(reader);

                    reader.ReadEndElement();

                    yield return new PropertyDateTimeDefinition(pDefinition, defaultValue, choice) { Extensions = extensions, DateTimeResolution = resolution };
                }
                else if (reader.IsStartElement(CmisConstants.Elements.PropertyDecimalDefinition, localNamespace))
                {
                    reader.ReadStartElement();

                    IPropertyDefinition pDefinition = ReadPropertyDefinitionType(reader, localNamespace);

                    IDefaultValue<decimal> defaultValue = ReadDefaultValue<decimal>(reader, localNamespace);

                    decimal? maxValue = null;
                    decimal? minValue = null;

                    // MaxValue is recognised only when it comes before MinValue. Each value must
                    // parse as xs:decimal, or ReadElementContentAsDecimal throws.
                    if (reader.IsStartElement(CmisConstants.Elements.MaxValue, localNamespace))
                    {
                        maxValue = reader.ReadElementContentAsDecimal();
                    }

                    if (reader.IsStartElement(CmisConstants.Elements.MinValue, localNamespace))
                    {
                        minValue = reader.ReadElementContentAsDecimal();
                    }

                    // When Precision is absent, Bit32 is kept. A value of 64 maps to Bit64 and 32
                    // maps to Bit32. Any other integer, for example 16, throws an exception that
                    // carries the reader's line information.
                    DecimalPrecision precision = DecimalPrecision.Bit32;

                    if (reader.IsStartElement(CmisConstants.Elements.Precision, localNamespace))
                    {
                        int precisionValue = reader.ReadElementContentAsInt();
                        switch (precisionValue)
                        {
                            case 64:
                                precision = DecimalPrecision.Bit64;
                                break;
                            case 32:
                                precision = DecimalPrecision.Bit32;
                                break;
                            default:
                                // The message is built from the bad number, the element name and
                                // the namespace, so the error names exactly what was rejected.
                                throw CreateXmlExceptionWithCurrentLineInfo(
                                    reader,
                                    String.Format(
                                        CmisSerializerExceptionMessages.IsNotAValidValue0ForElement1OfNamespace2,
                                        precisionValue,
                                        CmisConstants.Elements.Precision,
                                        localNamespace),
                                    null);
                        }
                    }

                    ICollection<IPropertyChoice<decimal>> choice = ReadPropertyListChoice<decimal>(reader, localNamespace);

                    IDictionary<string, object> extensions = ReadAny(reader);

                    reader.ReadEndElement();

                    yield return new PropertyDecimalDefinition(pDefinition, defaultValue, choice)
                    {
                        Extensions = extensions,
                        MaxValue = maxValue,
                        MinValue = minValue,
                        Precision = precision
                    };
                }
                else if (reader.IsStartElement(CmisConstants.Elements.PropertyHtmlDefinition, localNamespace))
                {
                    reader.ReadStartElement();

                    IPropertyDefinition pDefinition = ReadPropertyDefinitionType(reader, localNamespace);

                    IDefaultValue<string> defaultValue = ReadDefaultValue<string>(reader, localNamespace);

                    ICollection<IPropertyChoice<string>> choice = ReadPropertyListChoice<string>(reader, localNamespace);

                    IDictionary<string, object> extensions = ReadAny(reader);

                    reader.ReadEndElement();

                    // Html, Id and Uri definitions are read exactly like one another, as
                    // string-typed definitions with no extra facets. Only the resulting class
                    // differs.
                    yield return new PropertyHtmlDefinition(pDefinition, defaultValue, choice) { Extensions = extensions };
                }
                else if (reader.IsStartElement(CmisConstants.Elements.PropertyIdDefinition, localNamespace))
                {
                    reader.ReadStartElement();

                    IPropertyDefinition pDefinition = ReadPropertyDefinitionType(reader, localNamespace);

                    IDefaultValue<string> defaultValue = ReadDefaultValue<string>(reader, localNamespace);

                    ICollection<IPropertyChoice<string>> choice = ReadPropertyListChoice<string>(reader, localNamespace);

                    IDictionary<string, object> extensions = ReadAny(reader);

                    reader.ReadEndElement();

                    yield return new PropertyIdDefinition(pDefinition, defaultValue, choice) { Extensions = extensions };
                }
                else if (reader.IsStartElement(CmisConstants.Elements.PropertyIntegerDefinition, localNamespace))
                {
                    reader.ReadStartElement();

                    IPropertyDefinition pDefinition = ReadPropertyDefinitionType(reader, localNamespace);

                    IDefaultValue<int> defaultValue = ReadDefaultValue<int>(reader, localNamespace);

                    // These stay null when the elements are absent. The branch reads them with
                    // ReadElementContentAsInt, which rejects text that does not fit in an Int32.
                    int? maxValue = null;
                    int? minValue = null;

                    if (reader.IsStartElement(CmisConstants.Elements.MaxValue, localNamespace))
                    {
                        maxValue = reader.ReadElementContentAsInt();
                    }

                    if (reader.IsStartElement(CmisConstants.Elements.MinValue, localNamespace))
                    {
                        minValue = reader.ReadElementContentAsInt();
                    }

                    ICollection<IPropertyChoice<int>> choice = ReadPropertyListChoice<int>(reader, localNamespace);

                    IDictionary<string, object> extensions = ReadAny(reader);

                    reader.ReadEndElement();

                    yield return new PropertyIntegerDefinition(pDefinition, defaultValue, choice)
                    {
                        Extensions = extensions,
                        MaxValue = maxValue,
                        MinValue = minValue
                    };
                }
                else if (reader.IsStartElement(CmisConstants.Elements.PropertyStringDefinition, localNamespace))
                {
                    reader.ReadStartElement();

                    IPropertyDefinition pDefinition = ReadPropertyDefinitionType(reader, localNamespace);

                    IDefaultValue<string> defaultValue = ReadDefaultValue<string>(reader, localNamespace);

                    // MaxLength stays null when absent. It is the only facet that the string
                    // branch reads beyond the shared sequence.
                    int? maxLength = null;

                    if (reader.IsStartElement(CmisConstants.Elements.MaxLength, localNamespace))
                    {
                        maxLength = reader.ReadElementContentAsInt();
                    }

                    ICollection<IPropertyChoice<string>> choice = ReadPropertyListChoice<string>(reader, localNamespace);

                    IDictionary<string, object> extensions = ReadAny(reader);

                    reader.ReadEndElement();

                    yield return new PropertyStringDefinition(pDefinition, defaultValue, choice) { Extensions = extensions, MaxLength = maxLength };
                }
                else if (reader.IsStartElement(CmisConstants.Elements.PropertyUriDefinition, localNamespace))
                {
                    reader.ReadStartElement();

                    IPropertyDefinition pDefinition = ReadPropertyDefinitionType(reader, localNamespace);

                    IDefaultValue<string> defaultValue = ReadDefaultValue<string>(reader, localNamespace);

                    ICollection<IPropertyChoice<string>> choice = ReadPropertyListChoice<string>(reader, localNamespace);

                    IDictionary<string, object> extensions = ReadAny(reader);

                    reader.ReadEndElement();

                    yield return new PropertyUriDefinition(pDefinition, defaultValue, choice) { Extensions = extensions };
                }
                else
                {
                    // On an element that matches none of the eight names, the sequence ends and
                    // the reader is left on that element's start tag. The caller can then go on
                    // reading from there.
                    yield break;
                }
            }
        }

    }
}
