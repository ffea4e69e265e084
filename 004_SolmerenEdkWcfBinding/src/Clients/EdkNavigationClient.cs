/*
 * Forwards six navigation calls to a WCF channel built by EdkClient; none of them adds logic, so
 * each call behaves exactly as the channel does.
 */
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.Threading.Tasks;
using Solmeren.Cmis.Abstractions.Bindings.Messaging;
using Solmeren.Edk.WcfBinding.Contracts;

namespace Solmeren.Edk.WcfBinding.Clients
{
    internal class EdkNavigationClient : EdkClient<INavigationService>, INavigationService
    {
        /// <summary>
        /// Looks up the binding and address from the named configuration endpoint; the factory
        /// passes "NavigationService".
        /// </summary>
        public EdkNavigationClient(string endpointConfigurationName, EdkConfiguration configuration)
            : base(endpointConfigurationName, configuration) { }

        /// <summary>
        /// Only this constructor attaches endpoint behaviors supplied by the caller.
        /// </summary>
        public EdkNavigationClient(Binding binding, EndpointAddress remoteAddress,
            IEnumerable<IEndpointBehavior> endpointBehaviors, EdkConfiguration configuration)
            : base(binding, remoteAddress, endpointBehaviors, configuration) { }

        public EdkNavigationClient(string endpointConfigurationName, EndpointAddress remoteAddress, EdkConfiguration configuration)
            : base(endpointConfigurationName, remoteAddress, configuration) { }

		public Task<GetCheckedOutDocsResponse> GetCheckedOutDocs(GetCheckedOutDocsRequest message)
		{
			// All six methods share one channel, which ClientBase creates on first use through
			// EdkClient's CreateChannel override.
			return Channel.GetCheckedOutDocs(message);
		}

		public Task<GetChildrenResponse> GetChildren(GetChildrenRequest message)
		{
			return Channel.GetChildren(message);
		}

		public Task<GetDescendantsResponse> GetDescendants(GetDescendantsRequest message)
		{
			// Request contents go out unchecked; this client sets no limits of its own.
			return Channel.GetDescendants(message);
		}

		public Task<GetFolderParentResponse> GetFolderParent(GetFolderParentRequest message)
		{
			return Channel.GetFolderParent(message);
		}

		public Task<GetFolderTreeResponse> GetFolderTree(GetFolderTreeRequest message)
		{
			// Same shape as the others: the task comes straight from the channel and is not
			// awaited here.
			return Channel.GetFolderTree(message);
		}

		public Task<GetObjectParentsResponse> GetObjectParents(GetObjectParentsRequest message)
		{
			return Channel.GetObjectParents(message);
		}
    }
}
