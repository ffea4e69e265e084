using System.Collections.Generic;

namespace Solmeren.Cmis.Abstractions {
    /// <summary>
    /// AclCapabilities are value objects representing capabilities information about the Access Control List(ACL)
    /// </summary>
    public class AclCapabilities : IAclCapabilities {
        /// <summary>
        /// Gets or sets the system supported granular repository permissions
        /// </summary>
        public SupportedPermissions SupportedPermissions { get; set; }

        /// <summary>
        /// Gets or sets the resultant ACE propagation
        /// </summary>
        public AclPropagation AclPropagation { get; set; }

        /// <summary>
        /// Gets or sets the possible permissions of the Repository
        /// </summary>
        public ICollection<IPermissionDefinition> Permissions { get; set; }

        /// <summary>
        /// Gets or sets the mapping definition of possible permissions to operations.
        /// </summary>
        public IDictionary<AllowableActionsKey, IPermissions> PermissionMapping { get; set; }
    }
}
