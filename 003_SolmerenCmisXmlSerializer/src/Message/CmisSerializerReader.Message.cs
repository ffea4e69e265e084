/*
 * Parses CMIS messaging XML for getObjectRelationships, getProperties,
 * getPropertiesOfLatestVersion, getRenditions, getRepositories and getRepositoryInfo requests, and
 * several matching responses, into request and response objects. Each reader first checks that the
 * XmlReader is on the expected start element in the CMIS message namespace and consumes it. It
 * then walks the children in a fixed order: a missing required child throws through
 * CreateXmlExceptionWithCurrentLineInfo, and an optional child is read only if it sits at its
 * expected position. Most child reads run inside WrapReadExceptionIntoXmlException as lambdas that
 * write captured locals. Trailing extension content is gathered by ReadExtension in requests and
 * by ReadAny in responses.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using Solmeren.Cmis.Abstractions;
using Solmeren.Cmis.Abstractions.Bindings;
using Solmeren.Cmis.Abstractions.Bindings.Messaging;

namespace Solmeren.Cmis.XmlSerializer.Message
{
    public partial class CmisSerializerReader : ICmisXmlReader
    {
        /// <summary>
        /// Reads a getObjectRelationships request. The reader must be on its start element, and
        /// afterwards it is positioned just past the matching end tag.
        /// </summary>
        protected virtual GetObjectRelationshipsRequest ReadGetObjectRelationships(XmlReader reader)
        {
            if (reader == null)
                throw new ArgumentNullException("reader");

            // The name check comes before ReadStartElement so that a wrong element is reported
            // while the reader still points at it, and the line info in the exception then names
            // that element.
            if (!reader.IsStartElement(CmisConstants.Elements.GetObjectRelationships, CmisConstants.CmisMessageNamespace))
                throw CreateXmlExceptionWithCurrentLineInfo(reader, string.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected,
                    CmisConstants.Elements.GetObjectRelationships, CmisConstants.CmisMessageNamespace));

            // Consumes the request's start tag, so the reader moves to the first child, which must
            // be repositoryId.
            reader.ReadStartElement();

            // Every optional value starts as null, so an element absent from the message reaches
            // the request object as null rather than as a default such as false or 0.
            String filter = null;
            bool? includeAllowableActions = null;
            bool? includeSubRelationshipTypes = null;
            RelationshipDirection? relationshipDirection = null;
            String typeId = null;
            int? maxItems = null;
            int? skipCount = null;
            IDictionary<String, Object> extension = null;

            //   <p8:repositoryId>String</p8:repositoryId>
            if (!reader.IsStartElement(CmisConstants.Elements.RepositoryId, CmisConstants.CmisMessageNamespace))
                throw CreateXmlExceptionWithCurrentLineInfo(reader, string.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected,
                    CmisConstants.Elements.RepositoryId, CmisConstants.CmisMessageNamespace));

            // These locals are assigned inside the lambda below, which captures them; the
            // constructor call after the lambda reads whatever it stored.
            RepositoryId repositoryId = null;
            ObjectId objectId = null;
            WrapReadExceptionIntoXmlException(reader, () =>
            {
                // The string is stored in a RepositoryId local through a conversion that
                // RepositoryId must define, since no other assignment from string would compile.
                // ReadElementContentAsString also moves past the end tag, so the next check sees
                // objectId.
                repositoryId = reader.ReadElementContentAsString();

                //   <p8:objectId>Id</p8:objectId>
                if (!reader.IsStartElement(CmisConstants.Elements.ObjectId, CmisConstants.CmisMessageNamespace))
                    throw CreateXmlExceptionWithCurrentLineInfo(reader, string.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected,
                        CmisConstants.Elements.ObjectId, CmisConstants.CmisMessageNamespace));

                // After objectId, each optional element is tested once and only at its place in
                // this sequence: includeSubRelationshipTypes, relationshipDirection, typeId,
                // filter, includeAllowableActions, maxItems, skipCount.
                // includeSubRelationshipTypes is tested with plain IsStartElement, and the rest
                // with IsStartElementWithoutNill. An element placed earlier in the message than
                // its turn here is not matched by these tests.
                objectId = reader.ReadElementContentAsString();

                // [0..1] <p8:includeSubRelationshipTypes>boolean</p8:includeSubRelationshipTypes>
                if (reader.IsStartElement(CmisConstants.Elements.IncludeSubRelationshipTypes, CmisConstants.CmisMessageNamespace))
                    includeSubRelationshipTypes = reader.ReadElementContentAsBoolean();

                // [0..1] <p8:relationshipDirection>enum (source, target, either)</p8:relationshipDirection>
                if (IsStartElementWithoutNill(reader, CmisConstants.Elements.RelationshipDirection, CmisConstants.CmisMessageNamespace))
                    relationshipDirection = ReadRelationshipDirectionEnum(reader, CmisConstants.Elements.RelationshipDirection, CmisConstants.CmisMessageNamespace);

                //  [0..1] <p8:typeId>String</p8:typeId>
                if (IsStartElementWithoutNill(reader, CmisConstants.Elements.TypeId, CmisConstants.CmisMessageNamespace))
                    typeId = reader.ReadElementContentAsString();

                //   [0..1] <p8:filter>GetObjectRelationshipsRequestFilterType</p8:filter>
                if (IsStartElementWithoutNill(reader, CmisConstants.Elements.Filter, CmisConstants.CmisMessageNamespace))
                    filter = reader.ReadElementContentAsString();

                //  [0..1] <p8:includeAllowableActions>boolean</p8:includeAllowableActions>
                if (IsStartElementWithoutNill(reader, CmisConstants.Elements.IncludeAllowableActions, CmisConstants.CmisMessageNamespace))
                    includeAllowableActions = reader.ReadElementContentAsBoolean();

                // [0..1] <p8:maxItems>integer</p8:maxItems>
                if (IsStartElementWithoutNill(reader, CmisConstants.Elements.MaxItems, CmisConstants.CmisMessageNamespace))
                    maxItems = reader.ReadElementContentAsInt();

                // [0..1] <p8:skipCount>integer</p8:skipCount>
                if (IsStartElementWithoutNill(reader, CmisConstants.Elements.SkipCount, CmisConstants.CmisMessageNamespace))
                    skipCount = reader.ReadElementContentAsInt();

                // Whatever follows skipCount is passed to ReadExtension and becomes the request's
                // extension dictionary.
                extension = ReadExtension(reader);
            });
            
            // Like the other request readers, this one consumes the closing getObjectRelationships
            // tag, so a caller can read the next sibling directly.
            reader.ReadEndElement();

            // The arguments follow the constructor's parameter order, which differs from the
            // reading order: includeSubRelationshipTypes comes before typeId and filter here, but
            // it is read first among the optionals.
            return new GetObjectRelationshipsRequest(
                repositoryId,
                objectId,
                includeSubRelationshipTypes,
                relationshipDirection,
                typeId,
                filter,
                includeAllowableActions,
                maxItems,
                skipCount,
                extension);
        }

        /// <summary>
        /// Reads a getObjectRelationshipsResponse. Its content is one objects wrapper element
        /// holding the object entries, hasMoreItems, an optional numItems and any extra content.
        /// </summary>
        protected virtual GetObjectRelationshipsResponse ReadGetObjectRelationshipsResponse(XmlReader reader)
        {
            if (reader == null)
                throw new ArgumentNullException("reader");

            if (!reader.IsStartElement(CmisConstants.Elements.GetObjectRelationshipsResponse, CmisConstants.CmisMessageNamespace))
                throw CreateXmlExceptionWithCurrentLineInfo(reader, string.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected,
                    CmisConstants.Elements.GetObjectRelationshipsResponse, CmisConstants.CmisMessageNamespace));
            
            // Consumes the response start tag. The next element must be the objects wrapper, which
            // is checked and opened before any values are declared.
            reader.ReadStartElement();
            
            //    <p8:objects>
            if (!reader.IsStartElement(CmisConstants.Elements.Objects, CmisConstants.CmisMessageNamespace))
                throw CreateXmlExceptionWithCurrentLineInfo(reader, string.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected,
                    CmisConstants.Elements.Objects, CmisConstants.CmisMessageNamespace));
            // Opens the outer objects element. The objects entries, hasMoreItems, numItems and the
            // extension below are all read as its children.
            reader.ReadStartElement();

            // The list starts empty and is never null, so a response with zero objects entries
            // gives an empty list and hasMoreItems still has to be present.
            List<ObjectInfo> objects = new List<ObjectInfo>();
            Boolean hasMoreItems = false;
            int? numItems = null;
            IDictionary<String, Object> extension = null;

            // The loop keeps calling ReadObjectInfo while the current element is another objects
            // element. Three nested entries give a list of three, read in document order.
            WrapReadExceptionIntoXmlException(reader, () =>
            {
                // [0..*]   <p8:objects>objectInfo</p8:objects>
                while (reader.IsStartElement(CmisConstants.Elements.Objects, CmisConstants.CmisMessageNamespace))
                    objects.Add(ReadObjectInfo(reader, CmisConstants.Elements.Objects, CmisConstants.CmisMessageNamespace));

                //    <p8:hasMoreItems>boolean</p8:hasMoreItems>
                if (!reader.IsStartElement(CmisConstants.Elements.HasMoreItems, CmisConstants.CmisMessageNamespace))
                    throw CreateXmlExceptionWithCurrentLineInfo(reader, string.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected,
                        CmisConstants.Elements.HasMoreItems, CmisConstants.CmisMessageNamespace));

                // hasMoreItems is required: its absence throws before this line. The false default
                // above is therefore replaced whenever the lambda completes. Content such as "1"
                // or "true" reads as true, following XML Schema boolean parsing.
                hasMoreItems = reader.ReadElementContentAsBoolean(CmisConstants.Elements.HasMoreItems, CmisConstants.CmisMessageNamespace);

                //    <p8:numItems>integer</p8:numItems>
                if (reader.IsStartElement(CmisConstants.Elements.NumItems, CmisConstants.CmisMessageNamespace))
                    numItems = reader.ReadElementContentAsInt(CmisConstants.Elements.NumItems, CmisConstants.CmisMessageNamespace);

                // Responses use ReadAny for the trailing content, where the request readers use
                // ReadExtension.
                extension = ReadAny(reader);
            });

            // Two end tags are consumed in order: first the outer objects wrapper, then the
            // getObjectRelationshipsResponse element. Swapping or dropping one would leave the
            // reader inside the message.
            reader.ReadEndElement();
            reader.ReadEndElement();

            // numItems stays null when the element was absent, so callers can tell an omitted
            // count from a count of zero.
            return new GetObjectRelationshipsResponse(objects, hasMoreItems, numItems, extension);

        }

        /// <summary>
        /// Reads a getProperties request with a required repositoryId and objectId, an optional
        /// filter and a trailing extension, consuming the element through its end tag.
        /// </summary>
        protected virtual GetPropertiesRequest ReadGetProperties(XmlReader reader)
        {
            if (reader == null)
                throw new ArgumentNullException("reader");

            if (!reader.IsStartElement(CmisConstants.Elements.GetProperties, CmisConstants.CmisMessageNamespace))
                throw CreateXmlExceptionWithCurrentLineInfo(reader, string.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected,
                    CmisConstants.Elements.GetProperties, CmisConstants.CmisMessageNamespace));
            
            reader.ReadStartElement();

            // filter is declared before the repositoryId check, but it is only set inside the
            // lambda, and only when a filter element follows objectId.
            String filter = null;

            //  <p8:repositoryId>String</p8:repositoryId>
            if (!reader.IsStartElement(CmisConstants.Elements.RepositoryId, CmisConstants.CmisMessageNamespace))
                throw CreateXmlExceptionWithCurrentLineInfo(reader, string.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected,
                    CmisConstants.Elements.RepositoryId, CmisConstants.CmisMessageNamespace));

            RepositoryId repositoryId = null;
            ObjectId objectId = null;
            IDictionary<String, Object> extension = null;

            WrapReadExceptionIntoXmlException(reader, () =>
            {
                // The repositoryId check above runs outside the wrapper, while the objectId check
                // runs inside it. Both throw the same exception type built with the current line
                // info.
                repositoryId = reader.ReadElementContentAsString();

                //    <p8:objectId>ObjectInfoObjectId</p8:objectId>
                if (!reader.IsStartElement(CmisConstants.Elements.ObjectId, CmisConstants.CmisMessageNamespace))
                    throw CreateXmlExceptionWithCurrentLineInfo(reader, string.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected,
                        CmisConstants.Elements.ObjectId, CmisConstants.CmisMessageNamespace));

                objectId = reader.ReadElementContentAsString();

                // [0..1]     <p8:filter>ClientFilterString</p8:filter>
                if (IsStartElementWithoutNill(reader, CmisConstants.Elements.Filter, CmisConstants.CmisMessageNamespace))
                    filter = reader.ReadElementContentAsString();

                // Anything remaining after the optional filter goes to ReadExtension before the
                // closing tag is consumed.
                extension = ReadExtension(reader);
            });
            
            reader.ReadEndElement();

            // Nullable arguments stay null when the message left them out. Only repositoryId and
            // objectId are guaranteed to have been read.
            return new GetPropertiesRequest(repositoryId, objectId, filter, extension);

        }

        /// <summary>
        /// Reads a getPropertiesResponse, whose only content handled here is the properties element
        /// parsed by ReadProperties.
        /// </summary>
        protected virtual GetPropertiesResponse ReadGetPropertiesResponse(XmlReader reader)
        {
            if (reader == null)
                throw new ArgumentNullException("reader");

            if (!reader.IsStartElement(CmisConstants.Elements.GetPropertiesResponse, CmisConstants.CmisMessageNamespace))
                throw CreateXmlExceptionWithCurrentLineInfo(reader, string.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected,
                    CmisConstants.Elements.GetPropertiesResponse, CmisConstants.CmisMessageNamespace));

            // After the start tag the reader must be on the properties element. ReadProperties
            // receives that element's name and namespace for its own check.
            reader.ReadStartElement();

            IPropertyDictionary propertyData = null;
            WrapReadExceptionIntoXmlException(reader, () =>
            {
            // propertyData is assigned from inside the lambda. If ReadProperties throws, the
            // method never reaches the constructor, so it never returns a response with null data.
            propertyData = ReadProperties(reader, CmisConstants.Elements.Properties, CmisConstants.CmisMessageNamespace);
            });
            reader.ReadEndElement();

            // No extension is read, so the end tag must directly follow the properties element.
            return new GetPropertiesResponse(propertyData);
        }

        /// <summary>
        /// Reads a getPropertiesOfLatestVersion request. It has the same layout as getProperties,
        /// plus an optional major flag between objectId and filter.
        /// </summary>
        protected virtual GetPropertiesOfLatestVersionRequest ReadGetPropertiesOfLatestVersion(XmlReader reader)
        {
            if (reader == null)
                throw new ArgumentNullException("reader");

            if (!reader.IsStartElement(CmisConstants.Elements.GetPropertiesOfLatestVersion, CmisConstants.CmisMessageNamespace))
                throw CreateXmlExceptionWithCurrentLineInfo(reader, string.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected,
                    CmisConstants.Elements.GetPropertiesOfLatestVersion, CmisConstants.CmisMessageNamespace));
            
            reader.ReadStartElement();

            // major is a nullable bool, so an absent element stays null instead of becoming false.
            bool? major = null;
            String filter = null;

            //    <p8:repositoryId>RepositoryId</p8:repositoryId>
            if (!reader.IsStartElement(CmisConstants.Elements.RepositoryId, CmisConstants.CmisMessageNamespace))
                throw CreateXmlExceptionWithCurrentLineInfo(reader, string.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected,
                    CmisConstants.Elements.RepositoryId, CmisConstants.CmisMessageNamespace));

            RepositoryId repositoryId = null;
            // The object id is held as a DocumentId here, where the other readers use ObjectId.
            // The string read below is stored through DocumentId's own conversion.
            DocumentId objectId = null;
            IDictionary<String, Object> extension = null;
            
            WrapReadExceptionIntoXmlException(reader, () =>
            {
                repositoryId = reader.ReadElementContentAsString();

                //    <p8:objectId>ObjectInfoObjectId</p8:objectId>
                if (!reader.IsStartElement(CmisConstants.Elements.ObjectId, CmisConstants.CmisMessageNamespace))
                    throw CreateXmlExceptionWithCurrentLineInfo(reader, string.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected,
                        CmisConstants.Elements.ObjectId, CmisConstants.CmisMessageNamespace));

                // major is tested with plain IsStartElement, and filter with
                // IsStartElementWithoutNill. major has to come before filter to be picked up.
                objectId = reader.ReadElementContentAsString();

                //    <p8:major>boolean</p8:major>
                if (reader.IsStartElement(CmisConstants.Elements.Major, CmisConstants.CmisMessageNamespace))
                    major = reader.ReadElementContentAsBoolean();

                //    <p8:filter>ClientFilterString</p8:filter>
                if (IsStartElementWithoutNill(reader, CmisConstants.Elements.Filter, CmisConstants.CmisMessageNamespace))
                    filter = reader.ReadElementContentAsString();

                extension = ReadExtension(reader);
            });
            
            reader.ReadEndElement();

            // The constructor takes major before filter, which matches the order in which they
            // were read.
            return new GetPropertiesOfLatestVersionRequest(repositoryId, objectId, major, filter, extension);
        }

        protected virtual GetPropertiesOfLatestVersionResponse ReadGetPropertiesOfLatestVersionResponse(XmlReader reader)
        {
            if (reader == null)
                throw new ArgumentNullException("reader");

            if (!reader.IsStartElement(CmisConstants.Elements.GetPropertiesOfLatestVersionResponse, CmisConstants.CmisMessageNamespace))
                throw CreateXmlExceptionWithCurrentLineInfo(reader, string.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected,
                    CmisConstants.Elements.GetPropertiesOfLatestVersionResponse, CmisConstants.CmisMessageNamespace));

            reader.ReadStartElement();
            
            IPropertyDictionary propertyData = null;
            WrapReadExceptionIntoXmlException(reader, () =>
            {
                propertyData = ReadProperties(reader, CmisConstants.Elements.Properties, CmisConstants.CmisMessageNamespace);
            });
            reader.ReadEndElement();

            return new GetPropertiesOfLatestVersionResponse(propertyData);
        }

        /// <summary>
        /// Reads a getRenditions request: repositoryId and objectId are required, then an optional
        /// renditionFilter, maxItems, skipCount and a trailing extension.
        /// </summary>
        protected virtual GetRenditionsRequest ReadGetRenditions(XmlReader reader)
        {
            if (reader == null)
                throw new ArgumentNullException("reader");

            if (!reader.IsStartElement(CmisConstants.Elements.GetRenditions, CmisConstants.CmisMessageNamespace))
                throw CreateXmlExceptionWithCurrentLineInfo(reader, string.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected,
                    CmisConstants.Elements.GetRenditions, CmisConstants.CmisMessageNamespace));
            
            reader.ReadStartElement();
            // The three optional values start as null and are only set when their element appears,
            // in this order, after objectId.
            string renditionFilter = null;
            int? maxItems = null;
            int? skipCount = null;

            // <p8:repositoryId>String</p8:repositoryId>
            if (!reader.IsStartElement(CmisConstants.Elements.RepositoryId, CmisConstants.CmisMessageNamespace))
                throw CreateXmlExceptionWithCurrentLineInfo(reader, string.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected,
                    CmisConstants.Elements.RepositoryId, CmisConstants.CmisMessageNamespace));

            RepositoryId repositoryId = null;
            ObjectId objectId = null;
            IDictionary<String, Object> extension = null;

            WrapReadExceptionIntoXmlException(reader, () =>
            {
                repositoryId = reader.ReadElementContentAsString();

                // <p8:objectId>ObjectInfoObjectId</p8:objectId>
                if (!reader.IsStartElement(CmisConstants.Elements.ObjectId, CmisConstants.CmisMessageNamespace))
                    throw CreateXmlExceptionWithCurrentLineInfo(reader, string.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected,
                        CmisConstants.Elements.ObjectId, CmisConstants.CmisMessageNamespace));

                // Following objectId, each optional element is checked once in sequence. For
                // example, a message with only skipCount leaves renditionFilter and maxItems null
                // and sets skipCount from its integer content.
                objectId = reader.ReadElementContentAsString();

                // [0..1] <p8:renditionFilter>RenditionFilter</p8:renditionFilter>
                if (IsStartElementWithoutNill(reader, CmisConstants.Elements.RenditionFilter, CmisConstants.CmisMessageNamespace))
                    renditionFilter = reader.ReadElementContentAsString();

                // [0..1] <p8:maxItems>integer</p8:maxItems>
                if (IsStartElementWithoutNill(reader, CmisConstants.Elements.MaxItems, CmisConstants.CmisMessageNamespace))
                    maxItems = reader.ReadElementContentAsInt();

                // [0..1] <p8:skipCount>integer</p8:skipCount>
                if (IsStartElementWithoutNill(reader, CmisConstants.Elements.SkipCount, CmisConstants.CmisMessageNamespace))
                    skipCount = reader.ReadElementContentAsInt();

                extension = ReadExtension(reader);
            });
            
            reader.ReadEndElement();

            // Paging values stay nullable, so an omitted maxItems reaches the request as null
            // rather than 0.
            return new GetRenditionsRequest(repositoryId, objectId, renditionFilter, maxItems, skipCount, extension);
        }

        /// <summary>
        /// Reads a getRepositories request, which carries only optional extension content and may
        /// be written as an empty element.
        /// </summary>
        protected virtual GetRepositoriesRequest ReadGetRepositories(XmlReader reader)
        {
            if (reader == null)
                throw new ArgumentNullException("reader");
            if (!reader.IsStartElement(CmisConstants.Elements.GetRepositories, CmisConstants.CmisMessageNamespace))
                throw CreateXmlExceptionWithCurrentLineInfo(reader, string.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected,
                    CmisConstants.Elements.GetRepositories, CmisConstants.CmisMessageNamespace));

            // IsEmptyElement is sampled before ReadStartElement, because once the start tag is
            // consumed the reader is no longer on the element and the flag can no longer be read.
            // For <getRepositories/> the flag is true, no end tag exists, and calling
            // ReadEndElement would fail.
            IDictionary<String, Object> extension = null;
            //      [0..*]     <!--     Extension Point     -->
            bool needToReadEndElement = !reader.IsEmptyElement;
            reader.ReadStartElement();
            // Only a non-empty element has content and an end tag. For an empty one, extension
            // stays null and the reader is already past the element.
            if (needToReadEndElement == true)
            {
                WrapReadExceptionIntoXmlException(reader, () =>
                {
                    extension = ReadExtension(reader);
                });
                reader.ReadEndElement();
            }

            // The request is built even when the extension was never read, and in that case it is
            // passed null.
            return new GetRepositoriesRequest(extension);
        }

        /// <summary>
        /// Reads a getRepositoriesResponse as a list of repository entries, each with a required
        /// repositoryId and repositoryName, and accepts the empty-element form.
        /// </summary>
        protected virtual GetRepositoriesResponse ReadGetRepositoriesResponse(XmlReader reader)
        {
            if (reader == null)
                throw new ArgumentNullException("reader");
            if (!reader.IsStartElement(CmisConstants.Elements.GetRepositoriesResponse, CmisConstants.CmisMessageNamespace))
                throw CreateXmlExceptionWithCurrentLineInfo(reader, string.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected,
                    CmisConstants.Elements.GetRepositoriesResponse, CmisConstants.CmisMessageNamespace));
            // The list is created first, so an empty response element or one with no entries
            // returns an empty list rather than null.
            var repositories = new List<RepositoryInfo>(); 
            // As in the request reader, the empty flag must be taken before ReadStartElement moves
            // the reader past the start tag.
            bool needToReadEndElement = !reader.IsEmptyElement;
            reader.ReadStartElement();
            if (needToReadEndElement == true)
            { 
                // Loops while the current element is another repositories entry that passes
                // IsStartElementWithoutNill. This loop runs outside
                // WrapReadExceptionIntoXmlException, and each entry's fields are read inside it.
                while (IsStartElementWithoutNill(reader, CmisConstants.Elements.Repositories, CmisConstants.CmisMessageNamespace))
                {
                    //    <p8:repositoryInfo>
                    reader.ReadStartElement();

                    //     <p8:repositoryId>RepositoryId</p8:repositoryId>
                    if (!reader.IsStartElement(CmisConstants.Elements.RepositoryId, CmisConstants.CmisMessageNamespace))
                        throw CreateXmlExceptionWithCurrentLineInfo(
                            reader, string.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected,
                                            CmisConstants.Elements.RepositoryId, CmisConstants.CmisMessageNamespace));

                    // These locals are declared inside the loop, so each entry starts with fresh
                    // null values and nothing carries over from the previous entry.
                    RepositoryId repositoryId = null;
                    String repositoryName = null;
                    IDictionary<String, Object> extension = null;
                    WrapReadExceptionIntoXmlException(reader, () =>
                    {
                        // The id, and then the required name, are read in this order. A missing
                        // repositoryName throws, naming the element that was expected.
                        repositoryId = reader.ReadElementContentAsString();
                        //     <p8:repositoryName>String</p8:repositoryName>
                        if (!reader.IsStartElement(CmisConstants.Elements.RepositoryName, CmisConstants.CmisMessageNamespace))
                            throw CreateXmlExceptionWithCurrentLineInfo(
                                reader, string.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected,
                                                CmisConstants.Elements.RepositoryName, CmisConstants.CmisMessageNamespace));

                        repositoryName = reader.ReadElementContentAsString();

                        //      [0..*]     <!--     Extension Point     -->
                        extension = ReadAny(reader);
                    });
                    // Only Id and Name are copied into RepositoryInfo. The entry's extension
                    // content is consumed by ReadAny above but not stored on the entry.
                    repositories.Add(new RepositoryInfo { Id = repositoryId, Name = repositoryName });
                    
                    // Closes the current entry, so the loop test sees the next sibling or the
                    // response's end tag.
                    reader.ReadEndElement();
                }

                // Closes the getRepositoriesResponse element after the last entry. This runs only
                // when the element was not empty.
                reader.ReadEndElement();
            }

            // The repositories are returned in document order. For example, two entries with ids A
            // and B give a two-item list with A first.
            return new GetRepositoriesResponse(repositories);
        }

        /// <summary>
        /// Reads a getRepositoryInfo request: a required repositoryId followed by extension
        /// content, consumed through the closing tag.
        /// </summary>
        protected virtual GetRepositoryInfoRequest ReadGetRepositoryInfo(XmlReader reader)
        {
            if (reader == null)
                throw new ArgumentNullException("reader");

            if (!reader.IsStartElement(CmisConstants.Elements.GetRepositoryInfo, CmisConstants.CmisMessageNamespace))
                throw CreateXmlExceptionWithCurrentLineInfo(reader, string.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected,
                    CmisConstants.Elements.GetRepositoryInfo, CmisConstants.CmisMessageNamespace));

            // After the start tag, the first child must be repositoryId. Unlike getRepositories,
            // this reader does not accept an empty element: it would fail at the repositoryId
            // check.
            reader.ReadStartElement();
            //      <p8:repositoryId>RepositoryId</p8:repositoryId>

            if (!reader.IsStartElement(CmisConstants.Elements.RepositoryId, CmisConstants.CmisMessageNamespace))
                throw CreateXmlExceptionWithCurrentLineInfo(
                    reader, string.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected,
                                    CmisConstants.Elements.RepositoryId, CmisConstants.CmisMessageNamespace));

            RepositoryId repositoryId = null;
            IDictionary<String, Object> extension = null;
            WrapReadExceptionIntoXmlException(reader, () =>
            {
                // The id is read first, then everything up to the end tag goes to ReadExtension.
                repositoryId = reader.ReadElementContentAsString();
                //      [0..*]     <!--     Extension Point     -->
                extension = ReadExtension(reader);
            });
            
            reader.ReadEndElement();

            // The extension dictionary is passed exactly as ReadExtension returned it.
            return new GetRepositoryInfoRequest(repositoryId, extension);
        }


    }
}
