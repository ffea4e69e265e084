/*
 * Represents the WS-Trust InvalidTimeRange fault for rejected lifetimes. The subcode namespace is
 * taken from the caller's trustNamespace argument.
 */
namespace Solmeren.IdentityModel.Protocols.WSTrust
{
    using System;
    using System.ServiceModel;
    using System.ServiceModel.Channels;

    [Serializable]
    public class InvalidTimeRangeFaultException : RequestFaultException
    {
        public InvalidTimeRangeFaultException(String soapNamespace, String trustNamespace)
            : this(soapNamespace, trustNamespace, new FaultReason("The requested time range is invalid or unsupported."))
        {
        }

        /// <summary>
        /// The code is Sender in soapNamespace, with an InvalidTimeRange subcode in trustNamespace;
        /// a stock reason is used by the shorter constructor.
        /// </summary>
        public InvalidTimeRangeFaultException(String soapNamespace, String trustNamespace, FaultReason reason)
            : base(reason, new FaultCode("Sender", soapNamespace, new FaultCode("InvalidTimeRange", trustNamespace)))
        {
        }
    }
}
