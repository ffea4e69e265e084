/*
 * Extends the CMIS binding with disposal and with two GetService overloads. These build a service
 * of type T from an explicit WCF binding and endpoint address, with or without endpoint behaviors.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using Solmeren.Cmis.Abstractions;
using Solmeren.Cmis.Abstractions.Bindings;
using Solmeren.Cmis.Abstractions.Bindings.Messaging;
using Solmeren.Cmis.Abstractions.Bindings.Services;
using Solmeren.Cmis.WcfBinding.Clients;
using Solmeren.Cmis.WcfBinding.Contracts;

namespace Solmeren.Cmis.WcfBinding
{
    public interface ICmisWcfBinding : ICmisBinding, IDisposable
    {
        T GetService<T>(
            Binding binding, EndpointAddress endpointAddress, IEnumerable<IEndpointBehavior> endpointBehaviors)
            where T : IService;

        T GetService<T>(Binding binding, EndpointAddress endpointAddress) where T : IService;
    }
}
