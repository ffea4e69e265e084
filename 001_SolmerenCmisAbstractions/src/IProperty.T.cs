/*
 * Typed view of a property: its first value and all of its values as T.
 */
using System.Collections.Generic;

namespace Solmeren.Cmis.Abstractions
{
    public interface IProperty<T> : IProperty
    {
        T FirstValue { get; }
        ICollection<T> Values { get; }
    }
}
