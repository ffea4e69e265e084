/*
 * The common description of an object type: its names, base and parent type, behaviour flags and
 * property definitions. ContainsDefinition and the indexer both look up a property definition by
 * its property id.
 */
using System.Collections.Generic;

namespace Solmeren.Cmis.Abstractions
{
    public interface ITypeDefinition : IExtensionData
    {
        string Id { get; }
        string LocalName { get; }
        string LocalNamespace { get; }
        string DisplayName { get; }
        string QueryName { get; }
        string Description { get; }
        BaseTypeId BaseTypeId { get; }
        string ParentTypeId { get; }
        bool IsCreatable { get; }
        bool IsFileable { get; }
        bool IsQueryable { get; }
        bool IsControllablePolicy { get; }
        bool IsControllableAcl { get; }
        bool IsFulltextIndexed { get; }
        bool IsIncludedInSupertypeQuery { get; }
        ICollection<IPropertyDefinition> PropertyDefinitions { get; }
        bool ContainsDefinition(string propertyId);
        /// <summary>
        /// Check ContainsDefinition first, because the result for an unknown id depends on the
        /// implementation.
        /// </summary>
        IPropertyDefinition this[string propertyId] { get; }
    }
}
