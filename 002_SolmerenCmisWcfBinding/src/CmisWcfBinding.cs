/*
 * Hands out CMIS service clients over WCF: each of the nine supported service interfaces is served
 * by a new WcfCmisServices built from the shared client factory. The shorter GetService overloads
 * pass nulls down to the full one. Dispose releases nothing in this class and leaves any cleanup
 * to a subclass override.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using Solmeren.Cmis.Abstractions.Bindings;
using Solmeren.Cmis.Abstractions.Bindings.Services;
using Solmeren.Cmis.WcfBinding.Clients;

namespace Solmeren.Cmis.WcfBinding
{
	public class CmisWcfBinding : ICmisWcfBinding
	{
		private readonly CmisClientFactory factory;

		public CmisWcfBinding(CmisClientFactory clientFactory)
		{
			this.factory = clientFactory ?? throw new ArgumentNullException(nameof(clientFactory));
		}

		protected CmisClientFactory Factory => this.factory;

		public string BindingType => "WCF";

		public virtual T GetService<T>(Binding binding, EndpointAddress endpointAddress, IEnumerable<IEndpointBehavior> endpointBehaviors)
			where T : IService
		{
			if (typeof(T) == typeof(IAclService) ||
				typeof(T) == typeof(IDiscoveryService) ||
				typeof(T) == typeof(IMultiFilingService) ||
				typeof(T) == typeof(INavigationService) ||
				typeof(T) == typeof(IObjectService) ||
				typeof(T) == typeof(IPolicyService) ||
				typeof(T) == typeof(IRelationshipService) ||
				typeof(T) == typeof(IRepositoryService) ||
				typeof(T) == typeof(IVersioningService))
			{
				// The factory-only constructor is used only when all three arguments are null; if
				// any one is set, all three are passed on, nulls included.
				if (binding == null && endpointAddress == null && endpointBehaviors == null)
				{
					return (T)(object)new WcfCmisServices(this.Factory);
				}
				else
				{
					return (T)(object)new WcfCmisServices(this.Factory, binding, endpointAddress, endpointBehaviors);
				}
			}

			// Any other IService type, including a subtype of a supported interface, throws
			// InvalidOperationException without a message.
			throw new InvalidOperationException();
		}

		public virtual T GetService<T>(Binding binding, EndpointAddress endpointAddress)
			where T : IService
		{
			return this.GetService<T>(binding, endpointAddress, endpointBehaviors: null);
		}

		public virtual T GetService<T>() where T : IService
		{
			return this.GetService<T>(null, null, endpointBehaviors: null);
		}

		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
		}
	}
}
