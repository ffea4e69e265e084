/*
 * Holds a list of identity provider entries, plus an optional GetComplete URI on the list itself.
 * Each entry must have a provider URI and may also have a name and a location. The constructor and
 * the ProviderId setter both state that the provider URI is non-null. The Name setter turns an
 * empty string into null.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics.Contracts;

namespace Solmeren.IdentityModel.Protocols.Saml2
{
    // saml-schema-ecp-1.1.xsd
    // complexType IDPList
    internal class Saml2IdentityProviderList : Collection<Saml2IdentityProviderEntry>
    {
        public System.Uri GetComplete { get; set; }
    }

    internal class Saml2IdentityProviderEntry
    {
        private Uri providerId;

        private string name;

        private System.Uri location;

        public Saml2IdentityProviderEntry(Uri providerId)
        {
            // States the precondition that providerId is not null, with ArgumentNullException as
            // the failure type, so a new entry starts with a provider URI.
            Contract.Requires<ArgumentNullException>(providerId != null, "providerId");

            this.providerId = providerId;
        }

        public Uri Location
        {
            get
            {
                return location;
            }

            set
            {
                location = value;
            }
        }

        public string Name
        {
            get
            {
                return name;
            }

            set
            {
                // Empty and null both become null, so callers need only a null check to tell
                // whether a name is present.
                name = !string.IsNullOrEmpty(value) ? value : null;
            }
        }

        public Uri ProviderId
        {
            get
            {
                return providerId;
            }

            set
            {
                // The same non-null rule as the constructor applies, so a later change cannot
                // clear the provider URI.
                Contract.Requires<ArgumentNullException>(value != null, "value");
                providerId = value;
            }
        }
    }
}
