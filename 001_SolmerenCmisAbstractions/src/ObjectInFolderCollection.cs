using System.Collections.ObjectModel;

namespace Solmeren.Cmis.Abstractions {
    public class ObjectInFolderCollection : Collection<IObjectInFolder>, IObjectInFolderCollection   {
        public bool HasMoreItems { get; set; }
        public long? NumItems { get; set; }
    }
}
