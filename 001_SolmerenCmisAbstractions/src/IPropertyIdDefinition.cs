/*
 * Id property definition whose values are strings; adds nothing else.
 */
namespace Solmeren.Cmis.Abstractions
{
    public interface IPropertyIdDefinition : IPropertyDefinition<string>
    {
    }
}
