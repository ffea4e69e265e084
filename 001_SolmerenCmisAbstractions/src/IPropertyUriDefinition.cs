/*
 * URI property definition whose values are plain strings.
 */
namespace Solmeren.Cmis.Abstractions
{
    public interface IPropertyUriDefinition : IPropertyDefinition<string>
    {
    }
}
