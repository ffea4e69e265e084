/*
 * Models a SAML 1.1 authorization decision query: a subject query asking whether the subject may
 * perform a set of actions on a resource URI, optionally backed by evidence. The three-argument
 * constructor forwards to the four-argument one with null evidence, so both paths share the same
 * checks and the same copy of the actions. After construction the resource setter keeps resource
 * non-null, while evidence may be set or cleared freely.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;
using System.IdentityModel.Tokens;
using System.Linq;

namespace Solmeren.IdentityModel.Protocols.Saml11
{
    internal class SamlAuthorizationDecisionQuery : SamlSubjectQuery
    {
        private Collection<SamlAction> actions;
        private SamlEvidence evidence;
        private Uri resource;

        public SamlAuthorizationDecisionQuery(SamlSubject samlSubject, Uri resource, IEnumerable<SamlAction> samlActions)
            : this(samlSubject, resource, samlActions, null)
        {
            //parameter validation
            Contract.Requires<ArgumentNullException>( samlSubject != null, "samlSubject" );
            Contract.Requires<ArgumentNullException>( resource != null, "resource" );
            Contract.Requires<ArgumentNullException>( samlActions != null, "samlActions" );
            // The contracts demand at least one action and no null entries; an empty sequence, or
            // one holding a null action, fails the precondition.
            Contract.Requires<ArgumentException>( samlActions.Count() > 0, "samlActions" );
            Contract.Requires<ArgumentException>( Contract.ForAll( samlActions, o => o != null ) );
        }

        public SamlAuthorizationDecisionQuery(SamlSubject samlSubject, Uri resource, IEnumerable<SamlAction> samlActions, SamlEvidence samlEvidence)
            : base(samlSubject)
        {
            //parameter validation
            Contract.Requires<ArgumentNullException>( samlSubject != null, "samlSubject" );
            Contract.Requires<ArgumentNullException>( resource != null, "resource" );
            Contract.Requires<ArgumentNullException>( samlActions != null, "samlActions" );
            Contract.Requires<ArgumentException>( samlActions.Count() > 0, "samlActions" );
            Contract.Requires<ArgumentException>( Contract.ForAll( samlActions, o => o != null ) );
            this.resource = resource;
            this.evidence = samlEvidence;

            // The actions are copied into a fresh collection, so later changes to the caller's
            // sequence do not reach this query; passing two actions gives Actions.Count of 2.
            this.actions = new Collection<SamlAction>();

            foreach (SamlAction action in samlActions)
            {
                this.actions.Add( action );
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
                // Applies the same non-null rule the constructors apply to resource.
                Contract.Requires<ArgumentNullException>( value != null, "value" );
                this.resource = value;
            }
        }

        public Collection<SamlAction> Actions
        {
            get
            {
                return this.actions;
            }
        }

        public SamlEvidence Evidence
        {
            get
            {
                return this.evidence;
            }
            set
            {
                this.evidence = value;
            }
        }
    }
}
