/*
 * Maps a requested service interface to the matching EDK client class and builds that client with
 * the factory's single EdkConfiguration. CreateClient<TClient>() lets each client read its
 * endpoint from the application configuration under a fixed name equal to the service name. The
 * second overload passes the caller's binding, address and endpoint behaviors through instead.
 * Both overloads compare TClient by exact type, in the same order, and throw
 * InvalidOperationException when no branch matches.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using Solmeren.Cmis.WcfBinding.Clients;
using Solmeren.Edk.WcfBinding.Contracts;

namespace Solmeren.Edk.WcfBinding.Clients
{
    /// <summary>
    /// Overrides the CMIS factory, so code written against CmisClientFactory receives EDK clients.
    /// </summary>
    internal sealed class EdkClientFactory : CmisClientFactory
    {
        /// <summary>
        /// Passed to each client without a check; a null value lets the factory be constructed and
        /// only fails, with ArgumentNullException from EdkClient, on the first CreateClient call.
        /// </summary>
        private readonly EdkConfiguration configuration;

        public EdkClientFactory(EdkConfiguration configuration)
            : base((CmisConfiguration)null)
        {
            this.configuration = configuration;
        }

        /// <summary>
        /// Example: CreateClient&lt;IPolicyService&gt;() skips the first five checks and returns a
        /// new EdkPolicyClient configured from the endpoint named "PolicyService".
        /// </summary>
        public override TClient CreateClient<TClient>()
        {
            // The comparison is exact type equality, so an interface derived from one of these
            // does not match and falls through to the exception.
            if (typeof(TClient) == typeof(IAclService))
            {
                // The object cast is needed because C# has no direct conversion from a concrete
                // class to a generic type parameter.
                return (TClient)(object)new EdkAclClient("ACLService", this.configuration);
            }
            if (typeof(TClient) == typeof(IDiscoveryService))
            {
                return (TClient)(object)new EdkDiscoveryClient("DiscoveryService", this.configuration);
            }
            if (typeof(TClient) == typeof(IMultiFilingService))
            {
                return (TClient)(object)new EdkMultiFilingClient("MultiFilingService", this.configuration);
            }
            if (typeof(TClient) == typeof(INavigationService))
            {
                return (TClient)(object)new EdkNavigationClient("NavigationService", this.configuration);
            }
            if (typeof(TClient) == typeof(IObjectService))
            {
                return (TClient)(object)new EdkObjectClient("ObjectService", this.configuration);
            }
            if (typeof(TClient) == typeof(IPolicyService))
            {
                return (TClient)(object)new EdkPolicyClient("PolicyService", this.configuration);
            }
            if (typeof(TClient) == typeof(IRelationshipService))
            {
                return (TClient)(object)new EdkRelationshipClient("RelationshipService", this.configuration);
            }
            if (typeof(TClient) == typeof(IRepositoryService))
            {
                return (TClient)(object)new EdkRepositoryClient("RepositoryService", this.configuration);
            }
            if (typeof(TClient) == typeof(IVersioningService))
            {
                return (TClient)(object)new EdkVersioningClient("VersioningService", this.configuration);
            }
            // This is a separate contract from IObjectService, with its own client and endpoint
            // name, although some operation names overlap.
            if (typeof(TClient) == typeof(IObjectStreamManagementService))
            {
                return (TClient)(object)new EdkObjectStreamManagementClient("ObjectStreamManagementService", this.configuration);
            }
            if (typeof(TClient) == typeof(IAdvancedService))
            {
                return (TClient)(object)new EdkAdvancedClient("AdvancedService", this.configuration);
            }

            // Reached for any TClient not listed above; no client is created.
            throw new InvalidOperationException();
        }

        /// <summary>
        /// Same mapping, except that the caller's binding and address replace the configuration
        /// lookup and the behaviors are forwarded; a null behaviors sequence adds none.
        /// </summary>
        public override TClient CreateClient<TClient>(Binding binding, EndpointAddress remoteAddress,
            IEnumerable<IEndpointBehavior> endpointBehaviors)
        {
            if (typeof(TClient) == typeof(IAclService))
            {
                // Every branch passes the arguments in the same order, so the behaviors reach
                // EdkClient's binding constructor.
                return (TClient)(object)new EdkAclClient(binding, remoteAddress, endpointBehaviors, this.configuration);
            }
            if (typeof(TClient) == typeof(IDiscoveryService))
            {
                return (TClient)(object)new EdkDiscoveryClient(binding, remoteAddress, endpointBehaviors, this.configuration);
            }
            if (typeof(TClient) == typeof(IMultiFilingService))
            {
                return (TClient)(object)new EdkMultiFilingClient(binding, remoteAddress, endpointBehaviors, this.configuration);
            }
            if (typeof(TClient) == typeof(INavigationService))
            {
                return (TClient)(object)new EdkNavigationClient(binding, remoteAddress, endpointBehaviors, this.configuration);
            }
            if (typeof(TClient) == typeof(IObjectService))
            {
                return (TClient)(object)new EdkObjectClient(binding, remoteAddress, endpointBehaviors, this.configuration);
            }
            if (typeof(TClient) == typeof(IPolicyService))
            {
                return (TClient)(object)new EdkPolicyClient(binding, remoteAddress, endpointBehaviors, this.configuration);
            }
            if (typeof(TClient) == typeof(IRelationshipService))
            {
                return (TClient)(object)new EdkRelationshipClient(binding, remoteAddress, endpointBehaviors, this.configuration);
            }
            if (typeof(TClient) == typeof(IRepositoryService))
            {
                return (TClient)(object)new EdkRepositoryClient(binding, remoteAddress, endpointBehaviors, this.configuration);
            }
            if (typeof(TClient) == typeof(IVersioningService))
            {
                return (TClient)(object)new EdkVersioningClient(binding, remoteAddress, endpointBehaviors, this.configuration);
            }
            if (typeof(TClient) == typeof(IObjectStreamManagementService))
            {
                return (TClient)(object)new EdkObjectStreamManagementClient(binding, remoteAddress, endpointBehaviors, this.configuration);
            }
            if (typeof(TClient) == typeof(IAdvancedService))
            {
                return (TClient)(object)new EdkAdvancedClient(binding, remoteAddress, endpointBehaviors, this.configuration);
            }

            // Fails the same way as the configuration overload when the type is not listed.
            throw new InvalidOperationException();
        }
    }
}
