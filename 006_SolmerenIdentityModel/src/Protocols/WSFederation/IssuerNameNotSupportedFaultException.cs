/*
 * Represents the WS-Federation IssuerNameNotSupported fault, built as a Sender code in the
 * caller's SOAP namespace with an IssuerNameNotSupported subcode in a fixed WS-Federation
 * namespace.
 */
namespace Solmeren.IdentityModel.Protocols.WSFederation
{
    using System;
    using System.ServiceModel;
    using System.ServiceModel.Channels;

    [Serializable]
    public class IssuerNameNotSupportedFaultException : RequestFaultException
    {
        /// <summary>
        /// Uses a stock reason; pass a FaultReason to the second constructor to name the specific
        /// issuer.
        /// </summary>
        public IssuerNameNotSupportedFaultException(String soapNamespace)
            : this(soapNamespace, new FaultReason("A desired issuer name is not supported by the STS."))
        {
        }

        public IssuerNameNotSupportedFaultException(String soapNamespace, FaultReason reason)
            : base(reason, new FaultCode("Sender", soapNamespace, new FaultCode("IssuerNameNotSupported", "http://docs.oasis-open.org/wsfed/federation/200706")))
        {
        }
    }
}
