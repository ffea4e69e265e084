/*
 * Represents the WS-Trust ExpiredData fault for out-of-date request data. The subcode namespace is
 * whatever trustNamespace the caller passes.
 */
namespace Solmeren.IdentityModel.Protocols.WSTrust
{
    using System;
    using System.ServiceModel;
    using System.ServiceModel.Channels;

    [Serializable]
    public class ExpiredDataFaultException : RequestFaultException
    {
        public ExpiredDataFaultException(String soapNamespace, String trustNamespace)
            : this(soapNamespace, trustNamespace, new FaultReason("The request data is out-of-date."))
        {
        }

        /// <summary>
        /// Builds a Sender code in soapNamespace with an ExpiredData subcode in trustNamespace.
        /// </summary>
        public ExpiredDataFaultException(String soapNamespace, String trustNamespace, FaultReason reason)
            : base(reason, new FaultCode("Sender", soapNamespace, new FaultCode("ExpiredData", trustNamespace)))
        {
        }
    }
}
