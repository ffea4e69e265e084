/*
 * Input to BulkUpdateProperties: the objects with their change tokens, the properties to set, and
 * the secondary type ids to add or remove.
 */
using System.Collections.Generic;

namespace Solmeren.Cmis.Abstractions
{
    public interface IBulkUpdate : IExtensionData
    {
        ICollection<IObjectIdChangeToken> ObjectIdAndChangeToken { get; }
        IPropertyDictionary Properties { get; }
        ICollection<string> AddSecondaryTypeIds { get; }
        ICollection<string> RemoveSecondaryTypeIds { get; }
    }
}
