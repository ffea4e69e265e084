/*
 * Untyped view of a property: its identifiers, its type, and its values as an object or as
 * strings. This lets callers handle a property without knowing T, and IProperty<T> adds typed
 * access.
 */
using System.Collections.Generic;

namespace Solmeren.Cmis.Abstractions
{
    public interface IProperty : IExtensionData
    {
        string Id { get; }
        string LocalName { get; }
        string DisplayName { get; }
        string QueryName { get; }
        PropertyType PropertyType { get; }
        bool IsMultiValued { get; }
        IPropertyDefinition PropertyDefinition { get; }
        object ValueObject { get; }
        string FirstValueAsString { get; }
        ICollection<string> ValuesAsString { get; }
    }
}
