/*
 * Serializes CMIS property definitions, query requests and responses, and several enumerations to
 * XML through a supplied XmlWriter. WritePropertyDefinitions identifies one of eight property
 * definition kinds by interface and opens the matching element. It then hands the shared
 * definition fields to WriteCmisPropertyDefinitionType, writes default values, any kind-specific
 * limits, choices and extensions, and closes the element. WriteQuery and WriteQueryResponse emit
 * message-namespace elements for a query call, and the request relies on
 * WriteRelationshipQueryTypeEnum for its relationship option. Each enum writer maps a known value
 * to a fixed lowercase token and throws InvalidOperationException for any value outside its cases.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Xml;
using Solmeren.Cmis.Abstractions;
using Solmeren.Cmis.Abstractions.Bindings.Messaging;

namespace Solmeren.Cmis.XmlSerializer.Message
{
    public partial class CmisSerializerWriter : ICmisXmlWriter
    {
        /// <summary>
        /// Writes one property definition element. The caller's prefix and namespace go to the
        /// wrapper, defaultValue, value and limit elements, while WritePropetryChoice and WriteAny
        /// receive only the writer. A definition matching none of the eight interfaces throws
        /// InvalidOperationException before any output, so callers only see a partial element when
        /// a resolution or precision value is out of range.
        /// </summary>
        protected virtual void WritePropertyDefinitions(XmlWriter writer, IPropertyDefinition propertyData, string localPrefix, string localNamespace)
        {
            // Both arguments are checked before the type tests, so a null never reaches the casts
            // or the writer.
            if (writer == null){
                throw new System.ArgumentNullException("writer");
            }

            if (propertyData == null)
            {
                throw new System.ArgumentNullException("propertyData");
            }

            // Every cast is tried up front, but the else-if chain below decides the outcome. If an
            // object implements more than one of these interfaces, the earliest branch wins:
            // boolean beats date-time, and html beats string. Reordering the branches changes
            // which element such an object produces.
            var booleanPropertyDefinition = propertyData as IPropertyBooleanDefinition;
            var dateTimePropertyDefinition = propertyData as IPropertyDateTimeDefinition;
            var decimalPropertyDefinition = propertyData as IPropertyDecimalDefinition;
            var idPropertyDefinition = propertyData as IPropertyIdDefinition;
            var integerPropertyDefinition = propertyData as IPropertyIntegerDefinition;
            var htmlPropertyDefinition = propertyData as IPropertyHtmlDefinition;
            var stringPropertyDefinition = propertyData as IPropertyStringDefinition;
            var uriPropertyDefinition = propertyData as IPropertyUriDefinition;

            if (booleanPropertyDefinition != null)
            {
                // The start element stays open through defaults, limits, choices and extensions,
                // and the WriteEndElement at the end of the branch closes it. Each of the other
                // seven branches follows the same open-fill-close shape.
                writer.WriteStartElement(localPrefix, CmisConstants.Elements.PropertyBooleanDefinition, localNamespace);
                // This helper gets the typed definition plus prefix and namespace, and its output
                // comes first inside the element, ahead of the default values.
                WriteCmisPropertyDefinitionType(writer, booleanPropertyDefinition, localPrefix, localNamespace);
                
                #region Default Values.

                // A defaultValue element is only emitted when the list exists and holds at least
                // one item. A null or empty list produces nothing at all, not an empty
                // defaultValue element.
                if (booleanPropertyDefinition.DefaultValue != null && booleanPropertyDefinition.DefaultValue.Any())
                {
                    writer.WriteStartElement(localPrefix, CmisConstants.Elements.DefaultValue, localNamespace);
                    // This call receives propertyData, the whole definition, rather than the
                    // DefaultValue list, and runs before any value child is written.
                    WritePropertyAtributes(writer, propertyData);

                    foreach (var valueItem in booleanPropertyDefinition.DefaultValue)
                    {
                        // XmlConvert renders booleans as lowercase "true" or "false" regardless of
                        // the current culture.
                        writer.WriteElementString(localPrefix, CmisConstants.Elements.Value, localNamespace, XmlConvert.ToString((bool)valueItem));
                    }

                    // The list's own Extensions go inside defaultValue after the value elements.
                    // They are separate from the definition's Extensions, which are written just
                    // before the closing tag.
                    WriteAny(writer, booleanPropertyDefinition.DefaultValue.Extensions);
                    writer.WriteEndElement();
                }

                #endregion Default Values.

                #region Property Choices.

                // Choices are optional: a null list skips the loop. Otherwise each entry goes
                // through WritePropetryChoice in list order.
                if (booleanPropertyDefinition.Choices != null)
                {
                    foreach (var choice in booleanPropertyDefinition.Choices)
                    {
                        WritePropetryChoice(writer, choice);
                    }
                }

                #endregion Property Choices.

                // Definition-level extensions are the last children, so any new child element for
                // this kind belongs above this call.
                WriteAny(writer, booleanPropertyDefinition.Extensions);
                writer.WriteEndElement();
            }
            else if (dateTimePropertyDefinition != null)
            {
                // Date-time definitions add a mandatory resolution element between the defaults
                // and the choices.
                writer.WriteStartElement(localPrefix, CmisConstants.Elements.PropertyDateTimeDefinition, localNamespace);
                WriteCmisPropertyDefinitionType(writer, dateTimePropertyDefinition, localPrefix, localNamespace);

                #region Default Values.

                if (dateTimePropertyDefinition.DefaultValue != null && dateTimePropertyDefinition.DefaultValue.Any())
                {
                    writer.WriteStartElement(localPrefix, CmisConstants.Elements.DefaultValue, localNamespace);
                    WritePropertyAtributes(writer, propertyData);

                    foreach (var valueItem in dateTimePropertyDefinition.DefaultValue)
                    {
                        // The Utc mode converts a local time to UTC before formatting, so a local
                        // 10:00 at UTC+2 is written as 08:00 with a Z suffix. A value of
                        // unspecified kind is taken as already UTC and is not shifted.
                        writer.WriteElementString(localPrefix, CmisConstants.Elements.Value, localNamespace, XmlConvert.ToString((DateTime)valueItem, XmlDateTimeSerializationMode.Utc));
                    }

                    WriteAny(writer, dateTimePropertyDefinition.DefaultValue.Extensions);
                    writer.WriteEndElement();
                }

                #endregion Default Values.

                #region Resolution.

                // Unlike the optional limits of the numeric kinds, exactly one resolution element
                // is always written, with one lowercase token per known value.
                switch (dateTimePropertyDefinition.DateTimeResolution)
                {
                    case DateTimeResolution.Year:
                        writer.WriteElementString(localPrefix, CmisConstants.Elements.Resolution, localNamespace, "year");
                        break;

                    case DateTimeResolution.Date:
                        writer.WriteElementString(localPrefix, CmisConstants.Elements.Resolution, localNamespace, "date");
                        break;

                    case DateTimeResolution.Time:
                        writer.WriteElementString(localPrefix, CmisConstants.Elements.Resolution, localNamespace, "time");
                        break;

                    default:
                        // Any other value throws, but by then the start element and any defaults
                        // are already in the writer, so the output is left with an open element.
                        throw new System.InvalidOperationException(string.Format(CmisSerializerExceptionMessages.Value0OfElementOfType1CannotBeSerialized, dateTimePropertyDefinition.DateTimeResolution, typeof(DateTimeResolution)));
                }
                #endregion Resolution.

                #region Property Choices.

                if (dateTimePropertyDefinition.Choices != null)
                {
                    foreach (var choice in dateTimePropertyDefinition.Choices)
                    {
                        WritePropetryChoice(writer, choice);
                    }
                }

                #endregion Property Choices.

                WriteAny(writer, dateTimePropertyDefinition.Extensions);
                writer.WriteEndElement();
            }
            else if (decimalPropertyDefinition != null)
            {
                // Decimal definitions add optional max and min limits and a mandatory precision
                // after the defaults.
                writer.WriteStartElement(localPrefix, CmisConstants.Elements.PropertyDecimalDefinition, localNamespace);
                WriteCmisPropertyDefinitionType(writer, decimalPropertyDefinition, localPrefix, localNamespace);
                
                #region Default Values.

                if (decimalPropertyDefinition.DefaultValue != null && decimalPropertyDefinition.DefaultValue.Any())
                {
                    writer.WriteStartElement(localPrefix, CmisConstants.Elements.DefaultValue, localNamespace);
                    WritePropertyAtributes(writer, propertyData);

                    foreach (var valueItem in decimalPropertyDefinition.DefaultValue)
                    {
                        // XmlConvert formats decimals independently of culture, so 1234.5 is
                        // written "1234.5", never "1234,5" under a comma-decimal culture.
                        writer.WriteElementString(localPrefix, CmisConstants.Elements.Value, localNamespace, XmlConvert.ToString((decimal)valueItem));
                    }

                    WriteAny(writer, decimalPropertyDefinition.DefaultValue.Extensions);
                    writer.WriteEndElement();
                }

                #endregion Default Values.

                #region MinValue & MaxValue.

                // Each limit is written only when set, and maxValue is always emitted before
                // minValue. That order is what appears in the output.
                if (decimalPropertyDefinition.MaxValue != null)
                {
                    // The explicit decimal cast unwraps the value that the null test above has
                    // already checked.
                    writer.WriteElementString(localPrefix, CmisConstants.Elements.MaxValue, localNamespace, XmlConvert.ToString((decimal)decimalPropertyDefinition.MaxValue));
                }

                if (decimalPropertyDefinition.MinValue != null)
                {
                    writer.WriteElementString(localPrefix, CmisConstants.Elements.MinValue, localNamespace, XmlConvert.ToString((decimal)decimalPropertyDefinition.MinValue));
                }
                #endregion MinValue & MaxValue.

                #region Precision.

                // Precision is written unconditionally as the bit width "32" or "64". Any other
                // value throws after the earlier children have already been written.
                switch (decimalPropertyDefinition.Precision)
                {
                    case DecimalPrecision.Bit32:
                        writer.WriteElementString(localPrefix, CmisConstants.Elements.Precision, localNamespace, "32");
                        break;

                    case DecimalPrecision.Bit64:
                        writer.WriteElementString(localPrefix, CmisConstants.Elements.Precision, localNamespace, "64");
                        break;

                    default:
                        throw new System.InvalidOperationException(string.Format(CmisSerializerExceptionMessages.Value0OfElementOfType1CannotBeSerialized, decimalPropertyDefinition.Precision, typeof(DecimalPrecision)));
                }
                #endregion Precision.

                #region Property Choices.

                if (decimalPropertyDefinition.Choices != null)
                {
                    foreach (var choice in decimalPropertyDefinition.Choices)
                    {
                        WritePropetryChoice(writer, choice);
                    }
                }

                #endregion Property Choices.

                WriteAny(writer, decimalPropertyDefinition.Extensions);
                writer.WriteEndElement();
            }
            else if (idPropertyDefinition != null)
            {
                // Id definitions carry defaults, choices and extensions, with no limit elements.
                writer.WriteStartElement(localPrefix, CmisConstants.Elements.PropertyIdDefinition, localNamespace);
                WriteCmisPropertyDefinitionType(writer, idPropertyDefinition, localPrefix, localNamespace);

                #region Default Values.

                if (idPropertyDefinition.DefaultValue != null && idPropertyDefinition.DefaultValue.Any())
                {
                    writer.WriteStartElement(localPrefix, CmisConstants.Elements.DefaultValue, localNamespace);
                    WritePropertyAtributes(writer, propertyData);

                    foreach (var valueItem in idPropertyDefinition.DefaultValue)
                    {
                        // Id defaults are written as the strings they hold. WriteElementString
                        // escapes characters such as < and &, and a null or empty item gives an
                        // empty value element.
                        writer.WriteElementString(localPrefix, CmisConstants.Elements.Value, localNamespace, valueItem);
                    }

                    WriteAny(writer, idPropertyDefinition.DefaultValue.Extensions);
                    writer.WriteEndElement();
                }

                #endregion Default Values.

                #region Property Choices.

                if (idPropertyDefinition.Choices != null)
                {
                    foreach (var choice in idPropertyDefinition.Choices)
                    {
                        WritePropetryChoice(writer, choice);
                    }
                }

                #endregion Property Choices.

                WriteAny(writer, idPropertyDefinition.Extensions);
                writer.WriteEndElement();
            }
            else if (integerPropertyDefinition != null)
            {
                // Integer definitions mirror the decimal branch's optional limits but have no
                // precision element.
                writer.WriteStartElement(localPrefix, CmisConstants.Elements.PropertyIntegerDefinition, localNamespace);
                WriteCmisPropertyDefinitionType(writer, integerPropertyDefinition, localPrefix, localNamespace);

                #region Default Values.

                if (integerPropertyDefinition.DefaultValue != null && integerPropertyDefinition.DefaultValue.Any())
                {
                    writer.WriteStartElement(localPrefix, CmisConstants.Elements.DefaultValue, localNamespace);
                    WritePropertyAtributes(writer, propertyData);

                    foreach (var valueItem in integerPropertyDefinition.DefaultValue)
                    {
                        // Invariant culture keeps the text independent of the current culture's
                        // number format, so -1500 is always written "-1500".
                        writer.WriteElementString(localPrefix, CmisConstants.Elements.Value, localNamespace, valueItem.ToString(CultureInfo.InvariantCulture));
                    }

                    WriteAny(writer, integerPropertyDefinition.DefaultValue.Extensions);
                    writer.WriteEndElement();
                }

                #endregion Default Values.

                #region MinValue & MaxValue.

                if (integerPropertyDefinition.MaxValue != null)
                {
                    // The null check guards the .Value access. As with decimals, max is written
                    // before min.
                    writer.WriteElementString(localPrefix, CmisConstants.Elements.MaxValue, localNamespace, integerPropertyDefinition.MaxValue.Value.ToString(CultureInfo.InvariantCulture));
                }

                if (integerPropertyDefinition.MinValue != null)
                {
                    writer.WriteElementString(localPrefix, CmisConstants.Elements.MinValue, localNamespace, integerPropertyDefinition.MinValue.Value.ToString(CultureInfo.InvariantCulture));
                }

                #endregion MinValue & MaxValue.

                #region Property Choices.

                if (integerPropertyDefinition.Choices != null)
                {
                    foreach (var choice in integerPropertyDefinition.Choices)
                    {
                        WritePropetryChoice(writer, choice);
                    }
                }

                #endregion Property Choices.

                WriteAny(writer, integerPropertyDefinition.Extensions);
                writer.WriteEndElement();
            }
            else if (htmlPropertyDefinition != null)
            {
                // Html definitions carry only defaults, choices and extensions, with no length or
                // range element in this branch.
                writer.WriteStartElement(localPrefix, CmisConstants.Elements.PropertyHtmlDefinition, localNamespace);
                WriteCmisPropertyDefinitionType(writer, htmlPropertyDefinition, localPrefix, localNamespace);

                #region Default Values.

                if (htmlPropertyDefinition.DefaultValue != null && htmlPropertyDefinition.DefaultValue.Any())
                {
                    writer.WriteStartElement(localPrefix, CmisConstants.Elements.DefaultValue, localNamespace);
                    WritePropertyAtributes(writer, propertyData);

                    foreach (var valueItem in htmlPropertyDefinition.DefaultValue)
                    {
                        // Html text is passed as a plain string, so markup in a default is escaped
                        // by the writer rather than embedded as XML.
                        writer.WriteElementString(localPrefix, CmisConstants.Elements.Value, localNamespace, valueItem);
                    }

                    WriteAny(writer, htmlPropertyDefinition.DefaultValue.Extensions);
                    writer.WriteEndElement();
                }

                #endregion Default Values.

                #region Property Choices.

                if (htmlPropertyDefinition.Choices != null)
                {
                    foreach (var choice in htmlPropertyDefinition.Choices)
                    {
                        WritePropetryChoice(writer, choice);
                    }
                }

                #endregion Property Choices.

                WriteAny(writer, htmlPropertyDefinition.Extensions);
                writer.WriteEndElement();
            }
            else if (stringPropertyDefinition != null)
            {
                // String definitions add an optional maxLength between the defaults and the
                // choices.
                writer.WriteStartElement(localPrefix, CmisConstants.Elements.PropertyStringDefinition, localNamespace);
                WriteCmisPropertyDefinitionType(writer, stringPropertyDefinition, localPrefix, localNamespace);

                #region Default Values.

                if (stringPropertyDefinition.DefaultValue != null && stringPropertyDefinition.DefaultValue.Any())
                {
                    writer.WriteStartElement(localPrefix, CmisConstants.Elements.DefaultValue, localNamespace);
                    WritePropertyAtributes(writer, propertyData);

                    foreach (var valueItem in stringPropertyDefinition.DefaultValue)
                    {
                        writer.WriteElementString(localPrefix, CmisConstants.Elements.Value, localNamespace, valueItem);
                    }

                    WriteAny(writer, stringPropertyDefinition.DefaultValue.Extensions);
                    writer.WriteEndElement();
                }

                #endregion Default Values.

                #region MaxLength.

                if (stringPropertyDefinition.MaxLength != null)
                {
                    // The length is written with invariant culture. When MaxLength is unset, the
                    // element is omitted rather than written empty.
                    writer.WriteElementString(localPrefix, CmisConstants.Elements.MaxLength, localNamespace, stringPropertyDefinition.MaxLength.Value.ToString(CultureInfo.InvariantCulture));
                }

                #endregion MaxLength.

                #region Property Choices.

                if (stringPropertyDefinition.Choices != null)
                {
                    foreach (var choice in stringPropertyDefinition.Choices)
                    {
                        WritePropetryChoice(writer, choice);
                    }
                }

                #endregion Property Choices.

                WriteAny(writer, stringPropertyDefinition.Extensions);
                writer.WriteEndElement();
            }
            else if (uriPropertyDefinition != null)
            {
                // Uri definitions carry defaults, choices and extensions only.
                writer.WriteStartElement(localPrefix, CmisConstants.Elements.PropertyUriDefinition, localNamespace);
                WriteCmisPropertyDefinitionType(writer, uriPropertyDefinition, localPrefix, localNamespace);

                #region Default Values.

                if (uriPropertyDefinition.DefaultValue != null && uriPropertyDefinition.DefaultValue.Any())
                {
                    writer.WriteStartElement(localPrefix, CmisConstants.Elements.DefaultValue, localNamespace);
                    WritePropertyAtributes(writer, propertyData);

                    foreach (var valueItem in uriPropertyDefinition.DefaultValue)
                    {
                        // A null Uri item becomes a null string, which WriteElementString writes
                        // as an empty value element. Any other item uses the Uri's ToString text.
                        writer.WriteElementString(localPrefix, CmisConstants.Elements.Value, localNamespace, (valueItem == null ? null : valueItem.ToString()));
                    }

                    WriteAny(writer, uriPropertyDefinition.DefaultValue.Extensions);
                    writer.WriteEndElement();
                }

                #endregion Default Values.

                #region Property Choices.

                if (uriPropertyDefinition.Choices != null)
                {
                    foreach (var choice in uriPropertyDefinition.Choices)
                    {
                        WritePropetryChoice(writer, choice);
                    }
                }

                #endregion Property Choices.

                WriteAny(writer, uriPropertyDefinition.Extensions);
                writer.WriteEndElement();
            }
            else
            {
                // Reached only when none of the eight casts succeeded. The message combines the
                // fixed argument name with the runtime class name of the definition.
                throw new System.InvalidOperationException(
                    string.Format(CmisSerializerExceptionMessages.Element0OfType1CannotBeSerialized, 
                        "propertyData", 
                        propertyData.GetType().Name));
            }
        }

        /// <summary>
        /// Writes a query request with the fixed message prefix and namespace; the method takes no
        /// prefix arguments. RepositoryId and Statement are always written, and the remaining
        /// fields follow only when set, in a fixed order.
        /// </summary>
        protected virtual void WriteQuery(XmlWriter writer, Solmeren.Cmis.Abstractions.Bindings.Messaging.QueryRequest data)
        {
            if (writer == null)
            {
                throw new ArgumentNullException(nameof(writer));
            }
            if (data == null)
            {
                throw new ArgumentNullException(nameof(data));
            }

            writer.WriteStartElement(CmisConstants.PrefixMess, CmisConstants.Elements.Query, CmisConstants.CmisMessageNamespace);

            // Both mandatory elements are written unconditionally, so a null Statement yields an
            // empty statement element rather than an omitted one.
            writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.RepositoryId, CmisConstants.CmisMessageNamespace, (string)data.RepositoryId);
            writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.Statement, CmisConstants.CmisMessageNamespace, data.Statement);

            // Each optional field is tested for null and only then unwrapped with .Value. An unset
            // flag leaves its element out entirely instead of writing "false".
            if (data.SearchAllVersions != null)
            {
                writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.SearchAllVersions, CmisConstants.CmisMessageNamespace, XmlConvert.ToString(data.SearchAllVersions.Value));
            }
            if (data.IncludeAllowableActions != null)
            {
                writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.IncludeAllowableActions, CmisConstants.CmisMessageNamespace, XmlConvert.ToString(data.IncludeAllowableActions.Value));
            }
            if (data.IncludeRelationships != null)
            {
                // The relationship option goes through the shared enum writer with the message
                // prefix and namespace. An undefined value throws there after the earlier children
                // are written.
                WriteRelationshipQueryTypeEnum(writer, data.IncludeRelationships.Value, CmisConstants.PrefixMess, CmisConstants.Elements.IncludeRelationships, CmisConstants.CmisMessageNamespace);
            }
            if (data.RenditionFilter != null)
            {
                writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.RenditionFilter, CmisConstants.CmisMessageNamespace, data.RenditionFilter);
            }
            if (data.MaxItems != null)
            {
                // Paging values use invariant culture, so MaxItems 100 and SkipCount 200 are
                // written as "100" and "200".
                writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.MaxItems, CmisConstants.CmisMessageNamespace, data.MaxItems.Value.ToString(CultureInfo.InvariantCulture));
            }
            if (data.SkipCount != null)
            {
                writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.SkipCount, CmisConstants.CmisMessageNamespace, data.SkipCount.Value.ToString(CultureInfo.InvariantCulture));
            }
           

            // Extensions are written after every field and just before the query element closes.
            WriteExtension(writer, data.Extensions, CmisConstants.PrefixMess, CmisConstants.CmisMessageNamespace, true);

            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes a query response: an outer element, an objects element, one entry per non-null
        /// result, then the paging fields and extensions.
        /// </summary>
        protected virtual void WriteQueryResponse(XmlWriter writer, Solmeren.Cmis.Abstractions.Bindings.Messaging.QueryResponse data)
        {
            if (writer == null)
            {
                throw new ArgumentNullException(nameof(writer));
            }
            if (data == null)
            {
                throw new ArgumentNullException(nameof(data));
            }

            writer.WriteStartElement(CmisConstants.PrefixMess,
                CmisConstants.Elements.QueryResponse,
                CmisConstants.CmisMessageNamespace);

            // This objects element stays open until the second-to-last call. Everything written
            // below it, including hasMoreItems, numItems and the extensions, therefore ends up
            // nested inside it.
            writer.WriteStartElement(CmisConstants.PrefixMess, 
                CmisConstants.Elements.Objects,
                CmisConstants.CmisMessageNamespace);

            // Null entries are filtered out, so three results with one null produce two entries.
            // Each entry is handed to WriteObjectInfo with the Objects element name and the
            // message prefix and namespace.
            foreach (var queryResult in data.Where((o) => o != null))
            {
                WriteObjectInfo(writer, queryResult, CmisConstants.Elements.Objects, CmisConstants.PrefixMess, CmisConstants.CmisMessageNamespace);
            }
            // HasMoreItems is written on every response, even one with no results, as lowercase
            // "true" or "false".
            writer.WriteElementString(
                    CmisConstants.PrefixMess,
                    CmisConstants.Elements.HasMoreItems,
                    CmisConstants.CmisMessageNamespace,
                    XmlConvert.ToString(data.HasMoreItems));
            // NumItems is optional and written only when present, using invariant culture.
            if (data.NumItems != null)
            {
                writer.WriteElementString(
                    CmisConstants.PrefixMess,
                    CmisConstants.Elements.NumItems,
                    CmisConstants.CmisMessageNamespace,
                    data.NumItems.Value.ToString(CultureInfo.InvariantCulture));
            }

            WriteAny(writer, data.Extensions);

            // The first end call closes the objects element and the second closes the outer
            // response element. Removing either leaves the document unbalanced.
            writer.WriteEndElement();
            writer.WriteEndElement();
        }

        /// <summary>
        /// Unlike the other enum writers, this one takes no prefix or namespace. The element always
        /// uses the message prefix and namespace, with the caller's localName.
        /// </summary>
        protected virtual void WriteRelationshipDirectionEnum(XmlWriter writer, RelationshipDirection relationshipDirection, string localName)
        {
            if (writer == null)
            {
                throw new ArgumentNullException(nameof(writer));
            }
            // Only localName is null-checked, because it is the one string argument here.
            // Undefined enum values are handled by the default case instead.
            if (localName == null)
            {
                throw new ArgumentNullException(nameof(localName));
            }
            switch (relationshipDirection)
            {
                case RelationshipDirection.Either:
                    // Either is written as "either", while IncludeRelationships.Both is written as
                    // "both".
                    writer.WriteElementString(CmisConstants.PrefixMess, localName, CmisConstants.CmisMessageNamespace, "either");
                    break;

                case RelationshipDirection.Source:
                    writer.WriteElementString(CmisConstants.PrefixMess, localName, CmisConstants.CmisMessageNamespace, "source");
                    break;

                case RelationshipDirection.Target:
                    writer.WriteElementString(CmisConstants.PrefixMess, localName, CmisConstants.CmisMessageNamespace, "target");
                    break;

                default:
                    // A value outside Either, Source and Target, such as an integer cast to the
                    // enum, throws with the value and the enum type in the message, and nothing is
                    // written.
                    throw new System.InvalidOperationException(string.Format(CmisSerializerExceptionMessages.Value0OfElementOfType1CannotBeSerialized, relationshipDirection, typeof(RelationshipDirection)));
            }
        }

        /// <summary>
        /// Maps an UnfileObject value to its lowercase token inside an element named by the caller.
        /// DeleteSingleFiled, for instance, becomes "deletesinglefiled" with no separator.
        /// </summary>
        protected virtual void WriteUnfileObjectEnum(XmlWriter writer, UnfileObject unfileObject, string localPrefix, string localName, string localNamespace)
        {
            if (writer == null)
            {
                throw new ArgumentNullException(nameof(writer));
            }
            // Prefix and namespace are passed straight to the writer without checks. Only the
            // element name is required here.
            if (localName == null)
            {
                throw new ArgumentNullException(nameof(localName));
            }
            switch (unfileObject)
            {
                case UnfileObject.Delete:
                    writer.WriteElementString(localPrefix, localName, localNamespace, "delete");
                    break;

                case UnfileObject.DeleteSingleFiled:
                    writer.WriteElementString(localPrefix, localName, localNamespace, "deletesinglefiled");
                    break;

                case UnfileObject.Unfile:
                    writer.WriteElementString(localPrefix, localName, localNamespace, "unfile");
                    break;

                default:
                    // Any undefined value throws before WriteElementString runs, so no partial
                    // element is left behind.
                    throw new System.InvalidOperationException(string.Format(CmisSerializerExceptionMessages.Value0OfElementOfType1CannotBeSerialized, unfileObject, typeof(UnfileObject)));
            }
        }

        /// <summary>
        /// The text for Both is "both", unlike RelationshipDirection, whose Either writes "either".
        /// Undefined values throw before anything is written.
        /// </summary>
        protected virtual void WriteRelationshipQueryTypeEnum(XmlWriter writer, IncludeRelationships includeRelationships, string localPrefix, string localName, string localNamespace)
        {
            if (writer == null)
            {
                throw new ArgumentNullException(nameof(writer));
            }
            if (localName == null)
            {
                throw new ArgumentNullException(nameof(localName));
            }
            // Prefix and namespace come from the caller, so WriteQuery's message-namespace values
            // pass straight through to the written element.
            switch (includeRelationships)
            {
                case IncludeRelationships.Both:
                    writer.WriteElementString(localPrefix, localName, localNamespace, "both");
                    break;

                case IncludeRelationships.None:
                    writer.WriteElementString(localPrefix, localName, localNamespace, "none");
                    break;

                case IncludeRelationships.Source:
                    writer.WriteElementString(localPrefix, localName, localNamespace, "source");
                    break;

                case IncludeRelationships.Target:
                    writer.WriteElementString(localPrefix, localName, localNamespace, "target");
                    break;

                default:
                    // Values outside the four cases throw with the value and enum type, and the
                    // writer is not touched.
                    throw new System.InvalidOperationException(string.Format(CmisSerializerExceptionMessages.Value0OfElementOfType1CannotBeSerialized, includeRelationships, typeof(IncludeRelationships)));
            }
        }

        /// <summary>
        /// Maps CapabilityAcl to "discover", "manage" or "none" inside the caller's element.
        /// localPrefix and localNamespace go to WriteElementString unchecked.
        /// </summary>
        protected virtual void WriteCapabilityAclEnum(XmlWriter writer, CapabilityAcl capabilityAcl, string localPrefix, string localName, string localNamespace)
        {
            if (writer == null)
            {
                throw new ArgumentNullException(nameof(writer));
            }
            if (localName == null)
            {
                throw new ArgumentNullException(nameof(localName));
            }
            switch (capabilityAcl)
            {
                case CapabilityAcl.Discover:
                    writer.WriteElementString(localPrefix, localName, localNamespace, "discover");
                    break;

                case CapabilityAcl.Manage:
                    writer.WriteElementString(localPrefix, localName, localNamespace, "manage");
                    break;

                case CapabilityAcl.None:
                    writer.WriteElementString(localPrefix, localName, localNamespace, "none");
                    break;

                default:
                    throw new System.InvalidOperationException(string.Format(CmisSerializerExceptionMessages.Value0OfElementOfType1CannotBeSerialized, capabilityAcl, typeof(CapabilityAcl)));
            }
        }

        /// <summary>
        /// Follows the same pattern for CapabilityContentStreamUpdates, with three known values
        /// mapped to fixed lowercase tokens.
        /// </summary>
        protected virtual void WriteCapabilityContentStreamUpdatabilityEnum(
            XmlWriter writer, 
            CapabilityContentStreamUpdates capabilityContentStreamUpdatability, 
            string localPrefix, 
            string localName, 
            string localNamespace)
        {
            if (writer == null)
            {
                throw new ArgumentNullException(nameof(writer));
            }
            if (localName == null)
            {
                throw new ArgumentNullException(nameof(localName));
            }
            switch (capabilityContentStreamUpdatability)
            {
                case CapabilityContentStreamUpdates.Anytime:
                    writer.WriteElementString(localPrefix, localName, localNamespace, "anytime");
                    break;

                case CapabilityContentStreamUpdates.None:
                    writer.WriteElementString(localPrefix, localName, localNamespace, "none");
                    break;

                // PwcOnly is written all in lowercase as "pwconly".
                case CapabilityContentStreamUpdates.PwcOnly:
                    writer.WriteElementString(localPrefix, localName, localNamespace, "pwconly");
                    break;

                default:
                    // The default case rejects any value not listed, for example one produced by
                    // casting an integer, instead of writing an unknown token.
                    throw new System.InvalidOperationException(string.Format(CmisSerializerExceptionMessages.Value0OfElementOfType1CannotBeSerialized, capabilityContentStreamUpdatability, typeof(CapabilityContentStreamUpdates)));
            }
        }
    }
}
