/*
 * Marker for folder types; adds nothing beyond ITypeDefinition.
 */
namespace Solmeren.Cmis.Abstractions
{
    public interface IFolderTypeDefinition : ITypeDefinition
    {
    }
}
