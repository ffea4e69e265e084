/*
 * Represents the WS-Security UnsupportedAlgorithm fault for signature or encryption algorithms,
 * derived from FaultException rather than RequestFaultException.
 */
namespace Solmeren.IdentityModel.Protocols.WSSecurity
{
    using System;
    using System.ServiceModel;
    using System.ServiceModel.Channels;

    [Serializable]
    public class UnsupportedAlgorithmFaultException : FaultException
    {
        public UnsupportedAlgorithmFaultException(String soapNamespace)
            : this(soapNamespace, new FaultReason("An unsupported signature or encryption algorithm was used."))
        {
        }

        /// <summary>
        /// The code is Sender in the given SOAP namespace, and the UnsupportedAlgorithm subcode
        /// sits in the fixed WS-Security extension namespace; the reason is passed through.
        /// </summary>
        public UnsupportedAlgorithmFaultException(String soapNamespace, FaultReason reason)
            : base(reason, new FaultCode("Sender", soapNamespace, new FaultCode("UnsupportedAlgorithm", "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd")))
        {
        }
    }
}
