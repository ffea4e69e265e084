/*
 * Exposes the IVersioningService operations (check-out, check-in, cancelling a check-out and the
 * latest-version lookups) through a class that hands each request unchanged to the Channel of its
 * EdkClient<IVersioningService> base. It is built like the repository client: three constructors
 * that differ only in how the endpoint is described and pass everything to the base, and one-line
 * operations that return the channel's task without awaiting it.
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
    internal class EdkVersioningClient : EdkClient<IVersioningService>, IVersioningService
    {
        /// <summary>
        /// Takes the endpoint entirely from the named configuration entry.
        /// </summary>
        public EdkVersioningClient(string endpointConfigurationName, EdkConfiguration configuration)
            : base(endpointConfigurationName, configuration)
        {
        }

        /// <summary>
        /// Binding, address and behaviors come from code, and none of them is read from
        /// configuration here.
        /// </summary>
        public EdkVersioningClient(Binding binding,
            EndpointAddress remoteAddress,
            IEnumerable<IEndpointBehavior> endpointBehaviors, EdkConfiguration configuration)
            : base(binding, remoteAddress, endpointBehaviors, configuration)
        {
        }

        /// <summary>
        /// Uses the named configuration entry, with its address replaced by remoteAddress.
        /// </summary>
        public EdkVersioningClient(string endpointConfigurationName, EndpointAddress remoteAddress,
            EdkConfiguration configuration)
            : base(endpointConfigurationName, remoteAddress, configuration)
        {
        }

        /// <summary>
        /// No argument checks are made here, so even a null message goes to the channel as it is.
        /// </summary>
        public Task<CancelCheckOutResponse> CancelCheckOut(CancelCheckOutRequest message)
        {
            return Channel.CancelCheckOut(message);
        }

        public Task<CheckInResponse> CheckIn(CheckInRequest message)
        {
            return Channel.CheckIn(message);
        }

        public Task<CheckOutResponse> CheckOut(CheckOutRequest message)
        {
            return Channel.CheckOut(message);
        }

        public Task<GetAllVersionsResponse> GetAllVersions(GetAllVersionsRequest message)
        {
            return Channel.GetAllVersions(message);
        }

        public Task<GetObjectOfLatestVersionResponse> GetObjectOfLatestVersion(
            GetObjectOfLatestVersionRequest message)
        {
            return Channel.GetObjectOfLatestVersion(message);
        }

        public Task<GetPropertiesOfLatestVersionResponse> GetPropertiesOfLatestVersion(
            GetPropertiesOfLatestVersionRequest message)
        {
            return Channel.GetPropertiesOfLatestVersion(message);
        }
    }
}
