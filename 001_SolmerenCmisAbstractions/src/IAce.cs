/*
 * One access control entry: a principal, its permission names, and whether the entry is direct.
 */
using System.Collections.Generic;

namespace Solmeren.Cmis.Abstractions
{
    public interface IAce : IExtensionData
    {
        IPrincipal Principal { get; }
        ICollection<string> Permissions { get; }
        bool IsDirect { get; }
    }
}
