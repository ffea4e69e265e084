/*
 * A named choice of values that can contain further choices, forming a tree.
 */
using System.Collections.Generic;

namespace Solmeren.Cmis.Abstractions
{
    public interface IPropertyChoice<T>
    {
        string DisplayName { get; }
        ICollection<T> Value { get; }
        ICollection<IPropertyChoice<T>> Choices { get; }
    }
}
