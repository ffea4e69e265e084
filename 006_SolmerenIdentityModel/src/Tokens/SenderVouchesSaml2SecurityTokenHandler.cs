using System.IdentityModel.Tokens;
using System.Xml;
using Microsoft.IdentityModel.Claims;
using Microsoft.IdentityModel.Tokens;
using System.Diagnostics.Contracts;
using Microsoft.IdentityModel.Tokens.Saml2;

namespace Solmeren.IdentityModel.Tokens
{
    /// <summary>
    /// SAML 2.0 counterpart of the 1.1 sender-vouches handler.
    /// </summary>
    public class SenderVouchesSaml2SecurityTokenHandler : Saml2SecurityTokenHandler
    {
        public SenderVouchesSaml2SecurityTokenHandler()
        { }

        public SenderVouchesSaml2SecurityTokenHandler(SamlSecurityTokenRequirement samlSecurityTokenRequirement)
            : base(samlSecurityTokenRequirement)
        { }

        public SenderVouchesSaml2SecurityTokenHandler(XmlNodeList customConfigElements)
            : base(customConfigElements)
        { }

        /// <summary>
        /// Validate the token; called if not using SAML tokens for federation.
        /// </summary>
        /// <param name="token"></param>
        /// <returns></returns>
        public override ClaimsIdentityCollection ValidateToken(SecurityToken token)
        {
            Contract.Assume(token is Saml2SecurityToken, "token");
            Contract.Assume(this.Configuration != null);

            // Unlike the as-cast in the 1.1 handler, this direct cast throws InvalidCastException
            // for a token of the wrong type.
            Saml2SecurityToken samlToken = (Saml2SecurityToken)token;
            // Conditions are validated before claims exist, and the configured audience mode
            // decides whether audience restriction is enforced.
            this.ValidateConditions(samlToken.Assertion.Conditions, this.SamlSecurityTokenRequirement.ShouldEnforceAudienceRestriction(this.Configuration.AudienceRestriction.AudienceMode, samlToken));

            IClaimsIdentity identity = CreateClaims(samlToken);

            // Replay detection runs only for tokens that passed the conditions check.
            if (this.Configuration.DetectReplayedTokens)
            {
                this.DetectReplayedTokens(token);
            }

            if (this.Configuration.SaveBootstrapTokens)
            {
                identity.BootstrapToken = token;
            }

            return new ClaimsIdentityCollection(new IClaimsIdentity[] { identity });
        }

        /// <summary>
        /// Enables special processing for the token after it was created in <see cref="CreateToken"/>
        /// The SubjectConfirmationMethod is really all that changes (If the deployment merits it, could be overriden to compute and add hashes to the AAM and such).
        /// </summary>
        /// <param name="tokenDescriptor">contains the info and directives to create the assertion.</param>
        /// <returns>A <see cref="Saml2Subject"/>.</returns>
        protected override Saml2Subject CreateSamlSubject(SecurityTokenDescriptor tokenDescriptor)
        {
            Saml2Subject samlSubject = base.CreateSamlSubject(tokenDescriptor);

            // Every confirmation the base created is replaced by a single sender-vouches
            // confirmation that carries no key data.
            samlSubject.SubjectConfirmations.Clear();
            samlSubject.SubjectConfirmations.Add(new Saml2SubjectConfirmation(Protocols.Saml2.Saml2Constants.ConfirmationMethods.SenderVouches));

            return samlSubject;
        }
    }
}
