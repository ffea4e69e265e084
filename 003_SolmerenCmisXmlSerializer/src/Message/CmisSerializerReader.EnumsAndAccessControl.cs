/*
 * Turns CMIS XML into object-model values. One method builds an Acl of Ace and Principal objects
 * from an access control list element. Each of the other readers reads one element, requires its
 * text to match a fixed spelling exactly, and maps that text onto an enum member. All of them
 * share and advance the caller's XmlReader: each expects the named start element as the next
 * content node and, on success, leaves the reader just after that element's end. Wrong element
 * names or unknown text become exceptions built by CreateXmlExceptionWithCurrentLineInfo.
 * CanReadFirst lets a caller test for an optional element before picking a reader, and extension
 * elements inside the list go to ReadAny.
 */
namespace Solmeren.Cmis.XmlSerializer.Message {
    using System;
    using System.Collections.Generic;
    using System.Xml;

    using Solmeren.Cmis.Abstractions;

    public partial class CmisSerializerReader : ICmisXmlReader {
        #region Protected Methods

        /// <summary>
        /// Reads the cmis access control list type.
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <param name="localName">Name of the local.</param>
        /// <param name="localNamespace">The local namespace.</param>
        /// <returns></returns>
        protected virtual IAcl ReadCmisAccessControlListType(XmlReader reader, String localName, String localNamespace) {
            // The method has two preconditions: the reader is not null, and its next content node
            // is the localName/localNamespace start tag. IsStartElement skips whitespace and
            // comments while it checks, so leading whitespace before the list element is accepted.
            if (reader == null) {
                throw new ArgumentNullException("reader");
            }
            // Nothing has been consumed when this check fails, so the exception is raised with the
            // reader still at the node that did not match.
            if (!reader.IsStartElement(localName, localNamespace)) {
                throw CreateXmlExceptionWithCurrentLineInfo(reader,
                                                            String.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected,
                                                                          localName, localNamespace), null);
            }

            // aces starts as null but is replaced by a new list before any use, so the Acl is
            // never built from a null list. extensions stays null unless the element has content.
            List<IAce> aces = null;
            IDictionary<String, Object> extensions = null;

            // IsEmptyElement only has meaning while the reader sits on the start tag, so it must
            // be captured before ReadStartElement moves on. A self-closing list element has no end
            // tag, so calling ReadEndElement for it would fail. That is why both closing steps sit
            // inside the hasContent branch.
            bool hasContent = !reader.IsEmptyElement;

            // Moves past the list's start tag; for a self-closing element it moves past the whole
            // element, and nothing more is read from it.
            reader.ReadStartElement();

            // Example: a self-closing list element skips the branch below and yields an Acl with
            // zero aces and null extensions, not a null result.
            aces = new List<IAce>();

            // Only a non-empty list element has children and an end tag to consume.
            if (hasContent) {
                // Overwritten on every pass before it is used, because the principalId check below
                // either passes and assigns it or throws.
                String principalId = String.Empty;

                // Each ACE wrapper has the same element name and namespace as the permission
                // strings inside it. The loop runs once per wrapper and stops at the first sibling
                // that is not one, such as an extension element or the list's end tag. A list with
                // content but no wrappers leaves aces empty.
                while (reader.IsStartElement(CmisConstants.Elements.Permission, CmisConstants.CmisCoreNamespace)) {
                    // Enters the ACE wrapper. Its children must come in the fixed order principal,
                    // one or more permission strings, direct, then optional extension elements;
                    // any other order makes one of the checks below throw.
                    reader.ReadStartElement();

                    // cmis:principal
                    if (!reader.IsStartElement(CmisConstants.Elements.Principal, CmisConstants.CmisCoreNamespace)) {
                        // A wrapper that does not start with a principal fails here, with the
                        // reader on the unexpected child.
                        throw CreateXmlExceptionWithCurrentLineInfo(reader,
                                                                    String.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected,
                                                                                  CmisConstants.Elements.Principal, CmisConstants.CmisCoreNamespace), null);
                    }
                    // Enters the principal element; its first child must be principalId.
                    reader.ReadStartElement();

                    // cmis:principalId
                    if (!reader.IsStartElement(CmisConstants.Elements.PrincipalId, CmisConstants.CmisCoreNamespace)) {
                        // An empty principal, or one whose first child has another name, fails
                        // here.
                        throw CreateXmlExceptionWithCurrentLineInfo(reader,
                                                                    String.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected,
                                                                                  CmisConstants.Elements.PrincipalId, CmisConstants.CmisCoreNamespace), null);
                    }
                    // The named overload checks the element name again, returns its text and moves
                    // past its end tag, so ReadAny then sees whatever follows inside the
                    // principal.
                    principalId = reader.ReadElementContentAsString(CmisConstants.Elements.PrincipalId, CmisConstants.CmisCoreNamespace);

                    // (anyElement)
                    IDictionary<String, Object> principalExtensions = ReadAny(reader);

                    // Closes the principal element. If anything other than its end tag is next
                    // after ReadAny, this call throws.
                    reader.ReadEndElement();

                    // cmis:permission
                    if (!reader.IsStartElement(CmisConstants.Elements.Permission, CmisConstants.CmisCoreNamespace)) {
                        // At least one permission string is required, so an ACE whose principal is
                        // followed directly by the direct element fails here.
                        throw CreateXmlExceptionWithCurrentLineInfo(reader,
                                                                    String.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected,
                                                                                  CmisConstants.Elements.Permission, CmisConstants.CmisCoreNamespace), null);
                    }

                    // A set, so repeated permission strings collapse: entries "read", "read" and
                    // "write" leave two members.
                    var permissions = new HashSet<String>();

                    // Consumes consecutive permission elements and stops at the first sibling with
                    // another name. The check that follows requires that sibling to be direct.
                    while (reader.IsStartElement(CmisConstants.Elements.Permission, CmisConstants.CmisCoreNamespace)) {
                        // Each call returns the element's text and moves past its end tag, so the
                        // loop condition always tests the next sibling.
                        String permission = reader.ReadElementContentAsString(CmisConstants.Elements.Permission,
                                                                              CmisConstants.CmisCoreNamespace);
                        // Empty permission elements are consumed but not stored. An ACE whose only
                        // permission elements are empty passes the required-element check above
                        // and still ends with an empty set.
                        if (!String.IsNullOrEmpty(permission)) {
                            permissions.Add(permission);
                        }
                    }

                    // cmis:direct
                    bool isDirect = false;
                    // The direct flag is mandatory. Its initial false is never what gets stored,
                    // because this check either passes, so the value is read below, or throws.
                    if (!reader.IsStartElement(CmisConstants.Elements.Direct, CmisConstants.CmisCoreNamespace)) {
                        throw CreateXmlExceptionWithCurrentLineInfo(reader,
                                                                    String.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected,
                                                                                  CmisConstants.Elements.Direct, CmisConstants.CmisCoreNamespace), null);
                    }
                    // Parsed as xs:boolean, so "true", "false", "1" and "0" are accepted. Other
                    // text throws instead of falling back to false. The call also moves past the
                    // direct end tag.
                    isDirect = reader.ReadElementContentAsBoolean(CmisConstants.Elements.Direct, CmisConstants.CmisCoreNamespace);

                    // (anyElement)
                    IDictionary<String, Object> aceExtensions = ReadAny(reader);

                    // Objects are built only after every part of the ACE has been read, so a
                    // failure partway through adds nothing to aces.
                    var principal = new Principal {PrincipalId = principalId, Extensions = principalExtensions};

                    // The permission set, the direct flag and the extensions read after direct go
                    // on the Ace. The extensions read inside the principal stay on the Principal,
                    // so the two extension sets are kept apart.
                    var ace = new Ace(principal) {Permissions = permissions, IsDirect = isDirect, Extensions = aceExtensions};

                    // Aces are kept in the document order of their wrappers. Two wrappers for the
                    // same principal remain two separate entries; nothing merges them.
                    aces.Add(ace);

                    // Closes the ACE wrapper. A child left over after the extension elements makes
                    // this throw.
                    reader.ReadEndElement();
                }

                // List-level extensions are read only once the ACE loop has stopped, so in the
                // document they must follow all ACE wrappers.
                extensions = ReadAny(reader);

                // Closes the list element and leaves the reader on whatever follows it.
                reader.ReadEndElement();
            }

            // extensions is null for a self-closing list element and otherwise holds whatever
            // ReadAny returned after the last ACE.
            var acl = new Acl(aces) {Extensions = extensions};

            return acl;
        }

        /// <summary>
        /// Determines whether this instance can read first the specified reader.
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <param name="localName">Name of the local.</param>
        /// <param name="localNamespace">The local namespace.</param>
        /// <returns>
        /// 	<c>true</c> if this instance can read first the specified reader; otherwise, <c>false</c>.
        /// </returns>
        protected virtual Boolean CanReadFirst(XmlReader reader, String localName, String localNamespace) {
            // Returns whether the next content node is the named start tag, and consumes no
            // element, so callers can test optional elements before choosing a reader.
            // IsStartElement still moves the reader onto that content node, skipping whitespace,
            // comments and processing instructions, so the reader's position can change even when
            // the result is false.
            if (reader == null) {
                throw new ArgumentNullException("reader");
            }

            // Only an exact match of both local name and namespace gives true. An end tag, text,
            // or an element with another name or namespace gives false.
            if (reader.IsStartElement(localName, localNamespace)) {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Determines whether this instance can read first the specified reader.
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <param name="localName">Name of the local.</param>
        /// <returns>
        /// 	<c>true</c> if this instance can read first the specified reader; otherwise, <c>false</c>.
        /// </returns>
        protected virtual Boolean CanReadFirst(XmlReader reader, String localName) {
            // Passes LocalNamespace as the namespace, so the answer depends on that member's value
            // at the time of the call. A null reader is still rejected by the three-argument
            // overload.
            return CanReadFirst(reader, localName, LocalNamespace);
        }

        /// <summary>
        /// Reads the relationship direction enum.
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <param name="localName">Name of the local.</param>
        /// <param name="localNamespace">The local namespace.</param>
        /// <returns></returns>
        protected virtual RelationshipDirection ReadRelationshipDirectionEnum(XmlReader reader, String localName, String localNamespace) {
            // Same precondition as the list reader: a non-null reader positioned, after any
            // whitespace or comments, on the named start tag. Unlike CanReadFirst, a mismatch here
            // throws instead of returning false.
            if (reader == null) {
                throw new ArgumentNullException("reader");
            }
            if (!reader.IsStartElement(localName, localNamespace)) {
                throw CreateXmlExceptionWithCurrentLineInfo(reader,
                                                            String.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected,
                                                                          localName, localNamespace), null);
            }

            // Reads the element's text and moves past its end tag in one step. The name was
            // already checked, so the unnamed overload is enough. An empty element gives an empty
            // string, which matches no case, and an element with child elements makes this call
            // throw.
            var value = reader.ReadElementContentAsString();

            // The switch compares the whole string ordinally and case-sensitively: "source" maps
            // to Source, while "Source" falls through to the exception.
            switch (value) {
                case "source":
                    return RelationshipDirection.Source;
                case "target":
                    return RelationshipDirection.Target;
                case "either":
                    return RelationshipDirection.Either;
            }

            // Reached only for text outside the listed spellings. The element has already been
            // consumed, so the reader sits after it, and the message carries the bad value with
            // the element name and namespace.
            throw CreateXmlExceptionWithCurrentLineInfo(reader,
                                                        String.Format(CmisSerializerExceptionMessages.IsNotAValidValue0ForElement1OfNamespace2,
                                                                      value, localName, localNamespace), null);
        }

        /// <summary>
        /// Reads the repository acl propagation enum.
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <param name="localName">Name of the local.</param>
        /// <param name="localNamespace">The local namespace.</param>
        /// <returns></returns>
        protected virtual AclPropagation ReadRepositoryAclPropagationEnum(XmlReader reader, String localName, String localNamespace) {
            // Follows the same check, read and exact-match steps as the relationship-direction
            // reader. The accepted spellings are lower case with the words run together, so
            // "repositorydetermined" maps to RepositoryDetermined and "repositoryDetermined" is
            // rejected.
            if (reader == null) {
                throw new ArgumentNullException("reader");
            }
            if (!reader.IsStartElement(localName, localNamespace)) {
                throw CreateXmlExceptionWithCurrentLineInfo(reader,
                                                            String.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected,
                                                                          localName, localNamespace), null);
            }

            var value = reader.ReadElementContentAsString();

            // Example: "objectonly" gives ObjectOnly, while "object only" with a space matches no
            // case.
            switch (value) {
                case "repositorydetermined":
                    return AclPropagation.RepositoryDetermined;
                case "objectonly":
                    return AclPropagation.ObjectOnly;
                case "propagate":
                    return AclPropagation.Propagate;
            }

            // Any other text, including an empty element, ends here after the element was
            // consumed.
            throw CreateXmlExceptionWithCurrentLineInfo(reader,
                                                        String.Format(CmisSerializerExceptionMessages.IsNotAValidValue0ForElement1OfNamespace2,
                                                                      value, localName, localNamespace), null);
        }

        /// <summary>
        /// Reads the unfile objects enum.
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <param name="localName">Name of the local.</param>
        /// <param name="localNamespace">The local namespace.</param>
        /// <returns></returns>
        protected virtual UnfileObject ReadUnfileObjectEnum(XmlReader reader, String localName, String localNamespace) {
            // Accepts exactly three spellings, each mapped to the UnfileObject member of the same
            // letters: "unfile", "deletesinglefiled" and "delete".
            if (reader == null) {
                throw new ArgumentNullException("reader");
            }
            if (!reader.IsStartElement(localName, localNamespace)) {
                throw CreateXmlExceptionWithCurrentLineInfo(reader,
                                                            String.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected,
                                                                          localName, localNamespace), null);
            }

            var value = reader.ReadElementContentAsString();

            // Because the comparison is on the whole string, "delete" matches only that exact text
            // and never the start of the longer "deletesinglefiled", so the order of the cases
            // does not affect the result.
            switch (value) {
                case "unfile":
                    return UnfileObject.Unfile;
                case "deletesinglefiled":
                    return UnfileObject.DeleteSingleFiled;
                case "delete":
                    return UnfileObject.Delete;
            }

            // Text such as "Delete" or "delete single filed" ends here.
            throw CreateXmlExceptionWithCurrentLineInfo(reader,
                                                        String.Format(CmisSerializerExceptionMessages.IsNotAValidValue0ForElement1OfNamespace2,
                                                                      value, localName, localNamespace), null);
        }

        /// <summary>
        /// Reads the content stream allowed enum.
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <param name="localName">Name of the local.</param>
        /// <param name="localNamespace">The local namespace.</param>
        /// <returns></returns>
        protected virtual ContentStreamAllowed ReadContentStreamAllowedEnum(XmlReader reader, String localName, String localNamespace) {
            // Three accepted spellings. "notallowed" is written as one lower-case word and maps to
            // NotAllowed.
            if (reader == null) {
                throw new ArgumentNullException("reader");
            }
            if (!reader.IsStartElement(localName, localNamespace)) {
                throw CreateXmlExceptionWithCurrentLineInfo(reader,
                                                            String.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected,
                                                                          localName, localNamespace), null);
            }

            var value = reader.ReadElementContentAsString();

            // Example: "required" returns ContentStreamAllowed.Required; "not allowed" with a
            // space falls through.
            switch (value) {
                case "notallowed":
                    return ContentStreamAllowed.NotAllowed;
                case "allowed":
                    return ContentStreamAllowed.Allowed;
                case "required":
                    return ContentStreamAllowed.Required;
            }

            // Reached for any text not among the three spellings, after the element was consumed.
            throw CreateXmlExceptionWithCurrentLineInfo(reader,
                                                        String.Format(CmisSerializerExceptionMessages.IsNotAValidValue0ForElement1OfNamespace2,
                                                                      value, localName, localNamespace), null);
        }

        /// <summary>
        /// Reads the base id enum.
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <param name="localName">Name of the local.</param>
        /// <param name="localNamespace">The local namespace.</param>
        /// <returns></returns>
        protected virtual BaseTypeId ReadBaseIdEnum(XmlReader reader, String localName, String localNamespace) {
            // Six accepted values, each with the "cmis:" prefix inside the element text itself.
            if (reader == null) {
                throw new ArgumentNullException("reader");
            }
            if (!reader.IsStartElement(localName, localNamespace)) {
                throw CreateXmlExceptionWithCurrentLineInfo(reader,
                                                            String.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected,
                                                                          localName, localNamespace), null);
            }

            var value = reader.ReadElementContentAsString();

            // The prefix is part of the compared string, not a namespace prefix resolved by the
            // reader. "cmis:document" matches, while "document" alone, or the same name under
            // another prefix, throws.
            switch (value) {
                case "cmis:document":
                    return BaseTypeId.CmisDocument;
                case "cmis:folder":
                    return BaseTypeId.CmisFolder;
                case "cmis:policy":
                    return BaseTypeId.CmisPolicy;
                case "cmis:relationship":
                    return BaseTypeId.CmisRelationship;
                case "cmis:item":
                    return BaseTypeId.CmisItem;
                case "cmis:secondary":
                    return BaseTypeId.CmisSecondary;
            }

            // Text without the exact "cmis:" prefix and one of the six names ends here.
            throw CreateXmlExceptionWithCurrentLineInfo(reader,
                                                        String.Format(CmisSerializerExceptionMessages.IsNotAValidValue0ForElement1OfNamespace2,
                                                                      value, localName, localNamespace), null);
        }

        /// <summary>
        /// Reads the repository capability acl enum.
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <param name="localName">Name of the local.</param>
        /// <param name="localNamespace">The local namespace.</param>
        /// <returns></returns>
        protected virtual CapabilityAcl ReadRepositoryCapabilityAclEnum(XmlReader reader, String localName, String localNamespace) {
            // Three accepted spellings: "none", "discover" and "manage".
            if (reader == null) {
                throw new ArgumentNullException("reader");
            }
            if (!reader.IsStartElement(localName, localNamespace)) {
                throw CreateXmlExceptionWithCurrentLineInfo(reader,
                                                            String.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected,
                                                                          localName, localNamespace), null);
            }

            var value = reader.ReadElementContentAsString();

            // The same text "none" is accepted by several readers here and mapped to a different
            // enum type in each, so the reader the caller picks, not the text, decides the result
            // type.
            switch (value) {
                case "none":
                    return CapabilityAcl.None;
                case "discover":
                    return CapabilityAcl.Discover;
                case "manage":
                    return CapabilityAcl.Manage;
            }

            // Any other text, including an empty element, throws after the element was consumed.
            throw CreateXmlExceptionWithCurrentLineInfo(reader,
                                                        String.Format(CmisSerializerExceptionMessages.IsNotAValidValue0ForElement1OfNamespace2,
                                                                      value, localName, localNamespace), null);
        }

        /// <summary>
        /// Reads the capability changes enum.
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <param name="localName">Name of the local.</param>
        /// <param name="localNamespace">The local namespace.</param>
        /// <returns></returns>
        protected virtual CapabilityChanges ReadCapabilityChangesEnum(XmlReader reader, String localName, String localNamespace) {
            // Four accepted spellings. The multi-word one is lower case and run together:
            // "objectidsonly" maps to ObjectIdsOnly.
            if (reader == null) {
                throw new ArgumentNullException("reader");
            }
            if (!reader.IsStartElement(localName, localNamespace)) {
                throw CreateXmlExceptionWithCurrentLineInfo(reader,
                                                            String.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected,
                                                                          localName, localNamespace), null);
            }

            var value = reader.ReadElementContentAsString();

            switch (value) {
                case "none":
                    // The text "none" maps onto the member named None.
                    return CapabilityChanges.None;
                case "objectidsonly":
                    return CapabilityChanges.ObjectIdsOnly;
                case "properties":
                    return CapabilityChanges.Properties;
                case "all":
                    return CapabilityChanges.All;
            }

            // Text such as "ObjectIdsOnly" written in the enum's own casing still ends here,
            // because the comparison is case-sensitive.
            throw CreateXmlExceptionWithCurrentLineInfo(reader,
                                                        String.Format(CmisSerializerExceptionMessages.IsNotAValidValue0ForElement1OfNamespace2,
                                                                      value, localName, localNamespace), null);
        }

        /// <summary>
        /// Reads the capability content stream updates enum.
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <param name="localName">Name of the local.</param>
        /// <param name="localNamespace">The local namespace.</param>
        /// <returns></returns>
        protected virtual CapabilityContentStreamUpdates ReadCapabilityContentStreamUpdatesEnum(XmlReader reader,
                                                                                                String localName,
                                                                                                String localNamespace) {
            // Three accepted spellings. "pwconly" maps to PwcOnly, and the letter case of the text
            // never carries over to the member name.
            if (reader == null) {
                throw new ArgumentNullException("reader");
            }
            if (!reader.IsStartElement(localName, localNamespace)) {
                throw CreateXmlExceptionWithCurrentLineInfo(reader,
                                                            String.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected,
                                                                          localName, localNamespace), null);
            }

            var value = reader.ReadElementContentAsString();

            // "none" is listed last here, but since every case needs full equality its position
            // makes no difference.
            switch (value) {
                case "anytime":
                    return CapabilityContentStreamUpdates.Anytime;
                case "pwconly":
                    return CapabilityContentStreamUpdates.PwcOnly;
                case "none":
                    return CapabilityContentStreamUpdates.None;
            }

            throw CreateXmlExceptionWithCurrentLineInfo(reader,
                                                        String.Format(CmisSerializerExceptionMessages.IsNotAValidValue0ForElement1OfNamespace2,
                                                                      value, localName, localNamespace), null);
        }

        /// <summary>
        /// Reads the capability order by enum.
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <param name="localName">Name of the local.</param>
        /// <param name="localNamespace">The local namespace.</param>
        /// <returns></returns>
        protected virtual CapabilityOrderBy ReadCapabilityOrderByEnum(XmlReader reader, String localName, String localNamespace) {
            // Three accepted spellings: "none", "common" and "custom".
            if (reader == null) {
                throw new ArgumentNullException("reader");
            }
            if (!reader.IsStartElement(localName, localNamespace)) {
                throw CreateXmlExceptionWithCurrentLineInfo(reader,
                                                            String.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected,
                                                                          localName, localNamespace), null);
            }

            var value = reader.ReadElementContentAsString();

            switch (value) {
                case "none":
                    return CapabilityOrderBy.None;
                case "common":
                    return CapabilityOrderBy.Common;
                case "custom":
                    return CapabilityOrderBy.Custom;
            }

            throw CreateXmlExceptionWithCurrentLineInfo(reader,
                                                        String.Format(CmisSerializerExceptionMessages.IsNotAValidValue0ForElement1OfNamespace2,
                                                                      value, localName, localNamespace), null);
        }

        /// <summary>
        /// Reads the capability query enum.
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <param name="localName">Name of the local.</param>
        /// <param name="localNamespace">The local namespace.</param>
        /// <returns></returns>
        protected virtual CapabilityQuery ReadCapabilityQueryEnum(XmlReader reader, String localName, String localNamespace) {
            // Five accepted spellings, all lower case with no separators: for example
            // "bothcombined" maps to BothCombined and "fulltextonly" maps to FullTextOnly.
            if (reader == null) {
                throw new ArgumentNullException("reader");
            }
            if (!reader.IsStartElement(localName, localNamespace)) {
                throw CreateXmlExceptionWithCurrentLineInfo(reader,
                                                            String.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected,
                                                                          localName, localNamespace), null);
            }

            var value = reader.ReadElementContentAsString();

            // "both combined" or "bothCombined" match no case and fall through to the exception
            // below.
            switch (value) {
                case "none":
                    return CapabilityQuery.None;
                case "metadataonly":
                    return CapabilityQuery.MetadataOnly;
                case "fulltextonly":
                    return CapabilityQuery.FullTextOnly;
                case "bothseparate":
                    return CapabilityQuery.BothSeparate;
                case "bothcombined":
                    return CapabilityQuery.BothCombined;
            }

            throw CreateXmlExceptionWithCurrentLineInfo(reader,
                                                        String.Format(CmisSerializerExceptionMessages.IsNotAValidValue0ForElement1OfNamespace2,
                                                                      value, localName, localNamespace), null);
        }

        /// <summary>
        /// Reads the capability rendition enum.
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <param name="localName">Name of the local.</param>
        /// <param name="localNamespace">The local namespace.</param>
        /// <returns></returns>
        protected virtual CapabilityRendition ReadCapabilityRenditionEnum(XmlReader reader, String localName, String localNamespace) {
            // Only two spellings are accepted, "none" and "read". Any other text throws.
            if (reader == null) {
                throw new ArgumentNullException("reader");
            }
            if (!reader.IsStartElement(localName, localNamespace)) {
                throw CreateXmlExceptionWithCurrentLineInfo(reader,
                                                            String.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected,
                                                                          localName, localNamespace), null);
            }

            var value = reader.ReadElementContentAsString();

            switch (value) {
                case "none":
                    return CapabilityRendition.None;
                case "read":
                    return CapabilityRendition.Read;
            }

            throw CreateXmlExceptionWithCurrentLineInfo(reader,
                                                        String.Format(CmisSerializerExceptionMessages.IsNotAValidValue0ForElement1OfNamespace2,
                                                                      value, localName, localNamespace), null);
        }

        /// <summary>
        /// Reads the capability join enum.
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <param name="localName">Name of the local.</param>
        /// <param name="localNamespace">The local namespace.</param>
        /// <returns></returns>
        protected virtual CapabilityJoin ReadCapabilityJoinEnum(XmlReader reader, String localName, String localNamespace) {
            // Three accepted spellings. The longest, "innerandouter", maps to InnerAndOuter.
            if (reader == null) {
                throw new ArgumentNullException("reader");
            }
            if (!reader.IsStartElement(localName, localNamespace)) {
                throw CreateXmlExceptionWithCurrentLineInfo(reader,
                                                            String.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected,
                                                                          localName, localNamespace), null);
            }

            var value = reader.ReadElementContentAsString();

            switch (value) {
                case "none":
                    return CapabilityJoin.None;
                case "inneronly":
                    return CapabilityJoin.InnerOnly;
                case "innerandouter":
                    return CapabilityJoin.InnerAndOuter;
            }

            throw CreateXmlExceptionWithCurrentLineInfo(reader,
                                                        String.Format(CmisSerializerExceptionMessages.IsNotAValidValue0ForElement1OfNamespace2,
                                                                      value, localName, localNamespace), null);
        }

        /// <summary>
        /// Reads the repository supported permissions enum.
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <param name="localName">Name of the local.</param>
        /// <param name="localNamespace">The local namespace.</param>
        /// <returns></returns>
        protected virtual SupportedPermissions ReadRepositorySupportedPermissionsEnum(XmlReader reader, String localName,
                                                                                      String localNamespace) {
            // Three accepted spellings: "basic", "repository" and "both".
            if (reader == null) {
                throw new ArgumentNullException("reader");
            }
            if (!reader.IsStartElement(localName, localNamespace)) {
                throw CreateXmlExceptionWithCurrentLineInfo(reader,
                                                            String.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected,
                                                                          localName, localNamespace), null);
            }

            var value = reader.ReadElementContentAsString();

            // "both" here gives SupportedPermissions.Both, while the same text in the
            // include-relationships reader gives a different enum type.
            switch (value) {
                case "basic":
                    return SupportedPermissions.Basic;
                case "repository":
                    return SupportedPermissions.Repository;
                case "both":
                    return SupportedPermissions.Both;
            }

            throw CreateXmlExceptionWithCurrentLineInfo(reader,
                                                        String.Format(CmisSerializerExceptionMessages.IsNotAValidValue0ForElement1OfNamespace2,
                                                                      value, localName, localNamespace), null);
        }

        /// <summary>
        /// Reads the document versioning state enum.
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <param name="localName">Name of the local.</param>
        /// <param name="localNamespace">The local namespace.</param>
        /// <returns></returns>
        protected virtual VersioningState ReadDocumentVersioningStateEnum(XmlReader reader, String localName,
                                                                          String localNamespace) {
            // Same check, read and exact-match steps as the other enum readers, with four accepted
            // spellings.
            if (reader == null) {
                throw new ArgumentNullException("reader");
            }
            if (!reader.IsStartElement(localName, localNamespace)) {
                throw CreateXmlExceptionWithCurrentLineInfo(reader,
                                                            String.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected,
                                                                          localName, localNamespace), null);
            }

            // This consumes the element. Exact lower-case match only: "checkedout", as the
            // writer writes it.
            var value = reader.ReadElementContentAsString();

            // Example: "none" returns VersioningState.None, and "CheckedOut" in mixed case matches
            // no case.
            switch (value) {
                case "none":
                    return VersioningState.None;
                case "checkedout":
                    return VersioningState.CheckedOut;
                case "minor":
                    return VersioningState.Minor;
                case "major":
                    return VersioningState.Major;
            }

            // Reached after the element was consumed, for any text outside the four spellings.
            throw CreateXmlExceptionWithCurrentLineInfo(reader,
                                                        String.Format(CmisSerializerExceptionMessages.IsNotAValidValue0ForElement1OfNamespace2,
                                                                      value, localName, localNamespace), null);
        }

        /// <summary>
        /// Reads the date time resolution enum.
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <param name="localName">Name of the local.</param>
        /// <param name="localNamespace">The local namespace.</param>
        /// <returns></returns>
        protected virtual DateTimeResolution ReadDateTimeResolutionEnum(XmlReader reader, String localName, String localNamespace) {
            // Three accepted spellings: "year", "date" and "time".
            if (reader == null) {
                throw new ArgumentNullException("reader");
            }
            if (!reader.IsStartElement(localName, localNamespace)) {
                throw CreateXmlExceptionWithCurrentLineInfo(reader,
                                                            String.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected,
                                                                          localName, localNamespace), null);
            }

            var value = reader.ReadElementContentAsString();

            // Example: "date" returns DateTimeResolution.Date, while "Date" or an empty element
            // throws.
            switch (value) {
                case "year":
                    return DateTimeResolution.Year;
                case "date":
                    return DateTimeResolution.Date;
                case "time":
                    return DateTimeResolution.Time;
            }

            throw CreateXmlExceptionWithCurrentLineInfo(reader,
                                                        String.Format(CmisSerializerExceptionMessages.IsNotAValidValue0ForElement1OfNamespace2,
                                                                      value, localName, localNamespace), null);
        }

        /// <summary>
        /// Reads the property type enum.
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <param name="localName">Name of the local.</param>
        /// <param name="localNamespace">The local namespace.</param>
        /// <returns></returns>
        protected virtual PropertyType ReadPropertyTypeEnum(XmlReader reader, String localName, String localNamespace) {
            // Eight accepted spellings, one per PropertyType member.
            if (reader == null) {
                throw new ArgumentNullException("reader");
            }
            if (!reader.IsStartElement(localName, localNamespace)) {
                throw CreateXmlExceptionWithCurrentLineInfo(reader,
                                                            String.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected,
                                                                          localName, localNamespace), null);
            }

            var value = reader.ReadElementContentAsString();

            // The texts are all lower case, so "datetime" maps to DateTime and "id" maps to Id.
            // Names written like the members, such as "DateTime", are rejected.
            switch (value) {
                case "boolean":
                    return PropertyType.Boolean;
                case "id":
                    return PropertyType.Id;
                case "integer":
                    return PropertyType.Integer;
                case "datetime":
                    return PropertyType.DateTime;
                case "decimal":
                    return PropertyType.Decimal;
                case "html":
                    return PropertyType.Html;
                case "string":
                    return PropertyType.String;
                case "uri":
                    return PropertyType.Uri;
            }

            // Any type name outside the eight throws after the element was consumed.
            throw CreateXmlExceptionWithCurrentLineInfo(reader,
                                                        String.Format(CmisSerializerExceptionMessages.IsNotAValidValue0ForElement1OfNamespace2,
                                                                      value, localName, localNamespace), null);
        }

        /// <summary>
        /// Reads the property cardinality enum.
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <param name="localName">Name of the local.</param>
        /// <param name="localNamespace">The local namespace.</param>
        /// <returns></returns>
        protected virtual Cardinality ReadPropertyCardinalityEnum(XmlReader reader, String localName, String localNamespace) {
            // Only "single" and "multi" are accepted.
            if (reader == null) {
                throw new ArgumentNullException("reader");
            }
            if (!reader.IsStartElement(localName, localNamespace)) {
                throw CreateXmlExceptionWithCurrentLineInfo(reader,
                                                            String.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected,
                                                                          localName, localNamespace), null);
            }

            var value = reader.ReadElementContentAsString();

            switch (value) {
                case "single":
                    return Cardinality.Single;
                case "multi":
                    return Cardinality.Multi;
            }

            throw CreateXmlExceptionWithCurrentLineInfo(reader,
                                                        String.Format(CmisSerializerExceptionMessages.IsNotAValidValue0ForElement1OfNamespace2,
                                                                      value, localName, localNamespace), null);
        }

        /// <summary>
        /// Reads the property updatability enum.
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <param name="localName">Name of the local.</param>
        /// <param name="localNamespace">The local namespace.</param>
        /// <returns></returns>
        protected virtual Updatability ReadPropertyUpdatabilityEnum(XmlReader reader, String localName, String localNamespace) {
            // Four accepted spellings. Multi-word ones are run together in lower case:
            // "whencheckedout" maps to WhenCheckedOut and "oncreate" maps to OnCreate.
            if (reader == null) {
                throw new ArgumentNullException("reader");
            }
            if (!reader.IsStartElement(localName, localNamespace)) {
                throw CreateXmlExceptionWithCurrentLineInfo(reader,
                                                            String.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected,
                                                                          localName, localNamespace), null);
            }

            var value = reader.ReadElementContentAsString();

            switch (value) {
                case "readonly":
                    return Updatability.ReadOnly;
                case "readwrite":
                    return Updatability.ReadWrite;
                case "whencheckedout":
                    return Updatability.WhenCheckedOut;
                case "oncreate":
                    return Updatability.OnCreate;
            }

            throw CreateXmlExceptionWithCurrentLineInfo(reader,
                                                        String.Format(CmisSerializerExceptionMessages.IsNotAValidValue0ForElement1OfNamespace2,
                                                                      value, localName, localNamespace), null);
        }

        /// <summary>
        /// Reads the include relationships enum.
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <param name="localName">Name of the local.</param>
        /// <param name="localNamespace">The local namespace.</param>
        /// <returns></returns>
        protected virtual IncludeRelationships ReadIncludeRelationshipsEnum(XmlReader reader, String localName, String localNamespace) {
            // Four accepted spellings. "source" and "target" are also accepted by the
            // relationship-direction reader, but here they map to IncludeRelationships members.
            if (reader == null) {
                throw new ArgumentNullException("reader");
            }
            if (!reader.IsStartElement(localName, localNamespace)) {
                throw CreateXmlExceptionWithCurrentLineInfo(reader,
                                                            String.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected,
                                                                          localName, localNamespace), null);
            }

            var value = reader.ReadElementContentAsString();

            // "both" maps to IncludeRelationships.Both; "none" maps to IncludeRelationships.None.
            switch (value) {
                case "none":
                    return IncludeRelationships.None;
                case "source":
                    return IncludeRelationships.Source;
                case "target":
                    return IncludeRelationships.Target;
                case "both":
                    return IncludeRelationships.Both;
            }

            throw CreateXmlExceptionWithCurrentLineInfo(reader,
                                                        String.Format(CmisSerializerExceptionMessages.IsNotAValidValue0ForElement1OfNamespace2,
                                                                      value, localName, localNamespace), null);
        }

        /// <summary>
        /// Reads the repository allowable actions enum.
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <param name="localName">Name of the local.</param>
        /// <param name="localNamespace">The local namespace.</param>
        /// <returns></returns>
        protected virtual AllowableActionsKey ReadRepositoryAllowableActionsEnum(XmlReader reader, String localName,
                                                                                 String localNamespace) {
            // Unlike the other readers, the accepted spellings are mixed case with a dot before a
            // suffix, and they still must match exactly.
            if (reader == null) {
                throw new ArgumentNullException("reader");
            }
            if (!reader.IsStartElement(localName, localNamespace)) {
                throw CreateXmlExceptionWithCurrentLineInfo(reader,
                                                            String.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected,
                                                                          localName, localNamespace), null);
            }

            // This reader uses the named overload, which checks the name and namespace again
            // before returning the text and moving past the end tag.
            var value = reader.ReadElementContentAsString(localName, localNamespace);

            // Example: "canGetChildren.Folder" returns CanGetChildrenFolder, while
            // "cangetchildren.folder" or "canGetChildren" without the suffix throws.
            switch (value) {
                case "canGetDescendents.Folder":
                    return AllowableActionsKey.CanGetDescendentsFolder;
                case "canGetChildren.Folder":
                    return AllowableActionsKey.CanGetChildrenFolder;
                case "canGetParents.Folder":
                    return AllowableActionsKey.CanGetParentsFolder;
                case "canGetFolderParent.Object":
                    return AllowableActionsKey.CanGetFolderParentObject;
                case "canCreateDocument.Folder":
                    return AllowableActionsKey.CanCreateDocumentFolder;
                case "canCreateFolder.Folder":
                    return AllowableActionsKey.CanCreateFolderFolder;
                case "canCreateRelationship.Source":
                    return AllowableActionsKey.CanCreateRelationshipSource;
                case "canCreateRelationship.Target":
                    return AllowableActionsKey.CanCreateRelationshipTarget;
                case "canGetProperties.Object":
                    return AllowableActionsKey.CanGetPropertiesObject;
                case "canViewContent.Object":
                    return AllowableActionsKey.CanViewContentObject;
                case "canUpdateProperties.Object":
                    return AllowableActionsKey.CanUpdatePropertiesObject;
                case "canMove.Object":
                    return AllowableActionsKey.CanMoveObject;
                case "canMove.Target":
                    return AllowableActionsKey.CanMoveTarget;
                case "canMove.Source":
                    return AllowableActionsKey.CanMoveSource;
                case "canDelete.Object":
                    return AllowableActionsKey.CanDeleteObject;
                case "canDeleteTree.Folder":
                    return AllowableActionsKey.CanDeleteTreeFolder;
                case "canSetContent.Document":
                    return AllowableActionsKey.CanSetContentDocument;
                case "canDeleteContent.Document":
                    return AllowableActionsKey.CanDeleteContentDocument;
                case "canAddToFolder.Object":
                    return AllowableActionsKey.CanAddToFolderObject;
                case "canAddToFolder.Folder":
                    return AllowableActionsKey.CanAddToFolderFolder;
                case "canRemoveFromFolder.Object":
                    return AllowableActionsKey.CanRemoveFromFolderObject;
                case "canRemoveFromFolder.Folder":
                    return AllowableActionsKey.CanRemoveFromFolderFolder;
                case "canCheckout.Document":
                    return AllowableActionsKey.CanCheckoutDocument;
                case "canCancelCheckout.Document":
                    return AllowableActionsKey.CanCancelCheckoutDocument;
                case "canCheckin.Document":
                    return AllowableActionsKey.CanCheckinDocument;
                case "canGetAllVersions.VersionSeries":
                    return AllowableActionsKey.CanGetAllVersionsVersionSeries;
                case "canGetObjectRelationships.Object":
                    return AllowableActionsKey.CanGetObjectRelationshipsObject;
                case "canAddPolicy.Object":
                    return AllowableActionsKey.CanAddPolicyObject;
                case "canAddPolicy.Policy":
                    return AllowableActionsKey.CanAddPolicyPolicy;
                case "canRemovePolicy.Object":
                    return AllowableActionsKey.CanRemovePolicyObject;
                case "canRemovePolicy.Policy":
                    return AllowableActionsKey.CanRemovePolicyPolicy;
                case "canGetAppliedPolicies.Object":
                    return AllowableActionsKey.CanGetAppliedPoliciesObject;
                // The text keeps "ACL" in capitals while the member is named CanGetAclObject, so a
                // text written like the member, "canGetAcl.Object", is rejected.
                case "canGetACL.Object":
                    return AllowableActionsKey.CanGetAclObject;
                case "canApplyACL.Object":
                    return AllowableActionsKey.CanApplyAclObject;
            }

            // Any action name not among the listed spellings ends here, after the element was
            // consumed.
            throw CreateXmlExceptionWithCurrentLineInfo(reader,
                                                        String.Format(CmisSerializerExceptionMessages.IsNotAValidValue0ForElement1OfNamespace2,
                                                                      value, localName, localNamespace), null);
        }

        #endregion
    }
}
