/*
 * Models two SAML 2.0 request messages: an attribute query, which carries a subject and the
 * attributes asked for, and an assertion-id request, which carries a list of assertion ids.
 */
namespace Solmeren.IdentityModel.Protocols.Saml2
{
    using System.Collections.ObjectModel;
    using Microsoft.IdentityModel.Tokens.Saml2;

    /// <summary>
    /// samlp:AttributeQuery: the subject and the attributes asked for.
    /// </summary>
    internal class Saml2AttributeQuery : Saml2Request
    {
        private readonly Collection<Saml2Attribute> attributes = new Collection<Saml2Attribute>();

        public Saml2Subject Subject { get; set; }

        /// <summary>
        /// The property is get-only, so callers fill the list with Add. The instance is never
        /// replaced and is never null.
        /// </summary>
        public Collection<Saml2Attribute> Attributes
        {
            get { return this.attributes; }
        }
    }

    /// <summary>
    /// samlp:AssertionIDRequest.
    /// </summary>
    internal class Saml2AssertionIdRequest : Saml2Request
    {
        private readonly Collection<Saml2Id> assertionIdReferences = new Collection<Saml2Id>();

        public Collection<Saml2Id> AssertionIdReferences
        {
            get { return this.assertionIdReferences; }
        }
    }
}
