/*
 * Models a SAML 1.1 attribute query: a subject query that carries an optional resource URI and a
 * list of attribute designators naming the attributes requested. The short constructor creates an
 * empty designator list. The long constructor chains to it, so the list exists before the long
 * constructor stores the resource and fills the list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.Contracts;
using System.IdentityModel.Tokens;

namespace Solmeren.IdentityModel.Protocols.Saml11
{
    internal class SamlAttributeQuery : SamlSubjectQuery
    {
        /// <summary>
        /// Created once per instance and handed out by reference, so callers add or remove
        /// designators directly through AttributeDesignator.
        /// </summary>
        private readonly Collection<SamlAttributeDesignator> attributeDesignators;
        private Uri resource;

        public SamlAttributeQuery(SamlSubject samlSubject)
            : base(samlSubject)
        {
            //parameter validation
            Contract.Requires<ArgumentNullException>( samlSubject != null, "samlSubject" );
            //parameter asignment
            this.attributeDesignators = new Collection<SamlAttributeDesignator>();
        }

        public SamlAttributeQuery(SamlSubject samlSubject, Uri resource, IEnumerable<SamlAttributeDesignator> attributeDesignator)
            : this(samlSubject)
        {
            //parameter validation
            Contract.Requires<ArgumentNullException>( samlSubject != null, "samlSubject" );
            //parameter asignment
            this.resource = resource;

            // A null sequence leaves the list empty; otherwise each element, null ones included,
            // is copied in order.
            if (attributeDesignator != null)
            {
                foreach (SamlAttributeDesignator attrDesignator in attributeDesignator)
                {
                    this.attributeDesignators.Add( attrDesignator );
                }
            }
        }

        public Uri Resource
        {
            get
            {
                return this.resource;
            }
            set
            {
                this.resource = value;
            }
        }

        public Collection<SamlAttributeDesignator> AttributeDesignator
        {
            get
            {
                return this.attributeDesignators;
            }
        }
    }
}
