/*
 * Describes a repository's ACL model: its supported permissions, how changes propagate, its
 * permission definitions, and a mapping from each allowable action key to permissions.
 */
using System.Collections.Generic;

namespace Solmeren.Cmis.Abstractions
{
    public interface IAclCapabilities
    {
        SupportedPermissions SupportedPermissions { get; }
        AclPropagation AclPropagation { get; }
        ICollection<IPermissionDefinition> Permissions { get; }
        IDictionary<AllowableActionsKey, IPermissions> PermissionMapping { get; }
    }
}
