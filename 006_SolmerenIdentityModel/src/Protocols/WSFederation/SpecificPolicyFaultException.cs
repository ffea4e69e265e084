/*
 * Represents the WS-Federation SpecificPolicy fault: a Sender code in the given SOAP namespace
 * with a SpecificPolicy subcode in a fixed WS-Federation namespace.
 */
namespace Solmeren.IdentityModel.Protocols.WSFederation
{
    using System;
    using System.ServiceModel;
    using System.ServiceModel.Channels;

    [Serializable]
    public class SpecificPolicyFaultException : RequestFaultException
    {
        /// <summary>
        /// The default reason points to a Detail element, but this class itself attaches no detail
        /// to the fault.
        /// </summary>
        public SpecificPolicyFaultException(String soapNamespace)
            : this(soapNamespace, new FaultReason("Specific policy applies to the request – the new policy is specified in the S12:Detail element."))
        {
        }

        public SpecificPolicyFaultException(String soapNamespace, FaultReason reason)
            : base(reason, new FaultCode("Sender", soapNamespace, new FaultCode("SpecificPolicy", "http://docs.oasis-open.org/wsfed/federation/200706")))
        {
        }
    }
}
