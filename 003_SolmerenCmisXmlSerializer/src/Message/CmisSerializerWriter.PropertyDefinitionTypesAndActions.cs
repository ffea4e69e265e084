/*
 * Writes CMIS type and property metadata into an XmlWriter: property-definition fields,
 * allowable-action flags and keys, enumeration values mapped to fixed lowercase strings, xsi:type
 * attributes and nested choice lists. Each protected virtual helper writes into whatever element
 * is currently open on the writer; only WriteAllowableActions and WritePropetryChoice open and
 * close a wrapper element of their own. The enum helpers share one rule: a value with no matching
 * case throws InvalidOperationException, with a message formatted from
 * CmisSerializerExceptionMessages, and any output written before the throw stays in the writer.
 * Callers pass the prefix and namespace for definition elements, while action, key and base-type
 * elements always go into the core prefix and namespace.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Solmeren.Cmis.Abstractions;

namespace Solmeren.Cmis.XmlSerializer.Message
{
    public partial class CmisSerializerWriter : ICmisXmlWriter
    {
        /// <summary>
        /// Writes the shared fields of a property definition as a flat run of child elements in the
        /// caller's prefix and namespace. The order is id, localName, the four optional text
        /// fields, the three enum fields, then five booleans. It opens no wrapper, so the caller
        /// must already have the definition element open and must close it afterwards.
        /// </summary>
        protected virtual void WriteCmisPropertyDefinitionType(XmlWriter writer, IPropertyDefinition data,
            string localPrefix, String localNamespace)
        {
            if (writer == null) throw new ArgumentNullException("writer");
            if (data == null) throw new ArgumentNullException("data");

            // Id and LocalName are written even when null; WriteElementString then produces an
            // empty element instead of skipping it, unlike the four optional fields that follow.
            writer.WriteElementString(localPrefix, CmisConstants.Elements.Id, localNamespace, data.Id);
            writer.WriteElementString(localPrefix, CmisConstants.Elements.LocalName, localNamespace, data.LocalName);
            // Only null skips these optional fields. An empty string still produces an empty
            // element, whereas WritePropertyAtributes drops empty values as well.
            if (data.LocalNamespace != null)
            {
                writer.WriteElementString(localPrefix, CmisConstants.Elements.LocalNamespace, localNamespace, data.LocalNamespace);
            }
            if (data.DisplayName != null)
            {
                writer.WriteElementString(localPrefix, CmisConstants.Elements.DisplayName, localNamespace, data.DisplayName);
            }
            if (data.QueryName != null)
            {
                writer.WriteElementString(localPrefix, CmisConstants.Elements.QueryName, localNamespace, data.QueryName);
            }
            if (data.Description != null)
            {
                writer.WriteElementString(localPrefix, CmisConstants.Elements.Description, localNamespace, data.Description);
            }
            // These enum helpers throw on an unmapped value. By then id through description are
            // already in the writer, so a failure leaves a partly written definition behind.
            WritePropertyTypeEnum(writer, data.PropertyType, localPrefix, CmisConstants.Elements.PropertyType, localNamespace);
            WritePropertyCardinalityEnum(writer, data.Cardinality, localPrefix, CmisConstants.Elements.Cardinality, localNamespace);
            WritePropertyUpdatabilityEnum(writer, data.Updatability, localPrefix, CmisConstants.Elements.Updatability, localNamespace);
            // XmlConvert.ToString(bool) gives lowercase "true" or "false", the xsd:boolean form,
            // rather than the "True"/"False" that bool.ToString would produce.
            writer.WriteElementString(localPrefix, CmisConstants.Elements.Inherited, localNamespace,
                XmlConvert.ToString(data.IsInherited));
            writer.WriteElementString(localPrefix, CmisConstants.Elements.Required, localNamespace,
                XmlConvert.ToString(data.IsRequired));
            writer.WriteElementString(localPrefix, CmisConstants.Elements.Queryable, localNamespace,
                XmlConvert.ToString(data.IsQueryable));
            writer.WriteElementString(localPrefix, CmisConstants.Elements.Orderable, localNamespace,
                XmlConvert.ToString(data.IsOrderable));
            writer.WriteElementString(localPrefix, CmisConstants.Elements.OpenChoice, localNamespace,
                XmlConvert.ToString(data.IsOpenChoice));
        }

        /// <summary>
        /// Writes the allowable-actions wrapper in the caller's prefix and namespace, then one
        /// core-namespace child per recognised action in data, then any extension content, then
        /// closes the wrapper. Output order follows the fixed order of the checks below, not the
        /// order of data. A string in data that matches none of the constants produces no element.
        /// </summary>
        protected virtual void WriteAllowableActions(XmlWriter writer, IAllowableActions data, string localPrefix, string localNamespace)
        {
            if (writer == null) throw new ArgumentNullException("writer");
            if (data == null) throw new ArgumentNullException("data");

            writer.WriteStartElement(localPrefix, CmisConstants.Elements.AllowableActions, localNamespace);
            // Action elements always use the core prefix. When the wrapper uses any other prefix,
            // the core prefix is declared on the wrapper so its children can bind to it; when
            // localPrefix already equals PrefixCore, no extra declaration is written.
            if (!string.Equals(localPrefix, CmisConstants.PrefixCore, StringComparison.Ordinal))
            {
                writer.WriteAttributeString("xmlns", CmisConstants.PrefixCore, null, CmisConstants.CmisCoreNamespace);
            }
            // Ordinal copy of data: duplicates collapse, so an action listed twice is written
            // once, and matching is case-sensitive, so a differently cased action name matches
            // nothing.
            var remainingActions = new HashSet<string>(data, StringComparer.Ordinal);
            // Writes a core-namespace element named after the action, with the text "true" from
            // XmlConvert, then removes that action from the set.
            Action<string, bool> writeAction = (action, isAllowed) =>
                                               {
                                                   writer.WriteElementString(CmisConstants.PrefixCore, action, CmisConstants.CmisCoreNamespace, XmlConvert.ToString(true));
                                                   remainingActions.Remove(action);
                                               };
            // Each check tests membership before writing, so only actions present in data appear.
            // The element name is the constant's value itself, so that value must be a valid XML
            // local name.
            if (remainingActions.Contains(Solmeren.Cmis.Abstractions.Constants.CmisAllowableActions.CanDeleteObject))
                writeAction(Solmeren.Cmis.Abstractions.Constants.CmisAllowableActions.CanDeleteObject, true);
            if (remainingActions.Contains(Solmeren.Cmis.Abstractions.Constants.CmisAllowableActions.CanUpdateProperties))
                writeAction(Solmeren.Cmis.Abstractions.Constants.CmisAllowableActions.CanUpdateProperties, true);

            // The checks run in sequence with no early exit. An empty data set passes every check
            // without writing, which leaves only extensions inside the wrapper.
            if (remainingActions.Contains(Solmeren.Cmis.Abstractions.Constants.CmisAllowableActions.CanGetFolderTree))
                writeAction(Solmeren.Cmis.Abstractions.Constants.CmisAllowableActions.CanGetFolderTree, true);


            if (remainingActions.Contains(Solmeren.Cmis.Abstractions.Constants.CmisAllowableActions.CanGetProperties))
                writeAction(Solmeren.Cmis.Abstractions.Constants.CmisAllowableActions.CanGetProperties, true);


            if (remainingActions.Contains(Solmeren.Cmis.Abstractions.Constants.CmisAllowableActions.CanGetObjectRelationships))
                writeAction(Solmeren.Cmis.Abstractions.Constants.CmisAllowableActions.CanGetObjectRelationships, true);


            if (remainingActions.Contains(Solmeren.Cmis.Abstractions.Constants.CmisAllowableActions.CanGetObjectParents))
                writeAction(Solmeren.Cmis.Abstractions.Constants.CmisAllowableActions.CanGetObjectParents, true);


            if (remainingActions.Contains(Solmeren.Cmis.Abstractions.Constants.CmisAllowableActions.CanGetFolderParent))
                writeAction(Solmeren.Cmis.Abstractions.Constants.CmisAllowableActions.CanGetFolderParent, true);


            if (remainingActions.Contains(Solmeren.Cmis.Abstractions.Constants.CmisAllowableActions.CanGetDescendants))
                writeAction(Solmeren.Cmis.Abstractions.Constants.CmisAllowableActions.CanGetDescendants, true);


            // Actions are matched by the exact constant string only, so this check and the others
            // are independent; one present action does not affect whether any other is written.
            if (remainingActions.Contains(Solmeren.Cmis.Abstractions.Constants.CmisAllowableActions.CanMoveObject))
                writeAction(Solmeren.Cmis.Abstractions.Constants.CmisAllowableActions.CanMoveObject, true);


            if (remainingActions.Contains(Solmeren.Cmis.Abstractions.Constants.CmisAllowableActions.CanDeleteContentStream))
                writeAction(Solmeren.Cmis.Abstractions.Constants.CmisAllowableActions.CanDeleteContentStream, true);


            if (remainingActions.Contains(Solmeren.Cmis.Abstractions.Constants.CmisAllowableActions.CanCheckOut))
                writeAction(Solmeren.Cmis.Abstractions.Constants.CmisAllowableActions.CanCheckOut, true);


            if (remainingActions.Contains(Solmeren.Cmis.Abstractions.Constants.CmisAllowableActions.CanCancelCheckOut))
                writeAction(Solmeren.Cmis.Abstractions.Constants.CmisAllowableActions.CanCancelCheckOut, true);


            if (remainingActions.Contains(Solmeren.Cmis.Abstractions.Constants.CmisAllowableActions.CanCheckIn))
                writeAction(Solmeren.Cmis.Abstractions.Constants.CmisAllowableActions.CanCheckIn, true);


            if (remainingActions.Contains(Solmeren.Cmis.Abstractions.Constants.CmisAllowableActions.CanSetContentStream))
                writeAction(Solmeren.Cmis.Abstractions.Constants.CmisAllowableActions.CanSetContentStream, true);


            if (remainingActions.Contains(Solmeren.Cmis.Abstractions.Constants.CmisAllowableActions.CanGetAllVersions))
                writeAction(Solmeren.Cmis.Abstractions.Constants.CmisAllowableActions.CanGetAllVersions, true);


            if (remainingActions.Contains(Solmeren.Cmis.Abstractions.Constants.CmisAllowableActions.CanAddObjectToFolder))
                writeAction(Solmeren.Cmis.Abstractions.Constants.CmisAllowableActions.CanAddObjectToFolder, true);


            if (remainingActions.Contains(Solmeren.Cmis.Abstractions.Constants.CmisAllowableActions.CanRemoveObjectFromFolder))
                writeAction(Solmeren.Cmis.Abstractions.Constants.CmisAllowableActions.CanRemoveObjectFromFolder, true);


            if (remainingActions.Contains(Solmeren.Cmis.Abstractions.Constants.CmisAllowableActions.CanGetContentStream))
                writeAction(Solmeren.Cmis.Abstractions.Constants.CmisAllowableActions.CanGetContentStream, true);


            if (remainingActions.Contains(Solmeren.Cmis.Abstractions.Constants.CmisAllowableActions.CanApplyPolicy))
                writeAction(Solmeren.Cmis.Abstractions.Constants.CmisAllowableActions.CanApplyPolicy, true);


            if (remainingActions.Contains(Solmeren.Cmis.Abstractions.Constants.CmisAllowableActions.CanGetAppliedPolicies))
                writeAction(Solmeren.Cmis.Abstractions.Constants.CmisAllowableActions.CanGetAppliedPolicies, true);


            if (remainingActions.Contains(Solmeren.Cmis.Abstractions.Constants.CmisAllowableActions.CanRemovePolicy))
                writeAction(Solmeren.Cmis.Abstractions.Constants.CmisAllowableActions.CanRemovePolicy, true);

            // CanGetChildren is checked after the policy actions, so in the output it follows
            // canRemovePolicy and comes before the create actions.
            if (remainingActions.Contains(Solmeren.Cmis.Abstractions.Constants.CmisAllowableActions.CanGetChildren))
                writeAction(Solmeren.Cmis.Abstractions.Constants.CmisAllowableActions.CanGetChildren, true);


            if (remainingActions.Contains(Solmeren.Cmis.Abstractions.Constants.CmisAllowableActions.CanCreateDocument))
                writeAction(Solmeren.Cmis.Abstractions.Constants.CmisAllowableActions.CanCreateDocument, true);


            if (remainingActions.Contains(Solmeren.Cmis.Abstractions.Constants.CmisAllowableActions.CanCreateFolder))
                writeAction(Solmeren.Cmis.Abstractions.Constants.CmisAllowableActions.CanCreateFolder, true);


            if (remainingActions.Contains(Solmeren.Cmis.Abstractions.Constants.CmisAllowableActions.CanCreateRelationship))
                writeAction(Solmeren.Cmis.Abstractions.Constants.CmisAllowableActions.CanCreateRelationship, true);


            if (remainingActions.Contains(Solmeren.Cmis.Abstractions.Constants.CmisAllowableActions.CanCreateItem))
                writeAction(Solmeren.Cmis.Abstractions.Constants.CmisAllowableActions.CanCreateItem, true);


            if (remainingActions.Contains(Solmeren.Cmis.Abstractions.Constants.CmisAllowableActions.CanDeleteTree))
                writeAction(Solmeren.Cmis.Abstractions.Constants.CmisAllowableActions.CanDeleteTree, true);


            if (remainingActions.Contains(Solmeren.Cmis.Abstractions.Constants.CmisAllowableActions.CanGetRenditions))
                writeAction(Solmeren.Cmis.Abstractions.Constants.CmisAllowableActions.CanGetRenditions, true);


            // The two ACL actions are the last flags checked, so when present they come directly
            // before any extension elements.
            if (remainingActions.Contains(Solmeren.Cmis.Abstractions.Constants.CmisAllowableActions.CanGetACL))
                writeAction(Solmeren.Cmis.Abstractions.Constants.CmisAllowableActions.CanGetACL, true);


            if (remainingActions.Contains(Solmeren.Cmis.Abstractions.Constants.CmisAllowableActions.CanApplyACL))
                writeAction(Solmeren.Cmis.Abstractions.Constants.CmisAllowableActions.CanApplyACL, true);


            // Extension content is written inside the wrapper after every action element. It must
            // come before WriteEndElement, or it would land outside the allowable-actions element.
            WriteAny(writer, data.Extensions);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Maps Cardinality to its lowercase text: Single becomes "single" and Multi becomes
        /// "multi". localPrefix and localNamespace go straight to the writer and are not checked
        /// here; only writer and localName are null-checked.
        /// </summary>
        protected virtual void WritePropertyCardinalityEnum(XmlWriter writer, Cardinality data, string localPrefix,
            string localName, string localNamespace)
        {
            if (writer == null) throw new ArgumentNullException("writer");
            if (localName == null) throw new ArgumentNullException("localName");

            switch (data)
            {
                case Cardinality.Single:
                    writer.WriteElementString(localPrefix, localName, localNamespace, "single");
                    return;

                case Cardinality.Multi:
                    writer.WriteElementString(localPrefix, localName, localNamespace, "multi");
                    return;

                // Any other value, for example an integer cast to Cardinality outside the declared
                // members, throws. The message is formatted with the offending value and the enum
                // type.
                default:
                    throw new InvalidOperationException(
                        string.Format(CmisSerializerExceptionMessages.Value0OfElementOfType1CannotBeSerialized, data,
                            typeof (Cardinality)));
            }
        }

        /// <summary>
        /// Maps Updatability to single lowercase words with no separator: WhenCheckedOut becomes
        /// "whencheckedout" and OnCreate becomes "oncreate". Only these four values have a case.
        /// </summary>
        protected virtual void WritePropertyUpdatabilityEnum(XmlWriter writer, Updatability data, string localPrefix,
            string localName, string localNamespace)
        {
            if (writer == null) throw new ArgumentNullException("writer");
            if (localName == null) throw new ArgumentNullException("localName");

            switch (data)
            {
                case Updatability.ReadOnly:
                    writer.WriteElementString(localPrefix, localName, localNamespace, "readonly");
                    return;

                case Updatability.ReadWrite:
                    writer.WriteElementString(localPrefix, localName, localNamespace, "readwrite");
                    return;

                case Updatability.WhenCheckedOut:
                    writer.WriteElementString(localPrefix, localName, localNamespace, "whencheckedout");
                    return;

                case Updatability.OnCreate:
                    writer.WriteElementString(localPrefix, localName, localNamespace, "oncreate");
                    return;

                // Unmapped values throw before anything is written for this element.
                default:
                    throw new InvalidOperationException(
                        string.Format(CmisSerializerExceptionMessages.Value0OfElementOfType1CannotBeSerialized, data,
                            typeof (Updatability)));
            }
        }

        /// <summary>
        /// Maps each of the eight PropertyType cases to its lowercase name; DateTime, for instance,
        /// becomes "datetime" with no separator or capital.
        /// </summary>
        protected virtual void WritePropertyTypeEnum(XmlWriter writer, PropertyType data, string localPrefix,
            string localName, string localNamespace)
        {
            if (writer == null) throw new ArgumentNullException("writer");
            if (localName == null) throw new ArgumentNullException("localName");

            switch (data)
            {
                case PropertyType.Id:
                    writer.WriteElementString(localPrefix, localName, localNamespace, "id");
                    return;

                case PropertyType.Html:
                    writer.WriteElementString(localPrefix, localName, localNamespace, "html");
                    return;

                case PropertyType.String:
                    writer.WriteElementString(localPrefix, localName, localNamespace, "string");
                    return;

                case PropertyType.Boolean:
                    writer.WriteElementString(localPrefix, localName, localNamespace, "boolean");
                    return;

                case PropertyType.Decimal:
                    writer.WriteElementString(localPrefix, localName, localNamespace, "decimal");
                    return;

                case PropertyType.Integer:
                    writer.WriteElementString(localPrefix, localName, localNamespace, "integer");
                    return;

                case PropertyType.DateTime:
                    writer.WriteElementString(localPrefix, localName, localNamespace, "datetime");
                    return;

                case PropertyType.Uri:
                    writer.WriteElementString(localPrefix, localName, localNamespace, "uri");
                    return;

                // Any PropertyType value outside these eight cases throws with the shared message,
                // formatted with the value and typeof(PropertyType).
                default:
                    throw new InvalidOperationException(
                        string.Format(CmisSerializerExceptionMessages.Value0OfElementOfType1CannotBeSerialized, data,
                            typeof (PropertyType)));
            }
        }

        /// <summary>
        /// Unlike the other enum helpers, this one takes no prefix or namespace: the element always
        /// goes into the core prefix and namespace, and its text carries the "cmis:" prefix, so
        /// CmisFolder becomes "cmis:folder". Only the four listed base types are accepted; any
        /// other value throws.
        /// </summary>
        protected virtual void WriteBaseTypeEnum(XmlWriter writer, BaseTypeId data, string localName)
        {
            if (writer == null) throw new ArgumentNullException("writer");
            if (localName == null) throw new ArgumentNullException("localName");

            switch (data)
            {
                case BaseTypeId.CmisDocument:
                    writer.WriteElementString(CmisConstants.PrefixCore, localName, CmisConstants.CmisCoreNamespace,
                        "cmis:document");
                    return;

                case BaseTypeId.CmisFolder:
                    writer.WriteElementString(CmisConstants.PrefixCore, localName, CmisConstants.CmisCoreNamespace,
                        "cmis:folder");
                    return;
                case BaseTypeId.CmisRelationship:
                    writer.WriteElementString(CmisConstants.PrefixCore, localName, CmisConstants.CmisCoreNamespace,
                        "cmis:relationship");
                    return;

                case BaseTypeId.CmisPolicy:
                    writer.WriteElementString(CmisConstants.PrefixCore, localName, CmisConstants.CmisCoreNamespace,
                        "cmis:policy");
                    return;

                default:
                    throw new InvalidOperationException(
                        string.Format(CmisSerializerExceptionMessages.Value0OfElementOfType1CannotBeSerialized, data,
                            typeof (BaseTypeId)));
            }
        }

        /// <summary>
        /// Adds to the currently open element an xsi:type attribute naming the core-prefixed
        /// definition type for the object's base type, then declares the core prefix so the
        /// prefixed name in that attribute value resolves. Both attributes go on the open element,
        /// so this must run before any child content is written to it.
        /// </summary>
        protected virtual void WriteTypeAttribute(XmlWriter writer, ITypeDefinition objectType)
        {
            if (writer == null) throw new ArgumentNullException("writer");
            if (objectType == null) throw new ArgumentNullException("objectType");

            // Only document, folder and relationship have cases. Any other base type, policy
            // included, reaches the default branch and throws before any attribute is written.
            switch (objectType.BaseTypeId)
            {
                case BaseTypeId.CmisDocument:
                    // The writer binds the xsi prefix to the schema-instance namespace given here.
                    // The core prefix inside the value is plain text the writer does not bind,
                    // which is why an explicit declaration follows the switch.
                    writer.WriteAttributeString("xsi", "type", "http://www.w3.org/2001/XMLSchema-instance",
                        CmisConstants.PrefixCore + ":" + CmisConstants.Elements.CmisTypeDocumentDefinitionType);
                    break;
                case BaseTypeId.CmisFolder:
                    writer.WriteAttributeString("xsi", "type", "http://www.w3.org/2001/XMLSchema-instance",
                        CmisConstants.PrefixCore + ":" + CmisConstants.Elements.CmisTypeFolderDefinitionType);
                    break;
                case BaseTypeId.CmisRelationship:
                    writer.WriteAttributeString("xsi", "type", "http://www.w3.org/2001/XMLSchema-instance",
                        CmisConstants.PrefixCore + ":" + CmisConstants.Elements.CmisTypeRelationshipDefinitionType);
                    break;

                default:
                    throw new InvalidOperationException(
                        string.Format(CmisSerializerExceptionMessages.Value0OfElementOfType1CannotBeSerialized,
                            objectType.BaseTypeId, typeof (BaseTypeId)));
            }
            // Comes after the switch, so a throwing default leaves no stray namespace declaration
            // on the element.
            writer.WriteAttributeString("xmlns", CmisConstants.PrefixCore, null, CmisConstants.CmisCoreNamespace);
        }

        /// <summary>
        /// Writes the identifying attributes of a definition onto the open element, skipping any
        /// null or empty value; the definition Id goes into the PropertyDefinitionId attribute. A
        /// null writer is rejected by the first call to the shared helper.
        /// </summary>
        protected virtual void WritePropertyAtributes(XmlWriter writer, IPropertyDefinition source)
        {
            if (source == null) throw new ArgumentNullException("source");

            WriteAtributeIfValueIsNotNullOrEmpty(writer, CmisConstants.Attributes.PropertyDefinitionId, source.Id);
            WriteAtributeIfValueIsNotNullOrEmpty(writer, CmisConstants.Attributes.LocalName, source.LocalName);
            WriteAtributeIfValueIsNotNullOrEmpty(writer, CmisConstants.Attributes.DisplayName, source.DisplayName);
            WriteAtributeIfValueIsNotNullOrEmpty(writer, CmisConstants.Attributes.QueryName, source.QueryName);
        }

        /// <summary>
        /// Writes the same four attributes for a property instance; the property's Id fills the
        /// same PropertyDefinitionId attribute the definition overload uses.
        /// </summary>
        protected virtual void WritePropertyAtributes(XmlWriter writer, IProperty source)
        {
            if (source == null) throw new ArgumentNullException("source");

            WriteAtributeIfValueIsNotNullOrEmpty(writer, CmisConstants.Attributes.PropertyDefinitionId, source.Id);
            WriteAtributeIfValueIsNotNullOrEmpty(writer, CmisConstants.Attributes.LocalName, source.LocalName);
            WriteAtributeIfValueIsNotNullOrEmpty(writer, CmisConstants.Attributes.DisplayName, source.DisplayName);
            WriteAtributeIfValueIsNotNullOrEmpty(writer, CmisConstants.Attributes.QueryName, source.QueryName);
        }

        /// <summary>
        /// Writes an unprefixed, no-namespace attribute on the open element. Null and empty values
        /// are both skipped, so an empty display name produces no attribute at all. Like any
        /// attribute write, it must come after a start element and before that element's content.
        /// </summary>
        protected virtual void WriteAtributeIfValueIsNotNullOrEmpty(XmlWriter writer, string attributeName, string value)
        {
            if (writer == null) throw new ArgumentNullException("writer");
            if (attributeName == null) throw new ArgumentNullException("attributeName");

            if (!String.IsNullOrEmpty(value))
                writer.WriteAttributeString(attributeName, value);
        }

        /// <summary>
        /// Writes one choice element with a display-name attribute, one value child per entry, then
        /// each sub-choice inside it before closing. A tree of choices therefore becomes nested
        /// elements. For example, a choice with values 1 and 2 and one sub-choice yields a choice
        /// element holding two value elements followed by a child choice element.
        /// </summary>
        protected virtual void WritePropetryChoice<T>(XmlWriter writer, IPropertyChoice<T> choice)
        {
            if (writer == null) throw new ArgumentNullException("writer");
            if (choice == null) throw new ArgumentNullException("choice");

            // The namespace argument is null, so the writer resolves the core prefix from
            // declarations already in scope; the prefix must be declared on an enclosing element.
            writer.WriteStartElement(CmisConstants.PrefixCore, CmisConstants.Elements.Choice, null);
            // Written directly rather than through the null-skipping helper, so a null DisplayName
            // still produces the attribute, with an empty value.
            writer.WriteAttributeString(CmisConstants.Attributes.DisplayName, choice.DisplayName);
            if (choice.Value != null)
            {
                foreach (var entry in choice.Value)
                {
                    string value;
                    // DateTime, decimal and bool are written through XmlConvert; only a null entry, never
                    // a default value such as 0 or false, is written as an empty value.
                    if (entry is DateTime)
                    {
                        // Utc mode converts the DateTime to UTC before formatting, so the text
                        // ends in "Z". A local or unspecified time is shifted by the local offset
                        // first.
                        value = XmlConvert.ToString(((DateTime) (object) entry), XmlDateTimeSerializationMode.Utc);
                    }
                    else if (entry is decimal)
                    {
                        // XmlConvert formats a decimal culture-invariantly, with a dot separator
                        // and no exponent, unlike a culture-sensitive ToString.
                        value = XmlConvert.ToString(((decimal)(object)entry));
                    }
                    else if (entry is bool)
                    {
                        value = XmlConvert.ToString(((bool)(object)entry));
                    }
                    else if (entry == null)
                    {
                        value = null;
                    }
                    else
                    {
                        // Any other type, including string, int and enums, uses its own ToString.
                        // Types whose ToString depends on the current culture, such as double, are
                        // formatted with that culture.
                        value = entry.ToString();
                    }

                    
                    // Each entry yields exactly one value element, so the element positions match
                    // the list order, including the empty element for a null entry.
                    writer.WriteElementString(CmisConstants.PrefixCore, CmisConstants.Elements.Value, null, value);
                }
            }
            if (choice.Choices != null)
            {
                foreach (var item in choice.Choices)
                {
                    // Recurses into each sub-choice while this choice element is still open, so
                    // sub-choices nest inside it. Depth is bounded only by the data, and a null
                    // Choices list simply writes no children.
                    WritePropetryChoice(writer, item);
                }
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes one key element in the core namespace for an allowable-actions key. The enum name
        /// maps to "&lt;action&gt;.&lt;target&gt;", for example CanMoveTarget becomes
        /// "canMove.Target".
        /// </summary>
        protected virtual void WriteAllowableActionKeyEnum(XmlWriter writer, AllowableActionsKey data)
        {
            if (writer == null) throw new ArgumentNullException("writer");

            // Each case writes exactly one Key element in the core namespace and returns. An
            // unlisted value writes nothing and throws.
            switch (data)
            {
                case AllowableActionsKey.CanGetDescendentsFolder:
                    writer.WriteElementString(CmisConstants.PrefixCore, CmisConstants.Elements.Key, CmisConstants.CmisCoreNamespace,
                        "canGetDescendents.Folder");
                    return;
                case AllowableActionsKey.CanGetChildrenFolder:
                    writer.WriteElementString(CmisConstants.PrefixCore, CmisConstants.Elements.Key, CmisConstants.CmisCoreNamespace,
                        "canGetChildren.Folder");
                    return;
                case AllowableActionsKey.CanGetParentsFolder:
                    writer.WriteElementString(CmisConstants.PrefixCore, CmisConstants.Elements.Key, CmisConstants.CmisCoreNamespace,
                        "canGetParents.Folder");
                    return;
                case AllowableActionsKey.CanGetFolderParentObject:
                    writer.WriteElementString(CmisConstants.PrefixCore, CmisConstants.Elements.Key, CmisConstants.CmisCoreNamespace,
                        "canGetFolderParent.Object");
                    return;
                case AllowableActionsKey.CanCreateDocumentFolder:
                    writer.WriteElementString(CmisConstants.PrefixCore, CmisConstants.Elements.Key, CmisConstants.CmisCoreNamespace,
                        "canCreateDocument.Folder");
                    return;
                case AllowableActionsKey.CanCreateFolderFolder:
                    writer.WriteElementString(CmisConstants.PrefixCore, CmisConstants.Elements.Key, CmisConstants.CmisCoreNamespace,
                        "canCreateFolder.Folder");
                    return;
                case AllowableActionsKey.CanCreateRelationshipSource:
                    writer.WriteElementString(CmisConstants.PrefixCore, CmisConstants.Elements.Key, CmisConstants.CmisCoreNamespace,
                        "canCreateRelationship.Source");
                    return;
                case AllowableActionsKey.CanCreateRelationshipTarget:
                    writer.WriteElementString(CmisConstants.PrefixCore, CmisConstants.Elements.Key, CmisConstants.CmisCoreNamespace,
                        "canCreateRelationship.Target");
                    return;
                case AllowableActionsKey.CanGetPropertiesObject:
                    writer.WriteElementString(CmisConstants.PrefixCore, CmisConstants.Elements.Key, CmisConstants.CmisCoreNamespace,
                        "canGetProperties.Object");
                    return;
                case AllowableActionsKey.CanViewContentObject:
                    writer.WriteElementString(CmisConstants.PrefixCore, CmisConstants.Elements.Key, CmisConstants.CmisCoreNamespace,
                        "canViewContent.Object");
                    return;
                case AllowableActionsKey.CanUpdatePropertiesObject:
                    writer.WriteElementString(CmisConstants.PrefixCore, CmisConstants.Elements.Key, CmisConstants.CmisCoreNamespace,
                        "canUpdateProperties.Object");
                    return;
                case AllowableActionsKey.CanMoveObject:
                    writer.WriteElementString(CmisConstants.PrefixCore, CmisConstants.Elements.Key, CmisConstants.CmisCoreNamespace,
                        "canMove.Object");
                    return;
                case AllowableActionsKey.CanMoveTarget:
                    writer.WriteElementString(CmisConstants.PrefixCore, CmisConstants.Elements.Key, CmisConstants.CmisCoreNamespace,
                        "canMove.Target");
                    return;
                case AllowableActionsKey.CanMoveSource:
                    writer.WriteElementString(CmisConstants.PrefixCore, CmisConstants.Elements.Key, CmisConstants.CmisCoreNamespace,
                        "canMove.Source");
                    return;
                case AllowableActionsKey.CanDeleteObject:
                    writer.WriteElementString(CmisConstants.PrefixCore, CmisConstants.Elements.Key, CmisConstants.CmisCoreNamespace,
                        "canDelete.Object");
                    return;
                case AllowableActionsKey.CanDeleteTreeFolder:
                    writer.WriteElementString(CmisConstants.PrefixCore, CmisConstants.Elements.Key, CmisConstants.CmisCoreNamespace,
                        "canDeleteTree.Folder");
                    return;
                case AllowableActionsKey.CanSetContentDocument:
                    writer.WriteElementString(CmisConstants.PrefixCore, CmisConstants.Elements.Key, CmisConstants.CmisCoreNamespace,
                        "canSetContent.Document");
                    return;
                case AllowableActionsKey.CanDeleteContentDocument:
                    writer.WriteElementString(CmisConstants.PrefixCore, CmisConstants.Elements.Key, CmisConstants.CmisCoreNamespace,
                        "canDeleteContent.Document");
                    return;
                case AllowableActionsKey.CanAddToFolderObject:
                    writer.WriteElementString(CmisConstants.PrefixCore, CmisConstants.Elements.Key, CmisConstants.CmisCoreNamespace,
                        "canAddToFolder.Object");
                    return;
                case AllowableActionsKey.CanAddToFolderFolder:
                    writer.WriteElementString(CmisConstants.PrefixCore, CmisConstants.Elements.Key, CmisConstants.CmisCoreNamespace,
                        "canAddToFolder.Folder");
                    return;
                case AllowableActionsKey.CanRemoveFromFolderObject:
                    writer.WriteElementString(CmisConstants.PrefixCore, CmisConstants.Elements.Key, CmisConstants.CmisCoreNamespace,
                        "canRemoveFromFolder.Object");
                    return;
                case AllowableActionsKey.CanRemoveFromFolderFolder:
                    writer.WriteElementString(CmisConstants.PrefixCore, CmisConstants.Elements.Key, CmisConstants.CmisCoreNamespace,
                        "canRemoveFromFolder.Folder");
                    return;
                // The strings are "canCheckout", not "canCheckOut". Each literal must be kept
                // exactly as written, not derived from the member name.
                case AllowableActionsKey.CanCheckoutDocument:
                    writer.WriteElementString(CmisConstants.PrefixCore, CmisConstants.Elements.Key, CmisConstants.CmisCoreNamespace,
                        "canCheckout.Document");
                    return;
                case AllowableActionsKey.CanCancelCheckoutDocument:
                    writer.WriteElementString(CmisConstants.PrefixCore, CmisConstants.Elements.Key, CmisConstants.CmisCoreNamespace,
                        "canCancelCheckout.Document");
                    return;
                case AllowableActionsKey.CanCheckinDocument:
                    writer.WriteElementString(CmisConstants.PrefixCore, CmisConstants.Elements.Key, CmisConstants.CmisCoreNamespace,
                        "canCheckin.Document");
                    return;
                // A multi-word target keeps its casing after the dot, so
                // CanGetAllVersionsVersionSeries maps to "canGetAllVersions.VersionSeries".
                case AllowableActionsKey.CanGetAllVersionsVersionSeries:
                    writer.WriteElementString(CmisConstants.PrefixCore, CmisConstants.Elements.Key, CmisConstants.CmisCoreNamespace,
                        "canGetAllVersions.VersionSeries");
                    return;
                case AllowableActionsKey.CanGetObjectRelationshipsObject:
                    writer.WriteElementString(CmisConstants.PrefixCore, CmisConstants.Elements.Key, CmisConstants.CmisCoreNamespace,
                        "canGetObjectRelationships.Object");
                    return;
                case AllowableActionsKey.CanAddPolicyObject:
                    writer.WriteElementString(CmisConstants.PrefixCore, CmisConstants.Elements.Key, CmisConstants.CmisCoreNamespace,
                        "canAddPolicy.Object");
                    return;
                case AllowableActionsKey.CanAddPolicyPolicy:
                    writer.WriteElementString(CmisConstants.PrefixCore, CmisConstants.Elements.Key, CmisConstants.CmisCoreNamespace,
                        "canAddPolicy.Policy");
                    return;
                case AllowableActionsKey.CanRemovePolicyObject:
                    writer.WriteElementString(CmisConstants.PrefixCore, CmisConstants.Elements.Key, CmisConstants.CmisCoreNamespace,
                        "canRemovePolicy.Object");
                    return;
                case AllowableActionsKey.CanRemovePolicyPolicy:
                    writer.WriteElementString(CmisConstants.PrefixCore, CmisConstants.Elements.Key, CmisConstants.CmisCoreNamespace,
                        "canRemovePolicy.Policy");
                    return;
                case AllowableActionsKey.CanGetAppliedPoliciesObject:
                    writer.WriteElementString(CmisConstants.PrefixCore, CmisConstants.Elements.Key, CmisConstants.CmisCoreNamespace,
                        "canGetAppliedPolicies.Object");
                    return;
                // The ACL keys use uppercase "ACL" in the text, even though the enum members spell
                // it Acl, so these literals cannot be derived from the member names either.
                case AllowableActionsKey.CanGetAclObject:
                    writer.WriteElementString(CmisConstants.PrefixCore, CmisConstants.Elements.Key, CmisConstants.CmisCoreNamespace,
                        "canGetACL.Object");
                    return;
                case AllowableActionsKey.CanApplyAclObject:
                    writer.WriteElementString(CmisConstants.PrefixCore, CmisConstants.Elements.Key, CmisConstants.CmisCoreNamespace,
                        "canApplyACL.Object");
                    return;
                // Values outside the listed keys throw with the shared message, formatted with the
                // value and typeof(AllowableActionsKey).
                default:
                    throw new InvalidOperationException(
                        string.Format(CmisSerializerExceptionMessages.Value0OfElementOfType1CannotBeSerialized, data,
                            typeof (AllowableActionsKey)));
            }
        }
    }
}
