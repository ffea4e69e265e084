/*
 * Thirteen flags, one per type attribute, each telling whether that attribute can be set when a
 * new type is created.
 */
namespace Solmeren.Cmis.Abstractions {
    /// <summary>
    /// These are plain auto-properties with no checks, so any mix of flags is accepted, and each
    /// flag is false until it is set.
    /// </summary>
    public class CapabilityNewTypeSettableAttributes : ICapabilityNewTypeSettableAttributes {
        public bool IsIdSettable { get; set; }
        public bool IsLocalNameSettable { get; set; }
        public bool IsLocalNamespaceSettable { get; set; }
        public bool IsDisplayNameSettable { get; set; }
        public bool IsQueryNameSettable { get; set; }
        public bool IsDescriptionSettable { get; set; }
        public bool IsCreatableSettable { get; set; }
        public bool IsFileableSettable { get; set; }
        public bool IsQueryableSettable { get; set; }
        public bool IsFulltextIndexedSettable { get; set; }
        public bool IsIncludedInSupertypeQuerySettable { get; set; }
        public bool IsControllablePolicySettable { get; set; }
        public bool IsControllableAclSettable { get; set; }
    }
}
