/*
 * Represents the WS-Trust UnableToRenew fault for a failed renewal. The caller supplies the
 * subcode namespace.
 */
namespace Solmeren.IdentityModel.Protocols.WSTrust
{
    using System;
    using System.ServiceModel;
    using System.ServiceModel.Channels;

    [Serializable]
    public class UnableToRenewFaultException : RequestFaultException
    {
        public UnableToRenewFaultException(String soapNamespace, String trustNamespace)
            : this(soapNamespace, trustNamespace, new FaultReason("The requested renewal failed."))
        {
        }

        /// <summary>
        /// Builds a Sender code in soapNamespace with an UnableToRenew subcode in trustNamespace.
        /// </summary>
        public UnableToRenewFaultException(String soapNamespace, String trustNamespace, FaultReason reason)
            : base(reason, new FaultCode("Sender", soapNamespace, new FaultCode("UnableToRenew", trustNamespace)))
        {
        }
    }
}
