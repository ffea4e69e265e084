/*
 * Boolean property definition; adds nothing beyond the generic definition.
 */
namespace Solmeren.Cmis.Abstractions
{
    public interface IPropertyBooleanDefinition : IPropertyDefinition<bool>
    {
    }
}
