/*
 * A document type that adds versionability and whether content streams are allowed.
 */
namespace Solmeren.Cmis.Abstractions
{
    public interface IDocumentTypeDefinition : ITypeDefinition
    {
        bool IsVersionable { get; }
        ContentStreamAllowed ContentStreamAllowed { get; }
    }
}
