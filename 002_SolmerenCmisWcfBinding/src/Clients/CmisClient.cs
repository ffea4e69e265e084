using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;

namespace Solmeren.Cmis.WcfBinding.Clients
{
    /// <summary>
    /// Represents the base class for a Cmis client.
    /// </summary>
    /// <typeparam name="TChannel">The channel.</typeparam>
    public class CmisClient<TChannel> : ClientBase<TChannel> where TChannel : class
    {
        /// <summary>
        /// Never null after construction, because every constructor rejects a null configuration.
        /// </summary>
        private readonly CmisConfiguration configuration;
        /// <summary>
        /// Stays null unless the binding constructor received a non-null sequence.
        /// </summary>
        private readonly List<IEndpointBehavior> endpointBehaviors;

        /// <summary>
        /// Initializes a new instance of the <see cref="CmisClient{TChannel}"/> class.
        /// </summary>
        /// <param name="endpointConfigurationName">The endpoint configuration name.</param>
        /// <param name="configuration">The configuration.</param>
        protected CmisClient(string endpointConfigurationName, CmisConfiguration configuration)
            : base(endpointConfigurationName)
        {
            // Checked here because CreateChannel reads configuration.UserName without a null
            // check.
            if (configuration == null) throw new ArgumentNullException("configuration");

            this.configuration = configuration;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CmisClient{TChannel}"/> class.
        /// </summary>
        /// <param name="binding">The binding.</param>
        /// <param name="remoteAddress">The remote address.</param>
        /// <param name="endpointBehaviors">The endpoint behaviors.</param>
        /// <param name="configuration">The configuration.</param>
        protected CmisClient(Binding binding, EndpointAddress remoteAddress, IEnumerable<IEndpointBehavior> endpointBehaviors, CmisConfiguration configuration)
            : base(binding, remoteAddress)
        {
            if (configuration == null) throw new ArgumentNullException("configuration");

            this.configuration = configuration;
            if (endpointBehaviors != null)
            {
                // The sequence is copied once, so later changes to the caller's sequence are not
                // seen.
                this.endpointBehaviors = new List<IEndpointBehavior>(endpointBehaviors);
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CmisClient{TChannel}"/> class.
        /// </summary>
        /// <param name="endpointConfigurationName">The endpoint configuration name.</param>
        /// <param name="remoteAddress">The remote address.</param>
        /// <param name="configuration">The configuration.</param>
        /// <exception cref="System.ArgumentNullException">configuration</exception>
        protected CmisClient(string endpointConfigurationName, EndpointAddress remoteAddress, CmisConfiguration configuration) : base(endpointConfigurationName, remoteAddress)
        {
            if (configuration == null) throw new ArgumentNullException("configuration");

            this.configuration = configuration;
        }

        /// <summary>
        /// Creates the channel.
        /// </summary>
        /// <returns></returns>
        protected override TChannel CreateChannel()
        {
            // Credentials are copied only when a user name is set. An empty or null name leaves
            // ClientCredentials as the endpoint configuration set them. These must be set before
            // base.CreateChannel, because WCF makes client credentials read-only once the channel
            // factory is opened.
            if (!String.IsNullOrEmpty(configuration.UserName.UserName))
            {
                ClientCredentials.UserName.UserName = configuration.UserName.UserName;
                ClientCredentials.UserName.Password = configuration.UserName.Password;
            }
            // Mono's WCF ignores contract behavior attributes on the contract interface.
            if (!Endpoint.Contract.Behaviors.Contains(typeof(CmisContractBehaviorAttribute)))
            {
                Endpoint.Contract.Behaviors.Add((CmisContractBehaviorAttribute)Attribute.GetCustomAttribute(typeof(TChannel), typeof(CmisContractBehaviorAttribute)));
            }
            if (endpointBehaviors != null)
            {
                // Behaviors are added before the channel is created so that they take part in
                // building the channel factory.
                foreach (var endpointBehavior in endpointBehaviors)
                {
                    Endpoint.Behaviors.Add(endpointBehavior);
                }
            }
            return base.CreateChannel();
        }

        /// <summary>
        /// Creates the invoker.
        /// </summary>
        /// <returns></returns>
        protected Invoker<TChannel> CreateInvoker()
        {
            // This relies on each subclass also implementing TChannel. If one does not, "as"
            // yields null and the invoker receives null.
            return new Invoker<TChannel>(this as TChannel);
        }
    }
}
