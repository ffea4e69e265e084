using System.ServiceModel;
using System.ServiceModel.Channels;


namespace Solmeren.IdentityModel.Service
{
    /// <summary>
    /// Interface that defines the WCF Contract that uses SOAP to transfer SAML Protocol messages back and forth
    /// </summary>
    [ServiceContract]
    internal interface ISoapSamlProtocolContract
    {
        /// <summary>
        /// Proceses incoming SAML Protocol messages
        /// </summary>
        /// <param name="request">SAML protocol message.</param>
        /// <returns>Response Message</returns>
        [OperationContract(Action = "*", ReplyAction = "*")]
        Message ProcessRequest(Message request);
    }
}
