/*
 * Represents the WS-Trust RequestFailed fault, a general request failure whose subcode namespace
 * comes from trustNamespace.
 */
namespace Solmeren.IdentityModel.Protocols.WSTrust
{
    using System;
    using System.ServiceModel;
    using System.ServiceModel.Channels;

    [Serializable]
    public class RequestFailedFaultException : RequestFaultException
    {
        public RequestFailedFaultException(String soapNamespace, String trustNamespace)
            : this(soapNamespace, trustNamespace, new FaultReason("The specified request failed."))
        {
        }

        /// <summary>
        /// The code is Sender in soapNamespace, with a RequestFailed subcode in trustNamespace.
        /// </summary>
        public RequestFailedFaultException(String soapNamespace, String trustNamespace, FaultReason reason)
            : base(reason, new FaultCode("Sender", soapNamespace, new FaultCode("RequestFailed", trustNamespace)))
        {
        }
    }
}
