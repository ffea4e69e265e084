/*
 * Flags for which type attributes a caller may set when creating a type. There is one flag for
 * each of thirteen ITypeDefinition attributes; the base type, the parent type and the property
 * definitions have no flag.
 */
namespace Solmeren.Cmis.Abstractions
{
    public interface ICapabilityNewTypeSettableAttributes
    {
        bool IsIdSettable { get; }
        bool IsLocalNameSettable { get; }
        bool IsLocalNamespaceSettable { get; }
        bool IsDisplayNameSettable { get; }
        bool IsQueryNameSettable { get; }
        bool IsDescriptionSettable { get; }
        bool IsCreatableSettable { get; }
        bool IsFileableSettable { get; }
        bool IsQueryableSettable { get; }
        bool IsFulltextIndexedSettable { get; }
        bool IsIncludedInSupertypeQuerySettable { get; }
        bool IsControllablePolicySettable { get; }
        bool IsControllableAclSettable { get; }
    }
}
