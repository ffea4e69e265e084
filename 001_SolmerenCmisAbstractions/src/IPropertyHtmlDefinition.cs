/*
 * HTML property definition whose values are strings; adds nothing else.
 */
namespace Solmeren.Cmis.Abstractions
{
    public interface IPropertyHtmlDefinition : IPropertyDefinition<string>
    {
    }
}
