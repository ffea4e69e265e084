/*
 * A relationship type that lists which type ids may act as its source and its target.
 */
using System.Collections.Generic;

namespace Solmeren.Cmis.Abstractions
{
    public interface IRelationshipTypeDefinition : ITypeDefinition
    {
        ICollection<string> AllowedSourceTypeIds { get; }
        ICollection<string> AllowedTargetTypeIds { get; }
    }
}
