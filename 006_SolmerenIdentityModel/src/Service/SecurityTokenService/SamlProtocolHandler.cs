namespace Solmeren.IdentityModel.Service.SecurityTokenService
{
    using Solmeren.IdentityModel.Configuration;
    using Solmeren.IdentityModel.Protocols;

    /// <summary>
    /// SAML v1 protocol handler.
    /// </summary>
    public class SamlProtocolHandler : ProtocolHttpHandler
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SamlProtocolHandler"/> class.
        /// </summary>
        public SamlProtocolHandler() : base(CreateProtocolProvder()) { }

        /// <summary>
        /// Creates the protocol provder.
        /// </summary>
        /// <returns>Instance of <see cref="IProtocolProvider"/>.</returns>
        internal static IProtocolProvider CreateProtocolProvder()
        {
            // The SAML 1 provider is read from configuration for each new handler; a missing Saml
            // entry fails at construction.
            var state = TokenIssuerSection.Current;
            return state.Protocols[EndpointType.Saml];
        }
    }
}
