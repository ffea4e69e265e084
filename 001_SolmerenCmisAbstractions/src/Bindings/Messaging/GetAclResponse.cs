using System;
using System.Collections.Generic;
using System.Linq;
using Solmeren.Cmis.Abstractions.Bindings.Internals;

namespace Solmeren.Cmis.Abstractions.Bindings.Messaging
{
    /// <summary>
    /// Get Acl Response
    /// </summary>
    public class GetAclResponse: Acl, IResponseMessage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GetAclResponse" /> class.
        /// </summary>
        /// <param name="aces">The aces.</param>
        /// <param name="isExact">if set to <c>true</c> 
        /// [true] - ACL contains only directly assigned permissions and MUST equal the permissions with which the Object was created.
        /// [false] - ACL contains directly assigned permissions plus any permissions inherited from ancestor Objects
        /// </param>
        /// <param name="extension">The extension.</param>
        public GetAclResponse(IEnumerable<IAce> aces, bool? isExact, IDictionary<string, object> extension)
            :base(aces)
        {
            // Null keeps "not reported" apart from an explicit false.
            this.IsExact = isExact;
            this.Extensions = extension;
        }
    }
}
