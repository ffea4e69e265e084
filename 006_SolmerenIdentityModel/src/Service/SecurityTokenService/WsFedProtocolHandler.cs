namespace Solmeren.IdentityModel.Service.SecurityTokenService
{
    using Solmeren.IdentityModel.Configuration;
    using Solmeren.IdentityModel.Protocols;

    /// <summary>
    /// WS-Federation protocol handler.
    /// </summary>
    public class WsFedProtocolHandler : ProtocolHttpHandler
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="WsFedProtocolHandler"/> class.
        /// </summary>
        public WsFedProtocolHandler() : base(CreateProtocolProvder()) { }

        /// <summary>
        /// Creates the protocol provder.
        /// </summary>
        /// <returns>Instance of <see cref="IProtocolProvider"/>.</returns>
        internal static IProtocolProvider CreateProtocolProvder()
        {
            // The WS-Federation provider is read from configuration for each new handler; a
            // missing WsFed entry fails at construction.
            var state = TokenIssuerSection.Current;
            return state.Protocols[EndpointType.WsFed];
        }
    }
}
