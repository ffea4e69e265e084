/*
 * Parses a CMIS getRepositoryInfo response message from a forward-only XmlReader into a
 * GetRepositoryInfoResponse that holds one RepositoryInfo. The reader must sit on the response
 * wrapper. The method steps into the wrapper and into repositoryInfo, then reads each child in the
 * fixed order the code checks. A required element that is missing or out of order throws the
 * exception built by CreateXmlExceptionWithCurrentLineInfo. Most reads run in a delegate passed to
 * WrapReadExceptionIntoXmlException, which assigns locals declared outside it; only after the
 * delegate returns are the end tags consumed and the result assembled from those locals.
 */
namespace Solmeren.Cmis.XmlSerializer.Message
{
    using Solmeren.Cmis.Abstractions;
    using Solmeren.Cmis.Abstractions.Bindings;
    using Solmeren.Cmis.Abstractions.Bindings.Messaging;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml;
    using System.Xml.Schema;
    using System.Xml.Serialization;
    using CmisExt = System.Collections.Generic.IDictionary<string, object>;

    public partial class CmisSerializerReader : ICmisXmlReader
    {
        /// <summary>
        /// Overridable reader for one response element. On success the reader is left just past the
        /// wrapper's closing tag, so a caller reading a larger document can continue with the next
        /// sibling.
        /// </summary>
        protected virtual GetRepositoryInfoResponse ReadGetRepositoryInfoResponse(XmlReader reader)
        {
            // A null reader is rejected before any element check can dereference it.
            if (reader == null) throw new ArgumentNullException("reader");

            // IsStartElement first moves to content, skipping whitespace, comments and processing
            // instructions. It then tests both the local name and the namespace, so an element
            // with the right name in another namespace fails here just as a wrong name does.
            if (!reader.IsStartElement(CmisConstants.Elements.GetRepositoryInfoResponse, CmisConstants.CmisMessageNamespace))
            {
                throw CreateXmlExceptionWithCurrentLineInfo(
                    reader,
                    string.Format(
                                    CmisSerializerExceptionMessages.Element0FromNamespace1Expected,
                                    CmisConstants.Elements.GetRepositoryInfoResponse,
                                    CmisConstants.CmisMessageNamespace));
            }
            // Steps inside the wrapper. The repositoryInfo child is required, so an empty
            // <getRepositoryInfoResponse/> passes this line but fails the next check.
            reader.ReadStartElement();

            // repositoryInfo is checked against the message namespace, like its wrapper, while
            // every child read below is checked against the core namespace.
            if (!reader.IsStartElement(CmisConstants.Elements.RepositoryInfo, CmisConstants.CmisMessageNamespace))
            {
                throw CreateXmlExceptionWithCurrentLineInfo(
                    reader,
                    string.Format(
                                    CmisSerializerExceptionMessages.Element0FromNamespace1Expected,
                                    CmisConstants.Elements.RepositoryInfo,
                                    CmisConstants.CmisMessageNamespace));
            }
            // After this the reader sits on the first child. The repositoryId check that follows
            // runs outside the delegate, so its exception is thrown directly rather than from
            // inside WrapReadExceptionIntoXmlException.
            reader.ReadStartElement();

            if (!reader.IsStartElement(CmisConstants.Elements.RepositoryId, CmisConstants.CmisCoreNamespace)) throw CreateXmlExceptionWithCurrentLineInfo(reader, string.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, CmisConstants.Elements.RepositoryId, CmisConstants.CmisCoreNamespace));

            // These locals are declared outside the delegate because the lambda assigns them as
            // captured variables. Any local whose optional element is absent stays null, and all
            // of them are read after the delegate to build RepositoryInfo.
            RepositoryId repositoryId = null;
            string repositoryName = null;
            string repositoryDescription = null;
            string vendorName = null;
            string productName = null;
            string productVersion = null;
            FolderId rootFolderId = null;
            string latestChangeLogToken = null;
            RepositoryCapabilities capabilities = null;
            string cmisVersionSupported = null;
            // Nullable so that a missing changesIncomplete element stays null instead of turning
            // into false.
            bool? changesIncomplete = null;
            // Stays null when no changesOnType element appears; it becomes a list only when the
            // first such element is seen.
            List<BaseTypeId> changesOnType = null;
            string thinClientUri = null;
            string principalAnonymous = null;
            string principalAnyone = null;
            // Filled from the optional aclCapability element further down. It is separate from
            // aclCapability_ inside the delegate, which holds the capabilityACL enum from the
            // capabilities block.
            AclCapabilities aclCapability = null;
            CmisExt repositoryInfoExtension = null;

            // Everything from the repositoryId content through the trailing extension content is
            // read inside this delegate. If a read throws, the remaining statements of the
            // delegate are skipped, and WrapReadExceptionIntoXmlException decides what reaches the
            // caller.
            WrapReadExceptionIntoXmlException(reader, () =>
            {
                // ReadElementContentAsString returns the text and moves past the end tag, which
                // leaves the reader on the next sibling for the following check. The string is
                // then passed through RepositoryId's explicit conversion.
                repositoryId = (RepositoryId)reader.ReadElementContentAsString();

                if (!reader.IsStartElement(CmisConstants.Elements.RepositoryName, CmisConstants.CmisCoreNamespace)) throw CreateXmlExceptionWithCurrentLineInfo(reader, string.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, CmisConstants.Elements.RepositoryName, CmisConstants.CmisCoreNamespace));
                // The same check-then-read pattern repeats for each required text field up to
                // rootFolderId. An empty element such as <repositoryDescription/> yields an empty
                // string, not null, so only absent optional fields end up null.
                repositoryName = reader.ReadElementContentAsString();

                if (!reader.IsStartElement(CmisConstants.Elements.RepositoryDescription, CmisConstants.CmisCoreNamespace)) throw CreateXmlExceptionWithCurrentLineInfo(reader, string.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, CmisConstants.Elements.RepositoryDescription, CmisConstants.CmisCoreNamespace));
                repositoryDescription = reader.ReadElementContentAsString();

                if (!reader.IsStartElement(CmisConstants.Elements.VendorName, CmisConstants.CmisCoreNamespace)) throw CreateXmlExceptionWithCurrentLineInfo(reader, string.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, CmisConstants.Elements.VendorName, CmisConstants.CmisCoreNamespace));
                vendorName = reader.ReadElementContentAsString();

                if (!reader.IsStartElement(CmisConstants.Elements.ProductName, CmisConstants.CmisCoreNamespace)) throw CreateXmlExceptionWithCurrentLineInfo(reader, string.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, CmisConstants.Elements.ProductName, CmisConstants.CmisCoreNamespace));
                productName = reader.ReadElementContentAsString();

                if (!reader.IsStartElement(CmisConstants.Elements.ProductVersion, CmisConstants.CmisCoreNamespace)) throw CreateXmlExceptionWithCurrentLineInfo(reader, string.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, CmisConstants.Elements.ProductVersion, CmisConstants.CmisCoreNamespace));
                productVersion = reader.ReadElementContentAsString();

                if (!reader.IsStartElement(CmisConstants.Elements.RootFolderId, CmisConstants.CmisCoreNamespace)) throw CreateXmlExceptionWithCurrentLineInfo(reader, string.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, CmisConstants.Elements.RootFolderId, CmisConstants.CmisCoreNamespace));
                // rootFolderId makes the same round trip as repositoryId: it is converted to
                // FolderId here and back to string when RepositoryInfo is built.
                rootFolderId = (FolderId)reader.ReadElementContentAsString();

                // latestChangeLogToken is the first optional element. If the reader is not on it,
                // nothing is consumed and the same node is tested as capabilities next. Order is
                // strict: a token placed after capabilities is not matched here, and the reader
                // then stops on it at the cmisVersionSupported check, which throws.
                if (reader.IsStartElement(CmisConstants.Elements.LatestChangeLogToken, CmisConstants.CmisCoreNamespace)) latestChangeLogToken = reader.ReadElementContentAsString();

                if (!reader.IsStartElement(CmisConstants.Elements.Capabilities, CmisConstants.CmisCoreNamespace))
                {
                    throw CreateXmlExceptionWithCurrentLineInfo(
                        reader,
                        string.Format(
                            CmisSerializerExceptionMessages.Element0FromNamespace1Expected,
                            CmisConstants.Elements.Capabilities,
                            CmisConstants.CmisCoreNamespace));
                }
                // Steps into capabilities. There is no IsEmptyElement test here, unlike
                // creatablePropertyTypes below, so the element must have children; otherwise the
                // required capability checks that follow fail.
                reader.ReadStartElement();
                // Left null unless the optional newTypeSettableAttributes element appears inside
                // capabilities.
                CapabilityNewTypeSettableAttributes newTypeSettableCapability = null;
                // capabilityACL is the first capability child. Each enum helper is given the
                // element name and namespace to read. The sequence relies on each helper leaving
                // the reader on the next sibling, because the line after it tests the following
                // capability element.
                CapabilityAcl aclCapability_ = ReadRepositoryCapabilityAclEnum(reader, CmisConstants.Elements.CapabilityACL, CmisConstants.CmisCoreNamespace);

                if (!reader.IsStartElement(CmisConstants.Elements.CapabilityAllVersionsSearchable, CmisConstants.CmisCoreNamespace))
                {
                    throw CreateXmlExceptionWithCurrentLineInfo(
                        reader,
                        string.Format(
                            CmisSerializerExceptionMessages.Element0FromNamespace1Expected,
                            CmisConstants.Elements.CapabilityAllVersionsSearchable,
                            CmisConstants.CmisCoreNamespace));
                }
                // Boolean children accept the xs:boolean lexical forms: "true" and "1" give true,
                // and "false" and "0" give false. Any other text makes the read throw inside the
                // delegate.
                bool allVersionsSearchable = reader.ReadElementContentAsBoolean();

                // changes and contentStreamUpdatability are both enum-valued and are read back to
                // back with no check between them, so the two elements must appear in this order.
                CapabilityChanges changesCapability = ReadCapabilityChangesEnum(reader, CmisConstants.Elements.CapabilityChanges, CmisConstants.CmisCoreNamespace);
                CapabilityContentStreamUpdates contentStreamUpdatesCapability = ReadCapabilityContentStreamUpdatesEnum(reader, CmisConstants.Elements.CapabilityContentStreamUpdatability, CmisConstants.CmisCoreNamespace);

                if (!reader.IsStartElement(CmisConstants.Elements.CapabilityGetDescendants, CmisConstants.CmisCoreNamespace))
                {
                    throw CreateXmlExceptionWithCurrentLineInfo(
                        reader,
                        string.Format(
                            CmisSerializerExceptionMessages.Element0FromNamespace1Expected,
                            CmisConstants.Elements.CapabilityGetDescendants,
                            CmisConstants.CmisCoreNamespace));
                }
                bool getDescendantsSupported = reader.ReadElementContentAsBoolean();

                if (!reader.IsStartElement(CmisConstants.Elements.CapabilityGetFolderTree, CmisConstants.CmisCoreNamespace))
                {
                    throw CreateXmlExceptionWithCurrentLineInfo(
                        reader,
                        string.Format(
                            CmisSerializerExceptionMessages.Element0FromNamespace1Expected,
                            CmisConstants.Elements.CapabilityGetFolderTree,
                            CmisConstants.CmisCoreNamespace));
                }
                bool getFolderTreeSupported = reader.ReadElementContentAsBoolean();

                // orderBy is expected between getFolderTree and multifiling, so its position in
                // the document must match that slot.
                CapabilityOrderBy orderByCapability = ReadCapabilityOrderByEnum(reader, CmisConstants.Elements.CapabilityOrderBy, CmisConstants.CmisCoreNamespace);

                if (!reader.IsStartElement(CmisConstants.Elements.CapabilityMultifiling, CmisConstants.CmisCoreNamespace))
                {
                    throw CreateXmlExceptionWithCurrentLineInfo(
                        reader,
                        string.Format(
                            CmisSerializerExceptionMessages.Element0FromNamespace1Expected,
                            CmisConstants.Elements.CapabilityMultifiling,
                            CmisConstants.CmisCoreNamespace));
                }
                bool multifilingSupported = reader.ReadElementContentAsBoolean();

                if (!reader.IsStartElement(CmisConstants.Elements.CapabilityPWCSearchable, CmisConstants.CmisCoreNamespace))
                {
                    throw CreateXmlExceptionWithCurrentLineInfo(
                        reader,
                        string.Format(
                            CmisSerializerExceptionMessages.Element0FromNamespace1Expected,
                            CmisConstants.Elements.CapabilityPWCSearchable,
                            CmisConstants.CmisCoreNamespace));
                }
                bool pwcSearchableSupported = reader.ReadElementContentAsBoolean();

                if (!reader.IsStartElement(CmisConstants.Elements.CapabilityPWCUpdatable, CmisConstants.CmisCoreNamespace))
                {
                    throw CreateXmlExceptionWithCurrentLineInfo(
                        reader,
                        string.Format(
                            CmisSerializerExceptionMessages.Element0FromNamespace1Expected,
                            CmisConstants.Elements.CapabilityPWCUpdatable,
                            CmisConstants.CmisCoreNamespace));
                }
                bool pwcUpdatableSupported = reader.ReadElementContentAsBoolean();

                // query, renditions, the unfiling and versionSpecificFiling flags, and then join
                // are the last fixed entries of the capability list before the two optional
                // blocks.
                var queryCapability = ReadCapabilityQueryEnum(reader, CmisConstants.Elements.CapabilityQuery, CmisConstants.CmisCoreNamespace);
                CapabilityRendition renditionsCapability = ReadCapabilityRenditionEnum(reader, CmisConstants.Elements.CapabilityRenditions, CmisConstants.CmisCoreNamespace);

                if (!reader.IsStartElement(CmisConstants.Elements.CapabilityUnfiling, CmisConstants.CmisCoreNamespace))
                {
                    throw CreateXmlExceptionWithCurrentLineInfo(
                        reader,
                        string.Format(
                            CmisSerializerExceptionMessages.Element0FromNamespace1Expected,
                            CmisConstants.Elements.CapabilityUnfiling,
                            CmisConstants.CmisCoreNamespace));
                }
                bool unfilingSupported = reader.ReadElementContentAsBoolean();

                if (!reader.IsStartElement(CmisConstants.Elements.CapabilityVersionSpecificFiling, CmisConstants.CmisCoreNamespace))
                {
                    throw CreateXmlExceptionWithCurrentLineInfo(
                        reader,
                        string.Format(
                            CmisSerializerExceptionMessages.Element0FromNamespace1Expected,
                            CmisConstants.Elements.CapabilityVersionSpecificFiling,
                            CmisConstants.CmisCoreNamespace));
                }
                bool versionSpecificFilingSupported = reader.ReadElementContentAsBoolean();

                CapabilityJoin joinCapability = ReadCapabilityJoinEnum(reader, CmisConstants.Elements.CapabilityJoin, CmisConstants.CmisCoreNamespace);

                // Null both when creatablePropertyTypes is absent and when it is present but
                // empty. Only a non-empty element yields an instance, and that instance may hold
                // no canCreate entries at all, for example when the element contains only
                // whitespace.
                CapabilityCreatablePropertyTypes createablePropertyTypesCapability = null;
                if (reader.IsStartElement(CmisConstants.Elements.CapabilityCreatablePropertyTypes, CmisConstants.CmisCoreNamespace))
                {
                    // IsEmptyElement must be captured before ReadStartElement. On
                    // <creatablePropertyTypes/> that call moves straight past the element and
                    // leaves no end tag to consume, so calling ReadEndElement afterwards would
                    // fail.
                    var isEmpty_CreatablePropertyTypes = reader.IsEmptyElement;
                    reader.ReadStartElement();
                    if (!isEmpty_CreatablePropertyTypes)
                    {
                        createablePropertyTypesCapability = new CapabilityCreatablePropertyTypes();
                        // Each canCreate element is passed to ReadPropertyTypeEnum. The loop ends
                        // only because that helper moves the reader past the element, and it stops
                        // at the first sibling that is not canCreate. With two canCreate children
                        // the collection ends with two entries.
                        while (reader.IsStartElement(CmisConstants.Elements.CanCreate, CmisConstants.CmisCoreNamespace))
                        {
                            createablePropertyTypesCapability.Add(ReadPropertyTypeEnum(
                                reader,
                                CmisConstants.Elements.CanCreate,
                                CmisConstants.CmisCoreNamespace));
                        }
                        // Whatever follows the canCreate entries, up to the closing tag, goes to
                        // ReadAny and is kept as the collection's extensions. ReadAny must leave
                        // the reader on the end tag for ReadEndElement to succeed.
                        createablePropertyTypesCapability.Extensions = ReadAny(reader);
                        reader.ReadEndElement();
                    }
                }

                // When present, newTypeSettableAttributes must hold all thirteen flags in the
                // order checked below, each read as a boolean. None of them is optional, and no
                // extension content is read inside this element.
                if (reader.IsStartElement(CmisConstants.Elements.CapabilityNewTypeSettableAttributes, CmisConstants.CmisCoreNamespace))
                {
                    // There is no empty-element test here, so <newTypeSettableAttributes/> is
                    // stepped past, and the id check then fails on whatever sibling follows.
                    reader.ReadStartElement();
                    newTypeSettableCapability = new CapabilityNewTypeSettableAttributes();

                    if (!reader.IsStartElement(CmisConstants.Elements.Id, CmisConstants.CmisCoreNamespace))
                    {
                        throw CreateXmlExceptionWithCurrentLineInfo(
                            reader,
                            string.Format(
                                            CmisSerializerExceptionMessages.Element0FromNamespace1Expected,
                                            CmisConstants.Elements.Id,
                                            CmisConstants.CmisCoreNamespace));
                    }
                    // The id flag sets IsIdSettable. Each later flag sets the matching settable
                    // property on the same instance.
                    newTypeSettableCapability.IsIdSettable = reader.ReadElementContentAsBoolean();

                    if (!reader.IsStartElement(CmisConstants.Elements.LocalName, CmisConstants.CmisCoreNamespace))
                    {
                        throw CreateXmlExceptionWithCurrentLineInfo(
                            reader,
                            string.Format(
                                            CmisSerializerExceptionMessages.Element0FromNamespace1Expected,
                                            CmisConstants.Elements.LocalName,
                                            CmisConstants.CmisCoreNamespace));
                    }
                    newTypeSettableCapability.IsLocalNameSettable = reader.ReadElementContentAsBoolean();

                    if (!reader.IsStartElement(CmisConstants.Elements.LocalNamespace, CmisConstants.CmisCoreNamespace))
                    {
                        throw CreateXmlExceptionWithCurrentLineInfo(
                            reader,
                            string.Format(
                                            CmisSerializerExceptionMessages.Element0FromNamespace1Expected,
                                            CmisConstants.Elements.LocalNamespace,
                                            CmisConstants.CmisCoreNamespace));
                    }
                    newTypeSettableCapability.IsLocalNamespaceSettable = reader.ReadElementContentAsBoolean();

                    if (!reader.IsStartElement(CmisConstants.Elements.DisplayName, CmisConstants.CmisCoreNamespace))
                    {
                        throw CreateXmlExceptionWithCurrentLineInfo(
                            reader,
                            string.Format(
                                            CmisSerializerExceptionMessages.Element0FromNamespace1Expected,
                                            CmisConstants.Elements.DisplayName,
                                            CmisConstants.CmisCoreNamespace));
                    }
                    newTypeSettableCapability.IsDisplayNameSettable = reader.ReadElementContentAsBoolean();

                    if (!reader.IsStartElement(CmisConstants.Elements.QueryName, CmisConstants.CmisCoreNamespace))
                    {
                        throw CreateXmlExceptionWithCurrentLineInfo(
                            reader,
                            string.Format(
                                            CmisSerializerExceptionMessages.Element0FromNamespace1Expected,
                                            CmisConstants.Elements.QueryName,
                                            CmisConstants.CmisCoreNamespace));
                    }
                    newTypeSettableCapability.IsQueryNameSettable = reader.ReadElementContentAsBoolean();

                    if (!reader.IsStartElement(CmisConstants.Elements.Description, CmisConstants.CmisCoreNamespace))
                    {
                        throw CreateXmlExceptionWithCurrentLineInfo(
                            reader,
                            string.Format(
                                            CmisSerializerExceptionMessages.Element0FromNamespace1Expected,
                                            CmisConstants.Elements.Description,
                                            CmisConstants.CmisCoreNamespace));
                    }
                    newTypeSettableCapability.IsDescriptionSettable = reader.ReadElementContentAsBoolean();

                    if (!reader.IsStartElement(CmisConstants.Elements.Creatable, CmisConstants.CmisCoreNamespace))
                    {
                        throw CreateXmlExceptionWithCurrentLineInfo(
                            reader,
                            string.Format(
                                            CmisSerializerExceptionMessages.Element0FromNamespace1Expected,
                                            CmisConstants.Elements.Creatable,
                                            CmisConstants.CmisCoreNamespace));
                    }
                    newTypeSettableCapability.IsCreatableSettable = reader.ReadElementContentAsBoolean();

                    if (!reader.IsStartElement(CmisConstants.Elements.Fileable, CmisConstants.CmisCoreNamespace))
                    {
                        throw CreateXmlExceptionWithCurrentLineInfo(
                            reader,
                            string.Format(
                                            CmisSerializerExceptionMessages.Element0FromNamespace1Expected,
                                            CmisConstants.Elements.Fileable,
                                            CmisConstants.CmisCoreNamespace));
                    }
                    newTypeSettableCapability.IsFileableSettable = reader.ReadElementContentAsBoolean();

                    if (!reader.IsStartElement(CmisConstants.Elements.Queryable, CmisConstants.CmisCoreNamespace))
                    {
                        throw CreateXmlExceptionWithCurrentLineInfo(
                            reader,
                            string.Format(
                                            CmisSerializerExceptionMessages.Element0FromNamespace1Expected,
                                            CmisConstants.Elements.Queryable,
                                            CmisConstants.CmisCoreNamespace));
                    }
                    newTypeSettableCapability.IsQueryableSettable = reader.ReadElementContentAsBoolean();

                    if (!reader.IsStartElement(CmisConstants.Elements.FulltextIndexed, CmisConstants.CmisCoreNamespace))
                    {
                        throw CreateXmlExceptionWithCurrentLineInfo(
                            reader,
                            string.Format(
                                            CmisSerializerExceptionMessages.Element0FromNamespace1Expected,
                                            CmisConstants.Elements.FulltextIndexed,
                                            CmisConstants.CmisCoreNamespace));
                    }
                    newTypeSettableCapability.IsFulltextIndexedSettable = reader.ReadElementContentAsBoolean();

                    if (!reader.IsStartElement(CmisConstants.Elements.IncludedInSupertypeQuery, CmisConstants.CmisCoreNamespace))
                    {
                        throw CreateXmlExceptionWithCurrentLineInfo(
                            reader,
                            string.Format(
                                            CmisSerializerExceptionMessages.Element0FromNamespace1Expected,
                                            CmisConstants.Elements.IncludedInSupertypeQuery,
                                            CmisConstants.CmisCoreNamespace));
                    }
                    newTypeSettableCapability.IsIncludedInSupertypeQuerySettable = reader.ReadElementContentAsBoolean();

                    if (!reader.IsStartElement(CmisConstants.Elements.ControllablePolicy, CmisConstants.CmisCoreNamespace))
                    {
                        throw CreateXmlExceptionWithCurrentLineInfo(
                            reader,
                            string.Format(
                                            CmisSerializerExceptionMessages.Element0FromNamespace1Expected,
                                            CmisConstants.Elements.ControllablePolicy,
                                            CmisConstants.CmisCoreNamespace));
                    }
                    newTypeSettableCapability.IsControllablePolicySettable = reader.ReadElementContentAsBoolean();

                    if (!reader.IsStartElement(CmisConstants.Elements.ControllableACL, CmisConstants.CmisCoreNamespace))
                    {
                        throw CreateXmlExceptionWithCurrentLineInfo(
                            reader,
                            string.Format(
                                            CmisSerializerExceptionMessages.Element0FromNamespace1Expected,
                                            CmisConstants.Elements.ControllableACL,
                                            CmisConstants.CmisCoreNamespace));
                    }
                    newTypeSettableCapability.IsControllableAclSettable = reader.ReadElementContentAsBoolean();

                    // Closes newTypeSettableAttributes right after controllableACL; any further
                    // child there makes ReadEndElement throw.
                    reader.ReadEndElement();
                }

                // Content left inside capabilities after the known children is passed to ReadAny
                // and becomes the capabilities' Extensions.
                CmisExt extensionsCapability = ReadAny(reader);

                // Closes capabilities. The reader is then on aclCapability, cmisVersionSupported
                // or whatever sibling comes next.
                reader.ReadEndElement();

                // Built as soon as the block is closed, from the locals read above.
                // CreatablePropertyTypesCapability and NewTypeSettableAttributesCapability stay
                // null when their elements were absent or, for the first, empty.
                capabilities = new RepositoryCapabilities
                {
                    AclCapability = aclCapability_,
                    IsAllVersionsSearchableSupported = allVersionsSearchable,
                    ChangesCapability = changesCapability,
                    ContentStreamUpdatesCapability = contentStreamUpdatesCapability,
                    IsGetDescendantsSupported = getDescendantsSupported,
                    IsGetFolderTreeSupported = getFolderTreeSupported,
                    IsMultifilingSupported = multifilingSupported,
                    IsPwcSearchableSupported = pwcSearchableSupported,
                    IsPwcUpdatableSupported = pwcUpdatableSupported,
                    QueryCapability = queryCapability,
                    RenditionsCapability = renditionsCapability,
                    IsUnfilingSupported = unfilingSupported,
                    IsVersionSpecificFilingSupported = versionSpecificFilingSupported,
                    JoinCapability = joinCapability,
                    OrderByCapability = orderByCapability,
                    CreatablePropertyTypesCapability = createablePropertyTypesCapability,
                    NewTypeSettableAttributesCapability = newTypeSettableCapability,
                    Extensions = extensionsCapability,
                };

                // aclCapability is optional. When it is absent, the outer aclCapability local
                // stays null and RepositoryInfo gets no AclCapabilities.
                if (reader.IsStartElement(CmisConstants.Elements.AclCapability, CmisConstants.CmisCoreNamespace))
                {
                    reader.ReadStartElement();
                    // supportedPermissions and propagation come first, each read through its enum
                    // helper, before the required permission list.
                    SupportedPermissions supportedPermissions = ReadRepositorySupportedPermissionsEnum(reader, CmisConstants.Elements.SupportedPermissions, CmisConstants.CmisCoreNamespace);
                    AclPropagation aclPropagation = ReadRepositoryAclPropagationEnum(reader, CmisConstants.Elements.Propagation, CmisConstants.CmisCoreNamespace);

                    // At least one permissions element is required. The check stands before the
                    // loop because the loop alone would accept zero.
                    if (!reader.IsStartElement(CmisConstants.Elements.Permissions, CmisConstants.CmisCoreNamespace))
                    {
                        throw CreateXmlExceptionWithCurrentLineInfo(
                            reader,
                            string.Format(
                                CmisSerializerExceptionMessages.Element0FromNamespace1Expected,
                                CmisConstants.Elements.Permissions,
                                CmisConstants.CmisCoreNamespace));
                    }
                    List<IPermissionDefinition> permissions = new List<IPermissionDefinition>();
                    // Each permissions element holds a required permission string, an optional
                    // description and open extension content, in that order. For example, two
                    // entries, one with a description and one without, give a list of two
                    // definitions, the second with a null description.
                    while (reader.IsStartElement(CmisConstants.Elements.Permissions, CmisConstants.CmisCoreNamespace))
                    {
                        reader.ReadStartElement();
                        if (!reader.IsStartElement(CmisConstants.Elements.Permission, CmisConstants.CmisCoreNamespace))
                        {
                            throw CreateXmlExceptionWithCurrentLineInfo(
                                reader,
                                string.Format(
                                    CmisSerializerExceptionMessages.Element0FromNamespace1Expected,
                                    CmisConstants.Elements.Permission,
                                    CmisConstants.CmisCoreNamespace));
                        }
                        string permission_ = reader.ReadElementContentAsString();
                        string description_ = null;
                        // Because description is optional, an absent element leaves description_
                        // null rather than an empty string.
                        if (reader.IsStartElement(CmisConstants.Elements.Description, CmisConstants.CmisCoreNamespace))
                            description_ = reader.ReadElementContentAsString();

                        // ReadAny takes the rest of this permissions element as extensions and
                        // must leave the reader on its end tag for the ReadEndElement below.
                        CmisExt extensions_ = ReadAny(reader);
                        permissions.Add(new PermissionDefinition(permission_, description_)
                        {
                            Extensions = extensions_
                        });
                        reader.ReadEndElement();
                    }

                    // Keyed by AllowableActionsKey. A key repeated in two mapping elements makes
                    // Dictionary.Add throw ArgumentException inside the delegate. With zero
                    // mapping elements the result is an empty dictionary, not null.
                    Dictionary<AllowableActionsKey, IPermissions> permissionMapping = new Dictionary<AllowableActionsKey, IPermissions>();
                    while (reader.IsStartElement(CmisConstants.Elements.Mapping, CmisConstants.CmisCoreNamespace))
                    {
                        reader.ReadStartElement();
                        AllowableActionsKey key = ReadRepositoryAllowableActionsEnum(reader, CmisConstants.Elements.Key, CmisConstants.CmisCoreNamespace);
                        // Each mapping needs at least one permission after its key. This check
                        // guards the first one, and the loop below collects all consecutive ones.
                        if (!reader.IsStartElement(CmisConstants.Elements.Permission, CmisConstants.CmisCoreNamespace))
                        {
                            throw CreateXmlExceptionWithCurrentLineInfo(
                                reader,
                                string.Format(
                                    CmisSerializerExceptionMessages.Element0FromNamespace1Expected,
                                    CmisConstants.Elements.Permission,
                                    CmisConstants.CmisCoreNamespace));
                        }
                        var whatIsAllowedPermissions_ = new List<string>();
                        // Collects every consecutive permission string in document order. A
                        // mapping with a key followed by three permission elements yields a list
                        // of three names.
                        while (reader.IsStartElement(CmisConstants.Elements.Permission, CmisConstants.CmisCoreNamespace))
                        {
                            whatIsAllowedPermissions_.Add(reader.ReadElementContentAsString());
                        }
                        // ReadAny takes the rest of the mapping, up to its end tag, as extensions
                        // for the Permissions object.
                        CmisExt extensions_ = ReadAny(reader);

                        // add mapping
                        permissionMapping.Add(key, new Solmeren.Cmis.Abstractions.Permissions(whatIsAllowedPermissions_)
                        {
                            Extensions = extensions_
                        });
                        reader.ReadEndElement();
                    }
                    // Assigned only after every permissions and mapping entry has been read, so a
                    // failure in any entry leaves the outer local null.
                    aclCapability = new AclCapabilities
                    {
                        SupportedPermissions = supportedPermissions,
                        AclPropagation = aclPropagation,
                        Permissions = permissions,
                        PermissionMapping = permissionMapping,
                    };
                    // Closes aclCapability. No extension content is read inside it, so any other
                    // child before the end tag makes this call throw.
                    reader.ReadEndElement();
                }

                // cmisVersionSupported is required and must follow capabilities directly, or
                // follow aclCapability when that element is present.
                if (!reader.IsStartElement(CmisConstants.Elements.CmisVersionSupported, CmisConstants.CmisCoreNamespace))
                {
                    throw CreateXmlExceptionWithCurrentLineInfo(
                        reader,
                        string.Format(
                            CmisSerializerExceptionMessages.Element0FromNamespace1Expected,
                            CmisConstants.Elements.CmisVersionSupported,
                            CmisConstants.CmisCoreNamespace),
                            null);
                }
                cmisVersionSupported = reader.ReadElementContentAsString();

                // thinClientURI, changesIncomplete, changesOnType, principalAnonymous and
                // principalAnyone are each optional but must keep this order. One that appears out
                // of order is not matched at this point.
                if (reader.IsStartElement(CmisConstants.Elements.ThinClientURI, CmisConstants.CmisCoreNamespace)) thinClientUri = reader.ReadElementContentAsString();

                // The bool from ReadElementContentAsBoolean is stored into the nullable, so a
                // present element gives true or false and only absence leaves null.
                if (reader.IsStartElement(CmisConstants.Elements.ChangesIncomplete, CmisConstants.CmisCoreNamespace)) changesIncomplete = reader.ReadElementContentAsBoolean();

                if (reader.IsStartElement(CmisConstants.Elements.ChangesOnType, CmisConstants.CmisCoreNamespace))
                {
                    changesOnType = new List<BaseTypeId>();
                    // Repeated changesOnType elements form one list. The loop depends on
                    // ReadBaseIdEnum moving past each element, and it stops at the first other
                    // sibling, so three consecutive entries give a three-item list.
                    while (reader.IsStartElement(CmisConstants.Elements.ChangesOnType, CmisConstants.CmisCoreNamespace))
                    {
                        changesOnType.Add(ReadBaseIdEnum(
                            reader,
                            CmisConstants.Elements.ChangesOnType,
                            CmisConstants.CmisCoreNamespace));
                    }
                }

                if (reader.IsStartElement(CmisConstants.Elements.PrincipalAnonymous, CmisConstants.CmisCoreNamespace)) principalAnonymous = reader.ReadElementContentAsString();

                if (reader.IsStartElement(CmisConstants.Elements.PrincipalAnyone, CmisConstants.CmisCoreNamespace)) principalAnyone = reader.ReadElementContentAsString();

                // Zero or more extendedFeatures elements may follow. Inside each, id is required
                // first; url, commonName, versionLabel and description are each optional, in that
                // order; and ReadAny takes the rest before the end tag.
                while (reader.IsStartElement(CmisConstants.Elements.ExtendedFeatures, CmisConstants.CmisCoreNamespace))
                {
                    reader.ReadStartElement();
                    if (!reader.IsStartElement(CmisConstants.Elements.Id, CmisConstants.CmisCoreNamespace))
                    {
                        throw CreateXmlExceptionWithCurrentLineInfo(
                            reader,
                            string.Format(
                                CmisSerializerExceptionMessages.Element0FromNamespace1Expected,
                                CmisConstants.Elements.Id,
                                CmisConstants.CmisCoreNamespace));
                    }
                    reader.ReadElementContentAsString();

                    if (reader.IsStartElement(CmisConstants.Elements.Url, CmisConstants.CmisCoreNamespace)) reader.ReadElementContentAsString();

                    if (reader.IsStartElement(CmisConstants.Elements.CommonName, CmisConstants.CmisCoreNamespace)) reader.ReadElementContentAsString();

                    if (reader.IsStartElement(CmisConstants.Elements.VersionLabel, CmisConstants.CmisCoreNamespace)) reader.ReadElementContentAsString();

                    if (reader.IsStartElement(CmisConstants.Elements.Description, CmisConstants.CmisCoreNamespace)) reader.ReadElementContentAsString();

                    ReadAny(reader);
                    reader.ReadEndElement();
                }

                // Whatever remains in repositoryInfo after the known children becomes the
                // top-level extensions. ReadAny must leave the reader on the repositoryInfo end
                // tag for the first ReadEndElement after the delegate.
                repositoryInfoExtension = ReadAny(reader);
            });

            // Closes repositoryInfo after the delegate returns, then the response wrapper.
            reader.ReadEndElement();
            // The wrapper must hold nothing after repositoryInfo: any further sibling makes this
            // call throw rather than being skipped.
            reader.ReadEndElement();

            // Built from the captured locals after the delegate returns. repositoryId and
            // rootFolderId go back to string through their explicit conversions, and absent
            // optional fields remain null.
            RepositoryInfo repositoryInfo = new RepositoryInfo
            {
                Id = (string)repositoryId,
                Name = repositoryName,
                Description = repositoryDescription,
                VendorName = vendorName,
                ProductName = productName,
                ProductVersion = productVersion,
                RootFolderId = (string)rootFolderId,
                LatestChangeLogToken = latestChangeLogToken,
                Capabilities = capabilities,
                CmisVersionSupported = cmisVersionSupported,
                ChangesIncomplete = changesIncomplete,
                ChangesOnType = changesOnType,
                ThinClientUri = thinClientUri,
                PrincipalIdAnonymous = principalAnonymous,
                PrincipalIdAnyone = principalAnyone,
                AclCapabilities = aclCapability,
                Extensions = repositoryInfoExtension
            };

            // Passes the assembled RepositoryInfo to the response constructor.
            return new GetRepositoryInfoResponse(repositoryInfo);
        }
    }
}
