/*
 * A serializable exception that adds no state of its own; each constructor passes its arguments to
 * the matching Exception constructor.
 */
namespace Solmeren.IdentityModel.Extensions {
    using System;
    using System.Runtime.Serialization;
    using System.Security.Permissions;

    [Serializable]
    public class ClaimNotFoundException : Exception {
        public ClaimNotFoundException() {
        }

        public ClaimNotFoundException(String message)
            : base(message) {
        }

        public ClaimNotFoundException(String message, Exception inner)
            : base(message, inner) {
        }

        /// <summary>
        /// Used when an instance is deserialized, restoring the base exception's message and inner
        /// exception.
        /// </summary>
        protected ClaimNotFoundException(SerializationInfo info, StreamingContext context)
            : base(info, context) {
        }        
    }
}
