/*
 * Object model for samlp:AuthnRequest and two of its parts: the requested authentication context
 * and scoping. Saml2ProtocolSerializer fills these properties when it reads XML and turns them
 * back into attributes and child elements when it writes. A property left null, or a false
 * boolean, is left out of the written XML.
 */
namespace Solmeren.IdentityModel.Protocols.Saml2
{
    using System;
    using System.Collections.ObjectModel;
    using Microsoft.IdentityModel.Tokens.Saml2;

    /// <summary>
    /// samlp:AuthnRequest.
    /// </summary>
    internal class Saml2AuthenticationRequest : Saml2Request
    {
        public bool ForceAuthentication { get; set; }

        public bool IsPassive { get; set; }

        public Uri AssertionConsumerServiceUrl { get; set; }

        /// <summary>
        /// Null means no AssertionConsumerServiceIndex attribute is written; any int value is
        /// written as is.
        /// </summary>
        public int? AssertionConsumerServiceIndex { get; set; }

        public Uri ProtocolBinding { get; set; }

        public string ProviderName { get; set; }

        public Saml2Subject Subject { get; set; }

        public Saml2NameIdentifierPolicy NameIdentifierPolicy { get; set; }

        public Saml2Conditions Conditions { get; set; }

        public Saml2RequestedAuthenticationContext RequestedAuthenticationContext { get; set; }

        public Saml2Scoping Scoping { get; set; }
    }

    /// <summary>
    /// samlp:RequestedAuthnContext: class or declaration references and a comparison.
    /// </summary>
    internal class Saml2RequestedAuthenticationContext
    {
        /// <summary>
        /// Created once and exposed read-only, so callers add references to this collection instead
        /// of replacing it.
        /// </summary>
        private readonly Collection<Uri> references = new Collection<Uri>();

        /// <summary>
        /// Decides whether every entry in References is written as a class reference or as a
        /// declaration reference; one request never mixes the two.
        /// </summary>
        public Saml2AuthenticationContextReferenceType ReferenceType { get; set; }

        public Saml2AuthenticationContextComparisonType Comparison { get; set; }

        public Collection<Uri> References
        {
            get { return this.references; }
        }
    }

    /// <summary>
    /// samlp:Scoping.
    /// </summary>
    internal class Saml2Scoping
    {
        /// <summary>
        /// Created once like References above; requester IDs are appended in the order they should
        /// appear.
        /// </summary>
        private readonly Collection<Uri> requesterIds = new Collection<Uri>();

        public int? ProxyCount { get; set; }

        public Saml2IdentityProviderList IdentityProviderList { get; set; }

        public Collection<Uri> RequesterIds
        {
            get { return this.requesterIds; }
        }
    }
}
