/*
 * Represents the WS-Security FailedCheck fault for bad signatures or decryption, derived straight
 * from FaultException rather than RequestFaultException.
 */
namespace Solmeren.IdentityModel.Protocols.WSSecurity
{
    using System;
    using System.ServiceModel;
    using System.ServiceModel.Channels;

    [Serializable]
    public class FailedCheckFaultException : FaultException
    {
        public FailedCheckFaultException(String soapNamespace)
            : this(soapNamespace, new FaultReason("The signature or decryption was invalid."))
        {
        }

        /// <summary>
        /// Builds a Sender code in the caller's SOAP namespace with a FailedCheck subcode in the
        /// fixed WS-Security extension namespace.
        /// </summary>
        public FailedCheckFaultException(String soapNamespace, FaultReason reason)
            : base(reason, new FaultCode("Sender", soapNamespace, new FaultCode("FailedCheck", "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd")))
        {
        }
    }
}
