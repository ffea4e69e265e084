/*
 * Integer property definition with optional minimum and maximum bounds on int values.
 */
namespace Solmeren.Cmis.Abstractions
{
    public interface IPropertyIntegerDefinition : IPropertyDefinition<int>
    {
        int? MinValue { get; }
        int? MaxValue { get; }
    }
}
