/*
 * One page of folder entries, with a more-items flag and an optional total count.
 */
using System.Collections.Generic;

namespace Solmeren.Cmis.Abstractions
{
    public interface IObjectInFolderCollection : IList<IObjectInFolder>
    {
        bool HasMoreItems { get; }
        long? NumItems { get; }
    }
}
