using System.Collections.Generic;
using System.Linq;
using Solmeren.Cmis.Abstractions.Bindings.Internals;

namespace Solmeren.Cmis.Abstractions.Bindings.Messaging
{
    /// <summary>
    /// Apply Acl Response
    /// </summary>
    public class ApplyAclResponse : Acl, IResponseMessage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ApplyAclResponse" /> class.
        /// </summary>
        /// <param name="extension">The extension.</param>
        public ApplyAclResponse(IDictionary<string, object> extension)
            :this(null, null, extension)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="ApplyAclResponse" /> class.
        /// </summary>
        /// <param name="aces">The aces.</param>
        /// <param name="isExact">if set to <c>true</c> 
        /// [true] - ACL contains only directly assigned permissions and MUST equal the permissions with which the Object was created.
        /// [false] - ACL contains directly assigned permissions plus any permissions inherited from ancestor Objects
        /// </param>
        /// <param name="extension">The extension.</param>
        public ApplyAclResponse(IEnumerable<IAce> aces, bool? isExact, IDictionary<string, object> extension)
            :base(aces)
        {
            // A null isExact means the flag was not reported, which is different from false.
            this.IsExact = isExact;
            // Goes through the Extensions setter inherited from Acl, which is not shown here.
            this.Extensions = extension;
        }
    }
}
