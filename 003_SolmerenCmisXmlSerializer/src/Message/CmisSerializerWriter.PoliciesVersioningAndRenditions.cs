/*
 * Serializes the CMIS messaging-binding messages for policies, versioning, checked-out documents
 * and renditions onto an XmlWriter that the caller supplies and positions. Each method writes one
 * outer element under the mess prefix in the message namespace. Required children are written
 * unconditionally; optional ones are written only when the reference is non-null or the nullable
 * has a value. Each method closes exactly the elements it opened, so a call can sit inside
 * whatever element the caller has open. Shared parts go through other methods of this class:
 * properties, policies, ACE lists, content streams, object infos and extensions. Renditions go
 * through WriteRendition, which switches its children to the core namespace. Because every method
 * is protected virtual, a subclass can override the layout of any single message.
 */
using System;
using System.Globalization;
using System.Xml;
using Solmeren.Cmis.Abstractions;
using Solmeren.Cmis.Abstractions.Bindings.Messaging;

namespace Solmeren.Cmis.XmlSerializer.Message
{
    /// <summary>
    /// Policy and versioning messages, getCheckedOutDocs and the getRenditions response.
    /// </summary>
    public partial class CmisSerializerWriter : ICmisXmlWriter
    {
        /// <summary>
        /// Writes the create policy request in the order of the other create requests.
        /// </summary>
        protected virtual void WriteCreatePolicy(XmlWriter writer, CreatePolicyRequest data)
        {
            // Both arguments are checked before anything is written, so a null argument throws
            // without leaving a half-open element in the writer.
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            // The writer declares the mess prefix on the first element that uses it, unless an
            // enclosing element already declared it.
            writer.WriteStartElement(CmisConstants.PrefixMess, CmisConstants.Elements.CreatePolicy, CmisConstants.CmisMessageNamespace);

            // RepositoryId is written even when null. XmlWriter.WriteElementString then emits an
            // empty repositoryId element rather than leaving it out.
            writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.RepositoryId, CmisConstants.CmisMessageNamespace, data.RepositoryId);

            // Unlike the optional members below, Properties is passed on without a null check, so
            // WriteProperties decides what a null value produces.
            this.WriteProperties(writer, data.Properties, CmisConstants.PrefixMess, CmisConstants.CmisMessageNamespace);

            // A null FolderId leaves the element out entirely, while an empty string still writes
            // an empty folderId element.
            if (data.FolderId != null)
            {
                writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.FolderId, CmisConstants.CmisMessageNamespace, data.FolderId);
            }

            // Policies, added ACEs and removed ACEs follow in this order, and each block is
            // skipped when its collection is null. The elements come out in source order, so
            // moving a block moves its element in the XML.
            if (data.Policies != null)
            {
                this.WritePolicies(writer, data.Policies, CmisConstants.PrefixMess, CmisConstants.CmisMessageNamespace);
            }

            if (data.AddAces != null)
            {
                // The ACE helper takes the element name, then the namespace, then the prefix,
                // which is not the prefix, name, namespace order of WriteElementString. Keep that
                // in mind when copying arguments between these calls.
                this.WriteCmisAccessControlEntryType(writer, data.AddAces, CmisConstants.Elements.AddACEs, CmisConstants.CmisMessageNamespace, CmisConstants.PrefixMess);
            }

            if (data.RemoveAces != null)
            {
                this.WriteCmisAccessControlEntryType(writer, data.RemoveAces, CmisConstants.Elements.RemoveACEs, CmisConstants.CmisMessageNamespace, CmisConstants.PrefixMess);
            }

            writer.WriteEndElement();
        }

        /// <summary>
        /// The response member is called Id but goes out as the objectId element, the same mapping
        /// that the check-out and check-in responses use.
        /// </summary>
        protected virtual void WriteCreatePolicyResponse(XmlWriter writer, CreatePolicyResponse data)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            writer.WriteStartElement(CmisConstants.PrefixMess, CmisConstants.Elements.CreatePolicyResponse, CmisConstants.CmisMessageNamespace);
            writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.ObjectId, CmisConstants.CmisMessageNamespace, data.Id);
            writer.WriteEndElement();
        }

        /// <summary>
        /// All three ids are required and written in the fixed order repositoryId, policyId,
        /// objectId. A null id gives an empty element rather than an omitted one.
        /// </summary>
        protected virtual void WriteApplyPolicy(XmlWriter writer, ApplyPolicyRequest data)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            writer.WriteStartElement(CmisConstants.PrefixMess, CmisConstants.Elements.ApplyPolicy, CmisConstants.CmisMessageNamespace);
            writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.RepositoryId, CmisConstants.CmisMessageNamespace, data.RepositoryId);
            writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.PolicyId, CmisConstants.CmisMessageNamespace, data.PolicyId);
            writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.ObjectId, CmisConstants.CmisMessageNamespace, data.ObjectId);
            writer.WriteEndElement();
        }

        /// <summary>
        /// The response carries no data and is written as an empty element.
        /// </summary>
        protected virtual void WriteApplyPolicyResponse(XmlWriter writer, ApplyPolicyResponse data)
        {
            // Only writer is checked. Data is never read, so even a null response produces the
            // empty applyPolicyResponse element.
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            writer.WriteStartElement(CmisConstants.PrefixMess, CmisConstants.Elements.ApplyPolicyResponse, CmisConstants.CmisMessageNamespace);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Mirrors WriteApplyPolicy child for child; only the outer element name differs.
        /// </summary>
        protected virtual void WriteRemovePolicy(XmlWriter writer, RemovePolicyRequest data)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            writer.WriteStartElement(CmisConstants.PrefixMess, CmisConstants.Elements.RemovePolicy, CmisConstants.CmisMessageNamespace);
            writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.RepositoryId, CmisConstants.CmisMessageNamespace, data.RepositoryId);
            writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.PolicyId, CmisConstants.CmisMessageNamespace, data.PolicyId);
            writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.ObjectId, CmisConstants.CmisMessageNamespace, data.ObjectId);
            writer.WriteEndElement();
        }

        protected virtual void WriteRemovePolicyResponse(XmlWriter writer, RemovePolicyResponse data)
        {
            // As with the apply response, data is neither checked nor read, and the output is just
            // an empty removePolicyResponse element.
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            writer.WriteStartElement(CmisConstants.PrefixMess, CmisConstants.Elements.RemovePolicyResponse, CmisConstants.CmisMessageNamespace);
            writer.WriteEndElement();
        }

        protected virtual void WriteGetAppliedPolicies(XmlWriter writer, GetAppliedPoliciesRequest data)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            writer.WriteStartElement(CmisConstants.PrefixMess, CmisConstants.Elements.GetAppliedPolicies, CmisConstants.CmisMessageNamespace);
            writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.RepositoryId, CmisConstants.CmisMessageNamespace, data.RepositoryId);
            writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.ObjectId, CmisConstants.CmisMessageNamespace, data.ObjectId);

            // Filter is the only optional child here and comes after the two required ids.
            if (data.Filter != null)
            {
                writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.Filter, CmisConstants.CmisMessageNamespace, data.Filter);
            }

            writer.WriteEndElement();
        }

        /// <summary>
        /// Like getAllVersions, each policy is one objects element directly under the response.
        /// </summary>
        protected virtual void WriteGetAppliedPoliciesResponse(XmlWriter writer, GetAppliedPoliciesResponse data)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            writer.WriteStartElement(CmisConstants.PrefixMess, CmisConstants.Elements.GetAppliedPoliciesResponse, CmisConstants.CmisMessageNamespace);

            // The response object itself is enumerated as IObjectInfo items. With no items the
            // output is just the empty getAppliedPoliciesResponse element. The name Objects passed
            // to WriteObjectInfo becomes the element name of each item.
            foreach (IObjectInfo item in data)
            {
                this.WriteObjectInfo(writer, item, CmisConstants.Elements.Objects, CmisConstants.PrefixMess, CmisConstants.CmisMessageNamespace);
            }

            writer.WriteEndElement();
        }

        protected virtual void WriteCheckOut(XmlWriter writer, CheckOutRequest data)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            // Only the repository and object ids are sent; both are required and written even when
            // null.
            writer.WriteStartElement(CmisConstants.PrefixMess, CmisConstants.Elements.CheckOut, CmisConstants.CmisMessageNamespace);
            writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.RepositoryId, CmisConstants.CmisMessageNamespace, data.RepositoryId);
            writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.ObjectId, CmisConstants.CmisMessageNamespace, data.ObjectId);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes the id of the private working copy. The response class holds no contentCopied
        /// flag, so that element is not written.
        /// </summary>
        protected virtual void WriteCheckOutResponse(XmlWriter writer, CheckOutResponse data)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            writer.WriteStartElement(CmisConstants.PrefixMess, CmisConstants.Elements.CheckOutResponse, CmisConstants.CmisMessageNamespace);
            writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.ObjectId, CmisConstants.CmisMessageNamespace, data.Id);
            writer.WriteEndElement();
        }

        protected virtual void WriteCancelCheckOut(XmlWriter writer, CancelCheckOutRequest data)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            writer.WriteStartElement(CmisConstants.PrefixMess, CmisConstants.Elements.CancelCheckOut, CmisConstants.CmisMessageNamespace);
            writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.RepositoryId, CmisConstants.CmisMessageNamespace, data.RepositoryId);
            writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.ObjectId, CmisConstants.CmisMessageNamespace, data.ObjectId);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Data is not checked or read; the output is always the empty cancelCheckOutResponse
        /// element.
        /// </summary>
        protected virtual void WriteCancelCheckOutResponse(XmlWriter writer, CancelCheckOutResponse data)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            writer.WriteStartElement(CmisConstants.PrefixMess, CmisConstants.Elements.CancelCheckOutResponse, CmisConstants.CmisMessageNamespace);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes the check in request. Every element after the object id is optional and left
        /// out when null.
        /// </summary>
        protected virtual void WriteCheckIn(XmlWriter writer, CheckInRequest data)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            writer.WriteStartElement(CmisConstants.PrefixMess, CmisConstants.Elements.CheckIn, CmisConstants.CmisMessageNamespace);
            writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.RepositoryId, CmisConstants.CmisMessageNamespace, data.RepositoryId);
            writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.ObjectId, CmisConstants.CmisMessageNamespace, data.ObjectId);

            // XmlConvert.ToString writes the XML Schema form "true" or "false", whereas
            // bool.ToString would give "True" or "False", so Major must not be formatted any other
            // way.
            if (data.Major.HasValue)
            {
                writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.Major, CmisConstants.CmisMessageNamespace, XmlConvert.ToString(data.Major.Value));
            }

            if (data.Properties != null)
            {
                this.WriteProperties(writer, data.Properties, CmisConstants.PrefixMess, CmisConstants.CmisMessageNamespace);
            }

            // Unlike the other helpers in this file, WriteContentStream gets only the element name
            // and no prefix or namespace argument.
            if (data.ContentStream != null)
            {
                this.WriteContentStream(writer, data.ContentStream, CmisConstants.Elements.ContentStream);
            }

            // The check-in comment sits between the content stream and the policies. Moving this
            // block changes where checkinComment appears among the children.
            if (data.CheckinComment != null)
            {
                writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.CheckinComment, CmisConstants.CmisMessageNamespace, data.CheckinComment);
            }

            if (data.Policies != null)
            {
                this.WritePolicies(writer, data.Policies, CmisConstants.PrefixMess, CmisConstants.CmisMessageNamespace);
            }

            if (data.AddAces != null)
            {
                this.WriteCmisAccessControlEntryType(writer, data.AddAces, CmisConstants.Elements.AddACEs, CmisConstants.CmisMessageNamespace, CmisConstants.PrefixMess);
            }

            if (data.RemoveAces != null)
            {
                this.WriteCmisAccessControlEntryType(writer, data.RemoveAces, CmisConstants.Elements.RemoveACEs, CmisConstants.CmisMessageNamespace, CmisConstants.PrefixMess);
            }

            writer.WriteEndElement();
        }

        protected virtual void WriteCheckInResponse(XmlWriter writer, CheckInResponse data)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            writer.WriteStartElement(CmisConstants.PrefixMess, CmisConstants.Elements.CheckInResponse, CmisConstants.CmisMessageNamespace);
            writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.ObjectId, CmisConstants.CmisMessageNamespace, data.Id);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes the checked out documents request; the options follow the order of getChildren.
        /// </summary>
        protected virtual void WriteGetCheckedOutDocs(XmlWriter writer, GetCheckedOutDocsRequest data)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            // Only repositoryId is required. Each of the eight options below appears only when
            // set, always in the order shown.
            writer.WriteStartElement(CmisConstants.PrefixMess, CmisConstants.Elements.GetCheckedOutDocs, CmisConstants.CmisMessageNamespace);
            writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.RepositoryId, CmisConstants.CmisMessageNamespace, data.RepositoryId);

            if (data.FolderId != null)
            {
                writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.FolderId, CmisConstants.CmisMessageNamespace, data.FolderId);
            }

            if (data.Filter != null)
            {
                writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.Filter, CmisConstants.CmisMessageNamespace, data.Filter);
            }

            if (data.OrderBy != null)
            {
                writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.OrderBy, CmisConstants.CmisMessageNamespace, data.OrderBy);
            }

            if (data.IncludeAllowableActions.HasValue)
            {
                // Booleans go through XmlConvert to get lowercase true or false. Integers are
                // formatted with the invariant culture, so the text does not follow the thread's
                // culture.
                writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.IncludeAllowableActions, CmisConstants.CmisMessageNamespace, XmlConvert.ToString(data.IncludeAllowableActions.Value));
            }

            if (data.IncludeRelationships.HasValue)
            {
                // The relationship enum has its own writer, which takes the prefix, element name
                // and namespace in that order.
                this.WriteRelationshipQueryTypeEnum(writer, data.IncludeRelationships.Value, CmisConstants.PrefixMess, CmisConstants.Elements.IncludeRelationships, CmisConstants.CmisMessageNamespace);
            }

            if (data.RenditionFilter != null)
            {
                writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.RenditionFilter, CmisConstants.CmisMessageNamespace, data.RenditionFilter);
            }

            if (data.MaxItems.HasValue)
            {
                // For example, MaxItems 50 and SkipCount 100 write a maxItems element with the
                // text 50, then a skipCount element with 100. A null MaxItems omits its element.
                writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.MaxItems, CmisConstants.CmisMessageNamespace, data.MaxItems.Value.ToString(CultureInfo.InvariantCulture));
            }

            if (data.SkipCount.HasValue)
            {
                writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.SkipCount, CmisConstants.CmisMessageNamespace, data.SkipCount.Value.ToString(CultureInfo.InvariantCulture));
            }

            writer.WriteEndElement();
        }

        /// <summary>
        /// Same layout as the query response: the entries, hasMoreItems and numItems all sit
        /// inside one objects wrapper.
        /// </summary>
        protected virtual void WriteGetCheckedOutDocsResponse(XmlWriter writer, GetCheckedOutDocsResponse data)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            writer.WriteStartElement(CmisConstants.PrefixMess, CmisConstants.Elements.GetCheckedOutDocsResponse, CmisConstants.CmisMessageNamespace);
            // This second start element opens the objects wrapper. Everything written up to the
            // first of the two closing calls lands inside it.
            writer.WriteStartElement(CmisConstants.PrefixMess, CmisConstants.Elements.Objects, CmisConstants.CmisMessageNamespace);

            foreach (IObjectInfo item in data)
            {
                // Each entry is also written with the element name Objects, so entries appear as
                // objects elements nested inside the objects wrapper.
                this.WriteObjectInfo(writer, item, CmisConstants.Elements.Objects, CmisConstants.PrefixMess, CmisConstants.CmisMessageNamespace);
            }

            // hasMoreItems comes from a non-nullable value and is always written. numItems is
            // written only when the total is known.
            writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.HasMoreItems, CmisConstants.CmisMessageNamespace, XmlConvert.ToString(data.HasMoreItems));

            if (data.NumItems.HasValue)
            {
                writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.NumItems, CmisConstants.CmisMessageNamespace, data.NumItems.Value.ToString(CultureInfo.InvariantCulture));
            }

            // The first call closes the objects wrapper and the second closes the response.
            // Dropping either would leave the writer inside the wrong element for whatever the
            // caller writes next.
            writer.WriteEndElement();
            writer.WriteEndElement();
        }

        /// <summary>
        /// Each rendition is one renditions element directly under the response.
        /// </summary>
        protected virtual void WriteGetRenditionsResponse(XmlWriter writer, GetRenditionsResponse data)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            // An empty rendition list produces only the getRenditionsResponse element.
            writer.WriteStartElement(CmisConstants.PrefixMess, CmisConstants.Elements.GetRenditionsResponse, CmisConstants.CmisMessageNamespace);

            foreach (IRendition item in data)
            {
                // Each item's wrapper gets the message prefix and namespace. The arguments follow
                // WriteRendition's order of prefix, name, namespace.
                this.WriteRendition(writer, item, CmisConstants.PrefixMess, CmisConstants.Elements.Renditions, CmisConstants.CmisMessageNamespace);
            }

            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes one rendition. The wrapper takes the caller's prefix and namespace; its children
        /// are always in the core namespace.
        /// </summary>
        protected virtual void WriteRendition(XmlWriter writer, IRendition data, string localPrefix, string localName, string localNamespace)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            // The wrapper takes the caller's prefix, name and namespace; from
            // WriteGetRenditionsResponse that is a renditions element in the message namespace.
            writer.WriteStartElement(localPrefix, localName, localNamespace);
            // Declares the core prefix once on the wrapper, as WriteObjectIdChangeToken does.
            writer.WriteAttributeString("xmlns", CmisConstants.PrefixCore, null, CmisConstants.CmisCoreNamespace);
            // streamId, mimetype, length and kind are always written in this order. A null string
            // among them gives an empty element.
            writer.WriteElementString(CmisConstants.PrefixCore, CmisConstants.Elements.StreamId, CmisConstants.CmisCoreNamespace, data.StreamId);
            writer.WriteElementString(CmisConstants.PrefixCore, CmisConstants.Elements.Mimetype, CmisConstants.CmisCoreNamespace, data.MimeType);
            // Length is formatted with the invariant culture, so a length of 1048576 is written as
            // exactly those digits whatever the thread culture is.
            writer.WriteElementString(CmisConstants.PrefixCore, CmisConstants.Elements.Length, CmisConstants.CmisCoreNamespace, data.Length.ToString(CultureInfo.InvariantCulture));
            writer.WriteElementString(CmisConstants.PrefixCore, CmisConstants.Elements.Kind, CmisConstants.CmisCoreNamespace, data.Kind);

            // The optional children follow in the order title, height, width, renditionDocumentId,
            // and each is omitted when null. Height and width are formatted like length.
            if (data.Title != null)
            {
                writer.WriteElementString(CmisConstants.PrefixCore, CmisConstants.Elements.Title, CmisConstants.CmisCoreNamespace, data.Title);
            }

            if (data.Height.HasValue)
            {
                writer.WriteElementString(CmisConstants.PrefixCore, CmisConstants.Elements.Height, CmisConstants.CmisCoreNamespace, data.Height.Value.ToString(CultureInfo.InvariantCulture));
            }

            if (data.Width.HasValue)
            {
                writer.WriteElementString(CmisConstants.PrefixCore, CmisConstants.Elements.Width, CmisConstants.CmisCoreNamespace, data.Width.Value.ToString(CultureInfo.InvariantCulture));
            }

            if (data.RenditionDocumentId != null)
            {
                writer.WriteElementString(CmisConstants.PrefixCore, CmisConstants.Elements.RenditionDocumentId, CmisConstants.CmisCoreNamespace, data.RenditionDocumentId);
            }

            // Extensions are written last, after all core children and before the wrapper closes.
            this.WriteAny(writer, data.Extensions);
            writer.WriteEndElement();
        }
    }
}
