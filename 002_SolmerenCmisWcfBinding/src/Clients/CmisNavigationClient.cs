/*
 * Provides a WCF client for the six folder-navigation operations of INavigationService, from
 * checked-out documents to object parents. Every method is a one-line pass-through that sends the
 * request message unchanged to the Channel and returns the resulting task without awaiting it.
 * Creating that Channel in CmisClient applies the configured user name and endpoint behaviors.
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
    /// CmisClientFactory builds this client for INavigationService and casts it to that interface,
    /// which only works because the class implements it.
    /// </summary>
    internal class CmisNavigationClient : CmisClient<INavigationService>, INavigationService
    {
        public CmisNavigationClient(string endpointConfigurationName, CmisConfiguration configuration)
            : base(endpointConfigurationName, configuration)
        {
        }

        /// <summary>
        /// Endpoint behaviors given here are copied into a list by CmisClient and added to the
        /// endpoint when the channel is created.
        /// </summary>
        public CmisNavigationClient(Binding binding, EndpointAddress remoteAddress,
            IEnumerable<IEndpointBehavior> endpointBehaviors, CmisConfiguration configuration)
            : base(binding, remoteAddress, endpointBehaviors, configuration)
        {
        }

        public CmisNavigationClient(string endpointConfigurationName, EndpointAddress remoteAddress,
            CmisConfiguration configuration)
            : base(endpointConfigurationName, remoteAddress, configuration)
        {
        }


        public Task<GetCheckedOutDocsResponse> GetCheckedOutDocs(
            GetCheckedOutDocsRequest message)
        {
            return Channel.GetCheckedOutDocs(message);
        }

        public Task<GetChildrenResponse> GetChildren(GetChildrenRequest message)
        {
            return Channel.GetChildren(message);
        }

        public Task<GetDescendantsResponse> GetDescendants(GetDescendantsRequest message)
        {
            return Channel.GetDescendants(message);
        }

        public Task<GetFolderParentResponse> GetFolderParent(GetFolderParentRequest message)
        {
            return Channel.GetFolderParent(message);
        }

        public Task<GetFolderTreeResponse> GetFolderTree(GetFolderTreeRequest message)
        {
            return Channel.GetFolderTree(message);
        }

        public Task<GetObjectParentsResponse> GetObjectParents(GetObjectParentsRequest message)
        {
            return Channel.GetObjectParents(message);
        }
    }
}
