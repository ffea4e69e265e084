/*
 * Everything a repository reports about its optional features, as enums and flags. Callers can
 * check these before using the matching service calls, for example IsGetDescendantsSupported
 * before calling GetDescendants.
 */
namespace Solmeren.Cmis.Abstractions
{
    public interface IRepositoryCapabilities : IExtensionData
    {
        CapabilityContentStreamUpdates ContentStreamUpdatesCapability { get; }
        CapabilityChanges ChangesCapability { get; }
        CapabilityRendition RenditionsCapability { get; }
        bool IsGetDescendantsSupported { get; }
        bool IsGetFolderTreeSupported { get; }
        bool IsMultifilingSupported { get; }
        bool IsUnfilingSupported { get; }
        bool IsVersionSpecificFilingSupported { get; }
        bool IsPwcSearchableSupported { get; }
        bool IsPwcUpdatableSupported { get; }
        bool IsAllVersionsSearchableSupported { get; }
        CapabilityQuery QueryCapability { get; }
        CapabilityJoin JoinCapability { get; }
        /// <summary>
        /// This is the only nullable capability here, so a repository may leave its ACL capability
        /// unreported.
        /// </summary>
        CapabilityAcl? AclCapability { get; }
        CapabilityOrderBy OrderByCapability { get; }
        ICapabilityNewTypeSettableAttributes NewTypeSettableAttributesCapability { get; }
        ICapabilityCreatablePropertyTypes CreatablePropertyTypesCapability { get; }
    }
}
