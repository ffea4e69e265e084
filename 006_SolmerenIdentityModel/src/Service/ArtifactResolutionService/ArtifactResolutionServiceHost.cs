namespace Solmeren.IdentityModel.Service.ArtifactResolutionService
{
    using System;
    using System.Collections.Specialized;
    using System.Net;
    using System.ServiceModel;
    using System.ServiceModel.Activation;
    using System.ServiceModel.Channels;
    using System.ServiceModel.Description;
    using System.ServiceModel.Dispatcher;
    using System.Web;
    using System.Xml.Linq;
    using Solmeren.IdentityModel.Configuration;

    /// <summary>
    /// Service factory for ArtifactResolutionService
    /// </summary>
    public class ArtifactResolutionServiceHostFactory : ServiceHostFactory
    {
        /// <summary>
        /// When overridden in a derived class, creates a <see cref="T:System.ServiceModel.ServiceHost"/> for a specified type of service with a specific base address.
        /// </summary>
        /// <param name="serviceType">Specifies the type of service to host.</param>
        /// <param name="baseAddresses">The <see cref="T:System.Array"/> of type <see cref="T:System.Uri"/> that contains the base addresses for the service hosted.</param>
        /// <returns>
        /// A <see cref="T:System.ServiceModel.ServiceHost"/> for a specified type of service with a specific base address.
        /// </returns>
        protected override ServiceHost CreateServiceHost(Type serviceType, Uri[] baseAddresses)
        {
            ArtifactResolutionServiceHost serviceHost = new ArtifactResolutionServiceHost(serviceType, baseAddresses);
            return serviceHost;
        }
    }

    /// <summary>
    /// Service host for the artifact resolution services
    /// </summary>
    public class ArtifactResolutionServiceHost : ServiceHost
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ArtifactResolutionServiceHost"/> class.
        /// </summary>
        /// <param name="serviceType">Type of the service.</param>
        /// <param name="baseAddresses">The base addresses.</param>
        public ArtifactResolutionServiceHost(Type serviceType, params Uri[] baseAddresses)
            : base(serviceType, baseAddresses)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ArtifactResolutionServiceHost"/> class.
        /// </summary>
        /// <param name="singletonInstance">The singleton service instance.</param>
        /// <param name="baseAddresses">The base addresses.</param>
        public ArtifactResolutionServiceHost(object singletonInstance, params Uri[] baseAddresses)
            : base(singletonInstance, baseAddresses)
        {
        }

        /// <summary>
        /// Applies the configuration.
        /// </summary>
        protected override void ApplyConfiguration()
        {
            base.ApplyConfiguration();

            // The transport mode requires HTTPS, and clients are not authenticated at the
            // transport level.
            BasicHttpBinding soapBinding = new BasicHttpBinding(BasicHttpSecurityMode.Transport);
            soapBinding.Security.Transport.ClientCredentialType = HttpClientCredentialType.None;
            // The empty address places the SOAP endpoint at the base address itself, added
            // alongside any endpoints from configuration.
            this.AddServiceEndpoint(typeof(ISoapSamlProtocolContract), soapBinding, string.Empty);

            // An existing debug behavior is reused because adding a second one of the same type
            // would fail.
            ServiceDebugBehavior debugBehavior = this.Description.Behaviors.Find<ServiceDebugBehavior>();
            if (debugBehavior == null)
            {
                debugBehavior = new ServiceDebugBehavior();
                this.Description.Behaviors.Add(debugBehavior);
            }

            debugBehavior.HttpHelpPageEnabled = true;
            debugBehavior.HttpsHelpPageEnabled = true;
        }
    }

    /// <summary>
    /// Service factory for WsFedReferenceService
    /// </summary>
    public class WsFedReferenceServiceHostFactory : ServiceHostFactory
    {
        /// <summary>
        /// Creates the service host
        /// </summary>
        /// <param name="constructorString">The constructor string.</param>
        /// <param name="baseAddresses">The base addresses.</param>
        /// <returns>the service host</returns>
        public override ServiceHostBase CreateServiceHost(string constructorString, Uri[] baseAddresses)
        {
            WsFedReferenceServiceHost serviceHost = new WsFedReferenceServiceHost(baseAddresses);
            return serviceHost;
        }
    }

    /// <summary>
    /// Service host for WsFedReferenceService
    /// </summary>
    public class WsFedReferenceServiceHost : ServiceHost
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="WsFedReferenceServiceHost"/> class.
        /// </summary>
        /// <param name="baseAddreses">The base addreses.</param>
        public WsFedReferenceServiceHost(params Uri[] baseAddreses)
            : base(typeof(WsFedReferenceService), baseAddreses)
        {
        }

        /// <summary>
        /// Applies the configuration.
        /// </summary>
        protected override void ApplyConfiguration()
        {
            base.ApplyConfiguration();

            // REST endpoint over HTTPS only, with no client credential; callers are checked
            // instead by the signature in GetReference.
            WebHttpBinding stsBinding = new WebHttpBinding(WebHttpSecurityMode.Transport);
            stsBinding.Security.Transport.ClientCredentialType = HttpClientCredentialType.None;
            ServiceEndpoint endpoint = this.AddServiceEndpoint(typeof(IWsFedReferenceContract), stsBinding, string.Empty);
            SecurityTokenServiceElement stsConfiguration = TokenIssuerSection.Current.SecurityTokenService;
            // The help page follows the MEX endpoint switch; a refused request is answered with 400
            // and its reason (see WsFedReferenceWebHttpBehavior).
            endpoint.Behaviors.Add(new WsFedReferenceWebHttpBehavior { HelpEnabled = stsConfiguration.MexEndpoint.Enabled, FaultExceptionEnabled = true });

            ServiceDebugBehavior debugBehavior = this.Description.Behaviors.Find<ServiceDebugBehavior>();
            if (debugBehavior == null)
            {
                debugBehavior = new ServiceDebugBehavior();
                this.Description.Behaviors.Add(debugBehavior);
            }

            debugBehavior.HttpHelpPageEnabled = true;
            debugBehavior.HttpsHelpPageEnabled = true;
        }
    }

    /// <summary>
    /// Web behavior of the reference endpoint on Mono: its query string converter reads the realm
    /// (Uri) and the signature (base64), and a refused request is answered with 400 and the
    /// reason rather than a fault, which Mono's web encoder cannot write.
    /// </summary>
    internal class WsFedReferenceWebHttpBehavior : WebHttpBehavior
    {
        protected override QueryStringConverter GetQueryStringConverter(OperationDescription operationDescription)
        {
            return new WsFedReferenceQueryStringConverter();
        }

        protected override void AddServerErrorHandlers(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
        {
            endpointDispatcher.ChannelDispatcher.ErrorHandlers.Add(new WsFedReferenceErrorHandler());
        }

        private class WsFedReferenceQueryStringConverter : QueryStringConverter
        {
            public override bool CanConvert(Type type)
            {
                return type == typeof(Uri) || type == typeof(byte[]) || base.CanConvert(type);
            }

            public override object ConvertStringToValue(string parameter, Type parameterType)
            {
                parameter = WholeValue(parameter);
                if (parameterType == typeof(Uri))
                {
                    return parameter == null ? null : new Uri(parameter, UriKind.RelativeOrAbsolute);
                }

                if (parameterType == typeof(byte[]))
                {
                    return parameter == null ? null : Convert.FromBase64String(parameter);
                }

                return base.ConvertStringToValue(parameter, parameterType);
            }

            /// <summary>
            /// Mono's UriTemplate cuts a query value at its first '=' (base64 padding): the whole
            /// value is taken from the request address.
            /// </summary>
            private static string WholeValue(string parameter)
            {
                OperationContext context = OperationContext.Current;
                if (parameter == null || context == null)
                {
                    return parameter;
                }

                NameValueCollection query = HttpUtility.ParseQueryString(context.IncomingMessageHeaders.To.Query);
                foreach (string key in query)
                {
                    string value = query[key];
                    if (value != null && value.StartsWith(parameter + "=", StringComparison.Ordinal))
                    {
                        return value;
                    }
                }

                return parameter;
            }
        }

        private class WsFedReferenceErrorHandler : IErrorHandler
        {
            public bool HandleError(Exception error)
            {
                return true;
            }

            public void ProvideFault(Exception error, MessageVersion version, ref Message fault)
            {
                fault = Message.CreateMessage(version, null, new XElement("Error", error.Message));
                fault.Properties[HttpResponseMessageProperty.Name] = new HttpResponseMessageProperty { StatusCode = HttpStatusCode.BadRequest };
            }
        }
    }
}
