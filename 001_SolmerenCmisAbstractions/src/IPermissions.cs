/*
 * A collection of permission names, plus extension data.
 */
using System.Collections.Generic;

namespace Solmeren.Cmis.Abstractions
{
    public interface IPermissions : ICollection<string>, IExtensionData
    {
    }
}
