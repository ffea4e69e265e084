using System.Xml;
using System.IdentityModel.Tokens;
using Microsoft.IdentityModel.Claims;
using Microsoft.IdentityModel.Tokens;
using System.Diagnostics.Contracts;

namespace Solmeren.IdentityModel.Tokens
{
    /// <summary>
    /// SAML 1.1 handler whose issued assertions use the sender-vouches confirmation method in place
    /// of a key-bound subject.
    /// </summary>
    public class SenderVouchesSaml11SecurityTokenHandler : SolmerenSaml11SecurityTokenHandler
    {
        public SenderVouchesSaml11SecurityTokenHandler()
        { }

        public SenderVouchesSaml11SecurityTokenHandler(SamlSecurityTokenRequirement samlSecurityTokenRequirement)
            : base(samlSecurityTokenRequirement)
        { }

        public SenderVouchesSaml11SecurityTokenHandler(XmlNodeList customConfigElements)
            : base(customConfigElements)
        { }

        /// <summary>
        /// Validate the token; called if not using SAML tokens for federation.
        /// </summary>
        /// <param name="token"></param>
        /// <returns></returns>
        public override ClaimsIdentityCollection ValidateToken(SecurityToken token)
        {
            // If this does not hold, the as-cast below yields null and reading Assertion throws
            // NullReferenceException.
            Contract.Assume(token is SamlSecurityToken, "token");
            Contract.Assume(this.Configuration != null);

            SamlSecurityToken samlToken = token as SamlSecurityToken;
            // Conditions are checked before claims are built, so an expired or out-of-scope
            // assertion yields no identity. The configured audience mode decides whether audience
            // restriction applies.
            this.ValidateConditions(samlToken.Assertion.Conditions, this.SamlSecurityTokenRequirement.ShouldEnforceAudienceRestriction(this.Configuration.AudienceRestriction.AudienceMode, samlToken));

            IClaimsIdentity identity = CreateClaims(samlToken);

            // Replay detection runs only after the conditions and claim creation have succeeded.
            if (this.Configuration.DetectReplayedTokens)
            {
                this.DetectReplayedTokens(token);
            }

            if (this.Configuration.SaveBootstrapTokens)
            {
                // Keeps the raw token on the identity so later code can read it.
                identity.BootstrapToken = token;
            }

            return new ClaimsIdentityCollection(new IClaimsIdentity[] { identity });
        }

        /// <summary>
        /// Enables special processing for the token after it was created in <see cref="CreateToken"/>
        /// The SubjectConfirmationMethod is really all that changes (If the deployment merits it, could be overriden to compute and add hashes to the AAM and such).
        /// </summary>
        /// <param name="tokenDescriptor">contains the info and directives to create the assertion.</param>
        /// <returns>A <see cref="SamlSubject"/>.</returns>
        protected override SamlSubject CreateSamlSubject(SecurityTokenDescriptor tokenDescriptor)
        {
            SamlSubject samlSubject = base.CreateSamlSubject(tokenDescriptor);

            // have to remove the keyIdentifier as the Microsoft.IdentityModel.Tokens.SamlSecurityTokenHandler actually
            // adds hashes that are based upon secrets, and therefore prevents reading the token with a well known key.
            samlSubject.KeyIdentifier = null;
            // Whatever confirmation methods the base added are dropped, leaving sender-vouches as
            // the only one.
            samlSubject.ConfirmationMethods.Clear();
            samlSubject.ConfirmationMethods.Add(SamlConstants.SenderVouches);

            return samlSubject;
        }
    }
}
