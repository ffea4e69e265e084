/*
 * Represents the WS-Identity FailedRequiredClaims fault as a Sender code in the caller's SOAP
 * namespace with a FailedRequiredClaims subcode.
 */
namespace Solmeren.IdentityModel.Protocols.WSIdentity
{
    using System;
    using System.ServiceModel;
    using System.ServiceModel.Channels;

    [Serializable]
    public class FailedRequiredClaimsFaultException : RequestFaultException
    {
        public FailedRequiredClaimsFaultException(String soapNamespace)
            : this(soapNamespace, new FaultReason("Could not satisfy required claims in request; construction of token failed."))
        {
        }

        /// <summary>
        /// The subcode is created without a namespace, unlike the WS-Federation and WS-Trust
        /// faults, so only its name identifies it.
        /// </summary>
        public FailedRequiredClaimsFaultException(String soapNamespace, FaultReason reason)
            : base(reason, new FaultCode("Sender", soapNamespace, new FaultCode("FailedRequiredClaims")))
        {
        }
    }
}
