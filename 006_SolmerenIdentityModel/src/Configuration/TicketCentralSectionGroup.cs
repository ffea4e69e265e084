namespace Solmeren.IdentityModel.Configuration
{
    using System;
    using System.CodeDom.Compiler;
    using System.Configuration;
    using System.Diagnostics.Contracts;

    /// <summary>
    /// A <see cref="TicketCentralSectionGroup"/> contains all element
    /// collections that define Solmeren.IdentityModel.
    /// </summary>
    public sealed class TicketCentralSectionGroup : ConfigurationSectionGroup
    {
        #region Section and Group Name Constants
        /// <summary>
        /// Section group name.
        /// </summary>
        internal const string TicketCentralSectionGroupName = "solmeren.identityModel";

        /// <summary>
        /// Section name.
        /// </summary>
        internal const string TokenIssuerSectionName = "tokenIssuer";
        #endregion

        /// <summary>
        /// Gets porperty of Token Issuer Section.
        /// </summary>
        public TokenIssuerSection TokenIssuer
        {
            get
            {
                // An undeclared tokenIssuer section comes back as null. One declared with another
                // handler type makes the cast throw.
                return (TokenIssuerSection)this.Sections[TokenIssuerSectionName];
            }
        }

        /// <summary>
        /// Gets the <see cref="TicketCentralSectionGroup"/> from the supplied <see cref="System.Configuration.Configuration"/>.
        /// </summary>
        /// <remarks>If a section group is not present, then null is returned.</remarks>
        /// <param name="config">An initialized <see cref="System.Configuration.Configuration"/>.</param>
        /// <returns>A <see cref="TicketCentralSectionGroup"/> from the supplied Configuration.</returns>
        public static TicketCentralSectionGroup GetSectionGroup(System.Configuration.Configuration config)
        {
            // The contract check throws ArgumentNullException for a null config when contract
            // rewriting is enabled.
            Contract.Requires<ArgumentNullException>(config != null, "config");

            // An absent group yields null, which the cast lets through. A group registered with
            // another type makes the cast throw InvalidCastException.
            TicketCentralSectionGroup sectionGroup = (TicketCentralSectionGroup)config.SectionGroups[TicketCentralSectionGroupName];

            return sectionGroup;
        }
    }
}
