using System;
using System.Diagnostics.Contracts;
using System.ServiceModel;
using System.ServiceModel.Channels;
using Solmeren.IdentityModel.Configuration;
using Diagnostic;
using Solmeren.IdentityModel.Protocols;
using Solmeren.IdentityModel.Protocols.Saml11;

namespace Solmeren.IdentityModel.Service
{
    /// <summary>
    /// Trusted SOAP Client base class.
    /// </summary>
    /// <typeparam name="T">SAML message typeparam</typeparam>
    /// <typeparam name="TRequest">SAML request message typeparam</typeparam>
    /// <typeparam name="TResponse">SAML response message typeparam</typeparam>
    internal abstract class SoapSamlClient<T, TRequest, TResponse> : ClientBase<ISoapSamlProtocolContract>, ISoapSamlProtocolContract
        where T : class
        where TRequest : T
        where TResponse : T
    {
        /// <summary>
        /// SOAP fault message maximum buffer size
        /// </summary>
        private const int SoapFaultMaxBufferSize = 4096;

        /// <summary>
        /// SAML SOAP binding serializer
        /// </summary>
        private ISoapSamlSeriailzer<T> soapSamlBindingSerializer;

        /// <summary>
        /// Initializes a new instance of the <see cref="SoapSamlClient&lt;T, TRequest, TResponse&gt;"/> class.
        /// </summary>
        /// <param name="remoteAddress">The remote address.</param>
        /// <param name="binding">The binding.</param>
        /// <param name="soapSamlBindingSerializer">The SOAP SAML binding serializer.</param>
        protected SoapSamlClient(EndpointAddress remoteAddress, Binding binding, ISoapSamlSeriailzer<T> soapSamlBindingSerializer)
            : base(binding, remoteAddress)
        {
            // The binding is not checked here; a null binding is left to the ClientBase
            // constructor.
            Contract.Requires<ArgumentNullException>(remoteAddress != null, "remoteAddress");
            Contract.Requires<ArgumentNullException>(soapSamlBindingSerializer != null, "soapSamlBindingSerializer");

            this.soapSamlBindingSerializer = soapSamlBindingSerializer;
        }

        /// <summary>
        /// Initializes a client for the address over a basic HTTP binding, with transport security
        /// for an https address.
        /// </summary>
        protected SoapSamlClient(string remoteAddress, ISoapSamlSeriailzer<T> soapSamlBindingSerializer)
            : this(
                new EndpointAddress(remoteAddress),
                new BasicHttpBinding(new Uri(remoteAddress).Scheme == Uri.UriSchemeHttps ? BasicHttpSecurityMode.Transport : BasicHttpSecurityMode.None),
                soapSamlBindingSerializer)
        {
        }

        /// <summary>
        /// Processes the request message.
        /// </summary>
        /// <param name="request">The request.</param>
        /// <returns>Response SAML message.</returns>
        public virtual TResponse ProcessRequest(TRequest request)
        {
            Contract.Requires<ArgumentNullException>(request != null, "request");

            Message soapMessage = this.soapSamlBindingSerializer.WriteProtocolMessage(request);
            Message soapResponseMessage = this.ProcessRequest(soapMessage);
            // A SOAP fault is turned into a FaultException before deserializing, since a fault
            // body is not a SAML message.
            if (soapResponseMessage.IsFault)
            {
                throw new FaultException(MessageFault.CreateFault(soapResponseMessage, SoapFaultMaxBufferSize)); 
            }

            T responseMessage = this.soapSamlBindingSerializer.ReadProtocolMessage(soapResponseMessage);
            Contract.Assert(responseMessage != null, "response != null");
            // The exact type is required; a subclass of TResponse is rejected as well, because a
            // plain equality test is used.
            if (responseMessage.GetType() != typeof(TResponse))
            {
                string message = SR.ID2024Format(responseMessage.GetType().FullName, typeof(TResponse).FullName);
                throw new SamlSerializationException(message);
            }

            // The cast goes through object because the compiler cannot convert T to TResponse
            // directly.
            TResponse response = (TResponse)(object)responseMessage;
            Contract.Ensures(Contract.Result<TResponse>() != null);
            return response;
        }

        /// <summary>
        /// Processes the request message.
        /// </summary>
        /// <param name="request">The request message.</param>
        /// <returns></returns>
        public virtual Message ProcessRequest(Message request)
        {
            return Channel.ProcessRequest(request);
        }

        /// <summary>
        /// Creates the default binding.
        /// </summary>
        /// <param name="remoteAddress">The remote address.</param>
        /// <returns>The binding for the remote address.</returns>
        private static Binding CreateDefaultBinding(EndpointAddress remoteAddress)
        {
            Contract.Requires<ArgumentNullException>(remoteAddress != null, "remoteAddress");

            Contract.Assert(remoteAddress.Uri != null);
            // Plain HTTP addresses get a BasicHttpBinding with no security; HTTPS uses transport
            // security with no client credential.
            BasicHttpBinding binding = new BasicHttpBinding();
            //Use https and not require client certificate.
            if (string.Equals(remoteAddress.Uri.Scheme, Uri.UriSchemeHttps, StringComparison.OrdinalIgnoreCase))
            {
                binding.Security.Mode = BasicHttpSecurityMode.Transport;
                binding.Security.Transport.ClientCredentialType = HttpClientCredentialType.None;
            }

            return binding;
        }
    }
}
