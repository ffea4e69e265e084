/*
 * Reports an unsupported request scope and keeps the rejected address, exposing it through Scope.
 * GetObjectData writes the address under the key that the serialization constructor reads back, so
 * both must use ScopeProperty.
 */
namespace Solmeren.IdentityModel.Service.SecurityTokenService
{
    using System;
    using System.Diagnostics.Contracts;
    using Microsoft.IdentityModel.SecurityTokenService;
    using System.Runtime.Serialization;
    using System.Security.Permissions;

    [Serializable]
    public class InvalidScopeException : RequestException
    {
        private const String ScopeProperty = "Scope";

        /// <summary>
        /// Set only by the address constructor or by deserialization; the message-and-exception
        /// constructor leaves it null.
        /// </summary>
        private String address;

        public InvalidScopeException()
            : this(String.Empty)
        {
        }

        /// <summary>
        /// For example, address "rp1" gives the message "The request Scope 'rp1' is not valid or is
        /// unsupported."; the default constructor yields empty quotes.
        /// </summary>
        public InvalidScopeException(String address)
            : base(String.Format("The request Scope '{0}' is not valid or is unsupported.", address))
        {
            this.address = address;
        }

        public InvalidScopeException(String message, Exception exception)
            : base(message, exception)
        {
        }

        protected InvalidScopeException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            Contract.Requires<ArgumentNullException>(info != null, "info != null");

            // Restores the value stored under ScopeProperty.
            this.address = info.GetString(ScopeProperty);
        }

        [SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            Contract.Requires<ArgumentNullException>(info != null, "info != null");

            // The scope is added before the base fields are written, under the same key the
            // serialization constructor reads.
            info.AddValue(ScopeProperty, Scope);
            base.GetObjectData(info, context);
        }

        public String Scope => this.address;
    }
}
