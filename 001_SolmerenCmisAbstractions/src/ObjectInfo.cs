/*
 * A mutable holder for one repository object: its properties, allowable actions, relationships,
 * policy ids, renditions, ACL, change event and extension data. Every constructor except the empty
 * one ends in SetProperties, which appends the given sequences into collections created with the
 * instance. Those collections are exposed get-only, so callers change them in place. Id and
 * BaseTypeId are not stored; they are read from the property dictionary on each access.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using Solmeren.Cmis.Constants;
using Solmeren.Cmis.Abstractions;

namespace Solmeren.Cmis.Abstractions {
    public class ObjectInfo : IObjectInfo {
        /// <summary>
        /// These collections are created once per instance and never replaced; the constructors
        /// only append to them.
        /// </summary>
        private readonly IPropertyDictionary _properties = new PropertyDictionary();
        private readonly IAllowableActions _allowableActions = new AllowableActions();
        private readonly ICollection<IObjectInfo> _relationships = new System.Collections.ObjectModel.Collection<IObjectInfo>();
        private readonly ICollection<string> _policyIds = new System.Collections.ObjectModel.Collection<string>();
        private readonly ICollection<IRendition> _renditions = new System.Collections.ObjectModel.Collection<IRendition>();
        private IDictionary<string, object> extension = new Dictionary<string, object>();

        public ObjectInfo() { }

        /// <summary>
        /// Only properties are filled. Every other argument is null, which SetProperties turns into
        /// empty collections, a null Acl and an empty extension dictionary.
        /// </summary>
        public ObjectInfo(IEnumerable<IProperty> properties) : this(properties, null, null, null, null, null, null, null) { }

        public ObjectInfo(IObjectInfo objectInfo) {
            if (objectInfo == null) {
                throw new ArgumentNullException("objectInfo");
            }
            // Copies into this instance's own collections. The property, relationship and
            // rendition objects, the Acl and the change event are shared, not cloned. A null
            // Properties dictionary is accepted.
            SetProperties(
                objectInfo.Properties?.Values,
                objectInfo.Relationships,
                objectInfo.AllowableActions,
                objectInfo.Acl,
                objectInfo.IsExactAcl,
                objectInfo.PolicyIds,
                objectInfo.Renditions,
                objectInfo.Extensions
            );
            // ChangeEventInfo is not handled by SetProperties, so the copy constructor assigns it
            // separately.
            ChangeEventInfo = objectInfo.ChangeEventInfo;
        }

        public ObjectInfo(IEnumerable<IProperty> properties, IEnumerable<IObjectInfo> relationships,
            IAllowableActions allowableActions,
            IAcl acl, bool? isExactAcl, IEnumerable<string> policyIds, IEnumerable<IRendition> renditions,
            IDictionary<string, object> extension) {
            SetProperties(properties, relationships, allowableActions, acl, isExactAcl, policyIds, renditions, extension);
        }

        /// <summary>
        /// This appends rather than replaces. It is only called from constructors, where the
        /// collections start empty, and null sequences add nothing.
        /// </summary>
        private void SetProperties(IEnumerable<IProperty> properties, IEnumerable<IObjectInfo> relationships, IAllowableActions allowableActions,
            IAcl acl, bool? isExactAcl, IEnumerable<string> policyIds, IEnumerable<IRendition> renditions,
            IDictionary<string, object> extension) {

            _properties.AddRange(properties);
            _relationships.AddRange(relationships);
            // The target is an AllowableActions hash set, so repeated action names collapse into
            // one entry.
            _allowableActions.AddRange(allowableActions);
            _policyIds.AddRange(policyIds);
            _renditions.AddRange(renditions);

            // The Acl is stored as given, not copied, so changes made to the caller's Acl show
            // through this object.
            Acl = acl;
            IsExactAcl = isExactAcl;
            Extensions = extension;
        }

        public string Id {
            // Reads the first value of the object-id property as a string, and gives null when
            // that property is absent.
            get { return _properties.ContainsKey(CmisProperties.ObjectId) ? _properties[CmisProperties.ObjectId].FirstValueAsString : null; }
        }
        /// <summary>
        /// Maps the base-type id string to the enum by exact, case-sensitive comparison. For
        /// example, "cmis:folder" gives CmisFolder, while "CMIS:FOLDER" or an unknown id matches no
        /// branch and yields null, as does a missing property.
        /// </summary>
        public BaseTypeId? BaseTypeId {
            get {
                BaseTypeId? baseType = null;
                if (_properties.ContainsKey(CmisProperties.BaseTypeId)) {
                    var baseTypeIdString = _properties[CmisProperties.BaseTypeId].FirstValueAsString;
                    if (string.Equals(baseTypeIdString, CmisDocumentTypes.Base, StringComparison.Ordinal)) {
                        baseType = Solmeren.Cmis.Abstractions.BaseTypeId.CmisDocument;
                    } else if (string.Equals(baseTypeIdString, CmisFolderTypes.Base, StringComparison.Ordinal)) {
                        baseType = Solmeren.Cmis.Abstractions.BaseTypeId.CmisFolder;
                    } else if (string.Equals(baseTypeIdString, CmisPolicyTypes.Base, StringComparison.Ordinal)) {
                        baseType = Solmeren.Cmis.Abstractions.BaseTypeId.CmisPolicy;
                    } else if (string.Equals(baseTypeIdString, CmisRelationshipTypes.Base, StringComparison.Ordinal)) {
                        baseType = Solmeren.Cmis.Abstractions.BaseTypeId.CmisRelationship;
                    } else if (string.Equals(baseTypeIdString, CmisItemTypes.Base, StringComparison.Ordinal)) {
                        baseType = Solmeren.Cmis.Abstractions.BaseTypeId.CmisItem;
                    } else if (string.Equals(baseTypeIdString, CmisSecondaryTypes.Base, StringComparison.Ordinal)) {
                        baseType = Solmeren.Cmis.Abstractions.BaseTypeId.CmisSecondary;
                    }
                }
                return baseType;
            }
        }
        public IPropertyDictionary Properties {
            get { return _properties; }
        }
        public IAllowableActions AllowableActions {
            get { return _allowableActions; }
        }
        public ICollection<IObjectInfo> Relationships {
            get { return _relationships; }
        }
        public IChangeEvent ChangeEventInfo { get; set; }
        public IAcl Acl { get; set; }
        public bool? IsExactAcl { get; set; }
        public ICollection<string> PolicyIds {
            get { return _policyIds; }
        }
        public ICollection<IRendition> Renditions {
            get { return _renditions; }
        }
        /// <summary>
        /// Gets or sets the extension data.
        /// </summary>
        /// <value>The extension data.</value>
        public IDictionary<string, object> Extensions {
            get { return extension; }
            set {
                extension = new Dictionary<string, object>();
                extension.AddRange(value);
            }
        }
    }
}
