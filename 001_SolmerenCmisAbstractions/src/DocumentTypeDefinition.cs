/*
 * Type definition for documents: the constructor fixes the base type to document and adds
 * versioning and content-stream settings.
 */
namespace Solmeren.Cmis.Abstractions {
    public class DocumentTypeDefinition : TypeDefinitionBase, IDocumentTypeDefinition {
        public DocumentTypeDefinition() {
            BaseTypeId = Abstractions.BaseTypeId.CmisDocument;
        }
        
        public bool IsVersionable { get; set; }
        public ContentStreamAllowed ContentStreamAllowed { get; set; }
    }
}
