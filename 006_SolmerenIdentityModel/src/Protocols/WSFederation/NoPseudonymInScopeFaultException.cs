/*
 * Represents the WS-Federation NoPseudonymInScope fault: a Sender code in the given SOAP namespace
 * carrying a NoPseudonymInScope subcode in a fixed WS-Federation namespace.
 */
namespace Solmeren.IdentityModel.Protocols.WSFederation
{
    using System;
    using System.ServiceModel;
    using System.ServiceModel.Channels;

    [Serializable]
    public class NoPseudonymInScopeFaultException : RequestFaultException
    {
        /// <summary>
        /// Supplies a default reason and chains to the constructor that creates the code.
        /// </summary>
        public NoPseudonymInScopeFaultException(String soapNamespace)
            : this(soapNamespace, new FaultReason("No pseudonym found for the specified scope."))
        {
        }

        public NoPseudonymInScopeFaultException(String soapNamespace, FaultReason reason)
            : base(reason, new FaultCode("Sender", soapNamespace, new FaultCode("NoPseudonymInScope", "http://docs.oasis-open.org/wsfed/federation/200706")))
        {
        }
    }
}
