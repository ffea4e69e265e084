/*
 * A tree node for descendant and folder-tree results, which nests child containers recursively.
 */
using System.Collections.Generic;

namespace Solmeren.Cmis.Abstractions
{
    public interface IObjectInFolderContainer : IObjectInFolder
    {
        ICollection<IObjectInFolderContainer> Children { get; }
    }
}
