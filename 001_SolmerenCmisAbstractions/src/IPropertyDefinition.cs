/*
 * Untyped description of a property: its names, type, cardinality and updatability, plus flags for
 * inherited, required, queryable, orderable and open choice. The typed subinterfaces add defaults,
 * choices and type-specific limits.
 */
namespace Solmeren.Cmis.Abstractions
{
    public interface IPropertyDefinition : IExtensionData
    {
        string Id { get; }
        string LocalName { get; }
        string LocalNamespace { get; }
        string DisplayName { get; }
        string QueryName { get; }
        string Description { get; }
        PropertyType PropertyType { get; }
        Cardinality Cardinality { get; }
        Updatability Updatability { get; }
        bool IsInherited { get; }
        bool IsRequired { get; }
        bool IsQueryable { get; }
        bool IsOrderable { get; }
        bool IsOpenChoice { get; }
    }
}
