/*
 * Typed property definition that adds default values and a tree of allowed choices of T.
 */
using System.Collections.Generic;

namespace Solmeren.Cmis.Abstractions
{
    public interface IPropertyDefinition<T> : IPropertyDefinition
    {
        IDefaultValue<T> DefaultValue { get; }
        ICollection<IPropertyChoice<T>> Choices { get; }
    }
}
