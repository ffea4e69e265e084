/*
 * Base for SAML 1.1 protocol messages, holding what requests and responses share: an identifier,
 * the issue instant, optional signing credentials and token, and a fixed protocol version of 1.1.
 * The constructor stamps the current UTC time, which callers can later replace through
 * IssueInstant.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;
using System.IdentityModel.Tokens;

namespace Solmeren.IdentityModel.Protocols.Saml11
{
    internal abstract class SamlMessage
    {
        private DateTime issueInstant;
        private string id;
        private SecurityToken signingToken;
        private SigningCredentials signingCredentials;

        protected SamlMessage(string id)
        {
            this.id = id;

            //SAML spec: Time instant of issue in UTC
            this.issueInstant = DateTime.UtcNow.ToUniversalTime();
        }

        [SuppressMessage( "Microsoft.Performance", "CA1822:MarkMembersAsStatic", Justification = "Class Property." )]
        public int MajorVersion
        {
            get
            {
                return 1;
            }
        }

        [SuppressMessage( "Microsoft.Performance", "CA1822:MarkMembersAsStatic", Justification = "Class Property." )]
        public int MinorVersion
        {
            get
            {
                return 1;
            }
        }

        public DateTime IssueInstant
        {
            get
            {
                return this.issueInstant;
            }
            set
            {
                // Only Unspecified is refused; a Local time is accepted and stored as given, with
                // no conversion to UTC.
                Contract.Requires<ArgumentException>( value.Kind != DateTimeKind.Unspecified, "value" );
                this.issueInstant = value;
            }
        }

        public SigningCredentials SigningCredentials
        {
            get
            {
                return this.signingCredentials;
            }
            set
            {
                this.signingCredentials = value;
            }
        }

        public SecurityToken SigningToken
        {
            get
            {
                return this.signingToken;
            }
            set
            {
                this.signingToken = value;
            }
        }

        public string Id
        {
            get
            {
                return this.id;
            }
            set
            {
                // The setter refuses null, though the constructor stores whatever id it receives
                // without a check.
                Contract.Requires<ArgumentNullException>( value != null, "value" );
                this.id = value;
            }
        }
    }
}
