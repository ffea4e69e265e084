/*
 * One page of objects, with a more-items flag and an optional total count.
 */
using System.Collections.Generic;

namespace Solmeren.Cmis.Abstractions
{
    public interface IObjectCollection : IList<IObjectInfo>
    {
        bool HasMoreItems { get; }
        long? NumItems { get; }
    }
}
