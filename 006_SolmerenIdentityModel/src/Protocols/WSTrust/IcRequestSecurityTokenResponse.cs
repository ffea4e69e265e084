namespace Solmeren.IdentityModel.Protocols.WSTrust
{
    using Microsoft.IdentityModel.Protocols.WSTrust;

    /// <summary>
    /// Represents a Challenge response.
    /// </summary>
    public class IcRequestSecurityTokenResponse : RequestSecurityTokenResponse
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="IcRequestSecurityTokenResponse"/> class.
        /// </summary>
        public IcRequestSecurityTokenResponse()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="IcRequestSecurityTokenResponse"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        public IcRequestSecurityTokenResponse(Microsoft.IdentityModel.Protocols.WSTrust.WSTrustMessage message)
            : base(message)
        {
        }

        /// <summary>
        /// Gets or sets the interactive challenge.
        /// </summary>
        public InteractiveChallenge InteractiveChallenge
        {
            get;
            set;
        }

        /// <summary>Gets or sets the interactive challenge response.</summary>
        public InteractiveChallengeResponse InteractiveChallengeResponse
        {
            get;
            set;
        }
    }
}
