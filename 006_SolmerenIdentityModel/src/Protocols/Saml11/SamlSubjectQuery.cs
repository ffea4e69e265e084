/*
 * Abstract base for SAML queries that are made about a subject; the constructor and the Subject
 * setter both require a non-null subject.
 */
namespace Solmeren.IdentityModel.Protocols.Saml11
{
    using System;
    using System.IdentityModel.Tokens;
    using System.Diagnostics.Contracts;
    using System.IdentityModel.Selectors;

    /// <summary>
    /// Represents a query by subject. Serializes as the &lt;SubjectQuery&gt; element.
    /// </summary>
    internal abstract class SamlSubjectQuery : SamlQuery
    {
        private SamlSubject subject;

        protected SamlSubjectQuery(SamlSubject samlSubject)
        {
            Contract.Requires(samlSubject != null);

            this.subject = samlSubject;
        }

        public SamlSubject Subject
        {
            get
            {
                return this.subject;
            }
            set
            {
                // Unlike the constructor's plain Requires, this form names ArgumentNullException
                // as the exception for a null value.
                Contract.Requires<ArgumentNullException>(value != null, "value");

                this.subject = value;
            }
        }
    }
}
