/*
 * Holds NameIDPolicy settings: a format URI, an optional SP name qualifier and an allow-create
 * flag. Format starts as the Unspecified constant, and its setter puts that constant back when
 * given null, so Format never returns null. The SP name qualifier turns an empty string into null.
 * The allow-create flag is false until it is set.
 */
using System;

namespace Solmeren.IdentityModel.Protocols.Saml2
{
    internal class Saml2NameIdentifierPolicy
    {
        // saml-schema-protocol-2.0.xsd:
        // element NameIDPolicy
        // element SPNameQualifier (String) [Optional]
        // element AllowCreate (boolean) [Optional]
        // element Format (anyURI)
        private Uri format = Saml2Constants.NameIdentifierFormats.Unspecified;

        /// <summary>
        /// Null means no qualifier was set, or it was set to an empty string.
        /// </summary>
        private string nameQualifier;
        private bool allowCreate;

        public Saml2NameIdentifierPolicy()
        {
        }

        public Uri Format
        {
            get
            {
                return format;
            }

            set
            {
                // Null resets Format to Unspecified instead of leaving it empty, which keeps the
                // same default the field starts with.
                if (null == value)
                {
                    format = Saml2Constants.NameIdentifierFormats.Unspecified;
                }
                else
                {
                    format = value;
                }
            }
        }

        public string SPNameQualifier
        {
            get
            {
                return nameQualifier;
            }

            set
            {
                // An empty string becomes null, so "" and null both read back as no qualifier.
                nameQualifier = !string.IsNullOrEmpty(value) ? value : null;
            }
        }

        public bool AllowCreate
        {
            get
            {
                return allowCreate;
            }

            set
            {
                allowCreate = value;
            }
        }
    }
}
