/*
 * The default values of a property definition, held as a collection so multi-valued properties
 * fit.
 */
using System.Collections.Generic;

namespace Solmeren.Cmis.Abstractions
{
    public interface IDefaultValue<T> : ICollection<T>, IExtensionData
    {
    }
}
