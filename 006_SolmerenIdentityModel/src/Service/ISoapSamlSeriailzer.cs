using System.ServiceModel.Channels;
using Microsoft.IdentityModel.Tokens.Saml2;

namespace Solmeren.IdentityModel.Service
{
    /// <summary>
    /// Interface for serializing and de-serializing Saml messages.
    /// </summary>
    /// <typeparam name="T">Type of the object that is being de-serialized.</typeparam>
    internal interface ISoapSamlSeriailzer<T> where T: class
    {
        /// <summary>
        /// Gets the soap protocol version
        /// </summary>
        MessageVersion SoapMessageVersion { get; }

        /// <summary>
        /// Writes the soap Message.
        /// </summary>
        /// <param name="samlMessage">Saml message.</param>
        /// <returns>Soap message.</returns>
        Message WriteProtocolMessage(T samlMessage);

        /// <summary>
        /// Read the Soap message body back into the object T.
        /// </summary>
        /// <param name="soapMessage">Soap message.</param>
        /// <returns>Type of T.</returns>
        T ReadProtocolMessage(Message soapMessage);
    }
}
