/*
 * Represents the WS-Federation NoMatchInScope fault as a Sender code in the caller's SOAP
 * namespace, with a NoMatchInScope subcode in a fixed WS-Federation namespace.
 */
namespace Solmeren.IdentityModel.Protocols.WSFederation
{
    using System;
    using System.ServiceModel;
    using System.ServiceModel.Channels;

    [Serializable]
    public class NoMatchInScopeFaultException : RequestFaultException
    {
        /// <summary>
        /// Only adds a default reason; the two-argument constructor builds the code.
        /// </summary>
        public NoMatchInScopeFaultException(String soapNamespace)
            : this(soapNamespace, new FaultReason("No match for the specified scope."))
        {
        }

        public NoMatchInScopeFaultException(String soapNamespace, FaultReason reason)
            : base(reason, new FaultCode("Sender", soapNamespace, new FaultCode("NoMatchInScope", "http://docs.oasis-open.org/wsfed/federation/200706")))
        {
        }
    }
}
