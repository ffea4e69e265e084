/*
 * Turns CMIS messaging XML into request and response objects for setting and deleting content
 * streams, updating properties and updating types, and into type definitions. Each reader method
 * checks that the reader is on its wrapper element in the message namespace and steps inside. It
 * then reads the children in a fixed order with the forward-only XmlReader, consumes the closing
 * tag and builds the result from locals captured along the way. ReadType is shared by
 * ReadUpdateType and ReadUpdateTypeResponse; it reads core-namespace children and yields document,
 * folder or relationship definitions. Callers must place the reader on the expected start element,
 * and a successful call leaves it just past the matching end element.
 */
using System;
using System.Collections.Generic;
using System.IO;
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
        /// Reads a setContentStreamResponse in this order: a required objectId, an optional
        /// changeToken, then extension content. IsStartElement first moves to content, so
        /// whitespace or comments before the tag are skipped.
        /// </summary>
        protected virtual SetContentStreamResponse ReadSetContentStreamResponse(XmlReader reader)
        {
            if (reader == null) throw new ArgumentNullException(nameof(reader));

            // ReadStartElement with no arguments accepts any element, so this check is what ties
            // the method to the expected name and namespace. A mismatch fails with the reader's
            // current line information.
            if (!reader.IsStartElement(CmisConstants.Elements.SetContentStreamResponse, CmisConstants.CmisMessageNamespace))
            {
                throw CreateXmlExceptionWithCurrentLineInfo(
                    reader,
                    string.Format(
                        CmisSerializerExceptionMessages.Element0FromNamespace1Expected,
                        CmisConstants.Elements.SetContentStreamResponse, CmisConstants.CmisMessageNamespace),
                    null);
            }
            reader.ReadStartElement();

            // objectId is checked here, before the wrapped block, so a missing objectId fails
            // straight through CreateXmlExceptionWithCurrentLineInfo rather than from inside
            // WrapReadExceptionIntoXmlException.
            if (!reader.IsStartElement(CmisConstants.Elements.ObjectId, CmisConstants.CmisMessageNamespace))
            {
                throw CreateXmlExceptionWithCurrentLineInfo(
                    reader,
                    string.Format(
                        CmisSerializerExceptionMessages.Element0FromNamespace1Expected,
                        CmisConstants.Elements.ObjectId, CmisConstants.CmisMessageNamespace),
                    null);
            }

            // These locals start null and are assigned inside the lambda that captures them. They
            // are read only after WrapReadExceptionIntoXmlException returns.
            ObjectId objectId = null;
            string changeToken = null;
            IDictionary<string, object> extension = null;

            WrapReadExceptionIntoXmlException(
                reader,
                () =>
                {
                    // ReadElementContentAsString returns the element's text and moves past its end
                    // tag, which leaves the reader on the next sibling. Assigning the string to an
                    // ObjectId relies on an implicit conversion that the type defines.
                    objectId = reader.ReadElementContentAsString();
                    if (reader.IsStartElement(CmisConstants.Elements.ChangeToken, CmisConstants.CmisMessageNamespace))
                    {
                        // This overload also checks the element name and namespace before reading.
                        // When no changeToken element is present, changeToken stays null.
                        changeToken = reader.ReadElementContentAsString(
                            CmisConstants.Elements.ChangeToken,
                            CmisConstants.CmisMessageNamespace);
                    }

                    // ReadExtension handles whatever trails the known children. It comes last
                    // because the next step expects the closing tag.
                    extension = this.ReadExtension(reader);
                });

            // Consumes the closing setContentStreamResponse tag. This succeeds only if every child
            // has already been read.
            reader.ReadEndElement();

            return new SetContentStreamResponse(objectId, changeToken, extension);
        }

        /// <summary>
        /// Reads a type definition. The wrapper element is localNameElem in the message namespace,
        /// while all of its children are in the core namespace. The children are read strictly in
        /// sequence: required id, localName and localNamespace; optional displayName, queryName and
        /// description; baseId; optional parentId; the boolean flags; optional typeMutability;
        /// property definitions; base-specific elements; and extensions. Only document, folder and
        /// relationship bases produce a result; every other base ends in an exception.
        /// </summary>
        protected virtual ITypeDefinition ReadType(XmlReader reader, string localNameElem)
        {
            if (reader == null) throw new ArgumentNullException(nameof(reader));

            if (!reader.IsStartElement(localNameElem, CmisConstants.CmisMessageNamespace))
            {
                throw CreateXmlExceptionWithCurrentLineInfo(
                    reader,
                    string.Format(
                        CmisSerializerExceptionMessages.Element0FromNamespace1Expected,
                        localNameElem, CmisConstants.CmisMessageNamespace),
                    null);
            }
            reader.ReadStartElement();

            // Optional text values stay null when their element is absent, and that null passes
            // unchanged into the built definition.
            string displayName = null;
            string queryName = null;
            string description = null;
            string parentTypeId = null;

            // Each required element is checked before it is read, so a gap in the sequence fails
            // with the name of the element that was expected at that point.
            if (!reader.IsStartElement(CmisConstants.Elements.Id, CmisConstants.CmisCoreNamespace))
            {
                throw CreateXmlExceptionWithCurrentLineInfo(
                    reader,
                    string.Format(
                        CmisSerializerExceptionMessages.Element0FromNamespace1Expected,
                        CmisConstants.Elements.Id, CmisConstants.CmisCoreNamespace),
                    null);
            }

            // id and localName are read as plain text with no nil handling, unlike localNamespace
            // below.
            string id = reader.ReadElementContentAsString();

            if (!reader.IsStartElement(CmisConstants.Elements.LocalName, CmisConstants.CmisCoreNamespace))
            {
                throw CreateXmlExceptionWithCurrentLineInfo(
                    reader,
                    string.Format(
                        CmisSerializerExceptionMessages.Element0FromNamespace1Expected,
                        CmisConstants.Elements.LocalName, CmisConstants.CmisCoreNamespace),
                    null);
            }

            string localName = reader.ReadElementContentAsString();

            // The localNamespace element must be present even if its value turns out to be nil.
            // The presence check and the nil check are separate steps.
            if (!reader.IsStartElement(CmisConstants.Elements.LocalNamespace, CmisConstants.CmisCoreNamespace))
            {
                throw CreateXmlExceptionWithCurrentLineInfo(
                    reader,
                    string.Format(
                        CmisSerializerExceptionMessages.Element0FromNamespace1Expected,
                        CmisConstants.Elements.LocalNamespace, CmisConstants.CmisCoreNamespace),
                    null);
            }

            // localNamespace stays null unless IsStartElementWithoutNill accepts the element. Only
            // then is the element's text read.
            string localNamespace = null;
            if (this.IsStartElementWithoutNill(
                reader,
                CmisConstants.Elements.LocalNamespace,
                CmisConstants.CmisCoreNamespace))
            {
                localNamespace = reader.ReadElementContentAsString();
            }

            // Each optional element is tested exactly once at its position. Because the reader
            // cannot go back, an optional element placed out of order is not matched here and
            // meets a later check instead.
            if (reader.IsStartElement(CmisConstants.Elements.DisplayName, CmisConstants.CmisCoreNamespace))
            {
                displayName = reader.ReadElementContentAsString();
            }

            if (reader.IsStartElement(CmisConstants.Elements.QueryName, CmisConstants.CmisCoreNamespace))
            {
                queryName = reader.ReadElementContentAsString();
            }

            if (reader.IsStartElement(CmisConstants.Elements.Description, CmisConstants.CmisCoreNamespace))
            {
                description = reader.ReadElementContentAsString();
            }

            // baseId comes from ReadBaseIdEnum and drives both switches below. The first switch
            // chooses which extra elements are read, and the second chooses which definition class
            // is built.
            var baseId = this.ReadBaseIdEnum(reader, CmisConstants.Elements.BaseId, CmisConstants.CmisCoreNamespace);

            if (reader.IsStartElement(CmisConstants.Elements.ParentId, CmisConstants.CmisCoreNamespace))
            {
                parentTypeId = reader.ReadElementContentAsString();
            }

            if (!reader.IsStartElement(CmisConstants.Elements.Creatable, CmisConstants.CmisCoreNamespace))
            {
                throw CreateXmlExceptionWithCurrentLineInfo(
                    reader,
                    string.Format(
                        CmisSerializerExceptionMessages.Element0FromNamespace1Expected,
                        CmisConstants.Elements.Creatable, CmisConstants.CmisCoreNamespace),
                    null);
            }

            // ReadElementContentAsBoolean parses xs:boolean text, so "true" and "1" both give true
            // and "false" and "0" both give false.
            bool isCreatable = reader.ReadElementContentAsBoolean();

            if (!reader.IsStartElement(CmisConstants.Elements.Fileable, CmisConstants.CmisCoreNamespace))
            {
                throw CreateXmlExceptionWithCurrentLineInfo(
                    reader,
                    string.Format(
                        CmisSerializerExceptionMessages.Element0FromNamespace1Expected,
                        CmisConstants.Elements.Fileable, CmisConstants.CmisCoreNamespace),
                    null);
            }

            bool isFileable = reader.ReadElementContentAsBoolean();

            if (!reader.IsStartElement(CmisConstants.Elements.Queryable, CmisConstants.CmisCoreNamespace))
            {
                throw CreateXmlExceptionWithCurrentLineInfo(
                    reader,
                    string.Format(
                        CmisSerializerExceptionMessages.Element0FromNamespace1Expected,
                        CmisConstants.Elements.Queryable, CmisConstants.CmisCoreNamespace),
                    null);
            }

            bool isQueryable = reader.ReadElementContentAsBoolean();

            if (!reader.IsStartElement(CmisConstants.Elements.FulltextIndexed, CmisConstants.CmisCoreNamespace))
            {
                throw CreateXmlExceptionWithCurrentLineInfo(
                    reader,
                    string.Format(
                        CmisSerializerExceptionMessages.Element0FromNamespace1Expected,
                        CmisConstants.Elements.FulltextIndexed, CmisConstants.CmisCoreNamespace),
                    null);
            }

            bool isFulltextIndexed = reader.ReadElementContentAsBoolean();

            // The default is true, so a definition whose includedInSupertypeQuery element is
            // absent still reports the type as included.
            var isIncludedInSupertypeQuery = true;
            if (reader.IsStartElement(CmisConstants.Elements.IncludedInSupertypeQuery, CmisConstants.CmisCoreNamespace))
            {
                isIncludedInSupertypeQuery = reader.ReadElementContentAsBoolean();
            }

            // controllablePolicy and controllableACL are both required after the optional element.
            // Omitting either one stops the read here.
            if (!reader.IsStartElement(CmisConstants.Elements.ControllablePolicy, CmisConstants.CmisCoreNamespace))
            {
                throw CreateXmlExceptionWithCurrentLineInfo(
                    reader,
                    string.Format(
                        CmisSerializerExceptionMessages.Element0FromNamespace1Expected,
                        CmisConstants.Elements.ControllablePolicy, CmisConstants.CmisCoreNamespace),
                    null);
            }

            bool isControllablePolicy = reader.ReadElementContentAsBoolean();

            if (!reader.IsStartElement(CmisConstants.Elements.ControllableACL, CmisConstants.CmisCoreNamespace))
            {
                throw CreateXmlExceptionWithCurrentLineInfo(
                    reader,
                    string.Format(
                        CmisSerializerExceptionMessages.Element0FromNamespace1Expected,
                        CmisConstants.Elements.ControllableACL, CmisConstants.CmisCoreNamespace),
                    null);
            }

            bool isControllableAcl = reader.ReadElementContentAsBoolean();

            // depreceated, not needed as the type definition has the information
            if (reader.IsStartElement(CmisConstants.Elements.TypeMutability, CmisConstants.CmisCoreNamespace))
            {
                // Steps into typeMutability. Its three required booleans, create, update and
                // delete, must appear in that order for the reader to move past them.
                reader.ReadStartElement();

                if (!reader.IsStartElement(CmisConstants.Elements.Create, CmisConstants.CmisCoreNamespace))
                {
                    throw CreateXmlExceptionWithCurrentLineInfo(
                        reader,
                        string.Format(
                            CmisSerializerExceptionMessages.Element0FromNamespace1Expected,
                            CmisConstants.Elements.Create, CmisConstants.CmisCoreNamespace),
                        null);
                }

                var typeMutabilityCreatable = reader.ReadElementContentAsBoolean();

                if (!reader.IsStartElement(CmisConstants.Elements.Update, CmisConstants.CmisCoreNamespace))
                {
                    throw CreateXmlExceptionWithCurrentLineInfo(
                        reader,
                        string.Format(
                            CmisSerializerExceptionMessages.Element0FromNamespace1Expected,
                            CmisConstants.Elements.Update, CmisConstants.CmisCoreNamespace),
                        null);
                }

                var typeMutabilityUpdatable = reader.ReadElementContentAsBoolean();

                if (!reader.IsStartElement(CmisConstants.Elements.Delete, CmisConstants.CmisCoreNamespace))
                {
                    throw CreateXmlExceptionWithCurrentLineInfo(
                        reader,
                        string.Format(
                            CmisSerializerExceptionMessages.Element0FromNamespace1Expected,
                            CmisConstants.Elements.Delete, CmisConstants.CmisCoreNamespace),
                        null);
                }

                var typeMutabilityDeletable = reader.ReadElementContentAsBoolean();

                // ReadAny consumes any further content inside typeMutability, so that
                // ReadEndElement finds the closing tag.
                this.ReadAny(reader);

                reader.ReadEndElement();
            }

            // ToList enumerates the result at once. Any reads that ReadPropertyDefinitions
            // performs therefore happen here, before the base-specific elements that follow them
            // in the stream.
            var propertyDefinitions = this.ReadPropertyDefinitions(reader, CmisConstants.CmisCoreNamespace).ToList();

            // These are defaults for the base-specific values. Both lists stay null, not empty,
            // when no matching elements exist. isVersionable and contentStreamAllowed are
            // overwritten only in the document case, and only document definitions use them.
            List<string> allowedSourceTypes = null;
            List<string> allowedTargetTypes = null;
            bool isVersionable = true;
            ContentStreamAllowed contentStreamAllowed = ContentStreamAllowed.Allowed;

            // This first switch only consumes the elements that are specific to each base type.
            // The definition is built afterwards, because its initializer needs the extensions
            // that are read after these elements.
            switch (baseId)
            {
                case BaseTypeId.CmisDocument:
                    // For documents, versionable is required. It must be followed by
                    // contentStreamAllowed, which is parsed through ReadContentStreamAllowedEnum.
                    if (!reader.IsStartElement(CmisConstants.Elements.Versionable, CmisConstants.CmisCoreNamespace))
                    {
                        throw CreateXmlExceptionWithCurrentLineInfo(
                            reader,
                            string.Format(
                                CmisSerializerExceptionMessages.Element0FromNamespace1Expected,
                                CmisConstants.Elements.Versionable, CmisConstants.CmisCoreNamespace),
                            null);
                    }

                    isVersionable = reader.ReadElementContentAsBoolean();

                    contentStreamAllowed = this.ReadContentStreamAllowedEnum(
                        reader,
                        CmisConstants.Elements.ContentStreamAllowed,
                        CmisConstants.CmisCoreNamespace);

                    break;

                case BaseTypeId.CmisRelationship:
                    // Source and target types are repeated sibling elements. For example, two
                    // allowedSourceTypes elements followed by one allowedTargetTypes element give
                    // a two-item source list and a one-item target list. A relationship with
                    // neither element keeps both lists null.
                    if (reader.IsStartElement(CmisConstants.Elements.AllowedSourceTypes, CmisConstants.CmisCoreNamespace))
                    {
                        allowedSourceTypes = new List<string>();
                        // The loop stops at the first sibling with a different name, so every
                        // source type must come before any target type.
                        while (reader.IsStartElement(
                            CmisConstants.Elements.AllowedSourceTypes,
                            CmisConstants.CmisCoreNamespace))
                        {
                            string sourceTypeElement = reader.ReadElementContentAsString();
                            allowedSourceTypes.Add(sourceTypeElement);
                        }
                    }

                    // This is the same pattern as the source list. A target list is created only
                    // when at least one allowedTargetTypes element follows the sources.
                    if (reader.IsStartElement(CmisConstants.Elements.AllowedTargetTypes, CmisConstants.CmisCoreNamespace))
                    {
                        allowedTargetTypes = new List<string>();
                        while (reader.IsStartElement(
                            CmisConstants.Elements.AllowedTargetTypes,
                            CmisConstants.CmisCoreNamespace))
                        {
                            string targetTypeElement = reader.ReadElementContentAsString();
                            allowedTargetTypes.Add(targetTypeElement);
                        }
                    }

                    break;

                // These bases have no extra elements at this point, so the reader moves straight
                // on to extensions.
                case BaseTypeId.CmisFolder:
                case BaseTypeId.CmisPolicy:
                case BaseTypeId.CmisItem:
                case BaseTypeId.CmisSecondary:
                    break;

                // Any other baseId value fails here, before the extensions or the closing tag are
                // read.
                default:
                    throw CreateXmlExceptionWithCurrentLineInfo(
                        reader,
                        string.Format(
                            CmisSerializerExceptionMessages.IsNotAValidValue0ForElement1OfNamespace2,
                            baseId, CmisConstants.Elements.BaseId, CmisConstants.CmisCoreNamespace),
                        null);
            }

            // ReadAny collects the remaining content of the type element as extensions. The
            // closing tag is consumed next, so all reading is finished before any object is built.
            var extensions = this.ReadAny(reader);
            reader.ReadEndElement();

            // result is declared as TypeDefinitionBase so that AddPropertyDefinition can be called
            // on every built definition, whatever its base type.
            TypeDefinitionBase result = null;

            // Policy, item and secondary bases reach this switch with the whole element already
            // read, and they throw here with a fixed message. The reader is therefore already past
            // the type element when that exception is raised.
            switch (baseId)
            {
                case BaseTypeId.CmisDocument:
                    // Only document definitions receive isVersionable and contentStreamAllowed.
                    result = new DocumentTypeDefinition
                    {
                        Id = id,
                        LocalName = localName,
                        LocalNamespace = localNamespace,
                        DisplayName = displayName,
                        QueryName = queryName,
                        Description = description,
                        ParentTypeId = parentTypeId,
                        IsCreatable = isCreatable,
                        IsFileable = isFileable,
                        IsQueryable = isQueryable,
                        IsFulltextIndexed = isFulltextIndexed,
                        IsIncludedInSupertypeQuery = isIncludedInSupertypeQuery,
                        IsControllablePolicy = isControllablePolicy,
                        IsControllableAcl = isControllableAcl,
                        ContentStreamAllowed = contentStreamAllowed,
                        IsVersionable = isVersionable,
                        Extensions = extensions,
                    };
                    break;
                case BaseTypeId.CmisFolder:
                    // Folder definitions take only the common values and the extensions.
                    result = new FolderTypeDefinition
                    {
                        Id = id,
                        LocalName = localName,
                        LocalNamespace = localNamespace,
                        DisplayName = displayName,
                        QueryName = queryName,
                        Description = description,
                        ParentTypeId = parentTypeId,
                        IsCreatable = isCreatable,
                        IsFileable = isFileable,
                        IsQueryable = isQueryable,
                        IsFulltextIndexed = isFulltextIndexed,
                        IsIncludedInSupertypeQuery = isIncludedInSupertypeQuery,
                        IsControllablePolicy = isControllablePolicy,
                        IsControllableAcl = isControllableAcl,
                        Extensions = extensions,
                    };
                    break;
                case BaseTypeId.CmisRelationship:
                    // The lists are passed exactly as read, so a null list goes into
                    // AllowedSourceTypeIds or AllowedTargetTypeIds unchanged.
                    result = new RelationshipTypeDefinition
                    {
                        Id = id,
                        LocalName = localName,
                        LocalNamespace = localNamespace,
                        DisplayName = displayName,
                        QueryName = queryName,
                        Description = description,
                        ParentTypeId = parentTypeId,
                        IsCreatable = isCreatable,
                        IsFileable = isFileable,
                        IsQueryable = isQueryable,
                        IsFulltextIndexed = isFulltextIndexed,
                        IsIncludedInSupertypeQuery = isIncludedInSupertypeQuery,
                        IsControllablePolicy = isControllablePolicy,
                        IsControllableAcl = isControllableAcl,
                        AllowedSourceTypeIds = allowedSourceTypes,
                        AllowedTargetTypeIds = allowedTargetTypes,
                        Extensions = extensions,
                    };
                    break;
                case BaseTypeId.CmisPolicy:
                    // These three messages are literal text rather than entries from
                    // CmisSerializerExceptionMessages.
                    throw CreateXmlExceptionWithCurrentLineInfo(
                        reader, "cmisTypePolicyDefinitionType element is not supported by serializer.", null);
                case BaseTypeId.CmisItem:
                    throw CreateXmlExceptionWithCurrentLineInfo(
                        reader, "cmisTypeItemDefinitionType element is not supported by serializer.", null);
                case BaseTypeId.CmisSecondary:
                    throw CreateXmlExceptionWithCurrentLineInfo(
                        reader, "cmisTypeSecondaryDefinitionType element is not supported by serializer.", null);
                default:
                    throw CreateXmlExceptionWithCurrentLineInfo(
                        reader,
                        string.Format(
                            CmisSerializerExceptionMessages.IsNotAValidValue0ForElement1OfNamespace2,
                            baseId, CmisConstants.Elements.BaseId, CmisConstants.CmisCoreNamespace),
                        null);
            }

            // Property definitions are attached after construction, one call at a time, in the
            // order they were read from the stream.
            if (propertyDefinitions != null)
            {
                foreach (var p in propertyDefinitions)
                {
                    result.AddPropertyDefinition(p);
                }
            }

            return result;
        }

        /// <summary>
        /// Reads an updateProperties request in this order: required repositoryId and objectId, an
        /// optional changeToken, the properties element, then extension content. repositoryId is
        /// checked before the wrapped block, while objectId is checked inside it.
        /// </summary>
        protected virtual UpdatePropertiesRequest ReadUpdateProperties(XmlReader reader)
        {
            if (reader == null) throw new ArgumentNullException(nameof(reader));

            // ReadStartElement alone would accept any element, so the name and namespace are
            // checked first.
            if (!reader.IsStartElement(CmisConstants.Elements.UpdateProperties, CmisConstants.CmisMessageNamespace))
            {
                throw CreateXmlExceptionWithCurrentLineInfo(
                    reader,
                    string.Format(
                        CmisSerializerExceptionMessages.Element0FromNamespace1Expected,
                        CmisConstants.Elements.UpdateProperties, CmisConstants.CmisMessageNamespace),
                    null);
            }
            reader.ReadStartElement();

            string changeToken = null;

            if (!reader.IsStartElement(CmisConstants.Elements.RepositoryId, CmisConstants.CmisMessageNamespace))
            {
                throw CreateXmlExceptionWithCurrentLineInfo(
                    reader,
                    string.Format(
                        CmisSerializerExceptionMessages.Element0FromNamespace1Expected,
                        CmisConstants.Elements.RepositoryId, CmisConstants.CmisMessageNamespace),
                    null);
            }

            // These are filled inside the lambda and passed to the request constructor after the
            // closing tag has been read.
            RepositoryId repositoryId = null;
            ObjectId objectId = null;
            IPropertyDictionary propertyData = null;
            IDictionary<string, object> extension = null;

            WrapReadExceptionIntoXmlException(
                reader,
                () =>
                {
                    // The string is converted implicitly to RepositoryId. objectId below takes the
                    // same route to ObjectId.
                    repositoryId = reader.ReadElementContentAsString();

                    if (!reader.IsStartElement(CmisConstants.Elements.ObjectId, CmisConstants.CmisMessageNamespace))
                    {
                        throw CreateXmlExceptionWithCurrentLineInfo(
                            reader,
                            string.Format(
                                CmisSerializerExceptionMessages.Element0FromNamespace1Expected,
                                CmisConstants.Elements.ObjectId, CmisConstants.CmisMessageNamespace),
                            null);
                    }

                    objectId = reader.ReadElementContentAsString();

                    // changeToken goes through IsStartElementWithoutNill here, whereas the
                    // response readers in this class use plain IsStartElement. The value stays
                    // null unless that helper accepts the element.
                    if (this.IsStartElementWithoutNill(
                        reader,
                        CmisConstants.Elements.ChangeToken,
                        CmisConstants.CmisMessageNamespace))
                    {
                        changeToken = reader.ReadElementContentAsString();
                    }

                    // ReadProperties reads the properties element in the message namespace into
                    // the IPropertyDictionary that the request carries.
                    propertyData = this.ReadProperties(
                        reader,
                        CmisConstants.Elements.Properties,
                        CmisConstants.CmisMessageNamespace);

                    // Extensions must directly follow the properties element, because the closing
                    // updateProperties tag is expected next.
                    extension = this.ReadExtension(reader);
                });

            reader.ReadEndElement();

            return new UpdatePropertiesRequest(repositoryId, objectId, changeToken, propertyData, extension);
        }

        /// <summary>
        /// Reads an updatePropertiesResponse with the same layout as setContentStreamResponse: a
        /// required objectId, an optional changeToken and trailing extensions.
        /// </summary>
        protected virtual UpdatePropertiesResponse ReadUpdatePropertiesResponse(XmlReader reader)
        {
            if (reader == null) throw new ArgumentNullException(nameof(reader));

            if (!reader.IsStartElement(
                CmisConstants.Elements.UpdatePropertiesResponse,
                CmisConstants.CmisMessageNamespace))
            {
                throw CreateXmlExceptionWithCurrentLineInfo(
                    reader,
                    string.Format(
                        CmisSerializerExceptionMessages.Element0FromNamespace1Expected,
                        CmisConstants.Elements.UpdatePropertiesResponse, CmisConstants.CmisMessageNamespace),
                    null);
            }
            reader.ReadStartElement();

            string changeToken = null;

            // The objectId check sits outside the wrapped block, so its failure is thrown
            // directly.
            if (!reader.IsStartElement(CmisConstants.Elements.ObjectId, CmisConstants.CmisMessageNamespace))
            {
                throw CreateXmlExceptionWithCurrentLineInfo(
                    reader,
                    string.Format(
                        CmisSerializerExceptionMessages.Element0FromNamespace1Expected,
                        CmisConstants.Elements.ObjectId, CmisConstants.CmisMessageNamespace),
                    null);
            }

            ObjectId objectId = null;
            IDictionary<string, object> extension = null;

            WrapReadExceptionIntoXmlException(
                reader,
                () =>
                {
                    objectId = reader.ReadElementContentAsString();
                    // The name-checked overload at this point both verifies and reads changeToken
                    // in a single call.
                    if (reader.IsStartElement(CmisConstants.Elements.ChangeToken, CmisConstants.CmisMessageNamespace))
                    {
                        changeToken = reader.ReadElementContentAsString(
                            CmisConstants.Elements.ChangeToken,
                            CmisConstants.CmisMessageNamespace);
                    }

                    extension = this.ReadExtension(reader);
                });

            // Closes the response element. Extension content has to be fully consumed by
            // ReadExtension for this call to succeed.
            reader.ReadEndElement();

            return new UpdatePropertiesResponse(objectId, changeToken, extension);
        }

        /// <summary>
        /// Reads an updateType request in this order: repositoryId, then a type element parsed by
        /// ReadType, then extension content. ReadType consumes the type element including its
        /// closing tag, which leaves the reader on whatever follows it.
        /// </summary>
        protected virtual UpdateTypeRequest ReadUpdateType(XmlReader reader)
        {
            if (reader == null) throw new ArgumentNullException(nameof(reader));

            if (!reader.IsStartElement(CmisConstants.Elements.UpdateType, CmisConstants.CmisMessageNamespace))
            {
                throw CreateXmlExceptionWithCurrentLineInfo(
                    reader,
                    string.Format(
                        CmisSerializerExceptionMessages.Element0FromNamespace1Expected,
                        CmisConstants.Elements.UpdateType, CmisConstants.CmisMessageNamespace),
                    null);
            }
            reader.ReadStartElement();

            // repositoryId must be the first child, because it is checked before the wrapped block
            // begins.
            if (!reader.IsStartElement(CmisConstants.Elements.RepositoryId, CmisConstants.CmisMessageNamespace))
            {
                throw CreateXmlExceptionWithCurrentLineInfo(
                    reader,
                    string.Format(
                        CmisSerializerExceptionMessages.Element0FromNamespace1Expected,
                        CmisConstants.Elements.RepositoryId, CmisConstants.CmisMessageNamespace),
                    null);
            }

            RepositoryId repositoryId = null;
            ITypeDefinition objectType = null;
            IDictionary<string, object> extension = null;

            WrapReadExceptionIntoXmlException(
                reader,
                () =>
                {
                    repositoryId = reader.ReadElementContentAsString();

                    // ReadType looks for the type wrapper in the message namespace and its
                    // children in the core namespace. A policy, item or secondary definition
                    // throws from inside this lambda.
                    objectType = this.ReadType(
                        reader,
                        CmisConstants.Elements.Type);

                    // Extensions are read only after the whole type element, so anything left
                    // inside the type must already have been taken by ReadType's own ReadAny call.
                    extension = this.ReadExtension(reader);
                });

            reader.ReadEndElement();

            return new UpdateTypeRequest(repositoryId, objectType, extension);
        }

        /// <summary>
        /// Reads an updateTypeResponse, which holds only a type element. No extension content is
        /// read here, so anything after the type element makes ReadEndElement fail.
        /// </summary>
        protected virtual UpdateTypeResponse ReadUpdateTypeResponse(XmlReader reader)
        {
            if (reader == null) throw new ArgumentNullException(nameof(reader));

            if (!reader.IsStartElement(CmisConstants.Elements.UpdateTypeResponse, CmisConstants.CmisMessageNamespace))
            {
                throw CreateXmlExceptionWithCurrentLineInfo(
                    reader,
                    string.Format(
                        CmisSerializerExceptionMessages.Element0FromNamespace1Expected,
                        CmisConstants.Elements.UpdateTypeResponse, CmisConstants.CmisMessageNamespace),
                    null);
            }
            reader.ReadStartElement();

            ITypeDefinition objectType = null;

            // The type read runs inside WrapReadExceptionIntoXmlException, as the other value
            // reads in this class do.
            WrapReadExceptionIntoXmlException(
                reader,
                () =>
                {
                    objectType = this.ReadType(
                        reader,
                        CmisConstants.Elements.Type);
                });

            // The closing tag must follow the type element directly.
            reader.ReadEndElement();

            return new UpdateTypeResponse(objectType);
        }

        /// <summary>
        /// Reads a deleteContentStream request: required repositoryId and objectId, an optional
        /// changeToken, and extensions last.
        /// </summary>
        protected virtual DeleteContentStreamRequest ReadDeleteContentStream(XmlReader reader)
        {
            if (reader == null) throw new ArgumentNullException(nameof(reader));

            if (!reader.IsStartElement(CmisConstants.Elements.DeleteContentStream, CmisConstants.CmisMessageNamespace))
            {
                throw CreateXmlExceptionWithCurrentLineInfo(
                    reader,
                    string.Format(
                        CmisSerializerExceptionMessages.Element0FromNamespace1Expected,
                        CmisConstants.Elements.DeleteContentStream, CmisConstants.CmisMessageNamespace),
                    null);
            }
            reader.ReadStartElement();

            string changeToken = null;

            if (!reader.IsStartElement(CmisConstants.Elements.RepositoryId, CmisConstants.CmisMessageNamespace))
            {
                throw CreateXmlExceptionWithCurrentLineInfo(
                    reader,
                    string.Format(
                        CmisSerializerExceptionMessages.Element0FromNamespace1Expected,
                        CmisConstants.Elements.RepositoryId, CmisConstants.CmisMessageNamespace),
                    null);
            }

            RepositoryId repositoryId = null;
            // objectId is typed DocumentId here, so the string read below is converted to
            // DocumentId instead of ObjectId.
            DocumentId objectId = null;
            IDictionary<string, object> extension = null;

            WrapReadExceptionIntoXmlException(
                reader,
                () =>
                {
                    repositoryId = reader.ReadElementContentAsString();

                    if (!reader.IsStartElement(CmisConstants.Elements.ObjectId, CmisConstants.CmisMessageNamespace))
                    {
                        throw CreateXmlExceptionWithCurrentLineInfo(
                            reader,
                            string.Format(
                                CmisSerializerExceptionMessages.Element0FromNamespace1Expected,
                                CmisConstants.Elements.ObjectId, CmisConstants.CmisMessageNamespace),
                            null);
                    }

                    objectId = reader.ReadElementContentAsString();

                    // changeToken is tested with plain IsStartElement rather than the nil-aware
                    // check that ReadUpdateProperties uses.
                    if (reader.IsStartElement(
                        CmisConstants.Elements.ChangeToken,
                        CmisConstants.CmisMessageNamespace))
                    {
                        changeToken = reader.ReadElementContentAsString();
                    }

                    extension = this.ReadExtension(reader);
                });

            // Consumes the closing deleteContentStream tag once ReadExtension has taken the
            // trailing content.
            reader.ReadEndElement();

            return new DeleteContentStreamRequest(repositoryId, objectId, changeToken, extension);
        }

        /// <summary>
        /// Reads a deleteContentStreamResponse: a required objectId, an optional changeToken and
        /// extensions, in the same order as the other response readers.
        /// </summary>
        protected virtual DeleteContentStreamResponse ReadDeleteContentStreamResponse(XmlReader reader)
        {
            if (reader == null) throw new ArgumentNullException(nameof(reader));

            if (!reader.IsStartElement(
                CmisConstants.Elements.DeleteContentStreamResponse,
                CmisConstants.CmisMessageNamespace))
            {
                throw CreateXmlExceptionWithCurrentLineInfo(
                    reader,
                    string.Format(
                        CmisSerializerExceptionMessages.Element0FromNamespace1Expected,
                        CmisConstants.Elements.DeleteContentStreamResponse, CmisConstants.CmisMessageNamespace),
                    null);
            }
            reader.ReadStartElement();

            string changeToken = null;

            if (!reader.IsStartElement(CmisConstants.Elements.ObjectId, CmisConstants.CmisMessageNamespace))
            {
                throw CreateXmlExceptionWithCurrentLineInfo(
                    reader,
                    string.Format(
                        CmisSerializerExceptionMessages.Element0FromNamespace1Expected,
                        CmisConstants.Elements.ObjectId, CmisConstants.CmisMessageNamespace),
                    null);
            }

            ObjectId objectId = null;
            IDictionary<string, object> extension = null;

            WrapReadExceptionIntoXmlException(
                reader,
                () =>
                {
                    objectId = reader.ReadElementContentAsString();
                    if (reader.IsStartElement(CmisConstants.Elements.ChangeToken, CmisConstants.CmisMessageNamespace))
                    {
                        // Unlike ReadSetContentStreamResponse, this read uses the overload without
                        // a name, so the name is checked only by the IsStartElement call above.
                        changeToken = reader.ReadElementContentAsString();
                    }

                    extension = this.ReadExtension(reader);
                });

            reader.ReadEndElement();

            // objectId may be non-null while changeToken and extension are null when the optional
            // parts were absent or yielded nothing.
            return new DeleteContentStreamResponse(objectId, changeToken, extension);
        }
    }
}
