/*
 * Gives the IMultiFilingService contract a WCF client for filing an object into an additional
 * folder or removing it from one. Both methods forward the request message to the Channel built by
 * CmisClient.CreateChannel and return the channel's task unchanged.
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
    /// CmisClientFactory creates this client for IMultiFilingService, either through the endpoint
    /// name "MultiFilingService" or from a caller-supplied binding and address.
    /// </summary>
    internal class CmisMultiFillingClient : CmisClient<IMultiFilingService>, IMultiFilingService
    {
        /// <summary>
        /// Reads the binding and address from the named endpoint configuration.
        /// </summary>
        public CmisMultiFillingClient(string endpointConfigurationName, CmisConfiguration configuration)
            : base(endpointConfigurationName, configuration)
        {
        }

        public CmisMultiFillingClient(Binding binding, EndpointAddress remoteAddress,
            IEnumerable<IEndpointBehavior> endpointBehaviors, CmisConfiguration configuration)
            : base(binding, remoteAddress, endpointBehaviors, configuration)
        {
        }

        public CmisMultiFillingClient(string endpointConfigurationName, EndpointAddress remoteAddress,
            CmisConfiguration configuration)
            : base(endpointConfigurationName, remoteAddress, configuration)
        {
        }


        public Task<AddObjectToFolderResponse> AddObjectToFolder(AddObjectToFolderRequest message)
        {
            return Channel.AddObjectToFolder(message);
        }

        public Task<RemoveObjectFromFolderResponse> RemoveObjectFromFolder(
            RemoveObjectFromFolderRequest message)
        {
            return Channel.RemoveObjectFromFolder(message);
        }
    }
}
