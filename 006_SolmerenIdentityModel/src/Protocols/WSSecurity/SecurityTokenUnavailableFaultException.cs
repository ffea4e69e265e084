/*
 * Represents the WS-Security SecurityTokenUnavailable fault for a referenced token that could not
 * be fetched, derived directly from FaultException.
 */
namespace Solmeren.IdentityModel.Protocols.WSSecurity
{
    using System;
    using System.ServiceModel;
    using System.ServiceModel.Channels;

    [Serializable]
    public class SecurityTokenUnavailableFaultException : FaultException
    {
        public SecurityTokenUnavailableFaultException(String soapNamespace)
            : this(soapNamespace, new FaultReason("Referenced security token could not be retrieved."))
        {
        }

        /// <summary>
        /// Builds a Sender code in the caller's SOAP namespace with a SecurityTokenUnavailable
        /// subcode in the fixed WS-Security extension namespace; the one-argument form adds a stock
        /// reason.
        /// </summary>
        public SecurityTokenUnavailableFaultException(String soapNamespace, FaultReason reason)
            : base(reason, new FaultCode("Sender", soapNamespace, new FaultCode("SecurityTokenUnavailable", "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd")))
        {
        }
    }
}
