/*
 * String property definition with an optional maximum length.
 */
namespace Solmeren.Cmis.Abstractions
{
    public interface IPropertyStringDefinition : IPropertyDefinition<string>
    {
        long? MaxLength { get; }
    }
}
