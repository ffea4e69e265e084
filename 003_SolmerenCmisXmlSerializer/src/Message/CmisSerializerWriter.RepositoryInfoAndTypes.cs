/*
 * Serializes CMIS repository-info and type-service messages as XML. Each request writer emits a
 * message-namespace element with the repository id, writes optional parameters only when they are
 * set, and ends with extensions. Response writers nest repository info or type definitions inside
 * that element. All methods write into an XmlWriter that the caller has already positioned, and
 * each one balances its own start and end elements, so calls for one document must run in
 * sequence. Type content goes to WriteType, and the two WriteGetTypeContainer overloads call each
 * other to walk descendant trees through Children.
 */
using Solmeren.Cmis.Abstractions;
using Solmeren.Cmis.Abstractions.Bindings.Messaging;
using System;
using System.Collections.Generic;
using System.Xml;
using System.Globalization;
using System.Linq;

namespace Solmeren.Cmis.XmlSerializer.Message
{
    public partial class CmisSerializerWriter : ICmisXmlWriter
    {
        /// <summary>
        /// Writes a getRepositoryInfo request as a message-namespace wrapper holding only the
        /// repository id and any extensions. Both arguments are checked before anything is written,
        /// so a null input leaves the writer untouched. The repository id is written without a null
        /// check, unlike the guarded optional parameters of the type requests further down.
        /// </summary>
        protected virtual void WriteGetRepositoryInfo(XmlWriter writer, GetRepositoryInfoRequest data)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            // The wrapper opened here is closed by the final WriteEndElement, after the
            // extensions; every start call in this class pairs with one end call in the same
            // method.
            writer.WriteStartElement(CmisConstants.PrefixMess, CmisConstants.Elements.GetRepositoryInfo, CmisConstants.CmisMessageNamespace);
            writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.RepositoryId, CmisConstants.CmisMessageNamespace, data.RepositoryId);
            WriteExtension(writer, data.Extensions, CmisConstants.PrefixMess, CmisConstants.CmisMessageNamespace, true);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes the getRepositoryInfoResponse in a fixed order: the scalar repository fields, the
        /// required capabilities block, the optional ACL capabilities block, the CMIS version and
        /// then the optional trailing fields. A missing required part raises
        /// InvalidOperationException only after the preceding elements are written. A caller that
        /// catches it is therefore left with a writer that has open, unfinished elements.
        /// </summary>
        protected virtual void WriteGetRepositoryInfoResponse(XmlWriter writer, GetRepositoryInfoResponse data)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            // Two elements are opened here, and both are closed by the two WriteEndElement calls
            // at the end of the method; the inner one is closed right after the response
            // extensions.
            writer.WriteStartElement(CmisConstants.PrefixMess, CmisConstants.Elements.GetRepositoryInfoResponse, CmisConstants.CmisMessageNamespace);
            writer.WriteStartElement(CmisConstants.PrefixCore, CmisConstants.Elements.RepositoryInfo, CmisConstants.CmisMessageNamespace);
            writer.WriteElementString(CmisConstants.PrefixCore, CmisConstants.Elements.RepositoryId, CmisConstants.CmisCoreNamespace, data.Id);
            writer.WriteElementString(CmisConstants.PrefixCore, CmisConstants.Elements.RepositoryName, CmisConstants.CmisCoreNamespace, data.Name);
            writer.WriteElementString(CmisConstants.PrefixCore, CmisConstants.Elements.RepositoryDescription, CmisConstants.CmisCoreNamespace, data.Description);
            writer.WriteElementString(CmisConstants.PrefixCore, CmisConstants.Elements.VendorName, CmisConstants.CmisCoreNamespace, data.VendorName);
            writer.WriteElementString(CmisConstants.PrefixCore, CmisConstants.Elements.ProductName, CmisConstants.CmisCoreNamespace, data.ProductName);
            writer.WriteElementString(CmisConstants.PrefixCore, CmisConstants.Elements.ProductVersion, CmisConstants.CmisCoreNamespace, data.ProductVersion);
            writer.WriteElementString(CmisConstants.PrefixCore, CmisConstants.Elements.RootFolderId, CmisConstants.CmisCoreNamespace, data.RootFolderId);

            // Optional string fields are guarded so that a null value omits the element entirely
            // instead of emitting an element for it.
            if (data.LatestChangeLogToken != null)
            {
                writer.WriteElementString(CmisConstants.PrefixCore, CmisConstants.Elements.LatestChangeLogToken, CmisConstants.CmisCoreNamespace, data.LatestChangeLogToken);
            }

            // Capabilities is mandatory. The check runs before its start element is opened, so on
            // failure the output stops after the scalar fields and the change-log token, if there
            // was one.
            if (data.Capabilities == null)
            {
                throw new InvalidOperationException(String.Format(CmisSerializerExceptionMessages.Element0CannotBeNull, "data" + "." + "Capabilities"));
            }
            // The capability children below are written in one fixed sequence. CMIS schemas define
            // element sequences, so reordering these writes can produce output that fails
            // validation against them.
            writer.WriteStartElement(CmisConstants.PrefixCore, CmisConstants.Elements.Capabilities, CmisConstants.CmisCoreNamespace);

            // The ACL capability is nullable and is the only enumerated capability here that is
            // skipped when absent. Changes, content-stream updatability, orderBy, query,
            // renditions and join are always written through their enum helpers.
            if (data.Capabilities.AclCapability.HasValue)
            {
                WriteCapabilityAclEnum(writer, data.Capabilities.AclCapability.Value, CmisConstants.PrefixCore, CmisConstants.Elements.CapabilityACL, CmisConstants.CmisCoreNamespace);
            }

            // XmlConvert.ToString renders a boolean as the lowercase xs:boolean literal "true" or
            // "false" regardless of culture, whereas bool.ToString would give "True".
            writer.WriteElementString(CmisConstants.PrefixCore, CmisConstants.Elements.CapabilityAllVersionsSearchable, CmisConstants.CmisCoreNamespace, XmlConvert.ToString(data.Capabilities.IsAllVersionsSearchableSupported));

            WriteCapabilityChangesEnum(writer, data.Capabilities.ChangesCapability, CmisConstants.PrefixCore, CmisConstants.Elements.CapabilityChanges, CmisConstants.CmisCoreNamespace);

            WriteCapabilityContentStreamUpdatabilityEnum(writer, data.Capabilities.ContentStreamUpdatesCapability, CmisConstants.PrefixCore, CmisConstants.Elements.CapabilityContentStreamUpdatability, CmisConstants.CmisCoreNamespace);

            writer.WriteElementString(CmisConstants.PrefixCore, CmisConstants.Elements.CapabilityGetDescendants, CmisConstants.CmisCoreNamespace, XmlConvert.ToString(data.Capabilities.IsGetDescendantsSupported));

            writer.WriteElementString(CmisConstants.PrefixCore, CmisConstants.Elements.CapabilityGetFolderTree, CmisConstants.CmisCoreNamespace, XmlConvert.ToString(data.Capabilities.IsGetFolderTreeSupported));

            WriteCapabilityOrderByEnum(writer, data.Capabilities.OrderByCapability, CmisConstants.PrefixCore, CmisConstants.Elements.CapabilityOrderBy, CmisConstants.CmisCoreNamespace);

            writer.WriteElementString(CmisConstants.PrefixCore, CmisConstants.Elements.CapabilityMultifiling, CmisConstants.CmisCoreNamespace, XmlConvert.ToString(data.Capabilities.IsMultifilingSupported));

            writer.WriteElementString(CmisConstants.PrefixCore, CmisConstants.Elements.CapabilityPWCSearchable, CmisConstants.CmisCoreNamespace, XmlConvert.ToString(data.Capabilities.IsPwcSearchableSupported));

            writer.WriteElementString(CmisConstants.PrefixCore, CmisConstants.Elements.CapabilityPWCUpdatable, CmisConstants.CmisCoreNamespace, XmlConvert.ToString(data.Capabilities.IsPwcUpdatableSupported));

            WriteCapabilityQueryEnum(writer, data.Capabilities.QueryCapability, CmisConstants.PrefixCore, CmisConstants.Elements.CapabilityQuery, CmisConstants.CmisCoreNamespace);

            WriteCapabilityRenditionsEnum(writer, data.Capabilities.RenditionsCapability, CmisConstants.PrefixCore, CmisConstants.Elements.CapabilityRenditions, CmisConstants.CmisCoreNamespace);

            writer.WriteElementString(CmisConstants.PrefixCore, CmisConstants.Elements.CapabilityUnfiling, CmisConstants.CmisCoreNamespace, XmlConvert.ToString(data.Capabilities.IsUnfilingSupported));

            writer.WriteElementString(CmisConstants.PrefixCore, CmisConstants.Elements.CapabilityVersionSpecificFiling, CmisConstants.CmisCoreNamespace, XmlConvert.ToString(data.Capabilities.IsVersionSpecificFilingSupported));

            WriteCapabilityJoinEnum(writer, data.Capabilities.JoinCapability, CmisConstants.PrefixCore, CmisConstants.Elements.CapabilityJoin, CmisConstants.CmisCoreNamespace);

            // Creatable property types become a wrapper with one canCreate element per listed
            // type, followed by the collection's own extensions. An empty collection still yields
            // the wrapper with only extensions inside, while null omits the wrapper.
            if (data.Capabilities.CreatablePropertyTypesCapability != null)
            {
                writer.WriteStartElement(CmisConstants.PrefixCore, CmisConstants.Elements.CapabilityCreatablePropertyTypes, CmisConstants.CmisCoreNamespace);
                foreach (PropertyType type in data.Capabilities.CreatablePropertyTypesCapability)
                {
                    WritePropertyTypeEnum(writer, type, CmisConstants.PrefixCore, CmisConstants.Elements.CanCreate, CmisConstants.CmisCoreNamespace);
                }
                WriteAny(writer, data.Capabilities.CreatablePropertyTypesCapability.Extensions);
                writer.WriteEndElement();
            }

            // When this capability is present, all thirteen settable flags are written together as
            // boolean children; there is no per-flag omission.
            if (data.Capabilities.NewTypeSettableAttributesCapability != null)
            {
                writer.WriteStartElement(CmisConstants.PrefixCore, CmisConstants.Elements.CapabilityNewTypeSettableAttributes, CmisConstants.CmisCoreNamespace);
                writer.WriteElementString(CmisConstants.PrefixCore, CmisConstants.Elements.Id, CmisConstants.CmisCoreNamespace, XmlConvert.ToString(data.Capabilities.NewTypeSettableAttributesCapability.IsIdSettable));
                writer.WriteElementString(CmisConstants.PrefixCore, CmisConstants.Elements.LocalName, CmisConstants.CmisCoreNamespace, XmlConvert.ToString(data.Capabilities.NewTypeSettableAttributesCapability.IsLocalNameSettable));
                writer.WriteElementString(CmisConstants.PrefixCore, CmisConstants.Elements.LocalNamespace, CmisConstants.CmisCoreNamespace, XmlConvert.ToString(data.Capabilities.NewTypeSettableAttributesCapability.IsLocalNamespaceSettable));
                writer.WriteElementString(CmisConstants.PrefixCore, CmisConstants.Elements.DisplayName, CmisConstants.CmisCoreNamespace, XmlConvert.ToString(data.Capabilities.NewTypeSettableAttributesCapability.IsDisplayNameSettable));
                writer.WriteElementString(CmisConstants.PrefixCore, CmisConstants.Elements.QueryName, CmisConstants.CmisCoreNamespace, XmlConvert.ToString(data.Capabilities.NewTypeSettableAttributesCapability.IsQueryNameSettable));
                writer.WriteElementString(CmisConstants.PrefixCore, CmisConstants.Elements.Description, CmisConstants.CmisCoreNamespace, XmlConvert.ToString(data.Capabilities.NewTypeSettableAttributesCapability.IsDescriptionSettable));
                writer.WriteElementString(CmisConstants.PrefixCore, CmisConstants.Elements.Creatable, CmisConstants.CmisCoreNamespace, XmlConvert.ToString(data.Capabilities.NewTypeSettableAttributesCapability.IsCreatableSettable));
                writer.WriteElementString(CmisConstants.PrefixCore, CmisConstants.Elements.Fileable, CmisConstants.CmisCoreNamespace, XmlConvert.ToString(data.Capabilities.NewTypeSettableAttributesCapability.IsFileableSettable));
                writer.WriteElementString(CmisConstants.PrefixCore, CmisConstants.Elements.Queryable, CmisConstants.CmisCoreNamespace, XmlConvert.ToString(data.Capabilities.NewTypeSettableAttributesCapability.IsQueryableSettable));
                writer.WriteElementString(CmisConstants.PrefixCore, CmisConstants.Elements.FulltextIndexed, CmisConstants.CmisCoreNamespace, XmlConvert.ToString(data.Capabilities.NewTypeSettableAttributesCapability.IsFulltextIndexedSettable));
                writer.WriteElementString(CmisConstants.PrefixCore, CmisConstants.Elements.IncludedInSupertypeQuery, CmisConstants.CmisCoreNamespace, XmlConvert.ToString(data.Capabilities.NewTypeSettableAttributesCapability.IsIncludedInSupertypeQuerySettable));
                writer.WriteElementString(CmisConstants.PrefixCore, CmisConstants.Elements.ControllablePolicy, CmisConstants.CmisCoreNamespace, XmlConvert.ToString(data.Capabilities.NewTypeSettableAttributesCapability.IsControllablePolicySettable));
                writer.WriteElementString(CmisConstants.PrefixCore, CmisConstants.Elements.ControllableACL, CmisConstants.CmisCoreNamespace, XmlConvert.ToString(data.Capabilities.NewTypeSettableAttributesCapability.IsControllableAclSettable));
                writer.WriteEndElement();
            }

            // Capability-level extensions come after every known child, and then the capabilities
            // element is closed.
            WriteAny(writer, data.Capabilities.Extensions);
            writer.WriteEndElement();

            // The ACL block is optional. When present it holds supported permissions, propagation,
            // one permissions element per definition and then the mappings, in that order.
            if (data.AclCapabilities != null)
            {
                writer.WriteStartElement(CmisConstants.PrefixCore, CmisConstants.Elements.AclCapability, CmisConstants.CmisCoreNamespace);

                WriteSupportedPermissionsEnum(writer, data.AclCapabilities.SupportedPermissions, CmisConstants.PrefixCore, CmisConstants.Elements.SupportedPermissions, CmisConstants.CmisCoreNamespace);

                WriteAclPropagationEnum(writer, data.AclCapabilities.AclPropagation, CmisConstants.PrefixCore, CmisConstants.Elements.Propagation, CmisConstants.CmisCoreNamespace);

                // Permissions is required once the block exists. This check runs after the
                // aclCapability element and its first two children have already been written.
                if (data.AclCapabilities.Permissions == null)
                {
                    throw new InvalidOperationException(String.Format(CmisSerializerExceptionMessages.Element0CannotBeNull, "data" + "." + "AclCapabilities" + "." + "Capabilities"));
                }
                // Each definition becomes its own permissions element containing its id, its
                // description and its extensions, in enumeration order.
                foreach (IPermissionDefinition permission in data.AclCapabilities.Permissions)
                {
                    writer.WriteStartElement(CmisConstants.PrefixCore, CmisConstants.Elements.Permissions, CmisConstants.CmisCoreNamespace);
                    writer.WriteElementString(CmisConstants.PrefixCore, CmisConstants.Elements.Permission, CmisConstants.CmisCoreNamespace, permission.Id);

                    if (permission != null)
                    {
                        writer.WriteElementString(CmisConstants.PrefixCore, CmisConstants.Elements.Description, CmisConstants.CmisCoreNamespace, permission.Description);
                        WriteAny(writer, permission.Extensions);
                    }

                    writer.WriteEndElement();
                }

                // The mapping is optional; each entry pairs an allowable-action key with a list of
                // permission ids.
                if (data.AclCapabilities.PermissionMapping != null)
                {
                    foreach (var mapping in data.AclCapabilities.PermissionMapping)
                    {
                        // Entries whose list is null or empty are skipped, so no mapping element
                        // ever appears without permissions. For example, a key with two ids yields
                        // one mapping holding the key, two permission elements and the list's
                        // extensions, while a key with zero ids writes nothing.
                        if (mapping.Value != null && mapping.Value.Any())
                        {
                            writer.WriteStartElement(CmisConstants.PrefixCore, CmisConstants.Elements.Mapping, CmisConstants.CmisCoreNamespace);
                            // The key is written first inside the mapping element, ahead of the
                            // permission ids and extensions.
                            WriteAllowableActionKeyEnum(writer, mapping.Key);
                            foreach (var permission in mapping.Value)
                            {
                                writer.WriteElementString(CmisConstants.PrefixCore, CmisConstants.Elements.Permission, CmisConstants.CmisCoreNamespace, permission);
                            }
                            WriteAny(writer, mapping.Value.Extensions);
                            writer.WriteEndElement();
                        }
                    }
                }

                writer.WriteEndElement();
            }

            // The supported CMIS version is required and is checked only after the capabilities
            // and any ACL block are already in the output.
            if (data.CmisVersionSupported == null)
            {
                throw new InvalidOperationException(String.Format(CmisSerializerExceptionMessages.Element0CannotBeNull, "data" + "." + "CmisVersionSupported"));
            }
            writer.WriteElementString(CmisConstants.PrefixCore, CmisConstants.Elements.CmisVersionSupported, CmisConstants.CmisCoreNamespace, data.CmisVersionSupported);

            if (data.ThinClientUri != null)
            {
                writer.WriteElementString(CmisConstants.PrefixCore, CmisConstants.Elements.ThinClientURI, CmisConstants.CmisCoreNamespace, data.ThinClientUri);
            }

            // ChangesIncomplete is a nullable boolean: with no value the element is absent, and
            // otherwise it is written as "true" or "false".
            if (data.ChangesIncomplete.HasValue)
            {
                writer.WriteElementString(CmisConstants.PrefixCore, CmisConstants.Elements.ChangesIncomplete, CmisConstants.CmisCoreNamespace, XmlConvert.ToString(data.ChangesIncomplete.Value));
            }

            // One changesOnType element is written per listed base type, named by the passed
            // element name. An empty list writes none, and null skips the loop.
            if (data.ChangesOnType != null)
            {
                foreach (BaseTypeId id in data.ChangesOnType)
                {
                    WriteBaseTypeEnum(writer, id, CmisConstants.Elements.ChangesOnType);
                }
            }

            if (data.PrincipalIdAnonymous != null)
            {
                writer.WriteElementString(CmisConstants.PrefixCore, CmisConstants.Elements.PrincipalAnonymous, CmisConstants.CmisCoreNamespace, data.PrincipalIdAnonymous);
            }

            if (data.PrincipalIdAnyone != null)
            {
                writer.WriteElementString(CmisConstants.PrefixCore, CmisConstants.Elements.PrincipalAnyone, CmisConstants.CmisCoreNamespace, data.PrincipalIdAnyone);
            }

            // Response-level extensions end the repositoryInfo content. The first end call closes
            // repositoryInfo and the second closes the response element.
            WriteAny(writer, data.Extensions);
            writer.WriteEndElement();

            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes a getTypeChildren request. The repository id is always written; the type id,
        /// includePropertyDefinitions, maxItems and skipCount appear only when set; extensions come
        /// last. A null TypeId simply omits the typeId element.
        /// </summary>
        protected virtual void WriteGetTypeChildren(XmlWriter writer, GetTypeChildrenRequest data)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            writer.WriteStartElement(CmisConstants.PrefixMess, CmisConstants.Elements.GetTypeChildren, CmisConstants.CmisMessageNamespace);
            writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.RepositoryId, CmisConstants.CmisMessageNamespace, data.RepositoryId);

            if (data.TypeId != null)
            {
                writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.TypeId, CmisConstants.CmisMessageNamespace, data.TypeId);
            }

            if (data.IncludePropertyDefinitions.HasValue)
            {
                writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.IncludePropertyDefinitions, CmisConstants.CmisMessageNamespace, XmlConvert.ToString(data.IncludePropertyDefinitions.Value));
            }

            // Integers are formatted with the invariant culture so the text does not depend on the
            // thread's culture. A MaxItems of 100 becomes "100", and a SkipCount of 0 is still
            // written as "0" because only a missing value omits the element.
            if (data.MaxItems.HasValue)
            {
                writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.MaxItems, CmisConstants.CmisMessageNamespace, data.MaxItems.Value.ToString(CultureInfo.InvariantCulture));
            }

            if (data.SkipCount.HasValue)
            {
                writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.SkipCount, CmisConstants.CmisMessageNamespace, data.SkipCount.Value.ToString(CultureInfo.InvariantCulture));
            }

            WriteExtension(writer, data.Extensions, CmisConstants.PrefixMess, CmisConstants.CmisMessageNamespace, true);
                         
            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes a getTypeChildrenResponse: a types wrapper containing each definition written by
        /// WriteType, then hasMoreItems, an optional numItems and extensions. The definitions come
        /// from enumerating the response directly. The paging values are read by casting it to
        /// TypeDefinitionCollection, so the response passed in must be of that type.
        /// </summary>
        protected virtual void WriteGetTypeChildrenResponse(XmlWriter writer, GetTypeChildrenResponse data)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            writer.WriteStartElement(CmisConstants.PrefixMess, CmisConstants.Elements.GetTypeChildrenResponse, CmisConstants.CmisMessageNamespace);

            writer.WriteStartElement(CmisConstants.PrefixMess, CmisConstants.Elements.Types, CmisConstants.CmisMessageNamespace);
            // Definitions are written in the response's enumeration order, each through WriteType
            // with the shared prefix and namespace.
            foreach (ITypeDefinition type in data)
            {
                WriteType(writer, type, CmisConstants.Elements.Types, CmisConstants.PrefixMess, CmisConstants.CmisMessageNamespace);
            }
            // hasMoreItems is always present, while numItems is written only when it has a value;
            // for example, a value of 42 gives "42".
            writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.HasMoreItems, CmisConstants.CmisMessageNamespace, XmlConvert.ToString(((TypeDefinitionCollection)data).HasMoreItems));

            if (((TypeDefinitionCollection)data).NumItems != null)
            {
                writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.NumItems, CmisConstants.CmisMessageNamespace, ((TypeDefinitionCollection)data).NumItems.Value.ToString(CultureInfo.InvariantCulture));
            }
            WriteAny(writer, data.Extensions);
            writer.WriteEndElement();

            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes a getTypeDefinition request; the repository id and the type id are both written
        /// unconditionally, followed by extensions.
        /// </summary>
        protected virtual void WriteGetTypeDefinition(XmlWriter writer, GetTypeDefinitionRequest data)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            writer.WriteStartElement(CmisConstants.PrefixMess, CmisConstants.Elements.GetTypeDefinition, CmisConstants.CmisMessageNamespace);
            writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.RepositoryId, CmisConstants.CmisMessageNamespace, data.RepositoryId);
            writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.TypeId, CmisConstants.CmisMessageNamespace, data.TypeId); 
            WriteExtension(writer, data.Extensions, CmisConstants.PrefixMess, CmisConstants.CmisMessageNamespace, true);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes a getTypeDefinitionResponse that wraps a single type element; WriteType produces
        /// the definition's content.
        /// </summary>
        protected virtual void WriteGetTypeDefinitionResponse(XmlWriter writer, GetTypeDefinitionResponse data)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            writer.WriteStartElement(CmisConstants.PrefixMess, CmisConstants.Elements.GetTypeDefinitionResponse, CmisConstants.CmisMessageNamespace);
            WriteType(writer, data.TypeDefinition, CmisConstants.Elements.Type, CmisConstants.PrefixMess, CmisConstants.CmisMessageNamespace);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes a getTypeDescendants request, shaped like the type-children request but with
        /// depth in place of paging. The type id, depth and includePropertyDefinitions are each
        /// omitted when unset. Depth uses invariant formatting, so -1 becomes "-1".
        /// </summary>
        protected virtual void WriteGetTypeDescendants(XmlWriter writer, GetTypeDescendantsRequest data)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            writer.WriteStartElement(CmisConstants.PrefixMess, CmisConstants.Elements.GetTypeDescendants, CmisConstants.CmisMessageNamespace);
            writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.RepositoryId, CmisConstants.CmisMessageNamespace, data.RepositoryId);

            if (data.TypeId != null)
            {
                writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.TypeId, CmisConstants.CmisMessageNamespace, data.TypeId);
            }

            if (data.Depth.HasValue)
            {
                writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.Depth, CmisConstants.CmisMessageNamespace,data.Depth.Value.ToString(CultureInfo.InvariantCulture));
            }

            if (data.IncludePropertyDefinitions.HasValue)
            {
                writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.IncludePropertyDefinitions, CmisConstants.CmisMessageNamespace, XmlConvert.ToString(data.IncludePropertyDefinitions.Value));
            }

            WriteExtension(writer, data.Extensions, CmisConstants.PrefixMess, CmisConstants.CmisMessageNamespace, true);
                         

            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes a getTypeDescendantsResponse. When the response yields at least one container,
        /// each top-level container becomes a types element through the recursive writer. An empty
        /// response produces only the empty wrapper element.
        /// </summary>
        protected virtual void WriteGetTypeDescendantsResponse(XmlWriter writer, GetTypeDescendantsResponse data)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            writer.WriteStartElement(CmisConstants.PrefixMess, CmisConstants.Elements.GetTypeDescendantsResponse, CmisConstants.CmisMessageNamespace);
            if (data.Any())
            {
                 WriteGetTypeContainer(writer, data, CmisConstants.Elements.Types);
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes each container of a sequence under the same element name. This serves both as the
        /// entry point for top-level types and as the step that emits a node's Children as children
        /// elements.
        /// </summary>
        protected virtual void WriteGetTypeContainer(XmlWriter writer, IEnumerable<ITypeDefinitionContainer> data, string localName)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            foreach (ITypeDefinitionContainer container in data)
            {
                WriteGetTypeContainer(writer, container, localName);
            }
        }

        /// <summary>
        /// Writes one container as a localName element holding its type under a type element, then
        /// its children recursively, then its extensions. For example, root A with children B and
        /// C, where B has child D, gives types(type A, children(type B, children(type D)),
        /// children(type C)). Recursion depth grows with tree depth.
        /// </summary>
        protected virtual void WriteGetTypeContainer(XmlWriter writer, ITypeDefinitionContainer data, string localName)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            writer.WriteStartElement(CmisConstants.PrefixMess, localName, CmisConstants.CmisMessageNamespace);
            WriteType(writer, data.TypeDefinition, CmisConstants.Elements.Type, CmisConstants.PrefixMess, CmisConstants.CmisMessageNamespace);
            // A null Children collection ends the recursion at this node, and an empty collection
            // also writes no children elements.
            if (data.Children != null)
            {
                WriteGetTypeContainer(writer, data.Children, CmisConstants.Elements.Children);
            }
            // Extensions follow the children, so in the output they come after the whole nested
            // subtree of this node.
            WriteAny(writer, data.Extensions);
            writer.WriteEndElement();
        }
    }
}
