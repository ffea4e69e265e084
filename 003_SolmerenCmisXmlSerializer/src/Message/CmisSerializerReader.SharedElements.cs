/*
 * Turns the shared pieces of CMIS messaging XML into model objects: service-exception codes,
 * content streams with Base64 data, allowable-action flags, default values, property choices, the
 * common fields of a property definition, nested object-in-folder containers and policy ids. Every
 * reader works on one shared forward-only XmlReader. It checks that the expected start element is
 * current, consumes exactly that element and leaves the reader on the next sibling, so callers
 * must invoke the readers in schema order. Extension content is skipped by ReadAny, which returns
 * an empty dictionary. Choices and folder trees are read recursively, and the two list readers are
 * lazy iterators that move the reader only while they are enumerated.
 */
using System;
using System.Collections.Generic;
using System.Xml;

using Solmeren.Cmis.Abstractions;
using Solmeren.Cmis.Abstractions.Bindings;

namespace Solmeren.Cmis.XmlSerializer.Message
{
    // Inside this namespace, Constants would otherwise resolve to Solmeren.Cmis.Constants.
    using Constants = Solmeren.Cmis.Abstractions.Constants;

    /// <summary>
    /// Provides methods to deserialize CMIS Atom Binding objects from XML streams.
    /// </summary>
    /// <remarks>
    /// It is obsolete to have multiple namespaces per element type within the CMIS Atom Binding interface. All elements
    /// of an already known type are per definition serialized using the corresponding namespace.
    /// </remarks>
    public partial class CmisSerializerReader : ICmisXmlReader
    {
        /// <summary>
        /// Maps the text of a CMIS service-exception element to the ServiceException enum. The
        /// caller supplies both the element name and the namespace, because the element is checked
        /// against them before its text is read.
        /// </summary>
        protected virtual ServiceException ReadServiceExceptionEnum(XmlReader reader, string localName, string localNamespace)
        {
            if (reader == null)
            {
                throw new ArgumentNullException("reader");
            }
            if (!reader.IsStartElement(localName, localNamespace))
            {
                throw CreateXmlExceptionWithCurrentLineInfo(reader,
                    String.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, localName, localNamespace), null);
            }
            // This reads the text and moves the reader past the end tag. Matching is exact and
            // case-sensitive, so "Constraint" or " constraint" goes to the default branch and
            // throws.
            string content = reader.ReadElementContentAsString(localName, localNamespace);
            switch (content)
            {
                case "constraint":
                    return ServiceException.Constraint;
                case "nameConstraintViolation":
                    return ServiceException.NameConstraintViolation;
                case "contentAlreadyExists":
                    return ServiceException.ContentAlreadyExists;
                case "filterNotValid":
                    return ServiceException.FilterNotValid;
                case "invalidArgument":
                    return ServiceException.InvalidArgument;
                case "notSupported":
                    return ServiceException.NotSupported;
                case "objectNotFound":
                    return ServiceException.ObjectNotFound;
                case "permissionDenied":
                    return ServiceException.PermissionDenied;
                case "runtime":
                    return ServiceException.Runtime;
                case "storage":
                    return ServiceException.Storage;
                case "streamNotSupported":
                    return ServiceException.StreamNotSupported;
                case "updateConflict":
                    return ServiceException.UpdateConflict;
                case "versioning":
                    return ServiceException.Versioning;
                default:
                    // An unknown code raises an XmlException that carries the reader's current
                    // line information, never a default enum value.
                    throw CreateXmlExceptionWithCurrentLineInfo(reader,
                        String.Format(CmisSerializerExceptionMessages.IsNotAValidValue0ForElement1OfNamespace2, content, localName, localNamespace),
                        null);
            }
        }

        /// <summary>
        /// Reads a content-stream element whose local name comes from the caller and whose
        /// namespace is always the CMIS message namespace. It returns a ContentStream built from
        /// the optional metadata and the decoded bytes, and leaves the reader after the end tag.
        /// </summary>
        protected virtual IContentStream ReadContentStream(XmlReader reader, string localName)
        {
            if (reader == null)
            {
                throw new ArgumentNullException("reader");
            }
            if (!reader.IsStartElement(localName, CmisConstants.CmisMessageNamespace))
            {
                throw CreateXmlExceptionWithCurrentLineInfo(reader,
                    String.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, localName,
                        CmisConstants.CmisMessageNamespace), null);
            }

            reader.ReadStartElement();

            string fileName = null;
            // Length stays 0 and mimeType and fileName stay null when their optional elements are
            // missing.
            long length = 0;
            string mimeType = null;

            //<element ref="cmism:length" minOccurs="0" maxOccurs="1"/>
            //<element ref="cmism:mimeType" minOccurs="0" maxOccurs="1"/>
            //<element ref="cmism:filename" minOccurs="0" maxOccurs="1"/>
            //<element ref="cmism:stream" maxOccurs="1"/>

            if (reader.IsStartElement(CmisConstants.Elements.Length, CmisConstants.CmisMessageNamespace))
            {
                // The optional elements are matched only in the order length, mimeType, filename.
                // If mimeType comes before length, for example, mimeType is read, length is then
                // still current when the stream check runs, and that check throws. Length is
                // parsed as a 32-bit int and widened into the long.
                length = reader.ReadElementContentAsInt();
            }
            if (reader.IsStartElement(CmisConstants.Elements.MimeType, CmisConstants.CmisMessageNamespace))
            {
                mimeType = reader.ReadElementContentAsString();
            }
            if (reader.IsStartElement(CmisConstants.Elements.FileName, CmisConstants.CmisMessageNamespace))
            {
                fileName = reader.ReadElementContentAsString();
            }
            // The stream element is mandatory. Reaching this point without it means the input is
            // missing it or has the optional elements out of order.
            if (!reader.IsStartElement(CmisConstants.Elements.Stream, CmisConstants.CmisMessageNamespace))
            {
                throw CreateXmlExceptionWithCurrentLineInfo(reader,
                    String.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, CmisConstants.Elements.Stream,
                        CmisConstants.CmisMessageNamespace), null);
            }

            // If the stream element is empty, raw stays a zero-length array rather than null.
            // Convert.FromBase64String throws FormatException when the text is not valid Base64.
            byte[] raw = new byte[0];
            if (reader.IsStartElement(CmisConstants.Elements.Stream, CmisConstants.CmisMessageNamespace))
            {
                string contentString = reader.ReadElementContentAsString();
                if (!String.IsNullOrEmpty(contentString))
                {
                    raw = Convert.FromBase64String(contentString);
                }
            }

            // Any extension elements after the stream are skipped by ReadAny. The empty dictionary
            // it returns is what the ContentStream receives.
            IDictionary<string, object> extensions = ReadAny(reader);

            // Consumes the closing tag of the content-stream element, so the reader ends on
            // whatever follows it.
            reader.ReadEndElement();

            return new ContentStream(raw, fileName, length, mimeType, extensions);
        }

        /// <summary>
        /// Builds an AllowableActions set that holds only the actions whose flag is true. The
        /// wrapper element is matched in the caller's namespace, but every flag element is matched
        /// in the CMIS core namespace.
        /// </summary>
        protected virtual IAllowableActions ReadAllowableActions(XmlReader reader, string localNamespace)
        {
            if (reader == null)
            {
                throw new ArgumentNullException("reader");
            }
            if (!reader.IsStartElement(CmisConstants.Elements.AllowableActions, localNamespace))
            {
                throw CreateXmlExceptionWithCurrentLineInfo(reader,
                    String.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, CmisConstants.Elements.AllowableActions,
                        localNamespace), null);
            }
            // IsEmptyElement must be read before ReadStartElement, because afterwards the reader
            // has moved on. For a self-closing element, ReadStartElement consumes the whole
            // element, and there is no end tag to read.
            bool isEmptyElement = reader.IsEmptyElement;
            reader.ReadStartElement();

            // Stays null for an empty element, so in that case the returned set's Extensions is
            // never assigned.
            IDictionary<string, object> extension = null;
            AllowableActions allowableActions = new AllowableActions();

            if (!isEmptyElement)
            {
                // The flags are tested once each, in this fixed order. A flag that appears out of
                // this order is not recognised here; it falls through to ReadAny, which skips it,
                // and its action is not recorded.
                if (reader.IsStartElement(Constants.CmisAllowableActions.CanDeleteObject, CmisConstants.CmisCoreNamespace))
                {
                    // ReadElementContentAsBoolean accepts the xsd:boolean forms "true", "1",
                    // "false" and "0". A false flag is still consumed, so the reader moves on, but
                    // nothing is added to the set.
                    if (reader.ReadElementContentAsBoolean())
                    {
                        allowableActions.Add(Constants.CmisAllowableActions.CanDeleteObject);
                    }
                }
                if (reader.IsStartElement(Constants.CmisAllowableActions.CanUpdateProperties, CmisConstants.CmisCoreNamespace))
                {
                    if (reader.ReadElementContentAsBoolean())
                    {
                        allowableActions.Add(Constants.CmisAllowableActions.CanUpdateProperties);
                    }
                }
                if (reader.IsStartElement(Constants.CmisAllowableActions.CanGetFolderTree, CmisConstants.CmisCoreNamespace))
                {
                    if (reader.ReadElementContentAsBoolean())
                    {
                        allowableActions.Add(Constants.CmisAllowableActions.CanGetFolderTree);
                    }
                }
                if (reader.IsStartElement(Constants.CmisAllowableActions.CanGetProperties, CmisConstants.CmisCoreNamespace))
                {
                    if (reader.ReadElementContentAsBoolean())
                    {
                        allowableActions.Add(Constants.CmisAllowableActions.CanGetProperties);
                    }
                }
                if (reader.IsStartElement(Constants.CmisAllowableActions.CanGetObjectRelationships, CmisConstants.CmisCoreNamespace))
                {
                    if (reader.ReadElementContentAsBoolean())
                    {
                        allowableActions.Add(Constants.CmisAllowableActions.CanGetObjectRelationships);
                    }
                }
                if (reader.IsStartElement(Constants.CmisAllowableActions.CanGetObjectParents, CmisConstants.CmisCoreNamespace))
                {
                    if (reader.ReadElementContentAsBoolean())
                    {
                        allowableActions.Add(Constants.CmisAllowableActions.CanGetObjectParents);
                    }
                }
                if (reader.IsStartElement(Constants.CmisAllowableActions.CanGetFolderParent, CmisConstants.CmisCoreNamespace))
                {
                    if (reader.ReadElementContentAsBoolean())
                    {
                        allowableActions.Add(Constants.CmisAllowableActions.CanGetFolderParent);
                    }
                }
                if (reader.IsStartElement(Constants.CmisAllowableActions.CanGetDescendants, CmisConstants.CmisCoreNamespace))
                {
                    if (reader.ReadElementContentAsBoolean())
                    {
                        allowableActions.Add(Constants.CmisAllowableActions.CanGetDescendants);
                    }
                }
                if (reader.IsStartElement(Constants.CmisAllowableActions.CanMoveObject, CmisConstants.CmisCoreNamespace))
                {
                    if (reader.ReadElementContentAsBoolean())
                    {
                        allowableActions.Add(Constants.CmisAllowableActions.CanMoveObject);
                    }
                }
                if (reader.IsStartElement(Constants.CmisAllowableActions.CanDeleteContentStream, CmisConstants.CmisCoreNamespace))
                {
                    if (reader.ReadElementContentAsBoolean())
                    {
                        allowableActions.Add(Constants.CmisAllowableActions.CanDeleteContentStream);
                    }
                }
                if (reader.IsStartElement(Constants.CmisAllowableActions.CanCheckOut, CmisConstants.CmisCoreNamespace))
                {
                    if (reader.ReadElementContentAsBoolean())
                    {
                        allowableActions.Add(Constants.CmisAllowableActions.CanCheckOut);
                    }
                }
                if (reader.IsStartElement(Constants.CmisAllowableActions.CanCancelCheckOut, CmisConstants.CmisCoreNamespace))
                {
                    if (reader.ReadElementContentAsBoolean())
                    {
                        allowableActions.Add(Constants.CmisAllowableActions.CanCancelCheckOut);
                    }
                }
                if (reader.IsStartElement(Constants.CmisAllowableActions.CanCheckIn, CmisConstants.CmisCoreNamespace))
                {
                    if (reader.ReadElementContentAsBoolean())
                    {
                        allowableActions.Add(Constants.CmisAllowableActions.CanCheckIn);
                    }
                }
                if (reader.IsStartElement(Constants.CmisAllowableActions.CanSetContentStream, CmisConstants.CmisCoreNamespace))
                {
                    if (reader.ReadElementContentAsBoolean())
                    {
                        allowableActions.Add(Constants.CmisAllowableActions.CanSetContentStream);
                    }
                }
                if (reader.IsStartElement(Constants.CmisAllowableActions.CanGetAllVersions, CmisConstants.CmisCoreNamespace))
                {
                    if (reader.ReadElementContentAsBoolean())
                    {
                        allowableActions.Add(Constants.CmisAllowableActions.CanGetAllVersions);
                    }
                }
                if (reader.IsStartElement(Constants.CmisAllowableActions.CanAddObjectToFolder, CmisConstants.CmisCoreNamespace))
                {
                    if (reader.ReadElementContentAsBoolean())
                    {
                        allowableActions.Add(Constants.CmisAllowableActions.CanAddObjectToFolder);
                    }
                }
                if (reader.IsStartElement(Constants.CmisAllowableActions.CanRemoveObjectFromFolder, CmisConstants.CmisCoreNamespace))
                {
                    if (reader.ReadElementContentAsBoolean())
                    {
                        allowableActions.Add(Constants.CmisAllowableActions.CanRemoveObjectFromFolder);
                    }
                }
                if (reader.IsStartElement(Constants.CmisAllowableActions.CanGetContentStream, CmisConstants.CmisCoreNamespace))
                {
                    if (reader.ReadElementContentAsBoolean())
                    {
                        allowableActions.Add(Constants.CmisAllowableActions.CanGetContentStream);
                    }
                }
                if (reader.IsStartElement(Constants.CmisAllowableActions.CanApplyPolicy, CmisConstants.CmisCoreNamespace))
                {
                    if (reader.ReadElementContentAsBoolean())
                    {
                        allowableActions.Add(Constants.CmisAllowableActions.CanApplyPolicy);
                    }
                }
                if (reader.IsStartElement(Constants.CmisAllowableActions.CanGetAppliedPolicies, CmisConstants.CmisCoreNamespace))
                {
                    if (reader.ReadElementContentAsBoolean())
                    {
                        allowableActions.Add(Constants.CmisAllowableActions.CanGetAppliedPolicies);
                    }
                }
                if (reader.IsStartElement(Constants.CmisAllowableActions.CanRemovePolicy, CmisConstants.CmisCoreNamespace))
                {
                    if (reader.ReadElementContentAsBoolean())
                    {
                        allowableActions.Add(Constants.CmisAllowableActions.CanRemovePolicy);
                    }
                }
                if (reader.IsStartElement(Constants.CmisAllowableActions.CanGetChildren, CmisConstants.CmisCoreNamespace))
                {
                    if (reader.ReadElementContentAsBoolean())
                    {
                        allowableActions.Add(Constants.CmisAllowableActions.CanGetChildren);
                    }
                }
                if (reader.IsStartElement(Constants.CmisAllowableActions.CanCreateDocument, CmisConstants.CmisCoreNamespace))
                {
                    if (reader.ReadElementContentAsBoolean())
                    {
                        allowableActions.Add(Constants.CmisAllowableActions.CanCreateDocument);
                    }
                }
                if (reader.IsStartElement(Constants.CmisAllowableActions.CanCreateFolder, CmisConstants.CmisCoreNamespace))
                {
                    if (reader.ReadElementContentAsBoolean())
                    {
                        allowableActions.Add(Constants.CmisAllowableActions.CanCreateFolder);
                    }
                }
                if (reader.IsStartElement(Constants.CmisAllowableActions.CanCreateRelationship, CmisConstants.CmisCoreNamespace))
                {
                    if (reader.ReadElementContentAsBoolean())
                    {
                        allowableActions.Add(Constants.CmisAllowableActions.CanCreateRelationship);
                    }
                }
                if (reader.IsStartElement(Constants.CmisAllowableActions.CanCreateItem, CmisConstants.CmisCoreNamespace))
                {
                    if (reader.ReadElementContentAsBoolean())
                    {
                        allowableActions.Add(Constants.CmisAllowableActions.CanCreateItem);
                    }
                }
                if (reader.IsStartElement(Constants.CmisAllowableActions.CanDeleteTree, CmisConstants.CmisCoreNamespace))
                {
                    if (reader.ReadElementContentAsBoolean())
                    {
                        allowableActions.Add(Constants.CmisAllowableActions.CanDeleteTree);
                    }
                }
                if (reader.IsStartElement(Constants.CmisAllowableActions.CanGetRenditions, CmisConstants.CmisCoreNamespace))
                {
                    if (reader.ReadElementContentAsBoolean())
                    {
                        allowableActions.Add(Constants.CmisAllowableActions.CanGetRenditions);
                    }
                }
                if (reader.IsStartElement(Constants.CmisAllowableActions.CanGetACL, CmisConstants.CmisCoreNamespace))
                {
                    if (reader.ReadElementContentAsBoolean())
                    {
                        allowableActions.Add(Constants.CmisAllowableActions.CanGetACL);
                    }
                }
                if (reader.IsStartElement(Constants.CmisAllowableActions.CanApplyACL, CmisConstants.CmisCoreNamespace))
                {
                    if (reader.ReadElementContentAsBoolean())
                    {
                        allowableActions.Add(Constants.CmisAllowableActions.CanApplyACL);
                    }
                }

                // Skips everything left inside the wrapper, including unknown or misplaced flags.
                // What is attached is the empty dictionary returned by ReadAny.
                extension = ReadAny(reader);
                allowableActions.Extensions = extension;

                // Requires the reader to be on the closing tag at this point. ReadAny leaves it
                // there unless non-element content such as text is left.
                reader.ReadEndElement();
            }

            // An empty wrapper gives an empty set. A populated one gives one entry for each flag
            // that was true.
            return allowableActions;
        }

        // extensions are discarded
        protected virtual IDictionary<string, object> ReadAny(XmlReader reader)
        {
            // Throws when reader is null, before the reader is touched.
            if (reader == null)
            {
                throw new ArgumentNullException("reader");
            }

            // IsStartElement first skips whitespace, comments and processing instructions. The
            // loop ends at the parent's end tag or at text. For example, with
            // <a/><b><c/></b></parent> it skips a, skips b together with its child c, and stops on
            // </parent>.
            while (reader.IsStartElement())
            {
                // Skip moves past the whole subtree of the current element, however deep it goes.
                reader.Skip();
            }

            // A new empty dictionary is returned each time, so callers always get a non-null
            // extensions value.
            return new Dictionary<string, object>();
        }

        /// <summary>
        /// Works exactly like ReadAny. It skips every sibling start element up to the parent's end
        /// tag and returns a new empty dictionary.
        /// </summary>
        protected virtual IDictionary<string, object> ReadExtension(XmlReader reader)
        {
            if (reader == null)
            {
                throw new ArgumentNullException("reader");
            }

            while (reader.IsStartElement())
            {
                reader.Skip();
            }

            return new Dictionary<string, object>();
        }

        /// <summary>
        /// Reads an optional default-value element into a DefaultValue of T. It never returns null:
        /// when the element is missing, the result has an empty value list and null Extensions.
        /// </summary>
        protected virtual IDefaultValue<T> ReadDefaultValue<T>(XmlReader reader, string localNamespace)
        {
            if (reader == null)
            {
                throw new ArgumentNullException("reader");
            }

            IDictionary<string, object> extensions = null;
            List<T> defaultValues = new List<T>();

            // The element is optional. If it is not current, nothing is consumed and the reader
            // stays where it was.
            if (reader.IsStartElement(CmisConstants.Elements.DefaultValue, localNamespace))
            {
                // As with allowable actions, emptiness is captured before ReadStartElement. A
                // self-closing default value yields no values, has no end tag to read, and leaves
                // Extensions null.
                bool isEmpty = reader.IsEmptyElement;
                reader.ReadStartElement();
                if (!isEmpty)
                {
                    // Consecutive value elements are collected in document order. The loop stops
                    // at the first element that is not a value element, or at an end tag.
                    while (reader.IsStartElement(CmisConstants.Elements.Value, localNamespace))
                    {
                        // Each value is converted with XmlConvert rules for T and no namespace
                        // resolver. With T as int, the text "42" becomes 42. Text that does not
                        // convert to T throws.
                        defaultValues.Add((T) reader.ReadElementContentAs(typeof (T), null));
                    }
                    // Anything after the values is skipped before the closing tag is consumed.
                    extensions = ReadAny(reader);
                    reader.ReadEndElement();
                }
            }

            var defaultValue = new DefaultValue<T>(defaultValues);
            defaultValue.Extensions = extensions;
            return defaultValue;
        }

        /// <summary>
        /// Reads one choice element, its values and any nested choices. It returns null, without
        /// consuming input, when the current element is not a choice.
        /// </summary>
        protected virtual IPropertyChoice<T> ReadPropertyChoice<T>(XmlReader reader, string localNamespace)
        {
            if (reader == null)
            {
                throw new ArgumentNullException("reader");
            }

            IPropertyChoice<T> choice = null;
            if (reader.IsStartElement(CmisConstants.Elements.Choice, localNamespace))
            {
                // The displayName attribute is read without a namespace and must be non-empty.
                // When it is missing or empty, the method throws before the element is consumed.
                string displayName = reader.GetAttribute(CmisConstants.Attributes.DisplayName);
                if (String.IsNullOrEmpty(displayName))
                {
                    throw CreateXmlExceptionWithCurrentLineInfo(reader,
                        String.Format(CmisSerializerExceptionMessages.Attribute0IsMissing, CmisConstants.Attributes.DisplayName), null);
                }

                // Emptiness decides below whether nested choices are read, and whether there is an
                // end tag to consume.
                bool isEmpty = reader.IsEmptyElement;
                reader.ReadStartElement();

                // Always non-null, so even a self-closing choice reports an empty Value list.
                List<T> valueList = new List<T>();
                if (!isEmpty)
                {
                    while (reader.IsStartElement(CmisConstants.Elements.Value, localNamespace))
                    {
                        if (reader.IsStartElement(CmisConstants.Elements.Value, localNamespace))
                        {
                            T value = (T) reader.ReadElementContentAs(typeof (T), null);
                            valueList.Add(value);
                        }
                    }
                    // Within the initializer, the values have already been read, and
                    // ReadPropertyListChoice now reads the nested choice elements that follow
                    // them. Values must therefore come before nested choices. A choice with no
                    // nested choices gets an empty collection here.
                    choice = new PropertyChoice<T>
                                 {
                                     DisplayName = displayName,
                                     Value = valueList,
                                     Choices = ReadPropertyListChoice<T>(reader, localNamespace)
                                 };
                    // Runs after the nested choices have been read, so it consumes this choice's
                    // own closing tag.
                    reader.ReadEndElement();
                }
                else
                {
                    // A self-closing choice gets null Choices, whereas a non-empty choice without
                    // nested choices gets an empty collection. Callers need to handle both.
                    choice = new PropertyChoice<T>
                                 {
                                     DisplayName = displayName,
                                     Value = valueList,
                                     Choices = null
                                 };
                }
            }

            return choice;
        }

        /// <summary>
        /// Reads the common child elements of a property definition, starting at the reader's
        /// current position. It does not open or close a wrapper element, so the caller positions
        /// the reader first and deals with the rest of the definition afterwards.
        /// </summary>
        protected virtual IPropertyDefinition ReadPropertyDefinitionType(XmlReader reader, string localNamespace)
        {
            if (reader == null)
            {
                throw new ArgumentNullException("reader");
            }

            //<element name="id" type="cmis:propertyIdDefinition"/>
            //<element name="localName" type="cmis:propertyLocalNameDefinition"/>
            //<element name="localNamespace" type="cmis:propertyLocalNamespaceDefinition" minOccurs="0"/>

            //<element name="displayName" type="cmis:propertyDisplayNameDefinition"/>
            //<element name="queryName" type="cmis:propertyQueryNameDefinition"/>
            //<element name="description" type="cmis:propertyDescriptionDefinition"/>

            //<element name="propertyType" type="cmis:propertyTypeDefinition"/>
            //<element name="cardinality" type="cmis:propertyCardinalityDefinition"/>
            //<element name="updatability" type="cmis:propertyCreatibilityDefinition"/>
            //<element name="inherited" type="xsd:boolean"/>

            //<element name="required" type="xsd:boolean"/>
            //<element name="queryable" type="xsd:boolean"/>
            //<element name="orderable" type="xsd:boolean"/>

            //<element name="openChoice" type="xsd:boolean"/>

            // required values that have to occur in order
            string id = null;
            string localName = null;

            // The id must be the first element, or the method throws with line information.
            if (!reader.IsStartElement(CmisConstants.Elements.Id, localNamespace))
            {
                throw CreateXmlExceptionWithCurrentLineInfo(reader,
                    String.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, CmisConstants.Elements.Id, localNamespace),
                    null);
            }
            id = reader.ReadElementContentAsString();

            // The local name must come right after the id.
            if (!reader.IsStartElement(CmisConstants.Elements.LocalName, localNamespace))
            {
                throw CreateXmlExceptionWithCurrentLineInfo(reader,
                    String.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, CmisConstants.Elements.LocalName,
                        localNamespace), null);
            }
            localName = reader.ReadElementContentAsString();

            // optional items
            string localNamespaceUrl = null;
            string displayName = null;
            string queryName = null;
            string description = null;

            // These four optional elements are matched only in the order localNamespace,
            // displayName, queryName, description. Each one that is missing or out of order is
            // left null, and a misplaced one stays current for the next check.
            if (reader.IsStartElement(CmisConstants.Elements.LocalNamespace, localNamespace))
            {
                localNamespaceUrl = reader.ReadElementContentAsString();
            }
            if (reader.IsStartElement(CmisConstants.Elements.DisplayName, localNamespace))
            {
                displayName = reader.ReadElementContentAsString();
            }
            if (reader.IsStartElement(CmisConstants.Elements.QueryName, localNamespace))
            {
                queryName = reader.ReadElementContentAsString();
            }
            if (reader.IsStartElement(CmisConstants.Elements.Description, localNamespace))
            {
                description = reader.ReadElementContentAsString();
            }

            // more required items

            PropertyType type = ReadPropertyTypeEnum(reader, CmisConstants.Elements.PropertyType, localNamespace);
            // The three enum readers are given the element name and the namespace, and they
            // consume the propertyType, cardinality and updatability elements in this fixed order.
            Cardinality cardinality = ReadPropertyCardinalityEnum(reader, CmisConstants.Elements.Cardinality, localNamespace);
            Updatability updateability = ReadPropertyUpdatabilityEnum(reader, CmisConstants.Elements.Updatability, localNamespace);

            // optional item
            bool isInherited = false;
            // Inherited is optional and defaults to false when it is absent.
            if (reader.IsStartElement(CmisConstants.Elements.Inherited, localNamespace))
            {
                isInherited = reader.ReadElementContentAsBoolean();
            }

            // remaining required items

            if (!reader.IsStartElement(CmisConstants.Elements.Required, localNamespace))
            {
                throw CreateXmlExceptionWithCurrentLineInfo(reader,
                    String.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, CmisConstants.Elements.Required,
                        localNamespace), null);
            }
            // The required, queryable and orderable elements are mandatory and positional. Each
            // check throws if a different element is current.
            bool required = reader.ReadElementContentAsBoolean();

            if (!reader.IsStartElement(CmisConstants.Elements.Queryable, localNamespace))
            {
                throw CreateXmlExceptionWithCurrentLineInfo(reader,
                    String.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, CmisConstants.Elements.Queryable,
                        localNamespace), null);
            }
            bool queryable = reader.ReadElementContentAsBoolean();

            if (!reader.IsStartElement(CmisConstants.Elements.Orderable, localNamespace))
            {
                throw CreateXmlExceptionWithCurrentLineInfo(reader,
                    String.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, CmisConstants.Elements.Orderable,
                        localNamespace), null);
            }
            bool orderable = reader.ReadElementContentAsBoolean();

            // optional item
            bool openChoice = false;
            // openChoice is optional and defaults to false. Reading stops after it, so any
            // type-specific elements that follow are left for the caller.
            if (reader.IsStartElement(CmisConstants.Elements.OpenChoice, localNamespace))
            {
                openChoice = reader.ReadElementContentAsBoolean();
            }

            // Only the fields read above are set on the base definition.
            PropertyDefinitionBase propertyDefinition = new PropertyDefinitionBase
                                                            {
                                                                Id = id,
                                                                LocalName = localName,
                                                                LocalNamespace = localNamespaceUrl,
                                                                DisplayName = displayName,
                                                                QueryName = queryName,
                                                                Description = description,
                                                                PropertyType = type,
                                                                Cardinality = cardinality,
                                                                Updatability = updateability,
                                                                IsInherited = isInherited,
                                                                IsRequired = required,
                                                                IsQueryable = queryable,
                                                                IsOrderable = orderable,
                                                                IsOpenChoice = openChoice
                                                            };

            return propertyDefinition;
        }

        /// <summary>
        /// Collects consecutive choice elements, recursing through ReadPropertyChoice for nested
        /// ones. It returns an empty list, not null, when no choice element is current.
        /// </summary>
        protected virtual ICollection<IPropertyChoice<T>> ReadPropertyListChoice<T>(XmlReader reader, string localNamespace)
        {
            if (reader == null)
            {
                throw new ArgumentNullException("reader");
            }

            List<IPropertyChoice<T>> choices = new List<IPropertyChoice<T>>();
            // The loop guard makes sure a choice element is current, so ReadPropertyChoice never
            // returns null here.
            while (reader.IsStartElement(CmisConstants.Elements.Choice, localNamespace))
            {
                choices.Add(ReadPropertyChoice<T>(reader, localNamespace));
            }

            return choices;
        }

        /// <summary>
        /// A lazy iterator that reads sibling container elements named localName at reader depth
        /// "depth". As with every iterator, the null and element checks run only on the first
        /// MoveNext, and the shared reader moves only while the sequence is enumerated, so callers
        /// must enumerate it before they read further.
        /// </summary>
        private IEnumerable<IObjectInFolderContainer> ReadObjectInFolderContainerTypeList(XmlReader reader, string localName, int depth)
        {
            if (reader == null)
            {
                throw new ArgumentNullException("reader");
            }
            if (!reader.IsStartElement(localName, CmisConstants.CmisMessageNamespace))
            {
                throw CreateXmlExceptionWithCurrentLineInfo(reader,
                    String.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, localName,
                        CmisConstants.CmisMessageNamespace), null);
            }

            // The depth test keeps each call to its own nesting level. Top-level containers at
            // depth d each hold children elements at depth d+1, which the recursive call reads
            // with depth + 1. A children element at any other depth ends the loop.
            while (reader.IsStartElement(localName, CmisConstants.CmisMessageNamespace) && reader.Depth == depth)
            {
                // Opens the container element. Its first child must be objectInFolder.
                reader.ReadStartElement();

                if (!reader.IsStartElement(CmisConstants.Elements.ObjectInFolder, CmisConstants.CmisMessageNamespace))
                {
                    throw CreateXmlExceptionWithCurrentLineInfo(reader,
                        String.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected,
                            CmisConstants.Elements.ObjectInFolder, CmisConstants.CmisMessageNamespace), null);
                }

                // ReadObjectToInFolderType is handed the objectInFolder element with the message
                // namespace.
                ObjectInFolder objectInFolder = ReadObjectToInFolderType(reader, CmisConstants.Elements.ObjectInFolder,
                                                                         CmisConstants.CmisMessageNamespace);

                List<IObjectInFolderContainer> children = new List<IObjectInFolderContainer>();
                // Zero or more consecutive children elements form the next level of the tree.
                if (reader.IsStartElement(CmisConstants.Elements.Children, CmisConstants.CmisMessageNamespace))
                {
                    // AddRange enumerates the recursive sequence completely, so the whole subtree
                    // is consumed before this container's extensions and end tag are read. Without
                    // that, the shared reader would be at the wrong position.
                    children.AddRange(ReadObjectInFolderContainerTypeList(reader, CmisConstants.Elements.Children, depth + 1));
                }

                // Whatever follows the children is skipped, and the container receives the empty
                // dictionary that ReadAny returns.
                IDictionary<string, object> extensions = ReadAny(reader);
                ObjectInFolderContainer container = new ObjectInFolderContainer(objectInFolder, children, extensions);

                // Closes the current container element, so the next loop check sees its sibling or
                // the parent's end tag.
                reader.ReadEndElement();

                // The container is yielded only after its element has been fully consumed, so the
                // consumer can stop between siblings without leaving the reader inside one.
                yield return container;
            }
            // last closing tag will be handled in outer loop
        }

        /// <summary>
        /// Lazily yields the text of each consecutive policies element in the given namespace. The
        /// null check runs only when enumeration starts, and the reader moves only as the sequence
        /// is consumed.
        /// </summary>
        private IEnumerable<string> ReadPolicies(XmlReader reader, string localNamespace)
        {
            if (reader == null)
            {
                throw new ArgumentNullException("reader");
            }

            // Stops at the first element that is not a policies element. No policies element gives
            // an empty sequence, and nothing is consumed.
            while (reader.IsStartElement(CmisConstants.Elements.Policies, localNamespace))
            {
                yield return reader.ReadElementContentAsString();
            }
        }

    }
}
