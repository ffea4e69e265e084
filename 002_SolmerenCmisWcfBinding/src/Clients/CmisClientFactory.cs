/*
 * Builds a WCF client for a CMIS service contract, chosen by the generic type argument, and can
 * wrap that client in an Invoker. Both CreateClient overloads run the same chain of exact type
 * checks over the nine contracts and throw InvalidOperationException when none matches. One
 * overload names an endpoint configuration for each service, and the other passes the caller's
 * binding, address and endpoint behaviors. The single CmisConfiguration held by the factory is
 * handed to every client it builds.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using Solmeren.Cmis.WcfBinding.Contracts;

namespace Solmeren.Cmis.WcfBinding.Clients
{
    /// <summary>
    /// Represents cmis client factory.
    /// </summary>
    public class CmisClientFactory
    {
        /// <summary>
        /// Held by reference and passed to every client. CmisClient.CreateChannel reads its user
        /// name and password when it builds the channel.
        /// </summary>
        private readonly CmisConfiguration configuration;

        /// <summary>
        /// Initializes a new instance of the <see cref="CmisClientFactory"/> class.
        /// </summary>
        /// <param name="configuration">The cmis configuration.</param>
        public CmisClientFactory(CmisConfiguration configuration)
        {
            // Not checked for null here. A null value is only rejected when CmisClient's
            // constructor throws ArgumentNullException during CreateClient.
            this.configuration = configuration;
        }
        #region Create Clients

        /// <summary>
        /// Creates the client.
        /// </summary>
        /// <typeparam name="TChannel">The channel.</typeparam>
        /// <param name="binding">The binding.</param>
        /// <param name="remoteAddress">The remote address.</param>
        /// <param name="endpointBehaviors">The endpoint behaviors.</param>
        /// <returns></returns>
        public Invoker<TChannel> CreateClientInvoker<TChannel>(Binding binding, EndpointAddress remoteAddress, IEnumerable<IEndpointBehavior> endpointBehaviors) 
        {
            // Creates the client with the given binding, address and behaviors, then hands it to a
            // new Invoker. For an unsupported TChannel, the InvalidOperationException surfaces
            // before any Invoker is built.
            return new Invoker<TChannel>(CreateClient<TChannel>(binding, remoteAddress, endpointBehaviors));
        }

        /// <summary>
        /// Creates the invoker.
        /// </summary>
        /// <typeparam name="TChannel">The type of the service operations interface.</typeparam>
        /// <returns></returns>
        public Invoker<TChannel> CreateClientInvoker<TChannel>()
        {
            // Same as the overload above, but the client reads its endpoint from the named
            // configuration that CreateClient picks.
            return new Invoker<TChannel>(CreateClient<TChannel>());
        }

        /// <summary>
        /// Creates the channel for the selected service.
        /// </summary>
        /// <typeparam name="TChannel">The type of the channel.</typeparam>
        /// <returns></returns>
        public virtual TChannel CreateClient<TChannel>()
        {
            // Matches by exact type equality, so any other type reaches the throw at the end,
            // including an interface derived from one of the contracts. For example,
            // CreateClient<IVersioningService>() fails eight checks and builds a
            // CmisVersioningClient.
            if (typeof (TChannel) == typeof (IAclService))
            {
                // The double cast through object is needed because C# rejects a direct conversion
                // from a concrete class to an unconstrained type parameter. At run time it
                // succeeds because CmisAclClient implements IAclService. The string names the
                // client endpoint entry that ClientBase looks up in the application's WCF
                // configuration.
                return (TChannel) (object) new CmisAclClient("ACLService", configuration);
            }
            if (typeof(TChannel) == typeof(IDiscoveryService))
            {
                return (TChannel)(object)new CmisDiscoveryClient("DiscoveryService", configuration);
            }
            if (typeof(TChannel) == typeof(IMultiFilingService))
            {
                return (TChannel)(object)new CmisMultiFillingClient("MultiFilingService", configuration);
            }
            if (typeof(TChannel) == typeof (INavigationService))
            {
                return (TChannel) (object) new CmisNavigationClient("NavigationService", configuration);
            }
            if (typeof(TChannel) == typeof(IObjectService))
            {
                return (TChannel)(object)new CmisObjectClient("ObjectService", configuration);
            }
            if (typeof(TChannel) == typeof(IPolicyService))
            {
                return (TChannel)(object)new CmisPolicyClient("PolicyService", configuration);
            }
            if (typeof(TChannel) == typeof(IRelationshipService))
            {
                return (TChannel)(object)new CmisRelationshipClient("RelationshipService", configuration);
            }
            if (typeof(TChannel) == typeof(IRepositoryService))
            {
                return (TChannel)(object)new CmisRepositoryClient("RepositoryService", configuration);
            }
            if (typeof(TChannel) == typeof(IVersioningService))
            {
                return (TChannel)(object)new CmisVersioningClient("VersioningService", configuration);
            }
            // Reached for any TChannel outside the nine contracts; the exception carries no
            // message.
            throw new InvalidOperationException();
        }

        /// <summary>
        /// Creates the client.
        /// </summary>
        /// <typeparam name="TChannel">The channel.</typeparam>
        /// <param name="binding">The binding.</param>
        /// <param name="remoteAddress">The remote address.</param>
        /// <param name="endpointBehaviors">The endpoint behaviors.</param>
        /// <returns></returns>
        /// <exception cref="System.InvalidOperationException"></exception>
        public virtual TChannel CreateClient<TChannel>(Binding binding, EndpointAddress remoteAddress, IEnumerable<IEndpointBehavior> endpointBehaviors)
        {
            // Each branch mirrors the named-endpoint overload but lets the caller supply the
            // binding and address. A null endpointBehaviors is accepted, because CmisClient only
            // copies and applies the behaviors when the sequence is not null.
            if (typeof(TChannel) == typeof(IAclService))
            {
                return (TChannel)(object)new CmisAclClient(binding, remoteAddress, endpointBehaviors, configuration);
            }
            if (typeof(TChannel) == typeof(IDiscoveryService))
            {
                return (TChannel)(object)new CmisDiscoveryClient(binding, remoteAddress, endpointBehaviors, configuration);
            }
            if (typeof(TChannel) == typeof(IMultiFilingService))
            {
                return (TChannel)(object)new CmisMultiFillingClient(binding, remoteAddress, endpointBehaviors, configuration);
            }
            if (typeof(TChannel) == typeof(INavigationService))
            {
                return (TChannel)(object)new CmisNavigationClient(binding, remoteAddress, endpointBehaviors, configuration);
            }
            if (typeof(TChannel) == typeof(IObjectService))
            {
                return (TChannel)(object)new CmisObjectClient(binding, remoteAddress, endpointBehaviors, configuration);
            }
            if (typeof(TChannel) == typeof(IPolicyService))
            {
                return (TChannel)(object)new CmisPolicyClient(binding, remoteAddress, endpointBehaviors, configuration);
            }
            if (typeof(TChannel) == typeof(IRelationshipService))
            {
                return (TChannel)(object)new CmisRelationshipClient(binding, remoteAddress, endpointBehaviors, configuration);
            }
            if (typeof(TChannel) == typeof(IRepositoryService))
            {
                return (TChannel)(object)new CmisRepositoryClient(binding, remoteAddress, endpointBehaviors, configuration);
            }
            if (typeof(TChannel) == typeof(IVersioningService))
            {
                return (TChannel)(object)new CmisVersioningClient(binding, remoteAddress, endpointBehaviors, configuration);
            }
            throw new InvalidOperationException();
        }

        #endregion
    }
}
