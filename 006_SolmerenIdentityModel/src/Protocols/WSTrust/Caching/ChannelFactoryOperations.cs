/*
 * Extension methods that replace a channel factory's ClientCredentials behavior with a
 * CachedClientCredentials wrapper built around a given SecurityTokenCache. The factory must still
 * be in Created or Opening. The existing credentials are then found, removed from the endpoint,
 * wrapped together with the cache and an optional AppliesTo address, and the wrapper is added
 * back.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Description;
using Diagnostic;
using Microsoft.IdentityModel.Tokens;

namespace Solmeren.IdentityModel.Protocols.WSTrust.Caching
{
    public static class ChannelFactoryOperations
    {
        public static void ConfigureChannelFactory<T>(this ChannelFactory<T> channelFactory, SecurityTokenCache cache)
        {
            // Passing null leaves the wrapper's AppliesTo unset.
            ConfigureChannelFactory(channelFactory, cache, null);
        }

        public static void ConfigureChannelFactory<T>(this ChannelFactory<T> channelFactory, SecurityTokenCache cache, Uri appliesTo)
        {
            if (channelFactory == null)
            {
                throw DiagnosticTools.ExceptionUtil.ThrowHelperArgumentNull("channelFactory");
            }

            // Any later state, such as Opened, Closed or Faulted, throws instead of changing the
            // behaviors.
            if (channelFactory.State != CommunicationState.Created && channelFactory.State != CommunicationState.Opening)
            {
                throw DiagnosticTools.ExceptionUtil.ThrowHelperInvalidOperation("ID3197");
            }

            ClientCredentials credential = channelFactory.Endpoint.Behaviors.Find<ClientCredentials>();

            if (credential == null)
            {
                throw DiagnosticTools.ExceptionUtil.ThrowHelperInvalidOperation("ID3212");
            }

            // Removal is keyed by the concrete type of the instance found, so that exact behavior
            // leaves the endpoint before the wrapper is added.
            channelFactory.Endpoint.Behaviors.Remove(credential.GetType());

            CachedClientCredentials creds = new CachedClientCredentials(cache, credential);

            if (appliesTo != null)
            {
                creds.AppliesTo = new EndpointAddress(appliesTo);
            }

            channelFactory.Endpoint.Behaviors.Add(creds);
        }
    }
}
