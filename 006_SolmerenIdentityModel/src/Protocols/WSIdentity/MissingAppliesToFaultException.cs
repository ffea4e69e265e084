/*
 * Represents the WS-Identity MissingAppliesTo fault: a Sender code in the given SOAP namespace
 * plus a MissingAppliesTo subcode.
 */
namespace Solmeren.IdentityModel.Protocols.WSIdentity
{
    using System;
    using System.ServiceModel;
    using System.ServiceModel.Channels;

    [Serializable]
    public class MissingAppliesToFaultException : RequestFaultException
    {
        public MissingAppliesToFaultException(String soapNamespace)
            : this(soapNamespace, new FaultReason("The request is missing relying party identity information."))
        {
        }

        /// <summary>
        /// The subcode is built from a name only and carries no namespace; the reason is passed
        /// through unchanged.
        /// </summary>
        public MissingAppliesToFaultException(String soapNamespace, FaultReason reason)
            : base(reason, new FaultCode("Sender", soapNamespace, new FaultCode("MissingAppliesTo")))
        {
        }
    }
}
