/*
 * Type id string for the item base type, matched by ObjectInfo.BaseTypeId.
 */
namespace Solmeren.Cmis.Constants {
    public static class CmisItemTypes {
        public static readonly string Base = "cmis:item";
    }
}
