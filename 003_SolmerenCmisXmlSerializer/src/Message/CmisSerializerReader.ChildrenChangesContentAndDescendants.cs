/*
 * Turns the CMIS message XML for getChildren, getContentChanges, getContentStream, getDescendants
 * and getFolderParent, in both request and response form, into request and response objects. Each
 * reader method first checks that the XmlReader sits on the expected start element in the CMIS
 * message namespace and consumes that tag. It then pulls the child elements in one fixed order
 * with the forward-only reader and finishes by consuming the matching end tag. A missing mandatory
 * child raises an XmlException carrying the reader's line info. Optional children are read only
 * when present. The child reads run inside WrapReadExceptionIntoXmlException, and nested
 * structures are handed to shared helpers such as ReadExtension, ReadAny and ReadObjectInfo.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Solmeren.Cmis.Abstractions;
using Solmeren.Cmis.Abstractions.Bindings;
using System.Linq;
using Solmeren.Cmis.Abstractions.Bindings.Messaging;

namespace Solmeren.Cmis.XmlSerializer.Message
{
    public partial class CmisSerializerReader : ICmisXmlReader
    {
        /// <summary>
        /// Parses a getChildren request. The caller must leave the reader on the getChildren start
        /// tag, and on return the reader sits just after its end tag. Required children are
        /// repositoryId and folderId, in that order; the paging and filtering options after them
        /// are optional.
        /// </summary>
        protected virtual GetChildrenRequest ReadGetChildren(XmlReader reader)
        {
            // The null check comes before any reader member is touched, so a null argument
            // surfaces as ArgumentNullException rather than a NullReferenceException.
            if (reader == null)
                throw new ArgumentNullException("reader");
            // The element and namespace check throws with line info instead of consuming an
            // unrelated element. This keeps the reader where the caller left it if the wrong
            // message arrives.
            if (!reader.IsStartElement(CmisConstants.Elements.GetChildren, CmisConstants.CmisMessageNamespace))
                throw CreateXmlExceptionWithCurrentLineInfo(reader, string.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, CmisConstants.Elements.GetChildren, CmisConstants.CmisMessageNamespace));

            // Consumes the opening tag and moves to the first child, which must be repositoryId.
            reader.ReadStartElement();

            // Every option starts as null, so an element that is absent reaches the request as
            // null rather than as a default such as false or 0.
            string filter = null;
            string orderBy = null;
            bool? includeAllowableActions = null;
            IncludeRelationships? includeRelationships = null;
            string renditionFilter = null;
            bool? includePathSegment = null;
            int? maxItems = null;
            int? skipCount = null;

            // Presence of repositoryId is checked here, outside the wrapper, while the folderId
            // check happens inside it.
            if (!reader.IsStartElement(CmisConstants.Elements.RepositoryId, CmisConstants.CmisMessageNamespace))
                throw CreateXmlExceptionWithCurrentLineInfo(reader, string.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, CmisConstants.Elements.RepositoryId, CmisConstants.CmisMessageNamespace));

            RepositoryId repositoryId = null;
            FolderId folderId = null;
            IDictionary<string, object> extension = null;
            // The whole child sequence is read inside the wrapper, so a failure while reading a
            // child goes through WrapReadExceptionIntoXmlException.
            WrapReadExceptionIntoXmlException(reader,
                () =>
                {
                    // The string read goes through an explicit conversion to RepositoryId.
                    // ReadElementContentAsString also moves past the end tag, which puts the
                    // reader on the next sibling for the following IsStartElement test.
                    repositoryId = (RepositoryId)reader.ReadElementContentAsString();
                    if (!reader.IsStartElement(CmisConstants.Elements.FolderId, CmisConstants.CmisMessageNamespace))
                        throw CreateXmlExceptionWithCurrentLineInfo(reader,
                                                                    string.Format(
                                                                        CmisSerializerExceptionMessages.
                                                                            Element0FromNamespace1Expected,
                                                                        CmisConstants.Elements.FolderId,
                                                                        CmisConstants.CmisMessageNamespace));
                    folderId = (FolderId)reader.ReadElementContentAsString();
                    // The options are tested strictly in this order: filter, orderBy,
                    // includeAllowableActions, includeRelationships, renditionFilter,
                    // includePathSegment, maxItems, skipCount. With a forward-only reader, an
                    // element that arrives out of order fails its check. For example, if orderBy
                    // precedes filter, orderBy is read, filter's check has already passed, and the
                    // filter element is left for ReadExtension and the closing ReadEndElement to
                    // meet.
                    if (IsStartElementWithoutNill(reader, CmisConstants.Elements.Filter, CmisConstants.CmisMessageNamespace))
                        filter = reader.ReadElementContentAsString();
                    if (IsStartElementWithoutNill(reader, CmisConstants.Elements.OrderBy, CmisConstants.CmisMessageNamespace))
                        orderBy = reader.ReadElementContentAsString();
                    if (IsStartElementWithoutNill(reader, CmisConstants.Elements.IncludeAllowableActions,
                                                  CmisConstants.CmisMessageNamespace))
                        includeAllowableActions = reader.ReadElementContentAsBoolean();
                    // The enum helper receives the element name and namespace, so it can read and
                    // convert the element itself rather than being given pre-read text.
                    if (
                        IsStartElementWithoutNill(reader, CmisConstants.Elements.IncludeRelationships,
                                                  CmisConstants.CmisMessageNamespace))
                        includeRelationships = ReadIncludeRelationshipsEnum(reader,
                                                                            CmisConstants.Elements.IncludeRelationships
                                                                            ,
                                                                            CmisConstants.CmisMessageNamespace);
                    if (IsStartElementWithoutNill(reader, CmisConstants.Elements.RenditionFilter, CmisConstants.CmisMessageNamespace))
                        renditionFilter = reader.ReadElementContentAsString();
                    if (IsStartElementWithoutNill(reader, CmisConstants.Elements.IncludePathSegment, CmisConstants.CmisMessageNamespace))
                        includePathSegment = reader.ReadElementContentAsBoolean();
                    // A value such as <maxItems>10</maxItems> yields maxItems 10. Text that is not
                    // an integer makes ReadElementContentAsInt throw inside the wrapper.
                    if (IsStartElementWithoutNill(reader, CmisConstants.Elements.MaxItems, CmisConstants.CmisMessageNamespace))
                        maxItems = reader.ReadElementContentAsInt();
                    if (IsStartElementWithoutNill(reader, CmisConstants.Elements.SkipCount, CmisConstants.CmisMessageNamespace))
                        skipCount = reader.ReadElementContentAsInt();
                    // The extension is read last, after every known option, so it sees whatever
                    // remains before the closing tag.
                    extension = ReadExtension(reader);
                });

            reader.ReadEndElement(); //</getChildren>
            // The constructor arguments follow the same order as the elements were read.
            return new GetChildrenRequest(repositoryId, folderId, filter, orderBy, includeAllowableActions, includeRelationships,
                                          renditionFilter, includePathSegment, maxItems, skipCount, extension);
        }

        /// <summary>
        /// Parses a getChildrenResponse. After the outer start tag there must be an objects start
        /// tag; further objects elements inside it are each read as one ObjectInFolder. The
        /// required hasMoreItems follows them, then an optional numItems and any extra content.
        /// </summary>
        protected virtual GetChildrenResponse ReadGetChildrenResponse(XmlReader reader)
        {
            if (reader == null)
                throw new ArgumentNullException("reader");
            if (!reader.IsStartElement(CmisConstants.Elements.GetChildrenResponse, CmisConstants.CmisMessageNamespace))
                throw CreateXmlExceptionWithCurrentLineInfo(reader, string.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, CmisConstants.Elements.GetChildrenResponse, CmisConstants.CmisMessageNamespace));

            // The outer response tag is consumed first, so the required objects element is looked
            // for among its children.
            reader.ReadStartElement(); // <getChildrenResponse
            if (!reader.IsStartElement(CmisConstants.Elements.Objects, CmisConstants.CmisMessageNamespace))
                throw CreateXmlExceptionWithCurrentLineInfo(reader, string.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, CmisConstants.Elements.Objects, CmisConstants.CmisMessageNamespace));

            // This objects start tag is consumed whole. Only objects elements nested after it are
            // turned into entries by the loop below.
            reader.ReadStartElement(); // <objects
            // The list is created up front, so a response with no object entries gives an empty
            // list rather than null.
            List<ObjectInFolder> objects = new List<ObjectInFolder>();
            var hasMoreItems = false;
            int? numItems = null;
            IDictionary<string, object> extension = null;
            WrapReadExceptionIntoXmlException(reader,
                () =>
                {
                    // The loop reads one objects element per pass through ReadObjectToInFolderType
                    // and stops at the first sibling with a different name.
                    while (reader.IsStartElement(CmisConstants.Elements.Objects, CmisConstants.CmisMessageNamespace))
                    {
                        objects.Add(ReadObjectToInFolderType(reader, CmisConstants.Elements.Objects, CmisConstants.CmisMessageNamespace));
                    }
                    // hasMoreItems is mandatory. Its absence after the entries raises an
                    // XmlException with line info.
                    if (!reader.IsStartElement(CmisConstants.Elements.HasMoreItems, CmisConstants.CmisMessageNamespace))
                        throw CreateXmlExceptionWithCurrentLineInfo(reader,
                                                                    string.Format(
                                                                        CmisSerializerExceptionMessages.Element0FromNamespace1Expected,
                                                                        CmisConstants.Elements.HasMoreItems,
                                                                        CmisConstants.CmisMessageNamespace));
                    // This overload of ReadElementContentAsBoolean also checks the element's name
                    // and namespace before converting its text.
                    hasMoreItems = reader.ReadElementContentAsBoolean(CmisConstants.Elements.HasMoreItems,
                                                                      CmisConstants.CmisMessageNamespace);
                    // numItems is tested with plain IsStartElement rather than
                    // IsStartElementWithoutNill, so a present numItems element is always parsed as
                    // an integer. When it is missing, numItems stays null.
                    if (reader.IsStartElement(CmisConstants.Elements.NumItems, CmisConstants.CmisMessageNamespace))
                        numItems = reader.ReadElementContentAsInt();
                    // ReadAny gathers whatever trails numItems into the extension dictionary.
                    extension = ReadAny(reader);
                });
            // Two end tags are consumed, first objects and then the response element, matching the
            // two start tags read above.
            reader.ReadEndElement(); //</objects>
            reader.ReadEndElement(); //</getChildrenResponse
            return new GetChildrenResponse(objects, hasMoreItems, numItems, extension);
        }

        /// <summary>
        /// Parses a getContentChanges request. Only repositoryId is required. changeLogToken,
        /// includeProperties, filter, includePolicyIds, includeACL and maxItems may follow, and are
        /// tested in exactly that order.
        /// </summary>
        protected virtual GetContentChangesRequest ReadGetContentChanges(XmlReader reader)
        {
            if (reader == null)
                throw new ArgumentNullException("reader");
            if (!reader.IsStartElement(CmisConstants.Elements.GetContentChanges, CmisConstants.CmisMessageNamespace))
                throw CreateXmlExceptionWithCurrentLineInfo(reader, string.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, CmisConstants.Elements.GetContentChanges, CmisConstants.CmisMessageNamespace));

            reader.ReadStartElement(); //<getContentChanges>

            // The option values start as null and keep null for any element that is absent.
            string filter = null;
            bool? includeACL = null;
            string changeLogToken = null;
            bool? includeProperties = null;
            bool? includePolicyIds = null;
            int? maxItems = null;
            IDictionary<string, object> extension = null;

            // repositoryId must be the first child; otherwise an XmlException with line info is
            // raised before the wrapper runs.
            if (!reader.IsStartElement(CmisConstants.Elements.RepositoryId, CmisConstants.CmisMessageNamespace))
                throw CreateXmlExceptionWithCurrentLineInfo(reader, string.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, CmisConstants.Elements.RepositoryId, CmisConstants.CmisMessageNamespace));

            RepositoryId repositoryId = null;
            WrapReadExceptionIntoXmlException(reader,
                () =>
                {
                    // The repository id text is converted explicitly to RepositoryId, and the
                    // reader moves past its end tag.
                    repositoryId = (RepositoryId) reader.ReadElementContentAsString();
                    // changeLogToken is the first option tested here, ahead of filter. This order
                    // differs from getChildren, so a document laid out in another order leaves
                    // later elements unread.
                    if (IsStartElementWithoutNill(reader, CmisConstants.Elements.ChangeLogToken,
                                                  CmisConstants.CmisMessageNamespace))
                        changeLogToken = reader.ReadElementContentAsString();
                    if (IsStartElementWithoutNill(reader, CmisConstants.Elements.IncludeProperties,
                                                  CmisConstants.CmisMessageNamespace))
                        includeProperties = reader.ReadElementContentAsBoolean();
                    if (IsStartElementWithoutNill(reader, CmisConstants.Elements.Filter,
                                                  CmisConstants.CmisMessageNamespace))
                        filter = reader.ReadElementContentAsString();
                    if (IsStartElementWithoutNill(reader, CmisConstants.Elements.IncludePolicyIds,
                                                  CmisConstants.CmisMessageNamespace))
                        includePolicyIds = reader.ReadElementContentAsBoolean();
                    if (IsStartElementWithoutNill(reader, CmisConstants.Elements.IncludeACL, CmisConstants.CmisMessageNamespace))
                        includeACL = reader.ReadElementContentAsBoolean();
                    if (IsStartElementWithoutNill(reader, CmisConstants.Elements.MaxItems, CmisConstants.CmisMessageNamespace))
                        maxItems = reader.ReadElementContentAsInt();
                    // ReadExtension runs after maxItems and takes what is left before the closing
                    // tag.
                    extension = ReadExtension(reader);
                });
            reader.ReadEndElement(); //</getContentChanges>
            // The constructor receives the values in a different order from the one in which they
            // were read. changeLogToken and includeProperties come before filter in both.
            return new GetContentChangesRequest(repositoryId, changeLogToken, includeProperties, filter, includePolicyIds,
                                                includeACL, maxItems, extension);
        }

        /// <summary>
        /// Parses a getContentChangesResponse. It expects an objects wrapper holding one objects
        /// element per change entry, then hasMoreItems, an optional numItems and trailing content.
        /// After that wrapper closes, a required changeLogToken element must follow.
        /// </summary>
        protected virtual GetContentChangesResponse ReadGetContentChangesResponse(XmlReader reader)
        {
            if (reader == null)
                throw new ArgumentNullException("reader");
            if (!reader.IsStartElement(CmisConstants.Elements.GetContentChangesResponse, CmisConstants.CmisMessageNamespace))
                throw CreateXmlExceptionWithCurrentLineInfo(reader, string.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, CmisConstants.Elements.GetContentChangesResponse, CmisConstants.CmisMessageNamespace));

            reader.ReadStartElement(); //<getContentChangesResponse

            // The list is named objectTypes but holds ObjectInfo entries, one per nested objects
            // element read below.
            var objectTypes = new List<ObjectInfo>();
            // numItems starts at 0 rather than null, so a response with no numItems element
            // reports 0 items instead of an unknown count.
            int? numItems = 0;
            if (!reader.IsStartElement(CmisConstants.Elements.Objects, CmisConstants.CmisMessageNamespace))
                throw CreateXmlExceptionWithCurrentLineInfo(reader, string.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, CmisConstants.Elements.Objects, CmisConstants.CmisMessageNamespace));

            // Consumes the objects wrapper so the loop starts on its first child.
            reader.ReadStartElement(); //<objects
            bool hasMoreItems = false;
            IDictionary<string, object> extension = null;

            WrapReadExceptionIntoXmlException(reader,
                () =>
                {
                    // Each pass reads one objects element through ReadObjectInfo. The loop ends at
                    // the first element with another name, so an empty wrapper yields an empty
                    // list.
                    while (reader.IsStartElement(CmisConstants.Elements.Objects, CmisConstants.CmisMessageNamespace))
                    {
                        ObjectInfo objectType = ReadObjectInfo(reader, CmisConstants.Elements.Objects, CmisConstants.CmisMessageNamespace);
                        objectTypes.Add(objectType);
                    }
                    if (!reader.IsStartElement(CmisConstants.Elements.HasMoreItems, CmisConstants.CmisMessageNamespace))
                        throw CreateXmlExceptionWithCurrentLineInfo(reader,
                                                                    string.Format(
                                                                        CmisSerializerExceptionMessages.Element0FromNamespace1Expected,
                                                                        CmisConstants.Elements.HasMoreItems,
                                                                        CmisConstants.CmisMessageNamespace));
                    // Unlike getChildrenResponse, this uses the overload without a name check. The
                    // preceding IsStartElement test already confirmed the element.
                    hasMoreItems = reader.ReadElementContentAsBoolean();
                    // A present numItems replaces the initial 0. For example,
                    // <numItems>25</numItems> gives 25, and its absence keeps 0.
                    if (reader.IsStartElement(CmisConstants.Elements.NumItems, CmisConstants.CmisMessageNamespace))
                        numItems = reader.ReadElementContentAsInt();
                    extension = ReadAny(reader);
                    // The objects wrapper is closed here inside the lambda. The reader is
                    // therefore positioned at changeLogToken when the check below runs.
                    reader.ReadEndElement();
                });
            // changeLogToken is required after the objects wrapper. Both the check and the string
            // read run outside WrapReadExceptionIntoXmlException.
            if (!reader.IsStartElement(CmisConstants.Elements.ChangeLogToken, CmisConstants.CmisMessageNamespace))
                throw CreateXmlExceptionWithCurrentLineInfo(reader, string.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, CmisConstants.Elements.ChangeLogToken, CmisConstants.CmisMessageNamespace));
            string changeLogToken = reader.ReadElementContentAsString();
            // Closes the response element itself, matching the start tag consumed at the top.
            reader.ReadEndElement(); // </getContentChangesResponse
            return new GetContentChangesResponse(objectTypes, changeLogToken, hasMoreItems, numItems, extension);
        }

        /// <summary>
        /// Parses a getContentStream request. It requires repositoryId and objectId, then accepts
        /// optional streamId, offset and length in that order, followed by extension content.
        /// </summary>
        protected virtual GetContentStreamRequest ReadGetContentStream(XmlReader reader)
        {
            if (reader == null)
                throw new ArgumentNullException("reader");
            if (!reader.IsStartElement(CmisConstants.Elements.GetContentStream, CmisConstants.CmisMessageNamespace))
                throw CreateXmlExceptionWithCurrentLineInfo(reader, string.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, CmisConstants.Elements.GetContentStream, CmisConstants.CmisMessageNamespace));

            reader.ReadStartElement(); // <getContentStream>

            // streamId, offset and length stay null when absent, which leaves the range unset in
            // the request.
            string streamId = null;
            int? offset = null;
            int? length = null;
            IDictionary<string, object> extension = null;
            if (
                !reader.IsStartElement(CmisConstants.Elements.RepositoryId,
                                       CmisConstants.CmisMessageNamespace))
                throw CreateXmlExceptionWithCurrentLineInfo(reader,
                                                            string.Format(
                                                                CmisSerializerExceptionMessages.
                                                                    Element0FromNamespace1Expected,
                                                                CmisConstants.Elements.RepositoryId,
                                                                CmisConstants.CmisMessageNamespace));
            RepositoryId repositoryId = null;
            DocumentId objectId = null;
            WrapReadExceptionIntoXmlException(reader,
                () =>
                    {
                        repositoryId = (RepositoryId) reader.ReadElementContentAsString();
                        if (!reader.IsStartElement(CmisConstants.Elements.ObjectId,
                                                   CmisConstants.CmisMessageNamespace))
                            throw CreateXmlExceptionWithCurrentLineInfo(reader,
                                                                        string.Format(
                                                                            CmisSerializerExceptionMessages.
                                                                                Element0FromNamespace1Expected,
                                                                            CmisConstants.Elements.ObjectId,
                                                                            CmisConstants.CmisMessageNamespace));

                        // The object id text goes through an explicit conversion to DocumentId,
                        // unlike the folder readers, which convert to FolderId.
                        objectId = (DocumentId) reader.ReadElementContentAsString();
                        if (IsStartElementWithoutNill(reader, CmisConstants.Elements.StreamId, CmisConstants.CmisMessageNamespace))
                            streamId = reader.ReadElementContentAsString();
                        // offset and length are read as integers only when present. For example,
                        // offset 0 with length 1024 arrives as 0 and 1024; text that is not an
                        // integer throws inside the wrapper.
                        if (IsStartElementWithoutNill(reader, CmisConstants.Elements.Offset, CmisConstants.CmisMessageNamespace))
                            offset = reader.ReadElementContentAsInt();
                        if (IsStartElementWithoutNill(reader, CmisConstants.Elements.Length, CmisConstants.CmisMessageNamespace))
                            length = reader.ReadElementContentAsInt();
                        // Any remaining child content is collected by ReadExtension before the
                        // closing tag is consumed.
                        extension = ReadExtension(reader);
                    });
            reader.ReadEndElement(); //</getContentStream>
            return new GetContentStreamRequest(repositoryId, objectId, streamId, offset, length, extension);
        }

        /// <summary>
        /// Parses a getContentStreamResponse, whose single child is read as a content stream and
        /// wrapped into the response.
        /// </summary>
        protected virtual GetContentStreamResponse ReadGetContentStreamResponse(XmlReader reader)
        {
            if (reader == null)
                throw new ArgumentNullException("reader");
            if (
                !reader.IsStartElement(CmisConstants.Elements.GetContentStreamResponse,
                                       CmisConstants.CmisMessageNamespace))
                throw CreateXmlExceptionWithCurrentLineInfo(reader,
                                                            string.Format(
                                                                CmisSerializerExceptionMessages.
                                                                    Element0FromNamespace1Expected,
                                                                CmisConstants.Elements.GetContentStreamResponse,
                                                                CmisConstants.CmisMessageNamespace));
            reader.ReadStartElement(); //<getContentStreamResponse

            IContentStream data = null;
            // ReadContentStream is given only the element name, with no namespace argument, and
            // its failures are wrapped like the other child reads.
            WrapReadExceptionIntoXmlException(reader,
                () => data = ReadContentStream(reader, CmisConstants.Elements.ContentStream));
            // Consumes the response end tag once the content stream has been read past.
            reader.ReadEndElement();
            return new GetContentStreamResponse(data);
        }

        /// <summary>
        /// Parses a getDescendants request. repositoryId and folderId are required. Optional depth,
        /// filter, includeAllowableActions, includeRelationships, renditionFilter and
        /// includePathSegment follow in that order.
        /// </summary>
        protected virtual GetDescendantsRequest ReadGetDescendants(XmlReader reader)
        {
            if (reader == null)
                throw new ArgumentNullException("reader");
            if (
                !reader.IsStartElement(CmisConstants.Elements.GetDescendants,
                                       CmisConstants.CmisMessageNamespace))
                throw CreateXmlExceptionWithCurrentLineInfo(reader,
                                                            string.Format(
                                                                CmisSerializerExceptionMessages.
                                                                    Element0FromNamespace1Expected,
                                                                CmisConstants.Elements.GetDescendants,
                                                                CmisConstants.CmisMessageNamespace));

            reader.ReadStartElement(); // <getDescendants>

            // All options default to null, so an absent depth reaches the request as null rather
            // than any numeric default.
            string filter = null;
            bool? includeAllowableActions = null;
            IncludeRelationships? includeRelationships = null;
            string renditionFilter = null;
            bool? includePathSegment = null;
            int? depth = null;
            IDictionary<string, object> extension = null;
            if (
                !reader.IsStartElement(CmisConstants.Elements.RepositoryId,
                                       CmisConstants.CmisMessageNamespace))
                throw CreateXmlExceptionWithCurrentLineInfo(reader,
                                                            string.Format(
                                                                CmisSerializerExceptionMessages.
                                                                    Element0FromNamespace1Expected,
                                                                CmisConstants.Elements.RepositoryId,
                                                                CmisConstants.CmisMessageNamespace));
            RepositoryId repositoryId = null;
            FolderId folderId = null;
            WrapReadExceptionIntoXmlException(reader,
                () =>
                    {
                        repositoryId = (RepositoryId) reader.ReadElementContentAsString();
                        if (!reader.IsStartElement(CmisConstants.Elements.FolderId,
                                                   CmisConstants.CmisMessageNamespace))
                            throw CreateXmlExceptionWithCurrentLineInfo(reader,
                                                                        string.Format(
                                                                            CmisSerializerExceptionMessages.
                                                                                Element0FromNamespace1Expected,
                                                                            CmisConstants.Elements.FolderId,
                                                                            CmisConstants.CmisMessageNamespace));

                        folderId = (FolderId) reader.ReadElementContentAsString();
                        // depth is tested first among the options, directly after folderId, unlike
                        // getChildren where filter comes first. An element such as
                        // <depth>-1</depth> is read as the integer -1 without any range check
                        // here.
                        if (IsStartElementWithoutNill(reader, CmisConstants.Elements.Depth, CmisConstants.CmisMessageNamespace))
                            depth = reader.ReadElementContentAsInt();
                        if (IsStartElementWithoutNill(reader, CmisConstants.Elements.Filter, CmisConstants.CmisMessageNamespace))
                            filter = reader.ReadElementContentAsString();
                        if (IsStartElementWithoutNill(reader, CmisConstants.Elements.IncludeAllowableActions, CmisConstants.CmisMessageNamespace))
                            includeAllowableActions = reader.ReadElementContentAsBoolean();
                        // The relationships option is read by the shared enum helper, as in
                        // getChildren.
                        if (IsStartElementWithoutNill(reader, CmisConstants.Elements.IncludeRelationships, CmisConstants.CmisMessageNamespace))
                            includeRelationships = ReadIncludeRelationshipsEnum(reader,
                                                                                CmisConstants.Elements.
                                                                                    IncludeRelationships,
                                                                                CmisConstants.
                                                                                    CmisMessageNamespace);
                        if (IsStartElementWithoutNill(reader, CmisConstants.Elements.RenditionFilter, CmisConstants.CmisMessageNamespace))
                            renditionFilter = reader.ReadElementContentAsString();
                        if (IsStartElementWithoutNill(reader, CmisConstants.Elements.IncludePathSegment, CmisConstants.CmisMessageNamespace))
                            includePathSegment = reader.ReadElementContentAsBoolean();
                        // ReadExtension collects the content left after includePathSegment.
                        extension = ReadExtension(reader);
                    });

            reader.ReadEndElement(); //</getDescendants>
            // depth is passed third, right after the folder id, mirroring where it was read.
            return new GetDescendantsRequest(repositoryId, folderId, depth, filter, includeAllowableActions, includeRelationships,
                                             renditionFilter, includePathSegment, extension);
        }

        /// <summary>
        /// Parses a getDescendantsResponse, which may be an empty element or contain an objects
        /// tree. The tree is read as a list of folder containers.
        /// </summary>
        protected virtual GetDescendantsResponse ReadGetDescendantsResponse(XmlReader reader)
        {
            if (reader == null)
                throw new ArgumentNullException("reader");
            if (
                !reader.IsStartElement(CmisConstants.Elements.GetDescendantsResponse,
                                       CmisConstants.CmisMessageNamespace))
                throw CreateXmlExceptionWithCurrentLineInfo(reader,
                                                            string.Format(
                                                                CmisSerializerExceptionMessages.
                                                                    Element0FromNamespace1Expected,
                                                                CmisConstants.Elements.GetDescendantsResponse,
                                                                CmisConstants.CmisMessageNamespace));

            // IsEmptyElement must be captured before ReadStartElement. For a self-closing element,
            // ReadStartElement consumes the whole element, so there is no separate end tag to read
            // later.
            var hasContent = !reader.IsEmptyElement;
            reader.ReadStartElement(); // <getDescendantsResponse
            // list stays null unless an objects element is found, so both an empty response and
            // one without objects yield a null list rather than an empty one.
            IEnumerable<IObjectInFolderContainer> list = null;
            // The child reads and the closing ReadEndElement happen only when the element had
            // content. Calling ReadEndElement after an empty element would run into the following
            // node.
            if (hasContent)
            {

                WrapReadExceptionIntoXmlException(reader,
                    () =>
                    {
                        if (reader.IsStartElement(CmisConstants.Elements.Objects, CmisConstants.CmisMessageNamespace))
                        {
                            // reader.Depth is passed so the helper can tell the nesting level of
                            // the objects elements. ToList makes the whole sequence be read inside
                            // the wrapper, before the end tag below is consumed, in case the
                            // helper yields its entries lazily.
                            list =
                                ReadObjectInFolderContainerTypeList(reader, CmisConstants.Elements.Objects,
                                                                    reader.Depth).ToList();
                        }
                    });
                // Closes the response element. This only happens in the branch where it had
                // content.
                reader.ReadEndElement(); //</getDescendantsResponse
            }

            // The list handed to the response may be null, as described above.
            return new GetDescendantsResponse(list);

        }

        /// <summary>
        /// Parses a getFolderParent request. It requires repositoryId and folderId, then accepts an
        /// optional filter and extension content.
        /// </summary>
        protected virtual GetFolderParentRequest ReadGetFolderParent(XmlReader reader)
        {
            if (reader == null)
                throw new ArgumentNullException("reader");
            if (
                !reader.IsStartElement(CmisConstants.Elements.GetFolderParent,
                                       CmisConstants.CmisMessageNamespace))
                throw CreateXmlExceptionWithCurrentLineInfo(reader,
                                                            string.Format(
                                                                CmisSerializerExceptionMessages.
                                                                    Element0FromNamespace1Expected,
                                                                CmisConstants.Elements.GetFolderParent,
                                                                CmisConstants.CmisMessageNamespace));
            reader.ReadStartElement(); // <getFolderParent
            string filter = null;

            // repositoryId must be the first child, checked before the wrapper runs.
            if (
                !reader.IsStartElement(CmisConstants.Elements.RepositoryId,
                                       CmisConstants.CmisMessageNamespace))
                throw CreateXmlExceptionWithCurrentLineInfo(reader,
                                                            string.Format(
                                                                CmisSerializerExceptionMessages.
                                                                    Element0FromNamespace1Expected,
                                                                CmisConstants.Elements.RepositoryId,
                                                                CmisConstants.CmisMessageNamespace));

            RepositoryId repositoryId = null;
            FolderId folderId = null;
            IDictionary<string, object> extension = null;
            WrapReadExceptionIntoXmlException(reader,
                () =>
                    {
                        repositoryId = (RepositoryId) reader.ReadElementContentAsString();
                        if (!reader.IsStartElement(CmisConstants.Elements.FolderId,
                                                   CmisConstants.CmisMessageNamespace))
                            throw CreateXmlExceptionWithCurrentLineInfo(reader,
                                                                        string.Format(
                                                                            CmisSerializerExceptionMessages.
                                                                                Element0FromNamespace1Expected,
                                                                            CmisConstants.Elements.FolderId,
                                                                            CmisConstants.CmisMessageNamespace));

                        // The folder id text is converted explicitly to FolderId before the
                        // optional filter is examined.
                        folderId = (FolderId) reader.ReadElementContentAsString();
                        // filter is tested with plain IsStartElement rather than
                        // IsStartElementWithoutNill, so a present filter element is always read as
                        // a string.
                        if (reader.IsStartElement(CmisConstants.Elements.Filter, CmisConstants.CmisMessageNamespace))
                            filter = reader.ReadElementContentAsString();
                        // ReadExtension takes whatever follows the filter, or follows folderId
                        // when there is no filter.
                        extension = ReadExtension(reader);
                    });
            // Closes the request element after all children have been consumed.
            reader.ReadEndElement(); //</getFolderParent

            return new GetFolderParentRequest(repositoryId, folderId, filter, extension);
        }

        /// <summary>
        /// Parses a getFolderParentResponse, whose single object child is read into an ObjectInfo
        /// describing the parent folder.
        /// </summary>
        protected virtual GetFolderParentResponse ReadGetFolderParentResponse(XmlReader reader)
        {
            if (reader == null)
                throw new ArgumentNullException("reader");
            if (
                !reader.IsStartElement(CmisConstants.Elements.GetFolderParentResponse,
                                       CmisConstants.CmisMessageNamespace))
                throw CreateXmlExceptionWithCurrentLineInfo(reader,
                                                            string.Format(
                                                                CmisSerializerExceptionMessages.
                                                                    Element0FromNamespace1Expected,
                                                                CmisConstants.Elements.GetFolderParentResponse,
                                                                CmisConstants.CmisMessageNamespace));
            ;
            reader.ReadStartElement(); // <getFolderParentResponse

            ObjectInfo objectData = null;
            WrapReadExceptionIntoXmlException(reader,
                () => objectData = ReadObjectInfo(reader, CmisConstants.Elements.Object, CmisConstants.CmisMessageNamespace));
            // The end tag is consumed so the caller's reader sits after the response, as with the
            // other reader methods.
            reader.ReadEndElement(); //</getFolderParentResponse

            return new GetFolderParentResponse(objectData);
        }
    }
}
