/*
 * Object model for samlp:LogoutRequest. The constructor and the NameId setter use code contracts
 * to require a non-null name identifier. Reason, NotOnOrAfter and the session indexes are
 * optional, and they are written only when they are set or the list is non-empty.
 */
namespace Solmeren.IdentityModel.Protocols.Saml2
{
    using System;
    using System.Collections.ObjectModel;
    using System.Diagnostics.Contracts;
    using Microsoft.IdentityModel.Tokens.Saml2;

    /// <summary>
    /// samlp:LogoutRequest.
    /// </summary>
    internal class Saml2LogoutRequest : Saml2Request
    {
        /// <summary>
        /// Read-only collection that starts empty; each entry is written as one SessionIndex
        /// element, in order, and duplicates are kept.
        /// </summary>
        private readonly Collection<string> sessionIndex = new Collection<string>();
        private Saml2NameIdentifier nameId;

        public Saml2LogoutRequest(Saml2NameIdentifier nameId)
        {
            Contract.Requires<ArgumentNullException>(nameId != null, "nameId");
            this.nameId = nameId;
        }

        public Saml2NameIdentifier NameId
        {
            get { return this.nameId; }
            set
            {
                Contract.Requires<ArgumentNullException>(value != null, "value");
                this.nameId = value;
            }
        }

        public string Reason { get; set; }

        public DateTime? NotOnOrAfter { get; set; }

        public Collection<string> SessionIndex
        {
            get { return this.sessionIndex; }
        }
    }
}
