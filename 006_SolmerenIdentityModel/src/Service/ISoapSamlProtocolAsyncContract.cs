using System;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace Solmeren.IdentityModel.Service
{
    /// <summary>
    /// Defines an interface that recieves SOAP messages for Soap Saml Protocols
    /// </summary>
    [ServiceContract]
    internal interface ISoapSamlProtocolAsyncContract
    {
        /// <summary>
        /// Defines a service that recives a SAML protocol message and returns the response protocol message
        /// </summary>
        /// <param name="request">SAML request message</param>
        /// <param name="callback">AsyncCallback method.</param>
        /// <param name="state">User provided object.</param>
        /// <returns>SAML protocol response</returns>
        [OperationContract(AsyncPattern = true, Action = "*", ReplyAction = "*")]
        IAsyncResult BeginProcessRequest(Message request, AsyncCallback callback, object state);

        /// <summary>
        /// Defines the callback method for recieving a response from <see cref="ISoapSamlProtocolAsyncContract"/>
        /// </summary>
        /// <param name="result">IAsyncResult that is returning from the service</param>
        /// <returns>SAML Protocol response message.</returns>
        Message EndProcessRequest(IAsyncResult result);
    }
}
