/*
 * Turns CMIS XML messages into typed objects: property lists with their typed values, query
 * requests and responses, remove-object-from-folder messages, and append or set content-stream
 * messages. Each reader that handles a whole message first checks that the reader is on the
 * expected start element in the expected namespace and consumes it. It then reads the required
 * children in a fixed order, throwing the exception built by CreateXmlExceptionWithCurrentLineInfo
 * when one is missing, and takes each optional child only if it is present at its turn. Whatever
 * follows goes to ReadExtension or ReadAny, and the end tag is consumed last. The XmlReader is
 * forward-only and shared, so these methods leave it just past the element they read, and the
 * caller continues from there with the next sibling. ReadProperties hands each child to
 * ReadProperty, which picks one of eight typed property classes by element name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Solmeren.Cmis.Abstractions;
using Solmeren.Cmis.Abstractions.Bindings;
using Solmeren.Cmis.Abstractions.Bindings.Messaging;

namespace Solmeren.Cmis.XmlSerializer.Message
{
    public partial class CmisSerializerReader : ICmisXmlReader
    {
        /// <summary>
        /// Reads a container element given by localName and localNamespace and returns its typed
        /// properties. For a container holding a string property, an id property and then some
        /// other element, the loop adds two properties and the other element is left for ReadAny.
        /// </summary>
        protected virtual IPropertyDictionary ReadProperties(XmlReader reader, string localName, string localNamespace)
        {
            if (reader == null)
            {
                throw new ArgumentNullException("reader");
            }

            // The name and namespace come from the caller, so the same method serves any container
            // that holds properties; a mismatch is reported with those two values.
            if (!reader.IsStartElement(localName, localNamespace))
            {
                throw CreateXmlExceptionWithCurrentLineInfo(reader, string.Format(
                    CmisSerializerExceptionMessages.Element0FromNamespace1Expected, localName, localNamespace), null);
            }

            // Read before ReadStartElement, because on an empty element that call consumes the
            // whole element and no end tag is left to read.
            var isNotEmpty = !reader.IsEmptyElement;
            reader.ReadStartElement();

            // Returned even when the element is empty; in that case the loop, ReadAny and the
            // Extensions assignment are all skipped.
            var properties = new PropertyDictionary();
            IDictionary<string, object> props = null;
            if (isNotEmpty)
            {
                // Stops at the first child that is not one of the eight property elements in the
                // core namespace or that fails the IsStartElementWithoutNill check, so a property
                // placed after such a child is not added here and falls to ReadAny.
                while (
                    IsStartElementWithoutNill(reader, CmisConstants.Elements.PropertyDecimal, CmisConstants.CmisCoreNamespace) ||
                    IsStartElementWithoutNill(reader, CmisConstants.Elements.PropertyBoolean, CmisConstants.CmisCoreNamespace) ||
                    IsStartElementWithoutNill(reader, CmisConstants.Elements.PropertyDateTime, CmisConstants.CmisCoreNamespace) ||
                    IsStartElementWithoutNill(reader, CmisConstants.Elements.PropertyHtml, CmisConstants.CmisCoreNamespace) ||
                    IsStartElementWithoutNill(reader, CmisConstants.Elements.PropertyId, CmisConstants.CmisCoreNamespace) ||
                    IsStartElementWithoutNill(reader, CmisConstants.Elements.PropertyInteger, CmisConstants.CmisCoreNamespace) ||
                    IsStartElementWithoutNill(reader, CmisConstants.Elements.PropertyString, CmisConstants.CmisCoreNamespace) ||
                    IsStartElementWithoutNill(reader, CmisConstants.Elements.PropertyUri, CmisConstants.CmisCoreNamespace))
                {
                    // The container's name and namespace are passed down only so that ReadProperty
                    // can name the parent in its error message; ReadProperty consumes the whole
                    // child, which moves the reader on to the next sibling.
                    properties.Add(ReadProperty(reader, localName, localNamespace));
                }

                // Children left after the property run are collected by ReadAny and kept on the
                // dictionary as extensions.
                props = ReadAny(reader);
                properties.Extensions = props;
                // Closes the container; it is reached only for a non-empty element, matching the
                // check made before ReadStartElement.
                reader.ReadEndElement();
            }

            return properties;
        }

        /// <summary>
        /// Reads one property element and returns the typed property object chosen by the element's
        /// name. The two parent arguments are used only in the error thrown when the name matches
        /// none of the eight types. Each branch gathers repeated value children into a typed list,
        /// so a property with two value elements holding 3 and 5 under the integer element gives
        /// the list [3, 5].
        /// </summary>
        protected virtual IProperty ReadProperty(XmlReader reader, string parentElemenetLocalName, string parentElemenetNamespace)
        {
            if (reader == null)
            {
                throw new ArgumentNullException("reader");
            }

            // Captured while the reader is still on the start tag; after ReadStartElement this
            // flag would describe a different node.
            var isEmptyElement = reader.IsEmptyElement;

            // Attributes are read before any branch consumes the start tag, because GetAttribute
            // only sees the attributes of the element the reader is on; an absent attribute gives
            // null.
            var id = reader.GetAttribute(CmisConstants.Attributes.PropertyDefinitionId);
            var localName = reader.GetAttribute(CmisConstants.Attributes.LocalName);
            var queryName = reader.GetAttribute(CmisConstants.Attributes.QueryName);
            var displayName = reader.GetAttribute(CmisConstants.Attributes.DisplayName);
            // Each branch below receives this same PropertyBooleanDefinition instance, built from
            // the four attributes, whatever type the property has.
            var propertyDefinition = new PropertyBooleanDefinition
                              {
                                  Id = id,
                                  LocalName = localName,
                                  QueryName = queryName,
                                  DisplayName = displayName
                              };

            // The branches are tested in sequence, and the first one whose element name and core
            // namespace match reads the element and returns.
            if (reader.IsStartElement(CmisConstants.Elements.PropertyBoolean, CmisConstants.CmisCoreNamespace))
            {
                IDictionary<string, object> props = null;
                var values = new List<bool>();

                // On an empty element this consumes the whole element, so the result has an empty
                // value list and null extensions.
                reader.ReadStartElement();
                // Only a non-empty element has value children and an end tag to read.
                if (!isEmptyElement)
                {
                    // Each ReadElementContentAs call consumes one whole value element, so the loop
                    // moves forward and ends at the first child that is not a value element.
                    while (reader.IsStartElement(CmisConstants.Elements.Value, CmisConstants.CmisCoreNamespace))
                    {
                        // Text that does not convert to a boolean makes this call throw, and
                        // nothing here catches it.
                        var value = reader.ReadElementContentAsBoolean(CmisConstants.Elements.Value, CmisConstants.CmisCoreNamespace);
                        values.Add(value);
                    }

                    // Children after the values are collected by ReadAny as this property's
                    // extensions.
                    props = ReadAny(reader);
                    reader.ReadEndElement();
                }

                // Values keep the order in which they appear in the document.
                return new PropertyBoolean(propertyDefinition, values, props);
            }

            // Identifier values are kept as plain strings, with no parsing.
            if (reader.IsStartElement(CmisConstants.Elements.PropertyId, CmisConstants.CmisCoreNamespace))
            {
                IDictionary<string, object> props = null;
                var values = new List<string>();

                reader.ReadStartElement();
                if (!isEmptyElement)
                {
                    while (reader.IsStartElement(CmisConstants.Elements.Value, CmisConstants.CmisCoreNamespace))
                    {
                        // Reads the element's text as a string; empty content gives an empty
                        // string rather than skipping the value.
                        var value = reader.ReadElementContentAsString(CmisConstants.Elements.Value, CmisConstants.CmisCoreNamespace);
                        values.Add(value);
                    }

                    props = ReadAny(reader);
                    reader.ReadEndElement();
                }

                return new PropertyId(propertyDefinition, values, props);
            }

            // Integer values use ReadElementContentAsInt, so text outside the Int32 range or not a
            // number throws.
            if (reader.IsStartElement(CmisConstants.Elements.PropertyInteger, CmisConstants.CmisCoreNamespace))
            {
                IDictionary<string, object> props = null;
                var values = new List<int>();

                reader.ReadStartElement();
                if (!isEmptyElement)
                {
                    while (reader.IsStartElement(CmisConstants.Elements.Value, CmisConstants.CmisCoreNamespace))
                    {
                        // A value such as 12 is added as 12; a value of 2147483648 overflows Int32
                        // and throws.
                        var value = reader.ReadElementContentAsInt(CmisConstants.Elements.Value, CmisConstants.CmisCoreNamespace);
                        values.Add(value);
                    }

                    props = ReadAny(reader);
                    reader.ReadEndElement();
                }
                return new PropertyInteger(propertyDefinition, values, props);
            }

            // Date-time values are converted by ReadElementContentAsDateTime using the XML
            // date-time format.
            if (reader.IsStartElement(CmisConstants.Elements.PropertyDateTime, CmisConstants.CmisCoreNamespace))
            {
                IDictionary<string, object> props = null;
                var values = new List<DateTime>();

                reader.ReadStartElement();
                if (!isEmptyElement)
                {
                    while (reader.IsStartElement(CmisConstants.Elements.Value, CmisConstants.CmisCoreNamespace))
                    {
                        // Text that is not a valid XML date-time throws here.
                        var value = reader.ReadElementContentAsDateTime(CmisConstants.Elements.Value, CmisConstants.CmisCoreNamespace);
                        values.Add(value);
                    }

                    props = ReadAny(reader);
                    reader.ReadEndElement();
                }
                return new PropertyDateTime(propertyDefinition, values, props);
            }

            // Decimal values keep their exact decimal form instead of a binary floating-point
            // value.
            if (reader.IsStartElement(CmisConstants.Elements.PropertyDecimal, CmisConstants.CmisCoreNamespace))
            {
                IDictionary<string, object> props = null;
                var values = new List<decimal>();

                reader.ReadStartElement();
                if (!isEmptyElement)
                {
                    while (reader.IsStartElement(CmisConstants.Elements.Value, CmisConstants.CmisCoreNamespace))
                    {
                        // The XML decimal format is used, so 1.50 is read as a decimal equal to
                        // 1.5.
                        var value = reader.ReadElementContentAsDecimal(CmisConstants.Elements.Value, CmisConstants.CmisCoreNamespace);
                        values.Add(value);
                    }

                    props = ReadAny(reader);
                    reader.ReadEndElement();
                }
                return new PropertyDecimal(propertyDefinition, values, props);
            }

            // Html values are read as plain text; markup inside a value element makes
            // ReadElementContentAsString throw, because that call does not accept child elements.
            if (reader.IsStartElement(CmisConstants.Elements.PropertyHtml, CmisConstants.CmisCoreNamespace))
            {
                IDictionary<string, object> props = null;
                var values = new List<string>();

                reader.ReadStartElement();
                if (!isEmptyElement)
                {
                    while (reader.IsStartElement(CmisConstants.Elements.Value, CmisConstants.CmisCoreNamespace))
                    {
                        var value = reader.ReadElementContentAsString(CmisConstants.Elements.Value, CmisConstants.CmisCoreNamespace);
                        values.Add(value);
                    }

                    props = ReadAny(reader);
                    reader.ReadEndElement();
                }
                return new PropertyHtml(propertyDefinition, values, props);
            }

            // String values are read the same way as the id, html and uri types, differing only in
            // the property class created.
            if (reader.IsStartElement(CmisConstants.Elements.PropertyString, CmisConstants.CmisCoreNamespace))
            {
                IDictionary<string, object> props = null;
                var values = new List<string>();

                reader.ReadStartElement();
                if (!isEmptyElement)
                {
                    while (reader.IsStartElement(CmisConstants.Elements.Value, CmisConstants.CmisCoreNamespace))
                    {
                        var value = reader.ReadElementContentAsString(CmisConstants.Elements.Value, CmisConstants.CmisCoreNamespace);
                        values.Add(value);
                    }

                    props = ReadAny(reader);
                    reader.ReadEndElement();
                }
                return new PropertyString(propertyDefinition, values, props);
            }

            // Uri values stay strings; nothing here checks that they form a valid URI.
            if (reader.IsStartElement(CmisConstants.Elements.PropertyUri, CmisConstants.CmisCoreNamespace))
            {
                IDictionary<string, object> props = null;
                var values = new List<string>();

                reader.ReadStartElement();
                if (!isEmptyElement)
                {
                    while (reader.IsStartElement(CmisConstants.Elements.Value, CmisConstants.CmisCoreNamespace))
                    {
                        var value = reader.ReadElementContentAsString(CmisConstants.Elements.Value, CmisConstants.CmisCoreNamespace);
                        values.Add(value);
                    }

                    props = ReadAny(reader);
                    reader.ReadEndElement();
                }

                return new PropertyUri(propertyDefinition, values, props);
            }

            // Reached only when no branch matched; the names of all eight allowed elements are
            // joined with commas for the error message.
            var listOfPossibleElements = string.Join(",",
                                                     CmisConstants.Elements.PropertyUri,
                                                     CmisConstants.Elements.PropertyBoolean,
                                                     CmisConstants.Elements.PropertyId,
                                                     CmisConstants.Elements.PropertyString,
                                                     CmisConstants.Elements.PropertyInteger,
                                                     CmisConstants.Elements.PropertyHtml,
                                                     CmisConstants.Elements.PropertyDecimal,
                                                     CmisConstants.Elements.PropertyDateTime);
            // Reports the parent element, the unexpected element name taken from reader.LocalName,
            // and the allowed names in the core namespace.
            throw CreateXmlExceptionWithCurrentLineInfo(reader, string.Format(
                CmisSerializerExceptionMessages.Element0FromNamespace1HasInvalidChildElement2ListOfPossibleElements3FromNamespace4,
                parentElemenetLocalName, parentElemenetNamespace, reader.LocalName, listOfPossibleElements, CmisConstants.CmisCoreNamespace), null);
        }

        /// <summary>
        /// Lazily yields the property definitions found at the reader's position, so nothing is
        /// read until the result is enumerated. The caller must finish enumerating before reading
        /// on with the same reader, because each step of the enumeration moves the reader forward.
        /// </summary>
        protected virtual IEnumerable<IPropertyDefinition> ReadPropertyDefinitions(XmlReader reader, string localNamespace)
        {
            while (reader.IsStartElement(CmisConstants.Elements.PropertyStringDefinition, localNamespace) ||
                   reader.IsStartElement(CmisConstants.Elements.PropertyDecimalDefinition, localNamespace) ||
                   reader.IsStartElement(CmisConstants.Elements.PropertyIntegerDefinition, localNamespace) ||
                   reader.IsStartElement(CmisConstants.Elements.PropertyUriDefinition, localNamespace) ||
                   reader.IsStartElement(CmisConstants.Elements.PropertyBooleanDefinition, localNamespace) ||
                   reader.IsStartElement(CmisConstants.Elements.PropertyDateTimeDefinition, localNamespace) ||
                   reader.IsStartElement(CmisConstants.Elements.PropertyHtmlDefinition, localNamespace) ||
                   reader.IsStartElement(CmisConstants.Elements.PropertyIdDefinition, localNamespace))
            {
                // ReadPropertyDefinition reads the run of definition elements and stops at the
                // first other element, which also ends this loop.
                foreach (var propertyDefinition in ReadPropertyDefinition(reader, localNamespace))
                {
                    // Each definition is passed on as soon as ReadPropertyDefinition yields it.
                    yield return propertyDefinition;
                }
            }
        }

        /// <summary>
        /// Reads a query request: a repository id and a statement, both required, followed by the
        /// optional query flags and then the extension.
        /// </summary>
        protected virtual QueryRequest ReadQuery(XmlReader reader)
        {
            if (reader == null)
            {
                throw new ArgumentNullException("reader");
            }

            if (!reader.IsStartElement(CmisConstants.Elements.Query, CmisConstants.CmisMessageNamespace))
            {
                throw CreateXmlExceptionWithCurrentLineInfo(reader, string.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected,
                    CmisConstants.Elements.Query, CmisConstants.CmisMessageNamespace), null);
            }

            // Consumes the query start tag; no empty-element case is handled here, since the
            // repository id that follows is required.
            reader.ReadStartElement();

            // The optional settings stay null when their element is absent, so a caller can tell
            // an omitted flag from false or zero.
            bool? searchAllVersions = null;
            bool? includeAllowableActions = null;
            IncludeRelationships? includeRelationships = null;
            string renditionFilter = null;
            int? maxItems = null;
            int? skipCount = null;

            // Checked before the lambda runs, so a missing repository id is reported at the
            // position right after the query start tag.
            if (!reader.IsStartElement(CmisConstants.Elements.RepositoryId, CmisConstants.CmisMessageNamespace))
            {
                throw CreateXmlExceptionWithCurrentLineInfo(reader, string.Format(
                    CmisSerializerExceptionMessages.Element0FromNamespace1Expected, CmisConstants.Elements.RepositoryId,
                    CmisConstants.CmisMessageNamespace), null);
            }

            // Declared outside the lambda because the lambda assigns them and the constructor call
            // after it reads them.
            RepositoryId repositoryId = null;
            string statement = null;
            IDictionary<string, object> extension = null;
            // Every body read runs inside this lambda, which is handed to
            // WrapReadExceptionIntoXmlException together with the reader.
            WrapReadExceptionIntoXmlException(reader, () =>
                                                           {
                                                               // The string is assigned to a RepositoryId, which
                                                               // relies on a conversion from string that
                                                               // RepositoryId provides; the read moves the reader
                                                               // past the element.
                                                               repositoryId = reader.ReadElementContentAsString();
                                                               if (!reader.IsStartElement(CmisConstants.Elements.Statement, CmisConstants.CmisMessageNamespace))
                                                               {
                                                                   throw CreateXmlExceptionWithCurrentLineInfo(reader, string.Format(
                                                                                CmisSerializerExceptionMessages.Element0FromNamespace1Expected, CmisConstants.Elements.Statement,
                                                                                CmisConstants.CmisMessageNamespace), null);
                                                               }
                                                               statement = reader.ReadElementContentAsString();

                                                               // Each optional element is checked once and in this
                                                               // fixed order, so an element out of order is not
                                                               // matched here and is left for the reads that
                                                               // follow.
                                                               if (IsStartElementWithoutNill(reader, CmisConstants.Elements.SearchAllVersions, CmisConstants.CmisMessageNamespace))
                                                               {
                                                                   searchAllVersions = reader.ReadElementContentAsBoolean();
                                                               }
                                                               if (IsStartElementWithoutNill(reader, CmisConstants.Elements.IncludeAllowableActions, CmisConstants.CmisMessageNamespace))
                                                               {
                                                                   includeAllowableActions = reader.ReadElementContentAsBoolean();
                                                               }
                                                               if (IsStartElementWithoutNill(reader, CmisConstants.Elements.IncludeRelationships, CmisConstants.CmisMessageNamespace))
                                                               {
                                                                   // The enum is parsed by
                                                                   // ReadIncludeRelationshipsEnum, which is given the
                                                                   // element's name and namespace.
                                                                   includeRelationships = ReadIncludeRelationshipsEnum(reader, CmisConstants.Elements.IncludeRelationships,
                                                                                                                       CmisConstants.CmisMessageNamespace);
                                                               }
                                                               if (IsStartElementWithoutNill(reader, CmisConstants.Elements.RenditionFilter, CmisConstants.CmisMessageNamespace))
                                                               {
                                                                   renditionFilter = reader.ReadElementContentAsString();
                                                               }
                                                               // MaxItems and skipCount are read as Int32, so
                                                               // non-numeric text throws.
                                                               if (IsStartElementWithoutNill(reader, CmisConstants.Elements.MaxItems, CmisConstants.CmisMessageNamespace))
                                                               {
                                                                   maxItems = reader.ReadElementContentAsInt();
                                                               }
                                                               if (IsStartElementWithoutNill(reader, CmisConstants.Elements.SkipCount, CmisConstants.CmisMessageNamespace))
                                                               {
                                                                   skipCount = reader.ReadElementContentAsInt();
                                                               }

                                                               // Whatever is left inside the query element is
                                                               // handed to ReadExtension as the request's extension
                                                               // data.
                                                               extension = ReadExtension(reader);
                                                           });
            // Closes the query element; it expects the reader to be on its end tag once the
            // extension has been read.
            reader.ReadEndElement();
            return new QueryRequest(repositoryId, statement, searchAllVersions, includeAllowableActions, includeRelationships,
                                    renditionFilter, maxItems, skipCount, extension);
        }

        /// <summary>
        /// Reads a query response whose objects element holds repeated inner objects elements,
        /// followed by hasMoreItems, an optional numItems and any extension elements, all inside
        /// that outer objects element.
        /// </summary>
        protected virtual QueryResponse ReadQueryResponse(XmlReader reader)
        {
            if (reader == null)
            {
                throw new ArgumentNullException("reader");
            }

            if (!reader.IsStartElement(CmisConstants.Elements.QueryResponse, CmisConstants.CmisMessageNamespace))
            {
                throw CreateXmlExceptionWithCurrentLineInfo(reader, string.Format(
                    CmisSerializerExceptionMessages.Element0FromNamespace1Expected, CmisConstants.Elements.QueryResponse,
                    CmisConstants.CmisMessageNamespace), null);
            }

            reader.ReadStartElement();

            var objectTypes = new List<ObjectInfo>();
            // Starts at 0 rather than null, so a response without numItems is built with a count
            // of 0.
            int? numItems = 0;

            // The outer objects element is required, and its start tag is consumed here before the
            // inner elements are read.
            if (!reader.IsStartElement(CmisConstants.Elements.Objects, CmisConstants.CmisMessageNamespace))
            {
                throw CreateXmlExceptionWithCurrentLineInfo(reader, string.Format(
                    CmisSerializerExceptionMessages.Element0FromNamespace1Expected, CmisConstants.Elements.Objects,
                    CmisConstants.CmisMessageNamespace), null);
            }
            // From here until the first of the two ReadEndElement calls, the reader is inside the
            // outer objects element.
            reader.ReadStartElement();

            bool hasMoreItems = false;
            IDictionary<string, object> extension = null;
            WrapReadExceptionIntoXmlException(reader, () =>
                                                           {
                                                               // Inner elements share the name of their container;
                                                               // each is read by ReadObjectInfo, which gets that
                                                               // name for its own error messages.
                                                               while (reader.IsStartElement(CmisConstants.Elements.Objects, CmisConstants.CmisMessageNamespace))
                                                               {
                                                                   objectTypes.Add(ReadObjectInfo(reader, CmisConstants.Elements.Objects, CmisConstants.CmisMessageNamespace));
                                                               }

                                                               // hasMoreItems is required after the object list,
                                                               // and its absence is reported at the current
                                                               // position.
                                                               if (!reader.IsStartElement(CmisConstants.Elements.HasMoreItems, CmisConstants.CmisMessageNamespace))
                                                               {
                                                                   throw CreateXmlExceptionWithCurrentLineInfo(reader,
                                                                                                               string.Format(
                                                                                                                   CmisSerializerExceptionMessages.
                                                                                                                       Element0FromNamespace1Expected,
                                                                                                                   CmisConstants.Elements.HasMoreItems,
                                                                                                                   CmisConstants.CmisMessageNamespace), null);
                                                               }
                                                               hasMoreItems = reader.ReadElementContentAsBoolean();

                                                               // A plain IsStartElement check is used here, unlike
                                                               // the optional elements of the request readers.
                                                               if (reader.IsStartElement(CmisConstants.Elements.NumItems, CmisConstants.CmisMessageNamespace))
                                                               {
                                                                   numItems = reader.ReadElementContentAsInt();
                                                               }

                                                               // ReadAny collects any children left inside the
                                                               // outer objects element.
                                                               extension = ReadAny(reader);
                                                           });
            // Closes the outer objects element.
            reader.ReadEndElement();
            // Closes the query response element itself; the two calls must stay in this order to
            // match the nesting.
            reader.ReadEndElement();

            return new QueryResponse(objectTypes, hasMoreItems, numItems, extension);
        }

        /// <summary>
        /// Reads a remove-object-from-folder request: a repository id and an object id, both
        /// required, then an optional folder id and the extension.
        /// </summary>
        protected virtual RemoveObjectFromFolderRequest ReadRemoveObjectFromFolder(XmlReader reader)
        {
            if (reader == null)
            {
                throw new ArgumentNullException("reader");
            }

            if (!reader.IsStartElement(CmisConstants.Elements.RemoveObjectFromFolder, CmisConstants.CmisMessageNamespace))
            {
                throw CreateXmlExceptionWithCurrentLineInfo(reader, string.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected,
                    CmisConstants.Elements.RemoveObjectFromFolder, CmisConstants.CmisMessageNamespace), null);
            }

            reader.ReadStartElement();

            if (!reader.IsStartElement(CmisConstants.Elements.RepositoryId, CmisConstants.CmisMessageNamespace))
            {
                throw CreateXmlExceptionWithCurrentLineInfo(reader, string.Format(
                    CmisSerializerExceptionMessages.Element0FromNamespace1Expected, CmisConstants.Elements.RepositoryId,
                    CmisConstants.CmisMessageNamespace), null);
            }

            RepositoryId repositoryId = null;
            ObjectId objectId = null;
            FolderId folderId = null;
            IDictionary<string, object> extension = null;
            WrapReadExceptionIntoXmlException(reader, () =>
                                                           {
                                                               // The repository id has already been checked outside
                                                               // the lambda, so reading it here consumes that
                                                               // element.
                                                               repositoryId = reader.ReadElementContentAsString();
                                                               if (!reader.IsStartElement(CmisConstants.Elements.ObjectId, CmisConstants.CmisMessageNamespace))
                                                               {
                                                                   throw CreateXmlExceptionWithCurrentLineInfo(reader, string.Format(
                                                                                CmisSerializerExceptionMessages.Element0FromNamespace1Expected, CmisConstants.Elements.ObjectId,
                                                                                CmisConstants.CmisMessageNamespace), null);
                                                               }
                                                               objectId = reader.ReadElementContentAsString();
                                                               // The folder id is optional and stays null when its
                                                               // element is absent.
                                                               if (IsStartElementWithoutNill(reader, CmisConstants.Elements.FolderId, CmisConstants.CmisMessageNamespace))
                                                               {
                                                                   folderId = reader.ReadElementContentAsString();
                                                               }

                                                               // Anything left inside the request element goes to
                                                               // ReadExtension.
                                                               extension = ReadExtension(reader);
                                                           });
            // Closes the request element after the extension.
            reader.ReadEndElement();
            return new RemoveObjectFromFolderRequest(repositoryId, objectId, folderId, extension);
        }

        /// <summary>
        /// Reads a remove-object-from-folder response, whose only possible content is an extension.
        /// </summary>
        protected virtual RemoveObjectFromFolderResponse ReadRemoveObjectFromFolderResponse(XmlReader reader)
        {
            if (reader == null)
            {
                throw new ArgumentNullException("reader");
            }

            if (!reader.IsStartElement(CmisConstants.Elements.RemoveObjectFromFolderResponse,
                                      CmisConstants.CmisMessageNamespace))
            {
                throw CreateXmlExceptionWithCurrentLineInfo(reader, string.Format(
                    CmisSerializerExceptionMessages.Element0FromNamespace1Expected,
                    CmisConstants.Elements.RemoveObjectFromFolderResponse, CmisConstants.CmisMessageNamespace), null);
            }

            // Captured before ReadStartElement; for an empty element that call consumes the whole
            // element, so no end tag may be read.
            var isNotEmpty = !reader.IsEmptyElement;
            reader.ReadStartElement();

            IDictionary<string, object> extension = null;
            // For an empty response element the extension stays null.
            if (isNotEmpty)
            {
                WrapReadExceptionIntoXmlException(reader, () => { extension = ReadExtension(reader); });
                reader.ReadEndElement();
            }
            // The response carries only the extension, which may be null.
            return new RemoveObjectFromFolderResponse(extension);
        }
        /// <summary>
        /// Reads an append-content-stream request: a repository id and an object id, both required,
        /// optional isLastChunk and change token, then the content stream and the extension.
        /// </summary>
        protected virtual AppendContentStreamRequest ReadAppendContentStream(XmlReader reader)
        {
            if (reader == null)
            {
                throw new ArgumentNullException("reader");
            }

            if (!reader.IsStartElement(CmisConstants.Elements.AppendContentStream, CmisConstants.CmisMessageNamespace))
            {
                throw CreateXmlExceptionWithCurrentLineInfo(reader, string.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected,
                    CmisConstants.Elements.AppendContentStream, CmisConstants.CmisMessageNamespace), null);
            }

            reader.ReadStartElement();

            // Left null when their optional elements are absent.
            bool? isLastChunk = null;
            string changeToken = null;

            if (!reader.IsStartElement(CmisConstants.Elements.RepositoryId, CmisConstants.CmisMessageNamespace))
            {
                throw CreateXmlExceptionWithCurrentLineInfo(reader, string.Format(
                    CmisSerializerExceptionMessages.Element0FromNamespace1Expected, CmisConstants.Elements.RepositoryId,
                    CmisConstants.CmisMessageNamespace), null);
            }

            RepositoryId repositoryId = null;
            ObjectId objectId = null;
            IContentStream contentStream = null;
            IDictionary<string, object> extension = null;
            WrapReadExceptionIntoXmlException(reader, () =>
                                                           {
                                                               repositoryId = reader.ReadElementContentAsString();
                                                               if (!reader.IsStartElement(CmisConstants.Elements.ObjectId, CmisConstants.CmisMessageNamespace))
                                                               {
                                                                   throw CreateXmlExceptionWithCurrentLineInfo(reader, string.Format(
                                                                                CmisSerializerExceptionMessages.Element0FromNamespace1Expected, CmisConstants.Elements.ObjectId,
                                                                                CmisConstants.CmisMessageNamespace), null);
                                                               }
                                                               objectId = reader.ReadElementContentAsString();

                                                               // isLastChunk is read as a boolean, so text that is
                                                               // not a valid XML boolean throws.
                                                               if (IsStartElementWithoutNill(reader, CmisConstants.Elements.IsLastChunk, CmisConstants.CmisMessageNamespace))
                                                               {
                                                                   isLastChunk = reader.ReadElementContentAsBoolean();
                                                               }
                                                               if (IsStartElementWithoutNill(reader, CmisConstants.Elements.ChangeToken, CmisConstants.CmisMessageNamespace))
                                                               {
                                                                   changeToken = reader.ReadElementContentAsString();
                                                               }

                                                               // The content stream is read by ReadContentStream,
                                                               // which is given the content-stream element name
                                                               // after the optional elements have been checked.
                                                               contentStream = ReadContentStream(reader, CmisConstants.Elements.ContentStream);
                                                               // Read after the content stream so that extension
                                                               // elements come last, just before the request's end
                                                               // tag.
                                                               extension = ReadExtension(reader);
                                                           });
            reader.ReadEndElement();
            return new AppendContentStreamRequest(repositoryId, objectId, isLastChunk, changeToken, contentStream, extension);
        }

        /// <summary>
        /// Reads an append-content-stream response: a required object id, an optional change token,
        /// then the extension.
        /// </summary>
        protected virtual AppendContentStreamResponse ReadAppendContentStreamResponse(XmlReader reader)
        {
            if (reader == null)
            {
                throw new ArgumentNullException("reader");
            }

            if (!reader.IsStartElement(CmisConstants.Elements.AppendContentStreamResponse, CmisConstants.CmisMessageNamespace))
            {
                throw CreateXmlExceptionWithCurrentLineInfo(reader, string.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected,
                    CmisConstants.Elements.AppendContentStreamResponse, CmisConstants.CmisMessageNamespace), null);
            }

            reader.ReadStartElement();

            // This response starts directly with the object id; it has no repository id.
            if (!reader.IsStartElement(CmisConstants.Elements.ObjectId, CmisConstants.CmisMessageNamespace))
            {
                throw CreateXmlExceptionWithCurrentLineInfo(reader, string.Format(
                    CmisSerializerExceptionMessages.Element0FromNamespace1Expected, CmisConstants.Elements.ObjectId,
                    CmisConstants.CmisMessageNamespace), null);
            }

            ObjectId objectId = null;
            string changeToken = null;
            IDictionary<string, object> extension = null;
            WrapReadExceptionIntoXmlException(reader, () =>
            {
                objectId = reader.ReadElementContentAsString();

                // A plain IsStartElement check guards the optional change token.
                if (reader.IsStartElement(CmisConstants.Elements.ChangeToken, CmisConstants.CmisMessageNamespace))
                {
                    // This overload also checks the element's name and namespace while it reads
                    // the text.
                    changeToken = reader.ReadElementContentAsString(CmisConstants.Elements.ChangeToken,
                        CmisConstants.CmisMessageNamespace);
                }

                extension = ReadExtension(reader);
            });
            reader.ReadEndElement();
            return new AppendContentStreamResponse(objectId, changeToken, extension);
        }
        /// <summary>
        /// Reads a set-content-stream request: a repository id and an object id, both required,
        /// optional overwrite flag and change token, then the content stream and the extension.
        /// </summary>
        protected virtual SetContentStreamRequest ReadSetContentStream(XmlReader reader)
        {
            if (reader == null)
            {
                throw new ArgumentNullException("reader");
            }

            if (!reader.IsStartElement(CmisConstants.Elements.SetContentStream, CmisConstants.CmisMessageNamespace))
            {
                throw CreateXmlExceptionWithCurrentLineInfo(reader, string.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected,
                    CmisConstants.Elements.SetContentStream, CmisConstants.CmisMessageNamespace), null);
            }

            reader.ReadStartElement();

            bool? overwriteFlag = null;
            string changeToken = null;
            IDictionary<string, object> extension = null;
            if (!reader.IsStartElement(CmisConstants.Elements.RepositoryId, CmisConstants.CmisMessageNamespace))
            {
                throw CreateXmlExceptionWithCurrentLineInfo(reader, string.Format(
                    CmisSerializerExceptionMessages.Element0FromNamespace1Expected, CmisConstants.Elements.RepositoryId,
                    CmisConstants.CmisMessageNamespace), null);
            }

            RepositoryId repositoryId = null;
            // The object id is held as a DocumentId, assigned from the string read below through
            // DocumentId's conversion from string.
            DocumentId objectId = null;
            IContentStream contentStream = null;
            WrapReadExceptionIntoXmlException(reader, () =>
                                                           {
                                                               repositoryId = reader.ReadElementContentAsString();
                                                               if (!reader.IsStartElement(CmisConstants.Elements.ObjectId, CmisConstants.CmisMessageNamespace))
                                                               {
                                                                   throw CreateXmlExceptionWithCurrentLineInfo(reader, string.Format(
                                                                                CmisSerializerExceptionMessages.Element0FromNamespace1Expected,
                                                                                CmisConstants.Elements.ObjectId, CmisConstants.CmisMessageNamespace), null);
                                                               }
                                                               objectId = reader.ReadElementContentAsString();

                                                               // The overwrite flag stays null when absent, which
                                                               // is distinct from an explicit false.
                                                               if (IsStartElementWithoutNill(reader, CmisConstants.Elements.OverwriteFlag, CmisConstants.CmisMessageNamespace))
                                                               {
                                                                   overwriteFlag = reader.ReadElementContentAsBoolean();
                                                               }
                                                               if (IsStartElementWithoutNill(reader, CmisConstants.Elements.ChangeToken, CmisConstants.CmisMessageNamespace))
                                                               {
                                                                   changeToken = reader.ReadElementContentAsString();
                                                               }

                                                               // The content stream follows the optional elements,
                                                               // as in the append request.
                                                               contentStream = ReadContentStream(reader, CmisConstants.Elements.ContentStream);
                                                               extension = ReadExtension(reader);
                                                           });
            // Closes the request element; the reader then sits just past it for the caller.
            reader.ReadEndElement();
            return new SetContentStreamRequest(repositoryId, objectId, overwriteFlag, changeToken, contentStream, extension);
        }
    }
}
