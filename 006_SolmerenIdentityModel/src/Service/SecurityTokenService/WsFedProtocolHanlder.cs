using System.Diagnostics.Contracts;
using System.Web;

using Solmeren.IdentityModel.Configuration;
using Solmeren.IdentityModel.Protocols;

namespace Solmeren.IdentityModel.Service.SecurityTokenService
{
    /// <summary>
    /// Provides authentication by WS-Federation protocol.
    /// </summary>
    public class WsFedProtocolHanlder : ProtocolHttpHandler
    {
        /// <summary>
        /// Initializes new instance of the WsFedProtocolHanlder class.
        /// </summary>
        public WsFedProtocolHanlder()
            : base(WsFedProtocolHanlder.CreateProtocolProvder())
        {
        }

        #region Factory
        /// <summary>
        /// Reads the provider registered for EndpointType.WsFed from the token issuer configuration
        /// each time a handler is constructed.
        /// </summary>
        internal static IProtocolProvider CreateProtocolProvder()
        {
            TokenIssuerSection tokenSection = TokenIssuerSection.Current;
            return tokenSection.Protocols[EndpointType.WsFed];
        }
        #endregion
    }
}
