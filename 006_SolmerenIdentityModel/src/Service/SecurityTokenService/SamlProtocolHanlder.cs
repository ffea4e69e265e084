using System.Diagnostics.Contracts;
using System.Web;

using Solmeren.IdentityModel.Configuration;
using Solmeren.IdentityModel.Protocols;

namespace Solmeren.IdentityModel.Service.SecurityTokenService
{
    /// <summary>
    /// Providessauthentication by reading the SAML protocol.
    /// </summary>
    public class SamlProtocolHanlder : ProtocolHttpHandler
    {
        /// <summary>
        /// Initializes a new instance of the SamlProtocolHanlder class.
        /// </summary>
        public SamlProtocolHanlder()
            : base(SamlProtocolHanlder.CreateProtocolProvder())
        {
        }

        #region Factory
        /// <summary>
        /// Reads the provider registered for EndpointType.Saml from the token issuer configuration
        /// each time a handler is constructed.
        /// </summary>
        internal static IProtocolProvider CreateProtocolProvder()
        {
            TokenIssuerSection tokenSection = TokenIssuerSection.Current;
            return tokenSection.Protocols[EndpointType.Saml];
        }
        #endregion
    }
}
