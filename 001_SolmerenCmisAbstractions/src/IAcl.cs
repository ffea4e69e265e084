/*
 * A collection of access control entries, with an optional flag for whether the list is exact.
 */
using System.Collections.Generic;

namespace Solmeren.Cmis.Abstractions
{
    public interface IAcl : IExtensionData
    {
        ICollection<IAce> Aces { get; }
        bool? IsExact { get; }
    }
}
