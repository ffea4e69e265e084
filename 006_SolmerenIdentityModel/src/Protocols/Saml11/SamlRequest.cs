using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Xml;

namespace Solmeren.IdentityModel.Protocols.Saml11
{
    /// <summary>
    /// Request for a SAML Assertion
    /// </summary>
    internal class SamlRequest : SamlMessage
    {
        /// <summary>
        /// These lists are created once and never replaced. Callers fill them through the
        /// properties after construction.
        /// </summary>
        private readonly Collection<XmlQualifiedName> respondWith = new Collection<XmlQualifiedName>();
        private readonly Collection<string> assertionIdReferences = new Collection<string>();
        private readonly Collection<string> assertionArtifacts = new Collection<string>();
        private SamlQuery query;

        /// <summary>
        /// Initializes an instace of SamlRequest.
        /// </summary>
        public SamlRequest()
            : this( null )
        {
        }

        public SamlRequest( SamlQuery samlQuery )
            : this( samlQuery, null, null )
        {
        }

        /// <summary>
        /// Every request gets a new id: "SamlRequest-" plus a GUID in its default form of 32 hex
        /// digits and 4 hyphens, 48 characters in all.
        /// </summary>
        public SamlRequest( SamlQuery samlQuery, IEnumerable<string> samlAssertionIdReferences, IEnumerable<string> samlAssertionArtifacs )
            : base( "SamlRequest-" + Guid.NewGuid().ToString() )
        {
            // Query may be null, for example when the request only names assertions by id or
            // artifact.
            this.query = samlQuery;

            // A null reference or artifact sequence is treated as empty. Items are copied as
            // given, nulls included.
            if (samlAssertionIdReferences != null)
            {
                foreach (string assertionId in samlAssertionIdReferences)
                {
                    this.assertionIdReferences.Add( assertionId );
                }
            }

            if (samlAssertionArtifacs != null)
            {
                foreach (string artifact in samlAssertionArtifacs)
                {
                    this.assertionArtifacts.Add( artifact );
                }
            }
        }

        /// <summary>
        /// Gets a collection of the types of SamlAssertions that are desired in the response. 
        /// </summary>
        public Collection<XmlQualifiedName> RespondWith
        {
            get
            {
                return this.respondWith;
            }
        }

        /// <summary>
        /// Gets or sets the SamlQuery. 
        /// </summary>
        public SamlQuery Query
        {
            get
            {
                return this.query;
            }
            set
            {
                this.query = value;
            }
        }

        /// <summary>
        /// Gets a collection of the SamlAssertion Id's that are desired in the response. 
        /// </summary>
        public Collection<string> AssertionIdReferences
        {
            get
            {
                return this.assertionIdReferences;
            }
        }

        /// <summary>
        /// Gets a collection of the SamlArtifacts that are desired in the response. 
        /// </summary>
        public Collection<string> AssertionArtifacts
        {
            get
            {
                return this.assertionArtifacts;
            }
        }
    }
}
