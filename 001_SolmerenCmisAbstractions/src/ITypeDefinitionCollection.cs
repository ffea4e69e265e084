/*
 * One page of type definitions, with a more-items flag and an optional total count.
 */
using System.Collections.Generic;

namespace Solmeren.Cmis.Abstractions
{
    public interface ITypeDefinitionCollection : IList<ITypeDefinition>
    {
        bool HasMoreItems { get; }
        long? NumItems { get; }
    }
}
