/*
 * Models a SAML 1.1 response: a status, the recipient, the request it answers, and the returned
 * assertions, each held as a SecurityTokenElement. One constructor takes raw SamlAssertion objects
 * and wraps them; the other takes elements that are already wrapped and checks them. Both chain to
 * a status-only constructor first and then append to the assertions collection.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.Contracts;
using System.IdentityModel.Tokens;
using Microsoft.IdentityModel.Tokens;

namespace Solmeren.IdentityModel.Protocols.Saml11
{
    /// <summary>
    /// Response to a SAML Request
    /// </summary>
    internal partial class SamlResponse : SamlMessage
    {
        private readonly Collection<Microsoft.IdentityModel.Tokens.SecurityTokenElement> assertions;
        private string inResponseTo;
        private Uri recipient;
        private SamlStatus status;

        public SamlResponse( SamlStatus status, IEnumerable<SamlAssertion> assertions )
            : this( status )
        {
            //parameter validation
            Contract.Requires<ArgumentNullException>( status != null, "status" );

            //parameter assignment
            if (assertions != null)
            {
                // Each assertion is wrapped twice, first into a SamlSecurityToken and then into a
                // SecurityTokenElement, so both constructors store the same element type.
                foreach (SamlAssertion assertion in assertions)
                {
                    SamlSecurityToken wrappedToken = new SamlSecurityToken( assertion );
                    SecurityTokenElement element = new SecurityTokenElement(wrappedToken);
                    this.assertions.Add( element );
                }
            }
        }

        public SamlResponse( SamlStatus status, IEnumerable<Microsoft.IdentityModel.Tokens.SecurityTokenElement> assertions )
            : this( status )
        {
            Contract.Requires<ArgumentNullException>( status != null, "status" );

             //parameter assignment
            if (assertions != null)
            {
                foreach (SecurityTokenElement element in assertions)
                {
                    // Null elements are skipped, so a sequence of [null, a, b] adds only a and b.
                    if (element != null)
                    {
                        // An element that carries XML is kept without inspecting its content. An
                        // element without XML must yield a SamlSecurityToken; any other token type
                        // makes the constructor throw ArgumentException, which discards the partly
                        // built response.
                        if (null == element.SecurityTokenXml)
                        {
                            // if the element is neither xml or a supported SecurityToken, throw.
                            if ( !(element.GetSecurityToken() is SamlSecurityToken ) )
                            {
                                throw new ArgumentException( String.Format( System.Globalization.CultureInfo.InvariantCulture, "Assertions must be SAML 2.0." ) );
                            }
                        }

                        this.assertions.Add( element );
                    }
                }
            }

        }

        public Uri Recipient
        {
            get
            {
                return this.recipient;
            }
            set
            {
                this.recipient = value;
            }
        }

        public string InResponseTo
        {
            get
            {
                return this.inResponseTo;
            }
            set
            {
                this.inResponseTo = value;
            }
        }

        public SamlStatus Status
        {
            get
            {
                return this.status;
            }
            set
            {
                // Status may be replaced but never cleared, whereas Recipient and InResponseTo
                // accept null.
                Contract.Requires<ArgumentNullException>( value != null, "value" );
                this.status = value;
            }
        }

        public Collection<Microsoft.IdentityModel.Tokens.SecurityTokenElement> Assertions
        {
            get
            {
                return this.assertions;
            }
        }
    }
}
