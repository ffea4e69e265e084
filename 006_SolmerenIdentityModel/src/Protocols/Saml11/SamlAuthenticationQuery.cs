/*
 * Models a SAML 1.1 authentication query: a subject query that may name the subject's
 * authentication method as an optional URI.
 */
using System;
using System.Diagnostics.Contracts;
using System.IdentityModel.Tokens;

namespace Solmeren.IdentityModel.Protocols.Saml11
{
    internal class SamlAuthenticationQuery : SamlSubjectQuery
    {
        private Uri authenticationMethod;

        public SamlAuthenticationQuery(SamlSubject samlSubject)
            : base(samlSubject)
        {
            //parameter validation
            Contract.Requires<ArgumentNullException>( samlSubject != null, "samlSubject" );
        }

        /// <summary>
        /// Chains to the subject-only constructor, then stores the method; a null method leaves it
        /// unset, just as the short constructor does.
        /// </summary>
        public SamlAuthenticationQuery(SamlSubject samlSubject, Uri authenticationMethod)
            : this(samlSubject)
        {
            //parameter validation
            Contract.Requires<ArgumentNullException>( samlSubject != null, "samlSubject" );
            //paramter assignment
            this.authenticationMethod = authenticationMethod;
        }

        public Uri AuthenticationMethod
        {
            get
            {
                return this.authenticationMethod;
            }
            set
            {
                this.authenticationMethod = value;
            }
        }
    }
}
