/*
 * Marker for item types; adds nothing beyond ITypeDefinition.
 */
namespace Solmeren.Cmis.Abstractions
{
    public interface IItemTypeDefinition : ITypeDefinition
    {
    }
}
