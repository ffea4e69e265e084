/*
 * Base for the EDK service clients, which configures WCF's ClientBase from one EdkConfiguration.
 * Each constructor stores the configuration and then runs ConfigureChannelFactory, which sets
 * token caching, the contract behavior, extra endpoint behaviors and the client certificate before
 * any channel exists. When ClientBase needs its channel, the CreateChannel override copies
 * user-name credentials and, if an issued token is configured, builds the channel with that token.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using Solmeren.Cmis.WcfBinding.Clients;
using Solmeren.IdentityModel.Protocols.WSTrust.Caching;
using Solmeren.IdentityModel.SecurityTokenService;

namespace Solmeren.Edk.WcfBinding.Clients
{
    /// <summary>
    /// The class constraint on TChannel matches ClientBase and makes the as-cast in CreateInvoker
    /// legal.
    /// </summary>
    internal class EdkClient<TChannel> : ClientBase<TChannel> where TChannel : class
    {
        /// <summary>
        /// Required: every constructor throws ArgumentNullException when it is null, so later
        /// members read it without checks.
        /// </summary>
        private readonly EdkConfiguration configuration;
        /// <summary>
        /// Stays null unless the binding constructor received a non-null sequence, and then holds a
        /// copy of that sequence.
        /// </summary>
        private readonly List<IEndpointBehavior> endpointBehaviors;

        protected EdkClient(string endpointConfigurationName, EdkConfiguration configuration)
            : base(endpointConfigurationName)
        {
            this.configuration = configuration ?? throw new ArgumentNullException(nameof(configuration));
            this.ConfigureChannelFactory();
        }

        protected EdkClient(Binding binding, EndpointAddress remoteAddress, IEnumerable<IEndpointBehavior> endpointBehaviors, EdkConfiguration configuration)
            : base(binding, remoteAddress)
        {
            this.configuration = configuration ?? throw new ArgumentNullException(nameof(configuration));

            // Assigned before ConfigureChannelFactory runs, because that method only adds the
            // behaviors it finds in this field.
            if (endpointBehaviors != null)
            {
                this.endpointBehaviors = new List<IEndpointBehavior>(endpointBehaviors);
            }

            this.ConfigureChannelFactory();
        }

        protected EdkClient(string endpointConfigurationName, EndpointAddress remoteAddress, EdkConfiguration configuration)
            : base(endpointConfigurationName, remoteAddress)
        {
            this.configuration = configuration ?? throw new ArgumentNullException(nameof(configuration));
            this.ConfigureChannelFactory();
        }

        /// <summary>
        /// User-name credentials are copied first so that they apply to both the issued-token
        /// branch and the default branch below.
        /// </summary>
        protected override TChannel CreateChannel()
        {
            if (this.configuration.UserName != null)
            {
                this.ClientCredentials.UserName.UserName = this.configuration.UserName.UserName;
                this.ClientCredentials.UserName.Password = this.configuration.UserName.Password;
            }

            if (this.configuration.IssuedToken != null)
            {
                // Locks on the ChannelFactory object while the token channel is built, so
                // concurrent creations on this factory run one at a time.
                lock (ChannelFactory)
                {
                    return CreateChannelWithIssuedToken(ChannelFactory);
                }
            }

            return base.CreateChannel();
        }

        /// <summary>
        /// Kept apart from CreateChannel: Mono lacks CreateChannelWithActAsToken and
        /// CreateChannelWithOnBehalfOfToken, and a method naming them fails to compile at run time
        /// whichever branch would run, so only the issued-token mode reaches this method.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private TChannel CreateChannelWithIssuedToken(ChannelFactory<TChannel> channelFactory)
        {
            // When UseActAs is true the token is sent as ActAs; otherwise the fallback branch
            // sends it as OnBehalfOf.
            if (this.configuration.IssuedToken.UseActAs)
            {
                return channelFactory.CreateChannelWithActAsToken(this.configuration.IssuedToken.SecurityToken);
            }

            return channelFactory.CreateChannelWithOnBehalfOfToken(this.configuration.IssuedToken.SecurityToken);
        }

        /// <summary>
        /// The shown subclasses each implement their TChannel, so the cast returns this client; for
        /// a subclass that did not, the Invoker would receive null.
        /// </summary>
        protected Invoker<TChannel> CreateInvoker()
        {
            return new Invoker<TChannel>(this as TChannel);
        }

        private void ConfigureChannelFactory()
        {
            if (this.configuration.IsSecurityTokenCacheEnabled)
            {
                ChannelFactoryOperations.ConfigureChannelFactory(ChannelFactory, new MemSecurityTokenCache());
            }

            // Mono's WCF ignores contract behavior attributes on the contract interface.
            if (!Endpoint.Contract.Behaviors.Contains(typeof(EdkContractBehaviorAttribute)))
            {
                // Copies the attribute declared on the TChannel interface onto the contract
                // description; the Contains check is keyed by type, so the behavior is never added
                // twice.
                Endpoint.Contract.Behaviors.Add((EdkContractBehaviorAttribute)Attribute.GetCustomAttribute(typeof(TChannel), typeof(EdkContractBehaviorAttribute)));
            }

            if (this.endpointBehaviors != null)
            {
                foreach (var endpointBehavior in this.endpointBehaviors)
                {
                    Endpoint.EndpointBehaviors.Add(endpointBehavior);
                }
            }

            if (this.configuration.Certificate != null)
            {
                // With a subject name, the certificate is chosen by subject in the given store;
                // otherwise FindType and FindValue drive the store search.
                if (this.configuration.Certificate.SubjectName != null)
                {
                    Endpoint.Behaviors.Find<System.ServiceModel.Description.ClientCredentials>()
                        .ClientCertificate.SetCertificate(
                            this.configuration.Certificate.SubjectName,
                            this.configuration.Certificate.StoreLocation,
                            this.configuration.Certificate.StoreName
                        );
                }
                else
                {
                    Endpoint.Behaviors.Find<System.ServiceModel.Description.ClientCredentials>()
                        .ClientCertificate.SetCertificate(
                            this.configuration.Certificate.StoreLocation,
                            this.configuration.Certificate.StoreName,
                            this.configuration.Certificate.FindType,
                            this.configuration.Certificate.FindValue
                        );
                }
            }
        }
    }
}
