/*
 * Exposes the two ACL operations of the IAclService contract as a WCF client. Each method forwards
 * its request message unchanged to the Channel, which ClientBase builds through the
 * CmisClient.CreateChannel override, so the credentials and behaviors from the CmisConfiguration
 * apply before the first call.
 */
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.Threading.Tasks;
using Solmeren.Cmis.Abstractions.Bindings.Messaging;
using Solmeren.Cmis.WcfBinding.Contracts;

namespace Solmeren.Cmis.WcfBinding.Clients
{
    /// <summary>
    /// The class is both the WCF client and the contract implementation, which lets
    /// CmisClientFactory cast a new instance straight to IAclService.
    /// </summary>
    internal class CmisAclClient : CmisClient<IAclService>, IAclService
    {
        public CmisAclClient(string endpointConfigurationName, CmisConfiguration configuration)
            : base(endpointConfigurationName, configuration)
        {
        }

        public CmisAclClient(Binding binding, EndpointAddress remoteAddress,
            IEnumerable<IEndpointBehavior> endpointBehaviors, CmisConfiguration configuration)
            : base(binding, remoteAddress, endpointBehaviors, configuration)
        {
        }

        public CmisAclClient(string endpointConfigurationName, EndpointAddress remoteAddress,
            CmisConfiguration configuration)
            : base(endpointConfigurationName, remoteAddress, configuration)
        {
        }


        public Task<ApplyAclResponse> ApplyAcl(ApplyAclRequest message)
        {
            return Channel.ApplyAcl(message);
        }

        public Task<GetAclResponse> GetAcl(GetAclRequest message)
        {
            return Channel.GetAcl(message);
        }
    }
}
