/*
 * Models the status of a SAML 2.0 response: a status code, which may hold a nested sub-status, and
 * an optional text message. Each Saml2Status constructor chains to the one that takes a
 * Saml2StatusCode, so the null check there covers every path, and the parameterless constructor
 * defaults to Success. Two codes are equal when their URIs match and their whole sub-status chains
 * match. The hash uses only the top URI.
 */
namespace Solmeren.IdentityModel.Protocols.Saml2
{
    using System;
    using System.Diagnostics.Contracts;

    /// <summary>
    /// The samlp:Status of a SAML 2.0 response.
    /// </summary>
    internal class Saml2Status
    {
        /// <summary>
        /// The constructor and the setter both reject null, so once an instance is built this field
        /// is never null.
        /// </summary>
        private Saml2StatusCode statusCode;
        private string statusMessage;

        public Saml2Status()
            : this(Saml2StatusCode.Success)
        {
        }

        /// <summary>
        /// The URI gets no sub-status, and the Saml2StatusCode constructor requires it to be
        /// non-null and absolute.
        /// </summary>
        public Saml2Status(Uri statusCode)
            : this(new Saml2StatusCode(statusCode))
        {
        }

        public Saml2Status(Saml2StatusCode statusCode)
        {
            Contract.Requires<ArgumentNullException>(statusCode != null, "statusCode");
            this.statusCode = statusCode;
        }

        public Saml2StatusCode StatusCode
        {
            get { return this.statusCode; }
            set
            {
                Contract.Requires<ArgumentNullException>(value != null, "value");
                this.statusCode = value;
            }
        }

        /// <summary>
        /// An empty string is stored as null.
        /// </summary>
        public string StatusMessage
        {
            get { return this.statusMessage; }
            // Storing "" as null means a reader needs only a null check to know whether a message
            // is present.
            set { this.statusMessage = string.IsNullOrEmpty(value) ? null : value; }
        }
    }

    /// <summary>
    /// A samlp:StatusCode with an optional nested code. Two codes are equal when their values and
    /// nested codes are equal.
    /// </summary>
    internal class Saml2StatusCode
    {
        private readonly Uri value;
        /// <summary>
        /// Unlike value, this field can be changed after construction. This does not move a code
        /// already stored in a hash table, because GetHashCode ignores it.
        /// </summary>
        private Saml2StatusCode subStatus;

        public Saml2StatusCode(Uri value)
            : this(value, null)
        {
        }

        public Saml2StatusCode(Uri value, Saml2StatusCode subStatus)
        {
            Contract.Requires<ArgumentNullException>(value != null, "value");
            Contract.Requires<ArgumentException>(value.IsAbsoluteUri, "value");
            this.value = value;
            this.subStatus = subStatus;
        }

        /// <summary>
        /// Each get returns a new instance. Compare the result with == or Equals, never with
        /// ReferenceEquals. Setting SubStatus on one result does not affect later results.
        /// </summary>
        public static Saml2StatusCode Success
        {
            get { return new Saml2StatusCode(Saml2Constants.StatusCodes.Success); }
        }

        public static Saml2StatusCode Requester
        {
            get { return new Saml2StatusCode(Saml2Constants.StatusCodes.Requester); }
        }

        public static Saml2StatusCode Responder
        {
            get { return new Saml2StatusCode(Saml2Constants.StatusCodes.Responder); }
        }

        public Uri Value
        {
            get { return this.value; }
        }

        public Saml2StatusCode SubStatus
        {
            get { return this.subStatus; }
            set { this.subStatus = value; }
        }

        public static bool operator ==(Saml2StatusCode left, Saml2StatusCode right)
        {
            // This covers the same instance and the case where both sides are null.
            if (ReferenceEquals(left, right))
            {
                return true;
            }

            // The casts to object keep the null test from calling this operator again.
            if ((object)left == null || (object)right == null)
            {
                return false;
            }

            // Uri's == compares values. The subStatus comparison calls this operator again and
            // walks down the chain: Requester with sub-status X equals another Requester with X,
            // but not a bare Requester.
            return left.value == right.value && left.subStatus == right.subStatus;
        }

        public static bool operator !=(Saml2StatusCode left, Saml2StatusCode right)
        {
            return !(left == right);
        }

        public override bool Equals(object obj)
        {
            // The as cast turns any other type into null, so Equals returns false for non-codes
            // and for null.
            return this == (obj as Saml2StatusCode);
        }

        public override int GetHashCode()
        {
            // Equal codes always share the same top URI, so they hash alike. Codes that differ
            // only in their sub-status collide, which is allowed.
            return this.value.GetHashCode();
        }
    }
}
