namespace Solmeren.IdentityModel.Service.SecurityTokenService
{
    using System;
    using System.ServiceModel;
    using System.ServiceModel.Activation;
    using System.Diagnostics.Contracts;
    using Solmeren.IdentityModel.Configuration;

    /// <summary>
    /// Custom ServiceHostFactory for WSTrust covering the default constructor case (no config specified)
    /// </summary>
    /// <remarks>This factory retrieves and initializes the default configuration section: ocConfig</remarks>
    public class SolmerenWSTrustServiceHostFactory : ServiceHostFactory
    {
        /// <summary>
        /// View <see cref="ServiceHostFactory.CreateServiceHost" />.
        /// </summary>
        public override ServiceHostBase CreateServiceHost(string constructorString, Uri[] baseAddresses)
        {
            // The constructor string is ignored. Every host uses the current token issuer
            // section's STS configuration together with the given base addresses.
            return new SolmerenWSTrustServiceHost(TokenIssuerSection.Current.SecurityTokenService.SecurityTokenServiceConfiguration, baseAddresses);
        }
    }
}
