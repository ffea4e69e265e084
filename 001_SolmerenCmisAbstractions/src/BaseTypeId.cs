/*
 * Names the base kinds that type definitions, object infos and change-log settings refer to.
 */
namespace Solmeren.Cmis.Abstractions
{
    public enum BaseTypeId
    {
        CmisDocument,
        CmisFolder,
        CmisRelationship,
        CmisPolicy,
        CmisItem,
        CmisSecondary
    }
}
