/*
 * Marker for policy types; adds nothing beyond ITypeDefinition.
 */
namespace Solmeren.Cmis.Abstractions
{
    public interface IPolicyTypeDefinition : ITypeDefinition
    {
    }
}
