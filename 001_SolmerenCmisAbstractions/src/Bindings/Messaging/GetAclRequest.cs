using Solmeren.Cmis.Abstractions.Bindings.Internals;
using System;
using System.Collections.Generic;

namespace Solmeren.Cmis.Abstractions.Bindings.Messaging
{
    /// <summary>
    /// Create the request message for the get acls call.
    /// </summary>
    public class GetAclRequest: RequestMessageExtension
    {
                /// <summary>
        /// 
        /// </summary>
        /// <param name="repositoryId"></param>
        /// <param name="objectId"></param>
        public GetAclRequest(RepositoryId repositoryId, ObjectId objectId, IDictionary<string, object> extension = null) : base(repositoryId, extension)
        {
            // Null is rejected here; an empty id cannot get this far, because constructing an
            // ObjectId already refuses empty strings.
            this.ObjectId = objectId ?? throw new ArgumentNullException(nameof(objectId));
        }

        public GetAclRequest(RepositoryId repositoryId, ObjectId objectId, bool? onlyBasicPermissions, IDictionary<string, object> extension = null) : this(repositoryId, objectId, extension)
        {
            // Null means the caller left the choice to the repository; false is sent as an
            // explicit value.
            this.OnlyBasicPermissions = onlyBasicPermissions;
        }
  
        /// <summary>
        /// Gets or sets the object identifier.
        /// </summary>
        /// <value>
        /// The object identifier.
        /// </value>
        /// <a href='http://docs.oasis-open.org/cmis/CMIS/v1.0/os/cmis-spec-v1.0.html#_Toc243905487'>2.1.14.1 Input</a>
        public ObjectId ObjectId { get; set; }

        /// <summary>
        /// Gets or sets the state whether only basic permissions are requested.
        /// </summary>
        /// <value>
        /// The only basic permissions flag.
        /// </value>
        /// <a href='http://docs.oasis-open.org/cmis/CMIS/v1.0/os/cmis-spec-v1.0.html#_Toc243905487'>2.1.14.1 Input</a>
        public bool? OnlyBasicPermissions { get; set; }
    }
}
