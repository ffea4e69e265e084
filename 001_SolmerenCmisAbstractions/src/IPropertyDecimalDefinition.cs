/*
 * Decimal property definition with a precision and optional lower and upper bounds.
 */
namespace Solmeren.Cmis.Abstractions
{
    public interface IPropertyDecimalDefinition : IPropertyDefinition<decimal>
    {
        DecimalPrecision Precision { get; }
        decimal? MinValue { get; }
        decimal? MaxValue { get; }
    }
}
