namespace Solmeren.IdentityModel.Protocols.Saml2
{
    using System;
    using System.Diagnostics.Contracts;
    using System.IdentityModel.Tokens;
    using Microsoft.IdentityModel.Tokens.Saml2;

    /// <summary>
    /// Common part of SAML 2.0 protocol messages (RequestAbstractType / StatusResponseType):
    /// ID, Version, IssueInstant, Destination, Consent, Issuer and signing material.
    /// </summary>
    internal abstract class Saml2Message
    {
        private Saml2Id id = new Saml2Id();
        private DateTime issueInstant = DateTime.UtcNow;

        public Saml2Id Id
        {
            get { return this.id; }
            set
            {
                Contract.Requires<ArgumentNullException>(value != null, "value");
                this.id = value;
            }
        }

        /// <summary>
        /// Always "2.0".
        /// </summary>
        public string Version
        {
            get { return Saml2Constants.Version; }
        }

        public DateTime IssueInstant
        {
            get { return this.issueInstant; }
            set { this.issueInstant = value.ToUniversalTime(); }
        }

        public Uri Destination { get; set; }

        public Uri Consent { get; set; }

        public Saml2NameIdentifier Issuer { get; set; }

        /// <summary>
        /// Credentials to sign with when written; after reading, the credentials whose key
        /// verified the signature, or null for an unsigned message.
        /// </summary>
        public SigningCredentials SigningCredentials { get; set; }
    }

    /// <summary>
    /// Base of SAML 2.0 requests.
    /// </summary>
    internal abstract class Saml2Request : Saml2Message
    {
    }

    /// <summary>
    /// Base of SAML 2.0 responses (StatusResponseType).
    /// </summary>
    internal abstract class Saml2StatusResponse : Saml2Message
    {
        private Saml2Status status;

        protected Saml2StatusResponse(Saml2Status status)
        {
            Contract.Requires<ArgumentNullException>(status != null, "status");
            this.status = status;
        }

        public Saml2Id InResponseTo { get; set; }

        public Saml2Status Status
        {
            get { return this.status; }
            set
            {
                Contract.Requires<ArgumentNullException>(value != null, "value");
                this.status = value;
            }
        }
    }
}
