/*
 * Represents the WS-Trust InvalidRequest fault for malformed requests, with the subcode namespace
 * chosen by the caller through trustNamespace.
 */
namespace Solmeren.IdentityModel.Protocols.WSTrust
{
    using System;
    using System.ServiceModel;
    using System.ServiceModel.Channels;

    [Serializable]
    public class InvalidRequestFaultException : RequestFaultException
    {
        public InvalidRequestFaultException(String soapNamespace, String trustNamespace)
            : this(soapNamespace, trustNamespace, new FaultReason("The request was invalid or malformed."))
        {
        }

        /// <summary>
        /// Builds a Sender code in soapNamespace with an InvalidRequest subcode in trustNamespace;
        /// the reason passes through unchanged.
        /// </summary>
        public InvalidRequestFaultException(String soapNamespace, String trustNamespace, FaultReason reason)
            : base(reason, new FaultCode("Sender", soapNamespace, new FaultCode("InvalidRequest", trustNamespace)))
        {
        }
    }
}
