/*
 * Exposes the IRepositoryService operations, such as type definitions and repository listing,
 * through a class that hands each request unchanged to the Channel of its
 * EdkClient<IRepositoryService> base. The constructors only pass their arguments to the base, so
 * the base decides which endpoint, binding and EdkConfiguration are used. Each operation returns
 * the channel's task as it is, without awaiting it, so completion, faults and cancellation are
 * those of the channel call itself.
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
    internal class EdkRepositoryClient : EdkClient<IRepositoryService>, IRepositoryService
    {
        /// <summary>
        /// Selects the endpoint by its configuration name, for example one of the names in
        /// EndpointNames, together with the EdkConfiguration.
        /// </summary>
        public EdkRepositoryClient(string endpointConfigurationName,
            EdkConfiguration configuration)
            : base(endpointConfigurationName, configuration)
        {
        }

        /// <summary>
        /// Builds the client from a binding, address and endpoint behaviors given in code rather
        /// than from configuration entries.
        /// </summary>
        public EdkRepositoryClient(
            Binding binding,
            EndpointAddress remoteAddress,
            IEnumerable<IEndpointBehavior> endpointBehaviors,
            EdkConfiguration configuration)
            : base(binding, remoteAddress, endpointBehaviors, configuration)
        {
        }

        /// <summary>
        /// Uses the named endpoint configuration, but with the remote address given here.
        /// </summary>
        public EdkRepositoryClient(
            string endpointConfigurationName,
            EndpointAddress remoteAddress,
            EdkConfiguration configuration)
            : base(endpointConfigurationName, remoteAddress, configuration)
        {
        }

        /// <summary>
        /// The method is not async, so an exception the channel throws synchronously reaches the
        /// caller directly instead of arriving inside the returned task.
        /// </summary>
        public Task<CreateTypeResponse> CreateType(CreateTypeRequest message)
        {
            return Channel.CreateType(message);
        }

        public Task<DeleteTypeResponse> DeleteType(DeleteTypeRequest message)
        {
            return Channel.DeleteType(message);
        }

        public Task<GetRepositoriesResponse> GetRepositories(
            GetRepositoriesRequest message)
        {
            return this.Channel.GetRepositories(message);
        }

        public Task<GetRepositoryInfoResponse> GetRepositoryInfo(
            GetRepositoryInfoRequest message)
        {
            return this.Channel.GetRepositoryInfo(message);
        }

        public Task<GetTypeChildrenResponse> GetTypeChildren(
            GetTypeChildrenRequest message)
        {
            return this.Channel.GetTypeChildren(message);
        }

        public Task<GetTypeDefinitionResponse> GetTypeDefinition(
            GetTypeDefinitionRequest message)
        {
            return this.Channel.GetTypeDefinition(message);
        }

        public Task<GetTypeDescendantsResponse> GetTypeDescendants(
            GetTypeDescendantsRequest message)
        {
            return this.Channel.GetTypeDescendants(message);
        }

        public Task<UpdateTypeResponse> UpdateType(UpdateTypeRequest message)
        {
            return this.Channel.UpdateType(message);
        }
    }
}
