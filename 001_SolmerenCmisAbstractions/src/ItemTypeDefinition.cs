/*
 * Type definition whose constructor presets the base type to item.
 */
namespace Solmeren.Cmis.Abstractions {
    public class ItemTypeDefinition : TypeDefinitionBase, IItemTypeDefinition {
        public ItemTypeDefinition() {
            BaseTypeId = Abstractions.BaseTypeId.CmisItem;
        }
    }
}
