/*
 * Type definition whose constructor presets the base type to folder.
 */
namespace Solmeren.Cmis.Abstractions {
    public class FolderTypeDefinition : TypeDefinitionBase, IFolderTypeDefinition {
        public FolderTypeDefinition() {
            BaseTypeId = Abstractions.BaseTypeId.CmisFolder;
        }
    }
}
