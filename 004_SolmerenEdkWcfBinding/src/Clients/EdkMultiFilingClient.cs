/*
 * Forwards AddObjectToFolder and RemoveObjectFromFolder to a WCF channel set up by EdkClient, and
 * returns each channel task unchanged.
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
    /// <summary>
    /// Implementing IMultiFilingService lets the factory hand this instance out as that interface.
    /// </summary>
    internal class EdkMultiFilingClient : EdkClient<IMultiFilingService>, IMultiFilingService
    {
        public EdkMultiFilingClient(string endpointConfigurationName, EdkConfiguration configuration)
            : base(endpointConfigurationName, configuration) { }

        public EdkMultiFilingClient(Binding binding, EndpointAddress remoteAddress,
            IEnumerable<IEndpointBehavior> endpointBehaviors, EdkConfiguration configuration)
            : base(binding, remoteAddress, endpointBehaviors, configuration) { }

        /// <summary>
        /// Combines a named configuration endpoint with an address supplied by the caller, which
        /// overrides the configured one.
        /// </summary>
        public EdkMultiFilingClient(string endpointConfigurationName, EndpointAddress remoteAddress, EdkConfiguration configuration)
            : base(endpointConfigurationName, remoteAddress, configuration) { }

		public Task<AddObjectToFolderResponse> AddObjectToFolder(AddObjectToFolderRequest message)
		{
			// Exceptions thrown while the channel is created leave this call directly; service
			// faults arrive through the task.
			return Channel.AddObjectToFolder(message);
		}

		public Task<RemoveObjectFromFolderResponse> RemoveObjectFromFolder(RemoveObjectFromFolderRequest message)
		{
			return Channel.RemoveObjectFromFolder(message);
		}
    }
}
