namespace Solmeren.IdentityModel.Service.SecurityTokenService
{
    using System;
    using System.Collections.ObjectModel;
    using System.Diagnostics.Contracts;
    using Solmeren.IdentityModel.Protocols;
    using Solmeren.IdentityModel.Protocols.WSTrust;
    using Microsoft.IdentityModel.Claims;
    using Microsoft.IdentityModel.Protocols.WSIdentity;
    using Microsoft.IdentityModel.Protocols.WSTrust;
    using Microsoft.IdentityModel.SecurityTokenService;

    /// <summary>
    /// Base class for all claims providers.
    /// </summary>
    public abstract class ClaimsProviderBase 
    {
        /// <summary>
        /// Gets the claims.
        /// </summary>
        /// <returns>A claims set.</returns>
        public abstract IClaimsIdentity GetClaims(IClaimsPrincipal principal, RequestSecurityToken request, Scope scope);

        /// <summary>
        /// The method gets an interactive challenge from the IP/R-STS to solicit user input.  The presumption is 
        /// that un-bootstrapping the user's credentials is the only way of bootstrapping an issued token in the 
        /// protocol therefore we issue an interactive challenge.
        /// </summary>
        public virtual InteractiveChallenge GetInteraciveChallenge(IClaimsPrincipal principal, RequestSecurityToken request)
        {
            // We believe that the consuming STS will(should) have an STS-specific implementation of this method
            // that sets up the appropriate InteractiveChallenge that is necessary to do the ensuing token request
            // in the protocol.
            return null;
        }

        /// <summary>
        /// View <see cref="GetDisplayClaims()" />.
        /// </summary>
        public virtual ReadOnlyCollection<DisplayClaim> GetDisplayClaims(bool requested)
        {
            Contract.Ensures(Contract.Result<ReadOnlyCollection<DisplayClaim>>() != null);
            ReadOnlyCollection<DisplayClaim> toBeReturned;
            // When requested is true, the result is always empty. Otherwise the parameterless
            // overload decides, so overriding that overload changes this result too.
            if (requested)
            {
                toBeReturned = new ReadOnlyCollection<DisplayClaim>(new DisplayClaim[0]);
            }
            else
            {
                toBeReturned = this.GetDisplayClaims();
            }

            return toBeReturned;
        }

        /// <summary>
        /// Used to add a collection of <see cref="DisplayClaim" /> claims which identify
        /// the language of the claims provider.  This is used for ADFS partners who want
        /// to present a list of claims to users for them to select which ones they want built into
        /// their PPID claims a la: "Which of the following claims do you want added to your PPID".
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate", Justification = "For future implementation.")]
        public virtual ReadOnlyCollection<DisplayClaim> GetDisplayClaims()
        {
            Contract.Ensures(Contract.Result<ReadOnlyCollection<DisplayClaim>>() != null);
            // The base offers no display claims, but the collection is never null.
            ReadOnlyCollection<DisplayClaim> toBeReturned = new ReadOnlyCollection<DisplayClaim>(new DisplayClaim[0]);
            return toBeReturned;
        }

        /// <summary>
        /// Used to return an object / class which we associated with a given PPID name and an association group.
        /// This object has the language of the issuer and a Uri to the issuer's logo.  This is then packaged into
        /// a token and consumed by the Logon page.  This allows boarding a given issuer to show with messaging and
        /// logo's so that the user knows which provider they are authenticating.
        /// </summary>
        public virtual DisplayToken GetDisplayToken(string requestedDisplayTokenLanguage, IClaimsIdentity subject)
        {
            Contract.Requires<ArgumentNullException>(subject != null, "subject");
            Contract.Requires<ArgumentException>(subject.Claims != null, "subject");
            
            // The base has no display token, so a provider that is asked for one must override
            // this method.
            throw new NotImplementedException();
        }

        /// <summary>
        /// Used to specify which name identifiers this claims provider supports.  When a PPID
        /// is created it needs to know which <see cref="System.Uri" /> instances to put in the
        /// NameIdentifierFormat claim.  This is supplied by this method from the consuming claims
        /// provider.  Any number of <see cref="System.Uri" />s are acceptable as this could vary
        /// from one claims provider to the next.  We expect that the most common will be either
        /// "urn:oasis:tc:SAML:1.1:nameid-format:unspecified" or 
        /// "urn:oasis:names:tc:SAML:2.0:nameid-format:persistent"
        /// </summary>
        public virtual ReadOnlyCollection<Uri> GetNameIdentifiers()
        {
            Contract.Ensures(Contract.Result<ReadOnlyCollection<Uri>>() != null);
            // The base supports no name identifier formats. A provider must override this method
            // to list its own.
            ReadOnlyCollection<Uri> toBeReturned = new ReadOnlyCollection<Uri>(new Uri[0]);

            return toBeReturned;
        }
    }
}
