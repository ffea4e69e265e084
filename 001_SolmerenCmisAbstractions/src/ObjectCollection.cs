/*
 * List of object infos with paging state: a more-items flag and an optional total.
 */
using System.Collections.ObjectModel;

namespace Solmeren.Cmis.Abstractions {
    public class ObjectCollection : Collection<IObjectInfo>, IObjectCollection {
        public bool HasMoreItems { get; set; }
        public long? NumItems { get; set; }
    }
}
