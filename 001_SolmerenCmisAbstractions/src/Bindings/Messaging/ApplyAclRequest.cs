using Solmeren.Cmis.Abstractions.Bindings.Internals;
using System;
using System.Collections.Generic;

namespace Solmeren.Cmis.Abstractions.Bindings.Messaging
{
    /// <summary>
    /// Create the request message for the apply acl call.
    /// </summary>
    public class ApplyAclRequest : RequestMessageExtension
    {
        /// <summary>
        /// 
        /// </summary>
        /// <param name="repositoryId"></param>
        /// <param name="objectId"></param>
        public ApplyAclRequest(RepositoryId repositoryId, ObjectId objectId, IDictionary<string, object> extension = null) : base(repositoryId, extension)
        {
            // Only the object id is required here; checking the repository id and extensions is
            // left to the base constructor.
            this.ObjectId = objectId ?? throw new ArgumentNullException(nameof(objectId));
        }

        /// <summary>
        /// The ACE lists and the propagation value may be null, meaning "not given"; this
        /// constructor does not check them.
        /// </summary>
        public ApplyAclRequest(RepositoryId repositoryId, ObjectId objectId, IAcl addAces, IAcl removeAces, AclPropagation? aclPropagation, IDictionary<string, object> extension = null) : this(repositoryId, objectId, extension)
        {
            // Both ACL references are stored as passed, not copied, so later changes to them show
            // in the request.
            this.AddAces = addAces;
            this.RemoveAces = removeAces;
            this.AclPropagation = aclPropagation;
        }

        /// <summary>
        /// Gets or sets the object identifier.
        /// </summary>
        /// <value>
        /// The object identifier.
        /// </value>
        /// <a href='http://docs.oasis-open.org/cmis/CMIS/v1.0/os/cmis-spec-v1.0.html#_Toc243905488'>2.1.14.1 Input</a>
        public ObjectId ObjectId { get; set; }

        /// <summary>
        /// Gets or sets the add aces.
        /// </summary>
        /// <value>
        /// The add aces.
        /// </value>
        /// <a href='http://docs.oasis-open.org/cmis/CMIS/v1.0/os/cmis-spec-v1.0.html#_Toc243905488'>2.1.14.1 Input</a>
        public IAcl AddAces { get; set; }

        /// <summary>
        /// Gets or sets the remove aces.
        /// </summary>
        /// <value>
        /// The remove aces.
        /// </value>
        /// <a href='http://docs.oasis-open.org/cmis/CMIS/v1.0/os/cmis-spec-v1.0.html#_Toc243905488'>2.1.14.1 Input</a>
        public IAcl RemoveAces { get; set; }

        /// <summary>
        /// Gets or sets the acl propagation.
        /// </summary>
        /// <value>
        /// The acl propagation.
        /// </value>
        /// <a href='http://docs.oasis-open.org/cmis/CMIS/v1.0/os/cmis-spec-v1.0.html#_Toc243905488'>2.1.14.1 Input</a>
        public AclPropagation? AclPropagation { get; set; }
    }
}
