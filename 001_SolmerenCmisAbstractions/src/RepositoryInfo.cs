using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Solmeren.Cmis.Abstractions
{     
    /// <summary>
    /// Helper class to represent repository information.
    /// </summary>
    public class RepositoryInfo : IRepositoryInfo
    {
        #region IRepositoryInfo Members

        /// <summary>
        /// Initializes a new instance of the <see cref="RepositoryInfo"/> class.
        /// </summary>
        public RepositoryInfo()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RepositoryInfo"/> class.
        /// </summary>
        /// <param name="source">The source.</param>
        public RepositoryInfo(IRepositoryInfo source)
        {
            // A null source is rejected up front, so every assignment below can read from it
            // without its own check.
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }

            #region 2.2.1.1 Basic Repository Information Properties

            // The basic fields are copied by value from the source; strings are immutable, so
            // later changes to the source's strings cannot show through here.
            Id = source.Id;
            Name = source.Name;
            Description = source.Description;
            VendorName = source.VendorName;
            ProductName = source.ProductName;
            ProductVersion = source.ProductVersion;
            RootFolderId = source.RootFolderId;

            #endregion

            #region 2.2.1.2 Repository Capabilities

            // The capability objects are shared with the source rather than copied, so changes
            // made through either instance are seen by both.
            Capabilities = source.Capabilities;
            AclCapabilities = source.AclCapabilities;

            #endregion

            #region 2.2.1.3 Repository Info

            // LatestChangeLogToken and ChangesIncomplete keep a null value when the source does
            // not report them; no default is filled in here.
            LatestChangeLogToken = source.LatestChangeLogToken;
            CmisVersionSupported = source.CmisVersionSupported;
            ThinClientUri = source.ThinClientUri;
            ChangesIncomplete = source.ChangesIncomplete;

            PrincipalIdAnonymous = source.PrincipalIdAnonymous;
            PrincipalIdAnyone = source.PrincipalIdAnyone;

            // Goes through the ChangesOnType setter, which copies the source's items into this
            // instance's own collection instead of keeping a reference to it.
            ChangesOnType = source.ChangesOnType;

            // Goes through the Extensions setter, which builds a new dictionary, so later edits to
            // the source's extensions are not seen here.
            Extensions = source.Extensions;

            #endregion
        }

        /// <summary>
        /// Unique identifier for the object.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// System or Repository specific name for the repository.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// System or Repository specific description for the repository.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Vendor name of the service.
        /// </summary>
        public string VendorName { get; set; }

        /// <summary>
        /// Name of the service software (including version) as specified by the vendor.
        /// </summary>
        public string ProductName { get; set; }

        /// <summary>
        /// Version of the service software as specified by the vendor.
        /// </summary>
        public string ProductVersion { get; set; }

        /// <summary>
        /// Unique object ID of Root Folder for this repository.
        /// </summary>
        public string RootFolderId { get; set; }

        /// <summary>
        /// Repository Capabilities
        /// </summary>
        public IRepositoryCapabilities Capabilities { get; set; }

        /// <summary>
        /// ACL Capabilities
        /// </summary>
        public IAclCapabilities AclCapabilities { get; set; }

        /// <summary>
        /// Latest changeLogToken for the repository.
        /// If the optional value changeLogToken Capability is true, this repository value MUST be present.
        /// Otherwise, this value MUST NOT be present.
        /// </summary>
        public string LatestChangeLogToken { get; set; }

        /// <summary>
        /// 1.0 or 1.1
        /// </summary>
        public string CmisVersionSupported { get; set; }

        /// <summary>
        /// Client URI referring to a Thin-Client.
        /// It is the client infrastructure's decision as to how and whether it will redirect clients wanting to access objects within a repository to a thin-client.
        /// </summary>
        public string ThinClientUri { get; set; }

        //The anonymousPrincipalId value of PrincipalIds for the repository.
        //If the optional Security Principal Capability is true, this repository value MUST be present.
        //Otherwise, this value MUST NOT be present.
        //If this value is used, it MAY not be used in any ACLs for the repository.
        //Every repository MUST support anonymous access.
        //If a repository cannot distinguish anonymous users from any other users, it can declare the value of this property as “anonymous”.
        //In this case, any permission mapping given for an ACE of “anonymous”
        public string PrincipalIdAnonymous { get; set; }

        //The anyoneprincipalId value of PrincipalIds for the repository.
        //If the optional Security Principal Capability is true, this repository value MUST be present.
        //Otherwise, this value MUST NOT be present.
        //If this value is used, it MAY not be used in any ACLs for the repository.
        //Every repository MUST support a special principal id for “everyone”, including the anonymous user.
        //If a repository cannot distinguish anonymous users from any other users, it can declare the value of this property as “anyone”.
        //In this case, any permission mapping given for an ACE of “anonymous” MUST also apply to this principal id.
#pragma warning disable CA1819
        public string PrincipalIdAnyone { get; set; }
#pragma warning restore CA1819

        /// <summary>
        /// Boolean indicator whether the changes reported by change log are complete.
        /// This optional property is used only if the changes Incomplete capability is true.
        /// Otherwise, this optional property MUST not be present.
        /// If the changesIncomplete property is not present and the Change Log Capability is enabled,
        /// it is assumed to be false (meaning changes Incomplete capability is not supported).
        /// </summary>
        public bool? ChangesIncomplete { get; set; }

        /// <summary>
        /// Id of the Object Types that can be reported by Change Log.
        /// This optional multi-value property is used only if the changes OnType Capability is discovered and is not “none”
        /// Otherwise, this optional property MUST not be present.
        /// </summary>
        public ICollection<BaseTypeId> ChangesOnType
        {
            // Always returns the same collection instance; callers may add or remove items in it
            // directly.
            get
            {
                return this.changesOnType;
            }
            set
            {
                // The existing collection is cleared and refilled rather than replaced, so a
                // reference obtained earlier from the getter stays live and shows the new items.
                this.changesOnType.Clear();
                this.changesOnType.AddRange(value);
            }
        }
        /// <summary>
        /// Readonly and created up front, so the getter never returns null even when nothing was
        /// ever assigned.
        /// </summary>
        private readonly ICollection<BaseTypeId> changesOnType = new Collection<BaseTypeId>();
        #endregion

        #region IExtensionData Members
        /// <summary>
        /// List of Extensions
        /// </summary>
        public IDictionary<string, object> Extensions
        {
            // Returns the live dictionary; entries added by callers become part of this instance.
            get
            {
                return this.extension;
            }
            set
            {
                // A fresh dictionary is made on every set, so the caller's dictionary is never
                // shared and a reference from an earlier get no longer tracks this property.
                this.extension = new Dictionary<string, object>();
                this.extension.AddRange(value);
            }
        }
        /// <summary>
        /// Starts empty so the getter never returns null before the first set.
        /// </summary>
        private IDictionary<string, object> extension = new Dictionary<string, object>();

        #endregion
    }
}
