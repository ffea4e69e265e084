/*
 * Forwards the four folder and archive calls of the advanced service to a WCF channel built by
 * EdkClient, and hands back each channel task untouched.
 */
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.Threading.Tasks;
using Solmeren.Cmis.Abstractions.Bindings.Messaging;
using Solmeren.Edk.Abstractions.Bindings.Messaging;
using Solmeren.Edk.WcfBinding.Contracts;

namespace Solmeren.Edk.WcfBinding.Clients
{
    /// <summary>
    /// Because the class implements its own TChannel, EdkClient.CreateInvoker can cast this client
    /// to IAdvancedService.
    /// </summary>
    internal class EdkAdvancedClient : EdkClient<IAdvancedService>, IAdvancedService
    {
        public EdkAdvancedClient(string endpointConfigurationName, EdkConfiguration configuration)
            : base(endpointConfigurationName, configuration) { }

        public EdkAdvancedClient(Binding binding, EndpointAddress remoteAddress,
            IEnumerable<IEndpointBehavior> endpointBehaviors, EdkConfiguration configuration)
            : base(binding, remoteAddress, endpointBehaviors, configuration) { }

        public EdkAdvancedClient(string endpointConfigurationName, EndpointAddress remoteAddress, EdkConfiguration configuration)
            : base(endpointConfigurationName, remoteAddress, configuration) { }

		/// <summary>
		/// Answers with a CreateFolderResponse, the same type the object service's CreateFolder
		/// returns, so both results share one type.
		/// </summary>
		public Task<CreateFolderResponse> GetOrCreateFolder(GetOrCreateFolderRequest message)
		{
			return Channel.GetOrCreateFolder(message);
		}

		/// <summary>
		/// Its result is an UpdatePropertiesResponse, the same type the object service's
		/// UpdateProperties returns.
		/// </summary>
		public Task<UpdatePropertiesResponse> SetArchivedOn(SetArchivedOnRequest message)
		{
			return Channel.SetArchivedOn(message);
		}

		public Task<GetOrCreateUserFolderResponse> GetOrCreateUserFolder(GetOrCreateUserFolderRequest message)
		{
			return Channel.GetOrCreateUserFolder(message);
		}

		public Task<GetOrCreateCurrentUserFolderResponse> GetOrCreateCurrentUserFolder(GetOrCreateCurrentUserFolderRequest message)
		{
			// As in every method here, nothing is awaited and no errors are handled, so exceptions
			// from building the channel surface synchronously.
			return Channel.GetOrCreateCurrentUserFolder(message);
		}
    }
}
