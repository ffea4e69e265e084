/*
 * The set of action names allowed on an object, plus extension data.
 */
using System.Collections.Generic;

namespace Solmeren.Cmis.Abstractions
{
    public interface IAllowableActions : ISet<string>, IExtensionData
    {
    }
}
