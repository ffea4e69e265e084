using System;
using System.Collections.ObjectModel;
using System.Diagnostics.Contracts;
using Microsoft.IdentityModel.Tokens;

namespace Solmeren.IdentityModel.Protocols.Saml11
{
    /// <summary>
    /// The constructor the assertion-taking constructors chain to: a new response id, the status
    /// and an empty assertion list.
    /// </summary>
    internal partial class SamlResponse
    {
        public SamlResponse( SamlStatus status )
            : base( "_" + Guid.NewGuid().ToString( "N" ) )
        {
            Contract.Requires<ArgumentNullException>( status != null, "status" );

            this.status = status;
            this.assertions = new Collection<SecurityTokenElement>();
        }
    }
}
