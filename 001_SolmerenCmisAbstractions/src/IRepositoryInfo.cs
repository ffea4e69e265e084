/*
 * Describes one repository, as returned by GetRepositories and GetRepositoryInfo. It holds
 * identity and vendor details, the root folder id, capabilities and ACL capabilities, the latest
 * change log token to pass to GetContentChanges, and the base types that the change log covers.
 */
using System.Collections.Generic;

namespace Solmeren.Cmis.Abstractions
{
    public interface IRepositoryInfo : IExtensionData
    {
        string Id { get; }
        string Name { get; }
        string Description { get; }
        string VendorName { get; }
        string ProductName { get; }
        string ProductVersion { get; }
        string RootFolderId { get; }
        IRepositoryCapabilities Capabilities { get; }
        IAclCapabilities AclCapabilities { get; }
        string LatestChangeLogToken { get; }
        string CmisVersionSupported { get; }
        string ThinClientUri { get; }
        bool? ChangesIncomplete { get; }
        string PrincipalIdAnonymous { get; }
        string PrincipalIdAnyone { get; }
        ICollection<BaseTypeId> ChangesOnType { get; }
    }
}
