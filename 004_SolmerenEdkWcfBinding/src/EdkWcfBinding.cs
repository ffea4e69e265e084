/*
 * Exposes EDK services through the CMIS WCF binding. A fixed set of service interfaces is served
 * by one EdkWcfServices class built on the client factory created from EdkConfiguration. The
 * shorter GetService overloads forward with null for the missing arguments.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using Solmeren.Cmis.Abstractions.Bindings.Services;
using Solmeren.Cmis.WcfBinding;
using Solmeren.Cmis.WcfBinding.Clients;
using Solmeren.Edk.Abstractions.Bindings.Services;
using Solmeren.Edk.WcfBinding.Clients;

namespace Solmeren.Edk.WcfBinding
{
    public sealed class EdkWcfBinding : CmisWcfBinding
    {
        public EdkWcfBinding(EdkConfiguration edkConfiguration)
            : this(new EdkClientFactory(edkConfiguration))
        {}

        internal EdkWcfBinding(EdkClientFactory clientFactory)
            : base(clientFactory)
        {}

        public override T GetService<T>(Binding binding, EndpointAddress endpointAddress, IEnumerable<IEndpointBehavior> endpointBehaviors)
        {
            // Every listed interface, CMIS or EDK, yields an EdkWcfServices instance cast to T, so
            // that class has to implement each of them. Any other T throws
            // InvalidOperationException.
            if (typeof(T) == typeof(IAclService) ||
                typeof(T) == typeof(IDiscoveryService) ||
                typeof(T) == typeof(IMultiFilingService) ||
                typeof(T) == typeof(INavigationService) ||
                typeof(T) == typeof(IObjectService) ||
                typeof(T) == typeof(IEdkObjectService) ||
                typeof(T) == typeof(IPolicyService) ||
                typeof(T) == typeof(IRelationshipService) ||
                typeof(T) == typeof(IRepositoryService) ||
                typeof(T) == typeof(IVersioningService) ||
                typeof(T) == typeof(IAdvancedService) ||
                typeof(T) == typeof(IObjectStreamManagementService))
            {
                // The factory-only constructor is used only when all three arguments are null, as
                // from the parameterless overload. A null binding with a non-null address still
                // takes the four-argument constructor.
                if (binding == null && endpointAddress == null && endpointBehaviors == null)
                {
                    return (T)(object)new EdkWcfServices(Factory);
                }
                return (T)(object)new EdkWcfServices(Factory, binding, endpointAddress, endpointBehaviors);
            }

            throw new InvalidOperationException();
        }

        public override T GetService<T>(Binding binding, EndpointAddress endpointAddress)
        {
            return GetService<T>(binding, endpointAddress, null);
        }

        public override T GetService<T>()
        {
            return GetService<T>(null, null, null);
        }
    }
}
