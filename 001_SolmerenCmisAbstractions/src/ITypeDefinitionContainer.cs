/*
 * A tree node from GetTypeDescendants that holds a type definition and its child containers.
 */
using System.Collections.Generic;

namespace Solmeren.Cmis.Abstractions
{
    public interface ITypeDefinitionContainer : IExtensionData
    {
        ITypeDefinition TypeDefinition { get; }
        ICollection<ITypeDefinitionContainer> Children { get; }
    }
}
