namespace Solmeren.IdentityModel.Service.ArtifactResolutionService
{
    using System;
    using System.ServiceModel;
    using System.ServiceModel.Activation;
    using System.ServiceModel.Description;
    using Solmeren.IdentityModel.Configuration;
    using Solmeren.IdentityModel.Protocols.Saml2;

    /// <summary>
    /// Service factory for ArtifactResolutionService
    /// </summary>
    public class Saml2ArtifactResolutionServiceHostFactory : ServiceHostFactory
    {
        /// <summary>
        /// Creates the service host
        /// </summary>
        /// <param name="constructorString">The constructor string.</param>
        /// <param name="baseAddresses">The base addresses.</param>
        /// <returns>the service host</returns>
        public override ServiceHostBase CreateServiceHost(string constructorString, Uri[] baseAddresses)
        {
            // The constructor string is ignored; the hosted type is always
            // Saml2ArtifactResolutionService.
            Saml2ArtifactResolutionServiceHost serviceHost = new Saml2ArtifactResolutionServiceHost(baseAddresses);
            return serviceHost;
        }
    }

    /// <summary>
    /// Service host thats used by the Saml2ArtifactResolutionServiceHostFactory
    /// </summary>
    public class Saml2ArtifactResolutionServiceHost : ArtifactResolutionServiceHost
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="T:System.ServiceModel.ServiceHost"/> class.
        /// </summary>
        /// <param name="baseAddresses">An array of type <see cref="T:System.Uri"/> that contains the base addresses for the service hosted.</param>
        public Saml2ArtifactResolutionServiceHost(params Uri[] baseAddresses)
            : base(typeof(Saml2ArtifactResolutionService), baseAddresses)
        {
        }
    }
}
