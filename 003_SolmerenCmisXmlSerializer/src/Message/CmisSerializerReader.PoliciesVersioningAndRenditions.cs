/*
 * Turns message-namespace XML into request and response objects for the policy operations (create,
 * apply, remove, get applied), the versioning operations (check out, cancel check out, check in,
 * get checked-out documents) and the getRenditions response. Each reader checks that the reader is
 * on the expected start element, consumes it, requires the leading children in a fixed order,
 * tests each optional child once, passes what is left to ReadExtension or ReadAny, and consumes
 * the end tag. Most readers do the body reading inside WrapReadExceptionIntoXmlException. Four
 * private helpers hold the repeated shapes: two-id and three-id requests hand their values back
 * through a callback, and id-only and data-less responses are parsed once for several operations.
 * The XmlReader must be positioned on the element to read, and a successful call leaves it just
 * past that element.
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
    /// <summary>
    /// Policy and versioning messages, getCheckedOutDocs and the getRenditions response. These
    /// message classes hold no extension data, so a trailing extension element is read and
    /// dropped.
    /// </summary>
    public partial class CmisSerializerReader : ICmisXmlReader
    {
        /// <summary>
        /// Reads a createPolicy request: repository id and properties, then the optional folder,
        /// policies and ACLs in the order of the other create requests.
        /// </summary>
        protected virtual CreatePolicyRequest ReadCreatePolicy(XmlReader reader)
        {
            if (reader == null)
            {
                throw new ArgumentNullException("reader");
            }
            // IsStartElement first skips whitespace, comments and processing instructions, so
            // formatting before the element is tolerated; a wrong local name or namespace throws
            // with the reader's current line information.
            if (!reader.IsStartElement(CmisConstants.Elements.CreatePolicy, CmisConstants.CmisMessageNamespace))
            {
                throw CreateXmlExceptionWithCurrentLineInfo(reader, string.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, CmisConstants.Elements.CreatePolicy, CmisConstants.CmisMessageNamespace));
            }
            // Each optional part stays null when its element is absent, and the request is built
            // from these locals only after the end tag has been read.
            RepositoryId repositoryId = null;
            FolderId folderId = null;
            List<string> policies = null;
            IPropertyDictionary propertyData = null;
            IAcl addacl = null;
            IAcl removeACEs = null;
            // Consumes the createPolicy start tag, so the check below looks at its first child;
            // repositoryId has to be that first child.
            reader.ReadStartElement();
            if (!reader.IsStartElement(CmisConstants.Elements.RepositoryId, CmisConstants.CmisMessageNamespace))
            {
                throw CreateXmlExceptionWithCurrentLineInfo(reader, string.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, CmisConstants.Elements.RepositoryId, CmisConstants.CmisMessageNamespace));
            }
            // The lambda runs synchronously and assigns the outer locals, so they hold their
            // values by the time ReadEndElement runs below.
            WrapReadExceptionIntoXmlException(reader, () =>
            {
                // ReadElementContentAsString returns the text and moves past the end tag, putting
                // the reader on the next sibling; the string becomes a RepositoryId through an
                // implicit conversion, as the other id strings below become their id types.
                repositoryId = reader.ReadElementContentAsString();
                // Properties is read with no presence check, unlike every part after it and unlike
                // the optional properties of ReadCheckIn, so a missing element is left to
                // ReadProperties to handle.
                propertyData = ReadProperties(reader, CmisConstants.Elements.Properties, CmisConstants.CmisMessageNamespace);
                // The optional children are tested once each, in the order folderId, policies,
                // addACEs, removeACEs; an element sent out of that order fails its own check and
                // ends up at ReadExtension.
                if (IsStartElementWithoutNill(reader, CmisConstants.Elements.FolderId, CmisConstants.CmisMessageNamespace))
                {
                    folderId = reader.ReadElementContentAsString();
                }
                if (IsStartElementWithoutNill(reader, CmisConstants.Elements.Policies, CmisConstants.CmisMessageNamespace))
                {
                    // ToList enumerates the policies at once, so the reader is already past them
                    // when the ACL checks run; a deferred sequence would leave the reader behind.
                    policies = ReadPolicies(reader, CmisConstants.CmisMessageNamespace).ToList();
                }
                if (IsStartElementWithoutNill(reader, CmisConstants.Elements.AddACEs, CmisConstants.CmisMessageNamespace))
                {
                    // The element name is passed in, so the same ACL reader serves both addACEs
                    // and removeACEs.
                    addacl = ReadCmisAccessControlListType(reader, CmisConstants.Elements.AddACEs, CmisConstants.CmisMessageNamespace);
                }
                if (IsStartElementWithoutNill(reader, CmisConstants.Elements.RemoveACEs, CmisConstants.CmisMessageNamespace))
                {
                    removeACEs = ReadCmisAccessControlListType(reader, CmisConstants.Elements.RemoveACEs, CmisConstants.CmisMessageNamespace);
                }
                ReadExtension(reader);
            });
            // Consumes the createPolicy end tag; XmlReader throws an XmlException here if the
            // current node is not an end tag.
            reader.ReadEndElement();
            // repositoryId is set on every path that reaches this line; each optional argument is
            // null when its element was absent.
            return new CreatePolicyRequest(repositoryId, propertyData, folderId, policies, addacl, removeACEs);
        }

        protected virtual CreatePolicyResponse ReadCreatePolicyResponse(XmlReader reader)
        {
            // The helper returns the objectId text as a string, which goes straight into the
            // response constructor.
            return new CreatePolicyResponse(ReadObjectIdResponse(reader, CmisConstants.Elements.CreatePolicyResponse));
        }

        protected virtual ApplyPolicyRequest ReadApplyPolicy(XmlReader reader)
        {
            RepositoryId repositoryId = null;
            PolicyId policyId = null;
            ObjectId objectId = null;
            // ReadPolicyRequest returns nothing; the lambda copies its three values into these
            // locals. This lets applyPolicy and removePolicy share one parser while building
            // different request types.
            ReadPolicyRequest(reader, CmisConstants.Elements.ApplyPolicy, (r, p, o) => { repositoryId = r; policyId = p; objectId = o; });
            return new ApplyPolicyRequest(repositoryId, policyId, objectId);
        }

        protected virtual ApplyPolicyResponse ReadApplyPolicyResponse(XmlReader reader)
        {
            // Both the self-closing and the open element are accepted, and nothing from the XML
            // reaches the response object.
            ReadEmptyResponse(reader, CmisConstants.Elements.ApplyPolicyResponse);
            return new ApplyPolicyResponse();
        }

        protected virtual RemovePolicyRequest ReadRemovePolicy(XmlReader reader)
        {
            RepositoryId repositoryId = null;
            PolicyId policyId = null;
            ObjectId objectId = null;
            // Same callback pattern as ReadApplyPolicy, only with the removePolicy element name.
            ReadPolicyRequest(reader, CmisConstants.Elements.RemovePolicy, (r, p, o) => { repositoryId = r; policyId = p; objectId = o; });
            return new RemovePolicyRequest(repositoryId, policyId, objectId);
        }

        protected virtual RemovePolicyResponse ReadRemovePolicyResponse(XmlReader reader)
        {
            ReadEmptyResponse(reader, CmisConstants.Elements.RemovePolicyResponse);
            return new RemovePolicyResponse();
        }

        protected virtual GetAppliedPoliciesRequest ReadGetAppliedPolicies(XmlReader reader)
        {
            if (reader == null)
            {
                throw new ArgumentNullException("reader");
            }
            if (!reader.IsStartElement(CmisConstants.Elements.GetAppliedPolicies, CmisConstants.CmisMessageNamespace))
            {
                throw CreateXmlExceptionWithCurrentLineInfo(reader, string.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, CmisConstants.Elements.GetAppliedPolicies, CmisConstants.CmisMessageNamespace));
            }
            RepositoryId repositoryId = null;
            ObjectId objectId = null;
            // filter stays null unless its element passes the IsStartElementWithoutNill test.
            string filter = null;
            reader.ReadStartElement();
            if (!reader.IsStartElement(CmisConstants.Elements.RepositoryId, CmisConstants.CmisMessageNamespace))
            {
                throw CreateXmlExceptionWithCurrentLineInfo(reader, string.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, CmisConstants.Elements.RepositoryId, CmisConstants.CmisMessageNamespace));
            }
            WrapReadExceptionIntoXmlException(reader, () =>
            {
                repositoryId = reader.ReadElementContentAsString();
                // objectId is required and must directly follow repositoryId; this check runs
                // inside the wrapper, while the repositoryId check above runs outside it.
                if (!reader.IsStartElement(CmisConstants.Elements.ObjectId, CmisConstants.CmisMessageNamespace))
                {
                    throw CreateXmlExceptionWithCurrentLineInfo(reader, string.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, CmisConstants.Elements.ObjectId, CmisConstants.CmisMessageNamespace));
                }
                objectId = reader.ReadElementContentAsString();
                // Only filter is optional here; any other element after objectId goes to
                // ReadExtension.
                if (IsStartElementWithoutNill(reader, CmisConstants.Elements.Filter, CmisConstants.CmisMessageNamespace))
                {
                    filter = reader.ReadElementContentAsString();
                }
                ReadExtension(reader);
            });
            reader.ReadEndElement();
            return new GetAppliedPoliciesRequest(repositoryId, objectId, filter);
        }

        /// <summary>
        /// Reads the policies as objects elements directly under the response, as for
        /// getAllVersions. A self-closing response gives an empty collection.
        /// </summary>
        protected virtual GetAppliedPoliciesResponse ReadGetAppliedPoliciesResponse(XmlReader reader)
        {
            if (reader == null)
            {
                throw new ArgumentNullException("reader");
            }
            if (!reader.IsStartElement(CmisConstants.Elements.GetAppliedPoliciesResponse, CmisConstants.CmisMessageNamespace))
            {
                throw CreateXmlExceptionWithCurrentLineInfo(reader, string.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, CmisConstants.Elements.GetAppliedPoliciesResponse, CmisConstants.CmisMessageNamespace));
            }
            // IsEmptyElement has to be read before ReadStartElement. For a self-closing response,
            // ReadStartElement consumes the whole element and leaves no end tag, so a later
            // ReadEndElement would act on the parent's end tag.
            var empty = reader.IsEmptyElement;
            reader.ReadStartElement();
            // The list is created before the branch, so the self-closing form gives an empty list
            // rather than null.
            var objects = new List<ObjectInfo>();
            if (!empty)
            {
                WrapReadExceptionIntoXmlException(reader, () =>
                {
                    // Each ReadObjectInfo call must move the reader past one objects element, or
                    // this loop would not end. For example, two objects elements followed by an
                    // extension give a list of two, and the extension goes to ReadExtension.
                    while (reader.IsStartElement(CmisConstants.Elements.Objects, CmisConstants.CmisMessageNamespace))
                    {
                        objects.Add(ReadObjectInfo(reader, CmisConstants.Elements.Objects, CmisConstants.CmisMessageNamespace));
                    }
                    ReadExtension(reader);
                });
                // Only the open form has an end tag to consume.
                reader.ReadEndElement();
            }
            return new GetAppliedPoliciesResponse(objects);
        }

        protected virtual CheckOutRequest ReadCheckOut(XmlReader reader)
        {
            RepositoryId repositoryId = null;
            ObjectId objectId = null;
            // checkOut has the two-id shape, so ReadObjectRequest parses it and returns both ids
            // through the callback.
            ReadObjectRequest(reader, CmisConstants.Elements.CheckOut, (r, o) => { repositoryId = r; objectId = o; });
            return new CheckOutRequest(repositoryId, objectId);
        }

        /// <summary>
        /// Reads the id of the private working copy. A contentCopied flag after it is read and
        /// dropped, since the response class has no place for it.
        /// </summary>
        protected virtual CheckOutResponse ReadCheckOutResponse(XmlReader reader)
        {
            return new CheckOutResponse(ReadObjectIdResponse(reader, CmisConstants.Elements.CheckOutResponse));
        }

        protected virtual CancelCheckOutRequest ReadCancelCheckOut(XmlReader reader)
        {
            RepositoryId repositoryId = null;
            ObjectId objectId = null;
            // Same two-id shape and callback as ReadCheckOut, with the cancelCheckOut element
            // name.
            ReadObjectRequest(reader, CmisConstants.Elements.CancelCheckOut, (r, o) => { repositoryId = r; objectId = o; });
            return new CancelCheckOutRequest(repositoryId, objectId);
        }

        protected virtual CancelCheckOutResponse ReadCancelCheckOutResponse(XmlReader reader)
        {
            // Accepts both forms of the element; the response object carries no data.
            ReadEmptyResponse(reader, CmisConstants.Elements.CancelCheckOutResponse);
            return new CancelCheckOutResponse();
        }

        /// <summary>
        /// Reads a checkIn request: repository and object id are required, then major,
        /// properties, content stream, comment, policies and the ACLs, each optional and in this
        /// order.
        /// </summary>
        protected virtual CheckInRequest ReadCheckIn(XmlReader reader)
        {
            if (reader == null)
            {
                throw new ArgumentNullException("reader");
            }
            if (!reader.IsStartElement(CmisConstants.Elements.CheckIn, CmisConstants.CmisMessageNamespace))
            {
                throw CreateXmlExceptionWithCurrentLineInfo(reader, string.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, CmisConstants.Elements.CheckIn, CmisConstants.CmisMessageNamespace));
            }
            RepositoryId repositoryId = null;
            ObjectId objectId = null;
            // major is nullable so that an absent element stays null and cannot be mistaken for an
            // explicit false.
            bool? major = null;
            IPropertyDictionary propertyData = null;
            IContentStream stream = null;
            string checkinComment = null;
            List<string> policies = null;
            IAcl addacl = null;
            IAcl removeACEs = null;
            reader.ReadStartElement();
            if (!reader.IsStartElement(CmisConstants.Elements.RepositoryId, CmisConstants.CmisMessageNamespace))
            {
                throw CreateXmlExceptionWithCurrentLineInfo(reader, string.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, CmisConstants.Elements.RepositoryId, CmisConstants.CmisMessageNamespace));
            }
            WrapReadExceptionIntoXmlException(reader, () =>
            {
                repositoryId = reader.ReadElementContentAsString();
                if (!reader.IsStartElement(CmisConstants.Elements.ObjectId, CmisConstants.CmisMessageNamespace))
                {
                    throw CreateXmlExceptionWithCurrentLineInfo(reader, string.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, CmisConstants.Elements.ObjectId, CmisConstants.CmisMessageNamespace));
                }
                objectId = reader.ReadElementContentAsString();
                // Order matters. If checkinComment is sent before properties, the properties check
                // fails, the comment is read, and properties then reaches ReadExtension instead of
                // propertyData.
                if (IsStartElementWithoutNill(reader, CmisConstants.Elements.Major, CmisConstants.CmisMessageNamespace))
                {
                    // ReadElementContentAsBoolean accepts the xsd:boolean forms true, false, 1 and
                    // 0; any other text throws inside the wrapper.
                    major = reader.ReadElementContentAsBoolean();
                }
                if (IsStartElementWithoutNill(reader, CmisConstants.Elements.Properties, CmisConstants.CmisMessageNamespace))
                {
                    propertyData = ReadProperties(reader, CmisConstants.Elements.Properties, CmisConstants.CmisMessageNamespace);
                }
                if (IsStartElementWithoutNill(reader, CmisConstants.Elements.ContentStream, CmisConstants.CmisMessageNamespace))
                {
                    stream = ReadContentStream(reader, CmisConstants.Elements.ContentStream);
                }
                if (IsStartElementWithoutNill(reader, CmisConstants.Elements.CheckinComment, CmisConstants.CmisMessageNamespace))
                {
                    checkinComment = reader.ReadElementContentAsString();
                }
                if (IsStartElementWithoutNill(reader, CmisConstants.Elements.Policies, CmisConstants.CmisMessageNamespace))
                {
                    policies = ReadPolicies(reader, CmisConstants.CmisMessageNamespace).ToList();
                }
                if (IsStartElementWithoutNill(reader, CmisConstants.Elements.AddACEs, CmisConstants.CmisMessageNamespace))
                {
                    addacl = ReadCmisAccessControlListType(reader, CmisConstants.Elements.AddACEs, CmisConstants.CmisMessageNamespace);
                }
                if (IsStartElementWithoutNill(reader, CmisConstants.Elements.RemoveACEs, CmisConstants.CmisMessageNamespace))
                {
                    removeACEs = ReadCmisAccessControlListType(reader, CmisConstants.Elements.RemoveACEs, CmisConstants.CmisMessageNamespace);
                }
                ReadExtension(reader);
            });
            reader.ReadEndElement();
            // Only repositoryId and objectId are sure to be set here; every other argument is null
            // when its element was absent.
            return new CheckInRequest(repositoryId, objectId, major, propertyData, stream, checkinComment, policies, addacl, removeACEs);
        }

        protected virtual CheckInResponse ReadCheckInResponse(XmlReader reader)
        {
            return new CheckInResponse(ReadObjectIdResponse(reader, CmisConstants.Elements.CheckInResponse));
        }

        /// <summary>
        /// Reads a getCheckedOutDocs request. The folder id is read as required, because the
        /// request class cannot be built without one; the options follow in getChildren order.
        /// </summary>
        protected virtual GetCheckedOutDocsRequest ReadGetCheckedOutDocs(XmlReader reader)
        {
            if (reader == null)
            {
                throw new ArgumentNullException("reader");
            }
            if (!reader.IsStartElement(CmisConstants.Elements.GetCheckedOutDocs, CmisConstants.CmisMessageNamespace))
            {
                throw CreateXmlExceptionWithCurrentLineInfo(reader, string.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, CmisConstants.Elements.GetCheckedOutDocs, CmisConstants.CmisMessageNamespace));
            }
            RepositoryId repositoryId = null;
            FolderId folderId = null;
            string filter = null;
            string orderBy = null;
            // Nullable option types let the request tell an absent option apart from an explicit
            // false or zero.
            bool? includeAllowableActions = null;
            IncludeRelationships? includeRelationships = null;
            string renditionFilter = null;
            long? maxItems = null;
            long? skipCount = null;
            reader.ReadStartElement();
            if (!reader.IsStartElement(CmisConstants.Elements.RepositoryId, CmisConstants.CmisMessageNamespace))
            {
                throw CreateXmlExceptionWithCurrentLineInfo(reader, string.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, CmisConstants.Elements.RepositoryId, CmisConstants.CmisMessageNamespace));
            }
            WrapReadExceptionIntoXmlException(reader, () =>
            {
                repositoryId = reader.ReadElementContentAsString();
                // folderId must directly follow repositoryId, so a request that names only a
                // repository fails at this check.
                if (!reader.IsStartElement(CmisConstants.Elements.FolderId, CmisConstants.CmisMessageNamespace))
                {
                    throw CreateXmlExceptionWithCurrentLineInfo(reader, string.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, CmisConstants.Elements.FolderId, CmisConstants.CmisMessageNamespace));
                }
                folderId = reader.ReadElementContentAsString();
                // Options are tested in the order filter, orderBy, includeAllowableActions,
                // includeRelationships, renditionFilter, maxItems, skipCount; each is read at most
                // once, and one sent out of order ends up at ReadExtension.
                if (IsStartElementWithoutNill(reader, CmisConstants.Elements.Filter, CmisConstants.CmisMessageNamespace))
                {
                    filter = reader.ReadElementContentAsString();
                }
                if (IsStartElementWithoutNill(reader, CmisConstants.Elements.OrderBy, CmisConstants.CmisMessageNamespace))
                {
                    orderBy = reader.ReadElementContentAsString();
                }
                if (IsStartElementWithoutNill(reader, CmisConstants.Elements.IncludeAllowableActions, CmisConstants.CmisMessageNamespace))
                {
                    includeAllowableActions = reader.ReadElementContentAsBoolean();
                }
                if (IsStartElementWithoutNill(reader, CmisConstants.Elements.IncludeRelationships, CmisConstants.CmisMessageNamespace))
                {
                    // includeRelationships goes through the enum helper, not
                    // ReadElementContentAsString, so the text is turned into an
                    // IncludeRelationships value there.
                    includeRelationships = ReadIncludeRelationshipsEnum(reader, CmisConstants.Elements.IncludeRelationships, CmisConstants.CmisMessageNamespace);
                }
                if (IsStartElementWithoutNill(reader, CmisConstants.Elements.RenditionFilter, CmisConstants.CmisMessageNamespace))
                {
                    renditionFilter = reader.ReadElementContentAsString();
                }
                if (IsStartElementWithoutNill(reader, CmisConstants.Elements.MaxItems, CmisConstants.CmisMessageNamespace))
                {
                    // maxItems and skipCount are read as 64-bit integers. For example,
                    // <maxItems>10</maxItems><skipCount>20</skipCount> gives 10 and 20, while
                    // non-integer text throws inside the wrapper.
                    maxItems = reader.ReadElementContentAsLong();
                }
                if (IsStartElementWithoutNill(reader, CmisConstants.Elements.SkipCount, CmisConstants.CmisMessageNamespace))
                {
                    skipCount = reader.ReadElementContentAsLong();
                }
                ReadExtension(reader);
            });
            reader.ReadEndElement();
            return new GetCheckedOutDocsRequest(repositoryId, folderId, filter, orderBy, includeAllowableActions, includeRelationships, renditionFilter, maxItems, skipCount);
        }

        /// <summary>
        /// Same layout as the query response: the objects wrapper holds the entries, the required
        /// hasMoreItems and the optional numItems.
        /// </summary>
        protected virtual GetCheckedOutDocsResponse ReadGetCheckedOutDocsResponse(XmlReader reader)
        {
            if (reader == null)
            {
                throw new ArgumentNullException("reader");
            }
            if (!reader.IsStartElement(CmisConstants.Elements.GetCheckedOutDocsResponse, CmisConstants.CmisMessageNamespace))
            {
                throw CreateXmlExceptionWithCurrentLineInfo(reader, string.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, CmisConstants.Elements.GetCheckedOutDocsResponse, CmisConstants.CmisMessageNamespace));
            }
            // Consumes the response start tag. There is no IsEmptyElement branch here, so a
            // self-closing response fails the objects check just below.
            reader.ReadStartElement();
            if (!reader.IsStartElement(CmisConstants.Elements.Objects, CmisConstants.CmisMessageNamespace))
            {
                throw CreateXmlExceptionWithCurrentLineInfo(reader, string.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, CmisConstants.Elements.Objects, CmisConstants.CmisMessageNamespace));
            }
            // Enters the outer objects wrapper; the entries inside it are objects elements with
            // the same name and namespace.
            reader.ReadStartElement();
            var objects = new List<ObjectInfo>();
            // hasMoreItems is overwritten on every path that returns, because its element is
            // required; numItems stays null when its element is absent.
            var hasMoreItems = false;
            long? numItems = null;
            WrapReadExceptionIntoXmlException(reader, () =>
            {
                // Reads consecutive objects entries, and the first other child must be
                // hasMoreItems. For example, two entries followed by
                // <hasMoreItems>true</hasMoreItems><numItems>5</numItems> give two objects, true
                // and 5.
                while (reader.IsStartElement(CmisConstants.Elements.Objects, CmisConstants.CmisMessageNamespace))
                {
                    objects.Add(ReadObjectInfo(reader, CmisConstants.Elements.Objects, CmisConstants.CmisMessageNamespace));
                }
                if (!reader.IsStartElement(CmisConstants.Elements.HasMoreItems, CmisConstants.CmisMessageNamespace))
                {
                    throw CreateXmlExceptionWithCurrentLineInfo(reader, string.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, CmisConstants.Elements.HasMoreItems, CmisConstants.CmisMessageNamespace));
                }
                hasMoreItems = reader.ReadElementContentAsBoolean();
                // numItems is tested with plain IsStartElement, not with the
                // IsStartElementWithoutNill test the request readers use for their options.
                if (reader.IsStartElement(CmisConstants.Elements.NumItems, CmisConstants.CmisMessageNamespace))
                {
                    numItems = reader.ReadElementContentAsLong();
                }
                // ReadAny takes whatever is left inside the wrapper; its result is not kept, so
                // that content does not reach the response.
                ReadAny(reader);
            });
            // Closes the objects wrapper; anything after it up to the response end tag is the
            // extension.
            reader.ReadEndElement();
            // The response-level extension sits after the wrapper's end tag, outside the first
            // lambda, so it needs its own wrapper call.
            WrapReadExceptionIntoXmlException(reader, () => ReadExtension(reader));
            // Closes the getCheckedOutDocsResponse element itself, after the inner wrapper was
            // closed above.
            reader.ReadEndElement();
            return new GetCheckedOutDocsResponse(objects, hasMoreItems, numItems);
        }

        /// <summary>
        /// Reads the renditions elements directly under the response. A self-closing response
        /// gives an empty collection.
        /// </summary>
        protected virtual GetRenditionsResponse ReadGetRenditionsResponse(XmlReader reader)
        {
            if (reader == null)
            {
                throw new ArgumentNullException("reader");
            }
            if (!reader.IsStartElement(CmisConstants.Elements.GetRenditionsResponse, CmisConstants.CmisMessageNamespace))
            {
                throw CreateXmlExceptionWithCurrentLineInfo(reader, string.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, CmisConstants.Elements.GetRenditionsResponse, CmisConstants.CmisMessageNamespace));
            }
            // Taken before ReadStartElement for the same reason as in
            // ReadGetAppliedPoliciesResponse: a self-closing response has no end tag to consume.
            var empty = reader.IsEmptyElement;
            reader.ReadStartElement();
            // The response is itself the collection; renditions are added to it in document order,
            // and the self-closing form leaves it empty.
            var response = new GetRenditionsResponse();
            if (!empty)
            {
                WrapReadExceptionIntoXmlException(reader, () =>
                {
                    // Each ReadRendition call consumes one renditions element, so the loop ends at
                    // the first child with another name.
                    while (reader.IsStartElement(CmisConstants.Elements.Renditions, CmisConstants.CmisMessageNamespace))
                    {
                        response.Add(ReadRendition(reader, CmisConstants.Elements.Renditions, CmisConstants.CmisMessageNamespace));
                    }
                    ReadExtension(reader);
                });
                reader.ReadEndElement();
            }
            return response;
        }

        /// <summary>
        /// Reads one rendition. Stream id, mimetype, length and kind are required and come first;
        /// title, height, width and renditionDocumentId are optional. All children are in the
        /// core namespace.
        /// </summary>
        protected virtual IRendition ReadRendition(XmlReader reader, string localName, string localNamespace)
        {
            if (reader == null)
            {
                throw new ArgumentNullException("reader");
            }
            // The caller supplies the wrapper name and namespace, while the children are checked
            // in the core namespace.
            if (!reader.IsStartElement(localName, localNamespace))
            {
                throw CreateXmlExceptionWithCurrentLineInfo(reader, string.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, localName, localNamespace));
            }
            // A self-closing rendition has no children, so it fails the streamId check. This
            // method has no wrapper call of its own; when ReadGetRenditionsResponse calls it, it
            // already runs inside one.
            reader.ReadStartElement();
            // The four required children must come in the order streamId, mimetype, length, kind,
            // and each check names the missing element in its exception.
            if (!reader.IsStartElement(CmisConstants.Elements.StreamId, CmisConstants.CmisCoreNamespace))
            {
                throw CreateXmlExceptionWithCurrentLineInfo(reader, string.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, CmisConstants.Elements.StreamId, CmisConstants.CmisCoreNamespace));
            }
            var streamId = reader.ReadElementContentAsString();
            if (!reader.IsStartElement(CmisConstants.Elements.Mimetype, CmisConstants.CmisCoreNamespace))
            {
                throw CreateXmlExceptionWithCurrentLineInfo(reader, string.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, CmisConstants.Elements.Mimetype, CmisConstants.CmisCoreNamespace));
            }
            var mimeType = reader.ReadElementContentAsString();
            if (!reader.IsStartElement(CmisConstants.Elements.Length, CmisConstants.CmisCoreNamespace))
            {
                throw CreateXmlExceptionWithCurrentLineInfo(reader, string.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, CmisConstants.Elements.Length, CmisConstants.CmisCoreNamespace));
            }
            // length is read as a 64-bit integer; for example, <length>2048</length> gives 2048,
            // and non-integer text throws.
            var length = reader.ReadElementContentAsLong();
            if (!reader.IsStartElement(CmisConstants.Elements.Kind, CmisConstants.CmisCoreNamespace))
            {
                throw CreateXmlExceptionWithCurrentLineInfo(reader, string.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, CmisConstants.Elements.Kind, CmisConstants.CmisCoreNamespace));
            }
            // kind is read inside the constructor call, after the other three values are already
            // in locals, so the reading order still matches the XML.
            var rendition = new Rendition(streamId, mimeType, length, reader.ReadElementContentAsString());
            // The optional children use plain IsStartElement and must keep the order title,
            // height, width, renditionDocumentId; one sent out of order is not assigned and is
            // left for ReadAny.
            if (reader.IsStartElement(CmisConstants.Elements.Title, CmisConstants.CmisCoreNamespace))
            {
                rendition.Title = reader.ReadElementContentAsString();
            }
            if (reader.IsStartElement(CmisConstants.Elements.Height, CmisConstants.CmisCoreNamespace))
            {
                rendition.Height = reader.ReadElementContentAsLong();
            }
            if (reader.IsStartElement(CmisConstants.Elements.Width, CmisConstants.CmisCoreNamespace))
            {
                rendition.Width = reader.ReadElementContentAsLong();
            }
            if (reader.IsStartElement(CmisConstants.Elements.RenditionDocumentId, CmisConstants.CmisCoreNamespace))
            {
                rendition.RenditionDocumentId = reader.ReadElementContentAsString();
            }
            // Unlike the message-level readers, which pass trailing content to ReadExtension, a
            // rendition keeps what ReadAny returns in its Extensions.
            rendition.Extensions = ReadAny(reader);
            reader.ReadEndElement();
            return rendition;
        }

        /// <summary>
        /// Reads a request made of repositoryId, policyId and objectId, all required and in this
        /// order, as applyPolicy and removePolicy are.
        /// </summary>
        private void ReadPolicyRequest(XmlReader reader, string localName, Action<RepositoryId, PolicyId, ObjectId> result)
        {
            if (reader == null)
            {
                throw new ArgumentNullException("reader");
            }
            // The outer element is always looked up in the message namespace, and localName
            // chooses which request is parsed.
            if (!reader.IsStartElement(localName, CmisConstants.CmisMessageNamespace))
            {
                throw CreateXmlExceptionWithCurrentLineInfo(reader, string.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, localName, CmisConstants.CmisMessageNamespace));
            }
            RepositoryId repositoryId = null;
            PolicyId policyId = null;
            ObjectId objectId = null;
            reader.ReadStartElement();
            if (!reader.IsStartElement(CmisConstants.Elements.RepositoryId, CmisConstants.CmisMessageNamespace))
            {
                throw CreateXmlExceptionWithCurrentLineInfo(reader, string.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, CmisConstants.Elements.RepositoryId, CmisConstants.CmisMessageNamespace));
            }
            // policyId and objectId are both required and must follow repositoryId in that exact
            // order.
            WrapReadExceptionIntoXmlException(reader, () =>
            {
                repositoryId = reader.ReadElementContentAsString();
                if (!reader.IsStartElement(CmisConstants.Elements.PolicyId, CmisConstants.CmisMessageNamespace))
                {
                    throw CreateXmlExceptionWithCurrentLineInfo(reader, string.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, CmisConstants.Elements.PolicyId, CmisConstants.CmisMessageNamespace));
                }
                policyId = reader.ReadElementContentAsString();
                if (!reader.IsStartElement(CmisConstants.Elements.ObjectId, CmisConstants.CmisMessageNamespace))
                {
                    throw CreateXmlExceptionWithCurrentLineInfo(reader, string.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, CmisConstants.Elements.ObjectId, CmisConstants.CmisMessageNamespace));
                }
                objectId = reader.ReadElementContentAsString();
                ReadExtension(reader);
            });
            reader.ReadEndElement();
            // The values are handed out only after the end tag is consumed; if any step throws,
            // the callback never runs and the caller builds no request.
            result(repositoryId, policyId, objectId);
        }

        /// <summary>
        /// Reads a request made of repositoryId and objectId, both required, as checkOut and
        /// cancelCheckOut are.
        /// </summary>
        private void ReadObjectRequest(XmlReader reader, string localName, Action<RepositoryId, ObjectId> result)
        {
            if (reader == null)
            {
                throw new ArgumentNullException("reader");
            }
            if (!reader.IsStartElement(localName, CmisConstants.CmisMessageNamespace))
            {
                throw CreateXmlExceptionWithCurrentLineInfo(reader, string.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, localName, CmisConstants.CmisMessageNamespace));
            }
            RepositoryId repositoryId = null;
            ObjectId objectId = null;
            reader.ReadStartElement();
            if (!reader.IsStartElement(CmisConstants.Elements.RepositoryId, CmisConstants.CmisMessageNamespace))
            {
                throw CreateXmlExceptionWithCurrentLineInfo(reader, string.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, CmisConstants.Elements.RepositoryId, CmisConstants.CmisMessageNamespace));
            }
            // objectId must directly follow repositoryId; anything after it goes to ReadExtension.
            WrapReadExceptionIntoXmlException(reader, () =>
            {
                repositoryId = reader.ReadElementContentAsString();
                if (!reader.IsStartElement(CmisConstants.Elements.ObjectId, CmisConstants.CmisMessageNamespace))
                {
                    throw CreateXmlExceptionWithCurrentLineInfo(reader, string.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, CmisConstants.Elements.ObjectId, CmisConstants.CmisMessageNamespace));
                }
                objectId = reader.ReadElementContentAsString();
                ReadExtension(reader);
            });
            reader.ReadEndElement();
            // Same contract as ReadPolicyRequest: the callback runs once, after the whole element
            // has been read.
            result(repositoryId, objectId);
        }

        /// <summary>
        /// Reads a response whose first child is the required objectId and returns that id;
        /// elements after it (such as checkOut's contentCopied) are read and dropped.
        /// </summary>
        private string ReadObjectIdResponse(XmlReader reader, string localName)
        {
            if (reader == null)
            {
                throw new ArgumentNullException("reader");
            }
            if (!reader.IsStartElement(localName, CmisConstants.CmisMessageNamespace))
            {
                throw CreateXmlExceptionWithCurrentLineInfo(reader, string.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, localName, CmisConstants.CmisMessageNamespace));
            }
            // Assigned inside the lambda. An empty <objectId/> yields an empty string, not null,
            // because ReadElementContentAsString returns empty text for an empty element.
            string objectId = null;
            reader.ReadStartElement();
            if (!reader.IsStartElement(CmisConstants.Elements.ObjectId, CmisConstants.CmisMessageNamespace))
            {
                throw CreateXmlExceptionWithCurrentLineInfo(reader, string.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, CmisConstants.Elements.ObjectId, CmisConstants.CmisMessageNamespace));
            }
            WrapReadExceptionIntoXmlException(reader, () =>
            {
                objectId = reader.ReadElementContentAsString();
                // Elements after objectId are not matched here, so they go to ReadExtension and
                // nothing from them is returned.
                ReadExtension(reader);
            });
            reader.ReadEndElement();
            return objectId;
        }

        /// <summary>
        /// Reads a response that carries no data; both the self-closing and the open form are
        /// accepted, and any content is read and dropped.
        /// </summary>
        private void ReadEmptyResponse(XmlReader reader, string localName)
        {
            if (reader == null)
            {
                throw new ArgumentNullException("reader");
            }
            if (!reader.IsStartElement(localName, CmisConstants.CmisMessageNamespace))
            {
                throw CreateXmlExceptionWithCurrentLineInfo(reader, string.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, localName, CmisConstants.CmisMessageNamespace));
            }
            // Checked before ReadStartElement, because a self-closing element leaves no end tag to
            // consume.
            var empty = reader.IsEmptyElement;
            reader.ReadStartElement();
            if (!empty)
            {
                // Any child content is passed to ReadExtension inside the wrapper; callers build
                // their response with no arguments, so none of it is kept.
                WrapReadExceptionIntoXmlException(reader, () => ReadExtension(reader));
                reader.ReadEndElement();
            }
        }
    }
}
