/*
 * Represents the WS-Trust RenewNeeded fault for an expired renewable token, with the subcode
 * namespace supplied by the caller.
 */
namespace Solmeren.IdentityModel.Protocols.WSTrust
{
    using System;
    using System.ServiceModel;
    using System.ServiceModel.Channels;

    [Serializable]
    public class RenewNeededFaultException : RequestFaultException
    {
        public RenewNeededFaultException(String soapNamespace, String trustNamespace)
            : this(soapNamespace, trustNamespace, new FaultReason("A renewable security token has expired."))
        {
        }

        /// <summary>
        /// Builds a Sender code in soapNamespace with a RenewNeeded subcode in trustNamespace.
        /// </summary>
        public RenewNeededFaultException(String soapNamespace, String trustNamespace, FaultReason reason)
            : base(reason, new FaultCode("Sender", soapNamespace, new FaultCode("RenewNeeded", trustNamespace)))
        {
        }
    }
}
